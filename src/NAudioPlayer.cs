using System.Collections.Generic;
using System.IO;
using NLayer;
using UnityEngine;

/// <summary>
/// Decodes MP3 bytes into an AudioClip with the managed NLayer decoder.
/// </summary>
public static class NAudioPlayer
{
    /// <summary>
    /// Returns null when the bytes are not a readable MP3 stream.
    /// </summary>
    public static AudioClip FromMp3Data(byte[] data)
    {
        if (data == null || data.Length == 0)
        {
            return null;
        }
        try
        {
            using (var mpeg = new MpegFile(new MemoryStream(data)))
            {
                var samples = new List<float>();
                var buffer = new float[4096];
                int read;
                while ((read = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++) samples.Add(buffer[i]);
                }
                if (samples.Count == 0 || mpeg.Channels == 0)
                {
                    return null;
                }
                var clip = AudioClip.Create("mp3", samples.Count / mpeg.Channels, mpeg.Channels, mpeg.SampleRate, false);
                clip.SetData(samples.ToArray(), 0);
                return clip;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("mp3 decode failed: " + e.Message);
            return null;
        }
    }
}

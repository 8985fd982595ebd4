using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Turns the audio a service sends as base64 MP3 text (the AI talk's spoken reply) into a clip.
/// </summary>
public static class FileRecord
{
    /// <summary>The clip, named name; null when the text is not base64 MP3.</summary>
    public static async UniTask<AudioClip> GetAudioClip(string data, string name)
    {
        byte[] bytes;
        try
        {
            bytes = Convert.FromBase64String(data);
        }
        catch (FormatException)
        {
            return null;
        }
        AudioClip clip = NAudioPlayer.FromMp3Data(bytes);
        if (clip != null) clip.name = name;
        return clip;
    }
}

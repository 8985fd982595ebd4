// Stand-in for Unity's audio import (FMOD): decodes WAV (RIFF PCM and float) and MP3 (NLayer) bytes
// into an AudioClip's samples.
using System;
using System.Collections.Generic;
using System.IO;
using NLayer;
using UnityEngine;

namespace UnityStub
{
    public static class AudioDecoder
    {
        /// <summary>The clip decoded from the bytes, or null when they are not readable as that type.
        /// UNKNOWN guesses the type from the data.</summary>
        public static AudioClip Decode(byte[] data, AudioType type, string name)
        {
            if (!TryDecode(data, type, out var samples, out int channels, out int rate)) return null;
            return ToClip(samples, channels, rate, name);
        }

        internal static AudioClip ToClip(float[] samples, int channels, int rate, string name)
        {
            var clip = AudioClip.Create(name ?? "", samples.Length / channels, channels, rate, false);
            clip.SetData(samples, 0);
            return clip;
        }

        /// <summary>Decodes to interleaved samples without creating the clip (safe off the frame thread).</summary>
        internal static bool TryDecode(byte[] data, AudioType type, out float[] samples, out int channels, out int rate)
        {
            samples = null; channels = rate = 0;
            if (data == null || data.Length == 0) return false;
            if (type == AudioType.UNKNOWN) type = Guess(data);
            try
            {
                switch (type)
                {
                    case AudioType.WAV: return DecodeWav(data, out samples, out channels, out rate);
                    case AudioType.MPEG: return DecodeMp3(data, out samples, out channels, out rate);
                    // Any other type, Ogg Vorbis included, gives false here, so Decode returns
                    // null; Unity also decodes Ogg Vorbis into a clip.
                    default: return false;
                }
            }
            catch (Exception) { samples = null; return false; }
        }

        static AudioType Guess(byte[] d)
        {
            if (d.Length >= 12 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F') return AudioType.WAV;
            if (d.Length >= 3 && d[0] == 'I' && d[1] == 'D' && d[2] == '3') return AudioType.MPEG;
            if (d.Length >= 2 && d[0] == 0xFF && (d[1] & 0xE0) == 0xE0) return AudioType.MPEG;
            return AudioType.UNKNOWN;
        }

        static bool DecodeWav(byte[] d, out float[] samples, out int channels, out int rate)
        {
            samples = null; channels = rate = 0;
            if (d.Length < 12 || d[0] != 'R' || d[1] != 'I' || d[2] != 'F' || d[3] != 'F' || d[8] != 'W' || d[9] != 'A' || d[10] != 'V' || d[11] != 'E') return false;
            int format = 0, bits = 0, pos = 12, dataStart = -1, dataLen = 0;
            while (pos + 8 <= d.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(d, pos, 4);
                long size = BitConverter.ToUInt32(d, pos + 4);
                int body = pos + 8;
                if (id == "fmt " && body + 16 <= d.Length)
                {
                    format = BitConverter.ToUInt16(d, body);
                    channels = BitConverter.ToUInt16(d, body + 2);
                    rate = BitConverter.ToInt32(d, body + 4);
                    bits = BitConverter.ToUInt16(d, body + 14);
                    if (format == 0xFFFE && size >= 40 && body + 26 <= d.Length) format = BitConverter.ToUInt16(d, body + 24);
                }
                else if (id == "data")
                {
                    dataStart = body;
                    dataLen = (int)Math.Min(size, d.Length - body);
                    break;
                }
                pos = (int)Math.Min(d.Length, body + size + (size & 1));
            }
            if (dataStart < 0 || channels <= 0 || rate <= 0) return false;
            if (!(format == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32)) && !(format == 3 && bits == 32)) return false;
            int bytes = bits / 8;
            int frames = dataLen / (bytes * channels);
            if (frames == 0) return false;
            samples = new float[frames * channels];
            int p = dataStart;
            for (int i = 0; i < samples.Length; i++, p += bytes)
            {
                samples[i] = format == 3 ? BitConverter.ToSingle(d, p) : bits switch
                {
                    8 => (d[p] - 128) / 128f,
                    16 => BitConverter.ToInt16(d, p) / 32768f,
                    24 => ((d[p] | (d[p + 1] << 8) | (d[p + 2] << 16)) << 8 >> 8) / 8388608f,
                    _ => BitConverter.ToInt32(d, p) / 2147483648f,
                };
            }
            return true;
        }

        static bool DecodeMp3(byte[] d, out float[] samples, out int channels, out int rate)
        {
            samples = null;
            using var mpeg = new MpegFile(new MemoryStream(d));
            var all = new List<float>();
            var buffer = new float[8192];
            int read;
            while ((read = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                for (int i = 0; i < read; i++) all.Add(buffer[i]);
            channels = mpeg.Channels;
            rate = mpeg.SampleRate;
            if (channels <= 0 || rate <= 0 || all.Count < channels) return false;
            samples = all.GetRange(0, all.Count - all.Count % channels).ToArray();
            return true;
        }
    }
}

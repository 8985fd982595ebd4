// Stand-in for the microphone: what the player's `say` command (or a test) makes the running
// speech recognizers hear.
using System.Collections.Generic;
using UnityEngine.Windows.Speech;

namespace UnityStub
{
    public static class Speech
    {
        /// <summary>Makes the running speech-to-text session and dictation recognizers hear the text,
        /// on the frame thread; returns one line saying who heard it (`[speech] nobody is listening` when none).</summary>
        public static string Say(string text)
        {
            text = (text ?? "").Trim();
            DictationRecognizer.Sync();
            var heard = new List<string>();
            if (SpeechToText.Hear(text)) heard.Add("speech-to-text");
            foreach (var r in DictationRecognizer.Running) { r.Hear(text); heard.Add("dictation"); }
            if (heard.Count == 0) return "[speech] nobody is listening";
            return "[speech] heard \"" + text + "\" (" + string.Join(", ", heard) + ")";
        }
    }
}

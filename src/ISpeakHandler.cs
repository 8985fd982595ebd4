using UnityEngine;

namespace MiniGameFrameWork
{
    /// <summary>
    /// The speaking part of a mini-game: it listens through the recogniser the game screen hands it.
    /// </summary>
    public class ISpeakHandler : MonoBehaviour
    {
        public CustomSpeechRecognizer speechRecognizer;

        public void SetSpeechPlugin(CustomSpeechRecognizer recognizer) => speechRecognizer = recognizer;
    }
}

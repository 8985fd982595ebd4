using UnityEngine;

/// <summary>
/// The game screen's speech recogniser, handed on to the steps that listen (iSpeak mini-games and
/// stories).
/// </summary>
public class CustomSpeechRecognizer : MonoBehaviour
{
}

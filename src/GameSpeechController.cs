using UnityEngine;

/// <summary>
/// The speech part of the iSpeak (type 1) and voice (type 11) lesson steps; the game screen sets
/// the step id and which of the two it is.
/// </summary>
public class GameSpeechController : MonoBehaviour
{
    public int gameId;
    public bool ISpeakLoai1;
}

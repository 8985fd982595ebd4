using UnityEngine;

/// <summary>
/// The flash-card game (built-in lesson step 14). The game screen sets the step id it plays.
/// </summary>
public class GameFlashCardManager : MonoBehaviour
{
    public int gameID;
}

using UnityEngine;

/// <summary>
/// The new version of mini-game 2 (built-in lesson step 13). The game screen sets the step id it plays.
/// </summary>
public class Game2NewController : MonoBehaviour
{
    public int gameId;
}

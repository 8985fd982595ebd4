using UnityEngine;

/// <summary>
/// The drag-and-drop game (built-in lesson step 3). The game screen sets the step id it plays.
/// </summary>
public class GameKeoThaController : MonoBehaviour
{
    public int gameId;
}

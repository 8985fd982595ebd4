using UnityEngine;

/// <summary>
/// The number-writing game (built-in lesson step 6). The game screen sets the step id it plays.
/// </summary>
public class NumberController : MonoBehaviour
{
    public int gameId;
}

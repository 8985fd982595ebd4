using UnityEngine;

/// <summary>
/// The presentation game (built-in lesson step 15). The game screen sets the step id it plays.
/// </summary>
public class GameThuyetTrinhManager : MonoBehaviour
{
    public int gameID;
}

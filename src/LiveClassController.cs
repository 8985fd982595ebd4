using UnityEngine;

/// <summary>
/// The live class's lobby. Its statics carry the live class's state between the game screen and
/// the live class (LiveClassControler reads them).
/// </summary>
public class LiveClassController : MonoBehaviour
{
    /// <summary>The final score of the live class's game, set by the game screen.</summary>
    public static int scroreLiveClass;
}

using UnityEngine;

/// <summary>
/// Placeholder of the live class screen (src/LiveClassControler.cs, still on the build's remove
/// list) with the one member the game screen calls; delete this file when that one is built.
/// </summary>
public class LiveClassControler : MonoBehaviour
{
    /// <summary>The back key during a live class: leaves the live class's game.</summary>
    public void OnClickBackLiveClass()
    {
        Define.unloadSceneAddtive(Define.SCENE_GAME);
    }
}

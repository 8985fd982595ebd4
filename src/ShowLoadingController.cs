using System.Collections;
using UnityEngine;

/// <summary>
/// The loading scene (Define.SCENE_SHOW_LOADING_MAIN): shown for one frame between two scenes, then
/// it loads the scene set in nextScene (the splash scene when none is set).
/// </summary>
public class ShowLoadingController : MonoBehaviour
{
    /// <summary>The scene to load after the loading screen. Used once, then cleared.</summary>
    public static string nextScene;

    private IEnumerator Start()
    {
        // One frame lets the loading screen show before the next scene starts loading.
        yield return null;
        string scene = string.IsNullOrEmpty(nextScene) ? Define.SCENE_SPLASH : nextScene;
        nextScene = null;
        Define.loadScene(scene);
    }
}

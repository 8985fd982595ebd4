using UnityEngine;

/// <summary>
/// The Math home screen. Only what the line alerts call on it is here: the popup canvas and the
/// Pro offer opened from an alert's "see more".
/// </summary>
public class MathManager : MonoBehaviour
{
    /// <summary>The Math screen now open; null on every other scene.</summary>
    public static MathManager instance;

    /// <summary>The canvas the popups (and the waiting spinner) open on.</summary>
    public Transform canvasPopup;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// "See more" on a line alert: opens the Pro offer over the Math screen.
    /// </summary>
    public void CheckEventBabilalaProFromLineAlert()
    {
        Define.loadSceneAddtive(Define.SCENE_MHBL_BABILALA_PRO);
    }
}

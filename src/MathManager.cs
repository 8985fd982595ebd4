using UnityEngine;

/// <summary>
/// The Math home screen. Only what the line alerts and its popups call on it is here: the popup
/// canvas, the Pro offer opened from an alert's "see more", and its parent gate.
/// </summary>
public class MathManager : MonoBehaviour
{
    /// <summary>The Math screen now open; null on every other scene.</summary>
    public static MathManager instance;

    /// <summary>The canvas the popups (and the waiting spinner) open on.</summary>
    public Transform canvasPopup;

    /// <summary>The parent gate shown before a purchase.</summary>
    public GameObject panelParentGate;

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

    public void PostEventShowParentGate(bool isShow)
    {
        panelParentGate.SetActive(isShow);
    }
}

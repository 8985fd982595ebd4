using UnityEngine;

/// <summary>
/// The Math sticker screen. Only what its register popup (RegisterMHBLMathFromPopup) calls is
/// here: the instance of the open screen and the way to the registration.
/// </summary>
public class PanelStickerMath : MonoBehaviour
{
    public static PanelStickerMath instance;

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

    /// <summary>Opens the registration; leaving it comes back to the Math screens.</summary>
    public void GoToMHBL()
    {
        DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.MATH;
        MHBLClass.MoveMHBL();
    }
}

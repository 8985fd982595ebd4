using UnityEngine;

/// <summary>
/// The paid-package (VAS) offer shown during a live class (LiveClassControler, at the class's
/// commercial second).
/// </summary>
public class PanelRegisterVAS : MonoBehaviour
{
    /// <summary>Whether the offer comes from a live class.</summary>
    public bool isFromLiveClass;

    public void Init(bool fromLiveClass)
    {
        isFromLiveClass = fromLiveClass;
        gameObject.SetActive(true);
        Debug.Log("VAS offer shown" + (fromLiveClass ? " in the live class" : ""));
    }
}

using UnityEngine;

/// <summary>
/// The Math home screen. Only what its popups call is here: the instance of the open screen and
/// its parent gate.
/// </summary>
public class MathManager : MonoBehaviour
{
    /// <summary>The Math screen now open; null on every other scene.</summary>
    public static MathManager instance;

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

    public void PostEventShowParentGate(bool isShow)
    {
        panelParentGate.SetActive(isShow);
    }
}

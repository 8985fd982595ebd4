using UnityEngine;

/// <summary>
/// The screen's orientation for the scenes that ask for it: landscape left, or let the device turn.
/// </summary>
public class FullScreen : MonoBehaviour
{
    public static FullScreen instance;

    private void Awake()
    {
        instance = this;
    }

    public void ShowLandScapeLeft(bool isLandscapeLeft)
    {
        Screen.orientation = isLandscapeLeft ? ScreenOrientation.LandscapeLeft : ScreenOrientation.AutoRotation;
    }
}

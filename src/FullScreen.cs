using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The app's screen setup, kept by the first scene: the orientation, and the canvas scalers whose
/// width-or-height match the screens change (Loadding, the Benefit panel).
/// </summary>
public class FullScreen : MonoBehaviour
{
    public static FullScreen instance;

    public List<CanvasScaler> scalers = new List<CanvasScaler>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>Landscape (left) when true, portrait when false.</summary>
    public void ShowLandScapeLeft(bool isLandscape)
    {
        Screen.orientation = isLandscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }
}

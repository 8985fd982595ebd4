using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen's orientation and the scene's canvas scalers: the home and the sticker screens turn
/// to landscape, the registration panel back to portrait.
/// </summary>
public class FullScreen : MonoBehaviour
{
    public static FullScreen instance;

    /// <summary>The scene's canvas scalers; the first one is the main canvas.</summary>
    public List<CanvasScaler> scalers = new List<CanvasScaler>();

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
    /// True turns the screen to landscape (left), with the canvases matched on their height; false
    /// turns it to portrait, matched on their width.
    /// </summary>
    public void ShowLandScapeLeft(bool landscape)
    {
        Screen.orientation = landscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        foreach (var scaler in scalers)
        {
            scaler.matchWidthOrHeight = landscape ? 1 : 0;
        }
    }
}

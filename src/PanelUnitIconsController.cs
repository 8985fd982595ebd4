using UnityEngine;

/// <summary>
/// The unit icons of the home screen; with an event theme ready their holiday decoration shows.
/// </summary>
public class PanelUnitIconsController : MonoBehaviour
{
    public static PanelUnitIconsController instance;

    /// <summary>The theme's decoration over the icons.</summary>
    public GameObject themeDecoration;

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

    public void ShowTheme()
    {
        themeDecoration.SetActive(ThemeController.Instance.IsThemePrepare());
    }
}

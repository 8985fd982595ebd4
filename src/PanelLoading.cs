using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading panel of a download: its progress bar and percent text. The loaders
/// (LoadingPanelController, MarketGamesLoader) drive it.
/// </summary>
public class PanelLoading : MonoBehaviour
{
    public Slider _slider;
    public Text textLoading;
}

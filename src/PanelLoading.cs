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
    /// <summary>The bar's fill image, the owl and the ship that fly between the two points.</summary>
    public GameObject FillFake, Owl, PhiThuyen;
    public Transform PointTo, PointFrom;
}

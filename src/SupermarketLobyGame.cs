using UnityEngine;

/// <summary>
/// The supermarket scene itself: the level its mini-games are played at (the user's English
/// level), the end of its loading screen once the lobby stands, and the way to the registration
/// flow from its MHBL button.
/// </summary>
public class SupermarketLobyGame : MonoBehaviour
{
    public int _level;

    private void Start()
    {
        _level = DataManager.Instance.getIdLevel();
        MarketGamesLoader loader = FindObjectOfType<MarketGamesLoader>();
        if (loader != null)
        {
            loader.isStartGetResourcesGame = true;
        }
    }

    public void OnClickMHBL()
    {
        MHBLClass.MoveMHBL();
    }
}

using AdjustMKTPopup;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Footer banner filled from marketing popup data under the key "BannerFooter".
/// </summary>
public class BannerFooter : MarketingPopup
{
    // Start is called before the first frame update
    void Start()
    {
        InitData();
    }

    void InitData()
    {
        FetchDataPopup("BannerFooter", imgBackground, imgClose, audioSource, null).Forget();
    }
}

using UnityEngine;

/// <summary>
/// The flash sale offered to users without an English package after they finish level 1. The
/// server's getConfig sets the switch and the day counts (IS_ON_FLASH_SALE, DAYS_FLASH_SALE,
/// DAYS_FLASH_SALE_ALIVE, DAYS_FLASH_SALE_OFF_POPUP), Remote Config the screen versions.
/// </summary>
public static class FlashSale
{
    /// <summary>IS_ON_FLASH_SALE: the sale exists at all.</summary>
    public static bool isFlashSaleON;

    /// <summary>DAYS_FLASH_SALE: days after finishing level 1 on which the sale opens.</summary>
    public static int dayFlashSale = 14;

    /// <summary>DAYS_FLASH_SALE_ALIVE: days the sale stays open.</summary>
    public static int dayFlashSaleAlive = 14;

    /// <summary>DAYS_FLASH_SALE_OFF_POPUP: days of the sale during which its popup still shows.</summary>
    public static int dayOffPopupFlashSale = 7;

    /// <summary>Remote Config IS_ON_MHBL_FLASHSALE_VER2 / IS_ON_MHBL_VER3_FLASHSALE: the screen versions.</summary>
    public static bool IS_ON_MHBL_FLASHSALE_VER2;
    public static bool IS_ON_MHBL_FLASHSALE_VER3;

    /// <summary>
    /// While set, the next home load does not open the sale by itself (set at launch and after a
    /// logout, so the sale is not the first thing a user sees).
    /// </summary>
    public static bool isIgnoreLoadHomeFlashSale;

    /// <summary>Whether a parent gate stands before the sale's registration (on unless set off).</summary>
    public static bool IS_ON_PARENTGATE_FLASHSALE = true;

    /// <summary>Opens the sale's registration screen.</summary>
    public static void MoveMHBL()
    {
        Define.loadScene(Define.SCENE_MHBL_FLASH_SALE);
    }

    /// <summary>The screen or reminder that brought the user to the sale, for tracking.</summary>
    public static FLASH_SALE_CHANNEL channel;

    /// <summary>
    /// True while the sale runs for this user: the switch is on, the user has no English package,
    /// and the days since finishing level 1 (profile days_complete_l1) fall in
    /// [dayFlashSale, dayFlashSale + dayFlashSaleAlive). Example: 14 and 14 give days 14 to 27.
    /// Without a loaded profile there is no sale.
    /// </summary>
    public static bool isFlashSale()
    {
        if (!isFlashSaleON) return false;
        if (DataManager.Instance != null && Define.isUserVip()) return false;

        var profile = APIRequest.instance != null ? APIRequest.instance.profileUser : null;
        if (profile == null) return false;

        int daysAfterL1 = profile.days_complete_l1;
        if (daysAfterL1 <= 0) return false;

        return daysAfterL1 >= dayFlashSale && daysAfterL1 < dayFlashSale + dayFlashSaleAlive;
    }

    /// <summary>
    /// Runs after getConfig has stored the sale's values. A day count below 1 has no meaning and
    /// falls back to the same value GetConfigBabilala uses; the popup cannot outlast the sale.
    /// </summary>
    public static void ReadConfigCMS()
    {
        if (dayFlashSale <= 0) dayFlashSale = 14;
        if (dayFlashSaleAlive <= 0) dayFlashSaleAlive = 14;
        if (dayOffPopupFlashSale <= 0) dayOffPopupFlashSale = 7;
        if (dayOffPopupFlashSale > dayFlashSaleAlive) dayOffPopupFlashSale = dayFlashSaleAlive;

        Debug.Log($"Flash sale: on={isFlashSaleON}, opens on day {dayFlashSale} after level 1, " +
                  $"open {dayFlashSaleAlive} days, popup {dayOffPopupFlashSale} days");
    }

    /// <summary>
    /// At the home load: a user for whom the sale runs and who has not registered (form 3 not
    /// done) is tracked.
    /// </summary>
    public static void Tracking_FlashSale_UserLogin_NotDoneForm3()
    {
        if (isFlashSale() && !APIRequest.instance.IsRegisteredMHBL())
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("FlashSale_UserLogin_NotDoneForm3");
        }
    }

    /// <summary>
    /// Clears what belongs to the signed-in user at logout: the channel, and the next home load
    /// again skips the sale as after a launch.
    /// </summary>
    public static void Reset()
    {
        channel = default(FLASH_SALE_CHANNEL);
        isIgnoreLoadHomeFlashSale = true;
    }
}

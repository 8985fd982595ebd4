/// <summary>
/// The level-2 package offered after level 1. Its switches are Remote Config keys (defaults
/// registered by UsingFirebaseAuth) and keys of the same name in the server's getConfig list,
/// which APIRequest.SetConfigPackageLevel2 applies. getConfig answers per user, so a logout puts
/// the defaults back (ResetDataPackage2).
/// </summary>
public static class SpecialPackageLevel2
{
    public const string KEY_IS_ON_PACKAGE2 = "IS_ON_PACKAGE_LEVEL2";
    public const string KEY_IS_ON_GIFTPACKAGE2 = "IS_ON_GIFT_PACKAGE_LEVEL2";
    public const string KEY_DAYS_PACKAGE2_OFF_POPUP = "DAYS_PACKAGE_LEVEL2_OFF_POPUP";

    private const bool DEFAULT_IS_ON_PACKAGE2 = true;
    private const bool DEFAULT_IS_ON_GIFTPACKAGE2 = true;
    private const int DEFAULT_DAYS_OFF_POPUP = 30;

    /// <summary>The level-2 package is offered.</summary>
    public static bool isOnPackage2 = DEFAULT_IS_ON_PACKAGE2;

    /// <summary>The gift that comes with the level-2 package is offered.</summary>
    public static bool isOnGiftPackage2 = DEFAULT_IS_ON_GIFTPACKAGE2;

    /// <summary>Days a closed level-2 popup stays away.</summary>
    public static int daysPackage2OffPopup = DEFAULT_DAYS_OFF_POPUP;

    /// <summary>
    /// Puts the level-2 package settings back to their defaults (at logout), so the next account
    /// does not keep the previous account's values until its own getConfig arrives.
    /// </summary>
    public static void ResetDataPackage2()
    {
        isOnPackage2 = DEFAULT_IS_ON_PACKAGE2;
        isOnGiftPackage2 = DEFAULT_IS_ON_GIFTPACKAGE2;
        daysPackage2OffPopup = DEFAULT_DAYS_OFF_POPUP;
    }
}

/// <summary>
/// The subject the app is showing. DataManager.babilalaState.BabilalaEdu holds it; Define's
/// SetBabilalaEnglish / SetBabilalaMath switch it.
/// </summary>
public enum BABILALA_EDU_FOR
{
    ENGLISH,
    MATH
}

/// <summary>
/// The tab open on the category screen (videos, stories, games). NONE after a reset.
/// </summary>
public enum TYPE_TAB_CATEGORY
{
    NONE,
    VIDEO,
    STORY,
    GAME
}

/// <summary>
/// The screen that sent the user to the registration (MHBL) screen. NONE when the user came
/// there directly.
/// </summary>
public enum CHANNEL_TO_MHBL_FROM_SCENE
{
    NONE,
    CATEGORY,
    L1_NEW,
    LIVECLASS,
    MATH,
    STICKER,
    SUPPERMARKET
}

/// <summary>
/// The popup or screen that opened the parent-info form. Its name is sent as the "channel" of
/// the registration tracking events (MHBLClass), so the member names are the tracked values.
/// </summary>
public enum CHANNEL_INFO_PARENT
{
    other,
    Category_GiftBox,
    PopUpLockSticker,
    PopupSuccessRegis,
    PopupSpinGift
}

/// <summary>
/// Where a registration result came from; the member names are the tracked values, as for
/// CHANNEL_INFO_PARENT.
/// </summary>
public enum REGISTER_RESULT_SOURCE
{
    other,
    Category_GiftBox,
    PopUpLockSticker,
    PopupSpinGift
}

/// <summary>
/// The state of the game screen. NONE after a reset.
/// </summary>
public enum STATE_GAME
{
    NONE
}

/// <summary>
/// Where a free user stands with the free trial. NONE until the trial is known to be complete.
/// </summary>
public enum STATE_USER_FREE
{
    NONE,
    COMPLETE_TRIAL
}

/// <summary>
/// The video player the live video call uses (Remote Config "IsUsingAVProVideoCall").
/// </summary>
public enum TYPE_VIDEO_CALL
{
    VIDEO_PLAYER_UNITY,
    AVPRO
}

/// <summary>
/// The gift the English category screen offers. Define.checkNewDay sets DAILY on a new day.
/// </summary>
public enum TYPE_GIFT_CATEGORY_ENGLISH
{
    NONE,
    DAILY
}

/// <summary>
/// The screen or reminder that brought the user to the flash sale (FlashSale.channel), for
/// tracking. None when unknown.
/// </summary>
public enum FLASH_SALE_CHANNEL
{
    None,
    Notification4,
    GiftBoxSuperMarket4
}

// Remote Config switches read by DataManager. Each is filled by casting "BooleanValue ? 0 : 1",
// so TRUE (or ON) must be 0 and the other value 1.

public enum REMOTE_CONFIG_MATH_FREETRIAL_MHBL
{
    TRUE = 0,
    FALSE = 1
}

public enum REMOTE_CONFIG_MATH_ACTIVE_MHBL
{
    TRUE = 0,
    FALSE = 1
}

public enum REMOTE_ONBOARDING
{
    TRUE = 0,
    FALSE = 1
}

public enum REMOTE_CONFIG_MHBL
{
    TRUE = 0,
    FALSE = 1
}

/// <summary>
/// Remote Config "rule_verify_form3": ON only for the exact text "on".
/// </summary>
public enum REMOTE_RULE_AGE_FORM_3
{
    ON = 0,
    OFF = 1
}

/// <summary>
/// The local reminders CasePushNotificationCtrls schedules: the five flash-sale reminders, then
/// the six Tet reminders. The values are fixed: the value is the index of the reminder in
/// userNotificationAll, the flash-sale set is 0-4 and the Tet set 5-10 when the sent history is
/// pruned, and a Tet payload is "tet2024_us_" + (value + 1).
/// </summary>
public enum TYPE_NOTIFICATION
{
    US_8 = 0,
    US_9 = 1,
    US_10 = 2,
    US_11 = 3,
    US_12 = 4,
    US_TET_1 = 5,
    US_TET_2 = 6,
    US_TET_3 = 7,
    US_TET_4 = 8,
    US_TET_5 = 9,
    US_TET_6 = 10
}

/// <summary>
/// How often a local reminder repeats.
/// </summary>
public enum TYPE_REPEAT
{
    ONE_TIMES
}

/// <summary>
/// The English-side settings, each an enum nested here.
/// </summary>
public static class ENGLISH_BABILALA
{
    /// <summary>The kind of English lesson being played.</summary>
    public enum TYPE_LESSION
    {
        CAR,
        ACTIVITIES
    }

    /// <summary>Remote Config "RegisterABOptimizeIAP": the purchase screen variant.</summary>
    public enum AB_TESTING_OPTIMIZE_IAP
    {
        UI_DEFAULT,
        UI_OPTION_1,
        UI_OPTION_2,
        UI_OPTION_3
    }

    // Remote Config switches filled by casting "BooleanValue ? 0 : 1": TRUE must be 0.

    /// <summary>"lock_report_l1".</summary>
    public enum REMOTE_CONFIG_LOCK_REPORT
    {
        TRUE = 0,
        FALSE = 1
    }

    /// <summary>"mgm_account".</summary>
    public enum REMOTE_CONFIG_MGM_ACCOUNT
    {
        TRUE = 0,
        FALSE = 1
    }

    /// <summary>"popupsticker_remote".</summary>
    public enum REMOTE_CONFIG_POPUP_STICKER
    {
        TRUE = 0,
        FALSE = 1
    }

    /// <summary>"MHBL_LDP".</summary>
    public enum REMOTE_CONFIG_LDP
    {
        TRUE = 0,
        FALSE = 1
    }

    /// <summary>"IsEnableTypeUserForm2".</summary>
    public enum REMOTE_ENABLE_TYPE_USER_FORM_2
    {
        TRUE = 0,
        FALSE = 1
    }
}

/// <summary>
/// The Math-side settings, each an enum nested here.
/// </summary>
public static class MATH_BABILALA
{
    /// <summary>How the user is moved to the Math registration screen. NONE after a reset.</summary>
    public enum TYPE_MOVE_MHBL
    {
        NONE
    }

    /// <summary>The "Math needs a package" popup to show. NONE after a reset.</summary>
    public enum POPUP_VIP
    {
        NONE
    }

    /// <summary>Server config "IS_ON_PARENTGATE_MATH": whether Math asks for the parent gate.</summary>
    public enum IS_ON_PARENTGATE_MATH
    {
        ON,
        OFF
    }

    /// <summary>The Math popup that sent the user to registration, sent with its view and click events.</summary>
    public enum SOURCE_TO_MATH_MHBL
    {
        NONE,
        StickerMath,
        StickerMathFree
    }
}

/// <summary>
/// The level 1 report that led to a registration, for tracking. None once the registration
/// screen is left.
/// </summary>
public enum REGISTER_RESULT_SOURCE_REPORT
{
    None
}

/// <summary>
/// Where the Math parent gate leads once passed: BENEFIT is the registration the Benefit popup
/// asked for.
/// </summary>
public enum PARENT_GATE_MATH_SCENE_MOVE
{
    NONE,
    BENEFIT
}

/// <summary>
/// The subject of the part the game screen is downloading; it picks the analytics events of the
/// download (DataManager.babilalaState.stateGameThread).
/// </summary>
public enum STATE_DOWNLOAD_THREAD
{
    ENGLISH,
    MATH
}

/// <summary>
/// A step's platform type, the number before the first '.' of its platform_code. Types up to 99
/// are the built-in games (7 is a video); 100 and 102 are the extra racing and tracing games, 101
/// the level-3 story, and 200 or more the big games that GameLoader builds.
/// </summary>
public enum eGamePlatform
{
    G_PLATFORM_VIDEO_GAME = 7,
    G_PLATFORM_EXTRA_RACING = 100,
    G_PLATFORM_STORY_LVL3 = 101,
    G_PLATFORM_EXTRA_TRACING = 102
}

/// <summary>
/// The PlayerPrefs keys the app stores its state under, and the values some of them hold. Each
/// key is its own name, so no two keys share a slot.
/// </summary>
public static class DataInfo
{
    // Values of the YES/NO flags.
    public const string YES = "YES";
    public const string NO = "NO";

    // Values of KEY_L1_TYPE: the age type of the level 1 content ("2" is the hard type, the same
    // value Define.getClassify sends for it). "HART" is the name the code uses.
    public const string TYPE_L1_EASY = "1";
    public const string TYPE_L1_HART = "2";

    // Account: written at sign-up and login (user id and profile id as int, token as string).
    public const string KEY_USER_ID = "KEY_USER_ID";
    public const string KEY_PROFILE_ID = "KEY_PROFILE_ID";
    public const string KEY_TOKEN = "KEY_TOKEN";
    /// <summary>The push (Firebase) token, kept in FileBasedPrefs.</summary>
    public const string TOKEN_FIREBASE = "TOKEN_FIREBASE";

    public const string KEY_L1_TYPE = "KEY_L1_TYPE";
    /// <summary>YES once the Form3 registration succeeded on this device.</summary>
    public const string REGISTER_FORM_V3_SUCCESS = "REGISTER_FORM_V3_SUCCESS";
    /// <summary>The registration form's parent name, phone and address (MHBLFormRegisterController).</summary>
    public const string NAME_MHBL = "NAME_MHBL";
    public const string PHONE_MHBL = "PHONE_MHBL";
    public const string ADDRESS_MHBL = "ADDRESS_MHBL";

    // Daily reset (Define.checkNewDay): dates as "MM/dd/yyyy", flags as YES/NO, counts as int.
    public const string KEY_TIME_LOGIN_CATEGORY = "KEY_TIME_LOGIN_CATEGORY";
    public const string KEY_HAS_SET_COUNT_GAME_CATEGORY = "KEY_HAS_SET_COUNT_GAME_CATEGORY";
    public const string KEY_HAS_LEARNED_A_DAY = "KEY_HAS_LEARNED_A_DAY";
    public const string KEY_SHOW_GIFT_DAILY = "KEY_SHOW_GIFT_DAILY";
    public const string KEY_SHOW_LIMIT_L2_L3 = "KEY_SHOW_LIMIT_L2_L3";
    public const string KEY_SHOW_NEW_PART_FLASH_SALE = "KEY_SHOW_NEW_PART_FLASH_SALE";
    public const string KEY_SHOW_ENGLISH_BABILALA_PRO = "KEY_SHOW_ENGLISH_BABILALA_PRO";
    public const string KEY_SHOW_MATH_BABILALA_PRO = "KEY_SHOW_MATH_BABILALA_PRO";
    public const string KEY_SAVE_DATE_NORMAL_MHBL_VERIFY = "KEY_SAVE_DATE_NORMAL_MHBL_VERIFY";
    public const string KEY_IGNORE_LINE_ALERT_ENGLISH = "KEY_IGNORE_LINE_ALERT_ENGLISH";
    public const string KEY_IGNORE_LINE_ALERT_MATH = "KEY_IGNORE_LINE_ALERT_MATH";
    public const string KEY_TIME_UNLOCK_PART_MATH = "KEY_TIME_UNLOCK_PART_MATH";
    public const string KEY_HAS_SET_MAX_PART_MATH = "KEY_HAS_SET_MAX_PART_MATH";
    public const string KEY_SHOW_GUIDING_MATH = "KEY_SHOW_GUIDING_MATH";
    public const string KEY_SHOW_NOTICE_GIFT = "KEY_SHOW_NOTICE_GIFT";
    public const string KEY_SHOW_GIFT_DAILY_MATH_LESSON_CONTENT_LIMIT = "KEY_SHOW_GIFT_DAILY_MATH_LESSON_CONTENT_LIMIT";

    // Free-user counters (int).
    public const string KEY_LENGTH_GAME_CATEGORY = "KEY_LENGTH_GAME_CATEGORY";
    public const string KEY_LENGTH_PART_FREE_USER_MATH = "KEY_LENGTH_PART_FREE_USER_MATH";

    // Dates ("ddMMyyyy") on which a popup was last shown.
    public const string KEY_SHOW_SUGGEST_LEARN_MATH = "KEY_SHOW_SUGGEST_LEARN_MATH";
    public const string KEY_SHOW_DAILY_LESSONS = "KEY_SHOW_DAILY_LESSONS";

    // Local reminders: the JSON history (CasePushNotificationCtrls) and the once-per-install
    // YES flags of the flash-sale and Tet sets.
    public const string DATA_INFO_NOTIFICATION = "DATA_INFO_NOTIFICATION";
    public const string DATA_INFO_NOTIFICATION_SENT = "DATA_INFO_NOTIFICATION_SENT";
    public const string KEY_SAVE_PUSH_NOTIFICATION_FLASH_SALE = "KEY_SAVE_PUSH_NOTIFICATION_FLASH_SALE";
    public const string KEY_SAVE_PUSH_NOTIFICATION_TET_2024 = "KEY_SAVE_PUSH_NOTIFICATION_TET_2024";
}

using System;

/// <summary>
/// The Math subject: the lesson being played, the flags of the Math screens, and the Math limits
/// that getConfig sends (lessons per week by VIP level, lesson content per level, the free user's
/// daily parts). The starting values are the fallbacks APIRequest.GetConfigBabilala uses for an
/// unreadable value.
/// </summary>
[Serializable]
public class BabilalaMathConfig
{
    // The lesson being played.
    public int idLessonMath;
    public int idPartMath;
    public int idUnitMath;
    public int idLevelMath = 31;
    public int levelMath = 1;
    public string titleLessonMath;
    public string lessonCodeMath;
    public string partCodeMath;
    public int countLessonPlayed;
    public int countPartPlayed;

    /// <summary>The sticker the current Math lesson gives (LocalStickerProfile.DoUnlockStickerMath).</summary>
    public int idSticker;

    // Flags of the Math screens, cleared by DataManager.ResetDataMath.
    public bool isPartCurrentCompleteMath;
    public bool isPartFinalyOfLessonMath;
    public bool isClickBackPart;
    public bool isLessonContentLimit;
    public bool isLessonContentCanLearn;
    public bool isOpenPartReportPrevious;
    public bool isOpenLessonAutoWhenLock;
    public bool isShowAlertTutorial;
    public bool isClickBackPartReport;
    public bool isLessonCurrentCompleteMath;
    public bool isLevelCurrentCompleteMath;
    public bool isIgnoreShowMHBLFromLevel;
    /// <summary>A Math popup (the Benefit popup) is waiting to be shown; cleared when it closes.</summary>
    public bool isShowPopupMath;
    /// <summary>The Math popup that sent the user to registration (RegisterMHBLMathFromPopup).</summary>
    public MATH_BABILALA.SOURCE_TO_MATH_MHBL sourceToMathMHBL = MATH_BABILALA.SOURCE_TO_MATH_MHBL.NONE;
    public MATH_BABILALA.TYPE_MOVE_MHBL typeMoveMHBL = MATH_BABILALA.TYPE_MOVE_MHBL.NONE;
    public MATH_BABILALA.POPUP_VIP typePopupRequireVipMath = MATH_BABILALA.POPUP_VIP.NONE;

    /// <summary>
    /// IS_ON_PARENTGATE_MATH: whether the Math screens ask the parent gate before a purchase. On
    /// until the server says otherwise.
    /// </summary>
    public MATH_BABILALA.IS_ON_PARENTGATE_MATH isOnParentGateMath = MATH_BABILALA.IS_ON_PARENTGATE_MATH.ON;

    /// <summary>
    /// Parts a free user may still play today. Define.checkNewDay refills it to
    /// Define.MAX_GAME_PER_DAY_USER_FREE, DataManager.SaveNumLessonFreeUser spends one.
    /// </summary>
    public int maxPartOnDayFreeUserMath = 2;

    /// <summary>CATEGORY_GAME_MATH_LIMIT_CONTENT: category games given when the Math content limit is reached (1-10).</summary>
    public int mathGameLimitContent = 1;

    /// <summary>MATH_LESSON_PER_WEEK_UN_VIP: Math lessons per week for a user without Math VIP.</summary>
    public int maxLessonPerWeekMath = 2;

    /// <summary>MATH_LESSON_PER_WEEK_VIP_LV1..LV7: Math lessons per week for a Math VIP, by level.</summary>
    public int maxLessonPerWeekMathVipLv1 = 2;
    public int maxLessonPerWeekMathVipLv2 = 2;
    public int maxLessonPerWeekMathVipLv3 = 2;
    public int maxLessonPerWeekMathVipLv4 = 2;
    public int maxLessonPerWeekMathVipLv5 = 2;
    public int maxLessonPerWeekMathVipLv6 = 1;
    public int maxLessonPerWeekMathVipLv7 = 1;

    /// <summary>MATH_LEVEL_ACTIVE_VER2 / MATH_LEVEL_UPLOADED_VER2: levels open to play and levels with content.</summary>
    public int maxLevelActiveMath = 1;
    public int maxLevelUploadedMath = 5;

    /// <summary>API_LESSON_LIMIT_MATH and _LV2.._LV7: lessons with content, by level.</summary>
    public int maxLessonContentProductMath = 40;
    public int maxLessonContentProductMathLv2 = 25;
    public int maxLessonContentProductMathLv3 = 25;
    public int maxLessonContentProductMathLv4 = 25;
    public int maxLessonContentProductMathLv5 = 25;
    public int maxLessonContentProductMathLv6 = 1;
    public int maxLessonContentProductMathLv7 = 1;

    /// <summary>LESSON_LIMIT_MATH_FREEUSER / LEVEL_LIMIT_MATH_FREEUSER: what a free Math user may open.</summary>
    public int numberLessonsWithinLimitForMathFree = 3;
    public int levelLimitForMathFree = 2;

    /// <summary>
    /// IS_ON_ONSCREEN_HOMEMATH: a user with Math VIP only is shown the Math home instead of the
    /// English one.
    /// </summary>
    public bool isOnScreenMathWhenVipMath;

    /// <summary>
    /// True when the English entry points are hidden: the switch above is on and the user has a
    /// Math package but no English one.
    /// </summary>
    public bool isOffEnglishForVipMath()
    {
        return isOnScreenMathWhenVipMath && Define.isUserVipMath() && !Define.isUserVip();
    }
}

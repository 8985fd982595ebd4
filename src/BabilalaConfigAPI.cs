using System;
using System.Collections.Generic;

/// <summary>
/// Settings that come from the app's own server: the getConfig list (APIRequest.GetConfigBabilala)
/// and the user's paid packages (DataManager.FetchDataPackageProduct). The starting values are the
/// fallbacks GetConfigBabilala uses when a key is present but unreadable.
/// </summary>
[Serializable]
public class BabilalaConfigAPI
{
    /// <summary>
    /// The user's paid packages with the days since each was activated, one entry per product
    /// ("LORRORIX" for English, "BABIMATHS" for Math).
    /// </summary>
    public List<PackageProduct> packageProducts = new List<PackageProduct>();

    /// <summary>DAYS_AFTER_ACTIVE_ENGLISH: days an English package must be active before Math is offered.</summary>
    public int dayAfterVipEnglish = 14;

    /// <summary>NUM_LESSON_COMPLETE_ENGLISH.</summary>
    public int numLessonCompleteEnglish = 1;

    /// <summary>DAY_OFF_MHBL_MATH: days after a Math registration before the Math offer shows again.</summary>
    public int dayOffMHBLMath = 30;

    /// <summary>DAY_ON_POPUP_RECOMMEND_TD: package age, in days, before a full English VIP sees the daily-lessons popup.</summary>
    public int showPopupByUnlimitedVip = 15;

    /// <summary>DAY_ON_POPUP_RECOMMEND_KTD: the same for a limited English VIP.</summary>
    public int showPopupByLimitedVip = 20;

    /// <summary>LIST_KEY_ERROR_VIDEO: error texts of the video player that count as a broken video.</summary>
    public List<string> listErrorKeyVideo = new List<string>();

    public bool isUsingMHBLBundleEnglish;
    public bool isUsingSuggestMathFromEnglish;
    public bool isUsingSpecialPackage;
    public bool isUsingSpecialPackageMath;
    public bool isUsingSpecialPackageCategory;
    public bool isUsingSummerPackage2024;
    public bool isOffHasPhoneB2B;
    public bool isUsingAdjustPopupMKT;
    public bool isUsingSkipPartL1;
    public bool isUsingSwapP1L1;
    public bool isUsingSwapP2L1;
    public bool isUsingSwapP3L1;

    /// <summary>IS_ON_POPUP_RECOMMEND: whether the daily-lessons popup may show at all.</summary>
    public bool isUsingDailyLessonsPopup;

    /// <summary>
    /// Parent age ranges ("min-max") checked by the registration forms: REMOTE_AGE_FORM_3,
    /// NORMAL_FORM3_VERIFY_AGE and RANGE_AGEGATE_MHBL_MATHFREE.
    /// </summary>
    public string rangeVerifyAgeForm3 = "18-100";
    public string rangeVerifyAgeForm3Normal = "18-100";
    public string rangeVerifyAgeFreeUserMathNew = "18-45";
}

using System;

/// <summary>
/// The Firebase Remote Config switches DataManager.GetRemoteConfigBabilala reads. A boolean switch
/// is kept as an enum whose value 0 means true (on) and 1 false (off), the mapping the readers use.
/// Until the first read, each field holds the default the app registers for its key
/// (UsingFirebaseAuth.DemoRemoteConfigSetDefaultValues).
/// </summary>
[Serializable]
public class BabilalaRemoteConfig
{
    public ENGLISH_BABILALA.TYPE_LESSION typeLession = ENGLISH_BABILALA.TYPE_LESSION.CAR;

    /// <summary>Key "RegisterABOptimizeIAP".</summary>
    public ENGLISH_BABILALA.AB_TESTING_OPTIMIZE_IAP abTestingIAP = ENGLISH_BABILALA.AB_TESTING_OPTIMIZE_IAP.UI_DEFAULT;

    /// <summary>Key "lock_report_l1" (default true: the report is locked).</summary>
    public ENGLISH_BABILALA.REMOTE_CONFIG_LOCK_REPORT remoteLockReport = ENGLISH_BABILALA.REMOTE_CONFIG_LOCK_REPORT.TRUE;

    /// <summary>Key "mgm_account" (default true).</summary>
    public ENGLISH_BABILALA.REMOTE_CONFIG_MGM_ACCOUNT remoteMGM = ENGLISH_BABILALA.REMOTE_CONFIG_MGM_ACCOUNT.TRUE;

    /// <summary>Key "os_webcam_require": the lowest OS version the video call accepts.</summary>
    public string osWebcamRequire = "12.4";

    public STATE_USER_FREE stateUserFree;

    /// <summary>Key "IsUsingAVProVideoCall" (default false: Unity's own video player).</summary>
    public TYPE_VIDEO_CALL typeVideoCall = TYPE_VIDEO_CALL.VIDEO_PLAYER_UNITY;

    /// <summary>Key "popupsticker_remote" (default true).</summary>
    public ENGLISH_BABILALA.REMOTE_CONFIG_POPUP_STICKER remotePopupSticker = ENGLISH_BABILALA.REMOTE_CONFIG_POPUP_STICKER.TRUE;

    /// <summary>Key "MHBL_LDP" (default true).</summary>
    public ENGLISH_BABILALA.REMOTE_CONFIG_LDP remoteLDP = ENGLISH_BABILALA.REMOTE_CONFIG_LDP.TRUE;

    /// <summary>Key "IsEnableTypeUserForm2" (default true).</summary>
    public ENGLISH_BABILALA.REMOTE_ENABLE_TYPE_USER_FORM_2 remoteTypeUserForm2 = ENGLISH_BABILALA.REMOTE_ENABLE_TYPE_USER_FORM_2.TRUE;

    /// <summary>Key "MathFreeTrialMHBL" (default false, so 1).</summary>
    public REMOTE_CONFIG_MATH_FREETRIAL_MHBL remoteMathFreetrialMHBL = (REMOTE_CONFIG_MATH_FREETRIAL_MHBL)1;

    /// <summary>Key "MathMHBLActive" (default true).</summary>
    public REMOTE_CONFIG_MATH_ACTIVE_MHBL remoteMathActiveMHBL = REMOTE_CONFIG_MATH_ACTIVE_MHBL.TRUE;

    /// <summary>
    /// Key "Onboarding_New_Test". An unset key counts as on (see GetValueRemoteOnboarding).
    /// </summary>
    public REMOTE_ONBOARDING remoteOnboarding = REMOTE_ONBOARDING.TRUE;

    /// <summary>Key "MHBL_Namhocmoi2023" (default true).</summary>
    public REMOTE_CONFIG_MHBL remoteMHBL = REMOTE_CONFIG_MHBL.TRUE;

    /// <summary>Key "rule_verify_form3" (default "on").</summary>
    public REMOTE_RULE_AGE_FORM_3 remoteRuleAgeForm3 = REMOTE_RULE_AGE_FORM_3.ON;
}

using System;

/// <summary>
/// The on/off flags of the session that the screens set and read: parent gate steps, which popups
/// may still show, where the user came from, and switches from getConfig. DataManager.ResetDataLogOut
/// and ResetShowPopup clear them.
/// </summary>
[Serializable]
public class BabilalaKeyBool
{
    // Parent gate.
    public bool checkParentGate;
    public bool checkParentGateClose;
    public bool checkParentGateDone;
    public bool isIgnoreParentGate;

    // Popups.
    public bool checkEnablePanelPopUpUserFree;
    public bool checkVipDay;
    public bool isNotShowPopupFull;
    public bool isNotShowPopupUserFree;
    public bool isPopupUserFreeLive;
    public bool isShowUnlockPart;
    public bool isShowEffectStar;
    public bool isShowLimitL2L3;
    public bool isIgnoreShowStickerFull;
    public bool isIgnoreTutorial;

    // Where the user is and came from.
    public bool isLearnFromCategory;
    public bool isLessonComplete;
    public bool isPartFinal;
    public bool isFromSceneGame;
    public bool isLession1Car1Complete;
    public bool isBackPart;
    public bool isClickButtonSticker;
    public bool isReview;
    public bool isStartPartNew;
    public bool isStartParUnlockNew;
    public bool isClickPart;
    public bool isClickPartReport;
    public bool isLevelComplete;
    public bool isClickReportFirst;
    /// <summary>The home's gift (lucky wheel) was opened; its close clears it.</summary>
    public bool isClickGiftHome;

    /// <summary>getConfig TRIAL_LESSON_NEW_VIEW_2: the new view of the trial lesson.</summary>
    public bool isShowTrialLessonNewView;

    /// <summary>The app runs inside a native Android/iOS host (live class only); false in this build.</summary>
    public bool isBuildAndroidNative_IOS;

    /// <summary>getConfig SHOW_RATING_APP: ask the user to rate the app.</summary>
    public bool isShowRatingApp;

    /// <summary>
    /// getConfig ONBOARDING_NEW_TEST_ACTIVE: skip the new onboarding whatever Remote Config says
    /// (DataManager.isRemoteOnBoarding).
    /// </summary>
    public bool isIgnoreNewOnboarding;
}

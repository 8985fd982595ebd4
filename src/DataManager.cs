/*
 * Holds the app's shared runtime state as a scene-persistent singleton: config and key objects
 * that other code reads and writes through DataManager.Instance. GetRemoteConfigBabilala copies
 * Firebase Remote Config values into those objects or into static flags on other classes, with PC
 * builds forced to fixed values, and the isRemote* queries read them back. The Reset* methods
 * restore groups of fields to start values, and ResetDataLogOut chains most of the others. Getters
 * such as getIdPart choose English or Math fields by babilalaState.BabilalaEdu, and the other
 * methods gate popups by package days and stored dates, or pass requests and tracking to
 * APIRequest and the analytics wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Firebase.RemoteConfig;
using Spin;
using UnityEngine;

public class DataManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it pointing at the first one.
	/// </summary>
	public static DataManager Instance;
	/// <summary>
	/// Holds BabilalaEdu, which every English/Math getter below branches on, plus the game and
	/// category tab state that the reset methods clear.
	/// </summary>
	public BabilalaState babilalaState = new BabilalaState();

	// Data remote config
	public BabilalaRemoteConfig babilalaRemoteConfig = new BabilalaRemoteConfig();

	// Data config by API
	public BabilalaConfigAPI babilalaConfigAPI = new BabilalaConfigAPI();

	// Data config Lession 1: Car
	public BabilalaL1Config babilalaConfigL1 = new BabilalaL1Config();

	// Data config Math
	public BabilalaMathConfig babilalaMathConfig = new BabilalaMathConfig();

	// Data config Category
	public BabilalaCategoryConfig babilalaCategoryConfig = new BabilalaCategoryConfig();

	/// <summary>
	/// Filled in Start with one entry per level from 1 to 5.
	/// </summary>
	public BabilalaUnlockLessonConfig babilalaUnlockLessonConfig = new BabilalaUnlockLessonConfig();

	public BabilalaKeyString babilalaKeyString = new BabilalaKeyString();
	public BabilalaKeyProfile babilalaKeyProfile = new BabilalaKeyProfile();

	public BabilalaKeyBool babilalaKeyBool = new BabilalaKeyBool();

	/// <summary>
	/// Holds the English-side ids (part, lesson, unit, level) that the getters return when
	/// BabilalaEdu is ENGLISH, and the home-load counter used by isAllowShowPopupFull.
	/// </summary>
	public BabilalaKeyInt babilalaKeyInt = new BabilalaKeyInt();

	public BabilalaDictionary babilalaDictionary = new BabilalaDictionary();

	public BabilalaDateTime babilalaDate = new BabilalaDateTime();

	public BabilalaPlayerFrebs babilalaPlayerFrebs = new BabilalaPlayerFrebs();

	public BabilalaConfigLAB BabilalaConfigLAB = new BabilalaConfigLAB();

	/// <summary>
	/// The first instance claims Instance and is kept alive across scene loads, so fields set here
	/// survive scene changes.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>
	/// Averages the point of every step in APIRequest's upPoint data. With steps worth 40, 60 and
	/// 80 the sum is 180 and the result is 60. With no steps, 0/0 in float gives NaN.
	/// </summary>
	public float CalAvgPoint()
	{
		float point = 0;
		foreach (var item in APIRequest.instance.upPoint.steps.Values)
		{
			point += item.point;
		}

		return point / APIRequest.instance.upPoint.steps.Values.Count;
	}

	/// <summary>
	/// Maps a score to 1 to 3 stars: 30 or less gives 1, 31 to 79 gives 2, and 80 or more gives 3.
	/// A NaN score fails both comparisons and so gives 3 stars.
	/// </summary>
	public void ShowPartRatingScene(float point)
	{
		if (point <= 30)
		{
			babilalaKeyInt.numberStar = 1;
			return;
		}

		if (point > 30 && point < 80)
		{
			babilalaKeyInt.numberStar = 2;
			return;
		}

		babilalaKeyInt.numberStar = 3;
	}

	/// <summary>
	/// Clears the English navigation state. currentPageStory goes back to 1, not 0.
	/// </summary>
	public void ResetData()
	{
		babilalaKeyInt.idPart = 0;
		babilalaKeyInt.idLesson = 0;
		babilalaKeyInt.idLessonPreviousClicked = 0;
		babilalaDictionary.dicTotalPart.Clear();
		babilalaDictionary.dicTotalLesson.Clear();
		babilalaKeyInt.numberStar = 0;
		babilalaKeyInt.idUnit = 0;
		babilalaKeyInt.currentPageStory = 1;
		babilalaState.typeTabCategory = TYPE_TAB_CATEGORY.NONE;
	}

	/// <summary>
	/// Unlike ResetData, this sets idLesson to -1 rather than 0, and it also clears the L1 trial
	/// flags and the channel into MHBL.
	/// </summary>
	public void ResetDataPart()
	{
		babilalaKeyInt.idLesson = -1;
		babilalaKeyInt.idPart = 0;
		babilalaConfigL1.isLession123FreeTrial = false;
		babilalaConfigL1.isL1 = false;
		babilalaConfigL1.isL2 = false;
		babilalaConfigL1.isL3 = false;
		babilalaConfigL1.isInFirstPart = false;
		babilalaKeyBool.isLessonComplete = false;
		babilalaKeyInt.idLessonPreviousClicked = 0;
		babilalaDictionary.dicTotalPart.Clear();
		babilalaDictionary.dicTotalLesson.Clear();
		babilalaKeyInt.numberStar = 0;
		babilalaState.typeTabCategory = TYPE_TAB_CATEGORY.NONE;
		babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.NONE;
	}

	/// <summary>
	/// Returns every Math session field to its start value: ids to 0, titles and codes to null, all
	/// flags to false, and the state enums to NONE.
	/// </summary>
	public void ResetDataMath()
	{
		babilalaMathConfig.idLessonMath = 0;
		babilalaMathConfig.idPartMath = 0;
		babilalaMathConfig.idUnitMath = 0;
		babilalaMathConfig.titleLessonMath = null;
		babilalaMathConfig.lessonCodeMath = null;
		babilalaMathConfig.countLessonPlayed = 0;
		babilalaMathConfig.countPartPlayed = 0;
		babilalaMathConfig.isPartCurrentCompleteMath = false;
		babilalaMathConfig.isPartFinalyOfLessonMath = false;
		babilalaMathConfig.isClickBackPart = false;

		babilalaMathConfig.isLessonContentLimit = false;
		babilalaMathConfig.isLessonContentCanLearn = false;
		babilalaMathConfig.isOpenPartReportPrevious = false;
		babilalaMathConfig.isOpenLessonAutoWhenLock = false;
		babilalaMathConfig.isShowAlertTutorial = false;
		babilalaMathConfig.isClickBackPartReport = false;
		babilalaMathConfig.isLessonCurrentCompleteMath = false;
		babilalaMathConfig.isLevelCurrentCompleteMath = false;
		babilalaMathConfig.isIgnoreShowMHBLFromLevel = false;

		babilalaState.stateGame = STATE_GAME.NONE;

		babilalaMathConfig.typeMoveMHBL = MATH_BABILALA.TYPE_MOVE_MHBL.NONE;
		babilalaMathConfig.typePopupRequireVipMath = MATH_BABILALA.POPUP_VIP.NONE;
	}

	/// <summary>
	/// The selected game, story and video ids use -1 for no selection.
	/// </summary>
	public void ResetDataCategory()
	{
		babilalaCategoryConfig.isCategoryAlive = false;
		babilalaCategoryConfig.idGameSelected = -1;
		babilalaCategoryConfig.idStorySelected = -1;
		babilalaCategoryConfig.idVideoSelected = -1;
		babilalaCategoryConfig.isCheckNewDayOnly = false;
		babilalaCategoryConfig.countBackCategory = 0;
		babilalaCategoryConfig.countLoadHome = 0;
	}

	public void ResetDataHome()
	{
		babilalaKeyInt.numberStar = 0;
		babilalaCategoryConfig.idStorySelected = -1;
		babilalaKeyInt.usingSkipPanelType = 0;
		babilalaKeyString.usingSwapPartL1Code = string.Empty;
	}

	/// <summary>
	/// Sets the level defaults to level 1 and idLevel 24, the same fallback Start reads from
	/// PlayerPrefs, and clears the account profile fields.
	/// </summary>
	public void ResetDataLogOut()
	{
		// Reset data local Key
		babilalaKeyInt.level = 1;
		babilalaKeyInt.idLevel = 24;
		babilalaKeyInt.idUnit = 0;
		babilalaKeyInt.idSticker = 0;
		babilalaKeyInt.countLoadHome = 0;
		babilalaKeyInt.countLessonCompleteEnglish = 0;
		babilalaKeyInt.countPartCompleteEnglish = 0;
		babilalaKeyInt.countRegisterMHBL = 0;

		babilalaKeyBool.checkParentGate = false;
		babilalaKeyBool.checkParentGateClose = false;
		babilalaKeyBool.checkParentGateDone = false;
		babilalaKeyBool.checkEnablePanelPopUpUserFree = false;
		babilalaKeyBool.checkVipDay = false;
		babilalaKeyBool.isNotShowPopupFull = false;
		babilalaKeyBool.isNotShowPopupUserFree = false;
		babilalaKeyBool.isLearnFromCategory = false;
		babilalaKeyBool.isLessonComplete = false;
		babilalaKeyBool.isPartFinal = false;
		babilalaKeyBool.isFromSceneGame = false;
		babilalaKeyBool.isLession1Car1Complete = false;
		babilalaKeyBool.isPopupUserFreeLive = false;
		babilalaKeyBool.isBackPart = false;
		babilalaKeyBool.isShowUnlockPart = false;
		babilalaKeyBool.isClickButtonSticker = false;
		babilalaKeyBool.isShowEffectStar = false;
		babilalaKeyBool.isReview = false;
		babilalaKeyBool.isStartPartNew = false;
		babilalaKeyBool.isStartParUnlockNew = false;
		babilalaKeyBool.isClickPart = false;
		babilalaKeyBool.isClickPartReport = false;
		babilalaKeyBool.isLevelComplete = false;
		babilalaKeyBool.isClickReportFirst = false;
		babilalaKeyBool.isShowLimitL2L3 = false;
		babilalaKeyBool.isIgnoreParentGate = false;
		// The sticker data lives in LocalStickerProfile, so it is reset through its own instance.
		ResetDataStickersLocal();

		babilalaKeyProfile.token = null;
		babilalaKeyProfile.vipDay = 0;
		babilalaKeyProfile.vipDayMath = 0;
		babilalaKeyProfile.vipDayStory = 0;
		babilalaKeyProfile.deviceId = null;
		babilalaKeyProfile.userId = null;
		babilalaKeyProfile.profileid = null;

		// The chained resets come after the local fields. Some of them set fields again that were
		// already set above, such as isLessonComplete and the two popup flags, to the same values.
		ResetShowPopup();
		ResetDataMath();
		ResetDataPart();
		ResetDataHome();
		ResetDataCategory();
		FlashSale.Reset();
		SpecialPackageLevel2.ResetDataPackage2();
		TrialPartID.ClearL1ListParts();
		TrialPartsMath.ClearListPartsInL1Math();
	}

	/// <summary>
	/// Clears the flags that suppress popups, the full-sticker popup and the tutorial, so they can
	/// show again.
	/// </summary>
	public void ResetShowPopup()
	{
		babilalaKeyBool.isNotShowPopupUserFree = false;
		babilalaKeyBool.isNotShowPopupFull = false;
		babilalaKeyBool.isIgnoreShowStickerFull = false;
		babilalaKeyBool.isIgnoreTutorial = false;
	}

	/// <summary>
	/// Resets the daily category game count both in memory and in PlayerPrefs, so the count starts
	/// at zero after a restart too.
	/// </summary>
	public void ResetDataNewDay()
	{
		babilalaCategoryConfig.categoryGamePerDay = 0;
		babilalaCategoryConfig.isCheckNewDayOnly = false;
		PlayerPrefs.SetInt(DataInfo.KEY_LENGTH_GAME_CATEGORY, 0);
	}

	public void ResetDataStickersLocal()
	{
		LocalStickerProfile.Instance.ResetDataLocalStickerData();
	}

	public void setTypeLession(ENGLISH_BABILALA.TYPE_LESSION type)
	{
		babilalaRemoteConfig.typeLession = type;
	}

	/// <summary>
	/// isLessionCar and isLessionActivities only compare the value that setTypeLession stored;
	/// neither reads Firebase.
	/// </summary>
	public bool isLessionCar()
	{
		return babilalaRemoteConfig.typeLession == ENGLISH_BABILALA.TYPE_LESSION.CAR;
	}

	public bool isLessionActivities()
	{
		return babilalaRemoteConfig.typeLession == ENGLISH_BABILALA.TYPE_LESSION.ACTIVITIES;
	}

	/// <summary>
	/// Each getter reads the value currently active in FirebaseRemoteConfig.DefaultInstance, so
	/// values that are activated later only take effect after this runs again. Several getters
	/// write static flags on MHBLClass, FlashSale, SpinGift and NonVipInstall instead of
	/// babilalaRemoteConfig.
	/// </summary>
	public void GetRemoteConfigBabilala()
	{
		GetValueRemoteLockReport();
		GetValueRemoteMGM();
		GetValueOsWebcamRequire();
		GetValueActiveCategory();
		GetValueUsingAVPro();
		GetValueRemotePopupSticker();
		GetValueRemoteLandingPage();
		GetValueRemoteEnableTypeUserForm2();
		GetValueRemoteMathFreetrialMHBL();
		GetValueRemoteMathActiveMHBL();
		GetValueRemoteOnboarding();
		GetValueRemotePopupUnlockNew();
		GetValueRemoteMHBL();
		GetValueRemoteRuleAgeForm3();
		GetValueRemoteMHBLVer2();
		GetValueRemoteMHBLVer3();
		GetValueRemoteMHBL3FlashSale();
		GetValueRemotePopupVideoNormal();
		GetValueRemotePopupGiftBoxNormal();
		GetValueRemoteMHBLFlashSaleVer2();
		GetValueTimeSkipVideo();
	}

	/// <summary>
	/// Maps the A/B test string to a UI option. A string that matches no case leaves abTestingIAP
	/// unchanged.
	/// </summary>
	private void GetValueABTestOptimizeIAP()
	{
		var remote = FirebaseRemoteConfig.DefaultInstance.GetValue("RegisterABOptimizeIAP").StringValue;
		switch (remote)
		{
			case "default":
				babilalaRemoteConfig.abTestingIAP = ENGLISH_BABILALA.AB_TESTING_OPTIMIZE_IAP.UI_DEFAULT;
				break;
			case "Register_Op_1":
				babilalaRemoteConfig.abTestingIAP = ENGLISH_BABILALA.AB_TESTING_OPTIMIZE_IAP.UI_OPTION_1;
				break;
			case "Register_Op_2":
				babilalaRemoteConfig.abTestingIAP = ENGLISH_BABILALA.AB_TESTING_OPTIMIZE_IAP.UI_OPTION_2;
				break;
			case "Register_Op_3":
				babilalaRemoteConfig.abTestingIAP = ENGLISH_BABILALA.AB_TESTING_OPTIMIZE_IAP.UI_OPTION_3;
				break;
		}
	}

	private void GetValueRemoteLockReport()
	{
		// PC builds skip Firebase and force the value; the matching isRemote* query also returns
		// true on PC before it reads the field.
		if (Define.isPC())
		{
			babilalaRemoteConfig.remoteLockReport = ENGLISH_BABILALA.REMOTE_CONFIG_LOCK_REPORT.TRUE;
		}
		else
		{
			// A remote true is cast to underlying value 0 and false to 1. What that means depends
			// on the order of the enum members, and the same pattern is used by the other boolean
			// getters below.
			babilalaRemoteConfig.remoteLockReport = (ENGLISH_BABILALA.REMOTE_CONFIG_LOCK_REPORT)(FirebaseRemoteConfig.DefaultInstance.GetValue("lock_report_l1").BooleanValue ? 0 : 1);
		}
	}

	public bool isRemoteLockReport()
	{
		if (Define.isPC()) return true;

		//true -> lock
		return babilalaRemoteConfig.remoteLockReport == ENGLISH_BABILALA.REMOTE_CONFIG_LOCK_REPORT.TRUE;
	}

	private void GetValueRemoteMGM()
	{
		if (Define.isPC())
		{
			babilalaRemoteConfig.remoteMGM = ENGLISH_BABILALA.REMOTE_CONFIG_MGM_ACCOUNT.TRUE;
		}
		else
		{
			babilalaRemoteConfig.remoteMGM = (ENGLISH_BABILALA.REMOTE_CONFIG_MGM_ACCOUNT)(FirebaseRemoteConfig.DefaultInstance.GetValue("mgm_account").BooleanValue ? 0 : 1);
		}
	}

	public bool isRemoteMGM()
	{
		if (Define.isPC()) return true;

		//true -> show mgm
		return babilalaRemoteConfig.remoteMGM == ENGLISH_BABILALA.REMOTE_CONFIG_MGM_ACCOUNT.TRUE;
	}

	/// <summary>
	/// On platforms other than Android and iOS the field keeps its earlier value.
	/// </summary>
	private void GetValueOsWebcamRequire()
	{
		if (Define.isAndroid() || Define.isiOS())
		{
			babilalaRemoteConfig.osWebcamRequire = FirebaseRemoteConfig.DefaultInstance.GetValue("os_webcam_require").StringValue;
		}
	}

	private void GetValueTimeSkipVideo()
	{
		if (Define.isPC())
		{
			babilalaKeyInt.timeEnableSkipVideo = 10;
		}
		else
		{
			// TryParse writes straight into the field, so a missing or non-numeric remote value
			// leaves timeEnableSkipVideo at 0.
			int.TryParse(FirebaseRemoteConfig.DefaultInstance.GetValue("time_skip_video").StringValue, out babilalaKeyInt.timeEnableSkipVideo);
		}
	}

	public bool isUserFreeTrialComplete()
	{
		if (Define.isPC()) return true;

		return babilalaRemoteConfig.stateUserFree == STATE_USER_FREE.COMPLETE_TRIAL;
	}

	/// <summary>
	/// DoubleValue is truncated to int, so a remote 1.9 becomes 1.
	/// </summary>
	private void GetValueActiveCategory()
	{
		if (Define.isPC())
		{
			babilalaCategoryConfig.valueActiveCategory = 1;
		}
		else
		{
			babilalaCategoryConfig.valueActiveCategory = (int)FirebaseRemoteConfig.DefaultInstance.GetValue("ActiveCategory").DoubleValue;
		}
	}

	private void GetValueUsingAVPro()
	{
		if (Define.isPC())
		{
			babilalaRemoteConfig.typeVideoCall = TYPE_VIDEO_CALL.VIDEO_PLAYER_UNITY;
		}
		else
		{
			babilalaRemoteConfig.typeVideoCall =
				(FirebaseRemoteConfig.DefaultInstance.GetValue("IsUsingAVProVideoCall").BooleanValue
					? TYPE_VIDEO_CALL.AVPRO
					: TYPE_VIDEO_CALL.VIDEO_PLAYER_UNITY);
		}
	}

	/// <summary>
	/// This getter and the next few have no PC branch and always read Firebase; their isRemote*
	/// queries still return true on PC.
	/// </summary>
	private void GetValueRemotePopupSticker()
	{
		babilalaRemoteConfig.remotePopupSticker = (ENGLISH_BABILALA.REMOTE_CONFIG_POPUP_STICKER)(FirebaseRemoteConfig.DefaultInstance.GetValue("popupsticker_remote").BooleanValue ? 0 : 1);
	}

	public bool isRemotePopupSticker()
	{
		if (Define.isPC()) return true;

		return babilalaRemoteConfig.remotePopupSticker == ENGLISH_BABILALA.REMOTE_CONFIG_POPUP_STICKER.TRUE;
	}

	private void GetValueRemoteLandingPage()
	{
		babilalaRemoteConfig.remoteLDP = (ENGLISH_BABILALA.REMOTE_CONFIG_LDP)(FirebaseRemoteConfig.DefaultInstance.GetValue("MHBL_LDP").BooleanValue ? 0 : 1);
	}

	public bool isRemoteLDP()
	{
		if (Define.isPC()) return true;

		return babilalaRemoteConfig.remoteLDP == ENGLISH_BABILALA.REMOTE_CONFIG_LDP.TRUE;
	}

	private void GetValueRemoteEnableTypeUserForm2()
	{
		babilalaRemoteConfig.remoteTypeUserForm2 = (ENGLISH_BABILALA.REMOTE_ENABLE_TYPE_USER_FORM_2)(FirebaseRemoteConfig.DefaultInstance.GetValue("IsEnableTypeUserForm2").BooleanValue ? 0 : 1);
	}

	public bool isRemoteTypeUserForm2()
	{
		if (Define.isPC()) return true;

		return babilalaRemoteConfig.remoteTypeUserForm2 == ENGLISH_BABILALA.REMOTE_ENABLE_TYPE_USER_FORM_2.TRUE;
	}

	private void GetValueRemoteMathFreetrialMHBL()
	{
		babilalaRemoteConfig.remoteMathFreetrialMHBL = (REMOTE_CONFIG_MATH_FREETRIAL_MHBL)(FirebaseRemoteConfig.DefaultInstance.GetValue("MathFreeTrialMHBL").BooleanValue ? 0 : 1);
	}

	/// <summary>
	/// Unlike most of the other queries, this one returns false on PC.
	/// </summary>
	public bool isRemoteMathFreetrialMHBL()
	{
		if (Define.isPC()) return false;

		return babilalaRemoteConfig.remoteMathFreetrialMHBL == REMOTE_CONFIG_MATH_FREETRIAL_MHBL.TRUE;
	}

	public void GetValueRemoteMathActiveMHBL()
	{
		babilalaRemoteConfig.remoteMathActiveMHBL = (REMOTE_CONFIG_MATH_ACTIVE_MHBL)(FirebaseRemoteConfig.DefaultInstance.GetValue("MathMHBLActive").BooleanValue ? 0 : 1);
	}

	public bool isRemoteMathMHBLActive()
	{
		if (Define.isPC()) return true;

		return babilalaRemoteConfig.remoteMathActiveMHBL == REMOTE_CONFIG_MATH_ACTIVE_MHBL.TRUE;
	}

	public void GetValueRemoteOnboarding()
	{
		// An empty remote string counts as TRUE, so a key that is not set turns onboarding on
		// instead of going through the 0/1 cast.
		if (string.IsNullOrEmpty(FirebaseRemoteConfig.DefaultInstance.GetValue("Onboarding_New_Test").StringValue))
		{
			babilalaRemoteConfig.remoteOnboarding = REMOTE_ONBOARDING.TRUE;
		}
		else
		{
			babilalaRemoteConfig.remoteOnboarding = (REMOTE_ONBOARDING)(FirebaseRemoteConfig.DefaultInstance.GetValue("Onboarding_New_Test").BooleanValue ? 0 : 1);
		}

		// The chosen value is logged at error level.
		Debug.LogError("remote onboarind from firebase: " + babilalaRemoteConfig.remoteOnboarding.ToString());
	}

	/// <summary>
	/// The local ignore flag is checked first, so it turns onboarding off even on PC.
	/// </summary>
	public bool isRemoteOnBoarding()
	{
		if (babilalaKeyBool.isIgnoreNewOnboarding) return false;
		if (Define.isPC()) return true;

		return babilalaRemoteConfig.remoteOnboarding == REMOTE_ONBOARDING.TRUE;
	}

	public void GetValueRemoteMHBL()
	{
		babilalaRemoteConfig.remoteMHBL = (REMOTE_CONFIG_MHBL)(FirebaseRemoteConfig.DefaultInstance.GetValue("MHBL_Namhocmoi2023").BooleanValue ? 0 : 1);
	}

	public bool isRemoteMHBL()
	{
		if (Define.isPC()) return true;

		return babilalaRemoteConfig.remoteMHBL == REMOTE_CONFIG_MHBL.TRUE;
	}

	public void GetValueRemoteRuleAgeForm3()
	{
		// Compares with exact, case-sensitive "on", unlike the ON checks below, which upper-case
		// the value first and so also accept "on" or "On".
		babilalaRemoteConfig.remoteRuleAgeForm3 = (REMOTE_RULE_AGE_FORM_3)(FirebaseRemoteConfig.DefaultInstance.GetValue("rule_verify_form3").StringValue.Equals("on") ? 0 : 1);
	}

	public void GetValueRemoteMHBLVer2()
	{
		if (Define.isPC())
		{
			MHBLClass.IS_ON_MHBL_VER2 = false;
		}
		else
		{
			// Any value other than a case-insensitive "on", including an empty one, turns the flag
			// off.
			MHBLClass.IS_ON_MHBL_VER2 = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_MHBL_VER2").StringValue.ToUpper().Equals("ON");
		}
	}

	public void GetValueRemoteMHBLFlashSaleVer2()
	{
		if (Define.isPC())
		{
			FlashSale.IS_ON_MHBL_FLASHSALE_VER2 = false;
		}
		else
		{
			FlashSale.IS_ON_MHBL_FLASHSALE_VER2 = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_MHBL_FLASHSALE_VER2").StringValue.ToUpper().Equals("ON");
		}
	}

	public void GetValueRemoteMHBL3FlashSale()
	{
		// On PC both VER3 flags are forced on, while the VER2 flags are forced off.
		if (Define.isPC())
		{
			FlashSale.IS_ON_MHBL_FLASHSALE_VER3 = true;
		}
		else
		{
			FlashSale.IS_ON_MHBL_FLASHSALE_VER3 = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_MHBL_VER3_FLASHSALE").StringValue.ToUpper().Equals("ON");
		}
	}

	public void GetValueRemoteMHBLVer3()
	{
		if (Define.isPC())
		{
			MHBLClass.IS_ON_MHBL_NORMAL_VER3 = true;
		}
		else
		{
			MHBLClass.IS_ON_MHBL_NORMAL_VER3 = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_MHBL_NORMAL_VER3").StringValue.ToUpper().Equals("ON");
		}
	}

	public void GetValueRemotePopupVideoNormal()
	{
		SpinGift.IS_ON_POPUP_VIDEO = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_POPUP_VIDEO").StringValue.ToUpper().Equals("ON");
	}

	public void GetValueRemotePopupGiftBoxNormal()
	{
		SpinGift.IS_ON_POPUP_GIFTBOX = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_POPUP_GIFTBOX").StringValue.ToUpper().Equals("ON");
	}

	public void GetValueRemotePopupUnlockNew()
	{
		NonVipInstall.IS_ON_POPUPUNLOCK = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_POPUPUNLOCK").StringValue.ToUpper().Equals("ON");
	}

	public bool isRemoteRuleForm3()
	{
		if (Define.isPC()) return true;

		return babilalaRemoteConfig.remoteRuleAgeForm3 == REMOTE_RULE_AGE_FORM_3.ON;
	}

	/// <summary>
	/// Returns the English or the Math part code depending on BabilalaEdu, or an empty string for
	/// any other subject.
	/// </summary>
	public string getPartCode()
	{
		if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.ENGLISH)
		{
			return babilalaKeyString.part_Code;
		}
		else if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
		{
			return babilalaMathConfig.partCodeMath;
		}

		return "";
	}

	/// <summary>
	/// This getter and the ones down to getLevel share the same dispatch, and return 0 when
	/// BabilalaEdu is neither ENGLISH nor MATH.
	/// </summary>
	public int getIdPart()
	{
		if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.ENGLISH)
		{
			return babilalaKeyInt.idPart;
		}
		else if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
		{
			return babilalaMathConfig.idPartMath;
		}

		return 0;
	}

	public int getIdLesson()
	{
		if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.ENGLISH)
		{
			return babilalaKeyInt.idLesson;
		}
		else if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
		{
			return babilalaMathConfig.idLessonMath;
		}

		return 0;
	}

	public int getIdUnit()
	{
		if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.ENGLISH)
		{
			return babilalaKeyInt.idUnit;
		}
		else if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
		{
			return babilalaMathConfig.idUnitMath;
		}

		return 0;
	}

	public int getIdLevel()
	{
		if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.ENGLISH)
		{
			return babilalaKeyInt.idLevel;
		}
		else if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
		{
			return babilalaMathConfig.idLevelMath;
		}

		return 0;
	}

	public int getLevel()
	{
		if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.ENGLISH)
		{
			return babilalaKeyInt.level;
		}
		else if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
		{
			return babilalaMathConfig.levelMath;
		}

		return 0;
	}

	public bool isOnParentGateMath()
	{
		return babilalaMathConfig.isOnParentGateMath == MATH_BABILALA.IS_ON_PARENTGATE_MATH.ON;
	}

	/// <summary>
	/// Picks the per-level content limit. A level outside 1 to 7, including the 0 that getLevel
	/// returns for an unknown subject, falls through to 40.
	/// </summary>
	public int getMaxLessonContentMath()
	{
		if (getLevel() == 1)
		{
			return babilalaMathConfig.maxLessonContentProductMath;
		}
		else if (getLevel() == 2)
		{
			return babilalaMathConfig.maxLessonContentProductMathLv2;
		}
		else if (getLevel() == 3)
		{
			return babilalaMathConfig.maxLessonContentProductMathLv3;
		}
		else if (getLevel() == 4)
		{
			return babilalaMathConfig.maxLessonContentProductMathLv4;
		}
		else if (getLevel() == 5)
		{
			return babilalaMathConfig.maxLessonContentProductMathLv5;
		}
		else if (getLevel() == 6)
		{
			return babilalaMathConfig.maxLessonContentProductMathLv6;
		}
		else if (getLevel() == 7)
		{
			return babilalaMathConfig.maxLessonContentProductMathLv7;
		}

		return 40;
	}

	/// <summary>
	/// Math VIP users get a per-level weekly limit and everyone else gets a single flat limit. A
	/// VIP user at a level outside 1 to 7 gets 2.
	/// </summary>
	public int getMaxLessonPerWeek()
	{
		if (Define.isUserVipMath())
		{
			if (getLevel() == 1)
			{
				return babilalaMathConfig.maxLessonPerWeekMathVipLv1;
			}
			else if (getLevel() == 2)
			{
				return babilalaMathConfig.maxLessonPerWeekMathVipLv2;
			}
			else if (getLevel() == 3)
			{
				return babilalaMathConfig.maxLessonPerWeekMathVipLv3;
			}
			else if (getLevel() == 4)
			{
				return babilalaMathConfig.maxLessonPerWeekMathVipLv4;
			}
			else if (getLevel() == 5)
			{
				return babilalaMathConfig.maxLessonPerWeekMathVipLv5;
			}
			else if (getLevel() == 6)
			{
				return babilalaMathConfig.maxLessonPerWeekMathVipLv6;
			}
			else if (getLevel() == 7)
			{
				return babilalaMathConfig.maxLessonPerWeekMathVipLv7;
			}
		}
		else
		{
			return babilalaMathConfig.maxLessonPerWeekMath;
		}

		return 2;
	}

	public string getTitleLesson()
	{
		if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
		{
			return babilalaMathConfig.titleLessonMath;
		}

		return null;
	}

	public string GetLessonCodeMath()
	{
		if (babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
		{
			return babilalaMathConfig.lessonCodeMath;
		}

		return null;
	}

	/// <summary>
	/// Builds the label from levelMath directly, whatever the current subject is, so level 3 gives
	/// "Math_3".
	/// </summary>
	public string getMathLevelCurrent()
	{
		return "Math_" + babilalaMathConfig.levelMath;
	}

	/// <summary>
	/// Spends one of a free Math user's daily parts and saves the remaining count. With 3 left it
	/// saves 2. At 0 it saves 0 again instead of going negative.
	/// </summary>
	public void SaveNumLessonFreeUser()
	{
		if (Define.isUserVipMath()) return;

		if (babilalaMathConfig.maxPartOnDayFreeUserMath == 0)
		{
			PlayerPrefs.SetInt(DataInfo.KEY_LENGTH_PART_FREE_USER_MATH, 0);
			return;
		}

		babilalaMathConfig.maxPartOnDayFreeUserMath--;
		PlayerPrefs.SetInt(DataInfo.KEY_LENGTH_PART_FREE_USER_MATH, babilalaMathConfig.maxPartOnDayFreeUserMath);
	}

	public void GetNumGameFreeUser()
	{
		// Loads the saved count, or Define.MAX_GAME_PER_DAY_USER_FREE when nothing is saved. The
		// count must be loaded here before the save and check methods read it.
		babilalaMathConfig.maxPartOnDayFreeUserMath = PlayerPrefs.GetInt(DataInfo.KEY_LENGTH_PART_FREE_USER_MATH, Define.MAX_GAME_PER_DAY_USER_FREE);
	}

	public bool isOutOfDateFreeUser()
	{
		if (Define.isUserVipMath()) return false;

		// Only exactly 0 counts as out of parts, and Math VIP users are never out.
		if (babilalaMathConfig.maxPartOnDayFreeUserMath == 0) return true;

		return false;
	}

	public bool isLevelHasLearnLessonMath(int _level)
	{
		if (APIRequest.instance.profileUser.data == null) return false;
		// levelInfosMath is keyed by level number as a string, so level 2 matches the key "2". A
		// profile with no data returns false.
		return APIRequest.instance.profileUser.data.levelInfosMath.Any(x => x.Key == _level.ToString());
	}

	public void TrackingForBabilalaServer(Dictionary<string, string> data)
	{
		// FirstOrDefault returns a default pair when the key is missing, so the request is only
		// sent when trigger_event is present and not empty.
		var triggerEvent = data.FirstOrDefault(x => x.Key == "trigger_event");
		if (!triggerEvent.Equals(default(KeyValuePair<string, string>)) && !string.IsNullOrEmpty(triggerEvent.Value.ToString()))
		{
			// The request runs as a coroutine on this component, so it lives as long as the
			// component does.
			StartCoroutine(APIRequest.instance.ApiSaveTrackingJalnenix(data, CallAPISaveTracking));
		}
	}

	private void CallAPISaveTracking(bool isCallBack)
	{
	}

	// Start is called before the first frame update
	private void Start()
	{
		// Fixed start values: the register counter is set to 99, and the level id comes from
		// PlayerPrefs with 24 as the fallback, the same value ResetDataLogOut uses.
		babilalaKeyInt.countRegisterMHBL = 99;
		babilalaKeyInt.idLevel = PlayerPrefs.GetInt("LevelId", 24);
		babilalaKeyInt.level = Define.getLevelByLevelId(babilalaKeyInt.idLevel);

		// The list is replaced before the saved download info is loaded, so the load starts from
		// an empty list.
		babilalaPlayerFrebs.localDownloadPart.infoDownloadParts = new List<InfoDownloadPart>();
		babilalaPlayerFrebs.localDownloadPart.getInfoDowloadPart();
		FlashSale.isIgnoreLoadHomeFlashSale = true;

		// Adds entries for levels 1 to 5. The entries are appended, so each run of Start adds five
		// more.
		for (var i = 0; i < 5; i++)
		{
			InfoUnlockUnitConfig infoUnlockUnitConfig = new InfoUnlockUnitConfig();
			infoUnlockUnitConfig.level = i + 1;
			babilalaUnlockLessonConfig.infoUnlockLessonConfigs.Add(infoUnlockUnitConfig);
		}
	}

	public void AddLoadHome(int _number)
	{
		babilalaKeyInt.countLoadHome += _number;
	}

	/// <summary>
	/// True when the load-home count is odd, so after 1 load it is true and after 2 it is false. A
	/// negative odd count gives -1 from %, so it is false.
	/// </summary>
	public bool isAllowShowPopupFull()
	{
		if (babilalaKeyInt.countLoadHome % 2 == 1)
		{
			return true;
		}

		return false;
	}

	public void FetchDataMKT()
	{
		// Started fire-and-forget; any errors stay inside the UniTask pipeline and do not reach
		// the caller.
		GetNotificationMKT().Forget();
	}

	private async UniTaskVoid GetNotificationMKT()
	{
		// The steps run one after another: the notification data is fetched before
		// CasePushNotificationCtrls reads its config.
		await UniTask.Delay(TimeSpan.FromSeconds(0));
		await APIRequest.instance.TaskGetNotification();
		CasePushNotificationCtrls.instance.FetchDataFromConfig();
		// The marketing popups are only fetched while the list is still null, so later calls reuse
		// the list that is already loaded.
		if (APIRequest.instance.popupMKTList == null)
		{
			await APIRequest.instance.TaskGetPopupMKT();
		}
	}

	public void FetchDataPackageProduct(MainInfo mainInfo)
	{
		// The account's package days, which Define.isUserVip and isUserVipMath read.
		babilalaKeyProfile.vipDay = mainInfo.days_vip;
		// The Math package days, read by Define.isUserVipMath.
		babilalaKeyProfile.vipDayMath = mainInfo.days_vip_math;
		// Builds one PackageProduct for each package present. daysTimeAfterActive is the server's
		// current_time minus the last paid activation, truncated to whole days, so 3.9 days
		// becomes 3.
		if (mainInfo.data != null)
		{
			//english
			if (mainInfo.data.LORRORIX != null)
			{
				PackageProduct lorrorix = new PackageProduct();
				lorrorix.product = mainInfo.data.LORRORIX.product;
				lorrorix.lastTimeActive = mainInfo.data.LORRORIX.lastTimeActivePackagePaid;
				lorrorix.lastTimeActiveConvert = Define.ConvertTimeStampToDateTime(lorrorix.lastTimeActive).ToString();
				var timeCurrentString = APIRequest.instance.dataConfig.data.current_time.ToString();
				lorrorix.daysTimeAfterActive = (int)(Define.ConvertStringtoDateTime(timeCurrentString) - Define.ConvertTimeStampToDateTime(lorrorix.lastTimeActive)).TotalDays;
				// The entry is added unless the list already holds one that PackageProduct's
				// equality treats as equal.
				if (!babilalaConfigAPI.packageProducts.Contains(lorrorix))
				{
					babilalaConfigAPI.packageProducts.Add(lorrorix);
				}
			}

			//math
			if (mainInfo.data.BABIMATHS != null)
			{
				PackageProduct lorrorixMath = new PackageProduct();
				lorrorixMath.product = mainInfo.data.BABIMATHS.product;
				lorrorixMath.lastTimeActive = mainInfo.data.BABIMATHS.lastTimeActivePackagePaid;
				lorrorixMath.lastTimeActiveConvert = Define.ConvertTimeStampToDateTime(lorrorixMath.lastTimeActive).ToString();
				var timeCurrentString = APIRequest.instance.dataConfig.data.current_time.ToString();
				lorrorixMath.daysTimeAfterActive = (int)(Define.ConvertStringtoDateTime(timeCurrentString) - Define.ConvertTimeStampToDateTime(lorrorixMath.lastTimeActive)).TotalDays;
				if (!babilalaConfigAPI.packageProducts.Contains(lorrorixMath))
				{
					babilalaConfigAPI.packageProducts.Add(lorrorixMath);
				}
			}
		}
	}

	/// <summary>
	/// Only English VIP users without Math VIP can qualify. When they have never registered for
	/// MHBL Math, this returns true once the English package is at least dayAfterVipEnglish days
	/// old; when they have registered, it returns true once days_register_mhbl_math passes
	/// dayOffMHBLMath. For example, with a limit of 30 and 45 days, the first rule returns true.
	/// </summary>
	public bool isShowMHBLMath()
	{
		if (Define.isUserVip())
		{
			if (!Define.isUserVipMath())
			{
				PackageProduct englishProduct = babilalaConfigAPI.packageProducts.Find(x => x.product.Equals("LORRORIX"));
				if (englishProduct != null && APIRequest.instance.profileUser.days_register_mhbl_math == 0)
				{
					if (englishProduct.daysTimeAfterActive >= babilalaConfigAPI.dayAfterVipEnglish) return true;
				}

				if (APIRequest.instance.profileUser.days_register_mhbl_math != 0)
				{
					if (APIRequest.instance.profileUser.days_register_mhbl_math > babilalaConfigAPI.dayOffMHBLMath) return true;
				}
			}
		}

		return false;
	}

	public int isShowSuggestLearnMath()
	//-1: not show
	//1: show => click: info
	// 2: show => click: TRY NOW
	{
		if (!Define.isUserVip() || Define.isUserVipMath()) return -1;
		// Dates are stored as ddMMyyyy, and the stored date equal to today blocks any suggestion
		// for the rest of the day.
		string currentDateString = DateTime.Today.ToString("ddMMyyyy");
		string getDateString = PlayerPrefs.GetString(DataInfo.KEY_SHOW_SUGGEST_LEARN_MATH, "");
		try
		{
			if (!Define.isUserVipMath() && !getDateString.Equals(currentDateString))
			{
				PackageProduct englishProduct = babilalaConfigAPI.packageProducts.Find(x => x.product.Equals("LORRORIX"));
				if (englishProduct != null)
				{
					if (englishProduct.daysTimeAfterActive >= babilalaConfigAPI.dayAfterVipEnglish)
					{
						IFormatProvider iFormatProvider = System.Globalization.CultureInfo.InvariantCulture;
						// A stored date that parses sets a cooldown: packages 150 or more days old
						// need at least 4 days since that date, and 14 to 149 days need at least
						// 7. A 200-day package shown 2 days ago returns -1 and does not fall back
						// to the 14-day rule. Math.Abs makes a future date count the same as a
						// past one.
						if (DateTime.TryParseExact(getDateString, "ddMMyyyy", iFormatProvider, System.Globalization.DateTimeStyles.None, out DateTime dateOut))
						{
							if (englishProduct.daysTimeAfterActive >= 150)
							{
								TimeSpan timeSpan = (dateOut - DateTime.Today);
								int timeSpanDays = Math.Abs(timeSpan.Days);
								if (timeSpanDays >= 4) return 2;
							}

							else if (englishProduct.daysTimeAfterActive >= 14)
							{
								TimeSpan timeSpan = (dateOut - DateTime.Today);
								int timeSpanDays = Math.Abs(timeSpan.Days);
								if (timeSpanDays >= 7) return 1;
							}
						}
						else
						{
							// No readable stored date, such as the empty default, means no
							// cooldown, so the result follows the package age alone.
							if (englishProduct.daysTimeAfterActive >= 150)
							{
								return 2;
							}
							else if (englishProduct.daysTimeAfterActive >= 14)
							{
								return 1;
							}
						}
					}
				}
			}

			return -1;
		}
		catch (Exception)
		{
			return -1;
		}
	}

	/// <summary>
	/// Uses APIRequest's VIP checks, not Define's. The threshold is showPopupByUnlimitedVip for
	/// full English VIP and showPopupByLimitedVip otherwise, so with a threshold of 10 and a
	/// package 12 days old it returns true, unless today's date is already stored.
	/// </summary>
	public bool IsShowDailyLessonsPopup()
	{
		if (!APIRequest.instance.IsVIPUser() || APIRequest.instance.IsVIPMath()) return false;
		string currentDateString = DateTime.Today.ToString("ddMMyyyy");
		string getDateString = PlayerPrefs.GetString(DataInfo.KEY_SHOW_DAILY_LESSONS, "");
		if (!APIRequest.instance.IsVIPMath() && !getDateString.Equals(currentDateString))
		{
			PackageProduct englishProduct = babilalaConfigAPI.packageProducts.Find(x => x.product.Equals("LORRORIX"));
			if (englishProduct != null)
			{
				int dayAlert = (APIRequest.instance.IsFullVIPEnglish()) ? babilalaConfigAPI.showPopupByUnlimitedVip : babilalaConfigAPI.showPopupByLimitedVip;
				if (englishProduct.daysTimeAfterActive >= dayAlert)
				{
					return true;
				}
			}
		}


		return false;
	}

	/// <summary>
	/// Sends the same arguments to the flash-sale endpoint or the normal one, depending on whether
	/// a flash sale is active right now.
	/// </summary>
	public void SendRegisterApiBuyPackage(string name, string phoneNumber, string address, string userID, string token, Action<bool> callback)
	{
		if (FlashSale.isFlashSale())
		{
			StartCoroutine(APIRequest.instance.ApiBuyPackageFlashSale(name, phoneNumber, address, "1", "1", userID.ToString(), token,
				"",
				"",
				"",
				"",
				callback));
		}
		else
		{
			StartCoroutine(APIRequest.instance.ApiBuyPackage(name, phoneNumber, address, "1", "1", userID.ToString(), token,
				"",
				"",
				"",
				"",
				callback));
		}
	}

	/// <summary>
	/// V2 of the purchase call also sends stepConvert as a string; the endpoint is again chosen by
	/// the flash-sale state.
	/// </summary>
	public void SendRegisterApiBuyPackageV2(string mName, string mPhoneNumbers, string mAddres, int stepConvert, string userID, string token, Action<bool> callback)
	{
		if (FlashSale.isFlashSale())
		{
			StartCoroutine(APIRequest.instance.ApiBuyPackageFlashSaleV2(mName, mPhoneNumbers, mAddres, "1", stepConvert.ToString(), "", "1", userID.ToString(), token,
				"",
				"",
				"",
				"",
				callback));
		}
		else
		{
			StartCoroutine(APIRequest.instance.ApiBuyPackageV2(mName, mPhoneNumbers, mAddres, "1", stepConvert.ToString(), "", "1", userID.ToString(), token,
				"",
				"",
				"",
				"",
				callback));
		}
	}

	// Tracking Log quy trình mua hàng
	public void Tracking_ParentGate_Close()
	{
		// The three tracking methods each pick the flash-sale event when a sale is active and the
		// normal event otherwise.
		if (FlashSale.isFlashSale())
		{
			UsingFirebaseAnalytic.instance.TrackingFlashSale_ParentGate_Close();
		}
		else
		{
			UsingFirebaseAnalytic.instance.TrackingParentGate_Close();
		}
	}

	public void Tracking_ParentGate_Verify()
	{
		if (FlashSale.isFlashSale())
		{
			UsingFirebaseAnalytic.instance.TrackingFlashSale_ParentGate_Verify();
		}
		else
		{
			UsingFirebaseAnalytic.instance.TrackingParentGate_Success();
		}
	}

	public void Tracking_ParentGate_NoneVerify()
	{
		if (FlashSale.isFlashSale())
		{
			UsingFirebaseAnalytic.instance.TrackingFlashSale_ParentGate_NoneVerify();
		}
		else
		{
			UsingFirebaseAnalytic.instance.TrackingParentGate_Failed();
		}
	}

	public async UniTaskVoid NonVipSaveType(string typeUser, string typeGate, Action<bool> callBack)
	{
		// The user id comes from PlayerPrefs, which gives 0 when nothing is saved. The callback
		// gets the API's boolean result.
		if (await APIRequest.instance.ApiSaveTypeUser(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID).ToString(), typeUser, typeGate))
		{
			callBack.Invoke(true);
		}
		else
		{
			callBack.Invoke(false);
		}
	}

	/// <summary>
	/// Records a skipped part with a fixed point of 1. It overwrites any earlier point for that
	/// part in dicTotalPart, then uploads without waiting. The level, unit and lesson ids come from
	/// the subject-aware getters, and missing profile or user ids are sent as "-1".
	/// </summary>
	public async UniTaskVoid UpPointWhenSkip(int idPart, string json)
	{
		string profileId = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
		string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, string.Empty);
		string userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();
		var levelId = getIdLevel().ToString();
		var unitId = getIdUnit().ToString();
		var lessonId = getIdLesson().ToString();
		var partId = idPart.ToString();
		var point = 1f;
		var star = point.ToString();
		if (babilalaDictionary.dicTotalPart.ContainsKey(partId))
		{
			babilalaDictionary.dicTotalPart[partId] = point;
		}
		else
		{
			babilalaDictionary.dicTotalPart.Add(partId, point);
		}

		APIRequest.instance.TaskUpPointWhenSkip(profileId, token, levelId, unitId, lessonId, partId, star, json, userId).Forget();
	}

	public void SendLogToServer(Dictionary<string, string> data)
	{
		// Null or empty data sends nothing.
		if (data != null && data.Count > 0)
		{
			APIRequest.instance.TrackingTask(data).Forget();
		}
	}

	// [Track log] Notify L1 new lesson released
	public void SendNotifyLogToServer(Dictionary<string, string> data)
	{
		// Skips null or empty data, as SendLogToServer does, but sends through the notify tracking
		// task.
		if (data != null && data.Count > 0)
		{
			APIRequest.instance.NotifyL1NewTrackingTask(data).Forget();
		}
	}
}

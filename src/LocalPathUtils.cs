/*
 * Holds the app's server endpoint URLs and builds the on-device file paths it reads and writes.
 * Each endpoint is a public static string formed once, at type initialization, by joining a base
 * host with a relative path. That makes each field a fixed snapshot rather than a live
 * computation. SetAPIForServerLab first swaps the base hosts and then reassigns the derived fields
 * one by one, so it only affects code that reads a field after the call. The Get helpers join
 * Application.persistentDataPath with caller-supplied segments into slash-separated paths and
 * never touch the file system.
 */
using UnityEngine;

/// <summary>
/// The class is not declared static, but every member is, so callers use it without creating an
/// instance.
/// </summary>
public class LocalPathUtils
{
    /// <summary>
    /// Host prefixed to file paths by GetURLString. SetAPIForServerLab assigns it the same value it
    /// starts with, so asset URLs do not change between modes.
    /// </summary>
    public static string domain = "https://static.learnapp.example";
    /// <summary>
    /// SetAPIForServerLab leaves this value untouched in both modes.
    /// </summary>
    public static string domainSollabex = "https://static.partnerapp.example";
    /// <summary>
    /// Base for the API_ fields below that are built with the "{0}{1}" pattern. C# runs static
    /// field initializers in textual order, so this field must stay above them. If it were declared
    /// below, it would still be null when they run, and string.Format turns a null argument into an
    /// empty string. API_JSON_GAME would then be just "exerciseinfo". The trailing slash here is
    /// what separates the host from each relative path, which therefore carries no leading slash.
    /// </summary>
    public static string mainURL = "https://api.learnapp.example/api/";
    /// <summary>
    /// Base for API_SOLLABEX_TH only. It must be declared before that field for the same
    /// initialization-order reason as mainURL.
    /// </summary>
    public static string domainTH = "https://api.partnerapp.example/";
    
    /// <summary>
    /// The value of mainURL is read once, here, and baked into this string. Reassigning mainURL
    /// later does not change it, which is why SetAPIForServerLab repeats the same format call for
    /// each field. A new mainURL-based endpoint added here must also be rebuilt there, or it keeps
    /// the default host after the lab switch.
    /// </summary>
    public static string API_JSON_GAME = string.Format("{0}{1}", mainURL, "exerciseinfo");
    
    //list level
    public static string API_LIST_LEVEL = string.Format("{0}{1}", mainURL, "product");
    public static string API_LIST_LEVEL_MATH = string.Format("{0}{1}", mainURL, "mathProduct");
    
    public static string API_LIST_UNIT = string.Format("{0}{1}", mainURL, "level");
    /// <summary>
    /// The _MATH fields share mainURL with their plain counterparts and differ only in the relative
    /// path appended to it.
    /// </summary>
    public static string API_LIST_UNIT_MATH = string.Format("{0}{1}", mainURL, "getCourseMathInfo");
    
    public static string API_LIST_PART  = string.Format("{0}{1}", mainURL, "lesson");
    /// <summary>
    /// Uses the same relative path as API_LIST_PART, so both fields hold identical URLs. They are
    /// separate strings, so assigning one later leaves the other as it was.
    /// </summary>
    public static string API_LIST_PART_MATH  = string.Format("{0}{1}", mainURL, "lesson");
    
    public static string API_LIST_GAME  = string.Format("{0}{1}", mainURL, "part");

    /// <summary>
    /// The part id is appended directly (APIRequest.TaskGetListGame), e.g. ".../partDetail/57".
    /// </summary>
    public static string API_PART_DETAIL = string.Format("{0}{1}", mainURL, "partDetail/");
    
    public static string API_CREATE_NEW_USER  = string.Format("{0}{1}", mainURL, "createNewUser");

    public static string API_UPDATE_USER_PHONE = string.Format("{0}{1}", mainURL, "updateUserPhone");
    
    public static string API_LOGIN_BY_USERNAME_PASSWORD  = string.Format("{0}{1}", mainURL, "login");
    
    public static string API_LOGIN_OFFLINE_USER  = string.Format("{0}{1}", mainURL, "loginOfflineUser");
    
    public static string API_LOGIN_BY_PHONE_NUMBERS = string.Format("{0}{1}", mainURL, "loginByPhone");
    
    public static string API_LOGIN_BY_ACTIVE_CODE  = string.Format("{0}{1}", mainURL, "activeCode");
    
    public static string API_LOGIN_BY_ACTIVE_CODE_MATH = string.Format("{0}{1}", mainURL, "activeCodeMath");

    public static string API_DAY_ACTIVE_CODE_MATH = string.Format("{0}{1}", mainURL, "dayMathActive");
    
    public static string API_LIST_PACKAGE = string.Format("{0}{1}", mainURL, "package");
    
    public static string API_BUY_PACKAGE = string.Format("{0}{1}", mainURL, "orderPackage");

    public static string API_BUY_PACKAGE_NON_VIP = string.Format("{0}{1}", mainURL, "orderPackageTypeUser");
    
    public static string API_BUY_PACKAGE_MATH = string.Format("{0}{1}", mainURL, "orderPackageMath");
    
    public static string API_BUY_PACKAGE_STORY = string.Format("{0}{1}", mainURL, "orderPackageStory");

    public static string API_BUY_PACKAGE_v2 = string.Format("{0}{1}", mainURL, "orderPackageStep2");
    
    public static string API_BUY_PACKAGE_v2_MATH = string.Format("{0}{1}", mainURL, "orderPackageStep2Math");
    
    public static string API_BUY_PACKAGE_v2_SAVE_PARENT = string.Format("{0}{1}", mainURL, "orderPackageStep2Parent");
    
    public static string API_BUY_PACKAGE_FLASH_SALE = string.Format("{0}{1}", mainURL, "orderPackageFlashSale");
    
    public static string API_BUY_PACKAGE_FLASH_SALE_v2 = string.Format("{0}{1}", mainURL, "orderPackageStep2FlashSale");
    
    public static string API_BUY_PACKAGE_FLASH_SALE_PACKAGE = string.Format("{0}{1}", mainURL, "orderPackageFlashSalePackage");
    
    public static string API_BUY_PACKAGE_FLASH_SALE_PACKAGE_v2 = string.Format("{0}{1}", mainURL, "orderPackageStep2FlashSalePackage");
    
    public static string API_PROFILE_USER = string.Format("{0}{1}", mainURL, "profile/info");
    
    public static string API_SAVE_TYPE_USER = string.Format("{0}{1}", mainURL, "saveAccountType");
    
    public static string API_USER_INFO = string.Format("{0}{1}", mainURL, "user/info");
    
    public static string API_UP_POINT = string.Format("{0}{1}", mainURL, "uppoint");
    
    public static string API_UP_POINT_MATH = string.Format("{0}{1}", mainURL, "upMathPartPoint");
    
    public static string API_UP_MP3_TEST = string.Format("{0}{1}", mainURL, "upmp3test");
    
    public static string API_UP_MP3 = string.Format("{0}{1}", mainURL, "upmp3");
    
    public static string API_CHECK_PHONE = string.Format("{0}{1}", mainURL, "checkPhone");
    
    public static string API_CHECK_PHONE_V2 = string.Format("{0}{1}", mainURL, "checkPhoneV2");
    
    public static string API_MGM = string.Format("{0}{1}", mainURL, "saveUserIntroduce");
    
    public static string API_ACTIVE_CODE_UPDATE_INFO = string.Format("{0}{1}", mainURL, "activeCodeUpdateInfo");

    public static string API_VALIDATE_TOKEN = string.Format("{0}{1}", mainURL, "validateToken");
    
    public static string API_UPDATE_PROFILE_INFO = string.Format("{0}{1}", mainURL, "updateProfileInfo");
    
    public static string API_UPDATE_USER_INFO = string.Format("{0}{1}", mainURL, "updateUserInfo");
    
    public static string API_LESSON_REPORT = string.Format("{0}{1}", mainURL, "lessonreport");
    
    public static string API_LESSON_REPORT_MATH = string.Format("{0}{1}", mainURL, "lessonReportMath");
    
    public static string API_MATH_REPORT = string.Format("{0}{1}", mainURL, "mathReport");
    
    public static string API_GET_CONFIG = string.Format("{0}{1}", mainURL, "getConfig");
    
    public static string API_GET_NOTIFICATION_MKT = string.Format("{0}{1}", mainURL, "notifyMKT");
    
    public static string API_GET_MKT_POPUP = string.Format("{0}{1}", mainURL, "popupMKT");
    
    public static string API_ADD_NOTIFY_TOKEN = string.Format("{0}{1}", mainURL, "user/addfirebasetoken");
    
    public static string API_GET_ALL_NOTIFY = string.Format("{0}{1}", mainURL, "notify/getall");
    
    public static string API_TOTAL_NOTIFY_UNREAD = string.Format("{0}{1}", mainURL, "notify/totalunread");
    
    public static string API_MARK_READ_NOTIFY = string.Format("{0}{1}", mainURL, "notify/markRead");
    
    public static string API_SAVE_LOG_REPORT = string.Format("{0}{1}", mainURL, "saveLogReport");
    
    public static string API_GET_OTP = string.Format("{0}{1}", mainURL, "getOtp");
    
    public static string API_CHECK_OTP = string.Format("{0}{1}", mainURL, "checkOtp");
    
    public static string API_CHECK_USING_CODE_B2B = string.Format("{0}{1}", mainURL, "checkIsB2B");

    /// <summary>
    /// Built from domainTH rather than mainURL, so it follows the domainTH switch in
    /// SetAPIForServerLab, not the mainURL one.
    /// </summary>
    public static string API_SOLLABEX_TH = string.Format("{0}{1}", domainTH, "service/offlineChannel/createAccount");
    
    public static string API_DYNAMICLINK_UP_POINT = string.Format("{0}{1}", mainURL, "dynamicUpPoint");
    
    public static string API_GET_LIST_DEVICE = string.Format("{0}{1}", mainURL, "getListDevice");
    
    public static string API_DELETE_DEVICE = string.Format("{0}{1}", mainURL, "deleteUserDevice");
    
    public static string API_GET_STICKER_TOPIC = string.Format("{0}{1}", mainURL, "getStickerTopics");
    
    public static string API_UPDATE_USER_SETTING = string.Format("{0}{1}", mainURL, "updateUserSetting");
    
    public static string API_GET_USER_SETTING = string.Format("{0}{1}", mainURL, "getUserSetting");
    
    public static string API_GET_LIVE_CLASS = string.Format("{0}{1}", mainURL, "liveClass/detail");
    
    public static string API_GET_LIST_INFO_LIVE_CLASS = string.Format("{0}{1}", mainURL, "liveClass/list");
    
    public static string API_UP_POINT_LIVE_CLASS = string.Format("{0}{1}", mainURL, "liveClass/upPoint");
    
    public static string API_GET_LIST_RANKING = string.Format("{0}{1}", mainURL, "liveClass/gameRanking");
    
    public static string API_GET_REACT_INFO = string.Format("{0}{1}", mainURL, "liveClass/reactInfo");
    
    public static string API_PUSH_REACT = string.Format("{0}{1}", mainURL, "liveClass/pushReact");
    
    public static string API_CATEGORY_LIST = string.Format("{0}{1}", mainURL, "category/list");
    
    public static string API_CATEGORY_LIST_BY_TYPE = string.Format("{0}{1}", mainURL, "category/detail");
    
    public static string API_CATEGORY_LIST_GAME_UNIT = string.Format("{0}{1}", mainURL, "category/unit/detail");
    
    public static string API_CATEGORY_UP_POINT = string.Format("{0}{1}", mainURL, "category/uppoint");
    
    public static string API_TEACHER_COMMENT = string.Format("{0}{1}", mainURL, "endTerm/teacherComment");

    public static string API_LOGIN_BY_EMAIL_PASSWORD  = string.Format("{0}{1}", mainURL, "loginByEmailPassword");
    
    public static string API_CHECK_EMAIL  = string.Format("{0}{1}", mainURL, "checkEmail");
    
    public static string API_LOGIN_BY_EMAIL  = string.Format("{0}{1}", mainURL, "loginByEmail");

    public static string API_AGE_CATEGORY = string.Format("{0}{1}", mainURL, "update/phoneAge");

    /// <summary>
    /// Resolves to exactly the same URL as API_GET_LIST_INFO_LIVE_CLASS. The two stay equal only
    /// because both initializers and both lab rebuilds use the same path.
    /// </summary>
    public static string API_GET_LIST_INFO_LIVE_CLASS_V2 = string.Format("{0}{1}", mainURL, "liveClass/list");
    
    /// <summary>
    /// Built like the API_ fields from mainURL, and rebuilt by SetAPIForServerLab, even though its
    /// name lacks the API_ prefix.
    /// </summary>
    public static string CATEGORY_V2 = string.Format("{0}{1}", mainURL, "categoryv2/list");

    public static string API_MARKET_GAMES = string.Format("{0}{1}", mainURL, "supermarketgame/list");

    // Api tracking
    public static string API_SAVE_TRACKING= string.Format("{0}{1}", mainURL, "saveTracking");

    public static string API_REGISTER_USER_INDO = string.Format("{0}{1}", mainURL, "registerUserIndo");

    public static string API_FORGOT_PASSWORD_INDO = string.Format("{0}{1}", mainURL, "forgottenPasswordUserIndo");

    /// <summary>
    /// An absolute URL with no base field involved, and the single {0} returns it unchanged.
    /// SetAPIForServerLab never reassigns it, so it keeps this host after the lab switch as well.
    /// </summary>
    public static string API_VOICE_SERVICE_V2 = string.Format("{0}", "https://ispeak.learnapp.example/check");
    
    public static string API_SAVE_INFO_ISPEAK = string.Format("{0}{1}", mainURL, "saveInfoIspeck");

    // API LIST DATA MHBL
    public static string API_LIST_DATA_MHBL = string.Format("{0}{1}", mainURL, "urlBundle");
    
    public static string API_REGISTER_VAS = string.Format("{0}{1}", mainURL, "saveOrderLiveClassOrPackage");
    
    public static string API_GET_THEME = string.Format("{0}{1}", mainURL, "assetTheme");
    
    // MHBL Orfer Package Level 2
    public static string API_ORDER_PACKAGE_LEVEL_2_MHBL = string.Format("{0}{1}", mainURL, "orderPackageAppLevel2");
    
    // API deactive account
    public static string API_DEACTIVE_ACCOUNT = string.Format("{0}{1}", mainURL, "deactiveAccountInfo");
    
    // Sticker Tet 2025
    public static string API_SAVE_STICKER_TET_2025 = string.Format("{0}{1}", mainURL, "saveStickerEventTet2025");
    
    public static string API_UPDATE_GENDER_L1NEW = string.Format("{0}{1}", mainURL, "updateGender");

    public static string API_GET_LESSON_OVERVIEW = string.Format("{0}{1}", mainURL, "getTextLesson");
    
    public static string API_GET_CONFIG_SWAP_L1NEW = string.Format("{0}{1}", mainURL, "getConfigFreeTrialNextStep");
    
    public static string API_GET_PERMISSION_GAME_L1NEW = string.Format("{0}{1}", mainURL, "getConfigFreeTrialPermission");
    
    public static string API_SAVE_USER_FLOW = string.Format("{0}{1}", mainURL, "saveUserFlow");
    
    public static string API_GET_BUNDLE_MHBL = string.Format("{0}{1}", mainURL, "getBundleMHBL");
    
    public static string API_ORDER_LORRORIX_PRO = string.Format("{0}{1}", mainURL, "orderLorrorixPro");
    
    public static string API_GET_ALL_FLOW = string.Format("{0}{1}", mainURL, "partAllFlow");
    
    public static string API_UPDATE_FLOW_NONE_PHONE = string.Format("{0}{1}", mainURL, "updateFlowNonePhone");
    
    public static string API_BUY_PACKAGE_NONE_PHONE = string.Format("{0}{1}", mainURL, "orderPackageNonePhone");
    
    public static string API_BUY_PACKAGE_NONE_PHONE_V2 = string.Format("{0}{1}", mainURL, "orderPackageStep2NonePhone");
    
    public static string API_UPDATE_PHONE_NONE_PHONE = string.Format("{0}{1}", mainURL, "updatePhoneInNonePhoneFlow");
    
    public static string API_BENEFIT_BUY_PACKAGE = string.Format("{0}{1}", mainURL, "orderCommonCampage");
    
    public static string API_SAVE_NOTIFY_SCHEDULE = string.Format("{0}{1}", mainURL, "saveNotifySchedule");
    
    public static string API_DELETE_NOTIFY_SCHEDULE = string.Format("{0}{1}", mainURL, "deleteNotifySchedule");
    
    public static string API_NOTIFY_TRACKING = string.Format("{0}{1}", mainURL, "saveNotifyScheduleTracking");
    
    public static string API_UPDATE_FLOW_MATH_BUSINESS = string.Format("{0}{1}", mainURL, "updateFlowMathBusiness");
    
    public static string API_GET_STICKER_TOPIC_MATH = string.Format("{0}{1}", mainURL, "getStickerTopicsMath");
    
    /// <summary>
    /// Absolute URL not derived from mainURL or domainTH. Lab mode replaces it with a different
    /// fixed URL instead of rebuilding it from a base.
    /// </summary>
    public static string API_SOLLABEX_GEN_MESSAGE = string.Format("{0}", "https://lms-api.partnerclass.example/api/ai-free-talk/script/gen-message");

    /// <summary>
    /// Places the file directly under the app's writable data folder. For example, profileId "7"
    /// gives &lt;persistentDataPath&gt;/7.png. A null id is formatted as an empty string, giving
    /// &lt;persistentDataPath&gt;/.png.
    /// </summary>
    public static string GetTempImagePathForProfile(string profileId)
    {
        return string.Format("{0}/{1}.png", Application.persistentDataPath, profileId);
    }

    /// <summary>
    /// For example, ("12", "34") gives &lt;persistentDataPath&gt;/VideoGame/12/34.mp4. Like the
    /// other helpers it only builds the string: it neither checks that the file exists nor creates
    /// the VideoGame or lesson folders.
    /// </summary>
    public static string GetVideoInGame(string lessionId, string exerciseid)
    {
        return string.Format("{0}/VideoGame/{1}/{2}.mp4", Application.persistentDataPath, lessionId, exerciseid);
    }

    /// <summary>
    /// Same layout as GetVideoInGame but under GameData, and with no extension appended, so the
    /// last segment is used exactly as passed. For example, ("12", "34") gives
    /// &lt;persistentDataPath&gt;/GameData/12/34.
    /// </summary>
    public static string GetMiniGameData(string lessionId, string exerciseid)
    {
        return string.Format("{0}/GameData/{1}/{2}", Application.persistentDataPath, lessionId, exerciseid);
    }

    /// <summary>
    /// Uses + concatenation instead of string.Format, with the same prefix GetCategoryDetailFolder
    /// returns plus a slash and the id. A null exerciseID concatenates as empty, giving
    /// &lt;persistentDataPath&gt;/Category/.
    /// </summary>
    public static string GetCategoryDetailItemData(string exerciseID)
    {
        return Application.persistentDataPath + "/Category/" + exerciseID;
    }

    /// <summary>
    /// Returns the folder with no trailing slash, so callers appending an id must add the separator
    /// themselves, as GetCategoryDetailItemData does.
    /// </summary>
    public static string GetCategoryDetailFolder()
    {
        return Application.persistentDataPath + "/Category";
    }
    /// <summary>
    /// The version is glued onto the folder name with no separator, so each version gets its own
    /// sibling folder. For example, ("3", "88") gives
    /// &lt;persistentDataPath&gt;/SupermarketGamesVersion3/88.
    /// </summary>
    public static string GetMarketGamesData(string version, string exerciseID)
    {
        return string.Format("{0}/SupermarketGamesVersion{1}/{2}", Application.persistentDataPath, version, exerciseID);
    }
    
    /// <summary>
    /// Path is appended as given after VideoGame/, so the caller supplies any subfolders and the
    /// file extension. GetVideoInGame, by contrast, builds the lesson folder and adds .mp4 itself.
    /// </summary>
    public static string GetVideoInGameTT(string path)
    {
        return string.Format("{0}/VideoGame/{1}", Application.persistentDataPath, path);
    }

    /// <summary>
    /// Folder is a caller-chosen path relative to persistentDataPath, not a fixed name. For
    /// example, ("Trial", "5") gives &lt;persistentDataPath&gt;/Trial/5.mp4.
    /// </summary>
    public static string GetVideoTrial(string folder, string exerciseid)
    {
        return string.Format("{0}/{1}/{2}.mp4", Application.persistentDataPath, folder, exerciseid);
    }

    /// <summary>
    /// Three caller-chosen segments, with .mp3 appended to the last. For example, ("Speech", "10",
    /// "hello") gives &lt;persistentDataPath&gt;/Speech/10/hello.mp3.
    /// </summary>
    public static string GetAudioGameSpeech(string folder, string idLession, string fileName)
    {
        return string.Format("{0}/{1}/{2}/{3}.mp3", Application.persistentDataPath, folder, idLession, fileName);
    }
    
    /// <summary>
    /// domain is concatenated into the format pattern itself and filePath then fills {0}. The
    /// result is domain immediately followed by filePath, with no separator added, so filePath
    /// needs its own leading slash. Because domain becomes part of the pattern, any brace in it
    /// would be parsed as a format item. A null filePath yields domain alone.
    /// </summary>
    public static string GetURLString(string filePath)
    {
        return string.Format(domain + "{0}", filePath);
    }

    /// <summary>
    /// Rebinds the endpoint fields to lab hosts when passed true. It must run before other code
    /// reads or stores any API_ string, since a copy taken earlier keeps the default URL. With
    /// false, the default, it returns without changing anything, so it never restores the default
    /// hosts after a lab switch.
    /// </summary>
    public static void SetAPIForServerLab(bool isServerLab = false)
    {
        if (isServerLab)
        { 
            // Assigned first because every mainURL-based rebuild below reads it. A rebuild moved
            // above this line would recreate its field with the old host.
            mainURL = "https://api.learnapp-lab.example/api/";
            // Same value the field already starts with, so GetURLString output is identical in
            // both modes.
            domain = "https://static.learnapp.example";
            // Set before API_SOLLABEX_TH is rebuilt further down, so that field picks up the lab
            // host.
            domainTH = "https://attt.partnerapp.example/";
            // Each assignment repeats its field's initializer with the new mainURL. The relative
            // paths must match those in the declarations, or the two modes would call different
            // endpoints for the same field.
            API_JSON_GAME = string.Format("{0}{1}", mainURL, "exerciseinfo");
        
            //list level
            API_LIST_LEVEL = string.Format("{0}{1}", mainURL, "product");
            API_LIST_LEVEL_MATH = string.Format("{0}{1}", mainURL, "mathProduct");
        
            API_LIST_UNIT = string.Format("{0}{1}", mainURL, "level");
            API_LIST_UNIT_MATH = string.Format("{0}{1}", mainURL, "getCourseMathInfo");
        
            API_LIST_PART = string.Format("{0}{1}", mainURL, "lesson");
            // Same path as API_LIST_PART here too, mirroring the initializers.
            API_LIST_PART_MATH = string.Format("{0}{1}", mainURL, "lesson");
        
            API_LIST_GAME = string.Format("{0}{1}", mainURL, "part");
            
            // Keeps the trailing slash so callers can still append a part id directly after the
            // switch.
            API_PART_DETAIL = string.Format("{0}{1}", mainURL, "partDetail/");
        
            API_CREATE_NEW_USER = string.Format("{0}{1}", mainURL, "createNewUser");

            API_UPDATE_USER_PHONE = string.Format("{0}{1}", mainURL, "updateUserPhone");
        
            API_LOGIN_BY_USERNAME_PASSWORD = string.Format("{0}{1}", mainURL, "login");
        
            API_LOGIN_OFFLINE_USER = string.Format("{0}{1}", mainURL, "loginOfflineUser");
        
            API_LOGIN_BY_PHONE_NUMBERS = string.Format("{0}{1}", mainURL, "loginByPhone");
        
            API_LOGIN_BY_ACTIVE_CODE = string.Format("{0}{1}", mainURL, "activeCode");
            
            API_LOGIN_BY_ACTIVE_CODE_MATH = string.Format("{0}{1}", mainURL, "activeCodeMath");

            API_DAY_ACTIVE_CODE_MATH = string.Format("{0}{1}", mainURL, "dayMathActive");
        
            API_LIST_PACKAGE = string.Format("{0}{1}", mainURL, "package");
        
            API_BUY_PACKAGE = string.Format("{0}{1}", mainURL, "orderPackage");

            API_BUY_PACKAGE_NON_VIP = string.Format("{0}{1}", mainURL, "orderPackageTypeUser");
        
            API_BUY_PACKAGE_MATH = string.Format("{0}{1}", mainURL, "orderPackageMath");
            
            API_BUY_PACKAGE_STORY = string.Format("{0}{1}", mainURL, "orderPackageStory");

            API_BUY_PACKAGE_FLASH_SALE = string.Format("{0}{1}", mainURL, "orderPackageFlashSale");
            
            API_BUY_PACKAGE_FLASH_SALE_v2 = string.Format("{0}{1}", mainURL, "orderPackageStep2FlashSale");
        
            API_BUY_PACKAGE_FLASH_SALE_PACKAGE = string.Format("{0}{1}", mainURL, "orderPackageFlashSalePackage");
        
            API_BUY_PACKAGE_FLASH_SALE_PACKAGE_v2 = string.Format("{0}{1}", mainURL, "orderPackageStep2FlashSalePackage");
        
            API_PROFILE_USER = string.Format("{0}{1}", mainURL, "profile/info");
        
            API_SAVE_TYPE_USER = string.Format("{0}{1}", mainURL, "saveAccountType");
        
            API_USER_INFO = string.Format("{0}{1}", mainURL, "user/info");
        
            API_UP_POINT = string.Format("{0}{1}", mainURL, "uppoint");
            
            API_UP_POINT_MATH = string.Format("{0}{1}", mainURL, "upMathPartPoint");
        
            API_UP_MP3_TEST = string.Format("{0}{1}", mainURL, "upmp3test");
        
            API_UP_MP3 = string.Format("{0}{1}", mainURL, "upmp3");
        
            API_CHECK_PHONE = string.Format("{0}{1}", mainURL, "checkPhone");
        
            API_CHECK_PHONE_V2 = string.Format("{0}{1}", mainURL, "checkPhoneV2");
        
            API_MGM = string.Format("{0}{1}", mainURL, "saveUserIntroduce");
        
            API_ACTIVE_CODE_UPDATE_INFO = string.Format("{0}{1}", mainURL, "activeCodeUpdateInfo");

            API_VALIDATE_TOKEN = string.Format("{0}{1}", mainURL, "validateToken");
        
            API_UPDATE_PROFILE_INFO = string.Format("{0}{1}", mainURL, "updateProfileInfo");
        
            API_UPDATE_USER_INFO = string.Format("{0}{1}", mainURL, "updateUserInfo");
        
            API_LESSON_REPORT = string.Format("{0}{1}", mainURL, "lessonreport");
            
            API_LESSON_REPORT_MATH = string.Format("{0}{1}", mainURL, "lessonReportMath");
            
            API_MATH_REPORT = string.Format("{0}{1}", mainURL, "mathReport");
        
            API_GET_CONFIG = string.Format("{0}{1}", mainURL, "getConfig");
        
            API_GET_NOTIFICATION_MKT = string.Format("{0}{1}", mainURL, "notifyMKT");
        
            API_GET_MKT_POPUP = string.Format("{0}{1}", mainURL, "popupMKT");
        
            API_ADD_NOTIFY_TOKEN = string.Format("{0}{1}", mainURL, "user/addfirebasetoken");
        
            API_GET_ALL_NOTIFY = string.Format("{0}{1}", mainURL, "notify/getall");
        
            API_TOTAL_NOTIFY_UNREAD = string.Format("{0}{1}", mainURL, "notify/totalunread");
        
            API_MARK_READ_NOTIFY = string.Format("{0}{1}", mainURL, "notify/markRead");
        
            API_SAVE_LOG_REPORT = string.Format("{0}{1}", mainURL, "saveLogReport");
        
            API_GET_OTP = string.Format("{0}{1}", mainURL, "getOtp");
        
            API_CHECK_OTP = string.Format("{0}{1}", mainURL, "checkOtp");
        
            API_CHECK_USING_CODE_B2B = string.Format("{0}{1}", mainURL, "checkIsB2B");

            // Picks up the lab domainTH assigned at the top of this branch.
            API_SOLLABEX_TH = string.Format("{0}{1}", domainTH, "service/offlineChannel/createAccount");
        
            API_DYNAMICLINK_UP_POINT = string.Format("{0}{1}", mainURL, "dynamicUpPoint");
        
            API_GET_LIST_DEVICE = string.Format("{0}{1}", mainURL, "getListDevice");
        
            API_DELETE_DEVICE = string.Format("{0}{1}", mainURL, "deleteUserDevice");
        
            API_GET_STICKER_TOPIC = string.Format("{0}{1}", mainURL, "getStickerTopics");
        
            API_UPDATE_USER_SETTING = string.Format("{0}{1}", mainURL, "updateUserSetting");
        
            API_GET_USER_SETTING = string.Format("{0}{1}", mainURL, "getUserSetting");
        
            API_GET_LIVE_CLASS = string.Format("{0}{1}", mainURL, "liveClass/detail");
        
            // Rebuilt with the same path as API_GET_LIST_INFO_LIVE_CLASS_V2 further down, so the
            // two stay equal in lab mode.
            API_GET_LIST_INFO_LIVE_CLASS = string.Format("{0}{1}", mainURL, "liveClass/list");
        
            API_UP_POINT_LIVE_CLASS = string.Format("{0}{1}", mainURL, "liveClass/upPoint");
        
            API_GET_LIST_RANKING = string.Format("{0}{1}", mainURL, "liveClass/gameRanking");
        
            API_GET_REACT_INFO = string.Format("{0}{1}", mainURL, "liveClass/reactInfo");
        
            API_PUSH_REACT = string.Format("{0}{1}", mainURL, "liveClass/pushReact");
        
            API_CATEGORY_LIST = string.Format("{0}{1}", mainURL, "category/list");
        
            API_CATEGORY_LIST_BY_TYPE = string.Format("{0}{1}", mainURL, "category/detail");
        
            API_CATEGORY_LIST_GAME_UNIT = string.Format("{0}{1}", mainURL, "category/unit/detail");
        
            API_CATEGORY_UP_POINT = string.Format("{0}{1}", mainURL, "category/uppoint");
        
            API_TEACHER_COMMENT = string.Format("{0}{1}", mainURL, "endTerm/teacherComment");

            API_LOGIN_BY_EMAIL_PASSWORD = string.Format("{0}{1}", mainURL, "loginByEmailPassword");
            
            API_CHECK_EMAIL = string.Format("{0}{1}", mainURL, "checkEmail");
            
            API_LOGIN_BY_EMAIL = string.Format("{0}{1}", mainURL, "loginByEmail");

            API_AGE_CATEGORY = string.Format("{0}{1}", mainURL, "update/phoneAge");
            
            API_GET_LIST_INFO_LIVE_CLASS_V2 = string.Format("{0}{1}", mainURL, "liveClass/list");
            
            // The Step2 order fields are rebuilt here rather than in their declaration order. The
            // order among these rebuilds does not matter, since each reads only mainURL.
            API_BUY_PACKAGE_v2 = string.Format("{0}{1}", mainURL, "orderPackageStep2");
    
            API_BUY_PACKAGE_v2_SAVE_PARENT = string.Format("{0}{1}", mainURL, "orderPackageStep2Parent");
            
            API_BUY_PACKAGE_v2_MATH = string.Format("{0}{1}", mainURL, "orderPackageStep2Math");
            
            CATEGORY_V2 = string.Format("{0}{1}", mainURL, "categoryv2/list");
            
            API_MARKET_GAMES = string.Format("{0}{1}", mainURL, "supermarketgame/list");
            
            // Api tracking
            API_SAVE_TRACKING= string.Format("{0}{1}", mainURL, "saveTracking");

            API_REGISTER_USER_INDO = string.Format("{0}{1}", mainURL, "registerUserIndo");
    
            API_FORGOT_PASSWORD_INDO = string.Format("{0}{1}", mainURL, "forgottenPasswordUserIndo");
            
            // API_VOICE_SERVICE_V2 sits near here in the declarations but is not reassigned in
            // this branch, so it keeps its fixed host.
            API_SAVE_INFO_ISPEAK = string.Format("{0}{1}", mainURL, "saveInfoIspeck");
            
            // API LIST DATA MHBL
            API_LIST_DATA_MHBL = string.Format("{0}{1}", mainURL, "urlBundle");
            
            API_REGISTER_VAS = string.Format("{0}{1}", mainURL, "saveOrderLiveClassOrPackage");
            
            API_GET_THEME = string.Format("{0}{1}", mainURL, "assetTheme");
            
            // ORDER PAKEG LEVEL 2 MHBL
            API_ORDER_PACKAGE_LEVEL_2_MHBL = string.Format("{0}{1}", mainURL, "orderPackageAppLevel2");
            
            // API deactive account
            API_DEACTIVE_ACCOUNT = string.Format("{0}{1}", mainURL, "deactiveAccountInfo");
            
            API_SAVE_STICKER_TET_2025 = string.Format("{0}{1}", mainURL, "saveStickerEventTet2025");
            
            API_UPDATE_GENDER_L1NEW = string.Format("{0}{1}", mainURL, "updateGender");
            
            API_GET_LESSON_OVERVIEW = string.Format("{0}{1}", mainURL, "getTextLesson");
            
            API_GET_CONFIG_SWAP_L1NEW = string.Format("{0}{1}", mainURL, "getConfigFreeTrialNextStep");
            
            API_GET_PERMISSION_GAME_L1NEW = string.Format("{0}{1}", mainURL, "getConfigFreeTrialPermission");
            
            API_SAVE_USER_FLOW = string.Format("{0}{1}", mainURL, "saveUserFlow");
            
            API_GET_BUNDLE_MHBL = string.Format("{0}{1}", mainURL, "getBundleMHBL");
            
            API_ORDER_LORRORIX_PRO = string.Format("{0}{1}", mainURL, "orderLorrorixPro");
            
            API_GET_ALL_FLOW = string.Format("{0}{1}", mainURL, "partAllFlow");
            
            API_UPDATE_FLOW_NONE_PHONE = string.Format("{0}{1}", mainURL, "updateFlowNonePhone");
            
            API_BUY_PACKAGE_NONE_PHONE = string.Format("{0}{1}", mainURL, "orderPackageNonePhone");
            
            API_BUY_PACKAGE_NONE_PHONE_V2 = string.Format("{0}{1}", mainURL, "orderPackageStep2NonePhone");
            
            API_UPDATE_PHONE_NONE_PHONE = string.Format("{0}{1}", mainURL, "updatePhoneInNonePhoneFlow");
            
            API_BENEFIT_BUY_PACKAGE = string.Format("{0}{1}", mainURL, "orderCommonCampage");
            
            API_SAVE_NOTIFY_SCHEDULE = string.Format("{0}{1}", mainURL, "saveNotifySchedule");
            
            API_DELETE_NOTIFY_SCHEDULE = string.Format("{0}{1}", mainURL, "deleteNotifySchedule");
            
            API_NOTIFY_TRACKING = string.Format("{0}{1}", mainURL, "saveNotifyScheduleTracking");
            
            API_UPDATE_FLOW_MATH_BUSINESS = string.Format("{0}{1}", mainURL, "updateFlowMathBusiness");
            
            API_GET_STICKER_TOPIC_MATH = string.Format("{0}{1}", mainURL, "getStickerTopicsMath");
            
            // Replaced with a fixed lab URL rather than derived from mainURL or domainTH.
            API_SOLLABEX_GEN_MESSAGE = string.Format("{0}", "https://lms-api.partnerclass-lab.example/api/ai-free-talk/script/gen-message");
        }
    }
}

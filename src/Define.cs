/*
 * Holds the app's shared static helpers: scene names and scene loading, checks on language and
 * subscription, image caching under the persistent data path, the daily reset of stored counters,
 * level-id translation, and opening of locale-specific web, mail and store links. Most helpers
 * read singleton state (DataManager.Instance, APIRequest.instance,
 * LeanLocalization.CurrentLanguage), so that state must be set up before they are called. Images
 * flow LoadImage → DownloadImage → DownloadImageProgress → SaveImage and LoadImageByte, and
 * DataManager.Instance runs the coroutine. The link helpers pick a URL from the is*Version checks,
 * add a source query and pass it to OpenURLController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Lean.Localization;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class Define
{
    public static Define.LorrorixStaticClass lorrorixStatic;
    /// <summary>
    /// Scene names that loadScene and the other loaders pass to SceneManager, so each must match
    /// the name of a scene included in the build.
    /// </summary>
    public static string SCENE_CATEGORIES = "Categories";
    public static string SCENE_CATEGORY_DETAILS = "CategoryDetail";
    public static string SCENE_FIRST_SCENE = "FirstScene";
    public static string SCENE_GAME = "Game";
    public static string SCENE_HOME = "Home";
    public static string SCENE_L1_NEW = "L1New";
    public static string SCENE_L1_GAME = "L1Game";
    public static string SCENE_L1_PART_RATING = "L1PartRating";
    public static string SCENE_HOME_LEVEL = "HomeLevel";
    public static string SCENE_HOME_LIVE_CLASS = "HomeLiveClass";
    public static string SCENE_HOME_ACCOUNT = "HomeAccount";
    public static string SCENE_HOME_STICKER = "HomeSticker";
    public static string SCENE_PART_RATING = "PartRating";

    public static string SCENE_SHOW_LOADING_MAIN = "ShowLoadingMain";
    public static string SCENE_SPLASH = "SplashScene";

    public static string SCENE_VIDEO_CALL = "VideoCall";

    public static string SCENE_MATH_1 = "Math_1";
    public static string SCENE_MATH_2 = "Math_2";

    public static string SCENE_MGM = "MGM";
    public static string SCENE_MATH_MHBL = "MathMhbl";
    public static string SCENE_MATH_MHBL_VIP = "MathMhblVip";
    public static string SCENE_MATH_MHBL_FREE_USER = "MathMhblFreeUser";
    public static string SCENE_PACKAGE_MHBL = "PackageMhbl";
    public static string SCENE_MHBL_NORMAL_VER_2 = "MHBLNormalVer2";
    public static string SCENE_MHBL_BABILALA_PRO = "MHBLBabilalaPro";
    public static string SCENE_MHBL_FLASH_SALE = "MHBLFlashSale";
    public static string SCENE_MHBL_BENEFIT = "MHBLBenefit";
    public static string SCENE_STORY_MHBL = "StoryMhbl";
    public static string SCENE_FIRST_SCENE_INDO = "Indo_FirstScene";
    public static string SCENE_SUPPER_MARKET = "SupperMarketGame";
    public static string SCENE_TET_2024 = "Tet2024";
    public static string SCENE_MATH_STICKER = "MathSticker";

    /// <summary>
    /// checkNewDay writes this value, both to the stored free-user math part length and to
    /// babilalaMathConfig.maxPartOnDayFreeUserMath, on each daily math reset.
    /// </summary>
    public static int MAX_GAME_PER_DAY_USER_FREE = 2;
    public static int MAX_GAME_PER_DAY_CATEGORY = 5;

    /// <summary>
    /// getConfig key of the Tet (lucky money) event switch and the value that turns it on
    /// (APIRequest.IsShowLiXiTetEvent). The push reminders read the same key.
    /// </summary>
    public static string KEY_TET_EVENT_CONFIG = "IS_ON_EVENT_TET2025";
    public static string KEY_TET_EVENT_VALUE_ON = "ON";

    /// <summary>
    /// The profile's is_tutor value: 0 a normal account, 1 an assistant mentor, 2 a mentor (tutor).
    /// </summary>
    public enum UserTutorType
    {
        NONE = 0,
        ASSIS_MENTOR = 1,
        TUTOR = 2
    }

    /// <summary>
    /// Returns false only when the stored L1 type equals TYPE_L1_HART. A missing key reads as
    /// TYPE_L1_EASY and so returns true.
    /// </summary>
    public static bool IsAgeTypeDefault()
    {
        if (PlayerPrefs.GetString(DataInfo.KEY_L1_TYPE, DataInfo.TYPE_L1_EASY).Equals(DataInfo.TYPE_L1_HART))
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// Returns "2" only when at least one classify flag is set and the age type is not the default.
    /// In every other case it returns null. For example, (true, false) with the stored type
    /// TYPE_L1_HART gives "2", while (false, false) gives null whatever is stored.
    /// </summary>
    public static string getClassify(bool isPartClassifyEnglish, bool isPartClassifyMath)
    {
        if (isPartClassifyEnglish || isPartClassifyMath)
        {
            if (IsAgeTypeDefault())
            {
                return null;
            }
            else
            {
                return "2";
            }
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Writes the subject choice into the shared babilalaState, which isBabilaEnglish and
    /// isBabilaMath read back. The last setter called wins.
    /// </summary>
    public static void SetBabilalaEnglish()
    {
        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;
    }
    public static void SetBabilalaMath()
    {
        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.MATH;
    }
    public static bool isBabilaEnglish()
    {
        if (DataManager.Instance.babilalaState.BabilalaEdu == BABILALA_EDU_FOR.ENGLISH)
        {
            return true;
        }
        return false;
    }
    public static bool isBabilaMath()
    {
        if (DataManager.Instance.babilalaState.BabilalaEdu == BABILALA_EDU_FOR.MATH)
        {
            return true;
        }
        return false;
    }
    public static string getVersionBuild()
    {
        return Application.version;
    }
    /// <summary>
    /// The language checks compare LeanLocalization.CurrentLanguage to exact language names with a
    /// case-sensitive Equals. Any other language makes all of them false, and the link helpers then
    /// fall to their else branch.
    /// </summary>
    public static bool isEnglishVersion()
    {
        if (LeanLocalization.CurrentLanguage.Equals("English"))
        {
            return true;
        }
        return false;
    }
    public static bool isVietNamVersion()
    {
        if (LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
        {
            return true;
        }
        return false;
    }
    public static bool isThailanVersion()
    {
        if (LeanLocalization.CurrentLanguage.Equals("Thai"))
        {
            return true;
        }
        return false;
    }
    public static bool isIndoVersion()
    {
        if (LeanLocalization.CurrentLanguage.Equals("Indonesian"))
        {
            return true;
        }
        return false;
    }
    public static bool isSpanish()
    {
        if (LeanLocalization.CurrentLanguage.Equals("Spanish"))
        {
            return true;
        }
        return false;
    }

    public static bool isPortugual()
    {
        if (LeanLocalization.CurrentLanguage.Equals("Portuguese"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a locale-specific contact link: a tel: number for Vietnamese and Thai, and a mailto:
    /// with escaped subject and body for Indonesian. Any other language leaves the link empty, and
    /// nothing is opened.
    /// </summary>
    public static void PhoneCall()
    {
        string teacherCallUrl;
        if (isVietNamVersion())
        {
            teacherCallUrl = "tel:+84000000000";
        }
        else if (isIndoVersion())
        {
            String email = "support@partner-site.example";
            // MyEscapeURL turns the spaces into %20, and the CRLF in the body is percent-encoded,
            // so the mail client receives a single valid URI.
            String subject = MyEscapeURL("My Subject");
            String body = MyEscapeURL("My Body\r\nFull of non-escaped chars");
            teacherCallUrl = "mailto:" + email + "?subject=" + subject + "&body=" + body;
        }
        else if (isThailanVersion())
        {
            teacherCallUrl = "tel:+6600000000";
        }
        else
        {
            teacherCallUrl = "";
        }
        if (!string.IsNullOrEmpty(teacherCallUrl))
        {
            OpenURLController.OpenURLByPlatform(teacherCallUrl);
        }
    }

    public static string getOSVersion()
    {
        return SystemInfo.operatingSystem;
    }
    /// <summary>
    /// True only when Unity reports no reachability at all. A reachable network does not prove that
    /// a server can be contacted.
    /// </summary>
    public static bool isNetworkError()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The device model is lowercased before the prefix test, so any casing of the model string
    /// that starts with ipad matches.
    /// </summary>
    public static bool IsIpad()
    {
        if (SystemInfo.deviceModel.ToLower().StartsWith("ipad"))
        {
            return true;
        }
        return false;
    }
    public static bool isAndroid()
    {

        return false;
    }
    public static bool isiOS()
    {

        return false;
    }
    public static bool isPC()
    {

        return true;
    }
    /// <summary>
    /// Starts the request at once, then runs the wait on DataManager.Instance, because this static
    /// class cannot start coroutines itself. DataManager.Instance must therefore be alive.
    /// </summary>
    public static void DownloadImage(string url, string pathSave, GameObject obj = null)
    {
        WWW www = new WWW(url);
        DataManager.Instance.StartCoroutine(DownloadImageProgress(www, pathSave, obj));
    }
    /// <summary>
    /// Resumes once the request finishes. It hides the target Image first, and shows it again only
    /// after a successful download. On an error the Image stays hidden and only a log line is
    /// written.
    /// </summary>
    public static IEnumerator DownloadImageProgress(WWW www, string savePath, GameObject obj)
    {
        yield return www;
        if (obj != null)
        {
            obj.GetComponent<Image>().enabled = false;
        }
        if (string.IsNullOrEmpty(www.error))
        {
            // The bytes are written to disk and then read back from that file. A failed write
            // therefore leaves LoadImageByte returning null.
            SaveImage(savePath, www.bytes);
            if (obj != null)
            {
                byte[] bytesImg = LoadImageByte(savePath);
                // The 2×2 size is only a start value. LoadImage replaces it with the decoded
                // image's real width and height.
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytesImg);

                // Builds the sprite from the whole texture with a centred pivot.
                Sprite newSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.one / 2);
                Image img = obj.GetComponent<Image>();
                img.sprite = newSprite;
                img.enabled = true;
            }
        }
        else
        {
            Debug.Log("Error: " + www.error);
        }
        // Releases the request's resources on both the success path and the error path.
        www.Dispose();
    }
    /// <summary>
    /// Creates any missing parent directory before the write. A write error is logged, not thrown,
    /// so callers never see the exception.
    /// </summary>
    public static void SaveImage(string path, byte[] imageBytes)
    {
        if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path)))
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        }
        try
        {
            System.IO.File.WriteAllBytes(path, imageBytes);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error: " + e.Message);
        }
    }
    /// <summary>
    /// Returns null when the directory is missing, when the file is missing, or when the read
    /// throws. Callers must handle null, since Texture2D.LoadImage is given these bytes directly.
    /// </summary>
    public static byte[] LoadImageByte(string path)
    {
        byte[] bytes = null;
        if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path)))
        {
            Debug.LogWarning("Directory does not exist");
            return null;
        }
        if (!System.IO.File.Exists(path))
        {
            Debug.Log("File does not exist");
            return null;
        }
        try
        {
            bytes = System.IO.File.ReadAllBytes(path);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error: " + e.Message);
        }

        return bytes;
    }
    /// <summary>
    /// Maps an image URL to a cache file under persistentDataPath and then either downloads it or
    /// loads it from disk. An empty or null URL does nothing.
    /// </summary>
    public static void LoadImage(string urlImg, GameObject obj)
    {
        if (string.IsNullOrEmpty(urlImg))
        {
            return;
        }
        // For a relative path, the cache file mirrors that path. For example, "/img/a.png" is
        // saved at persistentDataPath + "/img/a.png" and downloaded from LocalPathUtils.domain +
        // "/img/a.png".
        string savePath = Application.persistentDataPath + urlImg;
        if (!urlImg.Contains("https://"))
        {
            urlImg = LocalPathUtils.domain + urlImg;
        }
        else
        {
            try
            {
                // For an absolute URL, the query string is dropped and the domain is removed, so
                // the same image with different query tokens maps to one cache file. If the URL is
                // on another host, the full address without its query is appended to
                // persistentDataPath.
                string[] urlParts = urlImg.Split('?');
                if (urlParts.Length > 0)
                {
                    string domain = LocalPathUtils.domain;
                    string url = urlParts[0];
                    url = url.Replace(domain, "");
                    savePath = Application.persistentDataPath + url;
                }
            }
            catch (Exception)
            {

            }
        }
        // The cache is keyed only by file existence, so a file once saved is reused and never
        // fetched again.
        if (!System.IO.File.Exists(savePath))
        {
            DownloadImage(urlImg, savePath, obj);
        }
        else
        {
            if (obj != null)
            {
                byte[] img = System.IO.File.ReadAllBytes(savePath);
                Texture2D texture = new Texture2D(8, 8);
                texture.LoadImage(img);
                // The cached path builds its sprite with a lower-left pivot and 1 pixel per unit,
                // and leaves the Image's enabled state as it is.
                Sprite newSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero, 1);
                obj.GetComponent<Image>().sprite = newSprite;
            }
        }
    }
    public static string getNameScene()
    {
        return SceneManager.GetActiveScene().name;
    }
    /// <summary>
    /// Each loader starts the scene change and then clears the asset-bundle cache, forces a garbage
    /// collection and asks Unity to unload unused assets. LoadScene itself completes in the next
    /// frame, so these cleanup calls run while the current scene is still loaded.
    /// </summary>
    public static void loadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
        Caching.ClearCache();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    public static void LoadSceneAsync(string sceneName)
    {
        SceneManager.LoadSceneAsync(sceneName);
        Caching.ClearCache();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    public static void loadSceneAddtive(string sceneName)
    {
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        Caching.ClearCache();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Unloads the additive scene asynchronously and also destroys objects embedded in it. The
    /// cleanup calls run right after the unload starts, not after it finishes.
    /// </summary>
    public static void unloadSceneAddtive(string sceneName)
    {
        SceneManager.UnloadSceneAsync(sceneName, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        Caching.ClearCache();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Maps a score to stars. 1 to 30 gives 1 star, 31 to 79 gives 2, and 80 or more gives 3. Zero
    /// or any negative score gives 0. For example, 30 gives 1, 31 gives 2, 79 gives 2 and 80 gives
    /// 3.
    /// </summary>
    public static int getStarByPoint(int _point)
    {
        if (_point > 0 && _point <= 30)
        {
            return 1;
        }
        else if (_point > 30 && _point < 80)
        {
            return 2;
        }
        else if (_point >= 80)
        {
            return 3;
        }
        return 0;
    }
    public static bool isUserVip()
    {
        if (DataManager.Instance.babilalaKeyProfile.vipDay > 0)
        {
            return true;
        }
        return false;

    }

    public static bool isUserVipMath()
    {
        if (DataManager.Instance.babilalaKeyProfile.vipDayMath > 0)
        {
            return true;
        }
        return false;
    }

    public static bool isUserVipStory()
    {
        return DataManager.Instance.babilalaKeyProfile.vipDayStory > 0;
    }

    /// <summary>
    /// A user is free only when neither the English VIP days nor the math VIP days are positive.
    /// Story VIP days are not part of this test.
    /// </summary>
    public static bool isUserFree()
    {
        if (!isUserVip() && !isUserVipMath())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Exact match, so HomeLevel, HomeAccount and the other Home* scenes do not count.
    /// </summary>
    public static bool isSceneHomeEnglish()
    {
        if (getNameScene().Equals("Home"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// A prefix test, so every scene whose name starts with Math matches, such as Math_1, Math_2,
    /// MathMhbl, MathMhblVip and MathSticker.
    /// </summary>
    public static bool isSceneHomeMath()
    {
        if (getNameScene().StartsWith("Math"))
        {
            return true;
        }
        return false;
    }
    public static bool isSceneHomeCategory()
    {
        if (getNameScene().Equals("Categories"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only iPhone, Windows and Android players are told apart. Every other runtime, including the
    /// editor and macOS, reports "pc".
    /// </summary>
    public static string GetPlatform()
    {
        switch (Application.platform)
        {
            case (RuntimePlatform.IPhonePlayer):
                return "ios";
            case (RuntimePlatform.WindowsPlayer):
                return "pc";
            case (RuntimePlatform.Android):
                return "android";
        }
        return "pc";

    }
    /// <summary>
    /// Once per calendar day, resets the per-day flags and counters in PlayerPrefs for the
    /// English/category side and, separately, for the math side. Each side keeps its own last-reset
    /// date in MM/dd/yyyy invariant format.
    /// </summary>
    public static void checkNewDay()
    {
        string _format = "MM/dd/yyyy";

        // Indonesian builds return before either side is touched, so their stored daily state is
        // never reset here.
        if (isIndoVersion())
        {
            return;
        }

        DateTime _date = DateTime.Now;

        if (PlayerPrefs.HasKey(DataInfo.KEY_TIME_LOGIN_CATEGORY))
        {
            DateTime dateLastVising;
            // A stored value that fails to parse is treated as the day before, which forces the
            // reset below.
            if (!DateTime.TryParseExact(PlayerPrefs.GetString(DataInfo.KEY_TIME_LOGIN_CATEGORY), _format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateLastVising))
            {
                dateLastVising = _date.AddDays(-1);
            }
            TimeSpan _timeDelay = _date - dateLastVising;
            // The stored date parses as midnight of that day. At any time on the next calendar
            // day, Now minus that midnight is at least one day, so the reset fires once per new
            // day, not 24 hours after the last visit.
            if (_timeDelay.TotalDays >= 1)
            {
                // The flag is read with NO as its default, and the reset sets it to YES. The daily
                // reset runs only while the flag holds something other than NO.
                if (!PlayerPrefs.GetString(DataInfo.KEY_HAS_SET_COUNT_GAME_CATEGORY, DataInfo.NO).Equals(DataInfo.NO))
                {
                    PlayerPrefs.SetString(DataInfo.KEY_HAS_LEARNED_A_DAY, DataInfo.NO);
                    PlayerPrefs.SetString(DataInfo.KEY_HAS_SET_COUNT_GAME_CATEGORY, DataInfo.YES);

                    // Adds the day's login game allowance through babilalaCategoryConfig and marks
                    // the English category gift as the daily one.
                    DataManager.Instance.babilalaCategoryConfig.AddGamePerDay(DataManager.Instance.babilalaCategoryConfig.categoryGameLogin);
                    DataManager.Instance.babilalaState.typeGiftCategoryEnglish = TYPE_GIFT_CATEGORY_ENGLISH.DAILY;
                    // Stores today as the new reset date, so later calls on the same day go to the
                    // else branch.
                    PlayerPrefs.SetString(DataInfo.KEY_TIME_LOGIN_CATEGORY, _date.ToString(_format, System.Globalization.CultureInfo.InvariantCulture));
                    PlayerPrefs.SetString(DataInfo.KEY_SHOW_GIFT_DAILY, DataInfo.NO);
                    PlayerPrefs.SetInt(SpecialPackage.KEY_NUM_TOTAL_QUIT_PACKAGE_MHBL, 0);
                    PlayerPrefs.SetString(SpecialPackage.KEY_REGISTER_PACKAGE_MHBL_ONE_TIMES, DataInfo.NO);
                    PlayerPrefs.SetString(DataInfo.KEY_SHOW_LIMIT_L2_L3, DataInfo.NO);
                    PlayerPrefs.SetString(DataInfo.KEY_SHOW_NEW_PART_FLASH_SALE, DataInfo.NO);
                    PlayerPrefs.SetInt(DataInfo.KEY_SHOW_ENGLISH_BABILALA_PRO, 1);
                    PlayerPrefs.SetInt(DataInfo.KEY_SHOW_MATH_BABILALA_PRO, 1);
                    PlayerPrefs.SetString(Benefit.BenefitClass.KEY_SHOW_CATEGORIES_BENEFIT, DataInfo.NO);
                    PlayerPrefs.SetString(Benefit.BenefitClass.KEY_SHOW_LIVECLASS_BENEFIT, DataInfo.NO);
                    PlayerPrefs.SetString(Benefit.BenefitClass.KEY_SHOW_MATH_BENEFIT, DataInfo.NO);
                    PlayerPrefs.SetString(DataInfo.KEY_SAVE_DATE_NORMAL_MHBL_VERIFY, null);
                    PlayerPrefs.SetString(DataInfo.KEY_IGNORE_LINE_ALERT_ENGLISH, DataInfo.NO);
                    PlayerPrefs.SetString(DataInfo.KEY_IGNORE_LINE_ALERT_MATH, DataInfo.NO);
                }
            }
            else
            {
                // On the same day, no reset runs. The game-count state is read again through
                // GetNumGameCategory instead.
                DataManager.Instance.babilalaCategoryConfig.GetNumGameCategory();
            }
        }
        else
        {
            // First run (no stored date): the same resets run without the flag check, and today's
            // date is recorded.
            PlayerPrefs.SetString(DataInfo.KEY_HAS_LEARNED_A_DAY, DataInfo.NO);
            PlayerPrefs.SetString(DataInfo.KEY_HAS_SET_COUNT_GAME_CATEGORY, DataInfo.YES);

            DataManager.Instance.babilalaCategoryConfig.AddGamePerDay(DataManager.Instance.babilalaCategoryConfig.categoryGameLogin);
            DataManager.Instance.babilalaState.typeGiftCategoryEnglish = TYPE_GIFT_CATEGORY_ENGLISH.DAILY;
            PlayerPrefs.SetString(DataInfo.KEY_TIME_LOGIN_CATEGORY, _date.ToString(_format, System.Globalization.CultureInfo.InvariantCulture));
            PlayerPrefs.SetString(DataInfo.KEY_SHOW_GIFT_DAILY, DataInfo.NO);
            PlayerPrefs.SetInt(SpecialPackage.KEY_NUM_TOTAL_QUIT_PACKAGE_MHBL, 0);
            PlayerPrefs.SetString(SpecialPackage.KEY_REGISTER_PACKAGE_MHBL_ONE_TIMES, DataInfo.NO);
            PlayerPrefs.SetString(DataInfo.KEY_SHOW_LIMIT_L2_L3, DataInfo.NO);
            PlayerPrefs.SetString(DataInfo.KEY_SHOW_NEW_PART_FLASH_SALE, DataInfo.NO);
            PlayerPrefs.SetInt(DataInfo.KEY_SHOW_ENGLISH_BABILALA_PRO, 1);
            PlayerPrefs.SetInt(DataInfo.KEY_SHOW_MATH_BABILALA_PRO, 1);
            PlayerPrefs.SetString(Benefit.BenefitClass.KEY_SHOW_CATEGORIES_BENEFIT, DataInfo.NO);
            PlayerPrefs.SetString(Benefit.BenefitClass.KEY_SHOW_LIVECLASS_BENEFIT, DataInfo.NO);
            PlayerPrefs.SetString(Benefit.BenefitClass.KEY_SHOW_MATH_BENEFIT, DataInfo.NO);
            PlayerPrefs.SetString(DataInfo.KEY_SAVE_DATE_NORMAL_MHBL_VERIFY, null);
            PlayerPrefs.SetString(DataInfo.KEY_IGNORE_LINE_ALERT_ENGLISH, DataInfo.NO);
            PlayerPrefs.SetString(DataInfo.KEY_IGNORE_LINE_ALERT_MATH, DataInfo.NO);
        }


        // Math
        DateTime _dateMath = DateTime.Now;
        // The math side tracks its own date key, so it resets even when the category side already
        // did today. Its gate combines the one-day test with the KEY_HAS_SET_MAX_PART_MATH flag in
        // a single condition.
        if (PlayerPrefs.HasKey(DataInfo.KEY_TIME_UNLOCK_PART_MATH))
        {
            DateTime dateLastVising;
            if (!DateTime.TryParseExact(PlayerPrefs.GetString(DataInfo.KEY_TIME_UNLOCK_PART_MATH), _format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateLastVising))
            {
                dateLastVising = _dateMath.AddDays(-1);
            }
            TimeSpan _timeDelay = _dateMath - dateLastVising;
            if (_timeDelay.TotalDays >= 1 && !PlayerPrefs.GetString(DataInfo.KEY_HAS_SET_MAX_PART_MATH, DataInfo.NO).Equals(DataInfo.NO))
            {
                PlayerPrefs.SetString(DataInfo.KEY_SHOW_GUIDING_MATH, DataInfo.NO);
                PlayerPrefs.SetString(DataInfo.KEY_HAS_SET_MAX_PART_MATH, DataInfo.YES);
                PlayerPrefs.SetString(DataInfo.KEY_SHOW_NOTICE_GIFT, DataInfo.NO);
                PlayerPrefs.SetString(DataInfo.KEY_SHOW_GIFT_DAILY_MATH_LESSON_CONTENT_LIMIT, DataInfo.NO);
                // Restores the free user's daily math allowance to MAX_GAME_PER_DAY_USER_FREE,
                // both in PlayerPrefs and in the live babilalaMathConfig, so the two stay in step.
                PlayerPrefs.SetInt(DataInfo.KEY_LENGTH_PART_FREE_USER_MATH, Define.MAX_GAME_PER_DAY_USER_FREE);
                PlayerPrefs.SetString(DataInfo.KEY_TIME_UNLOCK_PART_MATH, _dateMath.ToString(_format, System.Globalization.CultureInfo.InvariantCulture));
                DataManager.Instance.babilalaMathConfig.maxPartOnDayFreeUserMath = Define.MAX_GAME_PER_DAY_USER_FREE;
            }
        }
        else
        {
            PlayerPrefs.SetString(DataInfo.KEY_SHOW_GUIDING_MATH, DataInfo.NO);
            PlayerPrefs.SetString(DataInfo.KEY_HAS_SET_MAX_PART_MATH, DataInfo.YES);
            PlayerPrefs.SetString(DataInfo.KEY_SHOW_NOTICE_GIFT, DataInfo.NO);
            PlayerPrefs.SetString(DataInfo.KEY_SHOW_GIFT_DAILY_MATH_LESSON_CONTENT_LIMIT, DataInfo.NO);
            PlayerPrefs.SetInt(DataInfo.KEY_LENGTH_PART_FREE_USER_MATH, Define.MAX_GAME_PER_DAY_USER_FREE);
            PlayerPrefs.SetString(DataInfo.KEY_TIME_UNLOCK_PART_MATH, _dateMath.ToString(_format, System.Globalization.CultureInfo.InvariantCulture));
            DataManager.Instance.babilalaMathConfig.maxPartOnDayFreeUserMath = Define.MAX_GAME_PER_DAY_USER_FREE;
        }
    }
    /// <summary>
    /// Logs the teachers-connect analytics event before any link is chosen, so the event is
    /// recorded even when the language has no link. Only Vietnamese and Indonesian produce a link
    /// here.
    /// </summary>
    public static void KetNoiGiaoVien()
    {
        UsingFirebaseAnalytic.instance.TeachersConnect();
        string teacherCallUrl;
        if (isVietNamVersion())
        {
            teacherCallUrl = "https://zalo.me/0000000000000000000";
        }
        else if (isIndoVersion())
        {
            string email = "support@partner-site.example";
            string subject = MyEscapeURL("My Subject");
            string body = MyEscapeURL("My Body\r\nFull of non-escaped chars");
            teacherCallUrl = "mailto:" + email + "?subject=" + subject + "&body=" + body;
        }
        else
        {
            teacherCallUrl = "";
        }
        if (!string.IsNullOrEmpty(teacherCallUrl))
        {
            OpenURLController.OpenURLByPlatform(teacherCallUrl);
        }
    }
    /// <summary>
    /// UnityWebRequest.EscapeURL writes spaces as "+", and this swaps them for "%20" so mail and
    /// other URI handlers show real spaces. For example, "My Subject" becomes "My%20Subject". A
    /// literal plus sign is already escaped as %2B, so the swap never touches it.
    /// </summary>
    public static string MyEscapeURL(string url)
    {
        return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
    }
    public static void RateApp()
    {
    }
    public static void ShareApp()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.learningapp");
    }
    /// <summary>
    /// Chooses a locale-specific page. The Vietnamese and default pages get the "?source" suffix;
    /// the Indonesian page gets none.
    /// </summary>
    public static void AboutBabilala()
    {
        string url;
        if (isVietNamVersion())
        {
            url = "https://learning-site.example/cau-truc-chuong-trinh-app-babilala" + EndPointBabilalaNew();
        }
        else if (isIndoVersion())
        {
            url = "https://partner-site.example/";
        }
        else
        {
            url = "https://learning-site.example/about-us" + EndPointBabilalaNew();
        }
        if (!string.IsNullOrEmpty(url))
        {
            OpenURLController.OpenURLByPlatform(url);
        }
    }
    public static void CauHoiThuongGap()
    {
        string url;
        if (isVietNamVersion())
        {
            url = "https://learning-site.example/cau-hoi-thuong-gap-babilala" + EndPointBabilalaNew();
        }
        else if (isIndoVersion())
        {
            url = "http://partner-site.example/guide";
        }
        else
        {
            url = "https://learning-site.example/faqs" + EndPointBabilalaNew();
        }
        if (!string.IsNullOrEmpty(url))
        {
            OpenURLController.OpenURLByPlatform(url);
        }
    }
    public static void GoStoreAndroid()
    {
        if (isAndroid())
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.learningapp");
        }
    }
    public static void GoStoreiOS()
    {
        if (isiOS())
        {
            OpenURLController.OpenURLByPlatform(@"itms-apps://itunes.apple.com/app/id0000000000");

        }
    }
    public static void GoStorePCWin7()
    {
        if (isPC())
        {
            Application.OpenURL("https://app.learning-site.example/lorrorix_win7");
        }
    }
    public static void GoStorePCWin10()
    {
        if (isPC())
        {
            Application.OpenURL("https://app.learning-site.example/lorrorix_win10");
        }
    }
    public static void ZaloGroup()
    {
        OpenURLController.OpenURLByPlatform("https://zalo.me/0000000000000000000");
    }
    public static void OpenMGM()
    {
        string url = "https://learning-site.example/mgm" + EndPointBabilalaNew();
        OpenURLController.OpenURLByPlatform(url);
    }
    /// <summary>
    /// Opens the weekly report for the first profile in userInfo.users, which must hold at least
    /// one entry. The Vietnamese and English URLs already have a query, so they take the
    /// "&amp;source" form of the suffix.
    /// </summary>
    public static void KetQuaHocTap()
    {
        string url;
        if (isVietNamVersion())
        {
            url = string.Format("https://app.learning-site.example/weeklyReport.html?profileid={0}&lang=vi", APIRequest.instance.userInfo.users[0].id) + EndPointBabilalaExist();
        }
        else if (isIndoVersion())
        {
            url = string.Format("https://app.partner-site.example/weeklyReport.html?profileid={0}&lang=id", APIRequest.instance.userInfo.users[0].id);
        }
        else
        {
            url = string.Format("https://app.learning-site.example/weeklyReport.html?profileid={0}&lang=en", APIRequest.instance.userInfo.users[0].id) + EndPointBabilalaExist();
        }
        if (!string.IsNullOrEmpty(url))
        {
            OpenURLController.OpenURLByPlatform(url);
        }
    }
    public static void ClickTerm()
    {
        string url = string.Empty;
        if (isVietNamVersion())
        {
            url = "https://learning-site.example/chinh-sach-dieu-khoan-dich-vu-babilala" + EndPointBabilalaNew();
        }
        else
        {
            url = "https://learning-site.example/term-of-use" + EndPointBabilalaNew();
        }
        if (!string.IsNullOrEmpty(url))
        {
            OpenURLController.OpenURLByPlatform(url);
        }
    }
    public static void ClickPolicy()
    {
        string url = string.Empty;
        if (isVietNamVersion())
        {
            url = "https://learning-site.example/chinh-sach-bao-mat-thong-tin-babilala" + EndPointBabilalaNew();
        }
        else
        {
            url = "https://learning-site.example/privacy" + EndPointBabilalaNew();
        }
        if (!string.IsNullOrEmpty(url))
        {
            OpenURLController.OpenURLByPlatform(url);
        }
    }
    public static void ClickDeleteAcccount()
    {
        string url = string.Empty;
        if (isVietNamVersion())
        {
            url = "https://learning-site.example/rui-ro-tai-khoan";
        }
        else
        {
            url = "https://learning-site.example/risks-of-cancelling-account";
        }
        if (!string.IsNullOrEmpty(url))
        {
            OpenURLController.OpenURLByPlatform(url);
        }
    }
    /// <summary>
    /// Use this suffix on URLs without a query string. EndPointBabilalaExist is the form for URLs
    /// that already have one.
    /// </summary>
    public static string EndPointBabilalaNew()
    {
        return "?source=BabilalaApp";
    }
    public static string EndPointBabilalaExist()
    {
        return "&source=BabilalaApp";
    }

    /// <summary>
    /// Looks the id up in the downloaded home data first. The ids there must be unique, because
    /// SingleOrDefault throws on duplicates. Without home data, fixed pairs are used and an unknown
    /// id gives 0. For example, with no data, 25 gives 2 and GetLevelIdByLevel(2) gives 25 back.
    /// </summary>
    public static int getLevelByLevelId(int _levelId)
    {
        if (APIRequest.instance?.dataHome?.data?.Count > 0 && APIRequest.instance.dataHome.data.Any(x => _levelId == x.id))
        {
            return APIRequest.instance.dataHome.data.SingleOrDefault(y => _levelId == y.id).levelId;
        }
        if (_levelId == 24)
        {
            return 1;
        }
        if (_levelId == 25)
        {
            return 2;
        }
        if (_levelId == 30)
        {
            return 3;
        }
        if (_levelId == 53)
        {
            return 4;
        }
        if (_levelId == 57)
        {
            return 5;
        }
        return 0;
    }
    /// <summary>
    /// Fixed table only, with no lookup in home data. An unknown id gives level 1, not 0, so it is
    /// indistinguishable from id 31.
    /// </summary>
    public static int getLevelByLevelIdMath(int _levelId)
    {
        if (_levelId == 31)
        {
            return 1;
        }
        else if (_levelId == 34)
        {
            return 2;
        }
        else if (_levelId == 60)
        {
            return 3;
        }
        else if (_levelId == 61)
        {
            return 4;
        }
        else if (_levelId == 62)
        {
            return 5;
        }
        else if (_levelId == 63)
        {
            return 6;
        }
        else if (_levelId == 64)
        {
            return 7;
        }
        return 1;
    }
    /// <summary>
    /// The inverse of getLevelByLevelId: it matches on levelId in the home data and returns that
    /// entry's id. Without data, the same fixed pairs are used in reverse, and an unknown level
    /// gives 0.
    /// </summary>
    public static int GetLevelIdByLevel(int _level)
    {
        if (APIRequest.instance?.dataHome?.data?.Count > 0 && APIRequest.instance.dataHome.data.Any(x => _level == x.levelId))
        {
            return APIRequest.instance.dataHome.data.SingleOrDefault(y => _level == y.levelId).id;
        }
        if (_level == 1)
        {
            return 24;
        }
        if (_level == 2)
        {
            return 25;
        }
        if (_level == 3)
        {
            return 30;
        }
        if (_level == 4)
        {
            return 53;
        }
        if (_level == 5)
        {
            return 57;
        }
        return 0;
    }
    /// <summary>
    /// The inverse of getLevelByLevelIdMath. An unknown level falls back to 31, the id for level 1.
    /// </summary>
    public static int getLevelIdByLevelMath(int _level)
    {
        if (_level == 1)
        {
            return 31;
        }
        else if (_level == 2)
        {
            return 34;
        }
        else if (_level == 3)
        {
            return 60;
        }
        else if (_level == 4)
        {
            return 61;
        }
        else if (_level == 5)
        {
            return 62;
        }
        else if (_level == 6)
        {
            return 63;
        }
        else if (_level == 7)
        {
            return 64;
        }
        return 31;
    }

    /// <summary>
    /// True only after YES has been stored for the form-v3 registration key. A missing key reads as
    /// NO.
    /// </summary>
    public static bool isRegisterMHBLForm3Local()
    {
        return PlayerPrefs.GetString(DataInfo.REGISTER_FORM_V3_SUCCESS, DataInfo.NO).Equals(DataInfo.YES);
    }

    /// <summary>
    /// False while no profile or profile data has loaded. Otherwise it checks whether the lessons
    /// finished under level key "24" include the trial lesson.
    /// </summary>
    public static bool isCompleteFreeTrialLesson()
    {
        if (APIRequest.instance.profileUser == null) return false;
        else
        {
            if (APIRequest.instance.profileUser.data == null) return false;
            else
            {
                if (APIRequest.instance.profileUser.data.levelInfos.Any(x => x.Key.Equals("24")))
                {
                    bool isComplete = false;
                    // Profiles on the new version compare against the first id in
                    // listLessonIDForL1New, which therefore must not be empty. Other profiles
                    // compare against the fixed id "243".
                    if (APIRequest.instance.profileUser.is_new_version_over2024)
                    {
                        isComplete = APIRequest.instance.profileUser.data.levelInfos["24"].lessonFinished.Any(x => x.Equals(DataManager.Instance.babilalaConfigL1.listLessonIDForL1New[0]));
                    }
                    else
                    {
                        isComplete = APIRequest.instance.profileUser.data.levelInfos["24"].lessonFinished.Any(x => x.Equals("243"));
                    }
                    if (isComplete)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Sends the user to the store link for the platform that the is* checks report.
    /// </summary>
    public static void GoToStore()
    {
        if (isAndroid())
        {
            GoStoreAndroid();
        }
        else if (isiOS())
        {
            GoStoreiOS();
        }
        else if (isPC())
        {
            string currOS = SystemInfo.operatingSystem;
            // Windows 7, 8 and 8.1 all go to the Win7 link. Any other operating system string,
            // such as Windows 10 or 11, goes to the Win10 link.
            if (currOS.Contains("Windows 7") ||
                    currOS.Contains("Windows 8.1") ||
                    currOS.Contains("Windows 8"))
            {
                GoStorePCWin7();
            }
            else
            {
                GoStorePCWin10();
            }
        }


    }

    /// <summary>
    /// Reads the value as milliseconds since the Unix epoch. The DateTime returned holds UTC
    /// wall-clock time with an unspecified Kind; for example, 1000 is one second past the epoch.
    /// </summary>
    public static DateTime ConvertTimeStampToDateTime(long _time)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(_time).DateTime;
    }
    /// <summary>
    /// Parses with the current culture. Unparseable or null input returns the local current time
    /// instead of throwing.
    /// </summary>
    public static DateTime ConvertStringtoDateTime(string _time)
    {
        DateTime date;
        if (DateTime.TryParse(_time, out date))
        {
            return date;
        }
        return DateTime.Now;
    }

    public class LorrorixStaticClass : MonoBehaviour
    {

    }

    /// <summary>
    /// Serializable so that Unity and JSON serializers can read and write its public string fields.
    /// </summary>
    [Serializable]
    public class DeviceTestIOS
    {
        public string name;
        public string udid;
        public string os;
    }

}

/*
 * Sends HTTP POST requests to the app's backend and keeps each parsed JSON response in a public
 * field for other code to read. Most methods are coroutines or UniTask methods that follow the
 * same path: build an empty or small form and a set of headers from device data, saved ids and the
 * current language, send the request, then either report false or deserialize the body with
 * Newtonsoft.Json into the matching field and report true. Start fills the device fields that
 * later requests read, so it has to run before them. The signup and login methods clear
 * PlayerPrefs and store the returned user, profile and token values. A focus handler reloads the
 * app through the splash scene after a long absence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;
using Firebase.RemoteConfig;
using Lean.Localization;


public partial class APIRequest : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Set by the first Awake that runs. Callers reach the request methods through this field, and
    /// a later copy of the component does not replace it.
    /// </summary>
    public static APIRequest instance;

    //data endpoints
    public DataHome dataHome;
    /// <summary>
    /// Each of these fields holds the last parsed response of one request. A new successful
    /// response replaces the whole object, and a failed request leaves the earlier object in place.
    /// Read a field only after the matching callback or task has reported true.
    /// </summary>
    public DataUnit dataUnit;
    public DataPart dataPart;
    public DataConfig dataConfig;
    public DataPackage dataPackage;
    public BuyPackage buyPackage;
    public DataPartDetail dataListGame;
    public ProfileUser profileUser;
    public DataShareImage dataShareImage;
    public LessonReport lessonReport;
    public TeacherComment teacherComment;
    public DataListDevice dataListDevice;
    public List<DataListStickerTopic> dataListStickerTopic;
    public DataGetUserSeting dataGetUserSeting;
    public DataGameLiveClass dataGameLiveClass;
    public DataListInfoLiveClass dataListInfoLiveClass;
    public RankingLiveClass rankingLiveClass;
    public ReactInfo reactInfo;
    public NotifyMKT notifyMKT;
    public PopupList popupMKTList;
    public UserInfo userInfo;
    public UpPoint upPoint;
    public ProfileData profileData;
    public UserData userData;
    public TuDongAm jsonTuDongAm;
    public MHBLData mhblData;
    public DataCategories dataCategories;
    public CategoryListByType categoryDataList;
    public CategoryListGame categoryListGame;
    public DataUnitMath dataUnitMath;
    public DataPartMath dataPartMath;
    public DataLevelMath dataLevelMath;
    public MathReportInfo mathReportInfo;
    public List<DataListStickerTopic> listStickerTopicsMath;
    public ThemeResponse themeInApp;
    public LessonOverview lessonOverview;
    public SwapPartConfig swapPartConfig;
    public ThumbsByFlow thumbsByFlow;
    public int CategoryExerciseID { get; set; }
    public string CategoryURL { get; set; }
    PartImagesL1New partImagesL1New;
    #endregion

    #region Device Data

    /// <summary>
    /// These values are filled once in Start and then sent as request headers. They are hidden from
    /// the Inspector because they are runtime values and are not meant to be edited in the scene.
    /// </summary>
    [HideInInspector] public string deviceID;
    [HideInInspector] public string deviceName;
    [HideInInspector] public string deviceModel;
    [HideInInspector] public string ramdevice;
    [HideInInspector] public string screenSize;
    [HideInInspector] public string openGL_ES_Versions;
    [HideInInspector] public string osSystem;
    [HideInInspector] public string deviceOS;
    [HideInInspector] public string platform;
    [HideInInspector] public bool isFailedValidateToken;

    #endregion
    /// <summary>
    /// Set once in Start from IsTablet.
    /// </summary>
    bool isIpadAndTablet;
    bool isPartClassifyEnglish;
    bool isPartClassifyMath;
    #region Unity Methods

    /// <summary>
    /// Keeps the first instance alive across scene loads. A later copy destroys only this component
    /// and not its GameObject, so instance keeps pointing at the original.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Caches device facts before any request needs them. The same cached strings are reused for
    /// every request, so they do not track changes made while the app runs.
    /// </summary>
    private void Start()
    {
        Input.multiTouchEnabled = false;
        deviceID = GetDeviceID();
        // The device name is stripped to ASCII letters and digits so it can go into a header
        // value. For example, "My Phone-2" becomes "MyPhone2".
        deviceName = RegexInvalidCharacter(SystemInfo.deviceName);
        deviceModel = SystemInfo.deviceModel;
        ramdevice = SystemInfo.systemMemorySize.ToString();
        screenSize = Screen.currentResolution.ToString();
        openGL_ES_Versions = SystemInfo.graphicsDeviceVersion;
        osSystem = SystemInfo.operatingSystem;
        // deviceOS is the short lowercase name from GetPlatform, such as "android", and is sent as
        // devicetype. platform on the next line is the raw enum name, such as "Android", and is
        // sent as the platform header.
        deviceOS = GetPlatform();
        platform = Application.platform.ToString();
        isIpadAndTablet = IsTablet();

        
        
    }
  

    /// <summary>
    /// Removes every character outside 0-9, a-z and A-Z. Input made only of symbols or spaces
    /// yields an empty string.
    /// </summary>
    private string RegexInvalidCharacter(string value)
    {
        return System.Text.RegularExpressions.Regex.Replace(value, @"[^0-9a-zA-Z]", "");
    }
    /// <summary>
    /// The time the app last lost focus. It is null until the first focus loss, so regaining focus
    /// before that never triggers a reload.
    /// </summary>
    DateTime? lastMinimize = null;
    /// <summary>
    /// Restarts through the splash scene when focus returns more than 7200 seconds (two hours)
    /// after it was lost. For example, losing focus and coming back 2 h 1 min later reloads, while
    /// coming back after 1 h 59 min does nothing. Define.checkNewDay runs before the scene load.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (lastMinimize != null)
            {
                if (DateTime.Now.Subtract(lastMinimize.Value).TotalSeconds > 7200d)
                {
                    Define.checkNewDay();
                    // In landscape-left, the loading scene is shown first with the splash scene
                    // queued as its next scene. In any other orientation the splash scene loads
                    // directly.
                    if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                    {
                        ShowLoadingController.nextScene = Define.SCENE_SPLASH;
                        Define.loadScene(Define.SCENE_SHOW_LOADING_MAIN);
                    }
                    else Define.loadScene(Define.SCENE_SPLASH);
                }
            }
        }
        else
        {
            // Recorded on every focus loss, so the gap is always measured from the latest loss and
            // not the first.
            lastMinimize = DateTime.Now;
        }
    }

    
    #endregion

    #region Request From API

    /// <summary>
    /// Get game information.
    /// </summary>
    /// <param name="callback">
    /// Callback data for UI rendering (if failed returns false).
    /// </param>
    public IEnumerator ApiGetGameInfo(int exerciseID, Action<bool, int, string> callback)
    {
        // The form body is empty. The exercise id and the language travel only as headers.
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_JSON_GAME, form))
        {
            www.SetRequestHeader("exerciseid", exerciseID.ToString());
            // A 30-second timeout. A timeout shows up as a network error, and the callback then
            // gets false, the exercise id and an empty video string.
            www.timeout = 30;

            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_JSON_GAME);
                callback(false, exerciseID, "");
            }
            else
            {
                var respoonseData = new DataGame();
                respoonseData = JsonConvert.DeserializeObject<DataGame>(www.downloadHandler.text);
                // Caches the game data in dicData under the exercise id as a string key. An
                // earlier entry for the same id is overwritten, so the dictionary holds at most
                // one entry per exercise.
                if (!dicData.ContainsKey(exerciseID.ToString()))
                {
                    dicData.Add(exerciseID.ToString(), respoonseData.data);
                }
                else
                {
                    dicData[exerciseID.ToString()] = respoonseData.data;
                }

                // Video choice: if pack_file is set, pack_file_window is used. Otherwise a
                // subscriber (Sub_UnSub saved as "1") with a non-empty sub_video gets sub_video.
                // Otherwise the plain video is used. For example, with an empty pack_file,
                // Sub_UnSub "1" and sub_video "s.mp4", the callback receives "s.mp4".
                string video = "";
                if (!String.IsNullOrEmpty(respoonseData.data.pack_file))
                {
                    video = respoonseData.data.pack_file_window;
                }
                else if (PlayerPrefs.GetString("Sub_UnSub", "0").Equals("1") && !String.IsNullOrEmpty(respoonseData.data.sub_video))
                {
                    video = respoonseData.data.sub_video;
                }
                else
                {
                    video = respoonseData.data.video;
                }

                callback(true, exerciseID, video);
            }
        }
    }

    /// <summary>
    /// Get Level List
    /// </summary>
    /// <param name="callback">
    /// Callback data for UI rendering (if failed returns false).
    /// </param>
    public IEnumerator ApiGetListLevel(Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_LEVEL, form))
        {
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            // The levelcount header is "3" for the Indonesian build and "5" for every other build.
            if (Define.isIndoVersion())
            {
                www.SetRequestHeader("levelcount", "3");
            }
            else
            {
                www.SetRequestHeader("levelcount", "5");
            }

            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_LEVEL);
                // On failure SetProductInfoCache is called before the callback reports false, so
                // callers can fall back on whatever it prepares.
                SetProductInfoCache();
                callback(false);
            }
            else
            {
                // dataHome is reset before the body is checked. A failed parse path therefore
                // never leaves the previous level list in place once the request itself succeeded.
                dataHome = new DataHome();
                string jsonResonse = www.downloadHandler.text;
                // A literal "{}" body is treated as no data. dataHome stays a fresh empty object,
                // the response is not deserialized and the callback gets false.
                if (jsonResonse != "{}")
                {
                    dataHome = JsonConvert.DeserializeObject<DataHome>(jsonResonse);
                    var comparerList = dataHome.data;
                    // Sorts the levels by ascending levelId so list order matches level order. For
                    // example, ids 3, 1, 2 become 1, 2, 3. The sort is in place, so the
                    // reassignment below puts back the same list.
                    comparerList.Sort(delegate (Level x, Level y)
                    {
                        return x.levelId.CompareTo(y.levelId);
                    });
                    dataHome.data = comparerList;
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
        }
    }
    
     /// <summary>
     /// Unlike the English list, the level count comes from the caller and no gender, subtitle,
     /// platform or language header is sent. A failure calls SetMathProductInfoCache and then
     /// reports false. Success replaces dataLevelMath.
     /// </summary>
     public IEnumerator ApiGetListLevel_MATH(string levelCount, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_LEVEL_MATH, form))
        {
            www.SetRequestHeader("levelcount", levelCount);
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_LEVEL_MATH);
                SetMathProductInfoCache();
                callback(false);
            }
            else
            {
                dataLevelMath = JsonConvert.DeserializeObject<DataLevelMath>(www.downloadHandler.text);
                callback(true);
            }
        }
    }



    /// <summary>
    /// Sends the words in a single header and stores the response as a word-to-TrueFalse map in
    /// jsonTuDongAm. It takes no callback, so callers must wait for the coroutine to end and then
    /// read the field. On failure only the error is logged and the field keeps its earlier value.
    /// </summary>
    public IEnumerator ApiGetTuDongAm(string listDA)
    {
        var form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post("https://api.lessons.example/api/wordsInfo", form))
        {
            www.SetRequestHeader("word", listDA);

            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                jsonTuDongAm = new TuDongAm();
                jsonTuDongAm.tuDongAmIspeak = new Dictionary<string, TrueFalse>();
                var jsonResonse = www.downloadHandler.text;
                jsonTuDongAm.tuDongAmIspeak = JsonConvert.DeserializeObject<Dictionary<string, TrueFalse>>(jsonResonse);
            }
        }
    }

    /// <summary>
    /// Get unit/lesson list
    /// </summary>
    /// <param name="idLevel">Level value.</param>
    /// <param name="callback">
    /// Callback data for UI rendering (if failed returns false).
    /// </param>
    public IEnumerator ApiGetListUnitAndLesson(int idLevel, Action<bool, int> callback)
    {

        WWWForm form = new WWWForm();
        
        // profileUser must already be set, because its over-2024 flag is read here and sent in the
        // body as the text "true" or "false".
        form.AddField("isNewVersionOver2024", profileUser.is_new_version_over2024 ? "true" : "false");

        // Built with the constructor instead of UnityWebRequest.Post so the form bytes can be
        // attached as a raw url-encoded body while everything else goes in headers.
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_UNIT, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(form.data);
            www.uploadHandler.contentType = "application/x-www-form-urlencoded";
            www.SetRequestHeader("id", idLevel.ToString());
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);

            // The userid header is sent only for a saved id above 0. With the default -1, for
            // example, the header is left out entirely.
            int user_id = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            if (user_id > 0)
            {
                www.SetRequestHeader("userid", user_id.ToString());
            }

            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("devicetype", deviceOS);
            //Request Is_tutor
            www.SetRequestHeader("is_tutor", GetTutorUserType());
            //Request send to check if user is in pakage
            www.SetRequestHeader("isvip", IsVIPUser() ? "1" : "0");
            www.SetRequestHeader("lang", GetLanguageString());
            
            // A request made with the constructor has no download handler, so one is attached
            // here. Without it the response text read below would not be available.
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 20;
           
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_UNIT);
                // On failure the callback reports whether cached data for this level can be used
                // instead. A true here does not mean fresh data arrived, and dataUnit is not
                // replaced.
                var canCache = CanUseLevelInfoCache(idLevel);
                callback(canCache, idLevel);
            }
            else
            {
                dataUnit = new DataUnit();
                string jsonResonse = www.downloadHandler.text;
                // Null JSON values are skipped so they do not overwrite field defaults, and
                // unknown members are ignored so extra server fields do not fail the parse.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                dataUnit = JsonConvert.DeserializeObject<DataUnit>(jsonResonse, settings);
                callback(true, idLevel);
            }
        }
    }
    /// <summary>
    /// Takes every header value except deviceOS, version and language from the caller instead of
    /// the cached device fields. The platform parameter shadows the field of the same name inside
    /// this method.
    /// </summary>
    public IEnumerator ApiGetListUnitAndLesson_MATH(string idLevel, string gender, string subtitle, string platform, string deviceid, string userid, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_UNIT_MATH, form))
        {
            www.SetRequestHeader("id", idLevel);
            www.SetRequestHeader("gender", gender);
            www.SetRequestHeader("subtitle", subtitle);
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("lang", GetLanguageString());
            // Offline, the callback gets false once and no request is sent.
            if (Define.isNetworkError())
            {
               callback(false, idLevel);
               yield break;
            }
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_UNIT_MATH);
                // As in the English unit list, a failed request reports whether cached math data
                // for the level is usable, not whether the request worked.
                var canCache = CanUseLevelInfoMathCache(idLevel);
                callback(canCache, idLevel);
            }
            else
            {
                dataUnitMath = new DataUnitMath();
                string jsonResonse = www.downloadHandler.text;
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                dataUnitMath = JsonConvert.DeserializeObject<DataUnitMath>(jsonResonse, settings);
                callback(true, idLevel);

            }
        }
    }

    /// <summary>
    /// Get part list
    /// </summary>
    /// <param name="idLesson">Lesson id.</param>
    /// <param name="callback">
    /// Callback data for UI rendering (if failed returns false).
    /// </param>
    public IEnumerator ApiGetListPart(int idLesson, Action<bool> callback)
    {
        Debug.LogError("ApiGetListPart**********" + idLesson);
        WWWForm form = new WWWForm();
        // Lesson id, gender and subtitle are sent both in the form body and as headers. Gender
        // here comes from GetGenderStringIELTS, while ApiGetListPartNgam uses GetGenderString.
        form.AddField(DataConstant.ApiParams.KEY_ID, idLesson.ToString());
        form.AddField(DataConstant.ApiParams.KEY_GENDER, GetGenderStringIELTS());
        form.AddField(DataConstant.ApiParams.KEY_SUBTITLE, GetSubTitleValue());

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_PART, form))
        {
            www.SetRequestHeader(DataConstant.ApiParams.KEY_ID, idLesson.ToString());
            www.SetRequestHeader(DataConstant.ApiParams.KEY_GENDER, GetGenderStringIELTS());
            www.SetRequestHeader(DataConstant.ApiParams.KEY_SUBTITLE, GetSubTitleValue());
            www.SetRequestHeader(DataConstant.ApiParams.KEY_PLATFORM, platform);
            www.SetRequestHeader(DataConstant.ApiParams.KEY_DEVICEID , deviceID);
            www.SetRequestHeader(DataConstant.ApiParams.KEY_USERID, GetUserIdString());
            www.SetRequestHeader(DataConstant.ApiParams.KEY_DEVICEOS , deviceOS);
            www.SetRequestHeader("version", Application.version);
           

            

            // The flow header is added only for profiles marked new-version-over-2024. Other
            // profiles send no flow at all.
            if (profileUser.is_new_version_over2024)
            {
                www.SetRequestHeader(DataConstant.ApiParams.FLOW, GetCurrentFlow());
            }
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error + LocalPathUtils.API_LIST_PART);
                callback(false);
            }
            else
            {
                dataPart = new DataPart();
                string jsonResonse = www.downloadHandler.text;
                dataPart = JsonConvert.DeserializeObject<DataPart>(jsonResonse);
                // Builds a fresh status entry for each returned part with both done flags false
                // and an empty step list. The whole list then replaces
                // LessonAndPartIdentity.partIdentityNgam, dropping any earlier statuses, including
                // ones already marked done.
                List<PartResourcesStatus> tempLst = new List<PartResourcesStatus>();
                foreach (var item in dataPart.parts)
                {
                    PartResourcesStatus partRSS = new PartResourcesStatus();

                    partRSS.isLiveClass = false;
                    partRSS.partIdentity = item.id;
                    //Set trạng thái đã tải xong thumn và zip
                    partRSS.statusDoneDataPart = false;
                    //Set tải xong asset bundle
                    partRSS.statusDoneResources = false;
                    partRSS.listStepsId = new();
                    tempLst.Add(partRSS);
                }

                LessonAndPartIdentity.partIdentityNgam = tempLst;
                callback(true);
            }
        }
    }

    /// <summary>
    /// Like ApiGetListPart but for math. It takes the header values from the caller, sends nothing
    /// in the body, stores the result in dataPartMath and does not rebuild any part status list.
    /// </summary>
    public IEnumerator ApiGetListPart_MATH(int idLesson, string gender, string subtitle, string platform, string deviceid, string userid, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_PART_MATH, form))
        {
            www.SetRequestHeader(DataConstant.ApiParams.KEY_ID, idLesson.ToString());
            www.SetRequestHeader(DataConstant.ApiParams.KEY_GENDER, gender);
            www.SetRequestHeader(DataConstant.ApiParams.KEY_SUBTITLE, subtitle);
            www.SetRequestHeader(DataConstant.ApiParams.KEY_PLATFORM, platform);
            www.SetRequestHeader(DataConstant.ApiParams.KEY_DEVICEID, deviceid);
            www.SetRequestHeader(DataConstant.ApiParams.KEY_USERID, userid);

            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader(DataConstant.ApiParams.KEY_DEVICEOS, deviceOS);
                                  

            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART_MATH);
                callback(false);
            }
            else
            {
                dataPartMath = new DataPartMath();
                string jsonResonse = www.downloadHandler.text;
                dataPartMath = JsonConvert.DeserializeObject<DataPartMath>(jsonResonse);
                callback(true);
            }
        }
    }
    /// <summary>
    /// Returns true when either status list has an entry with this part id and its resources marked
    /// done. The background list is searched first. A part id absent from both lists, or present
    /// only with the flag false, gives false.
    /// </summary>
    private bool isDownloadNgamAlready(int partIdentity)
    {
        foreach (PartResourcesStatus item in LessonAndPartIdentity.partIdentityNgam)
        {
            if (item.statusDoneResources == true && item.partIdentity == partIdentity)
            {
                return true;
            }
        }

        foreach (PartResourcesStatus item in LessonAndPartIdentity.partIdentity)
        {
            if (item.statusDoneResources == true && item.partIdentity == partIdentity)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Get part list in the background
    /// </summary>
    /// <param name="idLesson">Lesson id.</param>
    /// <param name="callback">
    /// Callback data for UI rendering (if failed returns false).
    /// </param>
    public IEnumerator ApiGetListPartNgam(int idLesson, Action<int, bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_PART, form))
        {
            www.SetRequestHeader("id", idLesson.ToString());
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);

            if (profileUser.is_new_version_over2024)
            {
                www.SetRequestHeader("flow", GetCurrentFlow());
            }
            www.SetRequestHeader("lang", GetLanguageString());

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART);
                callback(idLesson, false);
            }
            else
            {
                dataPart = new DataPart();
                string jsonResonse = www.downloadHandler.text;

                dataPart = JsonConvert.DeserializeObject<DataPart>(jsonResonse);


                
                List<PartResourcesStatus> tempLst = new List<PartResourcesStatus>();
                foreach (var item in dataPart.parts)
                {
                    PartResourcesStatus partRSS = new PartResourcesStatus();

                    partRSS.isLiveClass = false;
                    partRSS.partIdentity = item.id;
                    //Set trạng thái đã tải xong thumn và zip
                    partRSS.statusDoneDataPart = false;
                    //Set tải xong asset bundle
                    partRSS.statusDoneResources = false;
                    partRSS.listStepsId = new();
                    tempLst.Add(partRSS);
                }

                LessonAndPartIdentity.partIdentityNgam = tempLst;

                callback(idLesson, true);
            }
        }
    }

    /// <summary>
    /// Sends every dictionary pair as a header, then adds the saved profile id and the device
    /// fields. The profile id is "-1" when none is saved. The callback reports only whether the
    /// request went through; the body is not read.
    /// </summary>
    public IEnumerator ApiSaveTrackingJalnenix(Dictionary<string, string> data, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_TRACKING, form))
        {
            foreach (KeyValuePair<string, string> kv in data)
            {
                www.SetRequestHeader(kv.Key, kv.Value);
            }
            string profileId= PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("profileid", profileId);
            www.SetRequestHeader("os", osSystem);
            www.SetRequestHeader("deviceModel", deviceModel);
            // Sent as the raw enum name, for example "Android" or "IPhonePlayer", not the short
            // devicetype form.
            www.SetRequestHeader("platform", Application.platform.ToString());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("devicetype", deviceOS);

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_SAVE_TRACKING);
                callback(false);
            }
            else
            {
                callback(true);
            }
        }
    }

    /// <summary>
    /// Posts to the part-detail URL with the part id appended directly to it, so id 42 gives
    /// API_PART_DETAIL followed by "42". It returns false on failure and leaves dataListGame
    /// unchanged. On success it replaces dataListGame and returns true.
    /// </summary>
    public async UniTask<bool> TaskGetListGame(int idPart)
    {
        Debug.Log("going TaskGetListGame " + idPart);
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_PART_DETAIL + idPart, form))
        {
            //Get List Games from Bunny
            www.timeout = 20;
            www.SetRequestHeader("lang", GetLanguageString());
            await www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_PART_DETAIL + idPart);
                return false;
            }
            else
            {
                dataListGame = new DataPartDetail();
                string jsonResonse = www.downloadHandler.text;
                dataListGame = JsonConvert.DeserializeObject<DataPartDetail>(jsonResonse);
                
                return true;
            }
        }
    }

    /// <summary>
    /// Sends the lesson and profile ids as headers. The outcome is reported through the returned
    /// bool, and on success the parsed report replaces mathReportInfo.
    /// </summary>
    public async UniTask<bool> TaskGetMathReport(string lessonId, string profileId, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_MATH_REPORT, form))
        {
            www.SetRequestHeader(DataConstant.ApiParams.LESSON_ID, lessonId);
            www.SetRequestHeader(DataConstant.ApiParams.PROFILE_ID, profileId);
            www.SetRequestHeader("lang", GetLanguageString());
            await www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {

                Debug.Log(www.error + "failedxxxxxxxxxxxxxxxxMATH_REPORT");
                return false;
            }
            else
            {

                mathReportInfo = new MathReportInfo();
                mathReportInfo = JsonConvert.DeserializeObject<MathReportInfo>(www.downloadHandler.text);
               
                return true;
            }
        }
    }

    /// <summary>
    /// Get game whole detail
    /// </summary>
    public async UniTask<bool> TaskGetListGameNgam(int idPart)
    {

        // The two loads run strictly in order: GetSavedMathLoad for the part first, then
        // LoadSteps.
        await GetSavedMathLoad(idPart);

        

        await LoadSteps();
        
        // dataListGame.data must be set by the time both loads finish, because the flag is cleared
        // on it directly. The method returns true unless one of the awaited calls throws.
        dataListGame.data.isNeedUpdateLevelMathApi = false;
        return true;
    }

    #endregion

    #region Request 2 API

    public IEnumerator ApiCreateNewUser(string birthday, string deviceid, int level, string modelName, string os, string deviceName, string deviceModel, string ramdevice, string screenSize, string openGL_ES_Versions, string osSystem, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        
        bool isOnNewFreeTrial= FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_NEW_FREETRIAL").BooleanValue;

        isOnNewFreeTrial = true;
        
        if (isOnNewFreeTrial )
        {
            // With the flag on, the form body carries isNewVersionOver2024 = "true". The birthday,
            // level and device details all go as headers.
            form.AddField("isNewVersionOver2024", "true");
            
        }
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_CREATE_NEW_USER, form))
        {
            www.SetRequestHeader("birthday", birthday);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("level", level.ToString());

            www.SetRequestHeader("modelName", modelName);
            www.SetRequestHeader("os", os);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("ramdevice", ramdevice);
            www.SetRequestHeader("screenSize", screenSize);
            www.SetRequestHeader("openGL_ES_Versions", openGL_ES_Versions);
            www.SetRequestHeader("osSystem", osSystem);

            www.SetRequestHeader("lang", GetLanguageString());

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_CREATE_NEW_USER);
                callback(false);
            }
            else
            {
                ResponseMessage iResponse = new ResponseMessage();
                string jsonResponse = www.downloadHandler.text;
                

                iResponse = JsonConvert.DeserializeObject<ResponseMessage>(jsonResponse);
               


                // A resultCode of 1 means success. Any other code reports false and leaves
                // PlayerPrefs and DataManager untouched.
                if (iResponse.resultCode == 1)
                {
                    // All PlayerPrefs are wiped before the new user and profile ids are written,
                    // so settings saved by an earlier account or session are lost. The profile id
                    // comes from the first entry of users.
                    PlayerPrefs.DeleteAll();
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(jsonResponse);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    // The token is persisted to PlayerPrefs only when the current Lean
                    // Localization language is Indonesian. It is still kept on the DataManager
                    // profile in every case.
                    if (LeanLocalization.CurrentLanguage.Equals("Indonesian"))
                    {
                        PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);

                    }
                    DataManager.Instance.babilalaKeyProfile.userId = userInfo.info.id.ToString();
                    DataManager.Instance.babilalaKeyProfile.profileid = userInfo.users[0].id.ToString();
                    DataManager.Instance.babilalaKeyProfile.token = userInfo.access_token[0].token;
                    DataManager.Instance.babilalaKeyProfile.vipDay = userInfo.info.days_vip;
                   
                    // Stores the same flag value that decided whether the body carried
                    // isNewVersionOver2024.
                    L1New.isOn = isOnNewFreeTrial;
                    
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
        }
    }

    public IEnumerator ApiUpdateUserPhone(int userID, string phoneNumbers, string token, int isVerified, Action<bool, string, int> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_USER_PHONE, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            www.SetRequestHeader("userid", userID.ToString());
            www.SetRequestHeader("token", token);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("verified", isVerified.ToString());
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_UPDATE_USER_PHONE);
                callback(false, "", 0);
            }
            else
            {
                var response = new ResponseMessage();
                string jsonResponse = www.downloadHandler.text;
                response = JsonConvert.DeserializeObject<ResponseMessage>(jsonResponse);


                // On success, PlayerPrefs are cleared and refilled with the user id, the first
                // profile id and the first token. The callback passes the server message and 0.
                if (response.resultCode == 1)
                {
                    PlayerPrefs.DeleteAll();
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(jsonResponse);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    callback(true, response.message, 0);
                }
                else
                {
                    // On failure, phoneVip is parsed as an int when present. An empty or
                    // non-numeric value leaves 0; for example, "5" gives 5 and "abc" gives 0.
                    int phoneVIP = 0;
                    if (!String.IsNullOrEmpty(response.phoneVip))
                    {
                        int.TryParse(response.phoneVip, out phoneVIP);
                    }

                    callback(false, response.message, phoneVIP);
                }
            }
        }
    }

    /// <summary>
    /// Maps the runtime to the short name sent as devicetype. The iPhone player gives "ios",
    /// Android gives "android", and every other runtime, including the Windows editor and player,
    /// gives "pc".
    /// </summary>
    private string GetPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                return "pc";
            case RuntimePlatform.Android:
                return "android";
            default:
                return "pc";
        }
    }

    /// <summary>
    /// Callback codes: 0 is a failure, passing the message and the server errorCode, or -1 on a
    /// network error. 1 is a normal login with all saved account data replaced. 2 is an
    /// offline-channel login where only the token is stored.
    /// </summary>
    public IEnumerator ApiLoginByUserNameAndPassword(string userName, string password, Action<int, string, string, int> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_USERNAME_PASSWORD, form))
        {
            www.SetRequestHeader("username", userName);
            www.SetRequestHeader("password", password);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("ramdevice", ramdevice);
            www.SetRequestHeader("screenSize", screenSize);
            www.SetRequestHeader("openGL_ES_Versions", openGL_ES_Versions);
            www.SetRequestHeader("osSystem", osSystem);
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            www.SetRequestHeader("Accept", "text/csv");


            // Login waits at most 10 seconds, shorter than the list requests.
            www.timeout = 10;

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LOGIN_BY_USERNAME_PASSWORD);
                callback(0, www.error, "", -1);
            }
            else
            {
                ResponseLoginByUserNamePassword iResponse = new ResponseLoginByUserNamePassword();
                string jsonResponse = www.downloadHandler.text;
                iResponse = JsonConvert.DeserializeObject<ResponseLoginByUserNamePassword>(jsonResponse);
                if (iResponse.resultCode == 1)
                {
                    // An isOfflineChannel other than 1 (empty for most accounts) means a normal
                    // login. All preferences are replaced by the returned account and the callback
                    // code is 1.
                    if (!int.TryParse(iResponse.isOfflineChannel, out int offlineChannel) || offlineChannel != 1)
                    {
                        PlayerPrefs.DeleteAll();

                        userInfo = JsonConvert.DeserializeObject<UserInfo>(jsonResponse);
                        PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                        PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                        PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                        // After the saved ids are rewritten, the returned account info is passed
                        // to DataManager.FetchDataPackageProduct before the callback fires.
                        DataManager.Instance.FetchDataPackageProduct(userInfo.info);

                        callback(1, iResponse.message, userName, -1);
                    }
                    else
                    {
                        // With the offline-channel flag at 1, only the token is stored and the code
                        // is 2. User and profile ids are left as they were.
                        if (int.Parse(iResponse.isOfflineChannel) == 1)
                        {
                            PlayerPrefs.SetString(DataInfo.KEY_TOKEN, iResponse.token);

                            callback(2, iResponse.message, userName, -1);
                        }
                    }
                }
                else
                {
                    callback(0, iResponse.message, userName, iResponse.errorCode);
                }
            }
        }

    }

    /// <summary>
    /// Follows the same flow as the username login but sends an email and a product header instead
    /// of a username. It has no custom timeout, and its callback carries no error code.
    /// </summary>
    public IEnumerator ApiLoginByEmailAndPassword(string userName, string password, Action<int, string, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_EMAIL_PASSWORD, form))
        {
            www.SetRequestHeader("email", userName);
            www.SetRequestHeader("password", password);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("ramdevice", ramdevice);
            www.SetRequestHeader("screenSize", screenSize);
            www.SetRequestHeader("openGL_ES_Versions", openGL_ES_Versions);
            www.SetRequestHeader("osSystem", osSystem);
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            www.SetRequestHeader("Accept", "text/csv");
            www.SetRequestHeader("product", "jalnenix");


            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LOGIN_BY_EMAIL_PASSWORD);
                callback(0, www.error, "");
            }
            else
            {
                ResponseLoginByUserNamePassword iResponse = new ResponseLoginByUserNamePassword();
                string jsonResponse = www.downloadHandler.text;
                iResponse = JsonConvert.DeserializeObject<ResponseLoginByUserNamePassword>(jsonResponse);
                if (iResponse.resultCode == 1)
                {
                    // A missing, non-numeric or non-1 offline-channel value counts as a normal
                    // login. Saved data is replaced by the returned account and the callback gets
                    // code 1.
                    if (!int.TryParse(iResponse.isOfflineChannel, out int offlineChannel) || offlineChannel != 1)
                    {
                        PlayerPrefs.DeleteAll();

                        userInfo = JsonConvert.DeserializeObject<UserInfo>(jsonResponse);
                        PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                        PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                        PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                        DataManager.Instance.FetchDataPackageProduct(userInfo.info);

                        callback(1, iResponse.message, userName);
                    }
                    else
                    {
                        // Same offline-channel rule as username login: code 2, token only.
                        if (int.Parse(iResponse.isOfflineChannel) == 1)
                        {
                            PlayerPrefs.SetString(DataInfo.KEY_TOKEN, iResponse.token);

                            callback(2, iResponse.message, userName);
                        }
                    }
                }
                else
                {
                    // A resultCode other than 1 gives code 0 with the server message, and saved
                    // data is left as it was.
                    callback(0, iResponse.message, userName);
                }
            }
        }
    }
   
    #endregion
}

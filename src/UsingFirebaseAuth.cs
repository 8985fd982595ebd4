/*
 * Connects the app to Firebase on Android and iOS through one persistent component. After the SDK
 * reports its dependencies as available, it sets Remote Config defaults and starts a fetch,
 * subscribes to the messaging token, message and dynamic-link events, and sends the stored push
 * token for a logged-in user. Each incoming push message is copied into public fields and a static
 * code, which other code reads and later clears with ResetNotifyDataReceive. The Is... methods
 * sort a notification code into groups by matching it against fixed code lists.
 */
using Firebase;
using Firebase.Extensions;
using Firebase.RemoteConfig;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using System;
using Firebase.Messaging;
using Firebase.DynamicLinks;

/// <summary>
/// Handles all Firebase functionalities
/// </summary>
public class UsingFirebaseAuth : MonoBehaviour
{
    /// <summary>
    /// Singleton set by the first Awake; later copies remove themselves, so every static caller
    /// reaches the same component.
    /// </summary>
    public static UsingFirebaseAuth instance;

    /// <summary>
    /// Set only when a message carries a non-empty "noti_name", and not cleared by
    /// ResetNotifyDataReceive, so it keeps the last such code until something assigns it.
    /// </summary>
    public static string ReceiveNotifyCode
    {
        get => receiveNotifyCode;
        set => receiveNotifyCode = value;
    }

    FirebaseApp app;
    private static string receiveNotifyCode = string.Empty;  
    /// <summary>
    /// Raised for every message that has data, with the "noti_name" value, which is null when the
    /// key is absent.
    /// </summary>
    public event Action<string> OnNotificationReceived;

    /// <summary>
    /// Hold the most recent message's "Notify", "Link" and "noti_name" values; an "openPrice"
    /// dynamic link also writes "2" into mTypeNotify.
    /// </summary>
    [HideInInspector] public string mTypeNotify = string.Empty, mTypeLink = string.Empty, mL1NewActionType = string.Empty;
    /// <summary>
    /// Set inside the dependency-check continuation, so it stays false until that check finishes
    /// and on platforms where Start skips initialization.
    /// </summary>
    [HideInInspector] public bool isAvailable;
    /// <summary>
    /// Union of the N1, N1S, N2 and N3 day codes, so it overlaps every IsSuggest...L1New and
    /// IsSuggestChoseGender check.
    /// </summary>
    readonly List<string> studyCodesL1New = new List<string>()
    {
        "N1_D1",
        "N1_D2",
        "N1_D3",
        "N1S_D1",
        "N1S_D2",
        "N1S_D3",
        "N2_D1",
        "N2_D2",
        "N2_D3",
        "N3_D1",
        "N3_D2",
        "N3_D3"
    };
    readonly List<string> suggestBuyCodes = new List<string>()
    {
        "NBL_D1",
        "NBL_D2",
        "NBL_D3"
    };
    readonly List<string> suggestLearn = new List<string>()
    {
        "NAll_D1",
        "NAll_D2",
        "NAll_D3",
        "NAll_D4",
        "NAll_D5"
    };
    readonly List<string> suggestLearn_2 = new List<string>()
    {
        "NAll_L1_D1",
        "NAll_L1_D2",
        "NAll_L1_D3",
        "NAll_L1_D4",
        "NAll_L1_D5"
    };
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Destroys only this component, so the duplicate's GameObject stays in the scene.
            Destroy(this);
        }
    }

    void Start()
    {
        // On other platforms no Firebase handlers are registered, isAvailable stays false and
        // Remote Config is never fetched.
        if (Define.isAndroid() || Define.isiOS())
        {
            InstiateFirebase();
        }
    }

    void OnTokenReceived(object sender, TokenReceivedEventArgs e)
    {
        Debug.Log("Received Registration Token: " + e.Token);
        // The stored token is read only by SendTokenFromExistsUser, which runs once after
        // initialization, so a token that arrives later is saved but not sent by this class at
        // that time.
        FileBasedPrefs.SetString(DataInfo.TOKEN_FIREBASE, e.Token);
    }

    void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        if (e.Message != null && e.Message.Data != null)
        {
            var valueOfNotify = string.Empty;
            var valueOfLink = string.Empty;
            var valueOfL1NewActionType = string.Empty;
            // TryGetValue sets the out value to null when a key is missing.
            e.Message.Data.TryGetValue("Notify", out valueOfNotify);
            e.Message.Data.TryGetValue("Link", out valueOfLink);

            // The server log is sent even when the value is empty, but the static code is only
            // replaced by a non-empty value.
            if (e.Message.Data.TryGetValue("noti_name", out valueOfL1NewActionType))
            {
                if (!string.IsNullOrEmpty(valueOfL1NewActionType))
                {
                    receiveNotifyCode = valueOfL1NewActionType;                    
                }
                L1NewClickNotify(valueOfL1NewActionType);
            }

            // These assignments overwrite earlier values, so a message without a key resets that
            // field to null.
            mTypeNotify = valueOfNotify;
            mTypeLink = valueOfLink;
            mL1NewActionType = valueOfL1NewActionType;

            OnNotificationReceived?.Invoke(valueOfL1NewActionType);

            // The default of -1 stands for no stored user, and only positive ids lead to the
            // mark-read request.
            int userID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            if(e.Message.Data.TryGetValue("title", out string title))
            {
                // The Firebase message id is sent as the notification id for marking it read.
                var notificationID = e.Message.MessageId;
                if(userID > 0 && !string.IsNullOrEmpty(title))
                    StartCoroutine(APIRequest.instance.ApiMarkReadNotify(notificationID, userID.ToString(), title));
            }
        }
    }

    void OnDynamicLink(object sender, EventArgs args)
    {
        ReceivedDynamicLinkEventArgs dynamicLinkEventArgs = args as ReceivedDynamicLinkEventArgs;
        DistributeReceivedLink(GetStringName(dynamicLinkEventArgs.ReceivedDynamicLink.Url.OriginalString));
    }

    /// <summary>
    /// Returns the text after the last '/', e.g. "a/b/openPrice" gives "openPrice". A URL ending in
    /// '/' gives "", and one with no '/' is returned whole.
    /// </summary>
    string GetStringName(string url)
    {
        string[] parts = url.Split('/');
        return parts[parts.Length - 1];
    }

    void DistributeReceivedLink(string name)
    {
        // "openPrice" must match exactly, while "toLoginPanel" matches anywhere in the segment; a
        // name matching neither is ignored.
        if (name.Equals("openPrice"))
        {
            mTypeNotify = "2";
            return;
        }

        if (name.Contains("toLoginPanel"))
        {
            RegisterLoginController.isShowLoginPanelNow = true;
            return;
        }
    }

    void L1NewClickNotify(string notifyName = "")
    {
        // Each call logs the trigger "Click_Normal_Noti" together with the notification name,
        // which may be empty or null.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("trigger_event", "Click_Normal_Noti");
        data.Add("noti_name", notifyName);
        DataManager.Instance.SendNotifyLogToServer(data);
    }

    void InstiateFirebase()
    {
        // ContinueWithOnMainThread runs the callback on Unity's main thread, which the Debug,
        // StartCoroutine and component calls inside need.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task => {
            var dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                Debug.Log("Firebase dependencies available!");
                // Create and hold a reference to your FirebaseApp.
                app = FirebaseApp.DefaultInstance;

                FirebaseApp.LogLevel = Firebase.LogLevel.Debug;
                // Defaults are registered before the fetch, which this call also starts.
                DemoRemoteConfigSetDefaultValues();

                // Register for token events
                Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;

                // Register for message events
                Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;

                // Register for dynamic link events
                Firebase.DynamicLinks.DynamicLinks.DynamicLinkReceived += OnDynamicLink;

                // GetRemoteConfigBabilala runs right after the fetch is started and does not wait
                // for it, so it sees defaults or previously activated values.
                isAvailable = true;
                SendTokenFromExistsUser();
                DataManager.Instance.GetRemoteConfigBabilala();
            }
            else
            {
                UnityEngine.Debug.LogError(System.String.Format(
                    "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                // Firebase Unity SDK is not safe to use here.
                isAvailable = false;
            }
        });
    }
    /// <summary>
    /// Until fetched values are activated, Remote Config returns these defaults; the values mix
    /// strings, ints and bools, so readers must use the matching typed accessor.
    /// </summary>
    public void DemoRemoteConfigSetDefaultValues()
    {
        var defaults = new Dictionary<string, object>
        {
            { "time_sales", "default" },
            { "LiveClassLimitRetryTime", 10 },
            { "ActiveCategory", 0 },
            { "ImproveL1U01B01", "default" },
            { "version_android_reject", Application.version },
            { "IsUsingVoiceKidsAPIv3", false },
            { "IsUsingAVProVideoCall", false },
            { "AgeCategory", "on" },
            { "lock_report_l1", true },
            { "popupsticker_remote", true },

            { "MHBL_LDP", true },
            { "mgm_account", true },

            { "IsEnableTypeUserForm2", true },
            { "VideoCallNumsFileSave", 1 },

            { "os_webcam_require", "12.4" },
            { "MathFreeTrialMHBL", false },
            { "MathMHBLActive", true },

            { "Onboarding_New_Test", false},
            
            { "MHBL_Namhocmoi2023", true},

            // VERSION BANNER
            { "InstallGate_v4", "Normal"},
            { "IS_ON_MHBL_VER2", "OFF"},
            { "IS_ON_MHBL_NORMAL_VER3", "ON" },
            { "IS_ON_NONPHONE_GATE", "OFF" },
            { "IS_ON_NONPHONE_GATE_2", "OFF" },

            // MHBL EVENT
            { "IS_ON_MHBL_FLASHSALE_VER2", "OFF"},

            // POPUP
            { "IS_ON_POPUP_VIDEO", "OFF"},
            { "IS_ON_POPUP_GIFTBOX", "OFF"},
            { "rule_verify_form3", "on"},

            { "time_skip_video", "10"},

            { "IS_ON_NEW_FREETRIAL", true},
            { "IS_ON_MHBL_VER3_FLASHSALE", "OFF"},

            // POPUP UNLOCK L1
            { "IS_ON_POPUPUNLOCK", "ON" },
            {"IS_ON_MATH_FREE", "OFF" },

            {"IS_ON_MATH_POPUP_RECOMMEND_FREE", "OFF" },
            {"IS_ON_MATH_POPUP_RECOMMEND_MATH", "OFF" },

            {SpecialPackageLevel2.KEY_IS_ON_PACKAGE2, "on" },
            {SpecialPackageLevel2.KEY_IS_ON_GIFTPACKAGE2, "on" },
            {SpecialPackageLevel2.KEY_DAYS_PACKAGE2_OFF_POPUP, 30 }
        };
        // Neither SetDefaultsAsync nor SetConfigSettingsAsync is awaited, so the fetch below can
        // begin before they finish.
        Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.SetDefaultsAsync(defaults);
        Firebase.RemoteConfig.ConfigSettings settings = Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.ConfigSettings;
        // Re-applies the current settings unchanged.
        Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.SetConfigSettingsAsync(settings);
        FetchDataAsync();
    }
    public Task FetchDataAsync()
    {
        Debug.Log("Fetching data...");
        // A zero cache expiration asks the server on every call instead of using cached values,
        // though the service may throttle it.
        System.Threading.Tasks.Task fetchTask =
        Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.FetchAsync(
            TimeSpan.Zero);
        return fetchTask.ContinueWithOnMainThread(FetchComplete);
    }

    private void FetchComplete(Task fetchTask)
    {
        // Only logs the task outcome; Remote Config's Info is inspected afterwards in every case.
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        var info = Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.Info;
        switch (info.LastFetchStatus)
        {
            case Firebase.RemoteConfig.LastFetchStatus.Success:
                // ActivateAsync is not awaited, so fetched values become visible only once it
                // completes, after this method returns.
                Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.ActivateAsync();
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                           info.FetchTime));

                break;
            case Firebase.RemoteConfig.LastFetchStatus.Failure:
                // Failure reasons other than Error and Throttled are not logged.
                switch (info.LastFetchFailureReason)
                {
                    case Firebase.RemoteConfig.FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case Firebase.RemoteConfig.FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case Firebase.RemoteConfig.LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }
    public void ShowData()
    {
        // Debug output of one Remote Config key in red rich text.
        Debug.Log("<color=red>time_sales:</color> " + Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.GetValue("time_sales").StringValue);
    }

    private string GetPlatform()
    {
        // Returns "" on any other platform, which stops SendTokenFromExistsUser from sending the
        // token.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            case RuntimePlatform.Android:
                return "android";
            default:
                return "";
        }
    }

    void SendTokenFromExistsUser()
    {
        int userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
        string platform = GetPlatform();
        string token = FileBasedPrefs.GetString(DataInfo.TOKEN_FIREBASE, "");
        // A user id, a platform name and a stored token are all needed; with any one missing,
        // nothing is sent.
        if (userId > 0 && !string.IsNullOrEmpty(platform) && !string.IsNullOrEmpty(token))
        {
            Debug.Log("Send token Firebase!");
            StartCoroutine(APIRequest.instance.ApiAddNotifyToken(userId, token, platform, AfterSendFirebaseToken));
        }
    }

    /// <summary>
    /// Both outcomes only log the server message.
    /// </summary>
    void AfterSendFirebaseToken(bool isSuccess, string message)
    {
        if(isSuccess)
        {
            Debug.Log(message);
        }
        else
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Leaves ReceiveNotifyCode untouched.
    /// </summary>
    public void ResetNotifyDataReceive()
    {
        mTypeNotify = string.Empty;
        mTypeLink = string.Empty;
        mL1NewActionType = string.Empty;
    }

    /// <summary>
    /// True for any N1, N1S, N2 or N3 day code, so it also holds for every code that the narrower
    /// checks below accept.
    /// </summary>
    public bool IsRemindStudyL1New(string inputCode = "")
    {
        if (studyCodesL1New.Contains(inputCode))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Accepts only the N1S codes, which IsRemindStudyL1New also accepts.
    /// </summary>
    public bool IsSuggestChoseGender(string inputCode = "")
    {
        if (inputCode.Equals("N1S_D1") || inputCode.Equals("N1S_D2") || inputCode.Equals("N1S_D3"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Accepts only N1_D1 to N1_D3; N1S codes do not match because Equals compares whole strings.
    /// </summary>
    public bool IsSuggestLearnP1L1New(string inputCode = "")
    {
        if (inputCode.Equals("N1_D1") || inputCode.Equals("N1_D2") || inputCode.Equals("N1_D3"))
        {
            return true;
        }
        return false;
    }

    public bool IsSuggestLearnP2L1New(string inputCode = "")
    {
        if (inputCode.Equals("N2_D1") || inputCode.Equals("N2_D2") || inputCode.Equals("N2_D3"))
        {
            return true;
        }
        return false;
    }

    public bool IsSuggestLearnP3L1New(string inputCode = "")
    {
        if (inputCode.Equals("N3_D1") || inputCode.Equals("N3_D2") || inputCode.Equals("N3_D3"))
        {
            return true;
        }
        return false;
    }

    public bool IsSuggestToBuy(string inputCode = "")
    {
        if (suggestBuyCodes.Contains(inputCode))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Contains matches whole strings, so "NAll_L1_D1" fails here and is accepted only by
    /// IsSuggestToLearn_2.
    /// </summary>
    public bool IsSuggestToLearn(string inputCode = "")
    {
        if (suggestLearn.Contains(inputCode))
        {
            return true;
        }
        return false;
    }

    public bool IsSuggestToLearn_2(string inputCode = "")
    {
        if (suggestLearn_2.Contains(inputCode))
        {
            return true;
        }
        return false;
    }
}

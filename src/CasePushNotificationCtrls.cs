/*
 * Schedules local push notifications for two campaigns through a GameNotificationsManager: a flash
 * sale for non-VIP users and a Tet event for VIP users. It also keeps a history of what was
 * scheduled in PlayerPrefs. At start the singleton registers its channels and loads that history,
 * and a second later it checks dataContentL1 for a flash-sale payload. FetchDataFromConfig must
 * run before either Handler method, because it fills the templates that SendNotificationFlashSale
 * reads by enum index and parses the Tet content that SendNotificationTet2024 reads. Each campaign
 * has a gate flag that its Handler closes after scheduling and its Cancel method reopens before
 * scheduling again; every message goes through SendNotification, which also records it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using NotificationSamples;
using UnityEngine;

public class CasePushNotificationCtrls : MonoBehaviour
{
    /// <summary>
    /// Singleton set by the first instance to wake; other code reaches the controller through this
    /// field.
    /// </summary>
    public static CasePushNotificationCtrls instance;

    // Flash sale
    public const string LocalChannel_US8 = "local_channel_us_8";
    /// <summary>
    /// Each of these ids must equal the string GetNotifyChannelByType builds ("local_channel_us_"
    /// plus 8 to 12), or the scheduled notification names a channel that was never registered.
    /// </summary>
    public const string LocalChannel_US9 = "local_channel_us_9";
    public const string LocalChannel_US10 = "local_channel_us_10";
    public const string LocalChannel_US11 = "local_channel_us_11";
    public const string LocalChannel_US12 = "local_channel_us_12";
    /// <summary>
    /// Gate read at the start of SendNotificationFlashSale; HandlerNotiFlashSale closes it, while
    /// CancelNotificationFlashSale and DelayReInit reopen it.
    /// </summary>
    private bool isCanSendNotiFlashSale = true;
    
    // Tet 2024
    public const string LocalChannel_Tet2024_US1 = "local_channel_tet2024_us_15";
    public const string LocalChannel_Tet2024_US2 = "local_channel_tet2024_us_16";
    public const string LocalChannel_Tet2024_US3 = "local_channel_tet2024_us_17";
    public const string LocalChannel_Tet2024_US4 = "local_channel_tet2024_us_18";
    public const string LocalChannel_Tet2024_US5 = "local_channel_tet2024_us_19";
    public const string LocalChannel_Tet2024_US6 = "local_channel_tet2024_us_20";
    /// <summary>
    /// Same gate pattern as the flash sale flag, for the Tet notifications.
    /// </summary>
    private bool isCanSendNotiTet2024 = true;
    
    // SAVE
    public UserNotifications userNotificationAll = new ();
    /// <summary>
    /// History of scheduled notifications, persisted under DATA_INFO_NOTIFICATION_SENT; records are
    /// keyed by id, so one id is recorded at most once.
    /// </summary>
    public UserNotificationsSent userNotificationAllSent = new ();
    /// <summary>
    /// Data payload of a tapped notification, such as "flash_sale_9"; GetTrackingData and
    /// IsShowFlashSaleFromNoti act on it, and both IsShowFlashSaleFromNoti and resetNotiL1 clear it
    /// so it is handled once.
    /// </summary>
    public string dataContentL1 = string.Empty;
    /// <summary>
    /// When non-empty, this JSON replaces APIRequest's notifyMKT before the templates are built.
    /// </summary>
    public string dataBackup;
    /// <summary>
    /// Number parsed from the tapped payload (8 to 12 for flash sale messages); resetNotiL1 resets
    /// it only while FlashSale.isFlashSale() is true.
    /// </summary>
    public int numberNotiFlashSale;
    
    [SerializeField] protected GameNotificationsManager manager;
    
    // TET 2024
    [Header("Tet 2024")]
    public string contentNotifyTet2025;
    private bool isPaused = false;
    /// <summary>
    /// Parsed from contentNotifyTet2025 in FetchDataFromConfig; SendNotificationTet2024 reads it,
    /// so it must be set before HandlerNotiTet2024 runs.
    /// </summary>
    private NotifyTet2024 notifyTet2025;

    private void Awake()
    {
        // A second instance destroys only this component, not its GameObject, and leaves the first
        // instance in place.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else { Destroy(this); }
    }

    

    private void Start()
    {
        StartCoroutine(Init());
    }

    public void FetchDataFromConfig()
    {
        // A non-empty backup replaces the fetched notifyMKT and logs a splash error event, so the
        // templates below come from the backup.
        if (!string.IsNullOrEmpty(dataBackup))
        {
            APIRequest.instance.notifyMKT = JsonConvert.DeserializeObject<NotifyMKT>(dataBackup);
            UsingFirebaseAnalytic.instance.TrackingSplash_GetNotificationError();
        }
            
        // The ids given here (800 to 1200) match GetNotifyIdByType and the ids cancelled in
        // CancelNotificationFlashSale. SendNotificationFlashSale indexes this list by enum value,
        // so the order of these calls matters.
        CreateUserNotification(800, TYPE_NOTIFICATION.US_8, TYPE_REPEAT.ONE_TIMES, APIRequest.instance.notifyMKT.notifyListMKT.notifyUS8);
        CreateUserNotification(900, TYPE_NOTIFICATION.US_9, TYPE_REPEAT.ONE_TIMES, APIRequest.instance.notifyMKT.notifyListMKT.notifyUS9);
        CreateUserNotification(1000, TYPE_NOTIFICATION.US_10, TYPE_REPEAT.ONE_TIMES, APIRequest.instance.notifyMKT.notifyListMKT.notifyUS10);
        CreateUserNotification(1100, TYPE_NOTIFICATION.US_11, TYPE_REPEAT.ONE_TIMES, APIRequest.instance.notifyMKT.notifyListMKT.notifyUS11);
        CreateUserNotification(1200, TYPE_NOTIFICATION.US_12, TYPE_REPEAT.ONE_TIMES, APIRequest.instance.notifyMKT.notifyListMKT.notifyUS12);

        // The Tet templates are built only when content is present and the Tet config is not
        // exactly "OFF"; a missing config entry counts as on. The early return skips only the Tet
        // part, because the flash sale templates are already added.
        if (!string.IsNullOrEmpty(contentNotifyTet2025))
        {
            NodeConfig isOnEventTet2024 = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals(Define.KEY_TET_EVENT_CONFIG));

            if (isOnEventTet2024 != null && isOnEventTet2024.value.Equals("OFF"))
            {
                return;
            }
            
            notifyTet2025 = JsonConvert.DeserializeObject<NotifyTet2024>(contentNotifyTet2025);
            CreateUserNotification( 2100, TYPE_NOTIFICATION.US_TET_1, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N1TET);
            CreateUserNotification( 2200, TYPE_NOTIFICATION.US_TET_2, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N2TET);
            CreateUserNotification( 2300, TYPE_NOTIFICATION.US_TET_3, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N3TET);
            CreateUserNotification( 2400, TYPE_NOTIFICATION.US_TET_4, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N4TET);
            CreateUserNotification( 2500, TYPE_NOTIFICATION.US_TET_5, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N5TET);
            CreateUserNotification( 2600, TYPE_NOTIFICATION.US_TET_6, TYPE_REPEAT.ONE_TIMES, notifyTet2025.notifyTet2024.N6TET);
        }
    }

    private IEnumerator Init()
    {
        // Channels are registered before the history is loaded; the one-second wait then delays
        // the payload check below.
        InitGameNotificationChanel();
        LoadInfoNotificationSent();

        yield return new WaitForSeconds(1f);

        GetTrackingData();
    }

    public void ReInit()
    {
        // Re-initialising happens only for a level-1 user whose L1 config flag is set; otherwise
        // the call does nothing.
        if (DataManager.Instance.getLevel() == 1 && DataManager.Instance.babilalaConfigL1.isL1)
        {
            StartCoroutine(DelayReInit());
        }
    }

    IEnumerator DelayReInit()
    {
        // Both gates are reopened so the next Handler calls can schedule again after the manager
        // resets and the channels are registered anew.
        isCanSendNotiFlashSale = true;
        isCanSendNotiTet2024 = true;

        manager.ReInit();
        InitGameNotificationChanel();

        yield return new WaitForSeconds(1f);
    }

    private void InitGameNotificationChanel()
    {
        var flashSaleD1 = new GameNotificationChannel(LocalChannel_US8, "Local Notification 8", "Flash sale D1");
        var flashSaleD3 = new GameNotificationChannel(LocalChannel_US9, "Local Notification 9", "Flash sale D3");
        var flashSaleD5 = new GameNotificationChannel(LocalChannel_US10, "Local Notification 10", "Flash sale D5");
        var flashSaleD6 = new GameNotificationChannel(LocalChannel_US11, "Local Notification 11", "Flash sale D6");
        var flashSaleD7 = new GameNotificationChannel(LocalChannel_US12, "Local Notification 12", "Flash sale D7");
        
        var tetD0 = new GameNotificationChannel(LocalChannel_Tet2024_US1, "Local Notification Tet2024 1", "Tet 2024 D0");
        var tetD3 = new GameNotificationChannel(LocalChannel_Tet2024_US2, "Local Notification Tet2024 2", "Tet 2024 D3");
        var tetD7 = new GameNotificationChannel(LocalChannel_Tet2024_US3, "Local Notification Tet2024 3", "Tet 2024 D7");
        var tetD10 = new GameNotificationChannel(LocalChannel_Tet2024_US4, "Local Notification Tet2024 4", "Tet 2024 D10");
        var tetD11 = new GameNotificationChannel(LocalChannel_Tet2024_US5, "Local Notification Tet2024 5", "Tet 2024 D11");
        var tetD3Active = new GameNotificationChannel(LocalChannel_Tet2024_US6, "Local Notification Tet2024 6", "Tet 2024 D3 Active");
        
        var firebaseChannel = new GameNotificationChannel("firebase_channel_1", "Firebase Notification Channel 1", "Your channel description",
            GameNotificationChannel.NotificationStyle.Default, true, false, true, true,
            GameNotificationChannel.PrivacyMode.Public, null);

        // Registers twelve channels: five flash sale, six Tet and one Firebase channel. The
        // manager must be initialised before CreateNotification or ScheduleNotification is used.
        manager.Initialize(new GameNotificationChannel[] { flashSaleD1, flashSaleD3, flashSaleD5, flashSaleD6, flashSaleD7, firebaseChannel, tetD0, tetD3, tetD7, tetD10, tetD11, tetD3Active});
    }

    /// <summary>
    /// Copies every detail entry into a new template and appends it to userNotificationAll. A null
    /// list logs an error and adds nothing, so later templates move up one index.
    /// </summary>
    private void CreateUserNotification(int id, TYPE_NOTIFICATION typeNoti, TYPE_REPEAT typeRepeat,
        List<NotificationDetails> notifications)
    {
        if (notifications == null)
        {
            Debug.LogError("notifications is null");
            return;
        }
        
        UserNotification userNotification = new UserNotification();
        userNotification.id = id;
        userNotification.typeNotification = typeNoti;
        userNotification.typeRepeat = typeRepeat;
        for (int i = 0; i < notifications.Count; i++)
        {
            var item = notifications[i];
            userNotification.notificationDetails.Add(item);
        }
        userNotificationAll.userNotifications.Add(userNotification);
    }

    private NotificationDetails getNotificationDetails(UserNotification userNotification)
    {
        // Random.Range with integer bounds excludes the upper bound, so any index from 0 to
        // Count-1 can be picked. An empty list makes the indexer throw.
        int randomIndex = UnityEngine.Random.Range(0, userNotification.notificationDetails.Count);
        NotificationDetails result = userNotification.notificationDetails[randomIndex];

        // Content longer than 100 characters keeps its first 101 characters plus "..."; a
        // 150-character text becomes 104 characters.
        if (result.content.Length > 100)
        {
            result.content = result.content.Substring(0, 101) + "...";
        }
        
        return result;
    }

    public void GetTrackingData()
    {
        // Any payload starting with "flash_sale" turns off the free-user and full popups and, if
        // the home screen exists, lets HomeManager process the flash sale.
        if (!string.IsNullOrEmpty(dataContentL1) && dataContentL1.StartsWith("flash_sale"))
        {
            DataManager.Instance.babilalaKeyBool.isNotShowPopupUserFree = true;
            DataManager.Instance.babilalaKeyBool.isNotShowPopupFull = true;

            if (HomeManager.instance != null)
            {
                HomeManager.instance.ProcessDataNotiFlashSale();
            }
        }
    }

    public void resetNotiL1()
    {
        dataContentL1 = string.Empty;
        if (FlashSale.isFlashSale())
        {
            numberNotiFlashSale = 0; 
        }
    }
    
    public void SendNotification(IGameNotification notification, NotificationDetails notificationDetails, string title, string data
        , int notifyId, string group, int id, TYPE_NOTIFICATION type, DateTime dateTime, bool isFirst)
    {
        notification.Group = group;
        // A US_8 reminder is scheduled as 800, the id the cancel methods use. With id 1 its history
        // record gets 802 (800 + 1 + 1).
        notification.Id = notifyId;
        notification.Data = data;
        notification.Title = notificationDetails.title;
        notification.Subtitle = notificationDetails.subTitle;
        notification.Body = notificationDetails.content;
        notification.DeliveryTime = dateTime;
        notification.ShouldAutoCancel = true;
         
        var scheduledNotification = manager.ScheduleNotification(notification);
        scheduledNotification.Reschedule = true;

        UserNotificationSent userNoti = new UserNotificationSent();
        // The history id adds id + 1 to the scheduling id, so records from different idInList
        // values stay apart.
        userNoti.id = notifyId + (id + 1);
        userNoti.idInList = id;
        userNoti.title = notificationDetails.title;
        userNoti.content = notificationDetails.content;
        userNoti.timeSent = $"{dateTime}";
        userNoti.eventTracking = notification.Data;
        userNoti.type = type;
        userNoti.subTitle = notificationDetails.subTitle;

        // Only calls with isFirst add a history record, and only if no record with the same id
        // exists. A NullReferenceException while checking or adding is logged and swallowed, so
        // the notification stays scheduled without a record.
        if (isFirst)
        {
            try
            {
                if (!userNotificationAllSent.userNotificationSents.Any(x => x.id.Equals(userNoti.id)))
                {
                    userNotificationAllSent.userNotificationSents.Add(userNoti);
                }
            }
            catch (NullReferenceException e)
            {
                Debug.Log($"Catch ex: {e}");
            }
        }
    }


    public void SaveInfoNotification()
    {
        // The whole template list is written as JSON to PlayerPrefs, replacing the previous value.
        var json = JsonUtility.ToJson(userNotificationAll);
        PlayerPrefs.SetString(DataInfo.DATA_INFO_NOTIFICATION, json);
    }
    
    public void SaveInfoNotificationSent()
    {
        var json = JsonUtility.ToJson(userNotificationAllSent);
        PlayerPrefs.SetString(DataInfo.DATA_INFO_NOTIFICATION_SENT, json);
    }

    public void LoadInfoNotificationSent()
    {
        // With no saved key the history becomes an empty list; otherwise the whole history object
        // is replaced by the one parsed from PlayerPrefs.
        if (!PlayerPrefs.HasKey(DataInfo.DATA_INFO_NOTIFICATION_SENT))
        {
            userNotificationAllSent.userNotificationSents = new List<UserNotificationSent>();
            return;
        }

        var json = PlayerPrefs.GetString(DataInfo.DATA_INFO_NOTIFICATION_SENT);
        userNotificationAllSent = JsonUtility.FromJson<UserNotificationsSent>(json);
    }

    public int getCountNotifySend()
    {
        return userNotificationAllSent.userNotificationSents.Count;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus marks the app paused; regaining focus re-runs the payload check half a
        // second later.
        isPaused = !hasFocus;

        if (hasFocus)
        {
            StartCoroutine(DelayGetTrackingData());
        }
    }

    IEnumerator DelayGetTrackingData()
    {
        yield return new WaitForSeconds(0.5f);
        GetTrackingData();
    }
    
    private void OnApplicationPause(bool pauseStatus)
    {
        isPaused = pauseStatus;
    }
    
    public void HandlerNotiFlashSale()
    {
        // An async method runs synchronously until its first await, so each of these five calls
        // reads the gate before the next line closes it. All five pass the gate; later calls
        // before a Cancel do not.
        SendNotificationFlashSale(TYPE_NOTIFICATION.US_8).Forget();
        SendNotificationFlashSale(TYPE_NOTIFICATION.US_9).Forget();
        SendNotificationFlashSale(TYPE_NOTIFICATION.US_10).Forget();
        SendNotificationFlashSale(TYPE_NOTIFICATION.US_11).Forget();
        SendNotificationFlashSale(TYPE_NOTIFICATION.US_12).Forget();

        isCanSendNotiFlashSale = false;

        // The send-tracking events fire only once per install: the PlayerPrefs flag stays YES
        // after the first run.
        if (PlayerPrefs.GetString(DataInfo.KEY_SAVE_PUSH_NOTIFICATION_FLASH_SALE, DataInfo.NO).Equals(DataInfo.YES)) return;
        PlayerPrefs.SetString(DataInfo.KEY_SAVE_PUSH_NOTIFICATION_FLASH_SALE, DataInfo.YES);
        UsingFirebaseAnalytic.instance.TrackingFlashSale_SendNoti(TYPE_NOTIFICATION.US_8);
        UsingFirebaseAnalytic.instance.TrackingFlashSale_SendNoti(TYPE_NOTIFICATION.US_9);
        UsingFirebaseAnalytic.instance.TrackingFlashSale_SendNoti(TYPE_NOTIFICATION.US_10);
        UsingFirebaseAnalytic.instance.TrackingFlashSale_SendNoti(TYPE_NOTIFICATION.US_11);
        UsingFirebaseAnalytic.instance.TrackingFlashSale_SendNoti(TYPE_NOTIFICATION.US_12);
    }

    public void CancelNotificationFlashSale()
    {
        // These ids must match GetNotifyIdByType. Removing types 0 to 4 clears only the flash sale
        // history, after which the gate reopens and the five messages are scheduled again.
        manager.CancelNotification(800);
        manager.CancelNotification(900);
        manager.CancelNotification(1000);
        manager.CancelNotification(1100);
        manager.CancelNotification(1200);
        userNotificationAllSent.userNotificationSents.RemoveAll(x=> (int)x.type >= 0 && (int)x.type <= 4);
        SaveInfoNotificationSent();

        isCanSendNotiFlashSale = true;

        HandlerNotiFlashSale();
    }

    public int getNumberNoti()
    {
        return numberNotiFlashSale;
    }

    public bool IsShowFlashSaleFromNoti()
    {
        if (!string.IsNullOrEmpty(dataContentL1))
        {
            if (dataContentL1.StartsWith("flash_sale_"))
            {
                // "flash_sale_9" splits on '_' into "flash", "sale" and "9", giving 9. A
                // non-numeric third part makes int.Parse throw.
                var payloadParts = dataContentL1.Split('_');
                if (payloadParts[2] != null)
                {
                    numberNotiFlashSale = int.Parse(payloadParts[2]);
                    switch (numberNotiFlashSale)
                    {
                        case 8:
                            UsingFirebaseAnalytic.instance.TrackingFlashSale_ClickNoti(TYPE_NOTIFICATION.US_8);
                            break;
                        case 9:
                            UsingFirebaseAnalytic.instance.TrackingFlashSale_ClickNoti(TYPE_NOTIFICATION.US_9);
                            break;
                        case 10:
                            UsingFirebaseAnalytic.instance.TrackingFlashSale_ClickNoti(TYPE_NOTIFICATION.US_10);
                            break;
                        case 11:
                            UsingFirebaseAnalytic.instance.TrackingFlashSale_ClickNoti(TYPE_NOTIFICATION.US_11);
                            break;
                        case 12:
                            UsingFirebaseAnalytic.instance.TrackingFlashSale_ClickNoti(TYPE_NOTIFICATION.US_12);
                            break;
                    }
                    // Every number except 8 marks the sale channel as Notification4 and logs a COD
                    // event; the payload is then cleared so the tap is handled once.
                    if (!string.IsNullOrEmpty(dataContentL1) && numberNotiFlashSale != 8)
                    {
                        FlashSale.channel = FLASH_SALE_CHANNEL.Notification4;
                        UsingFirebaseAnalytic.instance.TrackingFlashSale_COD();
                    }
                    dataContentL1 = string.Empty;
                }
                // True means the payload started with "flash_sale_", even when no case in the
                // switch matched.
                return true;
            }
            return false;
        }
        return false;
    }
    
    private async UniTaskVoid SendNotificationFlashSale(TYPE_NOTIFICATION type)
    {
        if (!isCanSendNotiFlashSale) return;
        
        // Only non-VIP users get flash sale messages. A config value of exactly "false" turns them
        // off, while a missing entry leaves them on.
        if (!Define.isUserVip())
        {
            NodeConfig isOnNotiFlashSale = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals("IS_ON_NOTI_FLASH_SALE"));

            if (isOnNotiFlashSale != null && isOnNotiFlashSale.value.Equals("false"))
            {
                return;
            }
            int daysFinishL1 = APIRequest.instance.profileUser.days_complete_l1;

            NodeConfig daysNotiFlashSale = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals("DAYS_NOTI_FLASH_SALE"));

            // Without the DAYS_NOTI_FLASH_SALE entry nothing is scheduled. An unparsable value
            // leaves daysConfig at 0, which GetTotalDayByType turns into 30.
            if (daysNotiFlashSale != null)
            {
                int daysConfig = 0;
                int.TryParse(daysNotiFlashSale.value, out daysConfig);
                daysConfig = GetTotalDayByType(type, daysConfig);
                // The message is scheduled only if its target day is not yet past. Example: config
                // 30 and type US_9 give 33; a user at day 31 gets the push 2 days from today.
                if (daysFinishL1 <= daysConfig)
                {
                    var notification = manager.CreateNotification();
                    if (notification == null) return;
                    
                    var notifyId = GetNotifyIdByType(type);
                    double pastDeltaDay = daysConfig - daysFinishL1;

                    var time = DateTime.Now;
                    time = time.ToLocalTime();
                    var clockDay = time.AddDays(pastDeltaDay);

                    // This relies on FetchDataFromConfig having added the flash sale templates
                    // first and in enum order, so each type's numeric value is its list position.
                    UserNotification uNoti = userNotificationAll.userNotifications[(int)type];
                
                    // timePush is read as "hours:minutes" from the first detail entry; a value
                    // without a colon or with non-numbers makes the parse throw. The time of day
                    // comes from entry 0, while the text comes from a random entry.
                    var timePush = uNoti.notificationDetails[0].timePush.Split(':');
                    DateTime timeSend = new DateTime(clockDay.Year, clockDay.Month, clockDay.Day,
                        int.Parse(timePush[0]), int.Parse(timePush[1]) , 0, DateTimeKind.Local);

                    NotificationDetails notiDetail = getNotificationDetails(uNoti);
                    string data = GetDataNotifyByType(type);
                    string channelId = GetNotifyChannelByType(type);
                    SendNotification(notification, notiDetail, notiDetail.title, data, notifyId, channelId,
                        1, type, timeSend, isFirst: true);
                    // Both the templates and the history are saved after each scheduled message.
                    SaveInfoNotification();
                    SaveInfoNotificationSent();
                }
            }
            await UniTask.Delay(500);
        }
    }

    /// <summary>
    /// Returns the scheduling id for a flash sale type and 0 for any other type. The ids must agree
    /// with FetchDataFromConfig and CancelNotificationFlashSale.
    /// </summary>
    private int GetNotifyIdByType(TYPE_NOTIFICATION type)
    {
        switch (type)
        {
            case TYPE_NOTIFICATION.US_8:
                return 800;
            case TYPE_NOTIFICATION.US_9:
                return 900;
            case TYPE_NOTIFICATION.US_10:
                return 1000;
            case TYPE_NOTIFICATION.US_11:
                return 1100;
            case TYPE_NOTIFICATION.US_12:
                return 1200;
            default:
                return 0;
        }
    }
    
    /// <summary>
    /// Builds the tap payload that IsShowFlashSaleFromNoti parses back, for example "flash_sale_10"
    /// for US_10. Types outside the flash sale fall back to 8.
    /// </summary>
    private string GetDataNotifyByType(TYPE_NOTIFICATION type)
    {
        var index = 0;
        switch (type)
        {
            case TYPE_NOTIFICATION.US_8:
                index = 8;
                break;
            case TYPE_NOTIFICATION.US_9:
                index = 9;
                break;
            case TYPE_NOTIFICATION.US_10:
                index = 10;
                break;
            case TYPE_NOTIFICATION.US_11:
                index = 11;
                break;
            case TYPE_NOTIFICATION.US_12:
                index = 12;
                break;
            default:
                index = 8;
                break;
        }

        return string.Format("flash_sale_{0}", index);
    }
    
    /// <summary>
    /// The string built here must equal one of the LocalChannel_US constants registered in
    /// InitGameNotificationChanel; other types fall back to channel 8.
    /// </summary>
    private string GetNotifyChannelByType(TYPE_NOTIFICATION type)
    {
        var index = 0;
        switch (type)
        {
            case TYPE_NOTIFICATION.US_8:
                index = 8;
                break;
            case TYPE_NOTIFICATION.US_9:
                index = 9;
                break;
            case TYPE_NOTIFICATION.US_10:
                index = 10;
                break;
            case TYPE_NOTIFICATION.US_11:
                index = 11;
                break;
            case TYPE_NOTIFICATION.US_12:
                index = 12;
                break;
            default:
                index = 8;
                break;
        }

        return string.Format("local_channel_us_{0}", index);
    }

    /// <summary>
    /// Adds the per-message offset to the base day count: US_8 +1, US_9 +3, US_10 +5, US_11 +6,
    /// US_12 +7. A base of 0 is first replaced by 30, so US_12 with no usable config yields 37.
    /// </summary>
    private int GetTotalDayByType(TYPE_NOTIFICATION type, int total_day)
    {
        if (total_day == 0)
        {
            total_day = 30;
        }
        switch (type)
        {
            case TYPE_NOTIFICATION.US_8:
                total_day += 1;
                break;
            case TYPE_NOTIFICATION.US_9:
                total_day += 3;
                break;
            case TYPE_NOTIFICATION.US_10:
                total_day += 5;
                break;
            case TYPE_NOTIFICATION.US_11:
                total_day += 6;
                break;
            case TYPE_NOTIFICATION.US_12:
                total_day += 7;
                break;
        }

        return total_day;
    }
    
    //------------ EVENT TET 2024 ----------------
    public void HandlerNotiTet2024()
    {
        // Only VIP users get Tet messages. The flag below is saved once per install, but no
        // tracking is tied to it here.
        if (!Define.isUserVip())
        {
            return;
        }

        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_1).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_2).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_3).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_4).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_5).Forget();
        SendNotificationTet2024(TYPE_NOTIFICATION.US_TET_6).Forget();

        isCanSendNotiTet2024 = false;
        
        if (PlayerPrefs.GetString(DataInfo.KEY_SAVE_PUSH_NOTIFICATION_TET_2024, DataInfo.NO).Equals(DataInfo.YES)) return;
        PlayerPrefs.SetString(DataInfo.KEY_SAVE_PUSH_NOTIFICATION_TET_2024, DataInfo.YES);
    }
    
    public void CancelNotificationTet2024()
    {
        // If the Tet config is "OFF", nothing is cancelled or rescheduled. Otherwise ids 2100 to
        // 2600 are cancelled, the history for types 5 to 10 is removed and saved, and the messages
        // are scheduled again.
        NodeConfig isOnEventTet2024 = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals(Define.KEY_TET_EVENT_CONFIG));

        if (isOnEventTet2024 != null && isOnEventTet2024.value.Equals("OFF"))
        {
            return;
        }
        
        manager.CancelNotification(2100);
        manager.CancelNotification(2200);
        manager.CancelNotification(2300);
        manager.CancelNotification(2400);
        manager.CancelNotification(2500);
        manager.CancelNotification(2600);
        userNotificationAllSent.userNotificationSents.RemoveAll(x=> (int)x.type >= 5 && (int)x.type <= 10);
        SaveInfoNotificationSent();

        isCanSendNotiTet2024 = true;
        HandlerNotiTet2024();
    }
    
    private async UniTaskVoid SendNotificationTet2024(TYPE_NOTIFICATION type)
    {
        if (!isCanSendNotiTet2024) return;
        
        if (Define.isUserVip())
        {
            // The config gate is checked again per message, so a Handler call while the event is
            // OFF schedules nothing.
            NodeConfig isOnEventTet2024 = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals(Define.KEY_TET_EVENT_CONFIG));

            if (isOnEventTet2024 != null && isOnEventTet2024.value.Equals("OFF"))
            {
                return;
            }

            NotificationDetails notiDetail = new NotificationDetails();
            var notification = manager.CreateNotification();
            if (notification == null) return;
            // Each type takes the first entry of its template list rather than a random one. A
            // type outside the six keeps the empty detail created above.
            switch (type)
            {
                case TYPE_NOTIFICATION.US_TET_1:
                    notiDetail = notifyTet2025.notifyTet2024.N1TET[0];
                    break;
                case TYPE_NOTIFICATION.US_TET_2:
                    notiDetail = notifyTet2025.notifyTet2024.N2TET[0];
                    break;
                case TYPE_NOTIFICATION.US_TET_3:
                    notiDetail = notifyTet2025.notifyTet2024.N3TET[0];
                    break;
                case TYPE_NOTIFICATION.US_TET_4:
                    notiDetail = notifyTet2025.notifyTet2024.N4TET[0];
                    break;
                case TYPE_NOTIFICATION.US_TET_5:
                    notiDetail = notifyTet2025.notifyTet2024.N5TET[0];
                    break;
                case TYPE_NOTIFICATION.US_TET_6:
                    notiDetail = notifyTet2025.notifyTet2024.N6TET[0];
                    break;
            }
                    
            var notifyId = GetNotifyIdByTypeTet2024(type);

            
            
            var dateTimeStr = string.Empty;
            var time = DateTime.Now;
            DateTime timeLocal = time.ToLocalTime();
            // With no config data the base time is now. Otherwise the base time is the
            // DAYS_NOTI_TET_2025 date plus the entry's timePush and ":00", parsed by
            // Define.ConvertStringtoDateTime and then re-tagged as local time with the same
            // fields.
            if (APIRequest.instance.dataConfig.data == null) {  
                time = DateTime.Now;
                timeLocal = time.ToLocalTime();
            }
            else
            {
                NodeConfig daysNotiTetEvent = APIRequest.instance.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals("DAYS_NOTI_TET_2025"));

                if (daysNotiTetEvent != null)
                {
                    dateTimeStr = $"{daysNotiTetEvent.value} {notiDetail.timePush}:00";
                }

                var worldDate = Define.ConvertStringtoDateTime(dateTimeStr);
                timeLocal = new DateTime(worldDate.Year, worldDate.Month, worldDate.Day,
                    worldDate.Hour, worldDate.Minute, worldDate.Second, DateTimeKind.Local);
            }
            
            // The offset starts at 0 and is added to the base time: TET_1 falls on the configured
            // date, and TET_3 falls seven days after it.
            var numberDayExtra = 0;
            numberDayExtra = GetTotalDayByTypeTet2024(type, numberDayExtra);
            DateTime clockDay = timeLocal.AddDays(numberDayExtra);
            // TET_6 ignores the configured date and is always set to 18:30 local time, three days
            // from today.
            if (type == TYPE_NOTIFICATION.US_TET_6)
            {
                time = DateTime.Now;
                DateTime localTimeAddDay = time.ToLocalTime();
                
                timeLocal = new DateTime(localTimeAddDay.Year, localTimeAddDay.Month, localTimeAddDay.Day,18, 30, 0, DateTimeKind.Local);
                
                clockDay = timeLocal.AddDays( +3);
            }
            
            string channelIdTet = GetTetNotifyChannelByType(type);
            
            // The tap payload is "tet2024_us_" plus the enum's numeric value plus one.
            SendNotification(notification, notiDetail, notiDetail.title, $"tet2024_us_{(int)type + 1}", notifyId, channelIdTet,
                1, type, clockDay, isFirst: true);
        }
        await UniTask.Delay(500);
    }

    /// <summary>
    /// Tet scheduling ids; they must match the ids cancelled in CancelNotificationTet2024. Any
    /// other type returns 0.
    /// </summary>
    private int GetNotifyIdByTypeTet2024(TYPE_NOTIFICATION type)
    {
        switch (type)
        {
            case TYPE_NOTIFICATION.US_TET_1:
                return 2100;
            case TYPE_NOTIFICATION.US_TET_2:
                return 2200;
            case TYPE_NOTIFICATION.US_TET_3:
                return 2300;
            case TYPE_NOTIFICATION.US_TET_4:
                return 2400;
            case TYPE_NOTIFICATION.US_TET_5:
                return 2500;
            case TYPE_NOTIFICATION.US_TET_6:
                return 2600;
            default:
                return 0;
        }
    }
    
    /// <summary>
    /// The day offset added to the Tet base time: TET_1 gets 0, TET_2 gets 3, TET_3 gets 7, TET_4
    /// gets 10, TET_5 gets 11 and TET_6 gets 3, although SendNotificationTet2024 replaces the TET_6
    /// date.
    /// </summary>
    private int GetTotalDayByTypeTet2024(TYPE_NOTIFICATION type, int total_day)
    {
        switch (type)
        {
            case TYPE_NOTIFICATION.US_TET_2:
                total_day += 3;
                break;
            case TYPE_NOTIFICATION.US_TET_3:
                total_day += 7;
                break;
            case TYPE_NOTIFICATION.US_TET_4:
                total_day += 10;
                break;
            case TYPE_NOTIFICATION.US_TET_5:
                total_day += 11;
                break;
            case TYPE_NOTIFICATION.US_TET_6:
                total_day += 3;
                break;
        }

        return total_day;
    }
    
    /// <summary>
    /// Maps each Tet type to its registered channel constant; any other type falls back to the
    /// first Tet channel.
    /// </summary>
    private string GetTetNotifyChannelByType(TYPE_NOTIFICATION type)
    {
        var result = string.Empty;
        switch (type)
        {
            case TYPE_NOTIFICATION.US_TET_1:
                result = LocalChannel_Tet2024_US1;
                break;
            case TYPE_NOTIFICATION.US_TET_2:
                result = LocalChannel_Tet2024_US2;
                break;
            case TYPE_NOTIFICATION.US_TET_3:
                result = LocalChannel_Tet2024_US3;
                break;
            case TYPE_NOTIFICATION.US_TET_4:
                result = LocalChannel_Tet2024_US4;
                break;
            case TYPE_NOTIFICATION.US_TET_5:
                result = LocalChannel_Tet2024_US5;
                break;
            case TYPE_NOTIFICATION.US_TET_6:
                result = LocalChannel_Tet2024_US6;
                break;
            default:
                result = LocalChannel_Tet2024_US1;
                break;
        }
        
        return result;
    }
}

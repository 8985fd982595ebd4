using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// Sends the app's analytics events to Firebase Analytics. One instance lives for the whole
/// session (the first one to wake); later copies remove only this component.
/// </summary>
public class UsingFirebaseAnalytic : MonoBehaviour
{
    public static UsingFirebaseAnalytic instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    private void LogEvent(string eventName, params Parameter[] parameters)
    {
        FirebaseAnalytics.LogEvent(eventName, parameters);
    }

    // Parent gate of the purchase flow: the normal flow and the flash-sale flow have their own
    // events. The flash-sale ones carry the channel that brought the user to the sale.

    public void TrackingParentGate_Close()
    {
        LogEvent("ParentGate_Close");
    }

    public void TrackingParentGate_Success()
    {
        LogEvent("ParentGate_Success");
    }

    public void TrackingParentGate_Failed()
    {
        LogEvent("ParentGate_Failed");
    }

    public void TrackingFlashSale_ParentGate_Close()
    {
        LogEvent("FlashSale_ParentGate_Close", new Parameter("channel", FlashSale.channel.ToString()));
    }

    public void TrackingFlashSale_ParentGate_Verify()
    {
        LogEvent("FlashSale_ParentGate_Verify", new Parameter("channel", FlashSale.channel.ToString()));
    }

    public void TrackingFlashSale_ParentGate_NoneVerify()
    {
        LogEvent("FlashSale_ParentGate_NoneVerify", new Parameter("channel", FlashSale.channel.ToString()));
    }

    /// <summary>A flash-sale reminder was scheduled; "notification" names which one (US_8 .. US_12).</summary>
    public void TrackingFlashSale_SendNoti(TYPE_NOTIFICATION type)
    {
        LogEvent("FlashSale_SendNoti", new Parameter("notification", type.ToString()));
    }

    /// <summary>The app was opened from a flash-sale reminder.</summary>
    public void TrackingFlashSale_ClickNoti(TYPE_NOTIFICATION type)
    {
        LogEvent("FlashSale_ClickNoti", new Parameter("notification", type.ToString()));
    }

    /// <summary>The user reached the flash sale's order form (cash on delivery) from the channel in FlashSale.channel.</summary>
    public void TrackingFlashSale_COD()
    {
        LogEvent("FlashSale_COD", new Parameter("channel", FlashSale.channel.ToString()));
    }

    /// <summary>The marketing reminders could not be fetched and the backup copy was used.</summary>
    public void TrackingSplash_GetNotificationError()
    {
        LogEvent("Splash_GetNotification_Error");
    }

    /// <summary>The user asked to contact a teacher.</summary>
    public void TeachersConnect()
    {
        LogEvent("Teachers_Connect");
    }

    /// <summary>
    /// A sticker was unlocked after a lesson. "source" says how it was chosen: UserChoose,
    /// LesionSticker, RandomSticker or NoStickerLeft.
    /// </summary>
    public void UnlockSticker(int stickerId, string source)
    {
        LogEvent("Unlock_Sticker", new Parameter("sticker_id", stickerId), new Parameter("source", source));
    }

    /// <summary>The popup that led to the registration flow, sent with its result.</summary>
    public REGISTER_RESULT_SOURCE sourceRegisterResult = REGISTER_RESULT_SOURCE.other;
    // The sticker screen and its parent gate.

    /// <summary>The sticker list was opened from its button.</summary>
    public void EnterStickerList()
    {
        LogEvent("Enter_Sticker_List");
    }

    /// <summary>The parent gate of the locked stickers was shown.</summary>
    public void TrackingParentGate_Showup()
    {
        LogEvent("ParentGate_Showup");
    }

    // Registration: the source the next registration result is reported under, and the Math
    // registration popups (RegisterMHBLMathFromPopup) with the source that opened them.

    public void SetSourceRegisterResult(REGISTER_RESULT_SOURCE source)
    {
        sourceRegisterResult = source;
    }

    // The Tet popup of the home screen: for a new day or a finished lesson, shown and opened.

    public void Tet2024ShowNewDayPopup()
    {
        LogEvent("Tet2024_Show_NewDay_Popup");
    }

    public void Tet2024ShowFinishPartPopup()
    {
        LogEvent("Tet2024_Show_FinishPart_Popup");
    }

    public void Tet2024ClickNewDayPopup()
    {
        LogEvent("Tet2024_Click_NewDay_Popup");
    }

    public void Tet2024ClickFinishPartPopup()
    {
        LogEvent("Tet2024_Click_FinishPart_Popup");
    }

    public void MathPopupView(string source)
    {
        LogEvent("Math_Popup_View", new Parameter("source", source));
    }

    public void FreeUserMathPopupView(string source)
    {
        LogEvent("FreeUser_Math_Popup_View", new Parameter("source", source));
    }

    public void MathPopupClick(string source)
    {
        LogEvent("Math_Popup_Click", new Parameter("source", source));
    }

    public void FreeUserMathPopupClick(string source)
    {
        LogEvent("FreeUser_Math_Popup_Click", new Parameter("source", source));
    }
    // The game screen's part download: when it starts (the part already on the device, or a new
    // download), how long it took, a cancel, and when its steps are built. The "...Jalnenix" ones
    // go to the app's own tracking server with the start and end times.

    private void LogEvent(string eventName, Dictionary<string, string> data)
    {
        LogEvent(eventName, data.Select(kv => new Parameter(kv.Key, kv.Value ?? "")).ToArray());
    }

    private void TrackOnServer(string eventName, Dictionary<string, string> data, string timeStart, string timeEnd)
    {
        var values = new Dictionary<string, string>(data) { ["trigger_event"] = eventName, ["timeStart"] = timeStart, ["timeEnd"] = timeEnd };
        DataManager.Instance.TrackingForBabilalaServer(values);
    }

    public void TriggerEvents(string eventName, Dictionary<string, string> data) => LogEvent(eventName, data);
    public void TriggerPartStartDownloaded(Dictionary<string, string> data) => LogEvent("Part_Start_Downloaded", data);
    public void TriggerMathStartDownloaded(Dictionary<string, string> data) => LogEvent("Math_Start_Downloaded", data);
    public void TriggerLiveClassStartDownloaded(Dictionary<string, string> data) => LogEvent("LiveClass_Start_Downloaded", data);
    public void TriggerPartStartNewDownload(Dictionary<string, string> data) => LogEvent("Part_Start_NewDownload", data);
    public void TriggerMathStartNewDownload(Dictionary<string, string> data) => LogEvent("Math_Start_NewDownload", data);
    public void TriggerLiveClassStartNewDownload(Dictionary<string, string> data) => LogEvent("LiveClass_Start_NewDownload", data);
    public void TriggerTimeOnlyDownloadPartFirebase(Dictionary<string, string> data) => LogEvent("Time_OnlyDownload_Part", data);
    public void TriggerCancelDownloadPart(Dictionary<string, string> data) => LogEvent("Cancel_Download_Part", data);
    public void TriggerTimeDownloadPartFirebase(Dictionary<string, string> data) => LogEvent("Time_Download_Part", data);
    public void TriggerTimeDownloadMathFirebase(Dictionary<string, string> data) => LogEvent("Time_Download_Math", data);
    public void TriggerTimeDownloadLiveClassFirebase(Dictionary<string, string> data) => LogEvent("Time_Download_LiveClass", data);
    public void TriggerPartLoadDoneNewDownloaded(Dictionary<string, string> data) => LogEvent("Part_LoadDone_NewDownloaded", data);
    public void TriggerMathLoadDoneNewdownloaded(Dictionary<string, string> data) => LogEvent("Math_LoadDone_NewDownloaded", data);
    public void TriggerLiveClassLoadDoneNewdownloaded(Dictionary<string, string> data) => LogEvent("LiveClass_LoadDone_NewDownloaded", data);
    public void TriggerTimeOnlyDownloadPartJalnenix(Dictionary<string, string> data, string timeStart, string timeEnd) => TrackOnServer("time_only_download_part", data, timeStart, timeEnd);
    public void TriggerTimeDownloadPartJalnenix(Dictionary<string, string> data, string timeStart, string timeEnd) => TrackOnServer("time_download_part", data, timeStart, timeEnd);
    public void TriggerTimeDownloadMathJalnenix(Dictionary<string, string> data, string timeStart, string timeEnd) => TrackOnServer("time_download_math", data, timeStart, timeEnd);
    public void TriggerTimeDownloadLiveClassJalnenix(Dictionary<string, string> data, string timeStart, string timeEnd) => TrackOnServer("time_download_liveclass", data, timeStart, timeEnd);

    /// <summary>A pack download failed: its URL, HTTP status and error.</summary>
    public void DowloadFileError(string content, int code, string error)
    {
        LogEvent("Download_File_Error", new Parameter("content", content ?? ""), new Parameter("code", code), new Parameter("error", error ?? ""));
    }

    /// <summary>A step's pack could not be opened.</summary>
    public void TrackingBundleError(string bundleId) => LogEvent("Bundle_Error", new Parameter("bundle", bundleId ?? ""));

    /// <summary>A corrupt pack was deleted from the device.</summary>
    public void TrackingDeleteBundle(string path) => LogEvent("Delete_Bundle", new Parameter("path", System.IO.Path.GetFileName(path ?? "")));

    // The supermarket lobby and the categories: the MHBL button's source, the taps on the
    // category tiles and lists, and the category item's download (its Firebase events, and the
    // "...Babilala" ones to the app's own tracking server with the start and end times).

    public void SetSourceCategoryDetails(REGISTER_CATEGORY_DETAILS details) => LogEvent("Register_Category_Details", new Parameter("details", details.ToString()));
    public void TrackingOnClickMHBLSupperMarketCategory() => LogEvent("SupperMarket_Click_MHBL");
    public void BabilalaCategoryPlayVideo() => LogEvent("Category_Play_Video");
    public void BabilalaCategoryPlayStory() => LogEvent("Category_Play_Story");
    public void BabilalaCategoryPlayGame() => LogEvent("Category_Play_Game");
    public void BabilalaCategoryVideoList() => LogEvent("Category_Video_List");
    public void BabilalaCategoryStoryList() => LogEvent("Category_Story_List");
    public void BabilalaCategoryTopicList() => LogEvent("Category_Topic_List");
    public void TriggerStoryLoadDoneNewdownloaded(Dictionary<string, string> data) => LogEvent("Story_LoadDone_NewDownloaded", data);
    public void TriggerGameLoadDoneNewdownloaded(Dictionary<string, string> data) => LogEvent("Game_LoadDone_NewDownloaded", data);
    public void TriggerVideoLoadDoneNewdownloaded(Dictionary<string, string> data) => LogEvent("Video_LoadDone_NewDownloaded", data);
    public void TriggerTimeDownloadStoryFirebase(Dictionary<string, string> data) => LogEvent("Time_Download_Story", data);
    public void TriggerTimeDownloadGameFirebase(Dictionary<string, string> data) => LogEvent("Time_Download_Game", data);
    public void TriggerTimeDownloadVideoFirebase(Dictionary<string, string> data) => LogEvent("Time_Download_Video", data);
    public void TriggerTimeDownloadStoryBabilala(Dictionary<string, string> data, string timeStart, string timeEnd) => TrackOnServer("time_download_story", data, timeStart, timeEnd);
    public void TriggerTimeDownloadGameBabilala(Dictionary<string, string> data, string timeStart, string timeEnd) => TrackOnServer("time_download_game", data, timeStart, timeEnd);
    public void TriggerTimeDownloadVideoBabilala(Dictionary<string, string> data, string timeStart, string timeEnd) => TrackOnServer("time_download_video", data, timeStart, timeEnd);
    // Issue 12: the live class.
    public void ClickConfirm_FromPopupErrorsLiveClass() => LogEvent("LiveClass_ClickConfirm_PopupError");
    public void UpPointLiveClass(string score) => LogEvent("LiveClass_UpPoint", new Parameter("score", score ?? ""));
    public void LiveClassVideoStuck() => LogEvent("LiveClass_Video_Stuck");
    public void LiveClassVideoDie() => LogEvent("LiveClass_Video_Die");
    /// <summary>A reload after a stall: its number, and 1 when the video played again (0 when not).</summary>
    public void LiveClassVideoStuckThenRetry(int tryCount, int success01) =>
        LogEvent("LiveClass_Video_Stuck_Retry", new Parameter("try", tryCount), new Parameter("success", success01));
    public void ClickBackLessonFromLiveClass() => LogEvent("LiveClass_Click_Back");
}

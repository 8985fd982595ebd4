using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Cysharp.Threading.Tasks;

/// <summary>
/// The requests and helpers the other pieces call: the profile, the marketing reminders and
/// popups, the push token, the reminder schedule, the orders, the account type, the skip score,
/// the logs, and the background load of a part's activities.
/// </summary>
public partial class APIRequest : MonoBehaviour
{
    /// <summary>
    /// FileBasedPrefs key of the device id. It is kept outside PlayerPrefs, so sign-up and login
    /// (which clear PlayerPrefs) keep the same id.
    /// </summary>
    private const string KEY_DEVICE_ID = "DEVICE_ID";

    /// <summary>
    /// Folder, under persistentDataPath, of the saved activity lists of parts loaded in the
    /// background (GetSavedMathLoad).
    /// </summary>
    private const string SAVED_PART_DETAIL_FOLDER = "PartDetail";

    /// <summary>The part whose activity list GetSavedMathLoad loaded last; LoadSteps records it.</summary>
    private int savedLoadPartId = -1;

    #region Helpers

    /// <summary>
    /// The id this device sends as "deviceid". The first call takes the system's device id (a new
    /// GUID when the system gives none) and keeps it, so later calls and later launches send the
    /// same id.
    /// </summary>
    private string GetDeviceID()
    {
        string id = FileBasedPrefs.GetString(KEY_DEVICE_ID, "");
        if (string.IsNullOrEmpty(id))
        {
            id = SystemInfo.deviceUniqueIdentifier;
            if (string.IsNullOrEmpty(id))
            {
                id = CreateNewGUID();
            }
            FileBasedPrefs.SetString(KEY_DEVICE_ID, id);
        }
        return id;
    }

    /// <summary>
    /// The "lang" header: the app language as a two-letter code. Vietnamese gives "vi",
    /// Indonesian "id", Thai "th", Spanish "es", Portuguese "pt"; English and any other language
    /// give "en".
    /// </summary>
    private string GetLanguageString()
    {
        if (Define.isVietNamVersion()) return "vi";
        if (Define.isIndoVersion()) return "id";
        if (Define.isThailanVersion()) return "th";
        if (Define.isSpanish()) return "es";
        if (Define.isPortugual()) return "pt";
        return "en";
    }

    /// <summary>
    /// The gender the part list is asked for: the profile's gender when it is set (0 or more),
    /// else the first user's. Unlike GetGenderString it does not fail when neither is loaded; it
    /// then asks for gender 0.
    /// </summary>
    private string GetGenderStringIELTS()
    {
        if (profileUser?.gender_info?.gender >= 0)
        {
            return profileUser.gender_info.gender.ToString();
        }
        if (userInfo?.users != null && userInfo.users.Count > 0)
        {
            return userInfo.users[0].gender.ToString();
        }
        return "0";
    }

    /// <summary>
    /// The token of the signed-in account: the one saved in PlayerPrefs, else the one the session
    /// holds (sign-up keeps it only in memory outside the Indonesian build).
    /// </summary>
    private string GetSessionToken()
    {
        string token = GetTokenString();
        if (string.IsNullOrEmpty(token) && DataManager.Instance != null)
        {
            token = DataManager.Instance.babilalaKeyProfile.token ?? string.Empty;
        }
        return token;
    }

    /// <summary>
    /// Applies one getConfig entry to the level-2 package settings when its key is one of
    /// SpecialPackageLevel2's keys: "on" in any case switches a feature on and other text off; the
    /// day count is taken when it is a positive number. Other keys are left alone.
    /// </summary>
    private void SetConfigPackageLevel2(NodeConfig c)
    {
        if (c == null || string.IsNullOrEmpty(c.key)) return;

        if (c.key.Equals(SpecialPackageLevel2.KEY_IS_ON_PACKAGE2))
        {
            SpecialPackageLevel2.isOnPackage2 = !string.IsNullOrEmpty(c.value) && c.value.ToUpper().Equals("ON");
        }
        else if (c.key.Equals(SpecialPackageLevel2.KEY_IS_ON_GIFTPACKAGE2))
        {
            SpecialPackageLevel2.isOnGiftPackage2 = !string.IsNullOrEmpty(c.value) && c.value.ToUpper().Equals("ON");
        }
        else if (c.key.Equals(SpecialPackageLevel2.KEY_DAYS_PACKAGE2_OFF_POPUP))
        {
            if (int.TryParse(c.value, out int days) && days > 0)
            {
                SpecialPackageLevel2.daysPackage2OffPopup = days;
            }
            else
            {
                Debug.LogError("Paser value failed: " + c.key + " = " + c.value);
            }
        }
    }

    #endregion

    #region Profile

    /// <summary>
    /// Fetches the profile of the stored profile id into profileUser. On an answer with resultCode
    /// 1 it then merges a cached video-call result, stores the highest unlocked level and updates
    /// the reminder schedule (when the account is loaded), and reports true. On a failure the
    /// profile already held is kept (an empty one when there is none) and the callback reports
    /// whether that held profile is a valid one.
    /// </summary>
    public IEnumerator ApiProfileUser(Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_PROFILE_USER, form))
        {
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("token", GetSessionToken());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 20;
            yield return www.SendWebRequest();

            ProfileUser response = null;
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_PROFILE_USER);
            }
            else
            {
                try
                {
                    response = JsonConvert.DeserializeObject<ProfileUser>(www.downloadHandler.text);
                }
                catch (JsonException e)
                {
                    Debug.Log(e);
                }
            }

            if (response != null && response.resultCode == 1)
            {
                profileUser = response;
                UsingVideoCallLocalCache();
                GetMaxUnlockedLevel();
                // The reminder rules read the account (phone, VIP days), so they wait for it.
                if (userInfo?.info != null)
                {
                    CheckAndSetNotify().Forget();
                }
                callback?.Invoke(true);
            }
            else
            {
                bool canUseCache = CanUseProfileInfoCache();
                SetProfileInfoCache();
                callback?.Invoke(canUseCache);
            }
        }
    }

    #endregion

    #region Marketing reminders and popups

    /// <summary>
    /// Fetches the marketing reminder texts into notifyMKT (read by
    /// CasePushNotificationCtrls.FetchDataFromConfig). On a failure notifyMKT keeps what it held.
    /// </summary>
    public async UniTask<bool> TaskGetNotification()
    {
        var result = await PostForMarketing<NotifyMKT>(LocalPathUtils.API_GET_NOTIFICATION_MKT);
        if (result == null) return false;
        notifyMKT = result;
        return true;
    }

    /// <summary>
    /// Fetches the list of marketing popups into popupMKTList. On a failure popupMKTList keeps
    /// what it held (null when never loaded, so a later call tries again).
    /// </summary>
    public async UniTask<bool> TaskGetPopupMKT()
    {
        var result = await PostForMarketing<PopupList>(LocalPathUtils.API_GET_MKT_POPUP);
        if (result == null) return false;
        popupMKTList = result;
        return true;
    }

    /// <summary>
    /// Posts the user's ids, device and language, and reads the answer as T; null on any failure.
    /// </summary>
    private async UniTask<T> PostForMarketing<T>(string url) where T : class
    {
        using (UnityWebRequest www = UnityWebRequest.Post(url, new WWWForm()))
        {
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 10;
            return await SendAndRead<T>(www, url);
        }
    }

    #endregion

    #region Categories

    /// <summary>Fetches the category rows into dataCategories; on a failure it keeps what it held.</summary>
    public async UniTask<bool> TaskGetCategories()
    {
        var result = await PostForMarketing<DataCategories>(LocalPathUtils.API_CATEGORY_LIST);
        if (result == null) return false;
        dataCategories = result;
        return true;
    }

    /// <summary>Fetches a category row's full list into categoryDataList; on a failure it keeps what it held.</summary>
    public async UniTask<bool> TaskGetCategoryDetail(int categoryId)
    {
        var result = await PostForMarketing<CategoryListByType>(LocalPathUtils.API_CATEGORY_LIST_BY_TYPE + "?categoryid=" + categoryId);
        if (result == null) return false;
        categoryDataList = result;
        return true;
    }

    /// <summary>Fetches the category games into categoryListGame; on a failure it keeps what it held.</summary>
    public async UniTask<bool> TaskGetCategoryGames()
    {
        var result = await PostForMarketing<CategoryListGame>(LocalPathUtils.API_CATEGORY_LIST_GAME_UNIT);
        if (result == null) return false;
        categoryListGame = result;
        return true;
    }

    #endregion

    #region Stickers

    /// <summary>
    /// Fetches the sticker topics, each with its stickers and unlock level, into
    /// dataListStickerTopic. On a failure the list keeps what it held and the callback gets false.
    /// </summary>
    public IEnumerator ApiGetStickerTopic(Action<bool> callback)
    {
        StickerTopicList result = null;
        yield return PostForMarketing<StickerTopicList>(LocalPathUtils.API_GET_STICKER_TOPIC).ToCoroutine(r => result = r);
        if (result?.data != null)
        {
            dataListStickerTopic = result.data;
        }
        callback?.Invoke(result?.data != null);
    }

    private class StickerTopicList
    {
        public List<DataListStickerTopic> data;
    }

    #endregion

    #region Math stickers, user settings and the Tet event

    /// <summary>
    /// Fetches the math sticker topics into listStickerTopicsMath, as ApiGetStickerTopic does the
    /// English ones.
    /// </summary>
    public IEnumerator ApiGetStickerTopicMath(Action<bool> callback)
    {
        StickerTopicList result = null;
        yield return PostForMarketing<StickerTopicList>(LocalPathUtils.API_GET_STICKER_TOPIC_MATH).ToCoroutine(r => result = r);
        if (result?.data != null)
        {
            listStickerTopicsMath = result.data;
        }
        callback?.Invoke(result?.data != null);
    }

    /// <summary>
    /// Reads a setting of the profile (e.g. the Tet board's sticker positions): the answer's JSON
    /// text, which the callers read as DataGetUserSeting; empty on a failure.
    /// </summary>
    public async UniTask<string> TaskGetTet2024StickerPosition(string profileid, string token, string key, string value)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_USER_SETTING, new WWWForm()))
        {
            // After a login the ids are in PlayerPrefs only; the session's ones stand in for them.
            www.SetRequestHeader("profileid", string.IsNullOrEmpty(profileid) ? GetProfileIdString() : profileid);
            www.SetRequestHeader("token", string.IsNullOrEmpty(token) ? GetSessionToken() : token);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("key", key);
            www.SetRequestHeader("value", value);
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 10;
            if (!await Send(www, LocalPathUtils.API_GET_USER_SETTING)) return string.Empty;
            return www.downloadHandler.text;
        }
    }

    /// <summary>
    /// Saves a setting of the profile: the key and value in headers, the JSON as the body. The
    /// callback gets whether the server kept it.
    /// </summary>
    public IEnumerator ApiUpdateUserSetting(string key, string value, string json, Action<bool> callback)
    {
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_UPDATE_USER_SETTING, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json ?? "{}"));
            www.uploadHandler.contentType = "application/json";
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("token", GetSessionToken());
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("key", key);
            www.SetRequestHeader("value", value);
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 10;
            bool ok = false;
            yield return Send(www, LocalPathUtils.API_UPDATE_USER_SETTING).ToCoroutine(r => ok = r);
            var response = ok ? ReadResponseMessage(www.downloadHandler.text) : null;
            callback?.Invoke(response != null && response.resultCode == 1);
        }
    }

    /// <summary>
    /// Records a sticker won from a Tet envelope in the profile's event collection (the server
    /// also counts the envelope as opened).
    /// </summary>
    public async UniTask TaskSaveStickerTet2024(int stickerId)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_STICKER_TET_2025, new WWWForm()))
        {
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("token", GetSessionToken());
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("stickerid", stickerId.ToString());
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 10;
            await Send(www, LocalPathUtils.API_SAVE_STICKER_TET_2025);
        }
    }

    #endregion

    #region Push notifications

    /// <summary>
    /// Registers this device's push token for the user, so the server can send it reminders. The
    /// callback gets whether the server accepted it and the server's message (the error text when
    /// the request failed).
    /// </summary>
    public IEnumerator ApiAddNotifyToken(int userId, string token, string platform, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_ADD_NOTIFY_TOKEN, form))
        {
            www.SetRequestHeader("userid", userId.ToString());
            www.SetRequestHeader("firebasetoken", token);
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_ADD_NOTIFY_TOKEN);
                callback?.Invoke(false, www.error);
            }
            else
            {
                var response = ReadResponseMessage(www.downloadHandler.text);
                callback?.Invoke(response != null && response.resultCode == 1, response?.message);
            }
        }
    }

    /// <summary>
    /// Tells the server the user opened the push message with this id. The title goes in the form
    /// body, since it may hold letters a header cannot carry.
    /// </summary>
    public IEnumerator ApiMarkReadNotify(string notificationID, string userID, string title)
    {
        WWWForm form = new WWWForm();
        form.AddField("title", title ?? string.Empty);
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_MARK_READ_NOTIFY, form))
        {
            www.SetRequestHeader("notificationid", notificationID ?? string.Empty);
            www.SetRequestHeader("userid", userID);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_MARK_READ_NOTIFY);
            }
        }
    }

    /// <summary>
    /// Asks the server to schedule the push reminders of one series for this user, e.g. "N1" (the
    /// first part of level 1), "NBL" (registration) or "NBL_TC_Normal" (after a purchase). The
    /// server then sends them as "N1_D1", "N1_D2", ...
    /// </summary>
    private async UniTask<bool> NotifyScheduleTask(string notifyName)
    {
        return await SendNotifySchedule(LocalPathUtils.API_SAVE_NOTIFY_SCHEDULE, notifyName);
    }

    /// <summary>
    /// Asks the server to drop the scheduled push reminders of one series for this user.
    /// </summary>
    private async UniTask<bool> NotifyCancelTask(string notifyName)
    {
        return await SendNotifySchedule(LocalPathUtils.API_DELETE_NOTIFY_SCHEDULE, notifyName);
    }

    private async UniTask<bool> SendNotifySchedule(string url, string notifyName)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(url, new WWWForm()))
        {
            www.SetRequestHeader("notifyname", notifyName);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("token", GetSessionToken());
            www.SetRequestHeader("firebasetoken", GetFirebaseTokenString());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 10;
            if (!await Send(www, url)) return false;

            var response = ReadResponseMessage(www.downloadHandler.text);
            return response != null && response.resultCode == 1;
        }
    }

    #endregion

    #region Orders and account type

    /// <summary>
    /// Sends the registration (order) form of the normal purchase flow. The callback gets true when
    /// the server accepted the order (resultCode 1). Nothing here changes the user's packages.
    /// </summary>
    public IEnumerator ApiBuyPackage(string name, string phone, string address, string packageId, string quantity,
        string userId, string token, string utmSource, string utmMedium, string utmCampaign, string utmContent,
        Action<bool> callback)
    {
        return SendOrder(LocalPathUtils.API_BUY_PACKAGE, name, phone, address, packageId, quantity, null, null,
            userId, token, utmSource, utmMedium, utmCampaign, utmContent, callback);
    }

    /// <summary>The same order sent while a flash sale runs (DataManager.SendRegisterApiBuyPackage).</summary>
    public IEnumerator ApiBuyPackageFlashSale(string name, string phone, string address, string packageId, string quantity,
        string userId, string token, string utmSource, string utmMedium, string utmCampaign, string utmContent,
        Action<bool> callback)
    {
        return SendOrder(LocalPathUtils.API_BUY_PACKAGE_FLASH_SALE, name, phone, address, packageId, quantity, null, null,
            userId, token, utmSource, utmMedium, utmCampaign, utmContent, callback);
    }

    /// <summary>
    /// The second step of the order: the form again with the parent's year of birth.
    /// </summary>
    public IEnumerator ApiBuyPackageV2(string name, string phone, string address, string packageId, string yearOfBirth,
        string childAge, string quantity, string userId, string token, string utmSource, string utmMedium,
        string utmCampaign, string utmContent, Action<bool> callback)
    {
        return SendOrder(LocalPathUtils.API_BUY_PACKAGE_v2, name, phone, address, packageId, quantity, yearOfBirth, childAge,
            userId, token, utmSource, utmMedium, utmCampaign, utmContent, callback);
    }

    /// <summary>The second step of the order while a flash sale runs.</summary>
    public IEnumerator ApiBuyPackageFlashSaleV2(string name, string phone, string address, string packageId, string yearOfBirth,
        string childAge, string quantity, string userId, string token, string utmSource, string utmMedium,
        string utmCampaign, string utmContent, Action<bool> callback)
    {
        return SendOrder(LocalPathUtils.API_BUY_PACKAGE_FLASH_SALE_v2, name, phone, address, packageId, quantity, yearOfBirth, childAge,
            userId, token, utmSource, utmMedium, utmCampaign, utmContent, callback);
    }

    /// <summary>
    /// Form 2's answer to "who is using the app": isParent "yes" for the parent, "no" for the
    /// child, sent with the order's form (MHBLForm2ControllerVer1).
    /// </summary>
    public IEnumerator ApiBuyPackageV2SaveParent(string name, string phone, string address, string packageId, string yearOfBirth,
        string childAge, string quantity, string userId, string token, string utmSource, string utmMedium,
        string utmCampaign, string utmContent, string isParent, Action<bool> callback)
    {
        return SendOrder(LocalPathUtils.API_BUY_PACKAGE_v2_SAVE_PARENT, name, phone, address, packageId, quantity, yearOfBirth, childAge,
            userId, token, utmSource, utmMedium, utmCampaign, utmContent, callback, isParent);
    }

    /// <summary>
    /// The form values travel in the body (names and addresses hold letters a header cannot
    /// carry); the account travels in headers as in the other requests. The step-2 values are
    /// sent only by the step-2 orders, isParent only by form 2.
    /// </summary>
    private IEnumerator SendOrder(string url, string name, string phone, string address, string packageId, string quantity,
        string yearOfBirth, string childAge, string userId, string token, string utmSource, string utmMedium,
        string utmCampaign, string utmContent, Action<bool> callback, string isParent = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", name ?? string.Empty);
        form.AddField("phone", phone ?? string.Empty);
        form.AddField("address", address ?? string.Empty);
        form.AddField("packageid", packageId ?? string.Empty);
        form.AddField("quantity", quantity ?? string.Empty);
        if (yearOfBirth != null) form.AddField("yearofbirth", yearOfBirth);
        if (childAge != null) form.AddField("childage", childAge);
        if (isParent != null) form.AddField("isparent", isParent);
        form.AddField("utm_source", utmSource ?? string.Empty);
        form.AddField("utm_medium", utmMedium ?? string.Empty);
        form.AddField("utm_campaign", utmCampaign ?? string.Empty);
        form.AddField("utm_content", utmContent ?? string.Empty);
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            www.SetRequestHeader("userid", userId);
            www.SetRequestHeader("token", token);
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 20;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + url);
                callback?.Invoke(false);
            }
            else
            {
                var response = ReadResponseMessage(www.downloadHandler.text);
                callback?.Invoke(response != null && response.resultCode == 1);
            }
        }
    }

    /// <summary>
    /// Saves which kind of user (typeUser) a user without a package said they are at a gate
    /// (typeGate). True when the server accepted it.
    /// </summary>
    public async UniTask<bool> ApiSaveTypeUser(string userId, string typeUser, string typeGate)
    {
        WWWForm form = new WWWForm();
        form.AddField("typeuser", typeUser ?? string.Empty);
        form.AddField("typegate", typeGate ?? string.Empty);
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_TYPE_USER, form))
        {
            www.SetRequestHeader("userid", userId);
            www.SetRequestHeader("token", GetSessionToken());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 10;
            if (!await Send(www, LocalPathUtils.API_SAVE_TYPE_USER)) return false;

            var response = ReadResponseMessage(www.downloadHandler.text);
            return response != null && response.resultCode == 1;
        }
    }

    #endregion

    #region Scores and logs

    /// <summary>
    /// Sends the score of a part the user skipped. The steps' results (JSON) are the body; the
    /// ids and the point travel in headers. A sticker id above 0 also asks the server to unlock
    /// that sticker. True when the server accepted the score.
    /// </summary>
    public async UniTask<bool> TaskUpPointWhenSkip(string profileId, string token, string levelId, string unitId,
        string lessonId, string partId, string point, string json, string userId, int stickerid = -1)
    {
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_UP_POINT, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(json) ? "{}" : json));
            www.uploadHandler.contentType = "application/json";
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("profileid", profileId);
            www.SetRequestHeader("token", token);
            www.SetRequestHeader("userid", userId);
            www.SetRequestHeader("levelid", levelId);
            www.SetRequestHeader("unitid", unitId);
            www.SetRequestHeader("lessonid", lessonId);
            www.SetRequestHeader("partid", partId);
            www.SetRequestHeader("point", point);
            www.SetRequestHeader("isskip", "1");
            if (stickerid > 0)
            {
                www.SetRequestHeader("stickerid", stickerid.ToString());
            }
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 20;
            if (!await Send(www, LocalPathUtils.API_UP_POINT)) return false;

            var response = ReadResponseMessage(www.downloadHandler.text);
            return response != null && response.resultCode == 1;
        }
    }

    /// <summary>
    /// Sends a log entry (DataManager.SendLogToServer). As for the tracking events, each key of the
    /// entry becomes a request header, followed by the device headers.
    /// </summary>
    public async UniTask<bool> TrackingTask(Dictionary<string, string> data)
    {
        return await SendLogHeaders(LocalPathUtils.API_SAVE_LOG_REPORT, data);
    }

    /// <summary>
    /// Sends an event of the level-1 reminders (a tapped reminder, a lesson released) to the
    /// reminder tracking (DataManager.SendNotifyLogToServer), in the same form as TrackingTask.
    /// </summary>
    public async UniTask<bool> NotifyL1NewTrackingTask(Dictionary<string, string> data)
    {
        return await SendLogHeaders(LocalPathUtils.API_NOTIFY_TRACKING, data);
    }

    private async UniTask<bool> SendLogHeaders(string url, Dictionary<string, string> data)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(url, new WWWForm()))
        {
            if (data != null)
            {
                foreach (KeyValuePair<string, string> kv in data)
                {
                    www.SetRequestHeader(kv.Key, kv.Value ?? string.Empty);
                }
            }
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("os", osSystem);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("platform", Application.platform.ToString());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("devicetype", deviceOS);
            www.timeout = 10;
            if (!await Send(www, url)) return false;
            return true;
        }
    }

    #endregion

    #region Background load of a part

    /// <summary>
    /// Loads the activity list of a part for the background download into dataListGame: from the
    /// server (API_PART_DETAIL + id) when it answers, and then saved on the device; otherwise the
    /// copy saved by an earlier load. With neither, dataListGame is an empty list. Afterwards
    /// dataListGame and its data are never null.
    /// </summary>
    private async UniTask GetSavedMathLoad(int idPart)
    {
        savedLoadPartId = idPart;
        string savePath = Path.Combine(Application.persistentDataPath, SAVED_PART_DETAIL_FOLDER, idPart + ".json");
        string json = null;

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_PART_DETAIL + idPart, new WWWForm()))
        {
            www.timeout = 20;
            www.SetRequestHeader("lang", GetLanguageString());
            try
            {
                await www.SendWebRequest();
                if (!www.isNetworkError && !www.isHttpError)
                {
                    json = www.downloadHandler.text;
                }
                else
                {
                    Debug.Log(www.error + LocalPathUtils.API_PART_DETAIL + idPart);
                }
            }
            catch (UnityWebRequestException e)
            {
                Debug.Log(e);
            }
        }

        DataPartDetail detail = ParsePartDetail(json);
        if (detail != null)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                File.WriteAllText(savePath, json);
            }
            catch (IOException e)
            {
                Debug.LogWarning("Error: " + e.Message);
            }
        }
        else if (File.Exists(savePath))
        {
            detail = ParsePartDetail(File.ReadAllText(savePath));
        }

        dataListGame = detail ?? new DataPartDetail();
        if (dataListGame.games == null)
        {
            dataListGame.games = new List<Games>();
        }
        if (dataListGame.data == null)
        {
            dataListGame.data = new DataPartDetailInfo();
        }
    }

    private DataPartDetail ParsePartDetail(string json)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try
        {
            return JsonConvert.DeserializeObject<DataPartDetail>(json);
        }
        catch (JsonException e)
        {
            Debug.Log(e);
            return null;
        }
    }

    /// <summary>
    /// Records the activities GetSavedMathLoad loaded: each activity's data in dicData (a newer
    /// copy replaces the older one) with its script id, and the part's step ids, in order, in the
    /// background status list (partIdentityNgam), whose entry is then marked as having its data.
    /// </summary>
    private UniTask LoadSteps()
    {
        if (LessonAndPartIdentity.partIdentityNgam == null)
        {
            LessonAndPartIdentity.partIdentityNgam = new List<PartResourcesStatus>();
        }

        PartResourcesStatus status = LessonAndPartIdentity.partIdentityNgam.Find(x => x.partIdentity == savedLoadPartId);
        if (status == null)
        {
            status = new PartResourcesStatus
            {
                isLiveClass = false,
                partIdentity = savedLoadPartId,
                statusDoneDataPart = false,
                statusDoneResources = false,
                listStepsId = new List<int>()
            };
            LessonAndPartIdentity.partIdentityNgam.Add(status);
        }
        if (status.listStepsId == null)
        {
            status.listStepsId = new List<int>();
        }
        status.listStepsId.Clear();

        if (dataListGame?.games != null)
        {
            foreach (var game in dataListGame.games)
            {
                dicData[game.id.ToString()] = game.jsonObj;
                if (game.jsonObj != null)
                {
                    game.jsonObj.scriptId = game.scriptAi;
                }
                status.listStepsId.Add(game.id);
            }
        }

        status.statusDoneDataPart = true;
        return UniTask.CompletedTask;
    }

    #endregion

    /// <summary>
    /// Sends the request; false, with the reason logged, when it did not reach the server or the
    /// server answered an error status.
    /// </summary>
    private static async UniTask<bool> Send(UnityWebRequest www, string url)
    {
        try
        {
            await www.SendWebRequest();
        }
        catch (UnityWebRequestException e)
        {
            Debug.Log(e);
            return false;
        }

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error + url);
            return false;
        }
        return true;
    }

    /// <summary>Sends the request and reads the answer as T; null on any failure.</summary>
    private static async UniTask<T> SendAndRead<T>(UnityWebRequest www, string url) where T : class
    {
        if (!await Send(www, url)) return null;
        try
        {
            return JsonConvert.DeserializeObject<T>(www.downloadHandler.text);
        }
        catch (JsonException e)
        {
            Debug.Log(e);
            return null;
        }
    }

    private ResponseMessage ReadResponseMessage(string json)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try
        {
            return JsonConvert.DeserializeObject<ResponseMessage>(json);
        }
        catch (JsonException e)
        {
            Debug.Log(e);
            return null;
        }
    }

    #region Lesson part and picture quiz

    /// <summary>Logs a failed pack download of the game screen (saveLogReport, code "download").</summary>
    public IEnumerator ApiSaveLogDownloadError(string userId, string deviceId, string content, string errorString)
    {
        yield return SendLogReport(new Dictionary<string, string>
        {
            { "userid", userId }, { "deviceid", deviceId }, { "content", content }, { "error", errorString }, { "code", "download" }
        }).ToCoroutine();
    }

    /// <summary>Logs a step of a lesson part with a code ("9": the trial part's step ended; "15": paused).</summary>
    public IEnumerator ApiSaveLogReport(string userId, string deviceId, string lessonId, string partId, string stepId, string code)
    {
        yield return SendLogReport(new Dictionary<string, string>
        {
            { "userid", userId }, { "deviceid", deviceId }, { "lessonid", lessonId }, { "partid", partId }, { "stepid", stepId }, { "code", code }
        }).ToCoroutine();
    }

    private async UniTask SendLogReport(Dictionary<string, string> values)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_LOG_REPORT, new WWWForm()))
        {
            foreach (var kv in values)
            {
                www.SetRequestHeader(kv.Key, kv.Value ?? "");
            }
            await Send(www, LocalPathUtils.API_SAVE_LOG_REPORT);
        }
    }

    /// <summary>
    /// Sends one message of the AI talk (JSON: message, scriptId, threadId when the thread exists)
    /// and returns the service's answer text; null when it did not answer.
    /// </summary>
    public async UniTask<string> ApiSollabexGenMessage(string json)
    {
        using (var www = new UnityWebRequest(LocalPathUtils.API_SOLLABEX_GEN_MESSAGE, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(json));
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");
            www.timeout = 20;
            return await Send(www, LocalPathUtils.API_SOLLABEX_GEN_MESSAGE) ? www.downloadHandler.text : null;
        }
    }

    /// <summary>
    /// The right and approximate forms of each word of a comma list, as the answer text (the
    /// awaitable twin of ApiGetTuDongAm); null when the service did not answer.
    /// </summary>
    public async UniTask<string> TaskGetTuDongAm(string listDA)
    {
        const string url = "https://api.lessons.example/api/wordsInfo";
        using (UnityWebRequest www = UnityWebRequest.Post(url, new WWWForm()))
        {
            www.SetRequestHeader("word", listDA);
            www.SetRequestHeader("lang", GetLanguageString());
            return await Send(www, url) ? www.downloadHandler.text : null;
        }
    }

    #endregion

    #region Live class

    /// <summary>
    /// Fetches a live class's detail (its video, the current second, its games' seconds and its
    /// offer) into dataGameLiveClass, before the class opens. On a failure dataGameLiveClass keeps
    /// what it held and the callback gets false.
    /// </summary>
    public IEnumerator ApiGetGameLiveClass(int idTopic, Action<bool> callback)
    {
        DataGameLiveClass result = null;
        yield return PostLiveClass<DataGameLiveClass>(LocalPathUtils.API_GET_LIVE_CLASS, idTopic, null).ToCoroutine(r => result = r);
        if (result?.data?.info != null)
        {
            dataGameLiveClass = result;
        }
        callback?.Invoke(result?.data?.info != null);
    }

    /// <summary>Sends a reaction (flowers) of the profile to the live class.</summary>
    public IEnumerator ApiPushReact(string token, bool isBuildAndroidNative_IOS, string profileid, int idTopic)
    {
        yield return PostLiveClass<ResponseMessage>(LocalPathUtils.API_PUSH_REACT, idTopic, new Dictionary<string, string>
        {
            { "token", token }, { "profileid", profileid }, { "isnative", isBuildAndroidNative_IOS ? "1" : "0" }
        }).ToCoroutine();
    }

    /// <summary>
    /// Sends the profile's score in a game of the live class, with the game's seconds. The callback
    /// gets whether the server accepted it and its message.
    /// </summary>
    public IEnumerator ApiUpPointLiveClass(string profileid, string userId, string token, int idTopic, string gameId, string score, string time, Action<bool, string> callback)
    {
        ResponseMessage result = null;
        yield return PostLiveClass<ResponseMessage>(LocalPathUtils.API_UP_POINT_LIVE_CLASS, idTopic, new Dictionary<string, string>
        {
            { "profileid", profileid }, { "userid", userId }, { "token", token }, { "gameid", gameId }, { "score", score }, { "time", time }
        }).ToCoroutine(r => result = r);
        callback?.Invoke(result != null && result.resultCode == 1, result?.message);
    }

    /// <summary>Fetches the top children of a game of the live class into rankingLiveClass.</summary>
    public IEnumerator ApiGetRankingGameLiveClass(int idTopic, string gameId, string profileid, Action<bool> callback)
    {
        RankingLiveClass result = null;
        yield return PostLiveClass<RankingLiveClass>(LocalPathUtils.API_GET_LIST_RANKING, idTopic, new Dictionary<string, string>
        {
            { "gameid", gameId }, { "profileid", profileid }
        }).ToCoroutine(r => result = r);
        if (result?.data != null)
        {
            rankingLiveClass = result;
        }
        callback?.Invoke(result?.data != null);
    }

    /// <summary>
    /// Fetches the live class's reactions after the count fromNumber into reactInfo: the new count
    /// and the names of those who reacted.
    /// </summary>
    public IEnumerator ApiGetReactInfo(int idTopic, string profileid, string fromNumber, Action<bool> callback)
    {
        ReactInfo result = null;
        yield return PostLiveClass<ReactInfo>(LocalPathUtils.API_GET_REACT_INFO, idTopic, new Dictionary<string, string>
        {
            { "profileid", profileid }, { "number", fromNumber }
        }).ToCoroutine(r => result = r);
        if (result?.data?.list != null)
        {
            reactInfo = result;
        }
        callback?.Invoke(result?.data?.list != null);
    }

    /// <summary>Posts the class's id and the values as headers, and reads the answer as T; null on any failure.</summary>
    private async UniTask<T> PostLiveClass<T>(string url, int idTopic, Dictionary<string, string> values) where T : class
    {
        using (UnityWebRequest www = UnityWebRequest.Post(url, new WWWForm()))
        {
            www.SetRequestHeader("id", idTopic.ToString());
            if (values != null)
            {
                foreach (var kv in values)
                {
                    www.SetRequestHeader(kv.Key, kv.Value ?? "");
                }
            }
            if (values == null || !values.ContainsKey("profileid")) www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("lang", GetLanguageString());
            www.timeout = 10;
            return await SendAndRead<T>(www, url);
        }
    }

    #endregion
}

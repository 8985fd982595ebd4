/*
 * Fetches lesson content lists and a math lesson report from the server, sending device, user and
 * language details as request headers. Both part-list coroutines merge the returned parts into the
 * shared static LessonAndPartIdentity.partIdentity list, one entry per part id. GetListGame then
 * finds that part's entry, fills its step ids, marks its data done and caches each game's Data in
 * dicData. Because of that lookup, a part list containing the part must have been loaded before
 * GetListGame runs for it. The coroutines report through an Action<bool> callback and the async
 * methods through their bool result; parsed responses are kept in fields (dataPart, dataPartMath,
 * dataListGame, mathReportInfo).
 */
using DG.Tweening;
using Firebase.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;
using static System.String;
using Object = UnityEngine.Object;
using Firebase.RemoteConfig;
using Firebase.Extensions;

/// <summary>
/// Lớp API
/// </summary>
public partial class APIRequest : MonoBehaviour
{
    /// <summary>
    /// Game data keyed by the game id as a string. GetListGame adds or overwrites each entry, so
    /// the latest fetch of a part wins for every game it returns.
    /// </summary>
    public Dictionary<string, Data> dicData = new Dictionary<string, Data>();
    #region API
    #region NewApi L2 - battle
    #endregion
    #region NewApi L1

    #region PushNotification
    private readonly string GENDER_PUSH_NOTI_L1NEW_VAL = "N1S";
    private readonly string PART1_PUSH_NOTI_L1NEW_VAL = "N1";
    private readonly string PART2_PUSH_NOTI_L1NEW_VAL = "N2";
    private readonly string PART3_PUSH_NOTI_L1NEW_VAL = "N3";
    private readonly string MHBL_PUSH_NOTI_L1NEW_VAL = "NBL";
    private readonly string LEARN_PUSH_NOTI_L1NEW_VAL = "NAll";
    private readonly string LEARN_PUSH_NOTI_L1NEW_VAL_2 = "NAll_L1";

    private readonly string MHBL_NORMAL_SUCCESS_VAL = "NBL_TC_Normal";
    private readonly string MHBL_FLASHSALE_SUCCESS_VAL = "NBL_TC_FlashSale";
    private readonly string MHBL_MATH_SUCCESS_VAL = "NBL_TC_Math";
    private readonly string MHBL_BABIPRO_SUCCESS_VAL = "NBL_TC_Babipro";
    private readonly string MHBL_PACKAGELV2_SUCCESS_VAL = "NBL_TC_Package_Level_2";
    private readonly string MHBL_REFERRAL_SUCCESS_VAL = "NBL_TC_ReferralBenefit";

    private readonly string CANCEL_ALL_NOTI_L1NEW_VAL = "ALL";
    #endregion

    #region activity

    /// <summary>
    /// Coroutine that sends an empty POST with every value in headers and keeps the parsed reply in
    /// dataPart. The callback gets false on a network or HTTP error and true otherwise, even when
    /// the reply holds no parts.
    /// </summary>
    public IEnumerator GetListPart(int idLesson, Action<bool> callback)
    {
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_PART, "POST"))
        {
            www.SetRequestHeader("id", idLesson.ToString());
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            // The flow header is sent only for profiles flagged is_new_version_over2024, so other
            // profiles get the server's default.
            if (profileUser.is_new_version_over2024)
            {
                www.SetRequestHeader("flow", GetCurrentFlow());
            }
            www.SetRequestHeader("lang", GetLanguageString());
            // This constructor form attaches no download handler. Without this buffer,
            // downloadHandler would be null when the body is read below.
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 20;
            yield return www.SendWebRequest();

            // isHttpError covers replies with a status of 400 or above. isNetworkError covers
            // failures to connect or a timeout.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART);
                callback(false);
            }
            else
            {
                dataPart = new DataPart();
                string data = www.downloadHandler.text;
                // A body of literal null leaves dataPart null. The guard below then skips the
                // merge, but the method still reports success.
                dataPart = JsonConvert.DeserializeObject<DataPart>(data);
                if (dataPart != null && dataPart.parts != null && dataPart.parts.Count > 0)
                {
                    for (int i = 0; i < dataPart.parts.Count; i++)
                    {
                        PartResourcesStatus newPartResourcesStatus = new PartResourcesStatus
                        {
                            isLiveClass = false,
                            partIdentity = dataPart.parts[i].id,
                            statusDoneDataPart = false,
                            statusDoneResources = false,
                            listStepsId = new List<int>(),
                            currentPartCode = dataPart.parts[i].partCode,
                        };

                        // isNew is set to false when the part id is already in the shared list.
                        // The entry is added only when no match is found, so each part id appears
                        // at most once.
                        bool isNew = true;
                        for (int j = 0; j < LessonAndPartIdentity.partIdentity.Count; j++)
                        {
                            if (LessonAndPartIdentity.partIdentity[j].partIdentity == newPartResourcesStatus.partIdentity)
                            {
                                isNew = false;
                                break;
                            }
                        }
                        if (isNew)
                        {
                            LessonAndPartIdentity.partIdentity.Add(newPartResourcesStatus);
                        }

                        // Only for lesson "L1U01B01", each part is also passed to GetListPartTrial
                        // with first/last flags. With three parts, index 0 gets (true,false),
                        // index 1 gets (false,false) and index 2 gets (false,true). A single part
                        // matches i == 0 first, so it gets only (true,false). This line reads
                        // dataPart.info, so the reply must include info whenever it has parts.
                        if ("L1U01B01".Equals(dataPart.info.lessonCode))
                        {
                            if (i == 0)
                            {
                                GetListPartTrial(dataPart.parts[i].id, dataPart.parts[i].partCode, true, false);
                            }
                            else if (i == dataPart.parts.Count - 1)
                            {
                                GetListPartTrial(dataPart.parts[i].id, dataPart.parts[i].partCode, false, true);
                            }
                            else
                            {
                                GetListPartTrial(dataPart.parts[i].id, dataPart.parts[i].partCode, false, false);
                            }
                        }
                    }
                }
                // Walks the whole shared list, including parts kept from earlier lessons, and runs
                // even when this reply had no parts. Flags are only ever set to true here, never
                // cleared.
                for (int j = 0; j < LessonAndPartIdentity.partIdentity.Count; j++)
                {
                    if (isDownloadNgamAlready(LessonAndPartIdentity.partIdentity[j].partIdentity))
                    {
                        LessonAndPartIdentity.partIdentity[j].statusDoneResources = true;
                    }
                }
                callback(true);
            }
        }
    }

    /// <summary>
    /// Math counterpart of GetListPart. Most header values come from the parameters; the platform
    /// parameter hides the field of the same name, while devicetype and lang still come from
    /// fields. No timeout is set here, unlike the other requests.
    /// </summary>
    public IEnumerator GetListPartMath(int idLesson, string gender, string subtitle, string platform, string deviceid,
        string userid, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        // Post with a form attaches a buffer download handler, so none is added by hand.
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_PART_MATH, form))
        {
            www.SetRequestHeader("id", idLesson.ToString());
            www.SetRequestHeader("gender", gender);
            www.SetRequestHeader("subtitle", subtitle);
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            // The offline check runs after the headers are set but before sending. The using block
            // still disposes the unsent request, and the callback gets false.
            if (Define.isNetworkError())
            {
                callback(false);
                yield break;
            }
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART_MATH);
                callback(false);
            }
            else
            {
                dataPartMath = new DataPartMath();
                string data = www.downloadHandler.text;
                dataPartMath = JsonConvert.DeserializeObject<DataPartMath>(data);
                if (dataPartMath != null && dataPartMath.parts != null && dataPartMath.parts.Count > 0)
                {
                    for (int i = 0; i < dataPartMath.parts.Count; i++)
                    {
                        // currentPartCode is left null here. If GetListPart already added this
                        // part id, that earlier entry, with its code, is kept instead.
                        PartResourcesStatus newPartResourcesStatus = new PartResourcesStatus
                        {
                            isLiveClass = false,
                            partIdentity = dataPartMath.parts[i].id,
                            statusDoneDataPart = false,
                            statusDoneResources = false,
                            listStepsId = new List<int>()
                        };

                        bool isNew = true;
                        for (int j = 0; j < LessonAndPartIdentity.partIdentity.Count; j++)
                        {
                            if (LessonAndPartIdentity.partIdentity[j].partIdentity == newPartResourcesStatus.partIdentity)
                            {
                                isNew = false;
                                break;
                            }
                        }
                        if (isNew)
                        {
                            LessonAndPartIdentity.partIdentity.Add(newPartResourcesStatus);
                        }

                        // Same first/middle/last pattern as GetListPart, sent to
                        // GetListPartMathTrial. Unlike GetListPart, this method never updates
                        // statusDoneResources afterwards.
                        if ("L1U01B01".Equals(dataPartMath.info.lessonCode))
                        {
                            if (i == 0)
                            {
                                GetListPartMathTrial(dataPartMath.parts[i].id, dataPartMath.parts[i].partCode, true, false);
                            }
                            else if (i == dataPartMath.parts.Count - 1)
                            {
                                GetListPartMathTrial(dataPartMath.parts[i].id, dataPartMath.parts[i].partCode, false, true);
                            }
                            else
                            {
                                GetListPartMathTrial(dataPartMath.parts[i].id, dataPartMath.parts[i].partCode, false, false);
                            }
                        }
                    }
                }
                callback(true);
            }
        }
    }

    //Lấy danh sách game id
    public async UniTask<bool> GetListGame(int idPart)
    {
        // FindIndex returns -1 when the part is not in the shared list, and every later
        // partIdentity[currentIndex] then throws. That is why a part list containing idPart must
        // come first.
        var currentIndex = LessonAndPartIdentity.partIdentity.FindIndex(x => x.partIdentity == idPart);
        if (Define.isBabilaEnglish())
        {
            // These flags are fields set only when the matching app check passes. Otherwise they
            // keep their values from the last call and still feed getClassify below.
            isPartClassifyEnglish = DataManager.Instance.babilalaConfigL1.listPartClassifyEnglish.Any(x => x == idPart);
        }
        if (Define.isBabilaMath())
        {
            isPartClassifyMath = DataManager.Instance.babilalaConfigL1.listPartClassifyMath.Any(x => x == idPart);
            // A math part that is not a classify part and already has its games loaded is served
            // from the shared list with no request. Classify parts and English parts are fetched
            // every time.
            if (!isPartClassifyMath && LessonAndPartIdentity.partIdentity[currentIndex].statusDoneDataPart)
            {
                return true;
            }
        }
        // Two attempts in total, one second apart. The first failure raises retryCount to 1 (< 2),
        // waits and loops. The second raises it to 2 and returns false.
        var retryRequestApi = 2;
        var retryCount = 0;
        var waitRetryRequestApi = 1f;
        while (retryCount < retryRequestApi)
        {
            using (var www = new UnityWebRequest(LocalPathUtils.API_LIST_GAME, "POST"))
            {
                www.SetRequestHeader("id", idPart.ToString());
                www.SetRequestHeader("gender", GetGenderString());
                www.SetRequestHeader("subtitle", GetSubTitleValue());

                www.SetRequestHeader("platform", platform);
                www.SetRequestHeader("deviceid", deviceID);
                www.SetRequestHeader("userid", GetUserIdString());
                www.SetRequestHeader("devicetype", deviceOS);
                www.SetRequestHeader("version", Application.version);
                www.SetRequestHeader("lang", GetLanguageString());
                www.SetRequestHeader("deviceModel", deviceModel);
                www.SetRequestHeader("ram", ramdevice);
                www.SetRequestHeader("screenSize", screenSize);
                www.SetRequestHeader("graphicsDeviceVersion", openGL_ES_Versions);
                www.SetRequestHeader("os", osSystem);
                var typeClassify = Define.getClassify(isPartClassifyEnglish, isPartClassifyMath);
                if (!IsNullOrEmpty(typeClassify))
                {
                    www.SetRequestHeader("ageType", typeClassify);
                }

                if (!IsNullOrEmpty(profileUser.level_tutor))
                {
                    www.SetRequestHeader("level_tutor", profileUser.level_tutor);
                }

                if (profileUser.is_new_version_over2024)
                {
                    www.SetRequestHeader("flow", GetCurrentFlow());
                }
                // 10-second limit per attempt, so a full failure takes at most about 21 seconds
                // with the wait.
                www.timeout = 10;
                // Awaiting the request through UniTask throws UnityWebRequestException on
                // connection, protocol or data errors. This catch therefore handles most failures,
                // and the error check below covers any reply that gets through.
                try
                {
                    www.downloadHandler =
                    new DownloadHandlerBuffer(); //<== pp tải xuống sử dụng tài nguyên trong buffer
                    await www.SendWebRequest();
                }
                catch (UnityWebRequestException e)
                {
                    Debug.Log(e);
                    retryCount++;
                    if (retryCount < retryRequestApi)
                    {
                        Debug.Log("list game retryCount: " + retryCount);
                        await UniTask.Delay(TimeSpan.FromSeconds(waitRetryRequestApi));
                        continue;
                    }
                    return false;
                }
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error + LocalPathUtils.API_LIST_GAME);
                    retryCount++;
                    if (retryCount < retryRequestApi)
                    {
                        Debug.Log("list game retryCount: " + retryCount);
                        await UniTask.Delay(TimeSpan.FromSeconds(waitRetryRequestApi));
                        continue;
                    }
                    return false;
                }
                else
                {
                    dataListGame = new DataPartDetail();
                    string data = www.downloadHandler.text;
                    dataListGame = JsonConvert.DeserializeObject<DataPartDetail>(data);
                    // The step ids are cleared before the loop, so a refetch replaces the list
                    // instead of appending to it. The ids then follow the order of the games in
                    // the reply.
                    LessonAndPartIdentity.partIdentity[currentIndex].listStepsId.Clear();
                    foreach (var game in dataListGame.games)
                    {
                        #region update dicData in API Manager
                        // Add-or-replace by game id, so a game returned for several parts keeps
                        // only the Data from the most recent reply.
                        if (!dicData.ContainsKey(game.id.ToString()))
                        {
                            dicData.Add(game.id.ToString(), game.jsonObj);
                        }
                        else
                        {
                            dicData[game.id.ToString()] = game.jsonObj;
                        }
                        #endregion

                        // jsonObj is the same Data object just stored in dicData, so the copied
                        // script ids are visible through dicData as well.
                        game.jsonObj.scriptId = game.scriptAi;
                        LessonAndPartIdentity.partIdentity[currentIndex].listStepsId.Add(game.id);
                    }
                    // Marking the part done is what lets the early return above skip later fetches
                    // of plain math parts.
                    LessonAndPartIdentity.partIdentity[currentIndex].statusDoneDataPart = true;
                }
            }
            // Returns after the first good reply. The retry loop continues only through the catch
            // or error branches.
            return true;
        }
        return false;
    }

    //lấy lesson report
    public async UniTask<bool> GetLessonReport(string lessonId, string profileId)
    {
        // Single attempt with a 5-second limit, sending only lessonid and profileId headers.
        // mathReportInfo is replaced only on success, so a failure leaves the previous report in
        // place.
        using (var www = UnityWebRequest.Post(LocalPathUtils.API_LESSON_REPORT_MATH, new WWWForm()))
        {
            www.SetRequestHeader("lessonid", lessonId);
            www.SetRequestHeader("profileId", profileId);
            www.timeout = 5;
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
                Debug.Log(www.error + LocalPathUtils.API_LESSON_REPORT_MATH);
                return false;
            }

            var data = www.downloadHandler.text;
            mathReportInfo = JsonConvert.DeserializeObject<MathReportInfo>(data);
        }

        return true;
    }
    #endregion

    #endregion

    #endregion

}

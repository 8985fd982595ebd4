using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Firebase.RemoteConfig;

public class RemindLessonsForFreeUser
{
    public static bool isOn = false;
    public static bool isOnCallOrMathPopup = false;
    public static bool isOnOnlyMathPopup = false;
    public static int minAge = 18;
    public static int maxAge = 45;
    public static int verifyStep = 0;
    private static string onValue = "ON";
    private static bool offSkipCallButton = false;
    private static bool isBackFromL1New = false;
    private static bool isBackFromFisrtLorrorixCall = false;
    private static PrepareLessonObjectUpPoint l1ObjectUpPoint;
    public static void GetConfigFirebase()
    {
        // Only the exact, case-sensitive value "ON" turns a flag on. Any other value, including an
        // empty one, turns it off. Each call overwrites all three flags.
        string configIsOn = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_MATH_FREE").StringValue;
        if (onValue.Equals(configIsOn))
        {
            isOn = true;
        }
        else
        {
            isOn = false;
        }
        string configIsOnCallOrMathPopup = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_MATH_POPUP_RECOMMEND_FREE").StringValue;
        if (onValue.Equals(configIsOnCallOrMathPopup))
        {
            isOnCallOrMathPopup = true;
        }
        else
        {
            isOnCallOrMathPopup = false;
        }
        string configIsOnOnlyMathPopup = FirebaseRemoteConfig.DefaultInstance.GetValue("IS_ON_MATH_POPUP_RECOMMEND_MATH").StringValue;
        if (onValue.Equals(configIsOnOnlyMathPopup))
        {
            isOnOnlyMathPopup = true;
        }
        else
        {
            isOnOnlyMathPopup = false;
        }
    }
    /// <summary>
    /// Bật popup khi click skip ở màn l1New hoặc vào FisrtLorrorixCall từ l1new.
    /// Có config firebase.
    /// Skip ở màn l1New và trả về màn L0 FirtsLorrorixCall từ L1New.
    /// Hoặc vào FisrtLorrorixCall từ L1New.
    /// Free user.
    /// Chưa hoàn thành toàn bộ level 1.
    /// </summary>
    public static bool CanShowCallOrMathPopup()
    {
        // isBackFromL1New is read here but not cleared. Evaluate this before UsingBackFromL1New,
        // because that call resets the flag and would make this return false.
        if (isOn && isOnCallOrMathPopup && isBackFromL1New && APIRequest.instance.IsAllFreeUser() && APIRequest.instance.HaveNotCompletedAllL1LessonYet())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Bật popup khi vào buổi call Tim, quay lại từ buổi call Tim.
    /// Có config firebase.
    /// Quay lại từ buổi call Tim.
    /// Free user.
    /// Chưa hoàn thành toàn bộ level 1.
    /// </summary>
    public static bool CanShowOnlyMathPopup()
    {
        // Same rule as the other popup check: isBackFromFisrtLorrorixCall is only read here, and
        // UsingBackFromFisrtLorrorixCall clears it, so call this first.
        if (isOn && isOnOnlyMathPopup && isBackFromFisrtLorrorixCall && APIRequest.instance.IsAllFreeUser() && APIRequest.instance.HaveNotCompletedAllL1LessonYet())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Skip tạm thời màn FirtsLorrorixCall.
    /// </summary>
    public static void SetOffSkipCallButtonValue(bool isOff)
    {
        offSkipCallButton = isOff;
    }
    /// <summary>
    /// Skip tạm thời màn FirtsLorrorixCall.
    /// Xử lý logic tạm thời tắt skip tại FirtsLorrorixCall.
    /// Sau đó khi dùng xong thì mở lại skip.
    /// Không ăn config firebase.
    /// </summary>
    public static bool UsingOffSkipCallButton()
    {
        // Read-and-clear: this returns true once after SetOffSkipCallButtonValue(true), then false
        // until the flag is set again, so call it only at the point where the skip button is
        // actually being decided.
        if (offSkipCallButton)
        {
            offSkipCallButton = false;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Xác định nếu skip từ màn l1New hay không ?.
    /// </summary>
    public static void SetBackFromL1NewValue(bool isBack = false)
    {
        isBackFromL1New = isBack;
    }
    /// <summary>
    /// Xác định nếu skip từ màn l1New thì bật popup.
    /// </summary>
    public static bool UsingBackFromL1New()
    {
        // One-shot flag: the first call after it is set returns true and resets it, so later
        // checks in the same flow see false.
        if (isBackFromL1New)
        {
            isBackFromL1New = false;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Xác định nếu quay về màn FirstLorrorixCall từ màn l1New hay không ?.
    /// </summary>
    public static void SetBackFromFisrtLorrorixCallValue(bool isBack = false)
    {
        isBackFromFisrtLorrorixCall = isBack;
    }
    /// <summary>
    /// Xác định nếu quay về màn FirstLorrorixCall từ màn l1New thì bật popup.
    /// </summary>
    public static bool UsingBackFromFisrtLorrorixCall()
    {
        // One-shot flag with the same read-and-clear rule as UsingBackFromL1New.
        if (isBackFromFisrtLorrorixCall)
        {
            isBackFromFisrtLorrorixCall = false;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Cập điểm cho l1New khi skip và chơi game.
    /// </summary>
    public static void AddInfomationL1ObjectUpPoint(int idLevel, int idUnit, int idLesson, List<int> allIdPart, int idSticker)
    {
        // The part list is stored by reference, so later changes the caller makes to allIdPart are
        // visible when points are sent.
        l1ObjectUpPoint = new PrepareLessonObjectUpPoint()
        {
            levelId = idLevel,
            unitId = idUnit,
            lessonId = idLesson,
            partIdList = allIdPart,
            stickerId = idSticker,
        };
    }
    /// <summary>
    /// Xác nhận l1New để cập điểm và free user đã được khởi tạo.
    /// </summary>
    private static bool VerifyObjectUpPoint()
    {
        if (l1ObjectUpPoint != null && l1ObjectUpPoint.IsVerifiedInfomation())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Cập điểm toàn bộ l1New + sticker ở part cuối
    /// Skip + chơi game (1).
    /// </summary>
    private static async UniTaskVoid UpPointAllL1NewPart()
    {
        // Missing prefs give "-1" for profile and user ids and an empty token. These values are
        // still sent.
        string profileid = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
        string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string userID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();

        string levelid = l1ObjectUpPoint.levelId.ToString();
        string unitid = l1ObjectUpPoint.unitId.ToString();
        string lessonid = l1ObjectUpPoint.lessonId.ToString();

        UpPoint upPointResult = new UpPoint();
        upPointResult.steps = new Dictionary<string, StepInfo>();
        int listSize = l1ObjectUpPoint.partIdList.Count;
        // The unpinned sticker is reset once, before any part is sent.
        LocalStickerProfile.Instance.mUnpinedSticker = -1;
        for (int i = 0; i < listSize; i++)
        {
            // Each part waits 100 ms before its request is started. With three parts, the last
            // request starts about 300 ms after the loop begins.
            await UniTask.Delay(100);

            string partid = l1ObjectUpPoint.partIdList[i].ToString();
            string weight = 1f.ToString();
            // steps is always empty here, so every request sends the same serialized empty map.
            string bodyListStep = JsonConvert.SerializeObject(upPointResult.steps);
            int stickerid = -1;
            // Only the last part carries the sticker, and only if the sticker has not already been
            // received. All other parts send -1.
            if (i == listSize - 1 && !APIRequest.instance.IsReceivedSticker(l1ObjectUpPoint.stickerId))
            {
                stickerid = l1ObjectUpPoint.stickerId;
            }
            // Requests are started and not awaited, so their completion order and results are not
            // seen here.
            APIRequest.instance.TaskUpPointWhenSkip(profileid, token, levelid,
                unitid, lessonid, partid, weight,
                bodyListStep, userID, stickerid).Forget();
        }
    }
    /// <summary>
    /// Cập toàn bộ l1New + sticker ở part cuối.
    /// Skip + chơi game (2).
    /// Điều kiện hoàn tất để cập điểm i.e { CanShowCallOrMathPopup & CanShowOnlyMathPopup }
    /// </summary>
    public static async UniTaskVoid L1NewUpPointFake()
    {
        // If the stored info is missing or any id is invalid, nothing is sent and nothing is
        // reported.
        if (VerifyObjectUpPoint())
        {
            UpPointAllL1NewPart().Forget();
        }
    }
    /// <summary>
    /// Cập điểm 1 part l1New.
    /// </summary>
    private static async UniTaskVoid UpPointByPart(int idPart, int stickerId)
    {
        string profileid = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
        string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string userID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();

        string levelid = DataManager.Instance.getIdLevel().ToString();
        string unitid = DataManager.Instance.getIdUnit().ToString();
        string lessonid = DataManager.Instance.getIdLesson().ToString();
        string partid = idPart.ToString();
        float partWeight = 10f;
        string weight = partWeight.ToString();


        // The local part weight is set to 10 before the request is made, and it stays set even if
        // the request fails.
        if (DataManager.Instance.babilalaDictionary.dicTotalPart.ContainsKey(partid))
        {
            DataManager.Instance.babilalaDictionary.dicTotalPart[partid] = partWeight;
        }
        else
        {
            DataManager.Instance.babilalaDictionary.dicTotalPart.Add(partid, partWeight);
        }

        UpPoint upPointResult = new UpPoint();
        upPointResult.steps = new Dictionary<string, StepInfo>();

        string bodyListStep = JsonConvert.SerializeObject(upPointResult.steps);
        APIRequest.instance.TaskUpPointWhenSkip(profileid, token, levelid,
            unitid, lessonid, partid, weight,
            bodyListStep, userID, stickerId).Forget();
    }
    public static async UniTaskVoid L1NewUpPartPointFake(int idPart, int stickerId)
    {
        UpPointByPart(idPart, stickerId).Forget();
    }
    private static async UniTaskVoid UpPointByPart(int levelId, int unitId, int lessonId, int partId, int stickerId)
    {
        string profileid = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
        string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string userID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();

        string levelid = levelId.ToString();
        string unitid = unitId.ToString();
        string lessonid = lessonId.ToString();
        string partid = partId.ToString();
        float partWeight = 10f;
        string weight = partWeight.ToString();


        // Same local write as the other overload: the part is marked with weight 10 whatever the
        // server replies.
        if (DataManager.Instance.babilalaDictionary.dicTotalPart.ContainsKey(partid))
        {
            DataManager.Instance.babilalaDictionary.dicTotalPart[partid] = partWeight;
        }
        else
        {
            DataManager.Instance.babilalaDictionary.dicTotalPart.Add(partid, partWeight);
        }

        UpPoint upPointResult = new UpPoint();
        upPointResult.steps = new Dictionary<string, StepInfo>();

        string bodyListStep = JsonConvert.SerializeObject(upPointResult.steps);
        APIRequest.instance.TaskUpPointWhenSkip(profileid, token, levelid,
            unitid, lessonid, partid, weight,
            bodyListStep, userID, stickerId).Forget();
    }
    public static async UniTaskVoid L1NewUpPartPointFake(int idLevel, int idUnit, int idLesson, int idPart, int idSticker)
    {
        UpPointByPart(idLevel, idUnit, idLesson, idPart, idSticker).Forget();
    }
    /// <summary>
    /// Xác nhận user có được mở khóa {L1San , L2New}
    /// khi skip {L1New}.
    /// </summary>
    public static bool IsFreeUserMathNew()
    {
        if (isOn && APIRequest.instance.IsAllFreeUser() && APIRequest.instance.IsFreeUserMathNew())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Để màn LockContent cập nhật 1 lần tại 1 thời điểm.
    /// Trường hợp user tắt app, user chưa hoàn tất các bài học L1New.
    /// thì sẽ cập nhật sau. 
    /// Khi vào lại app.
    /// Điều kiện User all free.
    /// Chưa được mở khóa L2New.
    /// </summary>
    public static bool CanUpdateFreeUserMathNew()
    {
        // This is true only while the user is not yet flagged as math-new, so it never holds
        // together with IsFreeUserMathNew.
        if (isOn && APIRequest.instance.IsAllFreeUser() && !APIRequest.instance.IsFreeUserMathNew() && APIRequest.instance.HaveNotCompletedAllL1LessonYet())
        {
            return true;
        }
        return false;
    }
}
public class PrepareLessonObjectUpPoint
{
    public int levelId = -1;
    public int unitId = -1;
    public int lessonId = -1;
    public List<int> partIdList = new List<int>();
    public int stickerId = -1;
    public bool IsVerifiedInfomation()
    {
        // Every id must be positive and the list must have at least one part, none of them zero or
        // negative. The default -1 values fail this check.
        if (levelId > 0 && unitId > 0 && lessonId > 0 && stickerId > 0 && partIdList != null && partIdList.Count > 0)
        {
            if (!partIdList.Exists(x => x <= 0))
            {
                return true;
            }
        }
        return false;
    }
    public bool IsContainPartId(int partId)
    {
        if (partIdList.Exists(x => x == partId))
        {
            return true;
        }
        return false;
    }
    public bool IsLastPart(int partId)
    {
        // The list must not be empty. With no parts, indexing Count - 1 throws.
        return partIdList[partIdList.Count - 1] == partId;
    }
}

using System.Collections.Generic;
using ReferralSocial;
using UnityEngine;

/// <summary>
/// The live class's lobby. A class is chosen by its id: its detail is fetched, its part is
/// registered as a live-class part, and the Game scene opens on top (its live-class panel,
/// LiveClassControler, plays it). Its statics carry the live class's state between the game
/// screen and the live class (LiveClassControler reads them).
/// </summary>
public class LiveClassController : MonoBehaviour
{
    /// <summary>The final score of the live class's game, set by the game screen.</summary>
    public static int scroreLiveClass;
    /// <summary>The id of the game (step) shown last; 0 when none is shown.</summary>
    public static int GameIdLiveClass;
    /// <summary>The seconds the child took in the game, set by the game screen with its score.</summary>
    public static int timeLiveClass;
    /// <summary>The id of the open class.</summary>
    public static int mIdTopicLiveClass;
    /// <summary>The child's avatar on a native build (the account's avatar otherwise).</summary>
    public static string mLinkAvatar;
    /// <summary>Whether the open class has ended and plays as a replay.</summary>
    public static bool mIsReplay;

    /// <summary>The lobby's content, hidden while a class plays.</summary>
    public GameObject panelLobby;
    /// <summary>The banner offering the upgrade, shown after a class to a user who is not VIP.</summary>
    public GameObject bannerUpgradeVIP;

    private bool isShowBannerUpgradeVIPUser;

    public bool _IsShowBannerUpgradeVIPUser
    {
        get => isShowBannerUpgradeVIPUser;
        set
        {
            isShowBannerUpgradeVIPUser = value;
            bannerUpgradeVIP.SetActive(value && !Define.isUserVip());
        }
    }

    /// <summary>Opens the class of the given id, once its detail has been fetched.</summary>
    public void OnClickLiveClass(int idTopic)
    {
        StartCoroutine(APIRequest.instance.ApiGetGameLiveClass(idTopic, ok =>
        {
            if (!ok)
            {
                Debug.Log("LiveClass log: the class " + idTopic + " could not be loaded");
                return;
            }
            var info = APIRequest.instance.dataGameLiveClass.data.info;
            mIdTopicLiveClass = idTopic;
            mIsReplay = info.isReplay == 1;
            Referral.isLiveClassLive = !mIsReplay;
            scroreLiveClass = 0;
            GameIdLiveClass = 0;
            if (!LessonAndPartIdentity.partIdentity.Exists(x => x.partIdentity == info.idPart))
            {
                LessonAndPartIdentity.partIdentity.Add(new PartResourcesStatus { partIdentity = info.idPart, listStepsId = new List<int>(), isLiveClass = true });
            }
            DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;
            DataManager.Instance.babilalaKeyInt.idPart = info.idPart;
            panelLobby.SetActive(false);
            Define.loadSceneAddtive(Define.SCENE_GAME);
        }));
    }

    /// <summary>Back from a class the child left: the lobby shows again.</summary>
    public void OnClickBackFromLiveClassGame()
    {
        panelLobby.SetActive(true);
    }
}

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The English home screen: what the push reminders, the intro and profile load (Loadding), the
/// popups and the line alerts need from it.
/// </summary>
public class HomeManager : MonoBehaviour
{
    /// <summary>The home screen now open; null on every other scene.</summary>
    public static HomeManager instance;

    /// <summary>The parent lock (a PanelBoMe behind it), opened on canvas2.</summary>
    public GameObject PanelParentLock;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Called when the user opened the app from a flash-sale reminder. The reminder's number is
    /// read (and its tap tracked) by CasePushNotificationCtrls; while the sale still runs for this
    /// user, the flash-sale registration screen opens. A reminder of a sale that is over leaves the
    /// user on the home screen.
    /// </summary>
    public void ProcessDataNotiFlashSale()
    {
        var push = CasePushNotificationCtrls.instance;
        if (push == null) return;

        if (push.IsShowFlashSaleFromNoti() && FlashSale.isFlashSale())
        {
            Define.loadScene(Define.SCENE_MHBL_FLASH_SALE);
        }
    }

    #region Home load (Loadding), popups and line alerts

    /// <summary>The repeating background, the intro's bird and the second loader.</summary>
    public GameObject BGRepeat;
    public GameObject Bird;
    public GameObject Loadding2;

    /// <summary>Where the bird starts, and where it flies off to the right.</summary>
    public Transform PointCheckBot;
    public Transform PointCheckRight;

    /// <summary>The canvas the popups open on.</summary>
    public GameObject canvas2;

    /// <summary>The notice popup: the profile could not be loaded.</summary>
    public GameObject PanelThongBao;

    /// <summary>The panel's words learned, current level, level list and sticker topics.</summary>
    public Text txtWordLearned;
    public Text txtLevelCurrent;
    public Text txtLevels;
    public Text txtStickerTopics;

    /// <summary>Words learned in the current level (from the profile).</summary>
    public int totalWordLearned;

    /// <summary>The lucky wheel popup the home's gift opens.</summary>
    public GameObject popupLuckyWheel;

    /// <summary>The home's gift: opens the lucky wheel popup on the popup canvas.</summary>
    public void OnClickGiftHome()
    {
        DataManager.Instance.babilalaKeyBool.isClickGiftHome = true;
        Instantiate(popupLuckyWheel, canvas2.transform);
    }

    /// <summary>Reads the free category games the user still has today.</summary>
    public void GetCategoryAutomatic()
    {
        DataManager.Instance.babilalaCategoryConfig.GetNumGameCategory();
    }

    /// <summary>
    /// The session keeps the signed-in account's ids and token; after a restart they come back from
    /// what the sign-up or login stored.
    /// </summary>
    public void CheckUserInfomationExist()
    {
        var profile = DataManager.Instance.babilalaKeyProfile;
        if (string.IsNullOrEmpty(profile.userId)) profile.userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();
        if (string.IsNullOrEmpty(profile.profileid)) profile.profileid = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
        if (string.IsNullOrEmpty(profile.token)) profile.token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
    }

    /// <summary>Whether the profile says the current level is finished.</summary>
    public void CheckStatusLevelCurrent()
    {
        var infos = APIRequest.instance.profileUser?.data?.levelInfos;
        DataManager.Instance.babilalaKeyBool.isLevelComplete = infos != null
            && infos.TryGetValue(DataManager.Instance.getIdLevel().ToString(), out var info) && info.isFinishedLevel;
        txtWordLearned.text = totalWordLearned.ToString();
    }

    /// <summary>Acts on the reminder the app was opened from, if any.</summary>
    public void ActionNotify()
    {
        CasePushNotificationCtrls.instance.GetTrackingData();
    }

    /// <summary>The notice popup shows when the profile could not be loaded, and hides when it was; the second loader hides.</summary>
    public void CheckShowPopupPanelThongBao(bool isLoaded)
    {
        Loadding2.SetActive(false);
        PanelThongBao.SetActive(!isLoaded);
    }

    public void CallApiListLevel(Action<bool> callback)
    {
        StartCoroutine(APIRequest.instance.ApiGetListLevel(callback));
    }

    /// <summary>
    /// Hides the second loader and shows the level list; a current level that is finished gives way to the next one to learn.
    /// </summary>
    public void CallbackListLevel(bool isSuccess)
    {
        Loadding2.SetActive(false);
        if (!isSuccess) return;
        if (DataManager.Instance.babilalaKeyBool.isLevelComplete)
        {
            DataManager.Instance.babilalaKeyInt.idLevel = APIRequest.instance.GetIdNextLv().idLv;
        }
        var levels = APIRequest.instance.dataHome.data;
        txtLevels.text = string.Join("\n", levels.Select(l => "Level " + l.levelId));
        var current = levels.Find(l => l.id == DataManager.Instance.getIdLevel());
        txtLevelCurrent.text = current != null ? "Level " + current.levelId : "";
    }

    public void CallApiListStickerTopic(Action<bool> callback)
    {
        StartCoroutine(APIRequest.instance.ApiGetStickerTopic(callback));
    }

    /// <summary>Shows the sticker topics and the level each opens from.</summary>
    public void CallbackListStickerTopic(bool isSuccess)
    {
        if (!isSuccess) return;
        txtStickerTopics.text = string.Join("\n", APIRequest.instance.dataListStickerTopic.Select(t => t.name + " (level " + t.levelUnlock + ")"));
    }

    /// <summary>"See more" on a line alert: opens the Pro offer over the home.</summary>
    public void CheckShowPopupBabilalaProLineAlert()
    {
        Define.loadSceneAddtive(Define.SCENE_MHBL_BABILALA_PRO);
    }

    /// <summary>
    /// Goes to the Tet event, with its availability and the profile's collection read first;
    /// from a popup (true) the event opens at the envelope, else at its menu.
    /// </summary>
    public void OnGotoTet2024FromHome(bool isFromPopup)
    {
        Tet2024EventManager.CheckAndEnableEvent();
        Tet2024EventManager.FetchTet2024EventData();
        Tet2024EventManager.CurrentInput = isFromPopup ? Tet2024EventManager.CURRENT_PROCESS.POPUP_HOME : Tet2024EventManager.CURRENT_PROCESS.ICON_HOME;
        Define.loadScene(Define.SCENE_TET_2024);
    }

    #endregion
}

/*
 * Builds and runs a sticker-collection screen. Start asks the server for the sticker topic list,
 * then clones one topic prefab per entry, and InitData picks the first view: the Tet tab, or the
 * topic that holds the unpinned sticker, or the plain list. In the same pass, two async requests
 * fill per-year position maps that ShowTetEventPanel later hands to the shared Tet detail panel.
 * Scene-placed Tet topics call back into ShowTetEventPanel with a year string. The two tabs switch
 * visibility between the cloned topics and the Tet topics. A delayed coroutine may spawn a banner
 * for non-VIP users.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class PanelSticker : MonoBehaviour
{
    /// <summary>
    /// Static handle to the live screen, set in Awake and cleared in OnDestroy, so it is null once
    /// the screen is destroyed.
    /// </summary>
    public static PanelSticker instance;
    public GameObject mStickerTopicPref;

    public GameObject TopicStickerParent;

    public GameObject BannerSticker;

    public GameObject Canvas2, Canvas;

    public GameObject Loading;
    public GameObject PanelStickerDetail;

    public GameObject popupLockStickers;

    public GameObject popupLockStickersFlashSale;

    public GameObject PanelVipAccessFlashSale;

    public GameObject stickerParentGate;


    /// <summary>
    /// Topics cloned in CallbackListStickerTopic, kept so the tabs can show or hide them together
    /// and InitData can open one.
    /// </summary>
    private List<TopicSticker> topicList = new List<TopicSticker>();

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    // ADD TET EVENT
    [SerializeField] private Button stickerBtn;
    [SerializeField] private Button tetHolidayBtn;
    [SerializeField] private Button backBtn;
    [SerializeField] private Color activeColor;
    [SerializeField] private Color inactiveColor;
    [SerializeField] private Tet2024DetailPanel tet2024DetailPanel;
    [SerializeField] private List<Tet2024TopicSticker> tetEventTopic;
    /// <summary>
    /// Keys and year strings used by the Tet tabs. GetYear results and the year passed to
    /// ShowTetEventPanel are compared against TET2024 and TET2025, and the position keys are sent
    /// as setting names to the position request.
    /// </summary>
    public static string TET2024_INTERACTION_ITEMS = "tet2024_interaction_items";
    public static string TET2025_INTERACTION_ITEMS = "tet2025_interaction_items";
    public static string TET2024 = "2024";
    public static string TET2025 = "2025";
    public static string EVENT2024_POSITION = "SETTING_EVENT2024_POSITION";
    public static string EVENT2025_POSITION = "SETTING_EVENT2025_POSITION";
    
    
    /// <summary>
    /// Position maps filled by GetPosStickerTet2024 and GetPosStickerTet2025. Each stays null until
    /// its request succeeds, and ShowTetEventPanel passes whatever value is present when a topic is
    /// clicked.
    /// </summary>
    public Dictionary<string, float[]> dataTet2024;
    public Dictionary<string, float[]> dataTet2025;

    /// <summary>
    /// Holds only the banner coroutine started from the plain-list branch of InitData, which is the
    /// one StopCorotineShowLock can cancel.
    /// </summary>
    private Coroutine corotineSticker;

    private void Awake()
    {
        instance = this;
        // Runs in Awake, before Start begins any request, and acts on whichever window is active
        // at that moment.
        // The window call exists only on Windows.
        if (Application.platform == RuntimePlatform.WindowsPlayer) ShowWindow(GetActiveWindow(), 3);
    }


    // Start is called before the first frame update
    private void Start()
    {
        // The loading overlay is hidden only at the end of InitData, which runs after a successful
        // topic load.
        EnableLoading(true);
        CallApiListStickerTopic(CallbackListStickerTopic);
        // Both position requests are started without awaiting, so they may finish before or after
        // the topic list.
        GetPosStickerTet2024().Forget();
        GetPosStickerTet2025().Forget();
        // check xem có mở event tet không
        CheckShowTetEvent();
        RegisterTetEventAction();
    }

    #region SHOW/HIDE BACK BUTTON

    public void OnShowBack(bool _isShow)
    {
        backBtn?.gameObject.SetActive(_isShow);
    }

    #endregion

    public void OnShare()
    {
        // Assigns the camera clip to the shared effects source before playing, replacing whatever
        // clip that source held.
        SoundManager.instance.fxSource.clip = clipCamera;
        SoundManager.instance.fxSource.Play();
        ReferralSocial.Referral.TakeScreenshot(rawImgScreenshot, objReferral);
    }

    public void OnResetReferral()
    {
        rawImgScreenshot.sprite = null;
    }

    public void CallApiListStickerTopic(Action<bool> callback)
    {
        StartCoroutine(APIRequest.instance.ApiGetStickerTopic(callback));
    }

    public void EnableLoading(bool isEnable)
    {
        Loading.SetActive(isEnable);
    }

    public void CallbackListStickerTopic(bool isSuccess)
    {
        if (isSuccess)
        {
            // Read once, so every cloned topic compares its unlock level against the same profile
            // level.
            var levelProfileCurr = APIRequest.instance.GetMaxLevelIdInProfile();
            for (var i = 0; i < APIRequest.instance.dataListStickerTopic.Count; i++)
            {
                var objSticker = Instantiate(mStickerTopicPref, TopicStickerParent.transform);

                var topicSticker = objSticker.GetComponent<TopicSticker>();
                if (topicSticker != null)
                {
                    topicList.Add(topicSticker);
                    topicSticker.SetProfileLevel(levelProfileCurr);
                    topicSticker.SetUnlockLvl(APIRequest.instance.dataListStickerTopic[i].levelUnlock);
                    topicSticker.idTopic = APIRequest.instance.dataListStickerTopic[i].id;
                    topicSticker.nameTopic = APIRequest.instance.dataListStickerTopic[i].name;
                    topicSticker.urlBgTopicDetail = APIRequest.instance.dataListStickerTopic[i].background;
                    // Passing null as the target appears to only warm the image for the detail
                    // view, since no object is given to show it on.
                    Define.LoadImage(APIRequest.instance.dataListStickerTopic[i].background, null);
                    objSticker.SetActive(true);
                    // icon2 wins when it is non-empty. Otherwise the topic falls back to icon.
                    if (string.IsNullOrEmpty(APIRequest.instance.dataListStickerTopic[i].icon2))
                        Define.LoadImage(APIRequest.instance.dataListStickerTopic[i].icon, objSticker);
                    else
                        Define.LoadImage(APIRequest.instance.dataListStickerTopic[i].icon2, objSticker);
                }
            }

            InitData();
        }
    }

    private void InitData()
    {
        if (Tet2024EventManager.MOpenStickerScene)
        {
            // The flag is consumed here, so the Tet tab opens directly only on the first load
            // after it was set.
            Tet2024EventManager.MOpenStickerScene = false;
            SetBtnColor(3);
            ShowTetSticker();
        }
        else
        {
            if (DataManager.Instance.babilalaKeyBool.checkVipDay &&
                PlayerPrefs.GetInt("CompleteUnitTrial") == 1)
            {
                SoundManager.instance.PlayFxSound(SoundManager.instance.SIEU_TAP_STICKER);
            }

            if (!DataManager.Instance.babilalaKeyBool.isClickButtonSticker)
            {
                if (topicList.Count > 0)
                {
                    for (var i = 0; i < topicList.Count; i++)
                    {
                        // Gives the same result on every pass, because the argument does not
                        // depend on i. With no matching topic it returns -1, no idTopic equals it,
                        // and no topic is opened and no banner is started.
                        var topic = GetStickerTopicByStickerId(LocalStickerProfile.Instance.mUnpinedSticker);
                        if (topicList[i].idTopic == topic)
                        {
                            topicList[i].OnClickTopic(true);

                            // hien quang cao
                            if (!Define.isUserVip())
                            {
                                SoundManager.instance.PauseIsPlayMusicBackGround(true);
                                // The banner is skipped for these two regional builds. Its handle
                                // is not stored on this path, so StopCorotineShowLock cannot
                                // cancel it.
                                if (!Define.isThailanVersion() && !Define.isIndoVersion())
                                    StartCoroutine(DelayShowBannerSticker());
                            }
                        }
                    }
                }
            }
            else
            {
                UsingFirebaseAnalytic.instance.EnterStickerList();

                // hien quang cao
                if (!Define.isUserVip())
                {
                    SoundManager.instance.PauseIsPlayMusicBackGround(true);
                    if (!Define.isThailanVersion() && !Define.isIndoVersion())
                        corotineSticker = StartCoroutine(DelayShowBannerSticker());
                }
            }
        }

        // Runs on every path through InitData and hides the overlay half a second later.
        TaskUtil.Delay(this, () => { EnableLoading(false); }, 0.5f);
    }

    private IEnumerator DelayShowBannerSticker()
    {
        // The conditions below are checked after the wait, so a flash sale or ignore flag set
        // during those three seconds still blocks the banner.
        yield return new WaitForSeconds(3f);
        if (!FlashSale.isFlashSale() && !DataManager.Instance.babilalaKeyBool.isIgnoreShowStickerFull)
        {
            if (DataManager.Instance.babilalaMathConfig.isOffEnglishForVipMath()) yield break;

            if (NonVipInstall.IsRegisteredMHBL()) yield break;
            Instantiate(BannerSticker, Canvas2.transform);
        }
    }

    public void StopCorotineShowLock()
    {
        if (corotineSticker != null)
        {
            StopCoroutine(corotineSticker);
            // Cleared so a second call, or a call made after the banner has already run, does
            // nothing.
            corotineSticker = null;
        }
    }

    public void OnEnter()
    {
        // Frees memory half a second after entering, which keeps the unload from running in the
        // same frame as the orientation change below.
        Invoke(nameof(TryToFreeResource), 0.5f);

        FullScreen.instance.ShowLandScapeLeft(true);
    }

    private int GetStickerTopicByStickerId(int stickerId)
    {
        // Linear scan that returns the first topic holding the id. For example, if sticker 7 sits
        // in topic 3, the result is 3. Null topics and empty sticker lists are skipped, and -1
        // means not found.
        foreach (var topic in APIRequest.instance.dataListStickerTopic)
            if (topic != null && topic.stickers != null && topic.stickers.Count > 0)
                foreach (var stk in topic.stickers)
                    if (stk.id == stickerId)
                        return topic.id;

        return -1;
    }

    public void TryToFreeResource()
    {
        Resources.UnloadUnusedAssets();
        // Besides unloading unreferenced assets, this empties Unity's downloaded-bundle cache, so
        // cached bundles must be fetched again later.
        Caching.ClearCache();
    }

    public void BackToHome()
    {
        DataManager.Instance.babilalaKeyBool.isClickReportFirst = false;
        DataManager.Instance.babilalaKeyBool.isIgnoreShowStickerFull = false;
        // The waiting indicator covers the half-second delay before the home scene loads.
        WaitingCycle.WaitingForResponse(Canvas2.transform);
        TaskUtil.Delay(this, () =>
        {
            DataManager.Instance.ResetDataHome();
            DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.NONE;
            Define.loadScene(Define.SCENE_HOME);
        }, 0.5f);
    }

    private void OnDestroy()
    {
        topicList.Clear();
        topicList = null;
        tetEventTopic.Clear();
        tetEventTopic = null;
        // Cleared so later callers see no instance instead of a destroyed one.
        instance = null;
    }

    public void OnClickStickerBtn()
    {
        SetBtnColor(1);
        ShowNormalStickerCollection();
    }

    public void OnClickAchievementBtn()
    {
    }

    public void OnClickTetHolidayBtn()
    {
        SetBtnColor(3);
        ShowTetSticker();
    }

    /// <summary>
    /// Only 1 (normal tab) and 3 (Tet tab) change the colours. Any other value, including the
    /// default 0, leaves both buttons as they are.
    /// </summary>
    private void SetBtnColor(int index = 0)
    {
        switch (index)
        {
            case 1:
                stickerBtn.GetComponent<Image>().color = activeColor;
                tetHolidayBtn.GetComponent<Image>().color = inactiveColor;
                break;
            case 3:
                stickerBtn.GetComponent<Image>().color = inactiveColor;
                tetHolidayBtn.GetComponent<Image>().color = activeColor;
                break;
        }
    }

    private void CheckShowTetEvent()
    {
        // The Tet tab is usable when either year is fully unlocked.
        if (APIRequest.instance.IsUnlockedAll2024Sticker() || APIRequest.instance.IsUnlockedAll2025Sticker())
        {
            tetHolidayBtn.interactable = true;
        }
        else
        {
            tetHolidayBtn.interactable = false;
        }
    }

    private void RegisterTetEventAction()
    {
        if (tetEventTopic != null && tetEventTopic.Count > 0)
        {
            foreach (var topic in tetEventTopic)
            {
                // Each Tet topic reports its year string back through ShowTetEventPanel when
                // activated.
                topic.RegisterAction(ShowTetEventPanel);
            }
        }
    }

    private void ShowNormalStickerCollection()
    {
        if (topicList.Count > 0)
        {
            foreach (var t in topicList)
            {
                t.gameObject.SetActive(true);
            }
        }

        if (tetEventTopic != null && tetEventTopic.Count > 0)
        {
            foreach (var t in tetEventTopic)
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    private void ShowTetSticker()
    {
        if (topicList.Count > 0)
        {
            foreach (var t in topicList)
            {
                t.gameObject.SetActive(false);
            }
        }

        if (tetEventTopic != null && tetEventTopic.Count > 0)
        {
            foreach (var t in tetEventTopic)
            {
                // Only fully unlocked years are switched on. Topics of locked years are not hidden
                // here and keep their current active state.
                if (TET2024.Equals(t.GetYear()) && APIRequest.instance.IsUnlockedAll2024Sticker())
                {
                    t.gameObject.SetActive(true);
                }

                if (TET2025.Equals(t.GetYear()) && APIRequest.instance.IsUnlockedAll2025Sticker())
                {
                    t.gameObject.SetActive(true);
                }
            }
        }
    }

    private async UniTaskVoid GetPosStickerTet2024()
        {
            // Both years go through the same request method and differ only in the setting key.
            var posString = await APIRequest.instance.TaskGetTet2024StickerPosition(
                            DataManager.Instance.babilalaKeyProfile.profileid,
                            DataManager.Instance.babilalaKeyProfile.token, EVENT2024_POSITION, "1");
            // An empty reply, a result code other than "1", or missing data leaves dataTet2024
            // unchanged, so it stays null if no earlier request succeeded.
            if (!string.IsNullOrEmpty(posString))
            {
                // Ignoring nulls and unknown members lets extra or empty fields in the reply
                // deserialize without throwing.
                var mJSONSerializerSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                var data = JsonConvert.DeserializeObject<DataGetUserSeting>(posString, mJSONSerializerSettings);
                if (data != null && "1".Equals(data.resultCode) && data.data != null)
                {
                    dataTet2024 = data.data;
                }
            }
        }

        private async UniTaskVoid GetPosStickerTet2025()
        {
            // Uses the same request as 2024 with the 2025 key, and the reply is parsed the same
            // way.
            var posString = await APIRequest.instance.TaskGetTet2024StickerPosition(
                            DataManager.Instance.babilalaKeyProfile.profileid,
                            DataManager.Instance.babilalaKeyProfile.token, EVENT2025_POSITION, "1");
            if (!string.IsNullOrEmpty(posString))
            {
                var mJSONSerializerSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                var data = JsonConvert.DeserializeObject<DataGetUserSeting>(posString, mJSONSerializerSettings);
                if (data != null && "1".Equals(data.resultCode) && data.data != null)
                {
                    dataTet2025 = data.data;
                }
            }
        }

    /// <summary>
    /// Both years share one detail panel. The year selects which profile sticker list and which
    /// position map are passed, and a year that is not fully unlocked opens nothing.
    /// </summary>
    private void ShowTetEventPanel(String mYearString)
    {
        if (TET2024.Equals(mYearString) && APIRequest.instance.IsUnlockedAll2024Sticker())
        {
            tet2024DetailPanel.InitTetEventDetail(mYearString,APIRequest.instance.profileUser.event_stickers_tet, dataTet2024);
        }

        if (TET2025.Equals(mYearString) && APIRequest.instance.IsUnlockedAll2025Sticker())
        {
            tet2024DetailPanel.InitTetEventDetail(mYearString,APIRequest.instance.profileUser.event_stickers_tet_2025, dataTet2025);
        }
    }

    /// <summary>
    /// Target of the referral screenshot in OnShare, cleared by OnResetReferral.
    /// </summary>
    [SerializeField] private ProceduralImage rawImgScreenshot;

    [Header("Referral")]
    [SerializeField] private GameObject objReferral;

    [SerializeField] private AudioClip clipCamera;
}

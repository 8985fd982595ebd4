/*
 * Runs a loading screen whose progress bar is simulated, then, once told the game resources are
 * ready, finishes the bar and reveals the MHBL button and the daily play counter. Start launches
 * FakeLoading, which steps the slider toward 0.99 while the owl and ship swap positions with
 * tweens and Spine animations. Another component sets isStartGetResourcesGame, and the next Update
 * launches doneLoading, which stops the simulation, tweens everything to full and hides the panel.
 * While the loading panel is visible, Update also shows a disconnect popup after every 30 offline
 * seconds. OnCheckPlayFree picks one of four popups from the daily game count and PlayerPrefs
 * flags.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class MarketGamesLoader : MonoBehaviour
{
    public PanelLoading panelLoading;
    public GameObject PanelPopUpPanelThongBao;
    public bool isStartGetResourcesGame;
    protected bool isLoadding1Lan = false;
    /// <summary>
    /// Handle from Start, kept so doneLoading can stop the simulation; when it is null, doneLoading
    /// only tweens the bar and fill to full.
    /// </summary>
    protected Coroutine cortinFakeLoading;
    protected Coroutine coroutineContinueWaiting;
    protected bool isSlowNetworkSpeed;
    protected bool isStopDownload;
    /// <summary>
    /// Offline seconds counted only while the loading panel is active. It is reset only when the
    /// popup fires, not when the connection returns, so separate offline stretches add up.
    /// </summary>
    protected float timerNetworkError;
    protected float timerLoading;
    protected float timerLoad99;
    /// <summary>
    /// Direction toggle for the next FakeLoading step: set to true when the owl heads to PointTo
    /// and the ship to PointFrom, and back to false for the reverse move.
    /// </summary>
    bool OwlVotLen = false;
    /// <summary>
    /// Applied to every tween toward PointTo, while curveLui is applied to every tween toward
    /// PointFrom.
    /// </summary>
    public AnimationCurve curveLen;
    public AnimationCurve curveLui;
    [SerializeField] GameObject btnMHBL;
    [SerializeField] private GameObject PanelOutOfPlayCategory;
    [SerializeField] private GameObject PanelEarnPlayCategory;
    [SerializeField] private GameObject PanelEarnEnoughCategory;
    [SerializeField] private GameObject PanelLoadingQuit;
    [SerializeField] private GameObject PanelEarnPlayMath;
    [SerializeField] GameObject parentGate;
    [SerializeField] GameObject _playTotal;
    [SerializeField] TextMeshProUGUI _numPlay;
    [SerializeField] Transform GameRoot;
    private void Start()
    {
        timerNetworkError = 0;
        timerLoading = 0f;
        timerLoad99 = 0f;
        // Only the fast mode (false) is started here; the slow mode continues from the slider's
        // current value and is not launched by this class.
        cortinFakeLoading = StartCoroutine(FakeLoading(false));
    }

    private void OnDestroy()
    {
        PanelLoadingQuit = null;
        PanelEarnPlayCategory = null;
        PanelEarnEnoughCategory = null;
        PanelOutOfPlayCategory = null;
    }

    public Transform getCanvasPopup()
    {
        return GameRoot;
    }

    public void ActiveLoadingQuit()
    {
        ShowLoading(true);
        btnMHBL.SetActive(false);
        // Clears the category config's isIgnoreShowPopupMHBL flag while the quit loading panel is
        // shown.
        DataManager.Instance.babilalaCategoryConfig.isIgnoreShowPopupMHBL = false;
    }

    public void ShowLoading(bool isShow)
    {
        if (PanelLoadingQuit)
        {
            PanelLoadingQuit.SetActive(isShow);
            // The button is hidden on both show and hide. It only comes back through ShowMHBL, and
            // after OnDestroy nulls the panel this method does nothing.
            btnMHBL.SetActive(false);
        }
    }
    void Update()
    {
        if (!CheckInternetConnection.CheckConnectionNow() && panelLoading.gameObject.activeSelf)
        {
            timerNetworkError += Time.deltaTime;
            if (timerNetworkError >= 30)
            {
                timerNetworkError = 0;
                ShowMessageLostInternetConnection();
            }
        }
        // One-shot trigger: clearing it in the same frame means each time another component sets
        // it, exactly one doneLoading starts.
        if (isStartGetResourcesGame)
        {
            isStartGetResourcesGame = false;
            StartCoroutine(doneLoading());
        }
        // Refreshed every frame from the slider, which is mid-tween, and floored, so a value of
        // 0.456 shows "Loading...45%".
        panelLoading.textLoading.text = "Loading..." + Mathf.Floor(panelLoading._slider.value * 100).ToString() + "%";
    }
    void UpdateNumPlay()
    {
        // Shows games left today over the daily maximum, for example "3/5".
        _numPlay.text = DataManager.Instance.babilalaCategoryConfig.categoryGamePerDay.ToString() + "/" + DataManager.Instance.babilalaCategoryConfig.getMaxGamePerDay().ToString();
    }
    /// <summary>
    /// Each loop step raises the target, starts 2.5 s tweens of slider and fill toward it, then
    /// plays one owl and ship swap. The loop ends once the target reaches 0.99, so the bar reaches
    /// 1 only through doneLoading.
    /// </summary>
    protected IEnumerator FakeLoading(bool isSlowNetworkSpeed)
    {
        float totalPhanTram;
        if (!isSlowNetworkSpeed)
        {
            totalPhanTram = 0f;
            while (totalPhanTram < 0.99f)
            {
                // Deactivating the object ends the coroutine for good, since nothing here restarts
                // it.
                if (!gameObject.activeInHierarchy)
                {
                    yield break;
                }
                // Three steps of 0.1, then steps of 0.01, give about 70 steps before 0.99.
                if (totalPhanTram < 0.3f)
                {
                    totalPhanTram += 0.1f;

                }
                else totalPhanTram += 0.01f;
                panelLoading._slider.DOValue(totalPhanTram, 2.5f);
                panelLoading.FillFake.GetComponent<Image>().DOFillAmount(totalPhanTram, 2.5f);

                // On the outward move the owl's "fly_2" starts 0.85 s after the tweens begin; on
                // the return move it starts at once. "fly_1" loops after each "fly_2" completes.
                if (!OwlVotLen)
                {
                    OwlVotLen = true;
                    panelLoading.Owl.transform.DOLocalMove(panelLoading.PointTo.localPosition, 2.5f).SetEase(curveLen);
                    panelLoading.PhiThuyen.transform.DOLocalMove(panelLoading.PointFrom.localPosition, 2.5f).SetEase(curveLui);
                    yield return new WaitForSeconds(0.85f);
                    TrackEntry trackEntry = panelLoading.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_2", false);
                    yield return new WaitForSpineAnimationComplete(trackEntry);
                    panelLoading.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_1", true);
                }
                else
                {
                    OwlVotLen = false;
                    panelLoading.Owl.transform.DOLocalMove(panelLoading.PointFrom.localPosition, 2.5f).SetEase(curveLui);
                    panelLoading.PhiThuyen.transform.DOLocalMove(panelLoading.PointTo.localPosition, 2.5f).SetEase(curveLen);
                    TrackEntry trackEntry = panelLoading.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_2", false);
                    yield return new WaitForSpineAnimationComplete(trackEntry);
                    panelLoading.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_1", true);
                }
                // The flag already reflects the move just made: an outward step waits 0.85 s more,
                // a return step waits 2.7 s.
                if (OwlVotLen)
                {
                    yield return new WaitForSeconds(0.85f);
                }
                else
                {
                    yield return new WaitForSeconds(2.7f);
                }

            }
        }
        else
        {
            // The slow mode resumes from wherever the bar is. From 0.5, steps of 0.004 need about
            // 123 iterations to reach 0.99.
            totalPhanTram = panelLoading._slider.value;
            while (totalPhanTram < 0.99f)
            {
                if (!gameObject.activeInHierarchy)
                {
                    yield break;
                }
                totalPhanTram += 0.004f;
                panelLoading._slider.DOValue(totalPhanTram, 2.5f);
                panelLoading.FillFake.GetComponent<Image>().DOFillAmount(totalPhanTram, 2.5f);
                if (!OwlVotLen)
                {
                    OwlVotLen = true;
                    panelLoading.Owl.transform.DOLocalMove(panelLoading.PointTo.localPosition, 2.5f).SetEase(curveLen);
                    panelLoading.PhiThuyen.transform.DOLocalMove(panelLoading.PointFrom.localPosition, 2.5f).SetEase(curveLui);
                    yield return new WaitForSeconds(0.85f);
                    TrackEntry trackEntry = panelLoading.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_2", false);
                    yield return new WaitForSpineAnimationComplete(trackEntry);
                    panelLoading.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_1", true);
                }
                else
                {
                    OwlVotLen = false;
                    panelLoading.Owl.transform.DOLocalMove(panelLoading.PointFrom.localPosition, 2.5f).SetEase(curveLui);
                    panelLoading.PhiThuyen.transform.DOLocalMove(panelLoading.PointTo.localPosition, 2.5f).SetEase(curveLen);
                    TrackEntry trackEntry = panelLoading.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_2", false);
                    yield return new WaitForSpineAnimationComplete(trackEntry);
                    panelLoading.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_1", true);
                }
                if (OwlVotLen)
                {
                    yield return new WaitForSeconds(0.85f);
                }
                else
                {
                    yield return new WaitForSeconds(2.7f);
                }
            }
        }
    }
    /// <summary>
    /// The 0.3 s delay runs before anything is stopped, so the simulated progress can still advance
    /// a little after the trigger.
    /// </summary>
    IEnumerator doneLoading()
    {
        yield return new WaitForSeconds(0.3f);
        if (cortinFakeLoading != null)
        {
            // Existing 2.5 s tweens are killed first so they cannot keep driving the slider, fill
            // and sprites against the new 1 s tweens.
            DOTween.Kill(panelLoading.Owl.transform);
            DOTween.Kill(panelLoading.PhiThuyen.transform);
            DOTween.Kill(panelLoading._slider);
            DOTween.Kill(panelLoading.FillFake.GetComponent<Image>());
            StopCoroutine(cortinFakeLoading);
            panelLoading._slider.DOValue(1, 1f).OnComplete(() => { });
            panelLoading.FillFake.GetComponent<Image>().DOFillAmount(1, 1f);
            // This reads the slider before the new tween has moved it, so it shows the current
            // percentage; Update overwrites the text every frame anyway.
            panelLoading.textLoading.text = "Loading..." + ((int)(panelLoading._slider.value * 100)).ToString() + "%";
            // Absolute x tells which sprite is farther from the centre. For owl x = -120 and ship
            // x = 40, 120 > 40, so the owl returns to PointFrom and the ship goes to PointTo.
            float shipX = panelLoading.PhiThuyen.transform.localPosition.x;
            if (shipX < 0)
            {
                shipX *= -1;
            }
            float owlX = panelLoading.Owl.transform.localPosition.x;
            if (owlX < 0)
            {
                owlX *= -1;
            }
            if (owlX > shipX)
            {
                panelLoading.Owl.transform.DOLocalMove(panelLoading.PointFrom.localPosition, 1f).SetEase(curveLui);
                panelLoading.PhiThuyen.transform.DOLocalMove(panelLoading.PointTo.localPosition, 1f).SetEase(curveLen);
            }
            else
            {
                panelLoading.Owl.transform.DOLocalMove(panelLoading.PointTo.localPosition, 1f).SetEase(curveLen);
                panelLoading.PhiThuyen.transform.DOLocalMove(panelLoading.PointFrom.localPosition, 1f).SetEase(curveLui);
            }

        }
        else
        {
            panelLoading._slider.DOValue(1, 1f).OnComplete(() => { });
            panelLoading.FillFake.GetComponent<Image>().DOFillAmount(1, 1f);
        }
        // 1.5 s covers the 1 s finishing tweens before the panel is hidden.
        yield return new WaitForSeconds(1.5f);
        panelLoading.gameObject.SetActive(false);
        CheckShowMHBL();
        SetActiveNumPlay(true);
    }
    public void CheckShowMHBL()
    {
        // VIP users never see the button; all others go through the extra checks in ShowMHBL.
        if (Define.isUserVip())
        {
            ShowMHBL(false);
            return;
        }
        ShowMHBL(true);
    }
    public void ShowMHBL(bool _isShow)
    {
        if (btnMHBL == null)
        {
            return;
        }
        // The button is also forced off for non-VIP users on the newer profile version already
        // registered for MHBL, and, failing that, when the math config turns English off for VIP
        // math. Otherwise _isShow decides.
        if (NonVipInstall.isNone() && !Define.isUserVip() && APIRequest.instance.profileUser.is_new_version_over2024 && APIRequest.instance.IsRegisteredMHBL())
        {
            btnMHBL.SetActive(false);
            return;
        }
        else
        {
            if (DataManager.Instance.babilalaMathConfig.isOffEnglishForVipMath())
            {
                btnMHBL.SetActive(false);
                return;
            }
        }
        btnMHBL.SetActive(_isShow);
    }
    public void OnClickMHBL()
    {
        // During a flash sale the click either opens the parent gate (child index 1) or shows a
        // waiting indicator and moves to MHBL after 0.5 s. Both paths skip the analytics below.
        if (FlashSale.isFlashSale())
        {
            DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.SUPPERMARKET;
            FlashSale.channel = FLASH_SALE_CHANNEL.GiftBoxSuperMarket4;
            if (FlashSale.IS_ON_PARENTGATE_FLASHSALE)
            {
                GameObject gate = Instantiate(parentGate, GameRoot.transform);
                gate.GetComponent<PanelBoMe>().indexChild = 1;
            }
            else
            {
                WaitingCycle.WaitingForResponse(GameRoot);
                TaskUtil.Delay(this, () => FlashSale.MoveMHBL(), 0.5f);
            }

            return;
        }

        UsingFirebaseAnalytic.instance.TrackingOnClickMHBLSupperMarketCategory();
        UsingFirebaseAnalytic.instance.SetSourceRegisterResult(REGISTER_RESULT_SOURCE.Category_GiftBox);
        UsingFirebaseAnalytic.instance.SetSourceCategoryDetails(REGISTER_CATEGORY_DETAILS.SupperMarket);
        DataManager.Instance.babilalaState.channelInfoParent = CHANNEL_INFO_PARENT.Category_GiftBox;
        DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.SUPPERMARKET;

        // The rest of the flow belongs to a SupermarketLobyGame found in the scene; if none
        // exists, the click only records the tracking and channel state above.
        FindObjectOfType<SupermarketLobyGame>()?.OnClickMHBL();
    }
    public void SetActiveNumPlay(bool isActive)
    {
        _playTotal.SetActive(isActive);
        if (isActive)
        {
            UpdateNumPlay();
        }
    }
    /// <summary>
    /// Non-VIP-math users: zero games left shows the out-of-plays popup, a learned flag equal to NO
    /// shows earn-play, otherwise earn-enough. VIP-math users get an extra earn-play-math popup
    /// when the daily math gift flag is NO.
    /// </summary>
    public void OnCheckPlayFree()
    {
        string hasLearnedADay;
        if (!Define.isUserVipMath())
        {
            hasLearnedADay = PlayerPrefs.GetString(DataInfo.KEY_HAS_LEARNED_A_DAY);
            if (DataManager.Instance.babilalaCategoryConfig.categoryGamePerDay == 0)
            {
                ShowPanelOutOfFreeCategory();
            }
            else if (hasLearnedADay.Equals(DataInfo.NO))
            {
                ShowPanelEarnPlayCategory();
            }
            else
            {
                ShowPanelEarnEnoughCategory();
            }
        }
        else
        {
            hasLearnedADay = PlayerPrefs.GetString(DataInfo.KEY_HAS_LEARNED_A_DAY);
            // A missing key reads as DataInfo.NO here, so a user with no stored value gets the
            // math popup.
            string showGiftMath =PlayerPrefs.GetString(DataInfo.KEY_SHOW_GIFT_DAILY_MATH_LESSON_CONTENT_LIMIT, DataInfo.NO);
            if (DataManager.Instance.babilalaCategoryConfig.categoryGamePerDay == 0)
            {
                showGiftMath.Equals(DataInfo.NO);
                ShowPanelOutOfFreeCategory();
            }
            else if (hasLearnedADay.Equals(DataInfo.NO))
            {
                ShowPanelEarnPlayCategory();
            }
            else if (showGiftMath.Equals(DataInfo.NO))
            {
                ShowPanelEarnPlayMath();
            }
            else
            {
                ShowPanelEarnEnoughCategory();
            }
        }
    }

    /// <summary>
    /// hien thi popup thong bao khong co internet
    /// </summary>
    private void ShowMessageLostInternetConnection()
    {
        // Requires an object tagged "PopupRoot" in the scene; the popup is moved last among its
        // siblings so it draws on top.
        var popup = Instantiate(PanelPopUpPanelThongBao, GameObject.FindGameObjectWithTag("PopupRoot").transform).transform;
        popup.SetAsLastSibling();
        var popupComp = popup.GetComponent<PanelPopUpThongBaoUnLock>();
        popupComp.ShowPopupDisconnectNetwork();
        // Used only when ShowPopupDisconnectNetwork left the first text blank or whitespace.
        if (popupComp.textPopUp1.text.Trim().Equals(string.Empty))
            popupComp.textPopUp1.text = "Download failed.";
    }

    /// <summary>
    /// Every Show* popup is created under GameRoot with scale and rotation reset to identity, so
    /// the parent's transform does not distort it. A new instance is created on every call.
    /// </summary>
    public void ShowPanelOutOfFreeCategory()
    {
        var popup = Instantiate(PanelOutOfPlayCategory, GameRoot.transform);
        popup.transform.localScale = Vector3.one;
        popup.transform.localRotation = Quaternion.identity;
    }
    public void ShowPanelEarnPlayCategory()
    {
        var popup = Instantiate(PanelEarnPlayCategory, GameRoot.transform);
        popup.transform.localScale = Vector3.one;
        popup.transform.localRotation = Quaternion.identity;
    }
    public void ShowPanelEarnPlayMath()
    {
        var popup = Instantiate(PanelEarnPlayMath, GameRoot.transform);
        popup.transform.localScale = Vector3.one;
        popup.transform.localRotation = Quaternion.identity;
    }
    public void ShowPanelEarnEnoughCategory()
    {
        var popup = Instantiate(PanelEarnEnoughCategory, GameRoot.transform);
        popup.transform.localScale = Vector3.one;
        popup.transform.localRotation = Quaternion.identity;
    }
}

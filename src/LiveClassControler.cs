/*
 * Plays a scheduled live-class video and drives the mini-games, ranking panels, reactions and
 * promotional panel around it. Start launches StartGameLiveClass, which tries a primary and then a
 * backup video URL, seeks to the server's playing time and builds parallel lists of game objects
 * with their appearance and ranking seconds. Repeating invokes then poll each second or two. They
 * show a game or ranking panel when the video reaches a scheduled second, check connectivity,
 * fetch reactions and open the VAS panel. Update samples vp.time to detect stalls and counts down
 * the game progress bar. A stall leads to up to two reloads on fresh player instances before an
 * error popup, and when the video ends a cup panel reflects the average score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Benefit;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Game_1_Demo;
using MiniGameFrameWork;
using ReferralSocial;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class LiveClassControler : MonoBehaviour
{
    /// <summary>
    /// These three lists are filled together in StartGameLiveClass, so index i of each refers to
    /// the same game. The times are whole video seconds and are compared against (int)vp.time.
    /// </summary>
    public List<int> listAppearanceTime = new();
    public List<int> listRankingTime = new();
    public List<GameObject> listGame = new();

    public GameObject EffectHoa;
    public GameObject ItemLike;

    public GameObject ParentItemLike;
    public GameObject ParentUI;
    public GameObject TopScore;

    public Image[] ListImgTopScore;

    public GameObject VideoLiveClassParent;

    public GameObject PanelXepHangPrefab;

    public GameObject Video;

    public GameObject listGameObject;

    public GameObject popupErrorInternet;
    public GameObject mPopupFakeServerError;
    /// <summary>
    /// Gates the stall check, the time label and the game/ranking poll. It stays false until
    /// preparation succeeds, during a reload, and after the video ends.
    /// </summary>
    private bool isVideoReady = false;
    /// <summary>
    /// Set only when the first preparation fails, so OnClickErrorInternetPopup logs its confirm
    /// event only for that startup failure.
    /// </summary>
    private bool isShowErrorConnectServerWhenStart = false;
    /// <summary>
    /// Cancels the awaited preparation in StartGameLiveClass when the object is destroyed or the
    /// app quits.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;

    /// <summary>
    /// Instance of the Video prefab. Child 0 holds the VideoPlayer and RawImage, child 1 a Button,
    /// and child 2 a cover image. vp always points at the player of the current instance and is
    /// reassigned on every reload.
    /// </summary>
    private GameObject VideoLiveClass;
    private VideoPlayer vp;

    public AudioClip GoodJob;
    public AudioClip Perfect;
    public AudioClip Excelient;

    public GameObject btnPause;
    public GameObject TitlePause;
    public Text TextTitleLiveClass;

    public Text TextTime;
    public GameObject AvataUser;
    public Text textNumberOfFlower;
    private int numberOfFlower;

    public GameObject Progress;
    private double maxTimeVideo = 0;
    private float timeLeft = 10f;
    public Tween[] tweenCountDown = new Tween[2];

    public GameObject ImgLive;

    public GameObject PanelFinalLiveClass;

    public GameObject panelVAS;
    /// <summary>
    /// Sum of uploaded per-game scores and the number of games uploaded. AddPanelFinalLiveClass
    /// divides the first by the second to pick the final cup.
    /// </summary>
    private float scoreLiveClass = 0;
    private float numberGameLiveClass = 0;
    public GameObject mLoadingIcon;
    public GameObject mLoadingTxt;
    public GameObject mShadowBGVid;
    public GameObject Canvas2;
    /// <summary>
    /// Armed once in StartGameLiveClass and cleared by IsShowVASPanel when it opens the panel, so
    /// the panel appears at most once.
    /// </summary>
    private bool showVASPanel = false;
    /// <summary>
    /// Reload attempts for the current stall: 1 uses videoPath, 2 uses videoPath2, and 3 shows the
    /// error popup. It is reset to 0 when a reload prepares.
    /// </summary>
    private int mNumOfTryReloadWhilePlaying;
    /// <summary>
    /// The stalled instance, kept on screen while its replacement prepares.
    /// </summary>
    private GameObject oldLiveClassObj;
    /// <summary>
    /// While set, Update skips stall sampling so the reload in progress is not itself treated as a
    /// stall.
    /// </summary>
    private bool mIsTryingReloadVid;
    /// <summary>
    /// Seconds between two samples of vp.time in Update.
    /// </summary>
    private double mTimeToCheckVideo = 2.5;

    [Header("Referral")]
    [SerializeField] UnityEngine.UI.ProceduralImage.ProceduralImage rawImgScreenshot;
    [SerializeField] GameObject objReferLogo, objReferCamera, objReferQR, objReferral, objTitlePause, btnBack;
    [SerializeField] AudioClip clipCamera;

    /// <summary>
    /// Presses of the flower button within 0.5 s of the last accepted press are ignored. The check
    /// uses unscaled time, so it does not depend on Time.timeScale.
    /// </summary>
    private float m_PressDelay = 0.5f;
    private float m_LastPressTime;

    private void Start()
    {
        mLoadingIcon.SetActive(false);
        _cancellationTokenSource = new CancellationTokenSource();
        StartGameLiveClass().Forget();
        InvokeRepeating("ShowErrorInternet", 1, 2);
        InvokeRepeating("GetReactInfo", 10, 10);
        InvokeRepeating("ShowGameOrRanking", 1, 1);
        InvokeRepeating("IsShowVASPanel", 1, 1);
        // StartGameLiveClass runs synchronously up to its first await, and vp is assigned before
        // that point, so vp is already set when this handler is attached.
        if (vp)
        {
            vp.errorReceived += VideoEventCB;
        }

        Progress.SetActive(false);
        mLoadingTxt.GetComponent<TextMeshProUGUI>().text = "Đang kết nối lại. Vui lòng chờ...";

        // The camera button shows only when sharing is on, the class is not live, the user is VIP
        // and the summer-package flag is off. StartGameLiveClass evaluates this again after it
        // sets that flag.
        objReferCamera?.SetActive(Referral.IS_ON_SHARE_LIVECLASS &&
                                    !Referral.isLiveClassLive &&
                                    Define.isUserVip() &&
                                    !Referral.isLiveClassPackageSummer2024);
        Referral.sourceLiveClass = SOURCE_REFERRAL_LIVECLASS.View_LiveClass;
        Referral.Tracking_Referral_LiveClass_View();
    }

    public void OnTakeScreenshot()
    {
        Referral.sourceLiveClass = SOURCE_REFERRAL_LIVECLASS.Screenshot_LiveClass;
        Referral.Tracking_Referral_LiveClass_Click();

        Referral.sourceAll = SOURCE_REFERRAL_ALL.Screenshot;
        Referral.Tracking_Referral_All_Click();
        Referral.isStartingShare = true;
        Referral.sourceShare = SHARE_SOURCE.LIVECLASS;

        // The video is paused and the QR code and logo are shown before the capture so they appear
        // in the shot. Setting Referral.isStartingShare makes Update skip its stall check, so the
        // paused video is not treated as stuck.
        vp.Pause();
        btnBack?.SetActive(false);
        objReferQR?.SetActive(true);
        objReferLogo?.SetActive(true);
        objReferCamera?.SetActive(false);
        TitlePause.SetActive(false);

        SoundManager.instance.fxSource.clip = clipCamera;
        SoundManager.instance.fxSource.Play();

        Referral.TakeScreenshot(rawImgScreenshot, objReferral);

        //UI
        TaskUtil.Delay(this, () =>
        {
            btnBack?.SetActive(true);
            objReferQR?.SetActive(false);
            objReferLogo.SetActive(false);
            objReferCamera.SetActive(true);
        }, 0.5f);
    }

    public void OnResetReferral()
    {
        rawImgScreenshot.sprite = null;
    }

    /// <summary>
    /// Polled every second. A game is shown when its appearance second is reached while its ranking
    /// second is still ahead. For example, with appearance [30] and ranking [60], the game shows at
    /// 30 s and the ranking panel at 60 s. Each index moves forward once its entry fires, so each
    /// entry is handled once.
    /// </summary>
    private void ShowGameOrRanking()
    {
        if (isVideoReady)
        {
            if (mStepGameIndex < listAppearanceTime.Count && listAppearanceTime[mStepGameIndex] <= (int)vp.time)
            {
                // The game index moves first and the rank index follows, so mStepRankIndex names
                // the ranking mark of the game about to show. If that mark has already passed, the
                // game's window is over and the else branch runs instead.
                if (vp.time < listRankingTime[mStepRankIndex])
                {
                    LiveClassController.scroreLiveClass = 0;
                    LiveClassController.GameIdLiveClass = 0;
                    listGame[mStepGameIndex].SetActive(true);

                    // Game-type components set the progress-bar length: 10 s for these and
                    // EduMiniGame, 13 s for the speech game. ActiveProcess restarts the bar for
                    // each match.
                    if (listGame[mStepGameIndex].gameObject.GetComponent<Game_1_Demo.BindingDatasGame1>() != null) // Khai bao game 1
                    {
                        mProcessIsShowing = true;
                        ActiveProcess(true, 10);
                    }

                    // The speech-game component is looked up on the first child, so each game
                    // object needs at least one child.
                    if (listGame[mStepGameIndex].gameObject.transform.GetChild(0).GetComponent<GameSpeechController>() != null) // Khai bao game Speak
                    {
                        mProcessIsShowing = true;
                        ActiveProcess(true, 13);
                    }

                    //tắt hướng dẫn của ISpeak
                    GameISpeakManager iSpeakManager = listGame[mStepGameIndex].gameObject.GetComponent<GameISpeakManager>();
                    if (iSpeakManager != null)
                    {
                        iSpeakManager.isShowGuide = false;
                    }

                    // For an EduMiniGame, its time limit is set to the same 10 s as the bar. This
                    // branch is the only place in this file that sets isShowEffectStar to true.
                    // AddPanelRanking checks that flag before showing stars and uploading the
                    // score, and clears it when done.
                    EduMiniGame miniGame = listGame[mStepGameIndex].gameObject.GetComponent<EduMiniGame>();
                    if (miniGame != null)
                    {
                        mProcessIsShowing = true;
                        ActiveProcess(true, 10);

                        miniGame.mLimitTime = 10;
                        miniGame.mStartShowCountdownTime = 999;
                        LiveClassController.GameIdLiveClass = miniGame.GetGameID();
                        DataManager.Instance.babilalaKeyBool.isShowEffectStar = true;
                        miniGame.StartIntro();
                    }
                    mStepGameIndex += 1;
                }
                else
                {
                    // Hides the games up to the current index and moves on. The clamp keeps the
                    // index at Count-1 at most; with 3 games, an index of 2 stays 2. The return
                    // skips the ranking check for this tick.
                    int gameActiveCount = listGame.Count;
                    for (int i = 0; i <= mStepGameIndex; i++)
                    {
                        if (mStepGameIndex < gameActiveCount)
                        {
                            listGame[i].SetActive(false);
                        }

                    }
                    mStepGameIndex += 1;
                    mStepGameIndex = Mathf.Clamp(mStepGameIndex, 0, gameActiveCount - 1);
                    return;
                }
            }
            // The ranking check runs on its own index, so each ranking second opens one panel once
            // the video passes it.
            if (mStepRankIndex < listRankingTime.Count && listRankingTime[mStepRankIndex] <= (int)vp.time && LiveClassController.GameIdLiveClass.ToString() != "")
            {
                StartCoroutine(AddPanelRanking());
                mStepRankIndex += 1;
            }
        }
    }

    private void IsShowVASPanel()
    {
        if (showVASPanel)
        {
            // The match is exact on whole seconds. A jump across the commercial second, such as a
            // resume seek or a reload seek, passes it without opening the panel.
            if (APIRequest.instance.dataGameLiveClass.data.info.startTimeCommercial == (int)vp.time)
            {
                showVASPanel = false;
                InitVASPanel();
            }
        }
    }

    void InitVASPanel()
    {
        var panel = Instantiate(panelVAS, ParentUI.transform);
        panel.GetComponent<PanelRegisterVAS>().Init(true);
    }

    //Debug Error Video
    public void VideoEventCB(VideoPlayer source, string message)
    {
        Debug.Log("LiveClass log: Video get error: " + message);
    }

    /// <summary>
    /// Polled every 2 s. An open internet popup also blocks the stall check in Update and the
    /// reload path in OnVideoStucked.
    /// </summary>
    void ShowErrorInternet()
    {
        if (!CheckInternetConnection.CheckConnectionNow())
        {
            popupErrorInternet.SetActive(true);
            vp.Stop();
        }
    }

    //typePopup = 1: Error server
    public void OnClickErrorInternetPopup(int typePopup)
    {
        // Whatever the popup type, the click returns to the home scene; type 1 only adds the
        // analytics event.
        if (typePopup == 1 && isShowErrorConnectServerWhenStart)
        {
            UsingFirebaseAnalytic.instance.ClickConfirm_FromPopupErrorsLiveClass();
        }
        Define.loadScene(Define.SCENE_HOME);
    }

    /// <summary>
    /// mPreviousVidTime is the last sampled time that changed, and mIsVideoStuck keeps a second 6 s
    /// check from being scheduled while one is pending.
    /// </summary>
    private double mPreviousVidTime;
    private double mCheckVidTimer = 0;
    private bool mIsVideoStuck;

    /// <summary>
    /// While set, Update counts the progress bar down each frame.
    /// </summary>
    private bool mProcessIsShowing;
    private int mStepGameIndex = 0;
    private int mStepRankIndex = 0;

    private void Update()
    {
        if (Referral.IS_ON_SHARE_LIVECLASS && Referral.isStartingShare)
            return;

        // Every 2.5 s the current time is compared with the last sample. For example, a time of
        // 100.0 at one sample and 100.0 again 2.5 s later marks a stall. That records the stall
        // moment and position, shows the loading UI and schedules a confirmation 6 s later.
        if (isVideoReady && !popupErrorInternet.activeSelf && !mIsTryingReloadVid)
        {
            mCheckVidTimer += Time.deltaTime;
            if (mCheckVidTimer >= mTimeToCheckVideo)
            {
                mCheckVidTimer = 0;
                if (vp.time == mPreviousVidTime)
                {
                    if (!mIsVideoStuck)
                    {
                        mTimeVideoStuck = DateTime.Now;
                        mCurrentVideoTime = vp.time;
                        mIsVideoStuck = true;
                        mLoadingIcon.SetActive(true);
                        mLoadingTxt.SetActive(true);
                        Invoke(nameof(CheckVideoStuckAndShowPopup), 6);
                    }
                }
                else
                {
                    mPreviousVidTime = vp.time;
                    mLoadingIcon.SetActive(false);
                    mLoadingTxt.SetActive(false);
                }
            }
        }

        if (isVideoReady)
        {
            // Formats the current position as mm:ss each frame.
            TextTime.text = GetTimeMoveStr(vp.time);
        }

        if (mProcessIsShowing)
        {
            // The bar value is read from slider 0, reduced by the frame time and clamped to 0..20,
            // then written to both sliders. When it reaches 0 the bar is hidden, so a 10 s bar
            // disappears after about 10 s.
            var timerValue = Progress.transform.GetChild(0).GetComponent<Slider>().value;
            timerValue -= Time.deltaTime;
            timerValue = Mathf.Clamp(timerValue, 0, 20);
            if (timerValue == 0)
            {
                ActiveProcess(false, 0);
                mProcessIsShowing = false;
            }
            else
            {
                Progress.transform.GetChild(0).GetComponent<Slider>().value = timerValue;
                Progress.transform.GetChild(1).GetComponent<Slider>().value = timerValue;
            }
        }
    }

    private void CheckVideoStuckAndShowPopup()
    {
        // Cleared first so a later stall can schedule its own check. If the time has moved during
        // the 6 s, the stall is dropped and only the loading UI is hidden.
        mIsVideoStuck = false;
        if (vp.time == mPreviousVidTime && !popupErrorInternet.activeSelf)
        {
            vp.Stop();
            OnVideoStucked();
        }
        else
        {
            mLoadingIcon.SetActive(false);
            mLoadingTxt.SetActive(false);
        }
    }

    private void ActiveProcess(bool isActive, float totalTime)
    {
        // Both sliders always share the same max and value. A call with (false, 0) hides the bar.
        Progress.SetActive(isActive);
        Progress.transform.GetChild(0).GetComponent<Slider>().maxValue = totalTime;
        Progress.transform.GetChild(0).GetComponent<Slider>().value = totalTime;
        Progress.transform.GetChild(1).GetComponent<Slider>().maxValue = totalTime;
        Progress.transform.GetChild(1).GetComponent<Slider>().value = totalTime;
    }

    /// <summary>
    /// timePause and videoTime capture the moment of an app pause. mTimeVideoStuck and
    /// mCurrentVideoTime capture the moment a stall was first noticed, which a reload uses to seek.
    /// </summary>
    private DateTime timePause;
    private DateTime timeCurrent;
    private DateTime mTimeVideoStuck;
    private double videoTime;
    private double mCurrentVideoTime;

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            timePause = System.DateTime.Now;
            videoTime = vp.time;
        }
        else
        {
            // On resume the video is moved forward by the wall-clock time away, keeping it aligned
            // with the live schedule. For example, paused at 120 s and away for 30 s gives a seek
            // to 150 s. The bar loses the same 30 s; if it hits 0, Update hides it on the next
            // frame.
            timeCurrent = System.DateTime.Now;
            TimeSpan timeDelta = timeCurrent - timePause;
            float totalTimeDelta = (float)timeDelta.TotalSeconds;
            vp.time = videoTime + totalTimeDelta;
            if (mProcessIsShowing)
            {
                var timerValue = Progress.transform.GetChild(0).GetComponent<Slider>().value;
                timerValue -= totalTimeDelta;
                timerValue = Mathf.Clamp(timerValue, 0, 20);

                Progress.transform.GetChild(0).GetComponent<Slider>().value = timerValue;
                Progress.transform.GetChild(1).GetComponent<Slider>().value = timerValue;
            }

            // Both indices are recomputed from the new position, pointing one past the last entry
            // already passed; past the last entry they equal the list's count, so nothing is shown
            // again.
            var lastGameIndex = listAppearanceTime.Count - 1;
            // The search runs from the end, so the first hit is the latest entry passed. For
            // example, appearance [30, 90, 200] and a resume at 150 s give an index of 2. If no
            // entry has been passed, the index keeps its previous value.
            for (var i = lastGameIndex; i >= 0; i--)
            {
                if (videoTime + totalTimeDelta > listAppearanceTime[i])
                {
                    mStepGameIndex = i + 1;
                    mStepGameIndex = Mathf.Clamp(mStepGameIndex, 0, lastGameIndex + 1);
                    break;
                }
            }

            var lastRankingIndex = listRankingTime.Count - 1;
            for (var i = lastRankingIndex; i >= 0; i--)
            {
                if (videoTime + totalTimeDelta > listRankingTime[i])
                {
                    mStepRankIndex = i + 1;
                    mStepRankIndex = Mathf.Clamp(mStepRankIndex, 0, lastRankingIndex + 1);
                    break;
                }
            }

            //Hide game cũ nếu đã qua phần phát game
            for (var i = 0; i < mStepRankIndex; i++)
            {
                // Uses the ranking index, so every game whose ranking second is behind the new
                // position is hidden.
                listGame[i].SetActive(false);
            }
        }
    }

    public void OnClickButtonTangHoa()
    {
        if (m_LastPressTime + m_PressDelay > Time.unscaledTime) return;
        m_LastPressTime = Time.unscaledTime;

        StartCoroutine(DelayTimeTangHoa());
    }

    IEnumerator DelayTimeTangHoa()
    {
        // The react request and flower effect start immediately, without waiting for the request
        // to finish.
        StartCoroutine(APIRequest.instance.ApiPushReact(DataManager.Instance.babilalaKeyProfile.token, DataManager.Instance.babilalaKeyBool.isBuildAndroidNative_IOS, DataManager.Instance.babilalaKeyProfile.profileid, LiveClassController.mIdTopicLiveClass));
        Instantiate(EffectHoa, gameObject.transform);
        yield return new WaitForSeconds(0.5f);
    }

    public void OnClickItemVote()
    {
        Instantiate(ItemLike, ParentItemLike.transform);
    }

    IEnumerator AddPanelRanking()
    {
        // Runs in stages: optional star praise and score upload, a ranking request, then about 3.5
        // s later the ranking list, and 2 s after that the top-score strip.
        var PanelXepHang = Instantiate(PanelXepHangPrefab, ParentUI.transform);
        if (DataManager.Instance.babilalaKeyBool.isShowEffectStar)
        {
            PanelXepHang.GetComponent<PanelXepHangLiveClass>().step1.SetActive(true);
            //up điểm
            if (LiveClassController.GameIdLiveClass != 0)
            {
                // The score is added and the game counted only when a game id was set, so games
                // without one do not affect the final average.
                scoreLiveClass += LiveClassController.scroreLiveClass;
                numberGameLiveClass++;
                StartCoroutine(APIRequest.instance.ApiUpPointLiveClass(
                    DataManager.Instance.babilalaKeyProfile.profileid,
                    DataManager.Instance.babilalaKeyProfile.userId,
                    DataManager.Instance.babilalaKeyProfile.token, LiveClassController.mIdTopicLiveClass,
                    LiveClassController.GameIdLiveClass.ToString(),
                    LiveClassController.scroreLiveClass.ToString(),
                    LiveClassController.timeLiveClass.ToString(),
                    EndUpPoint));
                if (!DataManager.Instance.babilalaKeyBool.isBuildAndroidNative_IOS)
                {
                    UsingFirebaseAnalytic.instance.UpPointLiveClass(LiveClassController.scroreLiveClass.ToString());
                }
            }

            // Score bands choose the praise and star count. Below 30 gives one star, 30 to 69
            // gives two, and 70 or more gives three. For example, 45 selects sprite 1, the Perfect
            // clip and two stars 0.8 s apart.
            if (LiveClassController.scroreLiveClass < 30)
            {
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ImgKhen.sprite = PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSpriteKhen[0];
                SoundManager.instance.fxSource.clip = GoodJob;
                SoundManager.instance.fxSource.Play();
                yield return new WaitForSeconds(0.8f);
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSao[0].transform.GetChild(0).gameObject.SetActive(true);
                yield return new WaitForSeconds(0.5f);
            }
            else if (30 <= LiveClassController.scroreLiveClass && LiveClassController.scroreLiveClass < 70)
            {
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ImgKhen.sprite = PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSpriteKhen[1];
                SoundManager.instance.fxSource.clip = Perfect;
                SoundManager.instance.fxSource.Play();
                yield return new WaitForSeconds(0.8f);
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSao[0].transform.GetChild(0).gameObject.SetActive(true);
                yield return new WaitForSeconds(0.8f);
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSao[1].transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ImgKhen.sprite = PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSpriteKhen[2];
                SoundManager.instance.fxSource.clip = Excelient;
                SoundManager.instance.fxSource.Play();
                yield return new WaitForSeconds(0.8f);
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSao[0].transform.GetChild(0).gameObject.SetActive(true);
                yield return new WaitForSeconds(0.8f);
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSao[1].transform.GetChild(0).gameObject.SetActive(true);
                yield return new WaitForSeconds(0.8f);
                PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListSao[2].transform.GetChild(0).gameObject.SetActive(true);
            }
        }
        //Lấy Ranking
        StartCoroutine(APIRequest.instance.ApiGetRankingGameLiveClass(LiveClassController.mIdTopicLiveClass, LiveClassController.GameIdLiveClass.ToString(), DataManager.Instance.babilalaKeyProfile.profileid, CallbackApiGetRankingLiveClass));
        // The list below reads rankingLiveClass after this fixed wait instead of from the
        // callback, so it shows whatever data is present by then.
        yield return new WaitForSeconds(3f);
        PanelXepHang.GetComponent<PanelXepHangLiveClass>().step1.SetActive(false);

        //tắt game
        foreach (Transform child in listGameObject.transform)
        {
            child.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);
        PanelXepHang.GetComponent<PanelXepHangLiveClass>().step2.SetActive(true);

        //Show Ranking
        for (int i = 0; i < APIRequest.instance.rankingLiveClass.data.Count; i++)
        {
            // ListImgAvata and listTextName need at least as many entries as the ranking data.
            if (APIRequest.instance.rankingLiveClass.data[i].image != null)
            {
                Define.LoadImage(APIRequest.instance.rankingLiveClass.data[i].image, PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListImgAvata[i]);
            }
            PanelXepHang.GetComponent<PanelXepHangLiveClass>().listTextName[i].text = APIRequest.instance.rankingLiveClass.data[i].name;
        }

        //Đẩy lên Topscore
        yield return new WaitForSeconds(2f);

        // Copies avatars by index, so ListImgTopScore must be at least as long as the panel's
        // avatar array.
        for (int j = 0; j < PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListImgAvata.Length; j++)
        {
            ListImgTopScore[j].GetComponent<Image>().sprite = PanelXepHang.GetComponent<PanelXepHangLiveClass>().ListImgAvata[j].GetComponent<Image>().sprite;
        }
        TopScore.SetActive(true);
        DataManager.Instance.babilalaKeyBool.isShowEffectStar = false;
    }

    void EndUpPoint(bool result, string message)
    {
    }

    void CallbackApiGetRankingLiveClass(bool isSuccess)
    {
        if (isSuccess)
        {
            // On success, each avatar is saved under a path built by appending its image string to
            // persistentDataPath.
            for (int i = 0; i < APIRequest.instance.rankingLiveClass.data.Count; i++)
            {
                Define.DownloadImage(APIRequest.instance.rankingLiveClass.data[i].image, Application.persistentDataPath + APIRequest.instance.rankingLiveClass.data[i].image, null);
            }
        }
    }


    private void OnDestroy()
    {
        // CancelInvoke stops all four repeating polls started in Start.
        UseCancellationTokenSource();
        CancelInvoke();
    }

    private void OnApplicationQuit()
    {
        UseCancellationTokenSource();
    }

    private void UseCancellationTokenSource()
    {
        // Cancel and Dispose run only while cancellation is not yet requested, so the calls from
        // OnApplicationQuit and OnDestroy dispose the source once.
        if (!_cancellationTokenSource.IsCancellationRequested)
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
        }
    }

    async UniTaskVoid StartGameLiveClass()
    {
        btnPause.SetActive(false);
        // Clearing reactInfo makes the first GetReactInfo poll send the starting flower count.
        APIRequest.instance.reactInfo = null;
        numberOfFlower = APIRequest.instance.dataGameLiveClass.data.info.numReact;
        textNumberOfFlower.text = numberOfFlower.ToString();
        if (!DataManager.Instance.babilalaKeyBool.isBuildAndroidNative_IOS)
        {
            Define.LoadImage(APIRequest.instance.userInfo.users[0].avatar, AvataUser);
        }
        else
        {
            Define.LoadImage(LiveClassController.mLinkAvatar, AvataUser);
        }
        if (!LiveClassController.mIsReplay)
        {
            ImgLive.SetActive(true);
        }
        mLoadingIcon.SetActive(true);
        mShadowBGVid.SetActive(true);
        VideoLiveClass = Instantiate(Video, VideoLiveClassParent.transform);

        // Child 2 shows the class image as a cover until playback starts, and is hidden once the
        // video is ready.
        Define.LoadImage(APIRequest.instance.dataGameLiveClass.data.info.imagePath, VideoLiveClass.transform.GetChild(2).gameObject);

        vp = VideoLiveClass.transform.GetChild(0).GetComponent<VideoPlayer>();
        vp.loopPointReached += EndVideo;
        VideoLiveClass.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(OnClickShowBackTitle);

        // The wait is cancelled through _cancellationTokenSource if the object goes away. On
        // success the player seeks to the server's playing time before Play; on failure the
        // server-error popup stays up and isVideoReady remains false.
        if (await PrepareTimeCountdown().AttachExternalCancellation(_cancellationTokenSource.Token))
        {
            maxTimeVideo = vp.length;
            vp.time = double.Parse(APIRequest.instance.dataGameLiveClass.data.info.playingTime);
            vp.Play();
            mLoadingIcon.SetActive(false);
            mShadowBGVid.SetActive(false);
            VideoLiveClass.transform.GetChild(2).gameObject.SetActive(false);
            isVideoReady = true;
        }
        else
        {
            isShowErrorConnectServerWhenStart = true;
            mPopupFakeServerError.SetActive(true);
        }
        VideoLiveClass.transform.GetChild(0).GetComponent<RawImage>().enabled = true;

        // For this VIP, Vietnam, summer-package case, a commercial class arms the one-shot VAS
        // panel and the summer flag. The camera button visibility is then recomputed with the
        // updated flag.
        if (Define.isUserVip() && Define.isVietNamVersion() && DataManager.Instance.babilalaConfigAPI.isUsingSummerPackage2024 && !APIRequest.instance.profileUser.is_buy_package_special)
        {
            if (APIRequest.instance.dataGameLiveClass.data.info.isCommercial == 1)
            {
                showVASPanel = true;
                Referral.isLiveClassPackageSummer2024 = true;
            }
            else
            {
                Referral.isLiveClassPackageSummer2024 = false;
            }
            objReferCamera?.SetActive(Referral.IS_ON_SHARE_LIVECLASS &&
                                        !Referral.isLiveClassLive &&
                                        Define.isUserVip() &&
                                        !Referral.isLiveClassPackageSummer2024);
        }
        //lấy game
        for (int i = 0; i < listGameObject.transform.childCount; i++)
        {
            // Reads games[i] for each child, so the server list needs at least as many entries as
            // there are children, in child order. An entry whose appearance or ranking is before
            // the join time is removed from the front. For example, with a playing time of 100,
            // appearances [30, 150] and rankings [60, 180], only the second game remains.
            // int.Parse requires playingTime to be a whole number here.
            listAppearanceTime.Add(APIRequest.instance.dataGameLiveClass.data.games[i].appearanceTime);
            listGame.Add(listGameObject.transform.GetChild(i).gameObject);
            listRankingTime.Add(APIRequest.instance.dataGameLiveClass.data.games[i].rankingTime);
            if (APIRequest.instance.dataGameLiveClass.data.games[i].appearanceTime < int.Parse(APIRequest.instance.dataGameLiveClass.data.info.playingTime)
               || APIRequest.instance.dataGameLiveClass.data.games[i].rankingTime < int.Parse(APIRequest.instance.dataGameLiveClass.data.info.playingTime))
            {
                listAppearanceTime.RemoveAt(0);
                listRankingTime.RemoveAt(0);
                listGame.RemoveAt(0);
            }
        }
        // Shows the class title for 3 s at start; tapping child 1 of the video does the same.
        OnClickShowBackTitle();

        // When the suggestion callback reports true, the player resumes; this is how a pause from
        // OnTakeScreenshot ends.
        objReferral.GetComponent<ReferralSuggestController>().RegisterLaterCallback(isLater =>
        {
            if (isLater)
                vp.Play();
        });
    }

    private void FakeVideoStuck()
    {
        // A paused player keeps vp.time fixed, which Update's sampling treats as a stall.
        vp.Pause();
    }

    private void OnVideoStucked()
    {
        // Attempts are counted per stall. The first stall reloads the primary URL; if that fails
        // after 15 s, this runs again and the second attempt uses the backup URL. A third failure
        // shows the error popup and stops the player.
        if (mNumOfTryReloadWhilePlaying == 4 || popupErrorInternet.activeSelf) return;

        UsingFirebaseAnalytic.instance.LiveClassVideoStuck();

        mNumOfTryReloadWhilePlaying++;
        if (mNumOfTryReloadWhilePlaying <= 2)
        {
            StartCoroutine(DetectVideoStuck());
        }
        else
        {
            UsingFirebaseAnalytic.instance.LiveClassVideoDie();
            mPopupFakeServerError.SetActive(true);
            mLoadingIcon.SetActive(false);
            mLoadingTxt.SetActive(false);
            vp.Stop();
        }
    }

    private IEnumerator DetectVideoStuck()
    {
        // Stall sampling is suspended, and the old instance stays until the new player prepares.
        // If every attempt fails, mIsTryingReloadVid stays set and sampling does not resume.
        mIsTryingReloadVid = true;
        oldLiveClassObj = VideoLiveClass;
        isVideoReady = false;
        mCheckVidTimer = 0;
        mPreviousVidTime = 0;
        VideoLiveClass = Instantiate(Video, VideoLiveClassParent.transform);
        VideoLiveClass.transform.GetChild(2).gameObject.SetActive(false);

        vp = VideoLiveClass.transform.GetChild(0).GetComponent<VideoPlayer>();
        if (mNumOfTryReloadWhilePlaying == 1)
        {
            vp.url = APIRequest.instance.dataGameLiveClass.data.info.videoPath;
        }
        else
        {
            vp.url = APIRequest.instance.dataGameLiveClass.data.info.videoPath2;
        }

        // The new player starts from the position recorded when the stall was first noticed.
        // OnVideoPrepared later moves it forward by the time spent stalled.
        vp.time = mCurrentVideoTime;
        vp.loopPointReached += EndVideo;
        VideoLiveClass.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(OnClickShowBackTitle);
        maxTimeVideo = vp.length;

        if (!LiveClassController.mIsReplay)
        {
            ImgLive.SetActive(true);
        }

        // OnVideoPrepared sets isVideoReady, which the 15 s check below reads to decide whether
        // this attempt worked.
        vp.prepareCompleted += OnVideoPrepared;
        vp.Play();
        VideoLiveClass.transform.GetChild(0).GetComponent<RawImage>().enabled = true;
        float timeToCheckStuck = 15f;
        yield return new WaitForSeconds(timeToCheckStuck);
        if (!isVideoReady)
        {
            UsingFirebaseAnalytic.instance.LiveClassVideoStuckThenRetry(mNumOfTryReloadWhilePlaying, 0);
            vp.Stop();
            // The failed player is dropped and the stalled one, still on screen, becomes the one
            // that the next retry replaces.
            Destroy(VideoLiveClass);
            VideoLiveClass = oldLiveClassObj;
            vp = VideoLiveClass.transform.GetChild(0).GetComponent<VideoPlayer>();
            OnVideoStucked();
        }
        else
        {
            UsingFirebaseAnalytic.instance.LiveClassVideoStuckThenRetry(mNumOfTryReloadWhilePlaying, 1);
        }
    }

    private void OnVideoPrepared(VideoPlayer source)
    {
        // The stalled instance is destroyed only now, so something stays on screen during the
        // reload.
        Destroy(oldLiveClassObj);
        Resources.UnloadUnusedAssets();
        Caching.ClearCache();
        VideoLiveClass.transform.GetChild(2).gameObject.SetActive(false);
        isVideoReady = true;
        mIsTryingReloadVid = false;
        mNumOfTryReloadWhilePlaying = 0;
        // The seek skips the time spent stalled. For example, a stall noticed at 200.0 s with
        // preparation finishing 12 s later seeks to 212 s. The elapsed time includes the 6 s
        // confirmation and the preparation.
        TimeSpan timeFinalVid = DateTime.Now - mTimeVideoStuck;
        var finalVidTimeStuck = timeFinalVid.TotalSeconds;
        var passedTotalTimeDelta = (float)(mCurrentVideoTime + finalVidTimeStuck);
        vp.time = passedTotalTimeDelta;

        mLoadingIcon.SetActive(false);
        mLoadingTxt.SetActive(false);
    }

    private void EndVideo(VideoPlayer vp)
    {
        // The parameter hides the vp field here. Clearing isVideoReady stops the game, ranking and
        // stall checks before the final panel.
        isVideoReady = false;
        StartCoroutine(AddPanelFinalLiveClass());
    }

    private async UniTask<bool> PrepareTimeCountdown()
    {
        // Each URL gets 16 checks of isPrepared, with a 1 s delay after each failed check. That
        // allows about 16 s for the primary URL and 16 s more for the backup, and the result is
        // the final isPrepared value.
        vp.url = APIRequest.instance.dataGameLiveClass.data.info.videoPath;
        vp.Prepare();
        for (var checksLeft1st = 15; checksLeft1st >= 0; checksLeft1st--)
        {
            if (vp.isPrepared)
            {
                break;
            }

            await UniTask.Delay(TimeSpan.FromSeconds(1));
        }

        if (!vp.isPrepared)
        {
            vp.Stop();
            vp.url = APIRequest.instance.dataGameLiveClass.data.info.videoPath2;
            vp.Prepare();
            for (var checksLeft2nd = 15; checksLeft2nd >= 0; checksLeft2nd--)
            {
                if (vp.isPrepared)
                {
                    break;
                }

                await UniTask.Delay(TimeSpan.FromSeconds(1));
            }
        }

        if (vp.isPrepared)
        {
            return true;
        }

        return false;
    }

    IEnumerator AddPanelFinalLiveClass()
    {
        BenefitClass.typeBackground = BenefitClass.BENEFIT_TYPE_BACKGROUND.ENGLISH_1;
        BenefitClass.source = BenefitClass.BENEFIT_SOUCRE.LiveClass;
        BenefitClass.isShowBenefitOnHomeEnglish = true;
        // If no score was uploaded, the divisor becomes the number of games. With at least one
        // game the average is then 0, giving the first cup. Otherwise, scores of 40 and 80 over 2
        // games average 60 and select the middle cup.
        if (numberGameLiveClass == 0)
        {
            numberGameLiveClass = listGameObject.transform.childCount;
        }

        var pScoreLiveClass = scoreLiveClass / numberGameLiveClass;

        yield return new WaitForSeconds(1);
        var PanelFinalLC = Instantiate(PanelFinalLiveClass, ParentUI.transform);

        if (pScoreLiveClass < 30)
        {
            PanelFinalLC.GetComponent<PanelFinalLiveClass>().listCupFinal[0].SetActive(true);
        }
        else if (30 <= pScoreLiveClass && pScoreLiveClass < 70)
        {
            PanelFinalLC.GetComponent<PanelFinalLiveClass>().listCupFinal[1].SetActive(true);
        }
        else
        {
            PanelFinalLC.GetComponent<PanelFinalLiveClass>().listCupFinal[2].SetActive(true);
        }
        // The cup panel stays for 8 s. Then native builds quit the app, and other builds load home
        // and raise the upgrade-banner flag once loading completes.
        yield return new WaitForSeconds(8f);

        if (DataManager.Instance.babilalaKeyBool.isBuildAndroidNative_IOS)
        {
            Application.Quit();
        }
        else
        {
            var operation = SceneManager.LoadSceneAsync(Define.SCENE_HOME);
            operation.completed += UnloadSceneGameCompleted;
        }
    }

    private void UnloadSceneGameCompleted(AsyncOperation operation)
    {
        // Includes inactive children, and does nothing if no object with the PopupRoot tag exists.
        var lobby = GameObject.FindGameObjectWithTag("PopupRoot")?.GetComponentInChildren<LiveClassController>(true);
        if (lobby)
        {
            lobby._IsShowBannerUpgradeVIPUser = true;
        }
    }

    void OnClickShowBackTitle()
    {
        StartCoroutine(DelayTime());
    }

    IEnumerator DelayTime()
    {
        // Each tap starts its own coroutine, so an earlier one can hide the title before a later
        // tap's 3 s have passed.
        TitlePause.SetActive(true);
        TextTitleLiveClass.text = APIRequest.instance.dataGameLiveClass.data.info.name;
        yield return new WaitForSeconds(3f);
        TitlePause.SetActive(false);
    }

    void GetReactInfo()
    {
        // Runs every 10 s. After a response exists, the request carries the server's last number;
        // before that it carries the starting count, as long as the local counter has not moved.
        if (APIRequest.instance.reactInfo != null)
        {
            StartCoroutine(APIRequest.instance.ApiGetReactInfo(LiveClassController.mIdTopicLiveClass, DataManager.Instance.babilalaKeyProfile.profileid, APIRequest.instance.reactInfo.data.number.ToString(), CallbackReactInfo));
        }
        else
        {
            if (numberOfFlower == APIRequest.instance.dataGameLiveClass.data.info.numReact)
            {
                StartCoroutine(APIRequest.instance.ApiGetReactInfo(LiveClassController.mIdTopicLiveClass, DataManager.Instance.babilalaKeyProfile.profileid, numberOfFlower.ToString(), CallbackReactInfo));
            }
        }
    }

    void CallbackReactInfo(bool isSuccess)
    {
        if (isSuccess)
        {
            StartCoroutine(DelayTimeReactInfo());
        }
    }

    IEnumerator DelayTimeReactInfo()
    {
        // Spawns one like item per name, 0.4 s apart, and adds 1 to the counter after each. Three
        // names raise it by 3 over 1.2 s.
        if (APIRequest.instance.reactInfo.data.list.Count > 0)
        {
            for (int i = 0; i < APIRequest.instance.reactInfo.data.list.Count; i++)
            {
                Instantiate(ItemLike, ParentItemLike.transform).transform.GetChild(1).GetComponent<Text>().text = APIRequest.instance.reactInfo.data.list[i];
                yield return new WaitForSeconds(0.4f);
                numberOfFlower = numberOfFlower + 1;
                textNumberOfFlower.text = numberOfFlower.ToString();
            }
        }
    }

    string GetTimeMoveStr(double time)
    {
        // Minutes are not wrapped into hours. For example, 125.7 gives "02:05" and 3725 gives
        // "62:05".
        int minutes = (int)(time / 60);
        int seconds = (int)(time % 60);
        string strP;
        if (minutes < 10)
        {
            strP = "0" + minutes.ToString();
        }
        else
        {
            strP = minutes.ToString();
        }

        string strG;
        if (seconds < 10)
        {
            strG = "0" + seconds.ToString();
        }
        else
        {
            strG = seconds.ToString();
        }
        return strP + ":" + strG;
    }

    public void OnClickBackLiveClass()
    {
        if (!DataManager.Instance.babilalaKeyBool.isBuildAndroidNative_IOS)
        {
            // The action passed to the dialog resets the game index, lets the lobby controller
            // handle the return and unloads the additive game scene; native builds quit the app
            // instead.
            PopupManager.PopUpDialog("Hoàn thành bài học", "Con hãy hoàn thành bài học Live Class và có cơ hội nhận món quà tuyệt vời nhé!", "", "Rời đi", "Đã hiểu",
            PopupManager.DialogType.YesNoDialog, Canvas2.transform, () =>
             {
                 mStepGameIndex = 0;
                 UsingFirebaseAnalytic.instance.ClickBackLessonFromLiveClass();
                 FindObjectOfType<LiveClassController>().OnClickBackFromLiveClassGame();
                 Define.unloadSceneAddtive(Define.SCENE_GAME);
             });
        }
        else
        {
            PopupManager.PopUpDialog("Hoàn thành bài học", "Con hãy hoàn thành bài học Live Class và có cơ hội nhận món quà tuyệt vời nhé!", "", "Rời đi", "Đã hiểu",
            PopupManager.DialogType.YesNoDialog, Canvas2.transform, () =>
             {
                 Application.Quit();
             });
        }
    }
}

/*
 * Runs one lesson part in the game scene. Start launches the download of the part's resources and
 * logs analytics. Once _StartInstantiateGames is set to true, CreateListPartGame builds one game
 * object per step under gameRoot, keeps them in listGame in step order and shows the first one.
 * serialStep indexes the active entry, and each game's end callback calls NextStep, which shows
 * the next entry or, after the last, opens the part rating scene. Game scores are written into
 * APIRequest.instance.upPoint, which PrepareUpPointObj rebuilds before any game exists, and asset
 * bundles stay in listAssetBundle until UnloadAllBundle releases them on quit or destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Game_1_Demo;
using Cysharp.Threading.Tasks;
using Firebase.Analytics;

public class StatusManagerWhilePlayingGame : MonoBehaviour
{
    #region fieldsOfSurplus

    /// <summary>
    /// Drives the loading screen. Start hands it the running download when resources are not yet
    /// complete, and CreateListPartGame destroys its panel object and the component once the games
    /// are built.
    /// </summary>
    public LoadingPanelController loadingPanelController;

    /// <summary>
    /// Story games and each mini-game's speech handler receive this same recognizer instance.
    /// </summary>
    public CustomSpeechRecognizer customSpeechRecognizer;

    /// <summary>
    /// CreateListPartGame assigns this material, through ChangeShaderTypeOnSpineAnim, to particle
    /// systems whose name contains "starexplosion".
    /// </summary>
    public Material newMat2;
    #endregion

    /// <summary>
    /// Parent of every step game built in CreateListPartGame. ChangeShaderTypeOnSpineAnim also
    /// scans all its children, inactive ones included, and in the category-details scene NextStep
    /// hides its first child.
    /// </summary>
    public Transform gameRoot;

    /// <summary>
    /// Parent canvas under which CheckAndCreatePanelQuit instantiates the quit panel.
    /// </summary>
    public Transform canvas_2;

    /// <summary>
    /// Its image alpha is driven through PauseBtnStatus. Start hides it until CreateListPartGame
    /// finishes, and NextStep hides it again for steps tagged Video.
    /// </summary>
    public GameObject buttonPause;
    public GameObject btnBack;

    /// <summary>
    /// Start shows this only when AppConfig allows moving to the next game.
    /// </summary>
    public GameObject mCheatNextBtn;

    public GameObject buttonPanelSkip;

    /// <summary>
    /// CheckAndCreatePanelQuit instantiates this under canvas_2. The code finds an open panel by
    /// the PanelQuit tag, and while one is found NextStep and HideSkipVideoButton return early.
    /// </summary>
    public GameObject panelQuitPrefab;
    /// <summary>
    /// Its contents are discarded and it is released once all step games are built.
    /// </summary>
    public RenderTexture videoTexture;

    /// <summary>
    /// Built-in step prefabs, indexed directly by the platform number. They are used only for steps
    /// whose bundle path is empty, and platform 6 loads a Resources prefab instead.
    /// </summary>
    public List<GameObject> GameType;
    public List<GameObject> listCharacter;
    /// <summary>
    /// Shown after a live-class part loads. While it is active, Escape goes to its
    /// LiveClassControler instead of the quit panel.
    /// </summary>
    public GameObject PanelLiveClass;

    /// <summary>
    /// Both are hidden after a racing extra game loads and shown again by OnPartEnded.
    /// </summary>
    public GameObject mDefaultCamera;
    public GameObject mDefaultCanvas;

    /// <summary>
    /// Shown only under the babilalaConfigL1 conditions checked in ShowSkipVideoButton.
    /// </summary>
    [SerializeField] protected GameObject SkipVideoButton;
    /// <summary>
    /// ShowLoading toggles this object, and UnloadAllBundle turns it on before releasing bundles.
    /// </summary>
    [SerializeField] protected GameObject loading;
    /// <summary>
    /// Index into listGame of the step now shown. It starts at 0 and NextStep increments it; once
    /// it reaches listGame.Count the part has ended, so the pause, resume and video methods check
    /// this bound before indexing.
    /// </summary>
    protected int serialStep;
    protected bool _startInstantiateGames;

    /// <summary>
    /// Setting this to true starts CreateListPartGame and resets the flag at once, so it reads back
    /// as false and each true assignment starts another build. Setting it to false only stores the
    /// value.
    /// </summary>
    public bool _StartInstantiateGames
    {
        get { return this._startInstantiateGames; }
        set
        {
            this._startInstantiateGames = value;
            if (this._startInstantiateGames)
            {
                this._startInstantiateGames = false;
                StartCoroutine(CreateListPartGame());
            }
        }
    }

    /// <summary>
    /// Start reads this from the current part's entry, and CreateListPartGame reads it again. When
    /// it is set, score callbacks, quit tracking and timeout events are skipped, and mini-games get
    /// no end callback.
    /// </summary>
    public bool _isLiveClass = false;

    /// <summary>
    /// Hand-off slot: LoadMiniGame and LoadExtraGame store the object they instantiate here.
    /// CreateListPartGame reads it after awaiting them and resets it to null after tracing games
    /// and mini-games. A failed mini-game load leaves it untouched, so the null check after the
    /// call relies on that reset.
    /// </summary>
    protected GameObject mGamePlaceholder;
    /// <summary>
    /// timeStart is taken in Start, and timeEnd is taken when download time is logged. Both are
    /// sent as strings with the timing events.
    /// </summary>
    protected DateTime timeStart;
    protected DateTime timeEnd;
    /// <summary>
    /// True when local storage already recorded this part as downloaded. Such parts skip the
    /// first-download timing events and are not recorded again.
    /// </summary>
    protected bool hasPartInfoDataLocal;

    /// <summary>
    /// Replaces upPoint with a fresh entry for each step id of the current part. SetGamePointObject
    /// and SetFinalGameScore index these entries later, and a step without one would make them
    /// throw. The platform number is the integer before the first dot of platform_code, so "7.3"
    /// gives 7. Video-game steps start with 100 points. A repeated step id keeps its first StepInfo
    /// but has its result table reset again.
    /// </summary>
    private void PrepareUpPointObj()
    {
        APIRequest.instance.upPoint = new UpPoint();
        APIRequest.instance.upPoint.steps = new Dictionary<string, StepInfo>();
        PartResourcesStatus _currentPartData = LessonAndPartIdentity.partIdentity.Find(x => x.partIdentity == DataManager.Instance.getIdPart());
        for (int i = 0; i < _currentPartData.listStepsId.Count; i++)
        {
            StepInfo _stepInfo = new StepInfo();
            if (int.Parse(APIRequest.instance.dicData[_currentPartData.listStepsId[i].ToString()].platform_code.Split('.')[0]) == (int)eGamePlatform.G_PLATFORM_VIDEO_GAME)
            {
                _stepInfo.point = 100;
            }
            if (!APIRequest.instance.upPoint.steps.ContainsKey(_currentPartData.listStepsId[i].ToString()))
            {
                APIRequest.instance.upPoint.steps.Add(_currentPartData.listStepsId[i].ToString(), _stepInfo);
            }
            APIRequest.instance.upPoint.steps[_currentPartData.listStepsId[i].ToString()].result = new Dictionary<string, InfoPerRound>();

        }
    }


    /// <summary>
    /// Shows the almost transparent pause button at full opacity for three seconds, then fades it
    /// back. In any other state, or when isVideoState is true, it ends at once. WaitForSeconds uses
    /// scaled time, so the fade back waits while Time.timeScale is 0. NextStep and
    /// CreateListPartGame stop it through autoChangeStatePauseBtn.
    /// </summary>
    protected virtual IEnumerator ChangeStatePauseBtn(bool isVideoState = false)
    {
        if (!isVideoState && PauseBtnStatus == PAUSE_BTN_TRANSPARENCY.ALMOST_TRANSPARENT)
        {
            PauseBtnStatus = PAUSE_BTN_TRANSPARENCY.OPAQUE;
            yield return new WaitForSeconds(3);
            PauseBtnStatus = PAUSE_BTN_TRANSPARENCY.ALMOST_TRANSPARENT;
        }
    }
    /// <summary>
    /// OPAQUE and VIDEO give the same full alpha, and the click handler treats them alike. VIDEO
    /// marks a current step tagged Video.
    /// </summary>
    public enum PAUSE_BTN_TRANSPARENCY
    {
        OPAQUE = 1,
        ALMOST_TRANSPARENT = 0,
        VIDEO = 2
    }

    protected PAUSE_BTN_TRANSPARENCY pauseBtnTransparencyStatus;
    /// <summary>
    /// Setting the status also recolors the button image: full alpha for OPAQUE and VIDEO, 0.3
    /// alpha for ALMOST_TRANSPARENT. buttonPause must carry an Image component.
    /// </summary>
    public PAUSE_BTN_TRANSPARENCY PauseBtnStatus
    {
        get => pauseBtnTransparencyStatus;
        set
        {
            pauseBtnTransparencyStatus = value;
            if (pauseBtnTransparencyStatus == PAUSE_BTN_TRANSPARENCY.OPAQUE || pauseBtnTransparencyStatus == PAUSE_BTN_TRANSPARENCY.VIDEO)
            {
                buttonPause.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
            else if (pauseBtnTransparencyStatus == PAUSE_BTN_TRANSPARENCY.ALMOST_TRANSPARENT)
            {
                buttonPause.GetComponent<Image>().color = new Color(1, 1, 1, 0.3f);
            }
        }
    }

    /// <summary>
    /// Handle kept so that a running three-second highlight can be stopped when a new step starts.
    /// </summary>
    protected Coroutine autoChangeStatePauseBtn;
    // Start is called before the first frame update
    void Start()
    {
        // Start launches the part download and its analytics; the games themselves are built
        // later, when _StartInstantiateGames is set. mDownloadTime counts from the scene's first
        // frame, and timeStart is taken here for the timing events.
        DataManager.Instance.ResetShowPopup();
        timeStart = DateTime.UtcNow;
        // Assumes the current part id is present in partIdentity. Otherwise Find returns null and
        // the property access throws.
        _isLiveClass = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == DataManager.Instance.getIdPart()).isLiveClass;
        serialStep = 0;
        // Looked up once here. OnDownloadFirstSuccess and CreateListPartGame use it to avoid
        // logging a first download for a part that is already recorded locally.
        hasPartInfoDataLocal = DataManager.Instance.babilalaPlayerFrebs.localDownloadPart.hasPartInfo(DataManager.Instance.getIdPart().ToString());
        // A tap on a faint button only highlights it. A tap on a visible button opens the quit
        // panel and pauses, or closes an open panel and resumes, because CheckAndCreatePanelQuit
        // passes true or false on to OnApplicationPause.
        buttonPause.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (PauseBtnStatus == PAUSE_BTN_TRANSPARENCY.ALMOST_TRANSPARENT)
            {
                autoChangeStatePauseBtn = StartCoroutine(ChangeStatePauseBtn());
            }
            else if (PauseBtnStatus == PAUSE_BTN_TRANSPARENCY.OPAQUE || PauseBtnStatus == PAUSE_BTN_TRANSPARENCY.VIDEO)
            {
                CheckAndCreatePanelQuit((res) =>
                {
                    OnApplicationPause(res);
                });
            }
        });

        // Resources are already complete. The mapper still runs, so that success triggers the
        // background download through OnDownloadSuccess. The part is marked as not newly
        // downloaded, which suppresses the new-download timing and load-done events later.
        if (LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == DataManager.Instance.getIdPart()).statusDoneResources)
        {
            DataGameMapper _download = new DataGameMapper();
            _download.AddInstance(_download);
            _download.RegisterDownloadError(OnDownloadError);
            _download.RegisterDownloadSuccess(OnDownloadSuccess);
            _download.StartNewData(DataManager.Instance.getIdPart()).Forget(); // du lieu la da download xong muc co nhung muc lien quna

            if (!_isLiveClass)
            {
                // Only the two listed thread states send an event. Any other state sends nothing
                // but still clears mIsNewDownloadPart.
                switch (DataManager.Instance.babilalaState.stateGameThread)
                {
                    case STATE_DOWNLOAD_THREAD.ENGLISH:
                        {
                            var data = new Dictionary<string, string>
                        {
                            {"PartId" , DataManager.Instance.getIdPart().ToString() }
                        };
                            UsingFirebaseAnalytic.instance.TriggerPartStartDownloaded(data);
                            break;
                        }
                    case STATE_DOWNLOAD_THREAD.MATH:
                        {
                            var data = new Dictionary<string, string>
                        {
                            {"PartId" , DataManager.Instance.getIdPart().ToString() }
                        };
                            UsingFirebaseAnalytic.instance.TriggerMathStartDownloaded(data);
                            break;
                        }
                }
                mIsNewDownloadPart = false;
            }
            else
            {
                var data = new Dictionary<string, string>
                {
                    {"PartId" , DataManager.Instance.getIdPart().ToString() }
                };
                UsingFirebaseAnalytic.instance.TriggerLiveClassStartDownloaded(data);
                mIsNewDownloadPart = false;
            }

        }
        else
        {
            // Resources are not yet complete. OnDownloadFirstSuccess is registered instead, so
            // that the first download can be recorded. The loading panel receives this mapper and
            // is told that resource fetching has started.
            DataGameMapper _download = new DataGameMapper();
            _download.AddInstance(_download);
            _download.RegisterDownloadError(OnDownloadError);
            _download.RegisterDownloadSuccess(OnDownloadFirstSuccess);
            _download.StartNewData(DataManager.Instance.getIdPart()).Forget(); // call func thu thap du lieu
            loadingPanelController.SetCurrentDownloadGames(_download);
            loadingPanelController.isStartGetResourcesGame = true;


            if (!_isLiveClass)
            {
                switch (DataManager.Instance.babilalaState.stateGameThread)
                {
                    case STATE_DOWNLOAD_THREAD.ENGLISH:
                        {
                            var data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() }
                            };
                            UsingFirebaseAnalytic.instance.TriggerPartStartNewDownload(data);
                            break;
                        }
                    case STATE_DOWNLOAD_THREAD.MATH:
                        {
                            var data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() }
                            };
                            UsingFirebaseAnalytic.instance.TriggerMathStartNewDownload(data);
                            break;
                        }
                }
                mIsNewDownloadPart = true;
            }
            else
            {
                mIsNewDownloadPart = true;
                var data = new Dictionary<string, string>
                {
                    {"PartId" , DataManager.Instance.getIdPart().ToString() }
                };
                UsingFirebaseAnalytic.instance.TriggerLiveClassStartNewDownload(data);
            }
            // Resetting these here means the download time and the error flag describe only this
            // fetch.
            mDownloadTime = 0;
            mIsDownloadSesionHasError = false;
        }
        // Kept hidden until CreateListPartGame has built the games and shows it again.
        buttonPause.SetActive(false);
        if (AppConfig.GetInstance().mAllowNextGame)
        {
            mCheatNextBtn.SetActive(true);
        }
        else
        {
            mCheatNextBtn.SetActive(false);
        }

        // The same material pass runs again at the end of CreateListPartGame, after the games
        // exist.
        MaterialUpdater materialUpgrade = new MaterialUpdater();
        StartCoroutine(materialUpgrade.UpdateDeprecatedMaterials());

    }

    public virtual void ShowLoading(bool _isShow)
    {
        // Does nothing when no loading object is assigned.
        if (loading)
        {
            loading.SetActive(_isShow);
        }
    }

    public int getTimeDownload()
    {
        // Whole seconds since the scene started, rounded with Unity's round-half-to-even, so 12.5
        // s gives 12. Paused time is not included.
        return Mathf.RoundToInt(mDownloadTime);
    }

    public virtual void ShowSkipVideoButton()
    {
        // Shown only when both babilalaConfigL1 flags are set and a button is assigned.
        if (DataManager.Instance.babilalaConfigL1.isL1 && DataManager.Instance.babilalaConfigL1.isInFirstPart && SkipVideoButton != null)
        {
            SkipVideoButton.SetActive(true);
        }
    }


    public virtual void HideSkipVideoButton()
    {
        // Leaves the button as it is outside the game scene and while a quit panel is open.
        if (!Define.getNameScene().Equals(Define.SCENE_GAME))
        {
            return;
        }

        GameObject panelQuit = GameObject.FindGameObjectWithTag("PanelQuit");
        if (panelQuit)
        {
            return;
        }

        if (SkipVideoButton != null)
        {
            SkipVideoButton.SetActive(false);
        }
    }
    /// <summary>
    /// True only when partId equals the last entry of partIdentity; an empty list gives false. For
    /// example, parts [5, 7, 9] with partId 9 give true, and with 7 give false.
    /// </summary>
    private bool checkIsLastPart(int partId)
    {
        List<PartResourcesStatus> partData = LessonAndPartIdentity.partIdentity;
        if (partData.Count > 0)
        {
            if (partData[partData.Count - 1].partIdentity == partId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds the unit with idUnit, then the lesson with idLesson, and returns the id of the lesson
    /// after it. Returns -1 if the unit or the lesson is missing or the lesson is last. For
    /// example, lesson ids [10, 11, 12] with current 11 give 12, and with current 12 give -1.
    /// </summary>
    private int getNextLessionId()
    {
        int nextLessonId = -1;
        Unit unit = null;
        for (int i = 0; i < APIRequest.instance.dataUnit.data.Count; i++)
        {
            if (APIRequest.instance.dataUnit.data[i].info.id == DataManager.Instance.babilalaKeyInt.idUnit)
            {
                unit = APIRequest.instance.dataUnit.data[i];
                break;
            }
        }

        if (unit != null)
        {
            for (int i = 0; i < unit.lessons.Count; i++)
            {
                if (unit.lessons[i].id == DataManager.Instance.babilalaKeyInt.idLesson)
                {
                    int currentIndex = i;
                    if (currentIndex < unit.lessons.Count - 1)
                    {
                        int nextIndex = currentIndex + 1;
                        nextLessonId = unit.lessons[nextIndex].id;
                        return nextLessonId;

                    }
                }

            }
        }

        return nextLessonId;

    }

    /// <summary>
    /// Chooses what to download in the background once the current part's resources are ready. For
    /// the last part of a lesson, it fetches the first part of the next lesson through an API
    /// lookup; otherwise it fetches the next part of this lesson. For example, parts [5, 7, 9] with
    /// current 7 queue part 9, and with current 9 go to the next lesson.
    /// </summary>
    public void DownloadNgamAll()
    {
        if (checkIsLastPart(DataManager.Instance.getIdPart()))
        {
            int nextLessonId = getNextLessionId();
            if (nextLessonId != -1)
            {
                StartCoroutine(DownloadNgamFromLessionId(nextLessonId));
            }
        }
        else
        {
            // If the current id is not found, the index stays 0 and the part at index 1 is queued.
            // If there is no next entry, an empty list is passed and nothing is downloaded.
            List<int> _lstIdPartTmp = new List<int>();

            List<PartResourcesStatus> _partData = LessonAndPartIdentity.partIdentity;
            int _currentIndex = 0;
            for (int i = 0; i < _partData.Count; i++)
            {
                if (_partData[i].partIdentity == DataManager.Instance.getIdPart())
                {
                    _currentIndex = i;
                    break;
                }
            }

            int _nextIndex = _currentIndex + 1; // tinh toan index part tiep theo

            if (_nextIndex < _partData.Count) // check index có vượt quá data không
            {
                _lstIdPartTmp.Add(_partData[_nextIndex].partIdentity); // add part tiep theo de down ngam
            }

            // True marks a download for the lesson being played; the next-lesson path passes
            // false.
            bool downForCurrentLevel = true;
            StartCoroutine(DownloadNgam(DataManager.Instance.babilalaKeyInt.idLesson, _lstIdPartTmp, downForCurrentLevel));
        }

    }

    public IEnumerator DownloadNgam(int idLession, List<int> lstIdPart, bool downForCurrentLevel)
    {
        // Fires the async download without waiting for it and returns after one frame, so the end
        // of this coroutine says nothing about the download's progress.
        downloadNgamGameByPartId(idLession, lstIdPart, downForCurrentLevel).Forget();
        yield return null;
    }

    public IEnumerator DownloadNgamFromLessionId(int lessionId)
    {
        // Only starts the part-list request. The download begins in callbackDownloadNext, and only
        // if the request reports success.
        CallApiListPartNextLession(lessionId, callbackDownloadNext);
        yield return null;
    }

    public void CallApiListPartNextLession(int idLesson, System.Action<int, bool> callback)
    {
        // The request runs as a coroutine on this component, so it stops if the component's object
        // is destroyed.
        StartCoroutine(APIRequest.instance.ApiGetListPartNgam(idLesson, callback));
    }

    /// <summary>
    /// Reads partIdentityNgam after the request and uses only its first entry. Nothing happens on
    /// failure or when the list is empty.
    /// </summary>
    private void callbackDownloadNext(int idLesson, bool isSuccess)
    {
        if (isSuccess)
        {
            if (LessonAndPartIdentity.partIdentityNgam.Count > 0)
            {
                int _firstPartId = LessonAndPartIdentity.partIdentityNgam[0].partIdentity;
                List<int> _ListPartId = new List<int>();
                _ListPartId.Add(_firstPartId);
                bool downForCurrentLevel = false;
                StartCoroutine(DownloadNgam(idLesson, _ListPartId, downForCurrentLevel));
            }
        }
    }

    /// <summary>
    /// Any download error marks the session, so the timeout and last-failure events then report
    /// ErrorDetected. The error is also sent to the server log with the profile's user and device
    /// ids.
    /// </summary>
    private void OnDownloadError(string content, int code, string errorString)
    {
        UsingFirebaseAnalytic.instance.DowloadFileError(content, code, errorString);
        mIsDownloadSesionHasError = true;
        StartCoroutine(APIRequest.instance.ApiSaveLogDownloadError(DataManager.Instance.babilalaKeyProfile.userId, DataManager.Instance.babilalaKeyProfile.deviceId, content, errorString));
    }

    

    /// <summary>
    /// Used when resources were already complete at Start. It only queues the background download.
    /// </summary>
    private void OnDownloadSuccess(string content, int code, string errorString)
    {
        DownloadNgamAll();
    }

    /// <summary>
    /// Records the part as downloaded locally and logs the download time, but only for a first
    /// download outside live class with no local record. The background download is queued in every
    /// case. Both the bucketed string and the exact string come from the same mDownloadTime.
    /// </summary>
    private void OnDownloadFirstSuccess(string content, int code, string errorString)
    {
        if (mIsNewDownloadPart
            && !_isLiveClass
            && !hasPartInfoDataLocal)
        {
            var _partInfo = new InfoDownloadPart();
            _partInfo.idLesson = DataManager.Instance.getIdLesson().ToString();
            _partInfo.idPart = DataManager.Instance.getIdPart().ToString();
            _partInfo.isDownloaded = true;
            DataManager.Instance.babilalaPlayerFrebs.localDownloadPart.addPartInfo(_partInfo);

            string _timeTracker = getTimeTracking(mDownloadTime, false);
            string _timeTrackerJalnenix = getTimeTracking(mDownloadTime, true);
            timeEnd = DateTime.UtcNow;
            string _partId = DataManager.Instance.getIdPart().ToString();
            var data = new Dictionary<string, string>
            {
                {"PartId" , _partId},
                {"DownloadTime", _timeTracker }
            };
            UsingFirebaseAnalytic.instance.TriggerTimeOnlyDownloadPartFirebase(data);

            var dataJalnenix = new Dictionary<string, string>
            {
                {"PartId" , _partId},
                {"DownloadTime", _timeTrackerJalnenix }
            };
            UsingFirebaseAnalytic.instance.TriggerTimeOnlyDownloadPartJalnenix(dataJalnenix, timeStart.ToString(), timeEnd.ToString());
        }
        DownloadNgamAll();

    }

    /// <summary>
    /// Called when the player leaves the part. Bundles are released first in every case, live class
    /// included. Then, outside live class, the time spent waiting is reported in one of four
    /// buckets; for example, 25 s gives "10-30" and 95 s gives "90+".
    /// </summary>
    public void OnUserQuitPart()
    {
        UnloadAllBundle();

        if (_isLiveClass)
        {
            return;
        }
        if (!_startInstantiateGames)
        {
            string _timeDownloadRange = "";
            if (mDownloadTime < 10f)
            {
                _timeDownloadRange = "-10";
            }
            else if (mDownloadTime < 30f)
            {
                _timeDownloadRange = "10-30";
            }
            else if (mDownloadTime < 90f)
            {
                _timeDownloadRange = "30-90";
            }
            else
            {
                _timeDownloadRange = "90+";
            }
            string _partId = DataManager.Instance.getIdPart().ToString();
            var data = new Dictionary<string, string>
            {
                {"PartId" , _partId},
                {"DownloadTime", _timeDownloadRange }
            };
            UsingFirebaseAnalytic.instance.TriggerCancelDownloadPart(data);


            // Extra events fire for new downloads only. Up to 5 s fires the 5 s event, and above 5
            // s up to 10 s fires the 5-10 s event; for example, 7 s gives "-10" above and the 5-10
            // s event here. Analytics exceptions are swallowed, so the quit path continues.
            if (mDownloadTime <= 5f)
            {
                if (mIsNewDownloadPart
                    && !_isLiveClass)
                {
                    try
                    {
                        var _data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() }
                            };
                        UsingFirebaseAnalytic.instance.TriggerEvents("part_cancel_when_loading_5s", _data);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
            else if (mDownloadTime <= 10f)
            {
                if (mIsNewDownloadPart
                    && !_isLiveClass)
                {
                    try
                    {
                        var _data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() }
                            };
                        UsingFirebaseAnalytic.instance.TriggerEvents("part_cancel_when_loading_5-10s", _data);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
        }

    }

    #region TrackingOnDownloading

    public void OnDownloadReachTimeout(float downloadTime, bool isPlayerQuit)
    {
        if (_isLiveClass)
        {
            return;
        }
        // The time is truncated, not rounded, so 12.9 s is sent as "12". isPlayerQuit picks Quit
        // or WaitMore as the user action.
        int _downloadTime = (int)downloadTime;
        string _pickTypeDownloading = "";
        if (isPlayerQuit)
        {
            _pickTypeDownloading = "Quit";
        }
        else
        {
            _pickTypeDownloading = "WaitMore";
        }
        string isErrorDetect = mIsDownloadSesionHasError?"ErrorDetected":"NoError";
        string _partId = DataManager.Instance.getIdPart().ToString();
        var data = new Dictionary<string, string>
        {
            {"PartId" , _partId},
            {"UserAction", _pickTypeDownloading },
            {"DownloadTime" , _downloadTime.ToString() },
            {"ErrorCheck" , isErrorDetect }
        };
        UsingFirebaseAnalytic.instance.TriggerEvents("DownloadTimeout", data);
    }

    public void OnDownloadFailLastTry()
    {
        if (_isLiveClass)
        {
            return;
        }
        // Reports whether OnDownloadError fired during this download session. Skipped in live
        // class.
        string isErrorDetect = mIsDownloadSesionHasError ? "ErrorDetected" : "NoError";
        string _partId = DataManager.Instance.getIdPart().ToString();
        var data = new Dictionary<string, string>
        {
            {"PartId" , _partId},
            {"ErrorCheck" , isErrorDetect }
        };
        UsingFirebaseAnalytic.instance.TriggerEvents("LastDownloadFail", data);
    }


    public void OnDownloadFail_NoInternet(float downloadTime)
    {
        if (_isLiveClass)
        {
            return;
        }
        // Uses the same truncation as the timeout event. Skipped in live class.
        int _downloadTime = (int)downloadTime;
        string _partId = DataManager.Instance.getIdPart().ToString();
        var data = new Dictionary<string, string>
        {
            {"PartId" , _partId},
            {"DownloadTime" , _downloadTime.ToString() }
        };
        UsingFirebaseAnalytic.instance.TriggerEvents("DownloadFailNoInternet", data);
    }

    #endregion

    /// <summary>
    /// Step games, in the order their steps were processed. Steps that produced no object, such as
    /// a failed load or a racing game, have no entry, so positions match listStepsId only while
    /// every step has added exactly one entry.
    /// </summary>
    protected List<GameObject> listGame = new List<GameObject>();
    /// <summary>
    /// Bundles held open while their games run. UnloadAllBundle unloads each entry and sets it to
    /// null.
    /// </summary>
    protected List<AssetBundle> listAssetBundle = new List<AssetBundle>();
    /// <summary>
    /// Parent for the racing extra game in place of gameRoot. OnExtraGameDone hides its first child
    /// in the category flow.
    /// </summary>
    public GameObject mExtraPlaceholder;
    // Update is called once per frame
    private float mDownloadTime = 0f;
    /// <summary>
    /// True when Start found the part's resources incomplete. It selects the new-download analytics
    /// and timing.
    /// </summary>
    protected bool mIsNewDownloadPart = true;
    /// <summary>
    /// OnDownloadError sets this, and Start clears it when a new download begins.
    /// </summary>
    private bool mIsDownloadSesionHasError = false;
    void Update()
    {
        mDownloadTime += Time.deltaTime;
        // pause game
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles the quit panel unless the live-class panel is active or the
            // isBuildAndroidNative_IOS flag is set. In those two cases it calls the live-class
            // back handler instead, which needs a LiveClassControler on PanelLiveClass.
            if (!PanelLiveClass.activeSelf && !DataManager.Instance.babilalaKeyBool.isBuildAndroidNative_IOS)
            {
                CheckAndCreatePanelQuit((res) =>
                {
                    OnApplicationPause(res);
                });
            }
            else
            {
                PanelLiveClass.GetComponent<LiveClassControler>().OnClickBackLiveClass();
            }
        }
    }

    /// <summary>
    /// Loads a bundle from disk and instantiates its "MiniGame" asset, inactive, under parent,
    /// leaving the result in mGamePlaceholder. If the bundle cannot be opened, the file is deleted,
    /// the part is marked incomplete and a forced re-download starts; the coroutine then waits
    /// until statusDoneResources is true again and tries one more load. There is no timeout, so a
    /// caller yielding on this waits as long as the re-download takes.
    /// </summary>
    public virtual IEnumerator LoadMiniGame(string bundleDatapath, Transform parent, string bundleId)
    {
        // The returned operation is not awaited, so the bundle load starts while unused assets may
        // still be being released.
        Resources.UnloadUnusedAssets();

        AssetBundleCreateRequest assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleDatapath);
        yield return assetBundleRequest;
        AssetBundle myLoadedAssetBundle = assetBundleRequest.assetBundle;
        if (myLoadedAssetBundle == null)
        {
            try
            {
                var _data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() },
                                {"ProfileId", DataManager.Instance.babilalaKeyProfile.profileid },
                                {"LoadMiniGame" , "LoadMiniGame" }
                            };
                UsingFirebaseAnalytic.instance.TriggerEvents("part_download_again", _data);
            }
            catch (Exception e)
            {

            }
            // DeletedFile runs synchronously up to its first await, so its file work has finished
            // before the re-download below starts.
            DeletedFile(bundleDatapath).Forget();
            // Without part data, nothing is re-fetched and the null bundle falls through to
            // TrackingBundleError.
            if (LessonAndPartIdentity.partIdentity != null && LessonAndPartIdentity.partIdentity.Count > 0)
            {
                // right after deletion 
                //do download-> getting resources B
                int partId = DataManager.Instance.getIdPart();
                PartResourcesStatus partStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                // Clearing the flag first makes the WaitUntil below block until the flag is set
                // true again.
                partStatus.statusDoneResources = false;

                DataGameMapper dgm = new DataGameMapper();
                // The second argument is passed as true only on these recovery paths.
                dgm.StartNewData(partId, true).Forget();
                partStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);

                // partStatus is the same reference the first Find returned unless the re-fetch
                // replaced the list entry. The lambda watches whichever instance the second Find
                // returned.
                yield return new WaitUntil(() =>
                {

                    return partStatus.statusDoneResources;
                });
                assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleDatapath);
                yield return assetBundleRequest;

                myLoadedAssetBundle = assetBundleRequest.assetBundle;
            }

        }
        if (myLoadedAssetBundle != null)
        {
            AssetBundleRequest gameLoadingRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>("MiniGame");
            yield return gameLoadingRequest;

            GameObject gameObj = gameLoadingRequest.asset as GameObject;
            if (gameObj != null)
            {
                mGamePlaceholder = GameObject.Instantiate(gameObj, parent.transform);
                mGamePlaceholder.gameObject.name = "MiniGame";
                mGamePlaceholder.gameObject.SetActive(false);
                // The bundle is kept open only when the MiniGame asset was found; otherwise it is
                // unloaded here, so the same file can be loaded again later.
                listAssetBundle.Add(myLoadedAssetBundle);
            }
            else
            {
                myLoadedAssetBundle.Unload(true);
            }
        }
        else
        {
            // Failure is only reported here; nothing is instantiated and mGamePlaceholder is not
            // touched.
            UsingFirebaseAnalytic.instance.TrackingBundleError(bundleId);
            yield return null;
        }
    }
    /// <summary>
    /// Opens the file exclusively before deleting it, so a file held open elsewhere raises an
    /// IOException carrying the path instead of being deleted. OpenOrCreate creates an empty file
    /// when none exists, and that file is then deleted. A delete error is rethrown with the path
    /// and the original message.
    /// </summary>
    async protected virtual UniTaskVoid DeletedFile(string bundleDatapath)
    {

        FileInfo fi = new FileInfo(bundleDatapath);
        FileStream fileStream = null;
        try
        {
            fileStream = fi.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }
        catch (IOException)
        {
            throw new IOException("DeletedFile Exeption: " + bundleDatapath);
        }
        finally
        {
            if (fileStream != null)
            {
                Debug.LogError("LoadMiniGame CheckFile CLOSE File");

                fileStream.Close();
                try
                {
                    if (File.Exists(bundleDatapath))
                    {
                        File.Delete(bundleDatapath);
                        UsingFirebaseAnalytic.instance.TrackingDeleteBundle(bundleDatapath);
                    }
                }
                catch (Exception ex)
                {
                    throw new System.NullReferenceException("DeletedFile Exeption: " + bundleDatapath + ", " + ex.Message);
                }
            }
            else
            {
                Debug.LogError("LoadMiniGame CheckFile File is Null");
            }
        }
        // This short delay is the method's only await. Everything above it runs synchronously in
        // the caller's frame.
        await UniTask.Delay(10);
    }

    /// <summary>
    /// Handles the two extra-game platforms with the same recover-and-retry steps as LoadMiniGame.
    /// A tracing game goes under parent, ends through NextStep, and the caller adds it to listGame.
    /// A racing game goes under mExtraPlaceholder, ends through OnExtraGameDone, which ends the
    /// whole part, and is kept out of listGame. Both receive the bundle, game id and score
    /// handlers, and their bundle stays in listAssetBundle. Any other platform does nothing.
    /// </summary>
    protected virtual IEnumerator LoadExtraGame(eGamePlatform platformID, int gameID, string bundleData, Transform parent)
    {
        if (platformID == eGamePlatform.G_PLATFORM_EXTRA_TRACING)
        {
            AssetBundleCreateRequest tracingGame = AssetBundle.LoadFromFileAsync(bundleData);
            yield return tracingGame;
            var ab = tracingGame.assetBundle;
            if (ab == null)
            {
                try
                {
                    var _data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() },
                                {"ProfileId", DataManager.Instance.babilalaKeyProfile.profileid },
                                {"Extra_Trace" , "Extra_Trace" }
                            };
                    UsingFirebaseAnalytic.instance.TriggerEvents("part_download_again", _data);
                }
                catch (Exception e)
                {
                    // Here an analytics failure is itself reported as a bundle error for the game
                    // id.
                    UsingFirebaseAnalytic.instance.TrackingBundleError(gameID.ToString());
                }
                DeletedFile(bundleData).Forget();
                int partId = DataManager.Instance.getIdPart();
                PartResourcesStatus partStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                partStatus.statusDoneResources = false;

                DataGameMapper dgm = new DataGameMapper();
                dgm.StartNewData(partId, true).Forget();
                partStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);

                yield return new WaitUntil(() =>
                {
                    return partStatus.statusDoneResources;
                });
                tracingGame = AssetBundle.LoadFromFileAsync(bundleData);
                yield return tracingGame;
                ab = tracingGame.assetBundle;
            }
            // A second failure stops here without instantiating anything.
            if (ab == null)
            {
                UsingFirebaseAnalytic.instance.TrackingBundleError(gameID.ToString());
                yield break;
            }

            AssetBundleRequest assetBundleRequest = ab.LoadAssetAsync<GameObject>("TracingGame");
            yield return assetBundleRequest;
            GameObject gameObj = assetBundleRequest.asset as GameObject;

            if (gameObj != null)
            {
                mGamePlaceholder = GameObject.Instantiate(gameObj, parent.transform);
                mGamePlaceholder.GetComponent<TracingGame.GameManager>().SetBundleData(ab);
                mGamePlaceholder.GetComponent<TracingGame.GameManager>().SetGameID(gameID);
                mGamePlaceholder.GetComponent<TracingGame.GameManager>().RegisterEndgame(new TracingGame.GameManager.GameEndCallback(NextStep));
                mGamePlaceholder.GetComponent<TracingGame.GameManager>().RegisterUpPointHandler(new TracingGame.GameManager.UpPointHanler(SetGamePointObject));
                mGamePlaceholder.GetComponent<TracingGame.GameManager>().RegisterUpFinalPointHandler(new TracingGame.GameManager.UpFinalPointHanler(SetFinalGameScore));

                listAssetBundle.Add(ab);
                mGamePlaceholder.gameObject.name = "GameExtraTracing";
            }

        }
        else if (platformID == eGamePlatform.G_PLATFORM_EXTRA_RACING)
        {
            AssetBundleCreateRequest racingGame = AssetBundle.LoadFromFileAsync(bundleData);
            yield return racingGame;
            var ab = racingGame.assetBundle;
            if (ab == null)
            {
                try
                {
                    var _data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() },
                                {"ProfileId", DataManager.Instance.babilalaKeyProfile.profileid },
                                {"LoadExtraGame" , "LoadExtraGame" }
                            };
                    UsingFirebaseAnalytic.instance.TriggerEvents("part_download_again", _data);
                }
                catch (Exception e)
                {

                }
                DeletedFile(bundleData).Forget();
                int partId = DataManager.Instance.getIdPart();
                PartResourcesStatus partStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                partStatus.statusDoneResources = false;

                DataGameMapper dgm = new DataGameMapper();
                dgm.StartNewData(partId, true).Forget();
                partStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);

                yield return new WaitUntil(() =>
                {
                    return partStatus.statusDoneResources;
                });

                racingGame = AssetBundle.LoadFromFileAsync(bundleData);
                yield return racingGame;
                ab = racingGame.assetBundle;

            }
            if (ab != null)
            {
                AssetBundleRequest gameLoadingRequest = ab.LoadAssetAsync<GameObject>("GameExtra");
                yield return gameLoadingRequest;

                GameObject gameObj = gameLoadingRequest.asset as GameObject;
                if (gameObj != null)
                {
                    // Parented to mExtraPlaceholder, not to the parent argument.
                    mGamePlaceholder = Instantiate(gameObj, mExtraPlaceholder.transform);
                    RacingGame.GameManager racingGameManager = mGamePlaceholder.GetComponent<RacingGame.GameManager>();
                    racingGameManager.SetBundleData(ab);
                    mGamePlaceholder.GetComponent<RacingGame.GameManager>().SetGameID(gameID);
                    mGamePlaceholder.GetComponent<RacingGame.GameManager>().RegisterEndgame(new RacingGame.GameManager.GameEndCallback(OnExtraGameDone));
                    mGamePlaceholder.GetComponent<RacingGame.GameManager>().RegisterUpPointHandler(new RacingGame.QuestionController.UpPointHanler(SetGamePointObject));
                    mGamePlaceholder.GetComponent<RacingGame.GameManager>().RegisterUpFinalPointHandler(new RacingGame.QuestionController.UpFinalPointHanler(SetFinalGameScore));

                    listAssetBundle.Add(ab);
                    mGamePlaceholder.gameObject.name = "GameExtra";
                }
            }
            else
            {
                UsingFirebaseAnalytic.instance.TrackingBundleError(gameID.ToString());
                yield break;
            }
        }
    }

    protected bool IsExtraGame(eGamePlatform platform)
    {
        // Only the racing and tracing platforms count as extra games.
        if (platform == eGamePlatform.G_PLATFORM_EXTRA_RACING ||
            platform == eGamePlatform.G_PLATFORM_EXTRA_TRACING)
        {
            return true;
        }
        return false;
    }

    protected virtual GameObject LoadStoryLvl3Game(eGamePlatform platformID, int gameID, string bundleData, Transform parent)
    {
        // Instantiates the "StoryGameCtrl" asset inactive under parent. It wires the bundle, game
        // id, end and score callbacks and the speech recognizer, and keeps the bundle in
        // listAssetBundle. Returns null for any other platform, for a bundle that cannot be
        // opened, or when the asset is missing.
        if (platformID == eGamePlatform.G_PLATFORM_STORY_LVL3)
        {
            // This synchronous load blocks the frame. The caller leaves a null result out of
            // listGame, as it does a mini-game that failed to load.
            AssetBundle _assetBundle = AssetBundle.LoadFromFile(bundleData);
            if (_assetBundle == null)
            {
                UsingFirebaseAnalytic.instance.TrackingBundleError(gameID.ToString());
                return null;
            }
            GameObject _gamePlaceholder = _assetBundle.LoadAsset<GameObject>("StoryGameCtrl");
            if (_gamePlaceholder != null)
            {
                GameObject _game = Instantiate(_gamePlaceholder, parent);

                _game.SetActive(false);
                StoryGame.StoryCtrl _gameCtrl = _game.GetComponent<StoryGame.StoryCtrl>();
                _gameCtrl.AssignBundle(_assetBundle);
                _gameCtrl.SetGameID(gameID);
                _gameCtrl.RegisterEndgame(new StoryGame.StoryCtrl.GameEndCallback(NextStep));
                _gameCtrl.RegisterUpPointHandler(new StoryGame.StoryCtrl.UpPointHanler(SetGamePointObject));
                _gameCtrl.RegisterUpFinalPointHandler(new StoryGame.StoryCtrl.UpFinalPointHanler(SetFinalGameScore));
                _gameCtrl.customSpeechRecognizer = customSpeechRecognizer;
                listAssetBundle.Add(_assetBundle);
                _game.name = "StoryGameCtrl";
                return _game;
            }
            return null;
        }
        return null;
    }

    public virtual IEnumerator CreateListPartGame()
    {
        // Must come before any game is created, because games report scores into the upPoint
        // entries this creates.
        PrepareUpPointObj();

        yield return new WaitForSeconds(0.2f);

        // The same part lookup as Start; the part id must still be present in partIdentity here.
        _isLiveClass = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == DataManager.Instance.getIdPart()).isLiveClass;
        PartResourcesStatus _currentPartData = LessonAndPartIdentity.partIdentity.Find(x => x.partIdentity == DataManager.Instance.getIdPart());
        // Builds one object per step of the current part, in listStepsId order, then starts the
        // first one. With a local bundle path: extra games, story games, platforms 200 and above
        // through GameLoader, and anything else as a bundle mini-game. Without a path: a built-in
        // prefab. Loads run one after another because each load coroutine is awaited.
        for (int i = 0; i < _currentPartData.listStepsId.Count; i++)
        {
            // The platform number is the integer before the first dot, so "200.1" gives 200. A
            // code without a dot is parsed whole.
            int _platformType = int.Parse(APIRequest.instance.dicData[_currentPartData.listStepsId[i].ToString()].platform_code.Split('.')[0]);
            // Every step id needs an entry in GameDataPool.resources. An empty path selects the
            // built-in prefab path below.
            string bundleData = GameDataPool.resources[_currentPartData.listStepsId[i].ToString()].mBundleDataPath; // du lieu tai ve o local
            if (!string.IsNullOrEmpty(bundleData))
            {
                if (IsExtraGame((eGamePlatform)_platformType))
                {
                    yield return StartCoroutine(LoadExtraGame((eGamePlatform)_platformType, _currentPartData.listStepsId[i], bundleData, gameRoot));
                    // A racing game stays out of listGame and hides the default camera and canvas.
                    // It runs outside the step sequence and ends the part itself through
                    // OnExtraGameDone.
                    if (_platformType == (int)eGamePlatform.G_PLATFORM_EXTRA_RACING)
                    {
                        mDefaultCamera.SetActive(false);
                        mDefaultCanvas.SetActive(false);
                    }
                    else if (mGamePlaceholder)
                    {
                        // The tracing game joins the step sequence, hidden until its turn.
                        listGame.Add(mGamePlaceholder);
                        mGamePlaceholder.SetActive(false);
                        mGamePlaceholder = null;
                    }
                    continue;
                }
                else if (_platformType == (int)eGamePlatform.G_PLATFORM_STORY_LVL3)
                {
                    GameObject _gameObject = LoadStoryLvl3Game((eGamePlatform)_platformType, _currentPartData.listStepsId[i], bundleData, gameRoot);
                    // A story load that fails adds nothing, so the later steps shift down one
                    // place in listGame.
                    if (_gameObject != null)
                    {
                        listGame.Add(_gameObject);
                    }
                    continue;
                }
                else if (_platformType >= 200)
                {
                    // These games receive the same end and score callbacks as the others and are
                    // set up before being hidden.
                    AssetBundle _assetBundle = GameLoader.Instance.GetAssetBundle(bundleData);
                    IBigGame _game = GameLoader.Instance.LoadGame(_assetBundle, (eGamePlatform)_platformType, gameRoot);
                    _game.SetGameID(_currentPartData.listStepsId[i]);
                    _game.SetAssetBundle(_assetBundle);
                    _game.RegisterEndgame(new IBigGame.GameEndCallback(NextStep));
                    _game.RegisterUpPointHandler(new IBigGame.UpPointHanler(SetGamePointObject));
                    _game.RegisterUpFinalPointHandler(new IBigGame.UpFinalPointHanler(SetFinalGameScore));
                    _game.SetupGame();
                    _game.gameObject.SetActive(false);
                    listGame.Add(_game.gameObject);
                    continue;
                }
                yield return StartCoroutine(LoadMiniGame(bundleData, gameRoot, _currentPartData.listStepsId[i].ToString()));
                if (mGamePlaceholder != null)
                {
                    // A mini-game is added only if the instantiated object carries EduMiniGame.
                    // Otherwise the inactive instance stays under gameRoot without an entry.
                    MiniGameFrameWork.EduMiniGame _miniGame = mGamePlaceholder.GetComponent<MiniGameFrameWork.EduMiniGame>();
                    if (_miniGame != null)
                    {
                        _miniGame.SetGameId(_currentPartData.listStepsId[i]);
                        // In live class the mini-game gets no end callback, so finishing it does
                        // not advance serialStep.
                        if (!_isLiveClass)
                        {
                            _miniGame.RegisterEndgame(new MiniGameFrameWork.EduMiniGame.GameEndCallback(NextStep));
                        }
                        _miniGame.RegisterUpPointHandler(new MiniGameFrameWork.EduMiniGame.UpPointHanler(SetGamePointObject));
                        _miniGame.RegisterUpFinalPointHandler(new MiniGameFrameWork.EduMiniGame.UpFinalPointHanler(SetFinalGameScore));
                        _miniGame.mIspeakHandler?.SetSpeechPlugin(customSpeechRecognizer);
                        listGame.Add(mGamePlaceholder);
                    }
                    mGamePlaceholder = null;
                }
                continue;
            }
            // Reached only for steps with an empty bundle path.
            GameObject gameObj = null;
            if (_platformType == 6)
            {
                GameObject gameObjLoading = Resources.Load<GameObject>("GameVietChuNew_Resource");
                gameObj = Instantiate(gameObjLoading, gameRoot);
            }
            else
            {
                // GameType must have an element at this platform index, or this throws.
                gameObj = Instantiate(GameType[_platformType], gameRoot);
            }
            // Each built-in controller receives the step id. Platform numbers with no case here
            // are added without one.
            switch (_platformType)
            {
                case 1:
                    gameObj.GetComponent<Game_1_Demo.BindingDatasGame1>().gameID = _currentPartData.listStepsId[i];
                    break;
                case 2:
                    gameObj.GetComponent<Game_2.BindingDatasGame2>().gameID = _currentPartData.listStepsId[i];
                    break;
                case 4:
                    gameObj.GetComponent<Game_4.BindingDatasGame4>().gameID = _currentPartData.listStepsId[i];
                    break;
                case 3:
                    gameObj.GetComponent<GameKeoThaController>().gameId = _currentPartData.listStepsId[i];
                    break;
                case 8:
                    // Guide counter: the guide is shown on at most three runs in total, and only
                    // when isVietNamVersion holds. For example, a stored 2 shows the guide and
                    // stores 3, after which it is not shown again.
                    if (Define.isVietNamVersion() && PlayerPrefs.GetInt("isShowGuidingISpeak", 0) < 3)
                    {
                        int _index = PlayerPrefs.GetInt("isShowGuidingISpeak", 0);
                        PlayerPrefs.SetInt("isShowGuidingISpeak", _index + 1);
                        gameObj.GetComponent<GameISpeakManager>().isShowGuide = true;
                    }
                    // Both speech platforms use a GameSpeechController found among the children,
                    // inactive ones included. Platform 8 sets ISpeakLoai1 to true and platform 11
                    // sets it to false.
                    GameSpeechController _speakRecognizer = gameObj.GetComponentInChildren<GameSpeechController>(true);
                    _speakRecognizer.gameId = _currentPartData.listStepsId[i];
                    _speakRecognizer.ISpeakLoai1 = true;
                    break;
                case 11:
                    GameSpeechController _speakRecognizerVoice = gameObj.GetComponentInChildren<GameSpeechController>(true);
                    _speakRecognizerVoice.gameId = _currentPartData.listStepsId[i];
                    _speakRecognizerVoice.ISpeakLoai1 = false;
                    break;
                case 7:
                    gameObj.GetComponent<VideoGame>().gameId = _currentPartData.listStepsId[i];
                    gameObj.GetComponent<VideoGame>().typeVideo = 1;
                    // value is fixed, so typeVideo becomes 0 exactly when part_Code equals the
                    // code checked here; otherwise it stays 1.
                    string value = "videoCanSkip";
                    if (!"default".Equals(value) && DataManager.Instance.babilalaKeyString.part_Code.Equals("L1U01B01P01"))
                    {
                        gameObj.GetComponent<VideoGame>().typeVideo = 0;
                    }
                    break;
                case 6:
                    gameObj.GetComponent<NumberController>().gameId = _currentPartData.listStepsId[i];
                    break;
                case 13:
                    gameObj.GetComponent<Game2NewController>().gameId = _currentPartData.listStepsId[i];
                    break;
                case 12:
                    gameObj.GetComponent<BindingDatasGame12>().gameID = _currentPartData.listStepsId[i];
                    break;
                case 14:
                    gameObj.GetComponent<GameFlashCardManager>().gameID = _currentPartData.listStepsId[i];
                    break;
                case 15:
                    gameObj.GetComponent<GameThuyetTrinhManager>().gameID = _currentPartData.listStepsId[i];
                    break;
                case 16:
                    // Platform 16 uses the same VideoGame component with typeVideo 2.
                    gameObj.GetComponent<VideoGame>().gameId = _currentPartData.listStepsId[i];
                    gameObj.GetComponent<VideoGame>().typeVideo = 2;
                    break;
                case 19:
                    gameObj.GetComponent<Game19Controller>().gameID = _currentPartData.listStepsId[i];
                    break;
            }
            listGame.Add(gameObj);
        }
        // The shared video RenderTexture is cleared and released before the first step starts.
        videoTexture.DiscardContents();
        videoTexture.Release();
        loadingPanelController.OnListGameLoadingDone();

        if (!_isLiveClass)
        {
            // With at least one game, the first one is shown and given its intro while serialStep
            // is still 0. An empty list just yields one frame.
            if (listGame.Count > 0)
            {
                if (autoChangeStatePauseBtn != null)
                {
                    StopCoroutine(autoChangeStatePauseBtn);
                }

                if (listGame[0] != null)
                {
                    listGame[0].SetActive(true);
                }
                // Called without a step id, so the start event names the first step.
                StartStepsL1Action();
                // A first step tagged Video sets the status to VIDEO but, unlike NextStep, does
                // not hide the button.
                if (listGame[0].CompareTag("Video"))
                {
                    PauseBtnStatus = PAUSE_BTN_TRANSPARENCY.VIDEO;
                }
                else
                {
                    // The faint style applies only when isShowTrialLessonNewView is on and the
                    // lesson code equals the one checked. NextStep uses the same rule.
                    if (DataManager.Instance.babilalaKeyBool.isShowTrialLessonNewView && "L1U01B01".Equals(DataManager.Instance.babilalaKeyString.lesson_Code))
                    {
                        PauseBtnStatus = PAUSE_BTN_TRANSPARENCY.ALMOST_TRANSPARENT;
                    }
                    else
                    {
                        PauseBtnStatus = PAUSE_BTN_TRANSPARENCY.OPAQUE;
                    }
                }

                MiniGameFrameWork.EduMiniGame _game = listGame[0].GetComponent<MiniGameFrameWork.EduMiniGame>();
                if (_game)
                {
                    _game.StartIntro();
                }
            }
            else
            {
                yield return null;
            }
        }

        // On the non-live path the loading panel is destroyed here. loadingPanelController is
        // nulled further down. The live path destroys it in its own branch instead.
        loadingPanelController.panelLoading.gameObject.SetActive(false);
        Destroy(loadingPanelController.panelLoading.gameObject);
        Destroy(loadingPanelController);

        PopupManager.HideAll(); // close popup when start first invironment for a new part


        int _partId = DataManager.Instance.getIdPart();
        string _partIdString = _partId.ToString();
        if (DataManager.Instance.babilalaKeyString.lesson_Code.Equals("L1U01B01"))
        {
            TrackingOpenPartL1(_partIdString);
        }

        string _timeTrackerJalnenix = string.Empty;
        if (!_isLiveClass)
        {
            // Timing for a fresh download is logged here, once per load. Parts recorded locally
            // before Start are skipped, and both strings come from the same mDownloadTime.
            if (mIsNewDownloadPart
            && !hasPartInfoDataLocal
           )
            {
                // update log firebase
                timeEnd = DateTime.UtcNow;
                string _timeTracker = getTimeTracking(mDownloadTime, false);
                _timeTrackerJalnenix = getTimeTracking(mDownloadTime, true);
                switch (DataManager.Instance.babilalaState.stateGameThread)
                {
                    case STATE_DOWNLOAD_THREAD.ENGLISH:
                        {
                            var data = new Dictionary<string, string>
                            {
                                {"PartId" , _partIdString},
                                {"DownloadTime", _timeTracker }
                            };
                            UsingFirebaseAnalytic.instance.TriggerTimeDownloadPartFirebase(data);

                            var dataJalnenix = new Dictionary<string, string>
                            {
                                {"PartId" , _partIdString},
                                {"DownloadTime", _timeTrackerJalnenix }
                            };
                            UsingFirebaseAnalytic.instance.TriggerTimeDownloadPartJalnenix(dataJalnenix, timeStart.ToString(), timeEnd.ToString());
                            break;
                        }
                    case STATE_DOWNLOAD_THREAD.MATH:
                        {
                            int partId = DataManager.Instance.getIdPart();
                            string parId = partId.ToString();
                            var dataFirebase = new Dictionary<string, string>
                            {
                                {"PartId" , parId},
                                {"DownloadTime", _timeTracker }
                            };
                            UsingFirebaseAnalytic.instance.TriggerTimeDownloadMathFirebase(dataFirebase);

                            var dataJalnenix = new Dictionary<string, string>
                            {
                                {"PartId" , parId},
                                {"DownloadTime", _timeTrackerJalnenix }
                            };
                            UsingFirebaseAnalytic.instance.TriggerTimeDownloadMathJalnenix(dataJalnenix, timeStart.ToString(), timeEnd.ToString());
                            break;
                        }
                }
            }
            // idStep starts at the first step id, and NextStep moves it forward. timeStartStep
            // starts the step clock.
            if (_currentPartData.listStepsId.Count > 0)
            {
                DataManager.Instance.babilalaKeyInt.idStep = _currentPartData.listStepsId[0];
            }
            DataManager.Instance.babilalaDate.timeStartStep = DateTime.Now;
            loadingPanelController = null;
        }
        else
        {
            // Live class logs timing on every load, whether or not the part was newly downloaded,
            // and then shows PanelLiveClass.
            int _partIdLiveClass = DataManager.Instance.getIdPart();
            string _partIdLiveClassString = _partIdLiveClass.ToString();
            // update log firebase
            string _timeTrackerLiveClass = getTimeTracking(mDownloadTime, false);
            _timeTrackerJalnenix = getTimeTracking(mDownloadTime, true);
            var data = new Dictionary<string, string>
            {
                {"PartId" , _partIdLiveClassString},
                {"DownloadTime", _timeTrackerLiveClass }
            };
            UsingFirebaseAnalytic.instance.TriggerTimeDownloadLiveClassFirebase(data);

            var dataJalnenix = new Dictionary<string, string>
            {
                {"PartId" , _partIdLiveClassString},
                {"DownloadTime", _timeTrackerJalnenix }
            };
            UsingFirebaseAnalytic.instance.TriggerTimeDownloadLiveClassJalnenix(dataJalnenix, timeStart.ToString(), timeEnd.ToString());
            PanelLiveClass.SetActive(true);
            loadingPanelController.panelLoading.gameObject.SetActive(false);
            Destroy(loadingPanelController.panelLoading.gameObject);
            Destroy(loadingPanelController);
            loadingPanelController = null;
        }

        // The pause button is shown only now that the games exist.
        buttonPause.SetActive(true);
        // Load-done events are sent only for parts that needed downloading at Start.
        if (mIsNewDownloadPart)
        {
            if (!_isLiveClass)
            {
                switch (DataManager.Instance.babilalaState.stateGameThread)
                {
                    case STATE_DOWNLOAD_THREAD.ENGLISH:
                        {
                            var _data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() }
                            };
                            UsingFirebaseAnalytic.instance.TriggerPartLoadDoneNewDownloaded(_data);
                            break;
                        }
                    case STATE_DOWNLOAD_THREAD.MATH:
                        {
                            var _data = new Dictionary<string, string>
                            {
                                {"PartId" , DataManager.Instance.getIdPart().ToString() }
                            };
                            UsingFirebaseAnalytic.instance.TriggerMathLoadDoneNewdownloaded(_data);
                            break;
                        }
                }
            }
            else
            {
                var _data = new Dictionary<string, string>
                {
                    {"PartId" , DataManager.Instance.getIdPart().ToString() }
                };
                UsingFirebaseAnalytic.instance.TriggerLiveClassLoadDoneNewdownloaded(_data);
            }
        }

        MaterialUpdater materialUpgrade = new MaterialUpdater();
        StartCoroutine(materialUpgrade.UpdateDeprecatedMaterials());

        // Runs last, so every step object under gameRoot is covered, inactive ones included.
        ChangeShaderTypeOnSpineAnim();
    }


    #region "SpindleShader"
    protected virtual void ChangeShaderTypeOnSpineAnim()
    {
        // Swaps the "Spine/Skeleton" shader for "Sprites/Default" on renderers under gameRoot. It
        // also gives particle systems whose name contains "starexplosion", and that have children,
        // newMat2 as material and five particles in their first burst. Changing sharedMaterial
        // alters the material asset itself, so every renderer using that material changes too.
        // Each loop sits in one try block, so an exception, such as a system with no burst at
        // index 0, is logged and ends that whole loop.
        Shader shaderSpine = Shader.Find("Sprites/Default");

        MeshRenderer[] meshrendererList = gameRoot.GetComponentsInChildren<MeshRenderer>(true);

        if (meshrendererList != null && meshrendererList.Length > 0)
        {
            try
            {
                foreach (MeshRenderer mr in meshrendererList)
                {

                    if (mr.sharedMaterial != null && mr.sharedMaterial.shader != null && "Spine/Skeleton".Equals(mr.sharedMaterial.shader.name))
                    {
                        mr.sharedMaterial.shader = shaderSpine;

                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
        }

        Shader shaderParticle = Shader.Find("Particles/Standard Unlit");


        ParticleSystem[] systemList = gameRoot.GetComponentsInChildren<ParticleSystem>(true);
        if (systemList != null && systemList.Length > 0)
        {
            try
            {
                foreach (ParticleSystem ps in systemList)
                {
                    // The name test ignores case because the name is lowered first.
                    if (ps.gameObject.name.ToLower().Contains("starexplosion"))
                    {
                        if (ps.transform.childCount > 0)
                        {
                            ps.GetComponent<ParticleSystemRenderer>().sharedMaterial = newMat2;
                            var emission = ps.emission;
                            ParticleSystem.Burst burst = emission.GetBurst(0);
                            burst.count = 5;
                            emission.SetBurst(0, burst);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
        }
    }

    #endregion "SpindleShader"

    /// <summary>
    /// With isPostToServerJalnenix set, the exact rounded seconds are returned, for example 42.6
    /// gives "New_43". Otherwise coarse buckets are used. The first bucket and the upper bounds
    /// read mDownloadTime, not the argument.
    /// </summary>
    public string getTimeTracking(float timeTracking, bool isPostToServerJalnenix)
    {
        string _currentTime = string.Empty;
        if (isPostToServerJalnenix)
        {
            _currentTime = "New_" + Mathf.RoundToInt(timeTracking).ToString();
            return _currentTime;
        }
        // Every caller shown passes mDownloadTime, so the argument and the field agree. For
        // example, 80 gives "New_80", 250 gives "New_100-300", 5000 gives "New_1000-100000", and
        // more than 1000000 gives "New_1m".
        if (timeTracking <= 100f)
        {
            _currentTime = "New_" + Mathf.RoundToInt(mDownloadTime).ToString();
        }
        else if (timeTracking > 100f && mDownloadTime <= 300)
        {
            _currentTime = "New_100-300";
        }
        else if (timeTracking > 300f && mDownloadTime <= 1000)
        {
            _currentTime = "New_300-1000";
        }
        else if (timeTracking > 1000f && mDownloadTime <= 100000)
        {
            _currentTime = "New_1000-100000";
        }
        else if (timeTracking > 100000f && mDownloadTime <= 1000000)
        {
            _currentTime = "New_100000-1000000";
        }
        else
        {
            _currentTime = "New_1m";
        }
        return _currentTime;
    }

    #region getListPoint

    public virtual void SetGamePointObject(int gameId, int turn, string turnContent, int score, int time, string typeGame, string rateTimeOut)
    {
        // Stores one round's content and score under the turn number, and a repeated turn replaces
        // the earlier entry. Time, game type and timeout rate are overwritten on each call, so
        // they hold the latest round's values. Requires the entry PrepareUpPointObj created for
        // gameId. Live class is ignored.
        if (_isLiveClass)
        {
            return;
        }
        if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(turn.ToString()))
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()].result[turn.ToString()] = CreateInfoPerRound(turnContent, score);
        }
        else
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(turn.ToString(), CreateInfoPerRound(turnContent, score));
        }
        APIRequest.instance.upPoint.steps[gameId.ToString()].time = Mathf.RoundToInt(time);
        APIRequest.instance.upPoint.steps[gameId.ToString()].typeGame = typeGame;
        APIRequest.instance.upPoint.steps[gameId.ToString()].rateTimeOut = rateTimeOut;
    }
    public virtual void SetFinalGameScore(int gameId, int finalScore, int time, string typeGame, string rateTimeOut)
    {
        // The final score replaces the step's point, including the 100 preset for video steps. In
        // live class the score and time go to LiveClassController's static fields instead.
        if (_isLiveClass)
        {
            LiveClassController.scroreLiveClass = finalScore;
            LiveClassController.timeLiveClass = time;
            return;
        }
        APIRequest.instance.upPoint.steps[gameId.ToString()].point = finalScore;
        APIRequest.instance.upPoint.steps[gameId.ToString()].time = time;
        APIRequest.instance.upPoint.steps[gameId.ToString()].typeGame = typeGame;
        APIRequest.instance.upPoint.steps[gameId.ToString()].rateTimeOut = rateTimeOut;
    }

    private InfoPerRound CreateInfoPerRound(string contentString, int point)
    {
        return new InfoPerRound
        {
            content = contentString,
            point = point
        };
    }

    #endregion

    public async UniTaskVoid downloadNgamGameByPartId(int idLession, List<int> lstId, bool downForCurrentLevel)
    {
        // Handles the part ids one at a time. It waits for each part's game list and, on success,
        // starts that part's download without waiting for it, so downloads can overlap with later
        // list requests. A failed list request skips the part silently. Only the error handler is
        // registered.
        var res = false;
        DataGameMapper _download;
        foreach (int _idPart in lstId)
        {
            res = await APIRequest.instance.TaskGetListGameNgam(_idPart);
            if (res)
            {
                _download = new DataGameMapper();
                _download.AddInstance(_download);
                _download.RegisterDownloadError(OnDownloadError);
                _download.StartNewDataNgam(idLession, _idPart, downForCurrentLevel).Forget();
            }
            
        }
        return;

    }

    public virtual void OnClickSkipVideoButton()
    {
        // Ends the current step as if the game had finished. The step id comes from listStepsId at
        // serialStep, or is 0 when out of range, and NextStep advances in either case.
        PartResourcesStatus _currentPartData = LessonAndPartIdentity.partIdentity.Find(x => x.partIdentity == DataManager.Instance.getIdPart());
        int _stepId = 0;

        if (_currentPartData.listStepsId.Count > 0 && serialStep >= 0 && serialStep <= (_currentPartData.listStepsId.Count - 1))
        {
            _stepId = _currentPartData.listStepsId[serialStep];
        }

        NextStep(_stepId);
    }

    public virtual void NextStep(int idGame)
    {
        // Each game's end callback calls this, and it is ignored while a quit panel is open. In
        // the category-details scene, CategoryDetailController.OnGameEnded takes over, which
        // requires this instance to be that subclass. Otherwise it advances serialStep, shows that
        // game and hides the rest, and ends the part once serialStep reaches listGame.Count. For
        // example, with three games the call that moves serialStep from 2 to 3 opens the rating
        // scene.
        GameObject panelQuit = GameObject.FindGameObjectWithTag("PanelQuit");
        if (panelQuit)
        {
            return;
        }
        // if Part begin "Category Meo Meo bin bin"
        if (Define.getNameScene().Equals(Define.SCENE_CATEGORY_DETAILS))
        {
            gameRoot.GetChild(0).gameObject.SetActive(false);
            SoundManager.instance.StopfxSource();
            CategoryDetailController mCategoryDetailController = this as CategoryDetailController;
            StartCoroutine(mCategoryDetailController.OnGameEnded());
            return;
        }
        // Logged for this one part code only, with idGame as the step.
        if (DataManager.Instance?.babilalaKeyString.part_Code == "L1U01B01P01")
        {
            StartCoroutine(APIRequest.instance.ApiSaveLogReport(DataManager.Instance.babilalaKeyProfile.userId, DataManager.Instance.babilalaKeyProfile.deviceId, DataManager.Instance.babilalaKeyInt.idLesson.ToString(), DataManager.Instance.getIdPart().ToString(), idGame.ToString(), "9"));
        }

        // End tracking reads the point already stored for idGame, so only scores reported before
        // this call count.
        EndStepsL1Action(idGame);
        serialStep++;
        if (autoChangeStatePauseBtn != null)
        {
            StopCoroutine(autoChangeStatePauseBtn);
        } 
        // When serialStep is in range, each pass shows or hides one entry. When it is past the
        // end, the first pass hides entry 0, ends the part and returns. An empty listGame skips
        // the loop, so the part does not end here.
        for (int i = 0; i < listGame.Count; i++)
        {
            if (serialStep < listGame.Count)
            {
                if (i == serialStep)
                {
                    listGame[i].SetActive(true);
                    // idGame is passed so that the start event names the step after it.
                    StartStepsL1Action(idGame);

                    MiniGameFrameWork.EduMiniGame _game = listGame[i].GetComponent<MiniGameFrameWork.EduMiniGame>();
                    if (_game)
                    {
                        _game.StartIntro();
                    }

                    // Video steps hide the pause button. Other steps show it with the same styling
                    // rule as the first step.
                    if (listGame[i].CompareTag("Video"))
                    {
                        buttonPause.gameObject.SetActive(false);
                        PauseBtnStatus = PAUSE_BTN_TRANSPARENCY.VIDEO;
                    }
                    else
                    {
                        buttonPause.gameObject.SetActive(true);
                        if (DataManager.Instance.babilalaKeyBool.isShowTrialLessonNewView && "L1U01B01".Equals(DataManager.Instance.babilalaKeyString.lesson_Code))
                        {
                            PauseBtnStatus = PAUSE_BTN_TRANSPARENCY.ALMOST_TRANSPARENT;
                        }
                        else
                        {
                            PauseBtnStatus = PAUSE_BTN_TRANSPARENCY.OPAQUE;
                        }
                    }
                }
                else
                {
                    listGame[i].SetActive(false);
                }
                continue;
            }
            listGame[i].SetActive(false);
            OnPartEnded(); // game done
            return;
        }
        // This records the id of the step now shown, the one after idGame in the part's steps, as
        // CreateListPartGame records the first step's id.
        List<int> _stepsId = LessonAndPartIdentity.partIdentity.Find(x => x.partIdentity == DataManager.Instance.getIdPart()).listStepsId;
        int _stepIndex = _stepsId.IndexOf(idGame);
        DataManager.Instance.babilalaKeyInt.idStep = _stepIndex >= 0 && _stepIndex < _stepsId.Count - 1 ? _stepsId[_stepIndex + 1] : idGame;
        DataManager.Instance.babilalaDate.timeStartStep = DateTime.Now;
    }

    public void OnPartEnded()
    {
        // Restores the default camera and canvas, which a racing game hides, then opens the rating
        // scene with DataManager's average point.
        mDefaultCamera.SetActive(true);
        mDefaultCanvas.SetActive(true);
        GoToPartRatingScene();
    }

    private void GoToPartRatingScene()
    {
        float Rating = DataManager.Instance.CalAvgPoint();
        DataManager.Instance.ShowPartRatingScene(Rating);
        // Marks that the rating scene was reached from the game.
        DataManager.Instance.babilalaKeyBool.isFromSceneGame = true;
        Define.loadScene(Define.SCENE_PART_RATING);
    }

    public void OnExtraGameDone(int gameid)
    {
        // Racing games end here. Without a DataManager instance, it follows the category flow: it
        // hides the first child of mExtraPlaceholder and requires this to be a
        // CategoryDetailController. Otherwise the whole part ends.
        if (DataManager.Instance == null)
        {
            mExtraPlaceholder.transform.GetChild(0).gameObject.SetActive(false);
            SoundManager.instance.StopfxSource();
            CategoryDetailController mCategoryDetailController = this as CategoryDetailController;
            StartCoroutine(mCategoryDetailController.OnGameEnded());
            return;
        }

        OnPartEnded();
    }

    public virtual void OnClickQuitGame()
    {
        // Records whether home is reached from the game scene, then loads home.
        string nameScene = Define.getNameScene();
        if (nameScene.Equals(Define.SCENE_GAME))
        {
            DataManager.Instance.babilalaKeyBool.isFromSceneGame = true;
        }
        else
        {
            DataManager.Instance.babilalaKeyBool.isFromSceneGame = false;
        }
        Define.loadScene(Define.SCENE_HOME);
    }

    public virtual void PlayCurrentVideo()
    {
        // Plays only when the current entry is tagged Video, is active and has a VideoGame
        // component.
        if (listGame != null)
        {
            // After the last step serialStep equals Count, and there is no step to play.
            if (serialStep < listGame.Count)
            {
                if (listGame[serialStep].CompareTag("Video"))
                {
                    if (listGame[serialStep].activeSelf)
                    {
                        listGame[serialStep].GetComponent<VideoGame>()?.PlayVideo();
                    }
                }
            }
        }
    }

    protected virtual void PauseCurrentVideo()
    {
        // Same checks as PlayCurrentVideo, but pauses the video instead.
        if (listGame != null)
        {
            if (serialStep < listGame.Count)
            {
                if (listGame[serialStep].CompareTag("Video"))
                {
                    if (listGame[serialStep].activeSelf)
                    {
                        listGame[serialStep].GetComponent<VideoGame>()?.PauseVideo();
                    }
                }
            }
        }
    }

    protected void OnApplicationPause(bool pause)
    {
        // Unity calls this when the application is paused or resumed, and the quit-panel handler
        // calls it directly. Pausing posts OnPause, pauses the current video and sound, and stops
        // scaled time, which also freezes mDownloadTime and WaitForSeconds. Resuming posts
        // OnUnPause and restores video, sound and time scale. It does not resume a mini-game or
        // story game; OnStepResume does that.
        if (pause)
        {
            if (EventDispatcher.Instance)
            {
                this.PostEvent(EventID.OnPause);
            }

            PauseCurrentVideo();
            Time.timeScale = 0;
            SoundManager.instance.PauseFxAndMusic();
            // Extra report for this unit id only, using the stored idStep.
            if (DataManager.Instance.babilalaKeyInt.idUnit == 48)
            {
                StartCoroutine(APIRequest.instance.ApiSaveLogReport(DataManager.Instance.babilalaKeyProfile.userId, DataManager.Instance.babilalaKeyProfile.deviceId, DataManager.Instance.babilalaKeyInt.idLesson.ToString(), DataManager.Instance.getIdPart().ToString(), DataManager.Instance.babilalaKeyInt.idStep.ToString(), "15"));
            }
            // Guarded because serialStep equals listGame.Count after the last step.
            if (serialStep < listGame.Count)
            {
                MiniGameFrameWork.EduMiniGame _game = listGame[serialStep].GetComponent<MiniGameFrameWork.EduMiniGame>();
                if (_game)
                {
                    _game.OnPauseGame();
                }

                StoryGame.StoryCtrl _story = listGame[serialStep].GetComponent<StoryGame.StoryCtrl>();
                if (_story)
                {
                    _story.OnPauseGame();
                }
            }
        }
        else
        {
            if (EventDispatcher.Instance)
            {
                this.PostEvent(EventID.OnUnPause);
            }
            PlayCurrentVideo();
            SoundManager.instance.PlayFxAndMusic();
            Time.timeScale = 1;
        }
    }

    // When User has a new pin code and click "back" current UI && resume the game
    public virtual void OnStepResume()
    {
        // Resumes whichever of the two game kinds the current entry carries. An object with both
        // components has both resumed.
        if (serialStep < listGame.Count)
        {
            MiniGameFrameWork.EduMiniGame _game = listGame[serialStep].GetComponent<MiniGameFrameWork.EduMiniGame>();
            if (_game)
            {
                _game.OnResumeGame();
            }

            StoryGame.StoryCtrl _story = listGame[serialStep].GetComponent<StoryGame.StoryCtrl>();
            if (_story)
            {
                _story.OnResumeGame();
            }
        }
    }

    protected virtual void CheckAndCreatePanelQuit(Action<bool> action)
    {
        // Toggles the quit panel and tells the caller which way it went. action(true) is called
        // just before a new panel is created under canvas_2, and action(false) before an open one
        // is destroyed. Nothing happens while the PartRating scene is loaded, and no panel opens
        // while the current ISpeak game shows its guide.
        if (!SceneManager.GetSceneByName("PartRating").isLoaded)
        {
            GameObject panelQuit = GameObject.FindGameObjectWithTag("PanelQuit");
            if (panelQuit == null)
            {
                if (!CheckGuideGameISpeakAvailable())
                {
                    action(true);
                    panelQuit = GameObject.Instantiate(panelQuitPrefab, canvas_2);
                    // With overrideSorting set, the panel uses its own sorting order instead of
                    // inheriting the parent canvas's.
                    panelQuit.GetComponent<Canvas>().overrideSorting = true;
                }
            }
            else
            {
                action(false);
                Destroy(panelQuit);
            }
        }
    }
    bool CheckGuideGameISpeakAvailable()
    {
        // True only when the current entry has a GameISpeakManager whose guide object is active in
        // the hierarchy.
        if (listGame != null)
        {
            if (serialStep < listGame.Count)
            {
                GameISpeakManager _game = listGame[serialStep].GetComponent<GameISpeakManager>();

                if (_game && _game.guide && _game.guide.activeInHierarchy)
                {
                    return true;
                }
            }
        }
        return false;
    }

    void OnApplicationQuit()
    {
        // Cancels DataGameMapper's work when the app quits; OnDestroy does the same.
        DataGameMapper.UseCancellationTokenSource();
    }

    void OnDestroy()
    {
        // Clears the shared statusDownloadStep state, releases bundles and cancels downloads
        // before the lists are dropped. UnloadAllBundle reads listAssetBundle, so it has to run
        // before that field is set to null.
        LessonAndPartIdentity.statusDownloadStep.Clear();
        UnloadAllBundle();
        DataGameMapper.UseCancellationTokenSource();
        listCharacter = null;

        listAssetBundle = null;
    }

    protected virtual void UnloadAllBundle()
    {
        // Shows the loading object. Then, if any bundle is held, it scales every step game to zero
        // before unloading each bundle with Unload(true), which also destroys the assets loaded
        // from it. Entries become null but the list keeps its length, so a second call from quit
        // and then destroy skips them.
        ShowLoading(true);
        if (listAssetBundle.Count > 0)
        {
            foreach (GameObject _game in listGame)
            {
                _game.transform.localScale = Vector3.zero;
            }
            for (int i = 0; i < listAssetBundle.Count; i++)
            {
                if (listAssetBundle[i] != null)
                {
                    listAssetBundle[i].Unload(true);
                    listAssetBundle[i] = null;
                }
            }
        }
    }

    #region AddNew Tracking
    public void TrackingOpenPartL1(string partId = "unknown")
    {
        // Sends the open_part_L1 event through DataManager's server tracking, with partId or
        // "unknown".
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("trigger_event", "open_part_L1");
        parameters.Add("PartId", partId);
        DataManager.Instance.TrackingForBabilalaServer(parameters);
    }

    private void TrackStartStepsL1(string eventName = "unknown", int stepId = -1)
    {
        // Sends the profile, part and step ids with the given event name. A stepId of -1 means no
        // next step was found.
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["ProifileId"] = DataManager.Instance.babilalaKeyProfile.profileid;
        parameters["PartId"] = DataManager.Instance.getIdPart().ToString();
        parameters["StepId"] = stepId.ToString();
        parameters.Add("trigger_event", eventName);
        DataManager.Instance.TrackingForBabilalaServer(parameters);

    }

    private void TrackEndStepsL1(string eventName = "unknown", int stepId = -1, float pointOfStep = -1)
    {
        // Same as TrackStartStepsL1 plus the step's point, which is -1 when the step has no
        // upPoint entry.
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["ProifileId"] = DataManager.Instance.babilalaKeyProfile.profileid;
        parameters["PartId"] = DataManager.Instance.getIdPart().ToString();
        parameters["StepId"] = stepId.ToString();
        parameters["Point"] = (pointOfStep).ToString();
        parameters.Add("trigger_event", eventName);
        DataManager.Instance.TrackingForBabilalaServer(parameters);

    }

    private void StartStepsL1Action(int stepId = -1)
    {
        // Runs only for the lesson code checked here. It tracks the step about to start: the first
        // step when stepId is 0 or less, otherwise the step after stepId. For example, steps [101,
        // 102, 103] with stepId 102 give 103, and with 103 or an unknown id give -1. Part codes
        // other than the three listed send "unknown".
        if ("L1U01B01".Equals(DataManager.Instance.babilalaKeyString.lesson_Code))
        {
            PartResourcesStatus _currentPartData = LessonAndPartIdentity.partIdentity.Find(x => x.partIdentity == DataManager.Instance.getIdPart());
            if (_currentPartData.listStepsId.Count > 0)
            {
                string nameSignalEvent = "unknown";
                int nextStepId = -1;
                if (stepId <= 0)
                {
                    nextStepId = _currentPartData.listStepsId[0];
                }
                else
                {
                    if (_currentPartData.listStepsId.Contains(stepId))
                    {
                        int index = _currentPartData.listStepsId.IndexOf(stepId);
                        if (index >= 0 && index < _currentPartData.listStepsId.Count - 1)
                        {
                            nextStepId = _currentPartData.listStepsId[index + 1];
                        }
                    }
                }
                if ("L1U01B01P01".Equals(DataManager.Instance?.babilalaKeyString.part_Code))
                {
                    nameSignalEvent = "start_stepN_P1L1";
                }
                else if ("L1U01B01P02".Equals(DataManager.Instance?.babilalaKeyString.part_Code))
                {
                    nameSignalEvent = "start_stepN_P2L1";
                }
                else if ("L1U01B01P03".Equals(DataManager.Instance?.babilalaKeyString.part_Code))
                {
                    nameSignalEvent = "start_stepN_P3L1";
                }
                TrackStartStepsL1(nameSignalEvent, nextStepId);
            }
        }
    }

    private void EndStepsL1Action(int stepId = -1)
    {
        // Tracks the finished step with its stored point, for the same lesson code. Part codes
        // outside the three listed send "unknown".
        if ("L1U01B01".Equals(DataManager.Instance.babilalaKeyString.lesson_Code))
        {
            string nameSignalEvent = "unknown";
            if ("L1U01B01P01".Equals(DataManager.Instance?.babilalaKeyString.part_Code))
            {
                nameSignalEvent = "finish_stepN_P1L1";
            }
            else if ("L1U01B01P02".Equals(DataManager.Instance?.babilalaKeyString.part_Code))
            {
                nameSignalEvent = "finish_stepN_P2L1";
            }
            else if ("L1U01B01P03".Equals(DataManager.Instance?.babilalaKeyString.part_Code))
            {
                nameSignalEvent = "finish_stepN_P3L1";
            }
            float stepPoint = -1;
            if (APIRequest.instance.upPoint.steps.ContainsKey(stepId.ToString()))
            {
                stepPoint = APIRequest.instance.upPoint.steps[stepId.ToString()].point;
            }
            TrackEndStepsL1(nameSignalEvent, stepId, stepPoint);
        }
    }
    #endregion
}

/*
 * Scene-level controller of the event that owns the panels, background music and saved sticker
 * positions. Start opens the envelope panel directly when entry came from the home popup, and the
 * main menu otherwise. It then starts an unawaited fetch of saved positions and resets the entry
 * mode to DEFAULT, so the next entry shows the main menu. Panel switches go through
 * SetDeactiveAllPanelExceptOne, and the collection and envelope panels are initialized right after
 * being shown. The static Instance lets the sticker menus read and store dataTet2025.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;

public class TetEventManager : MonoBehaviour
{
    public static TetEventManager Instance;
    
    [SerializeField] private TetEventHomeMenu mMainMenu;
    [SerializeField] private GameObject mRules;
    [SerializeField] private TetEventListLixiMenu mOpenSticker;
    [SerializeField] private Tet2024StickerListMenu mStickerCollection;
    [SerializeField] private List<GameObject> mAllPanel;

    [SerializeField] private AudioClip bgMusic;
    [SerializeField] private AudioSource musicSource;

    /// <summary>
    /// Null until the fetch succeeds; the collection board reads it and writes it back after
    /// saving.
    /// </summary>
    public Dictionary<string, float[]> dataTet2025;
    
    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            return;
        }
        // Destroy(this) removes only this component and leaves the duplicate's GameObject in
        // place.
        Destroy(this);
    }
    
    private void Start()
    {
        if (Tet2024EventManager.CurrentInput == Tet2024EventManager.CURRENT_PROCESS.POPUP_HOME)
        {
            ShowOpenLuckyMoneyPanel();
            // PlayARound has already run inside ShowOpenLuckyMoneyPanel by the time this flag is
            // set.
            mOpenSticker.IsFromPopupHome = true;
        }
        else
        {
            ShowMainMenu();
        }
        
        GetPosStickerTet2025().Forget();

        PlayMusicBG();
        Tet2024EventManager.CurrentInput = Tet2024EventManager.CURRENT_PROCESS.DEFAULT;
    }

    private void OnDestroy()
    {
        musicSource.Stop();
        musicSource.clip = null;
        bgMusic = null;
        musicSource = null;
        // Clearing Instance allows the next scene load to register a new manager; a second
        // manager that removed itself in Awake leaves the first one registered.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void SetDeactiveAllPanelExceptOne(GameObject activeObj)
    {
        // If activeObj is not in the list, every panel is hidden.
        foreach (var panel in mAllPanel)
        {
            if (activeObj == panel)
            {
                panel.SetActive(true);
            }
            else
            {
                panel.SetActive(false);   
            }
        }
    }
    
    private void PlayMusicBG()
    {
        if (musicSource && bgMusic)
        {
            musicSource.loop = true;
            musicSource.clip = bgMusic;
            musicSource.Play();
        }
    }

    public void BackToHome()
    {
        Define.loadScene(Define.SCENE_HOME);
    }

    public void GoToStickerScene()
    {
        WaitingCycle.WaitingForResponse();
        // The result callback is empty; after a fixed one-second delay the scene loads whether or
        // not the request has finished.
        StartCoroutine(APIRequest.instance.ApiProfileUser(x => { }));
        TaskUtil.Delay(this, () =>
        {
            Tet2024EventManager.MOpenStickerScene = true;
            Define.loadScene(Define.SCENE_HOME_STICKER);
            WaitingCycle.HideCycle();
        }, 1f);
    }
    
    public void HideRulesPanel()
    {
        ShowRulesPanel(false);
    }
    
    public void ShowRulesPanel(bool isShow)
    {
        if (mRules)
        {
            mRules.SetActive(isShow);
        }
    }
    
    public void ShowMainMenu()
    {
        if (mMainMenu)
        {
            SetDeactiveAllPanelExceptOne(mMainMenu.gameObject);
        }
    }
    
    public void ShowOpenLuckyMoneyPanel()
    {
        if (mOpenSticker)
        {
            SetDeactiveAllPanelExceptOne(mOpenSticker.gameObject);
            mOpenSticker.PlayARound();
        }
    }
    
    public void ShowCollectionStickerPanel()
    {
        if (mStickerCollection)
        {
            SetDeactiveAllPanelExceptOne(mStickerCollection.gameObject);
            mStickerCollection.InitCollection();
        }
    }

    public void CallRatingService()
    {
        StartCoroutine(UseRatingService());
    }
    
    IEnumerator UseRatingService()
    {
        yield return null;
    }

    void CallReviewIOS()
    {
    }
    
    #region API TetSticker

    private async UniTaskVoid GetPosStickerTet2025()
    {
        string posString = await APIRequest.instance.TaskGetTet2024StickerPosition(DataManager.Instance.babilalaKeyProfile.profileid,
            DataManager.Instance.babilalaKeyProfile.token,
            PanelSticker.EVENT2025_POSITION,"1");

        if (!string.IsNullOrEmpty(posString))
        {
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
            
            var stickerPositions = JsonConvert.DeserializeObject<DataGetUserSeting>(posString, jsonSettings);
            // Data is kept only when the payload parses and resultCode is the string "1";
            // otherwise dataTet2025 is left as it was.
            if (stickerPositions != null && "1".Equals(stickerPositions.resultCode) && stickerPositions.data != null)
            {
                dataTet2025 = stickerPositions.data;
            }
        }
    }
    #endregion
    
}

/*
 * Runs the lobby around the mini-games. While no game is held, Update turns an exclamation mark on
 * the delivery button on and off in a repeating cycle. StarGame launches a game from either a
 * prefab list or an asset-bundle path list, both indexed by the same game index. Launching pauses
 * the lobby music, plays the walk-in and section sounds, reuses or randomly picks a character,
 * initializes the game at the supermarket lobby level and hides the lobby menu. The game reports
 * back through the EndGame callback bound at start, which restores music and menu, restarts the
 * cycle and releases the character.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LobbyGame
{
    public class LobbyGameManager : MonoBehaviour
    {
        /// <summary>
        /// Game prefabs used when _useBundle is false; an index passed to StarGame must also be
        /// valid for audioEnterSection.
        /// </summary>
        [SerializeField] private List<ILorrorixGame> _ListGamePref;

        /// <summary>
        /// Seconds the exclamation mark stays hidden and then shown in each delivery cycle; with 30
        /// and 30 it is off for 30 s, on for 30 s, and so on.
        /// </summary>
        [SerializeField] private int _timeShowDelivery = 30, _timeHideDelivery = 30;
        [SerializeField] public List<AudioClip> audioEnterSection;
        [SerializeField] private GameObject _GameRoot;
        [SerializeField] public GameObject _lobbyMenu;
        [SerializeField] public CharacterManager characterManager;
        [SerializeField] private GameObject _deliveryBtn;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RectTransform contentPanel;

        [SerializeField] public GameObject positionSnapToExit;
        [SerializeField] public GameObject positionCharacterExit;

        /// <summary>
        /// Remaining seconds of the current phase; at most one is above zero at a time, and both at
        /// zero stop the cycle until Start or EndGame refills the show countdown.
        /// </summary>
        [SerializeField] private float _countDownShowDelivery = 0, _countDownHideDelivery = 0;

        [SerializeField] private AudioSource bgMusic;
        [SerializeField] public AudioSource gameAudio;
        [SerializeField] public List<AudioClip> gameAudioClip;

        [SerializeField] private Animator _miniLoading;

        [SerializeField] private bool _useBundle = true;

        private ILorrorixGame _currentGame;
        private SupermarketLobyGame _supermarketLobbyGame;
        /// <summary>
        /// -1 means no character is chosen; SetCharacter sets it and EndGame resets it after a game
        /// that had a character.
        /// </summary>
        private int _characterId;
        private Character _character = null;

        /// <summary>
        /// Set false when StarGame has to pick a new character and true when one was already chosen
        /// before the game started.
        /// </summary>
        private bool canSnapToExitDoor = false;

        /// <summary>
        /// Asset-bundle paths used when _useBundle is true, indexed like _ListGamePref.
        /// </summary>
        public List<string> _listBundlePaths;

        private void Start()
        {
            gameAudio.PlayOneShot(gameAudioClip[5]); //open the supermarket

            _countDownShowDelivery = _timeShowDelivery;

            // The Inspector value is replaced by the first CharacterManager found in the scene.
            characterManager = FindObjectOfType<CharacterManager>();
            _supermarketLobbyGame = FindObjectOfType<SupermarketLobyGame>();
            // Starting at -1 makes the first StarGame pick a random character.
            _characterId = -1;

            canSnapToExitDoor = false;

            MaterialUpdater _materialUpdater = new();
            StartCoroutine(_materialUpdater.UpdateDeprecatedMaterials());

            // On tablets this places the loading cover at its resting position before any game
            // starts.
            DisableMiniLoading();
        }

        private void Update()
        {
            // The delivery countdowns and the mark stay frozen while a game is held.
            if (_currentGame != null)
                return;

            if (_countDownShowDelivery > 0)
            {
                _countDownShowDelivery -= Time.deltaTime;
                if (_countDownShowDelivery <= 0)
                {
                    _countDownShowDelivery = 0;
                    _countDownHideDelivery = _timeHideDelivery;

                    _deliveryBtn.transform.Find("exclamationMark").gameObject.SetActive(true);
                }
            }
            else if (_countDownHideDelivery > 0)
            {
                _countDownHideDelivery -= Time.deltaTime;
                if (_countDownHideDelivery <= 0)
                {
                    _countDownHideDelivery = 0;
                    _deliveryBtn.transform.Find("exclamationMark").gameObject.SetActive(false);

                    // Refilling the show countdown starts the next cycle, so the mark comes back
                    // _timeShowDelivery seconds later.
                    _countDownShowDelivery = _timeShowDelivery;
                }
            }
        }

        /// <summary>
        /// Hides the MHBL panel, runs the free-play check and stops when no category plays are left
        /// for the day; otherwise it starts game index from a prefab or from a bundle. The index
        /// must be non-negative, since only the upper bound is tested.
        /// </summary>
        public void StarGame(int index)
        {
            MarketGamesLoader marketGamesLoader = FindObjectOfType<MarketGamesLoader>();
            if(marketGamesLoader != null)
            {
                marketGamesLoader.ShowMHBL(false);
            }
            OnCheckPlayFree();
            // A count of zero ends here after OnCheckPlayFree has already shown the matching
            // panel, so no game or sound starts.
            if (DataManager.Instance.babilalaCategoryConfig.categoryGamePerDay == 0)
            {
                return;
            }
            if (!_useBundle)
            {
                if (index >= _ListGamePref.Count)
                {
                    Debug.LogError("Out of Range!!!!");
                    return;
                }

                StartCoroutine(PlayStartGameSound(index));

                bgMusic.Pause();
                _currentGame = Instantiate(_ListGamePref[index], _GameRoot.transform);
                if (_currentGame)
                {
                    // only decide once and wait till next game
                    if (_characterId == -1)
                    {
                        canSnapToExitDoor = false;
                        // If RandomCharacterEnterSection returns null, SetCharacter ignores it and
                        // the game gets -1 as its character id.
                        SetCharacter(characterManager.RandomCharacterEnterSection());
                    }
                    else
                    {
                        canSnapToExitDoor = true;
                    }

                    _currentGame._characterId = _characterId;
                    _currentGame._gameId = index;
                    // InitGame is not awaited, so the lobby menu hides and EndGame is bound while
                    // the game may still be initializing.
                    InitGame(_supermarketLobbyGame._level).Forget();
                    OnStartGame();
                    _currentGame.BindEndGameCallback(EndGame);
                }
            }
            else
            {
                StartGameFromBundle(index).Forget();
            }
        }

        /// <summary>
        /// Only the panel chosen differs: non-VIP users always get the out-of-free panel at zero
        /// plays, while VIP users get the earn-play panel until the math-gift flag changes from NO.
        /// </summary>
        public void OnCheckPlayFree()
        {
            MarketGamesLoader market = FindObjectOfType<MarketGamesLoader>();
            bool isVip = Define.isUserVipMath();
            if (!isVip)
            {
                string hasLearnedADay = PlayerPrefs.GetString(DataInfo.KEY_HAS_LEARNED_A_DAY);
                if (DataManager.Instance.babilalaCategoryConfig.categoryGamePerDay == 0)
                {
                    if (market != null)
                    {
                        market.ShowPanelOutOfFreeCategory();
                    }
                }
            }
            else
            {
                string hasLearnedADay = PlayerPrefs.GetString(DataInfo.KEY_HAS_LEARNED_A_DAY);
                // A missing key reads as NO, so a VIP user with no stored flag sees the earn-play
                // panel.
                string showGiftMath = PlayerPrefs.GetString(DataInfo.KEY_SHOW_GIFT_DAILY_MATH_LESSON_CONTENT_LIMIT, DataInfo.NO);
                if (DataManager.Instance.babilalaCategoryConfig.categoryGamePerDay == 0)
                {
                    if (showGiftMath.Equals(DataInfo.NO))
                    {
                        if (market != null)
                        {
                            market.ShowPanelEarnPlayMath();
                        }
                    }
                    else
                    {
                        if (market != null)
                        {
                            market.ShowPanelOutOfFreeCategory();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Covers the screen with the mini loading, frees memory and loads the game asynchronously.
        /// It then runs the same character and init steps as the prefab path before uncovering and
        /// starting the game.
        /// </summary>
        private async UniTask StartGameFromBundle(int index)
        {
            DoMiniLoadingAnimation("fadeIn");

            await UniTask.Delay(350, PlayerLoopTiming.Update); //wait 350ms so that the fade transition get fully-covered the screen

            // Garbage collection, the awaited unload of unused assets and the bundle cache clear
            // all happen while the cover is shown.
            System.GC.Collect();
            await Resources.UnloadUnusedAssets(); //delete unused backup so that loading game is a little bit faster
            Caching.ClearCache();

            if (index >= _listBundlePaths.Count)
            {
                Debug.LogError("Out of Range!!!!");
                return;
            }

            DataManager.Instance.babilalaCategoryConfig.SaveNumGameCategory();
            FindObjectOfType<MarketGamesLoader>().SetActiveNumPlay(false);
            StartCoroutine(PlayStartGameSound(index));
            bgMusic.Pause();
            // If this returns null, the loader fades out and the music plays again over the lobby.
            ILorrorixGame game = await LorrorixGameLoader.Instance.LoadGame(_listBundlePaths[index], 1, eGamePlatform.G_PLATFORM_VIDEO_GAME, _GameRoot.transform);
            _currentGame = game;
            if (_currentGame)
            {
                // only decide once and wait till next game
                if (_characterId == -1)
                {
                    canSnapToExitDoor = false;
                    SetCharacter(characterManager.RandomCharacterEnterSection());
                }
                else
                {
                    canSnapToExitDoor = true;
                }

                _currentGame._characterId = _characterId;
                _currentGame._gameId = index;
                // Initialization runs unawaited; the fade-out and the fixed 350 ms delay are the
                // only pause before the lobby hides and EndGame is bound.
                InitGame(_supermarketLobbyGame._level).Forget();
                DoMiniLoadingAnimation("fadeOut");

                await UniTask.Delay(350, PlayerLoopTiming.Update); //wait 350ms so that the game get fully loaded
                    OnStartGame();
                _currentGame.BindEndGameCallback(EndGame);
            }
            else
            {
                DoMiniLoadingAnimation("fadeOut");
                bgMusic.Play();
            }
        }

        /// <summary>
        /// Wraps the game's own InitGame so callers can fire it with Forget; it reads _currentGame
        /// when called, so it must run after _currentGame is assigned.
        /// </summary>
        private async UniTask InitGame(int level)
        {
            await _currentGame.InitGame(level);
        }
        public ILorrorixGame getCurrenGame()
        {
            return _currentGame;
        }

        /// <summary>
        /// Plays clip 0 and, after its full length, the section clip for the game index;
        /// WaitForSeconds uses scaled time, so a zero time scale holds the second clip back.
        /// </summary>
        IEnumerator PlayStartGameSound(int index)
        {
            gameAudio.PlayOneShot(gameAudioClip[0]); //lorrorix walk in
            yield return new WaitForSeconds(gameAudioClip[0].length);
            gameAudio.PlayOneShot(audioEnterSection[index]);
            yield return new WaitForSeconds(audioEnterSection[index].length);
        }

        /// <summary>
        /// Zeroing both countdowns stops the delivery cycle for the length of the game.
        /// </summary>
        private void OnStartGame()
        {
            _lobbyMenu.SetActive(false);
            _countDownShowDelivery = 0;
            _countDownHideDelivery = 0;
            characterManager.OnStartGame();
        }

        /// <summary>
        /// Callback bound with BindEndGameCallback; the game id, play time and done flag are passed
        /// on unchanged to the character and to the CharacterManager.
        /// </summary>
        private void EndGame(int gameID, float playTime, bool isDone)
        {
            bgMusic.Play();
            _lobbyMenu.SetActive(true);
            // Restarting from the show countdown with the mark hidden means the mark reappears
            // _timeShowDelivery seconds after the game ends.
            _countDownShowDelivery = _timeShowDelivery;
            _countDownHideDelivery = 0;

            _deliveryBtn.transform.Find("exclamationMark").gameObject.SetActive(false);


            if (_character)
            {
                //game done! lorrorix is happy with result!
                _character.EndGame(gameID, playTime, isDone);
                // Clearing the character makes the next StarGame pick a new random one with
                // canSnapToExitDoor false; a SetCharacter call before that start keeps its
                // character and sets the flag true.
                _character = null;
                _characterId = -1;
            }
			characterManager.EndGame(gameID, playTime, isDone);

            System.GC.Collect();
            // Unlike the bundle launch, the unload here is started and not awaited.
            Resources.UnloadUnusedAssets(); //delete unused backup so that loading game is a little bit faster
            Caching.ClearCache();
        }


        /// <summary>
        /// Moves the scroll content so the target lands on the scroll rect's origin: both positions
        /// are taken into scroll-rect space and the content is offset by their difference. For
        /// content at (0, 100) and target at (0, -300), the result is (0, 400).
        /// </summary>
        private void SnapTo(GameObject target)
        {
            // Forces pending layout so the positions read below are current.
            Canvas.ForceUpdateCanvases();
            contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.transform.position);
        }

        public void SnapToExit()
        {
            SnapTo(positionSnapToExit);
        }

        /// <summary>
        /// Null is ignored, leaving any earlier character and id in place.
        /// </summary>
        public void SetCharacter(Character character)
        {
            if (character != null)
            {
                _character = character;
                _characterId = _character.m_characterID;
            }
        }

        /// <summary>
        /// Resting anchored position of the tablet loading cover, one parent height up; it stays
        /// zero when no parent RectTransform is found.
        /// </summary>
        private Vector2 mMiniLoadingPos;


        /// <summary>
        /// On tablets the Animator is switched off and the cover is placed at mMiniLoadingPos, so
        /// DoMiniLoadingAnimation can tween it instead of triggering.
        /// </summary>
        private void DisableMiniLoading()
        {
            if (APIRequest.instance.IsIpadAndTabletDevice())
            {
                this._miniLoading.enabled = false;
                RectTransform rectTransform = this._miniLoading?.transform?.parent?.GetComponent<RectTransform>();
                if (rectTransform)
                {
                    Vector2 parentSize = rectTransform.rect.size;
                    this.mMiniLoadingPos = new Vector2(0f, parentSize.y);
                    this._miniLoading.GetComponent<RectTransform>().anchoredPosition = this.mMiniLoadingPos;
                }
            }
        }

        private void DoMiniLoadingAnimation(string mTrigger)
        {
            Debug.Log($">>> DoMiniLoadingAnimation($mTrigger={mTrigger})");
            // On tablets "fadeIn" slides the cover to anchored zero and any other trigger slides
            // it back to mMiniLoadingPos, each in 0.2 s; elsewhere the name is passed as an
            // Animator trigger.
            if (APIRequest.instance.IsIpadAndTabletDevice())
            {
                if ("fadeIn".Equals(mTrigger))
                {
                    Vector2 targetPos = Vector2.zero;
                    this._miniLoading.GetComponent<RectTransform>().DOAnchorPos(targetPos, 0.2f).SetEase(Ease.OutQuint);
                }
                else
                {
                    this._miniLoading.GetComponent<RectTransform>().DOAnchorPos(this.mMiniLoadingPos, 0.2f).SetEase(Ease.OutQuint);
                }
                return;
            }
            this._miniLoading?.SetTrigger(mTrigger);
        }
    }
}

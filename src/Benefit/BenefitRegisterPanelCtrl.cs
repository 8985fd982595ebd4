/*
 * Drives a registration panel. On start it shows a brief loading cover, hands the keep-user popup
 * a reference to this controller, and remembers the canvas scaler match so it can be restored when
 * the panel is disabled. Quitting uses a two-step toggle: the first call offers the keep-user
 * popup. A forced quit clears the register-source state and, after a delay, loads the scene
 * recorded in channelMHBLFromAnother. The main content is tweened with DOTween between a
 * scrolled-bottom position and a register-focus position.
 */
using DG.Tweening;
using UnityEngine;

namespace Benefit
{
    public class BenefitRegisterPanelCtrl : MonoBehaviour
    {
        public GameObject loading;
        public GameObject mKeepUserPopup;
        public GameObject mSucessPopup;
        public GameObject mBodyDefault;

        public UnityEngine.UI.MyScrollRect scrollRect;

        public RectTransform transMain;
        /// <summary>
        /// This is the target for SetBodyRegister(false), and it stays -1 until OnScrollToBottom
        /// sets it to 1899.
        /// </summary>
        private float limitPos = -1f;
        public float limitPosRegister = 700f;
        /// <summary>
        /// Starts true, so the first OnQuit flips it to false and shows the keep-user popup; the
        /// next call flips it back and quits.
        /// </summary>
        private bool isQuit = true;
        public GameObject mScrollRect;
        public float mAutoScrollSpd;
        private float previousMatch;
        /// <summary>
        /// true if the defalse portrait value is on
        /// </summary>
        private bool portrait;

        private void Awake()
        {
            // Requests a windowed resolution with a 9:16 width-to-height ratio taken from the
            // display height; a 1920-pixel-high display gives 1080 by 1920.
            Screen.SetResolution(Display.main.systemHeight * 9 / 16, Display.main.systemHeight, false);
        }

        void Start()
        {
            InitData();
            // The main canvas's match as the panel found it, put back on leave.
            previousMatch = FullScreen.instance.scalers[0].matchWidthOrHeight;
        }

        void InitData()
        {
            loading?.SetActive(true);
            mKeepUserPopup.SetActive(false);

            mBodyDefault?.SetActive(true);

            scrollRect.content = transMain;

            // Passes this controller to the keep-user popup while the popup is still inactive.
            mKeepUserPopup.GetComponent<BenefitKeepUserPopupCtrl>().OnRegister(this);

            WaitingCycle.HideCycle();

            // The loading cover stays up for a quarter second after setup and then hides; the
            // null-conditional allows loading to be left unassigned.
            TaskUtil.Delay(this, () => {loading?.SetActive(false); }, 0.25f);
        }

        private void OnDisable()
        {
            // Restores orientation and canvas scaler matching on leave; portrait is never assigned
            // here, so it restores its default value.
            FullScreen.instance.ShowLandScapeLeft(!portrait);
            // Every scaler gets the single value that Start read from the first scaler.
            foreach (var item in FullScreen.instance.scalers)
            {
                item.matchWidthOrHeight = previousMatch;
            }
        }

        public void OnShowKeepUserPopup()
        {
            mKeepUserPopup.SetActive(true);
        }

        public void OnQuit()
        {
            isQuit = !isQuit;
            if (!isQuit)
            {
                OnShowKeepUserPopup();
                return;
            }

            ForceQuitPanel();
        }

        public void ForceQuitPanel()
        {
            // Calls WaitingForResponse with a null parent before the delayed scene load.
            WaitingCycle.WaitingForResponse(null);
            NonVipInstall.typePopupNormal = NonVipInstall.TYPE_POPUP_NORMAL.None;
            UsingFirebaseAnalytic.instance.SetSourceRegisterResult(REGISTER_RESULT_SOURCE.other);
            DataManager.Instance.babilalaState.channelInfoParent = CHANNEL_INFO_PARENT.other;
            DataManager.Instance.babilalaState.registerSourceReportL1 = REGISTER_RESULT_SOURCE_REPORT.None;
            // Waits half a second before choosing and loading the scene; the source channel is
            // reset to NONE afterwards, even when no case matches.
            TaskUtil.Delay(this, () =>
            {
                DataManager.Instance.babilalaKeyInt.idInfoParent = 1;
                switch (DataManager.Instance.babilalaState.channelMHBLFromAnother)
                {
                    case CHANNEL_TO_MHBL_FROM_SCENE.MATH:
                        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.MATH;
                        Define.loadScene(DataManager.Instance.getMathLevelCurrent());
                        break;
                    case CHANNEL_TO_MHBL_FROM_SCENE.LIVECLASS:
                        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;
                        Define.loadScene(Define.SCENE_HOME_LIVE_CLASS);
                        break;
                    case CHANNEL_TO_MHBL_FROM_SCENE.CATEGORY:
                        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;
                        Define.loadScene(Define.SCENE_CATEGORIES);
                        break;
                    case CHANNEL_TO_MHBL_FROM_SCENE.SUPPERMARKET:
                        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;
                        Define.loadScene(Define.SCENE_SUPPER_MARKET);
                        break;
                    case CHANNEL_TO_MHBL_FROM_SCENE.STICKER:
                        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;
                        Define.loadScene(Define.SCENE_HOME_STICKER);
                        break;
                    case CHANNEL_TO_MHBL_FROM_SCENE.L1_NEW:
                        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;
                        Define.loadScene(Define.SCENE_L1_NEW);
                        break;
                    case CHANNEL_TO_MHBL_FROM_SCENE.NONE:
                        DataManager.Instance.babilalaState.BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;
                        Define.loadScene(Define.SCENE_HOME);
                        break;
                }

                DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.NONE;
            }, 0.5f);


        }

        public void OnShowPopupSuccess()
        {
            mSucessPopup?.SetActive(true);
        }

        public void OnScrollToBottom(string trackingLine = "null")
        {
            // Vertical dragging is switched off so the user cannot drag against the half-second
            // tween; OnMoveComplete turns it back on.
            mScrollRect.GetComponent<UnityEngine.UI.MyScrollRect>().vertical = false;
            limitPos = 1899;
            transMain.DOAnchorPosY(limitPos, 0.5f).OnComplete(OnMoveComplete);
        }

        private void OnMoveComplete()
        {
            mScrollRect.GetComponent<UnityEngine.UI.MyScrollRect>().vertical = true;
        }
        /// <summary>
        /// Passing true moves the content to limitPosRegister (700 by default); passing false
        /// returns it to limitPos, which is the bottom position once OnScrollToBottom has run.
        /// </summary>
        public void SetBodyRegister(bool isFocus)
        {
            if (isFocus)
            {
                transMain.DOAnchorPosY(limitPosRegister, 0.25f);
            }
            else
            {
                transMain.DOAnchorPosY(limitPos, 0.25f);
            }
        }
        
    }

}

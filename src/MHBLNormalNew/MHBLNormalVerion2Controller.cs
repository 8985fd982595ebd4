/*
 * Runs a long scrolling sign-up page with a tab bar, a sticky footer, a registration form,
 * follow-up form panels and a quit path back to the scene the user came from. Start reads the CMS
 * config, sends entry tracking, wires every callback in InitData, then repaints the tabs once a
 * second from _idTabSelected. Both tab clicks and MHBLVisibleCamera objects write that field
 * through the static instance. Update shows the tab bar and footer from the body's scroll
 * position, and _isIgnoreVisible stops MHBLVisibleCamera from changing the selection after the
 * footer button is pressed. OnClickQuit shows a keep-user panel on the first press and leaves
 * through ForceQuit on the second.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Valtalin.MHBLNormal;
using UnityEngine.UI;

namespace MHBLNormalNew
{
    public class MHBLNormalVerion2Controller : MonoBehaviour
    {
        /// <summary>
        /// Shared handle that MHBLVisibleCamera reads every frame. It is set by the first instance
        /// to wake and cleared on destroy.
        /// </summary>
        public static MHBLNormalVerion2Controller instance;

        [Header("Tab")]
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RectTransform _transBody;
        [SerializeField] private MHBLFormRegisterController formRegister;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private List<MHBLTab> tabs;
        [SerializeField] private GameObject panelTab;
        [SerializeField] private GameObject panelFooter;
        [SerializeField] private GameObject panelKeepUser;
        [SerializeField] private GameObject panelForm2;
        [SerializeField] private GameObject panelForm3;

        /// <summary>
        /// Scroll y of the body above which the tab bar and footer are shown. Start lowers it by
        /// 150 when the form-1 address flag is off.
        /// </summary>
        public float _positionTab;
        /// <summary>
        /// Scroll y below which _isIgnoreVisible is cleared again. Start applies the same 150
        /// offset to it.
        /// </summary>
        public float _positionIgnoreVisible;

        /// <summary>
        /// Index of the tab to highlight, or -1 for none. It is written by tab clicks and by
        /// MHBLVisibleCamera and read by OnClickTabDetect.
        /// </summary>
        public int _idTabSelected = -1;
        
        /// <summary>
        /// Set by the first quit press so that the second press leaves the scene.
        /// </summary>
        bool _isQuit = false;
        public bool _isClickCTAFooter = false;
        /// <summary>
        /// While true, MHBLVisibleCamera stops writing _idTabSelected. OnClickBottom sets it, and
        /// Update clears it once the body scrolls back below _positionIgnoreVisible.
        /// </summary>
        public bool _isIgnoreVisible;
        
        [Header("Form23 version 1")]
        [SerializeField] private GameObject panelForm2Ver1;

        private void Awake()
        {        
            if (instance == null)
            {
                instance = this;
            }
        }
      
        private void OnDestroy()
        {
            instance = null;
        }

        // Start is called before the first frame update
        void Start()
        {
            // Config is read first because the MHBLClass flags used below and in the callbacks
            // depend on it.
            MHBLClass.ReadConfigCMS();

            TrackingCOD();
            
            InitData();

            // The first call comes after 1 s and then every 1 s. This polling is the only place
            // where selections written by MHBLVisibleCamera are painted onto the tabs.
            InvokeRepeating(nameof(UpdateTabSelected), 1, 1f);

            // Both thresholds shift down by 150 when the form-1 address flag is off, matching the
            // offset MHBLTab subtracts from its scroll targets. For example, a _positionTab of 800
            // becomes 650.
            _positionIgnoreVisible = MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS ? _positionIgnoreVisible : _positionIgnoreVisible - 150;
            _positionTab = MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS ? _positionTab : _positionTab - 150;

        }

        private void InitData()
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                // Each tab reports its id and target y. The body tweens there over 0.25 s with
                // vertical scrolling disabled, so the ScrollRect does not move it during the
                // tween, and OnBodyMoveTabSuccess turns scrolling back on.
                tabs[i].RegisterCallBack((_id, _position) =>
                {
                    this._idTabSelected = _id;
                    scrollRect.vertical = false;
                    rectTransform.DOAnchorPosY(_position, 0.25f).OnComplete(OnBodyMoveTabSuccess);
                    OnClickTabDetect();
                });
                
            }
            
            // A click on the keep-user panel submits the form through OnClickBottom(false), so no
            // footer CTA tracking is sent for it.
            panelKeepUser.GetComponent<MHBLKeepUser>().RegisterCallBack((isClick) =>
            {
                if (isClick) OnClickBottom(false);
            });
            

            formRegister.RegisterCallBack((isSuccess) =>
            {
                if (isSuccess)
                {
                    // After a successful registration, exactly one of the two version flags must
                    // be set for a panel to open. If both are true or both are false, nothing
                    // opens. Each branch then picks form 2 or form 3 from the FORM2_VER flag.
                    if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3)
                    {
                        if (MHBLClass.IS_ON_MHBL2_FORM2_VER)
                        {
                            panelForm2.SetActive(true);
                        }
                        else
                        {
                            panelForm3.SetActive(true);
                        }
                    }
                    if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3)
                    {
                        if (MHBLClass.IS_ON_MHBL_NORMAL_FORM23_VER3)
                        {
                            // panelForm2Ver1 is optional; when it is not assigned, the normal form
                            // 2 panel opens instead.
                            if (panelForm2Ver1 != null)
                            {
                                panelForm2Ver1.SetActive(true);
                            }
                            else
                            {
                                panelForm2.SetActive(true);
                            }
                        }
                        else
                        {
                            if(MHBLClass.IS_ON_MHBL2_FORM2_VER)
                            {
                                panelForm2.SetActive(true);
                            }
                            else
                            {
                                panelForm3.SetActive(true);
                            }
                        }

                    }
                    
                }
            });
            
            // Form 2 reports true to move on to form 3; form 3 reporting back closes itself and
            // reopens form 2.
            panelForm2.GetComponent<MHBLForm2Controller>().RegisterCallBack(isPH =>
            {
                if (isPH)
                {
                    panelForm3.SetActive(true);
                }
            });
            
            panelForm2.GetComponent<MHBLForm2Controller>().RegisterCallBackClose(isClose =>
            {
                if (isClose)
                {
                    // A zero-length tween snaps the body straight to y 0.
                    _transBody.DOAnchorPosY(0, 0);
                }
            });
            
            

            panelForm3.GetComponent<MHBLForm3Controller>().RegisterCallBack(isBack =>
            {
                if (isBack)
                {
                    panelForm3.SetActive(false);
                    panelForm2.SetActive(true);
                }
            });
            
            panelForm3.GetComponent<MHBLForm3Controller>().RegisterCallBackClose(isClose =>
            {
                if (isClose)
                {
                    _transBody.DOAnchorPosY(0, 0);
                }
            });

            /*
             * Chỉnh lai config Pc
             */
            if (Define.isPC())
            {
                // On PC only, the footer is raised to y 170 and the body gets 100 of bottom
                // padding. Each component is checked first, so a missing one is skipped.
                var trans = panelFooter.GetComponent<RectTransform>();
                if (trans)
                {
                    trans.anchoredPosition = new Vector2(trans.anchoredPosition.x, 170f);
                }

                var transPadding = _transBody.GetComponent<VerticalLayoutGroup>();
                if (transPadding)
                {
                    transPadding.padding.bottom = 100;
                }
            }
        }
        
        private void TrackingCOD()
        {
            MHBLClass.Tracking_MHBL_Ver2_COD();

            // Notification tracking runs only when a notify code was received.
            ToMHBLFromNotifyTracking();
        }
        
        
        private void OnBodyMoveTabSuccess()
        {
            scrollRect.vertical = true;
        }

        /// <summary>
        /// Highlights the tab whose list index equals _idTabSelected and clears the rest. With -1,
        /// every tab is drawn unselected.
        /// </summary>
        private void OnClickTabDetect()
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                if (i == _idTabSelected)
                {
                    tabs[i].InitTab(true);
                }
                else
                {
                    tabs[i].InitTab(false);
                }
            }
        }

        public void OnClickHeader()
        {
            rectTransform.DOAnchorPosY(0, 0.25f);
        }

        // Update is called once per frame
        void Update()
        {
            // The footer button sets _isIgnoreVisible, which stays set until the user scrolls back
            // above the ignore threshold.
            if (rectTransform.anchoredPosition.y < _positionIgnoreVisible)
            {
                _isIgnoreVisible = false;
            }
            // Both panels use a strict comparison, so at exactly _positionTab they are hidden.
            panelTab.SetActive(rectTransform.anchoredPosition.y > _positionTab);
            panelFooter.SetActive(rectTransform.anchoredPosition.y > _positionTab);
        }
        
        public void UpdateTabSelected()
        {
            OnClickTabDetect();
        }

        /// <summary>
        /// isTracking is true for the footer button and false for the keep-user panel. Either way
        /// visibility tracking is paused, and the form either submits when its data is complete or
        /// is asked to scroll into view.
        /// </summary>
        public void OnClickBottom(bool isTracking)
        {

            if (isTracking)
            {
                MHBLClass.mhbl2TypeClick = MHBLClass.MHBL2_TYPE_CLICK.FOOTER;
                MHBLClass.Tracking_Normal_MHBL2_CTA_Click();
            }
            
            this._isClickCTAFooter = true;
            this._isIgnoreVisible = true;
            if (formRegister.isDataFormSuccess())
            {
                formRegister.OnRegister();
            }
            else
            {
                formRegister.OnScrollAuto();
            }
        }

        /// <summary>
        /// Tracking is sent on every press. A user whose form 3 is stored locally leaves at once;
        /// anyone else first gets the keep-user panel, and the next press leaves.
        /// </summary>
        public void OnClickQuit()
        {
            MHBLClass.mhbl2CTAFooterSession = MHBLClass.MHBL2_CTA_FOOTER_SESSION.ClickBack;
            MHBLClass.mhbl2TypeClick = MHBLClass.MHBL2_TYPE_CLICK.KEEP_USER;
            MHBLClass.Tracking_Normal_MHBL2_CTA_Click();
            
            if (Define.isRegisterMHBLForm3Local())
            {
                ForceQuit();
            }
            else
            {
                if (!_isQuit)
                {
                    this._isQuit = true;
                    panelKeepUser.SetActive(true);
                }
                else
                {
                    ForceQuit();
                }
            }
        }

        private void ForceQuit()
        {
            WaitingCycle.WaitingForResponse();

            // Popup type, register source and parent channel are reset before leaving so the next
            // screen does not reuse this page's values.
            NonVipInstall.typePopupNormal = NonVipInstall.TYPE_POPUP_NORMAL.None;
            UsingFirebaseAnalytic.instance.SetSourceRegisterResult(REGISTER_RESULT_SOURCE.other);

            DataManager.Instance.babilalaState.channelInfoParent = CHANNEL_INFO_PARENT.other;
            DataManager.Instance.babilalaState.registerSourceReportL1 = REGISTER_RESULT_SOURCE_REPORT.None;
            // After 0.5 s, the scene is chosen from the channel the user came in through. MATH
            // selects the math level scene and math content; every other listed channel selects
            // English content and its own scene.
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

                // The entry channel is cleared after the load call is made.
                DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.NONE;
            }, 0.5f);
        }
        
        void ToMHBLFromNotifyTracking()
        {
            string notifyName = UsingFirebaseAuth.ReceiveNotifyCode;
            if (!string.IsNullOrEmpty(notifyName))
            {
                this.L1NewToMHBLFromNotify(notifyName);
            }
        }
        
        /// <summary>
        /// Sends a log with trigger_event set to COD_MHBL_Noti and the notification name.
        /// </summary>
        void L1NewToMHBLFromNotify(string notifyName = "")
        {
            var param = new Dictionary<string, string>();
           
            param.Add("trigger_event", "COD_MHBL_Noti");
            param.Add("noti_name", notifyName);
            
            DataManager.Instance.SendNotifyLogToServer(param);
        }
    }
}

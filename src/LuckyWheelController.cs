/*
 * Runs the spin-gift popup around a FortuneWheelManager, using the static SpinGift.stateWheel as
 * shared state. Start resets the view, registers the wheel's reward callback, records the popup
 * source for tracking and, after a delay, shows a hint if no spin has begun. A click in NONE sets
 * START and spins the wheel; the callback later shows the reward and sets END. A click in END
 * hides the popup and moves on to MHBLClass.MoveMHBL, while clicks in DISABLE or START do nothing.
 */
using Spin;
using UnityEngine;
using UnityEngine.UI;

public class LuckyWheelController : MonoBehaviour
{
    [SerializeField] private FortuneWheelManager wheelManager;
    [SerializeField] private Image imgRewards;
    [SerializeField] private GameObject rewardDefault;
    [SerializeField] private GameObject rewardSucess;

    [SerializeField] private GameObject spinStart;
    [SerializeField] private GameObject spinEnd;
    [SerializeField] private GameObject guiding;
    [SerializeField] private GameObject effectSmoke;
    [SerializeField] private GameObject effectConfeti;

    [SerializeField] private AudioClip clipSpin;
    [SerializeField] private AudioClip clipSmoke;
    [SerializeField] private AudioClip clipConfeti;
    [SerializeField] private AudioClip clipSuccess;
    [SerializeField] private AudioSource soucre;
    // Start is called before the first frame update
    void Start()
    {
        InitData();
        TrackingView();

        ShowGuiding();
    }

    private void TrackingView()
    {
        DataManager.Instance.babilalaState.channelInfoParent = CHANNEL_INFO_PARENT.PopupSpinGift;
        UsingFirebaseAnalytic.instance.SetSourceRegisterResult(REGISTER_RESULT_SOURCE.PopupSpinGift);
        NonVipInstall.typePopupNormal = NonVipInstall.TYPE_POPUP_NORMAL.PopupSpinGift;
        // The popup-view event is sent only when both MHBL flags are off.
        if(MHBLClass.IS_ON_MHBL_VER2 == false && MHBLClass.IS_ON_MHBL_NORMAL_VER3 == false)
        {
            SpinGift.TrackingNormal_PopUp_View();
        }
    }
    private void ShowGuiding()
    {
        TaskUtil.Delay(this, () =>
        {
            // The state is checked when the delay ends, so the hint appears only if the player has
            // not spun by then.
            if (SpinGift.stateWheel != WHEEL_STATE.NONE)
            {
                guiding.SetActive(false);
            } else
            {
                guiding.SetActive(true);
            }
        }, 3);
    }

    private void InitData()
    {
        ResetWheel();
        // The three steps below are scheduled together when the wheel stops, so they run in order
        // of delay: the reward is shown at 1, the END state and confetti come at 2, and the
        // success sound plays at 3.
        wheelManager.RegisterCallBack((Sprite sp) =>
        {
            TaskUtil.Delay(this,() =>  {
                imgRewards.sprite = sp;
                imgRewards.SetNativeSize();
                effectSmoke.SetActive(true);
                effectSmoke.GetComponent<ParticleSystem>().Play();
                SoundManager.instance.PlayClip(clipSmoke);
                rewardDefault.SetActive(false);
                rewardSucess.SetActive(true);
            }, 1f);
            TaskUtil.Delay(this, () =>
            {
                soucre.clip = clipSuccess;
                soucre.Play();
            }, 3);
            TaskUtil.Delay(this,() =>  {
                effectSmoke.SetActive(false);
                spinStart.SetActive(false);
                spinEnd.SetActive(true);
                // Only from this point does a click reach the END branch of OnClickWheel.
                SpinGift.stateWheel = WHEEL_STATE.END;
                effectConfeti.SetActive(true);
                // Music is halved for the confetti; OnClickWheel's END branch and OnClose set it
                // back to 1.
                SoundManager.instance.musicSource.volume = 0.5f;
                SoundManager.instance.PlayClip(clipConfeti);
            }, 2f);
        });
    }

    public void ResetWheel()
    {
        spinStart.SetActive(true);
        spinEnd.SetActive(false);
        rewardDefault.SetActive(true);
        rewardSucess.SetActive(false);
        imgRewards.sprite = null;
        SpinGift.stateWheel = WHEEL_STATE.NONE;
    }

    public void OnClickWheel()
    {
        // START matches neither branch below, so clicks during the spin and until the END step are
        // also ignored.
        if(SpinGift.stateWheel == WHEEL_STATE.DISABLE)
        {
            return;
        }

        if (SpinGift.stateWheel == WHEEL_STATE.NONE)
        {
            SpinGift.TrackingPopupSpinGift_Spin();
            TaskUtil.Delay(this, () =>
            {
                SoundManager.instance.PlayClip(clipSpin);
            }, 0.5f);
            guiding.SetActive(false);
            SpinGift.stateWheel = WHEEL_STATE.START;
            wheelManager.TurnWheelButtonClick();
        }
        else if (SpinGift.stateWheel == WHEEL_STATE.END)
        {
            SoundManager.instance.musicSource.volume = 1f;
            SpinGift.TrackingPopupSpinGift_Click_CTA();
            // Scale zero hides the popup while the object stays alive for the delayed move.
            this.transform.localScale = Vector3.zero;
            SpinGift.stateWheel = WHEEL_STATE.NONE;
            WaitingCycle.WaitingForResponse(HomeManager.instance?.canvas2.transform);
            TaskUtil.Delay(this ,() => {
                MHBLClass.MoveMHBL();
            }, 0.5f);
        }
    }

    public void OnClose()
    {
        DataManager.Instance.babilalaKeyBool.isClickGiftHome = false;
        SoundManager.instance.musicSource.volume = 1f;
        // Puts the static state back to NONE so the next popup starts fresh.
        ResetWheel();
        Destroy(this.gameObject);
    }
}

/*
 * Registration success popup. Each time it is enabled it sends form-3 CTA tracking and closes
 * after 3 s, loading the home scene after a further 0.5 s.
 */
using UnityEngine;

namespace MHBLNormalNew
{
    public class MHBLSuccessController : MonoBehaviour
    {
        void OnEnable()
        {
            Invoke(nameof(OnClose), 3);
            
            TrackingCTAForm3();
        }
        
        private void TrackingCTAForm3()
        {
            MHBLClass.Tracking_Normal_MHBL2_CTA_Form3();
        }

        public void OnClose()
        {
            WaitingCycle.WaitingForResponse();
            
            TaskUtil.Delay(this, () =>
            {
                Define.loadScene(Define.SCENE_HOME);
            }, 0.5f);
        }

        public void TrackingCTA()
        {
            // The parent channel is tagged as the success popup before tracking is sent.
            DataManager.Instance.babilalaState.channelInfoParent = CHANNEL_INFO_PARENT.PopupSuccessRegis;
            MHBLClass.Tracking_MHBL_Ver2_COD();
        }
    }
}

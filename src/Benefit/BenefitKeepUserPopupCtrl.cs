using UnityEngine;

namespace Benefit
{
    /// <summary>
    /// The Benefit panel's keep-user popup, shown on the first quit: its CTA takes the user down to
    /// the register form, its quit leaves the panel.
    /// </summary>
    public class BenefitKeepUserPopupCtrl : MonoBehaviour
    {
        private BenefitRegisterPanelCtrl panel;

        public void OnRegister(BenefitRegisterPanelCtrl _panel)
        {
            panel = _panel;
        }

        public void OnClickRegister()
        {
            gameObject.SetActive(false);
            panel.OnScrollToBottom();
        }

        public void OnClickQuit()
        {
            gameObject.SetActive(false);
            panel.ForceQuitPanel();
        }
    }
}

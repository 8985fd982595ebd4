using System;
using UnityEngine;

namespace Valtalin.MHBLNormal
{
    /// <summary>
    /// The popup that asks the user to stay, shown on the first back from the landing page. Its
    /// CTA tells the owner true (go on to the form), its close false.
    /// </summary>
    public class MHBLKeepUser : MonoBehaviour
    {
        private Action<bool> onClickCallBack;

        public void RegisterCallBack(Action<bool> _onClickCallBack)
        {
            onClickCallBack = _onClickCallBack;
        }

        public void OnClickRegister()
        {
            MHBLClass.mhbl2CTAFooterSession = MHBLClass.MHBL2_CTA_FOOTER_SESSION.Click_Popup_Keepuser;
            MHBLClass.Tracking_Normal_MHBL2_ClickCTA_KeepUser();
            gameObject.SetActive(false);
            onClickCallBack?.Invoke(true);
        }

        public void OnClose()
        {
            MHBLClass.mhbl2CTAFooterSession = MHBLClass.MHBL2_CTA_FOOTER_SESSION.Close_Popup_Keepuser;
            gameObject.SetActive(false);
            onClickCallBack?.Invoke(false);
        }
    }
}

using System;
using UnityEngine;

namespace MHBLNormalNew
{
    /// <summary>
    /// Form 2 of the landing page (version 2): who uses the app. The answer is saved with the order
    /// ("yes" for the parent, "no" for the child); the parent goes on to form 3 through the owner's
    /// callback, the child's answer ends the flow. Closing tells the owner to snap the page back.
    /// </summary>
    public class MHBLForm2Controller : MonoBehaviour
    {
        private Action<bool> onChooseCallBack;
        private Action<bool> onCloseCallBack;

        private void OnEnable()
        {
            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_showup;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
            MHBLClass.Tracking_Normal_MHBL2_CTA_Form2();
        }

        public void RegisterCallBack(Action<bool> _onChooseCallBack)
        {
            onChooseCallBack = _onChooseCallBack;
        }

        public void RegisterCallBackClose(Action<bool> _onCloseCallBack)
        {
            onCloseCallBack = _onCloseCallBack;
        }

        public void ChooseParent()
        {
            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_clickPH;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
            MHBLClass.Tracking_MHBL_Ver2_Form2();
            SaveTypeUser("yes");
            gameObject.SetActive(false);
            onChooseCallBack?.Invoke(true);
        }

        public void ChooseStudent()
        {
            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_clickTE;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
            SaveTypeUser("no");
            gameObject.SetActive(false);
            onChooseCallBack?.Invoke(false);
            onCloseCallBack?.Invoke(true);
        }

        public void OnClose()
        {
            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_close;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
            gameObject.SetActive(false);
            onCloseCallBack?.Invoke(true);
        }

        /// <summary>Runs on APIRequest, since this form closes before the answer comes.</summary>
        private void SaveTypeUser(string isParent)
        {
            APIRequest.instance.StartCoroutine(APIRequest.instance.ApiBuyPackageV2SaveParent(
                PlayerPrefs.GetString(DataInfo.NAME_MHBL), PlayerPrefs.GetString(DataInfo.PHONE_MHBL),
                PlayerPrefs.GetString(DataInfo.ADDRESS_MHBL), "1", "", "", "1",
                PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString(), PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""),
                "", "", "", "", isParent, null));
        }
    }
}

using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Valtalin.MHBLNormal
{
    /// <summary>
    /// Form 1 of the landing page: the parent's name, phone and address (the address only while
    /// IS_ON_MHBL2_FORM1_ADDRESS is on). A complete form is kept in PlayerPrefs, where forms 2 and 3
    /// read it again, and sent as an order; the owner hears whether the server took it.
    /// </summary>
    public class MHBLFormRegisterController : MonoBehaviour
    {
        [SerializeField] private InputField inputName;
        [SerializeField] private InputField inputPhone;
        [SerializeField] private InputField inputAddress;
        [SerializeField] private GameObject error;
        [SerializeField] private Text txtError;

        /// <summary>The page's body, and its Y at which the form is in view (OnScrollAuto).</summary>
        [SerializeField] private RectTransform body;
        [SerializeField] private float positionForm;

        private Action<bool> onRegisterCallBack;

        private void Start()
        {
            inputAddress.gameObject.SetActive(MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS);
            error.SetActive(false);
        }

        public void RegisterCallBack(Action<bool> _onRegisterCallBack)
        {
            onRegisterCallBack = _onRegisterCallBack;
        }

        /// <summary>
        /// A Vietnamese mobile number: 10 digits starting with 0, spaces and dots ignored; for
        /// example "0911 222 333" passes, "911222333" and "09112223a3" do not.
        /// </summary>
        public static bool IsPhoneValid(string phone)
        {
            phone = (phone ?? string.Empty).Replace(" ", "").Replace(".", "");
            if (phone.Length != 10 || phone[0] != '0') return false;
            foreach (char c in phone)
            {
                if (c < '0' || c > '9') return false;
            }
            return true;
        }

        /// <summary>The first fault of the form, or null when it can be sent.</summary>
        private string CheckForm()
        {
            if (string.IsNullOrWhiteSpace(inputName.text)) return "Xin cha mẹ hãy điền họ tên!";
            if (string.IsNullOrWhiteSpace(inputPhone.text)) return "Xin cha mẹ hãy điền số điện thoại!";
            if (!IsPhoneValid(inputPhone.text)) return "Số điện thoại không đúng!";
            if (MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS && string.IsNullOrWhiteSpace(inputAddress.text)) return "Xin cha mẹ hãy điền địa chỉ!";
            return null;
        }

        public bool isDataFormSuccess()
        {
            return CheckForm() == null;
        }

        /// <summary>
        /// Sends the form, or shows its first fault. The owner's callback gets true once the order
        /// is taken; on a failed send the error shows and the callback gets false.
        /// </summary>
        public void OnRegister()
        {
            MHBLClass.Tracking_Normal_MHBL2_CTA_Form1();
            string fault = CheckForm();
            if (fault != null)
            {
                txtError.text = fault;
                error.SetActive(true);
                return;
            }
            error.SetActive(false);
            MHBLClass.Tracking_MHBL_Ver2_Form1();

            string name = inputName.text.Trim();
            string phone = inputPhone.text.Replace(" ", "").Replace(".", "");
            string address = MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS ? inputAddress.text.Trim() : string.Empty;
            PlayerPrefs.SetString(DataInfo.NAME_MHBL, name);
            PlayerPrefs.SetString(DataInfo.PHONE_MHBL, phone);
            PlayerPrefs.SetString(DataInfo.ADDRESS_MHBL, address);

            WaitingCycle.WaitingForResponse(null);
            DataManager.Instance.SendRegisterApiBuyPackage(name, phone, address,
                PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString(), PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""),
                UploadSuccessCallBack);
        }

        private void UploadSuccessCallBack(bool isSuccess)
        {
            WaitingCycle.HideCycle();
            if (!isSuccess)
            {
                txtError.text = "Có lỗi xảy ra vui lòng thử lại sau!";
                error.SetActive(true);
            }
            onRegisterCallBack?.Invoke(isSuccess);
        }

        /// <summary>Scrolls the page to the form, so the user can finish it.</summary>
        public void OnScrollAuto()
        {
            body.DOAnchorPosY(positionForm, 0.25f);
        }
    }
}

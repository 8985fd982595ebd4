/*
 * Runs a birth-year keypad with no type choice and checks the typed year against two ranges read
 * from MHBLClass config: a wider warning range and a narrower verify range. Digits fill textAges
 * and the mirrored textAgesConfirm. When all are filled, a delayed check does one of three things:
 * it sends the year at once, shows a timed error and clears the keypad, or opens AgeConfirm, where
 * OnConfirmAge sends the year anyway. Sending goes through
 * DataManager.SendRegisterApiBuyPackageV2, and on success PopupSuccess appears after a short
 * spinner. Back and close are reported to the owner through the delegates set by RegisterCallBack
 * and RegisterCallBackClose.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MHBLNormalNew
{
    public class MHBLForm3Controller : MonoBehaviour
    {
        [SerializeField] private GameObject ParentAge;
        [SerializeField] private GameObject AgeConfirm;
        [SerializeField] private GameObject PopupSuccess;
        [SerializeField] private GameObject BlockInput;
        [SerializeField] private GameObject BtnBack;
        [SerializeField] private GameObject Error;

        /// <summary>
        /// textAgesConfirm is indexed in parallel with textAges, so it needs at least as many
        /// entries.
        /// </summary>
        [SerializeField] private List<Text> textAges;
        [SerializeField] private List<Text> textAgesConfirm;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip yearParentClip;
        [SerializeField] private AudioClip confirmYearClip;

        private string ageInput;
        private int numInput = 0;

        /// <summary>
        /// Holds the year parsed by the delayed check, so OnConfirmAge can send it later without
        /// parsing again.
        /// </summary>
        private int birthYear = 0;
        /// <summary>
        /// Holds the pending check so DeleteNumber can stop it.
        /// </summary>
        private Coroutine checkAgeDelay;
        /// <summary>
        /// Both delegates are set by the owner and may be left null, since they are invoked with ?.
        /// </summary>
        private System.Action<bool> onClickBackCallBack;
        private System.Action<bool> onClickBackCallBackClose;

        /// <summary>
        /// Tracking comes first so every open is logged, then the ranges are loaded, then the
        /// keypad opens empty with its sound.
        /// </summary>
        private void OnEnable()
        {
            TrackingView();
            ReadConfigAge();
            OpenParentAge();
            ClearNumber();
        }

        void TrackingView()
        {
            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_showup;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
        }

        /// <summary>
        /// Fallback ranges, in years of age, that ReadConfigAge overwrites. A config value that is
        /// not "from-to" with two numbers leaves its range as it is.
        /// </summary>
        private int _warningAgeFrom = 18;
        private int _warningAgeTo = 100;

        /// <summary>
        /// Fallback verify range, applied and overwritten the same way.
        /// </summary>
        private int _verifyAgeFrom = 21;
        private int _verifyAgeTo = 50;

        /// <summary>
        /// Runs on every enable, so a changed config value is picked up on the next open. For
        /// example, "25-45" for the verify key gives 25 to 45. The second parse reuses the out
        /// variables declared by the first.
        /// </summary>
        void ReadConfigAge()
        {
            string ageRange = MHBLClass.NORMAL_MHBL2_FORM3_WARNING_AGE;
            // The config value is read as "from-to".
            string[] rangeParts = ageRange.Split("-");
            if (rangeParts.Length == 2 && int.TryParse(rangeParts[0], out int ageFrom) && int.TryParse(rangeParts[1], out int ageTo))
            {
                _warningAgeFrom = ageFrom;
                _warningAgeTo = ageTo;
            }

            ageRange = MHBLClass.NORMAL_MHBL2_FORM3_VERIFY_AGE;
            rangeParts = ageRange.Split("-");
            if (rangeParts.Length == 2 && int.TryParse(rangeParts[0], out ageFrom) && int.TryParse(rangeParts[1], out ageTo))
            {
                _verifyAgeFrom = ageFrom;
                _verifyAgeTo = ageTo;
            }
        }

        /// <summary>
        /// The age is _yearCurrent minus _birthYear, with both bounds inclusive.
        /// </summary>
        bool isCorrectWarningAge(int _yearCurrent, int _birthYear)
        {
            return _yearCurrent - _birthYear >= _warningAgeFrom && _yearCurrent - _birthYear <= _warningAgeTo;
        }

        /// <summary>
        /// Uses the same formula and inclusive bounds as isCorrectWarningAge, but with the verify
        /// range.
        /// </summary>
        bool isCorrectVerifyAge(int _yearCurrent, int _birthYear)
        {
            return _yearCurrent - _birthYear >= _verifyAgeFrom && _yearCurrent - _birthYear <= _verifyAgeTo;
        }

        public void RegisterCallBack(System.Action<bool> _onClickBackCallBack)
        {
            onClickBackCallBack = _onClickBackCallBack;
        }

        public void RegisterCallBackClose(System.Action<bool> _onClickBackCallBackClose)
        {
            onClickBackCallBackClose = _onClickBackCallBackClose;
        }

        /// <summary>
        /// The owner is notified before the close is logged and the form is hidden.
        /// </summary>
        public void OnClose()
        {
            onClickBackCallBackClose?.Invoke(true);

            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_close;
            MHBLClass.Tracking_Normal_MHBL2_Form23();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only notifies the owner. Hiding or swapping the form is left to it.
        /// </summary>
        public void OnBackInputAge()
        {
            onClickBackCallBack?.Invoke(true);
        }

        /// <summary>
        /// Returns to an empty keypad and logs a new show-up.
        /// </summary>
        public void OnBackConfirmAge()
        {
            OpenParentAge();
            ClearNumber();
            TrackingView();
        }

        /// <summary>
        /// Each digit hides any error still shown from an earlier warning.
        /// </summary>
        public void ChooseNumber(int number)
        {
            if (numInput < textAges.Count)
            {
                Error.SetActive(false);
                numInput++;
                textAges[numInput - 1].text = number.ToString();
                textAgesConfirm[numInput - 1].text = number.ToString();

                if (numInput == textAges.Count)
                {
                    // The check runs after 0.5 s so the last digit is drawn first. More digits in
                    // that window are ignored because numInput is full; a delete cancels the check.
                    // BlockInput is only set inside the delay.
                    checkAgeDelay = TaskUtil.Delay(this, () =>
                    {
                        MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_finish;
                        MHBLClass.Tracking_Normal_MHBL2_Form23();

                        string year = string.Empty;
                        for (int i = 0; i < textAges.Count; i++)
                        {
                            year += textAges[i].text;
                        }

                        ageInput = year;
                        BlockInput.SetActive(true);

                        int currentYear = Define
                            .ConvertStringtoDateTime(APIRequest.instance.dataConfig.data.current_time).Year;
                        int.TryParse(ageInput, out birthYear);
                        // With ranges of 18 to 100 and 21 to 50, an age of 30 sends at once, 10
                        // shows the warning, and 60 opens the confirm step. An age inside verify
                        // but outside warning also falls to the warning branch.
                        if (isCorrectVerifyAge(currentYear, birthYear) && isCorrectWarningAge(currentYear, birthYear))
                        {
                            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_PH_verify;
                            MHBLClass.Tracking_Normal_MHBL2_Form23();

                            ///Đủ chuẩn
                            MHBLClass.Tracking_MHBL_Ver2_Form3();
                            // The year is sent without a confirm step.
                            SaveYearParent(birthYear);
                        }
                        else if (!isCorrectWarningAge(currentYear, birthYear))
                        {
                            OpenWarning();
                            // Clearing also lowers BlockInput, so typing can start again at once.
                            ClearNumber();
                        }
                        else if (isCorrectWarningAge(currentYear, birthYear) && !isCorrectVerifyAge(currentYear, birthYear))
                        {
                            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_PH_nonverify;
                            MHBLClass.Tracking_Normal_MHBL2_Form23();
                            OpenConfirmAge();
                        }
                    }, .5f);
                }
            }
        }

        void SaveYearParent(int year)
        {
            string name = PlayerPrefs.GetString(DataInfo.NAME_MHBL);
            string phone = PlayerPrefs.GetString(DataInfo.PHONE_MHBL);
            string address = PlayerPrefs.GetString(DataInfo.ADDRESS_MHBL);
            int userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
            DataManager.Instance.SendRegisterApiBuyPackageV2(name, phone, address, year, userId.ToString(),
                token, UploadSucessCallBack);
        }

        /// <summary>
        /// On failure the whole form is hidden before the dialog, so a retry starts over from
        /// OnEnable.
        /// </summary>
        void UploadSucessCallBack(bool isSuccess)
        {
            if (isSuccess)
            {
                AgeConfirm.SetActive(false);

                FinishForm3FromNotifyTracking();
                OnOpenSuccess();
            }
            else
            {
                gameObject.SetActive(false);
                PopupManager.PopUpDialog("Thông báo", "Có lỗi xảy ra vui lòng thử lại sau!",
                    "Đóng", "",
                    "", PopupManager.DialogType.OkDialog,
                    null,
                    () => { },
                    null,
                    null);
            }
        }

        /// <summary>
        /// The pending check is stopped first, so it never reads a slot just cleared. For example,
        /// with 4 slots and numInput at 4, it drops to 3 and only the slot at index 3 is cleared in
        /// both lists.
        /// </summary>
        public void DeleteNumber()
        {
            if (checkAgeDelay != null) StopCoroutine(checkAgeDelay);
            numInput--;
            numInput = numInput < 0 ? 0 : numInput;
            for (int i = 0; i < textAges.Count; i++)
            {
                if (i > (numInput - 1))
                {
                    textAges[i].text = string.Empty;
                    textAgesConfirm[i].text = string.Empty;
                }
            }

            Error.SetActive(false);
        }

        /// <summary>
        /// Empties both digit lists, resets the count and lowers BlockInput.
        /// </summary>
        void ClearNumber()
        {
            for (int i = 0; i < textAges.Count; i++)
            {
                textAges[i].text = string.Empty;
                textAgesConfirm[i].text = string.Empty;
            }

            numInput = 0;
            BlockInput.SetActive(false);
        }

        /// <summary>
        /// BtnBack is only ever hidden here, when the flag is off, and never shown, so its visible
        /// state otherwise comes from the scene.
        /// </summary>
        private void OpenParentAge()
        {
            BlockInput.SetActive(false);
            AgeConfirm.SetActive(false);
            ParentAge.SetActive(true);
            PopupSuccess.SetActive(false);
            PlaySE(yearParentClip);

            if (!MHBLClass.IS_ON_MHBL2_FORM2_VER)
            {
                BtnBack.SetActive(false);
            }
        }

        private void OpenConfirmAge()
        {
            BlockInput.SetActive(false);
            AgeConfirm.SetActive(true);
            ParentAge.SetActive(false);
            PlaySE(confirmYearClip);
        }

        /// <summary>
        /// Sends the year stored by the delayed check, which passed the warning range but not the
        /// verify range.
        /// </summary>
        public void OnConfirmAge()
        {
            SaveYearParent(birthYear);
        }

        /// <summary>
        /// Leaves the confirm step for an empty keypad and logs a new show-up.
        /// </summary>
        public void OnCancelConfirmAge()
        {
            ParentAge.SetActive(true);
            AgeConfirm.SetActive(false);
            ClearNumber();
            TrackingView();
        }

        /// <summary>
        /// The spinner shows for 0.25 s. Then the success flag and date are stored and the popup
        /// replaces it.
        /// </summary>
        private void OnOpenSuccess()
        {
            ParentAge.SetActive(false);


            WaitingCycle.WaitingForResponse(null);
            TaskUtil.Delay(this,
                () =>
                {
                    //Đăng ký thành công
                    PlayerPrefs.SetString(DataInfo.REGISTER_FORM_V3_SUCCESS, DataInfo.YES);

                    PlayerPrefs.SetString(DataInfo.KEY_SAVE_DATE_NORMAL_MHBL_VERIFY,
                        DateTime.Now.ToShortDateString());

                    PopupSuccess.SetActive(true);
                    WaitingCycle.HideCycle();
                }, .25f);
        }

        /// <summary>
        /// The error is hidden again after 2 s, or sooner when a digit or delete hides it.
        /// </summary>
        private void OpenWarning()
        {
            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_warning;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
            
            Error.SetActive(true);
            TaskUtil.Delay(this,
                () => { Error.SetActive(false); }, 2f);
        }

        /// <summary>
        /// Sets the clip on the one shared source, so a new sound cuts off one still playing. A
        /// missing source or clip plays nothing.
        /// </summary>
        void PlaySE(AudioClip clipPlay)
        {
            if (audioSource != null && clipPlay != null)
            {
                audioSource.clip = clipPlay;
                audioSource.Play();
            }
        }
        
        /// <summary>
        /// The notify log is sent only when ReceiveNotifyCode holds a non-empty value.
        /// </summary>
        void FinishForm3FromNotifyTracking()
        {
            string notifyName = UsingFirebaseAuth.ReceiveNotifyCode;
            if (!string.IsNullOrEmpty(notifyName))
            {
                L1NewFinishForm3FromNotify(notifyName);
            }
        }
        void L1NewFinishForm3FromNotify(string notifyName = "")
        {
            Dictionary<string, string> parametersLog = new Dictionary<string, string>();
            parametersLog.Add("trigger_event", "Register_Form3_MHBL");
            parametersLog.Add("noti_name", notifyName);
            
            DataManager.Instance.SendNotifyLogToServer(parametersLog);
        }
    }
}

/*
 * Runs a two-step registration form: the user first picks parent or child, then types a birth year
 * on a digit keypad. Choosing a type sends the stored name, phone and address through APIRequest
 * with a "yes" or "no" flag. It then opens the keypad right away for a parent, or in the request's
 * callback for a child when IS_MHBL_NORMAL_FORM2_TE_VER3 is on. InitDataByType must run before the
 * keypad opens, because it sets the texts and the _ageFrom/_ageTo range that ChooseNumber and
 * ConfirmAge check. Once every slot holds a digit, the year is checked against the year of the
 * config's current_time, and ConfirmAge sends it through DataManager. MHBLClass.typeForm2User and
 * MHBLClass.mhbl2Form23 are shared state, and mhbl2Form23 is set right before each
 * Tracking_Normal_MHBL2_Form23 call.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MHBLNormalNew
{
    public class MHBLForm2ControllerVer1 : MonoBehaviour
    {
        /// <summary>
        /// NavigateStep switches TypeUser, ParentAge and AgeConfirm together. BlockInput is shown
        /// while a full year is being checked and hidden again on either outcome.
        /// </summary>
        [SerializeField] private GameObject TypeUser;
        [SerializeField] private GameObject ParentAge;
        [SerializeField] private GameObject AgeConfirm;
        [SerializeField] private GameObject PopupSuccess;
        [SerializeField] private GameObject BlockInput;
        [SerializeField] private GameObject BtnBack;
        [SerializeField] private GameObject Error;

        /// <summary>
        /// Holds one Text per digit slot. Its Count sets how many digits make a year, and numInput
        /// counts the slots filled from the left.
        /// </summary>
        [SerializeField] private List<Text> textAges;
        [SerializeField] private Text textAgeConfirm;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip typeUserClip;
        [SerializeField] private AudioClip yearParentClip;
        [SerializeField] private AudioClip confirmYearClip;

        [Header("UI Type")]
        [SerializeField] private Text _txtTitle;
        [SerializeField] private Text _txtTitleConfirm;
        [SerializeField] private TMP_Text _txtError;

        /// <summary>
        /// Holds the filled slots joined into one string. ChooseNumber sets it and ConfirmAge
        /// parses it again.
        /// </summary>
        private string ageInput;
        /// <summary>
        /// Counts the filled slots and stays between 0 and textAges.Count.
        /// </summary>
        private int numInput = 0;
        
        /// <summary>
        /// Fallback range for a parent, in years of age. It is applied first and then overwritten
        /// by the remote config in InitDataByType when that reads as "from-to" with two numbers.
        /// </summary>
        int ageFromPH = 18;
        int ageToPH = 100;
        
        /// <summary>
        /// Fallback range for a child, overwritten the same way from the kid config value.
        /// </summary>
        int ageFromTE = 3;
        int ageToTE = 8;
        
        /// <summary>
        /// Holds the active range copied in by InitDataByType for the current type. Both bounds are
        /// inclusive in the checks.
        /// </summary>
        private int _ageFrom;
        private int _ageTo;

        /// <summary>
        /// Every enable restarts the form at the type choice and logs that the form was shown.
        /// </summary>
        private void OnEnable()
        {
            InitData();

            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_showup;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
            MHBLClass.Tracking_Normal_MHBL2_CTA_Form2();
        }

        /// <summary>
        /// Reads MHBLClass.typeForm2User, so callers must set the type first. It then picks the
        /// texts and range for that type.
        /// </summary>
        void InitDataByType()
        {
            _txtTitle.text = MHBLClass.typeForm2User == MHBLClass.TYPE_FORM2_USER.PH
                ? "Nhập năm sinh của bạn"
                : "Nhập năm sinh của bé";
            _txtTitleConfirm.text = MHBLClass.typeForm2User == MHBLClass.TYPE_FORM2_USER.PH
                ? "Hãy xác nhận lại năm sinh của bạn để tiếp tục"
                : "Hãy xác nhận lại năm sinh của bé để tiếp tục";
            _txtError.text = MHBLClass.typeForm2User == MHBLClass.TYPE_FORM2_USER.PH
                ? "Xin cha mẹ hãy điền đúng năm sinh của mình!"
                : "Xin cha mẹ hãy điền đúng năm sinh của bé!";

            if (MHBLClass.typeForm2User == MHBLClass.TYPE_FORM2_USER.PH)
            {
                _ageFrom = ageFromPH;
                _ageTo = ageToPH;

                // The config value is read as "from-to", for example "18-100". Any other value
                // keeps the fallback.
                string ageRange = MHBLClass.NORMAL_MHBL_FORM3_VERIFY_AGE_VER3;
                // For example, "20-60" gives a range of 20 to 60. A value of "20", "20-60-70" or
                // "a-60" fails the checks and keeps the fallback of 18 to 100.
                string[] rangeParts = ageRange.Split("-");
                if (rangeParts.Length == 2 && int.TryParse(rangeParts[0], out int ageFrom) && int.TryParse(rangeParts[1], out int ageTo))
                {
                    _ageFrom = ageFrom;
                    _ageTo = ageTo;
                }
            }
            else
            {
                _ageFrom = ageFromTE;
                _ageTo = ageToTE;
                
                string ageRange = MHBLClass.NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID;
                string[] rangeParts = ageRange.Split("-");
                if (rangeParts.Length == 2 && int.TryParse(rangeParts[0], out int ageFrom) && int.TryParse(rangeParts[1], out int ageTo))
                {
                    _ageFrom = ageFrom;
                    _ageTo = ageTo;
                }
            }
            
            // Logs the chosen type and range at error level so it shows in the log.
            Debug.LogError("type: " + MHBLClass.typeForm2User.ToString() + "--age: " + _ageFrom.ToString() + " --: " + _ageTo.ToString());
        }

        private void InitData()
        {
            
            PopupSuccess.SetActive(false);
            // Hides the success popup and shows only the type choice.
            NavigateStep(isOpenTypeUser: true, isOpenParentAge: false, isOpenAgeConfirm: false, isOpenV2: false);
        }

        /// <summary>
        /// Sets each panel from its own flag, so any panel not asked for is hidden, and a sound
        /// plays only for a panel being opened. isOpenV2 marks a fresh entry into the keypad. Only
        /// then are the slots cleared and numInput reset, so ChangeAge, which passes false, returns
        /// to a keypad whose digits are still shown and full.
        /// </summary>
        private void NavigateStep(bool isOpenTypeUser, bool isOpenParentAge, bool isOpenAgeConfirm, bool isOpenV2)
        {
            TypeUser.SetActive(isOpenTypeUser);
            if (isOpenTypeUser)
            {
                PlaySE(typeUserClip);
            }

            ParentAge.SetActive(isOpenParentAge);
            if (isOpenParentAge && isOpenV2)
            {
                MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_showup;
                MHBLClass.Tracking_Normal_MHBL2_Form23();

                numInput = 0;
                for (int i = 0; i < textAges.Count; i++)
                {
                    textAges[i].text = string.Empty;
                }

                // The year sound plays only for a parent. A child gets the keypad without it.
                if (MHBLClass.typeForm2User == MHBLClass.TYPE_FORM2_USER.PH)
                {
                    PlaySE(yearParentClip);
                }
            }

            AgeConfirm.SetActive(isOpenAgeConfirm);
            if (isOpenAgeConfirm && MHBLClass.typeForm2User == MHBLClass.TYPE_FORM2_USER.PH)
            {
                PlaySE(confirmYearClip);
            }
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
        /// The type is set and the keypad opened before the request is sent. The request's result
        /// only decides whether the notify log is sent, never the navigation.
        /// </summary>
        public void ChooseParent()
        {
            MHBLClass.typeForm2User = MHBLClass.TYPE_FORM2_USER.PH;
            InitDataByType();
            NavigateStep(isOpenTypeUser: false, isOpenParentAge: true, isOpenAgeConfirm: false, isOpenV2: true);

            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_clickPH;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
            MHBLClass.Tracking_MHBL_Ver2_Form2();
            
            string name = PlayerPrefs.GetString(DataInfo.NAME_MHBL);
            string phone = PlayerPrefs.GetString(DataInfo.PHONE_MHBL);
            string address = PlayerPrefs.GetString(DataInfo.ADDRESS_MHBL);
            // If no user id is stored, -1 is used and sent as the string "-1".
            int userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");

            // The call differs from ChooseStudent's only in its "yes" flag and its callback.
            StartCoroutine(APIRequest.instance.ApiBuyPackageV2SaveParent(name, phone, address, "1",
                "", "", "1", userId.ToString(), token,
                "", "", "", "",
                "yes", UploadSucessParentCallBack));
        }

        private void UploadSucessParentCallBack(bool isSuccess)
        {
            if (isSuccess)
            {
                FinishForm2FromNotifyTracking();
            }
        }

        /// <summary>
        /// Unlike ChooseParent, the keypad for a child opens only after the request succeeds. When
        /// the flag is off, the type choice stays on screen while the request runs.
        /// </summary>
        public void ChooseStudent()
        {
            if (!MHBLClass.IS_MHBL_NORMAL_FORM2_TE_VER3)
            {
                NavigateStep(isOpenTypeUser: true, isOpenParentAge: false, isOpenAgeConfirm: false, isOpenV2: false);
            }

            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_clickTE;
            MHBLClass.Tracking_Normal_MHBL2_Form23();

            
            string name = PlayerPrefs.GetString(DataInfo.NAME_MHBL);
            string phone = PlayerPrefs.GetString(DataInfo.PHONE_MHBL);
            string address = PlayerPrefs.GetString(DataInfo.ADDRESS_MHBL);
            int userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");

            StartCoroutine(APIRequest.instance.ApiBuyPackageV2SaveParent(name, phone, address, "1",
                "", "", "1", userId.ToString(), token,
                "", "", "", "",
                "no", UploadSucessStudentCallBack));
        }

        /// <summary>
        /// A failed request changes nothing here. On success the spinner is hidden, and either the
        /// child keypad opens or the whole form is disabled.
        /// </summary>
        private void UploadSucessStudentCallBack(bool isSuccess)
        {
            if (isSuccess)
            {
                WaitingCycle.HideCycle();
                if (MHBLClass.IS_MHBL_NORMAL_FORM2_TE_VER3)
                {
                    MHBLClass.typeForm2User = MHBLClass.TYPE_FORM2_USER.TE;
                    // The type must be set to TE before InitDataByType so the child texts and
                    // range are loaded.
                    InitDataByType();
                    NavigateStep(isOpenTypeUser: false, isOpenParentAge: true, isOpenAgeConfirm: false, isOpenV2: true);
                    MHBLClass.Tracking_MHBL_Ver2_Form2_TE();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Logs the close, hides the error and resets the panels to the type choice, then disables
        /// the form.
        /// </summary>
        public void CloseForm()
        {
            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_close;
            MHBLClass.Tracking_Normal_MHBL2_Form23();

            Error.SetActive(false);
            NavigateStep(isOpenTypeUser: true, isOpenParentAge: false, isOpenAgeConfirm: false, isOpenV2: false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Does the same as CloseForm but sends no tracking. CloseFormV2HasLogEvent below logs
        /// Form3_close instead.
        /// </summary>
        public void CloseFormV2()
        {
            Error.SetActive(false);
            NavigateStep(isOpenTypeUser: true, isOpenParentAge: false, isOpenAgeConfirm: false, isOpenV2: false);
            gameObject.SetActive(false);
        }

        public void CloseFormV2HasLogEvent()
        {
            Error.SetActive(false);
            NavigateStep(isOpenTypeUser: true, isOpenParentAge: false, isOpenAgeConfirm: false, isOpenV2: false);

            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_close;
            MHBLClass.Tracking_Normal_MHBL2_Form23();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Goes back to the type choice and logs it as a new show-up. The typed digits are cleared
        /// only when the keypad next opens with isOpenV2 true.
        /// </summary>
        public void BackToTypeUser()
        {
            Error.SetActive(false);
            
            MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form2_showup;
            MHBLClass.Tracking_Normal_MHBL2_Form23();
            
            Error.SetActive(false);
            NavigateStep(isOpenTypeUser: true, isOpenParentAge: false, isOpenAgeConfirm: false, isOpenV2: false);
        }

        /// <summary>
        /// For example, with 4 slots and numInput at 3, it drops to 2 and every slot with index
        /// above 1 is cleared. At 0 it stays 0 and all slots are cleared. The error is hidden only
        /// when isRemoteRuleForm3 returns true.
        /// </summary>
        public void DeleteNumber()
        {
            numInput--;
            numInput = numInput < 0 ? 0 : numInput;
            for (int i = 0; i < textAges.Count; i++)
            {
                if (i > (numInput - 1))
                {
                    textAges[i].text = string.Empty;
                }
            }
            
            if (DataManager.Instance.isRemoteRuleForm3())
            {
                Error.SetActive(false);
            }
        }

        /// <summary>
        /// Taps are ignored once every slot is full. The fourth of four digits completes the year
        /// and starts the range check at once.
        /// </summary>
        public void ChooseNumber(int number)
        {
            if (numInput < textAges.Count)
            {
                numInput++;
                textAges[numInput - 1].text = number.ToString();

                if (numInput == textAges.Count)
                {
                    string ageComplete = string.Empty;
                    for (int i = 0; i < textAges.Count; i++)
                    {
                        ageComplete += textAges[i].text;
                    }

                    ageInput = ageComplete;
                    BlockInput.SetActive(true);
                    
                    MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_finish;
                    MHBLClass.Tracking_Normal_MHBL2_Form23();

                    // The age is the current year minus the typed year. A year 40 below the
                    // current year gives an age of 40, which is inside 18 to 100 for a parent but
                    // outside 3 to 8 for a child.
                    int birthYear = 0;
                    int currentYear = Define.ConvertStringtoDateTime(APIRequest.instance.dataConfig.data.current_time).Year;
                    // All slots hold single digits, so with four slots the result is a four-digit
                    // year. If parsing fails, birthYear stays 0 and the computed age is far above any
                    // range.
                    int.TryParse(ageInput, out birthYear);
                    // If the age is out of range, the error shows at once and the slots stay full,
                    // so the user must delete before typing again.
                    if (currentYear - birthYear >= _ageFrom && currentYear - birthYear <= _ageTo)
                    {
                        TaskUtil.Delay(this, () =>
                        {
                            ShowAgeConfirm(ageComplete);
                            // isOpenV2 is false, so the filled slots are kept, and ParentAge stays
                            // active alongside AgeConfirm.
                            NavigateStep(isOpenTypeUser: false, isOpenParentAge: true, isOpenAgeConfirm: true,
                                isOpenV2: false);
                            BlockInput.SetActive(false);
                        }, .5f);
                    }
                    else
                    {
                        MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_warning;
                        MHBLClass.Tracking_Normal_MHBL2_Form23();
                        Error.SetActive(true);
                        BlockInput.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the confirm question from a subject word that depends on the type, followed by
        /// the typed digits.
        /// </summary>
        private void ShowAgeConfirm(string age)
        {
            string txtType = MHBLClass.typeForm2User == MHBLClass.TYPE_FORM2_USER.PH ? "Bạn" : "Bé";
            textAgeConfirm.text = txtType + " sinh năm " + age + " phải không ?";
        }

        /// <summary>
        /// Checks the same range against the same ageInput as ChooseNumber. In range, it logs by
        /// type and sends the year. Out of range, it ends the form with PopupSuccess without
        /// sending anything.
        /// </summary>
        public void ConfirmAge()
        {
            int yearToSend = int.Parse(ageInput);
            
            int birthYear = 0;
            int currentYear = Define.ConvertStringtoDateTime(APIRequest.instance.dataConfig.data.current_time).Year;
            int.TryParse(ageInput, out birthYear);

            if (currentYear - birthYear >= _ageFrom && currentYear - birthYear <= _ageTo)
            {
                //Result Yes
                MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_PH_verify;
                MHBLClass.Tracking_Normal_MHBL2_Form23();

                if (MHBLClass.typeForm2User == MHBLClass.TYPE_FORM2_USER.PH)
                {
                    MHBLClass.Tracking_MHBL_Ver2_Form3();
                }
                else
                {
                    MHBLClass.Tracking_MHBL_Ver2_Form3_TE();
                }

                // The spinner stays up until UploadSucessCallBack hides it.
                WaitingCycle.WaitingForResponse(null);

                string name = PlayerPrefs.GetString(DataInfo.NAME_MHBL);
                string phone = PlayerPrefs.GetString(DataInfo.PHONE_MHBL);
                string address = PlayerPrefs.GetString(DataInfo.ADDRESS_MHBL);
                int userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
                string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
                // The request's result goes to UploadSucessCallBack, which decides between the
                // success popup and an error dialog.
                DataManager.Instance.SendRegisterApiBuyPackageV2(name, phone, address, yearToSend, userId.ToString(),
                    token, UploadSucessCallBack);
            }
            else
            {
                //Result No
                MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_PH_nonverify;
                MHBLClass.Tracking_Normal_MHBL2_Form23();

                NavigateStep(isOpenTypeUser: false, isOpenParentAge: false, isOpenAgeConfirm: false, isOpenV2: false);
                WaitingCycle.HideCycle();
                PopupSuccess.SetActive(true);
                
                FinishForm3FromNotifyTracking();
            }
        }

        /// <summary>
        /// On success it logs, stores the date and a success flag in PlayerPrefs, hides every panel
        /// and shows PopupSuccess.
        /// </summary>
        void UploadSucessCallBack(bool isSuccess)
        {
            if (isSuccess)
            {
                MHBLClass.mhbl2Form23 = MHBLClass.MHBL2_FORM23.Form3_All;
                MHBLClass.Tracking_Normal_MHBL2_Form23();

                // ToShortDateString follows the current culture, so the stored format can differ
                // between devices.
                PlayerPrefs.SetString(DataInfo.KEY_SAVE_DATE_NORMAL_MHBL_VERIFY, System.DateTime.Now.ToShortDateString());

                MHBLClass.Tracking_Normal_MHBL2_CTA_Form3();

                PlayerPrefs.SetString(DataInfo.REGISTER_FORM_V3_SUCCESS, DataInfo.YES);
                
                NavigateStep(isOpenTypeUser: false, isOpenParentAge: false, isOpenAgeConfirm: false, isOpenV2: false);
                WaitingCycle.HideCycle();
                PopupSuccess.SetActive(true);
                
                FinishForm3FromNotifyTracking();
            }
            else
            {
                // The confirm step stays open, so the user can send again.
                WaitingCycle.HideCycle();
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
        /// Returns to the keypad without clearing it, since isOpenV2 is false.
        /// </summary>
        public void ChangeAge()
        {
            NavigateStep(isOpenTypeUser: false, isOpenParentAge: true, isOpenAgeConfirm: false, isOpenV2: false);
        }
        
        /// <summary>
        /// The notify log is sent only when ReceiveNotifyCode holds a non-empty value.
        /// </summary>
        void FinishForm2FromNotifyTracking()
        {
            string notifyName = UsingFirebaseAuth.ReceiveNotifyCode;
            if (!string.IsNullOrEmpty(notifyName))
            {
                L1NewFinishForm2FromNotify(notifyName);
            }
        }
        /// <summary>
        /// Builds a two-key log whose trigger_event names the finished form. noti_name carries the
        /// code it was given.
        /// </summary>
        void L1NewFinishForm2FromNotify(string notifyName = "")
        {
            Dictionary<string, string> parametersLog = new Dictionary<string, string>();
            parametersLog.Add("trigger_event", "Register_Form2_MHBL");
            parametersLog.Add("noti_name", notifyName);

            DataManager.Instance.SendNotifyLogToServer(parametersLog);
        }
        
        /// <summary>
        /// Does the same check as FinishForm2FromNotifyTracking, but for the finished year step.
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

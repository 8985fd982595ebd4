/*
 * Shows a sticker-lock popup in one of two modes, a register offer or a VIP-only notice, chosen
 * from the account state at start. In register mode it tags the math source and logs a popup view,
 * and the button logs a click. In both modes the button hands off to PanelStickerMath.GoToMHBL and
 * then destroys the popup.
 */
using UnityEngine;
using TMPro;
public class RegisterMHBLMathFromPopup : MonoBehaviour
{
    [SerializeField] private TMP_Text contentText;
    [SerializeField] private TMP_Text buttonText;
    /// <summary>
    /// Stays false unless SetTypeUIByAccountCondition sets it, so any account state not matched
    /// there falls back to the notice.
    /// </summary>
    private bool isRegisterType = false;
    private string registerContent = $"Nâng cấp gói VIP \n để trải nghiệm trọn bộ sticker";
    private string registerButtonText = $"Đăng ký ngay";

    private string notifyContent = $"Chức năng giới hạn \n chỉ dành cho VIP";
    private string notifyButtonText = $"Xác nhận";
    private void Start()
    {
        // The mode must be chosen before SetUIByType reads it.
        SetTypeUIByAccountCondition();

        SetUIByType();

        if (isRegisterType)
        {
            if (Define.isUserVip() && !Define.isUserVipMath())
            {
                DataManager.Instance.babilalaMathConfig.sourceToMathMHBL = MATH_BABILALA.SOURCE_TO_MATH_MHBL.StickerMath;
                UsingFirebaseAnalytic.instance.MathPopupView(DataManager.Instance.babilalaMathConfig.sourceToMathMHBL.ToString());
            }
            if (RemindLessonsForFreeUser.IsFreeUserMathNew())
            {
                DataManager.Instance.babilalaMathConfig.sourceToMathMHBL = MATH_BABILALA.SOURCE_TO_MATH_MHBL.StickerMathFree;
                UsingFirebaseAnalytic.instance.FreeUserMathPopupView(DataManager.Instance.babilalaMathConfig.sourceToMathMHBL.ToString());
            }
        }
    }
    void SetTypeUIByAccountCondition()
    {

        // A new free math user gets the register offer except on the day of a successful math
        // registration; the early return keeps the VIP check from overriding that result.
        if (RemindLessonsForFreeUser.IsFreeUserMathNew())
        {
            if (!APIRequest.instance.OnTheDayOfSuccessfulRegistrationMath())
            {
                isRegisterType = true;
            }
            return;
        }
        // A VIP without math VIP gets the offer only when both DataManager checks pass; otherwise
        // the notice stays.
        if (Define.isUserVip() && !Define.isUserVipMath() )//tài khoản khi chỉ đăng ký mhbl
        {
            if (DataManager.Instance.isRemoteMathMHBLActive())//co nhop vao mhbl
            {
                if (DataManager.Instance.isShowMHBLMath())//Co nhop vao sticker
                {
                    isRegisterType = true;
                }
            }
            return;
        }
        
    }

    void SetUIByType()
    {
        if (isRegisterType)
        {
            contentText.text = registerContent;
            buttonText.text = registerButtonText;
        }
        else
        {
            contentText.text = notifyContent;
            buttonText.text = notifyButtonText;
        }
    }
    public void OnClickRegister()
    {
        if (isRegisterType)
        {
            if (Define.isUserVip() && !Define.isUserVipMath())
            {
                UsingFirebaseAnalytic.instance.MathPopupClick(DataManager.Instance.babilalaMathConfig.sourceToMathMHBL.ToString());
            }
            if (RemindLessonsForFreeUser.IsFreeUserMathNew())
            {
                UsingFirebaseAnalytic.instance.FreeUserMathPopupClick(DataManager.Instance.babilalaMathConfig.sourceToMathMHBL.ToString());
            }
        }

        PanelStickerMath.instance.GoToMHBL();
        Destroy(gameObject);
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}

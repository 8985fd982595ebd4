/*
 * Shows a benefit popup. At start it records a view, sets the source-specific shown flag and
 * resets the form-success flag in PlayerPrefs. On register it routes to the English home's
 * parent-lock panel or the math home's parent gate. Both closing and registering destroy the
 * popup.
 */
using Benefit;
using UnityEngine;

public class BenefitPopupController : MonoBehaviour
{
    /// <summary>
    /// Copied into the static BenefitClass.sourceSceen when the user registers.
    /// </summary>
    public BenefitClass.BENEFIT_SOURCE_SCENE source = BenefitClass.BENEFIT_SOURCE_SCENE.NONE;
    // Start is called before the first frame update
    void Start()
    {
        TrackingView();
    }

    public void OnClose()
    {
        // The static source is reset so a later popup's TrackingView does not pick up this popup's
        // source.
        BenefitClass.source = BenefitClass.BENEFIT_SOUCRE.None;
        DataManager.Instance.babilalaMathConfig.isShowPopupMath = false;
        Destroy(gameObject);
    }

    void TrackingView()
    {
        BenefitClass.typeBackground = BenefitClass.BENEFIT_TYPE_BACKGROUND.NONE;
        string key = string.Empty;
        // Only Categories, Math and LiveClass choose a shown-flag key, and the flag is written as
        // YES right after the view is tracked.
        switch (BenefitClass.source)
        {
            case BenefitClass.BENEFIT_SOUCRE.Categories:
                key = BenefitClass.KEY_SHOW_CATEGORIES_BENEFIT;
                break;
            case BenefitClass.BENEFIT_SOUCRE.Math:
                key = BenefitClass.KEY_SHOW_MATH_BENEFIT;
                break;
            case BenefitClass.BENEFIT_SOUCRE.LiveClass:
                key = BenefitClass.KEY_SHOW_LIVECLASS_BENEFIT;
                break;
        }
        BenefitClass.TrackingBenifit_View();
        PlayerPrefs.SetString(key, DataInfo.YES);
        
        PlayerPrefs.SetString(BenefitClass.REGISTER_FORM_V3_SUCCESS_BENEFIT, DataInfo.NO);
        if (PlayerPrefs.GetString(BenefitClass.KEY_REGISTER_SUCCESS_ONLY_BENEFIT, DataInfo.NO).Equals(DataInfo.YES))
        {
            var date = System.DateTime.Now;
            // Stored as a short date string in the current culture's format, and only when the
            // register-success-only flag is YES.
            string currentDate = date.ToShortDateString();
            PlayerPrefs.SetString(BenefitClass.KEY_TIME_SHOW_POPUP_BENEFIT, currentDate);
        }
    }

    public void OnRegister()
    {
        BenefitClass.TrackingBenifit_Click();
        BenefitClass.sourceSceen = source;
        // The English-home and math-home checks are separate ifs, so whichever scene matches runs
        // its branch, and the popup is destroyed either way.
        if (Define.isSceneHomeEnglish())
        {
            DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.NONE;
            GameObject panelBonus = Instantiate(HomeManager.instance.PanelParentLock, HomeManager.instance.canvas2.transform);
            PanelBoMe panel = panelBonus.GetComponent<PanelBoMe>();
            panel.indexChild = 14;
        }

        if (Define.isSceneHomeMath())
        {
            DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.MATH;
            DataManager.Instance.babilalaMathConfig.isShowPopupMath = false;
            DataManager.Instance.babilalaState.parentGateMathSceneMove = PARENT_GATE_MATH_SCENE_MOVE.BENEFIT;
            MathManager.instance.PostEventShowParentGate(true);
        }

        DataManager.Instance.babilalaMathConfig.isShowPopupMath = false;
        Destroy(gameObject);
    }

}

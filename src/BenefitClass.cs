namespace Benefit
{
    /// <summary>
    /// The benefit popups shown after a registration (categories, live class, Math). Each popup
    /// shows once a day: its PlayerPrefs flag (DataInfo.YES / NO) is set to NO every new day by
    /// Define.checkNewDay.
    /// </summary>
    public static class BenefitClass
    {
        public const string KEY_SHOW_CATEGORIES_BENEFIT = "KEY_SHOW_CATEGORIES_BENEFIT";
        public const string KEY_SHOW_LIVECLASS_BENEFIT = "KEY_SHOW_LIVECLASS_BENEFIT";
        public const string KEY_SHOW_MATH_BENEFIT = "KEY_SHOW_MATH_BENEFIT";
        public const string REGISTER_FORM_V3_SUCCESS_BENEFIT = "REGISTER_FORM_V3_SUCCESS_BENEFIT";
        public const string KEY_REGISTER_SUCCESS_ONLY_BENEFIT = "KEY_REGISTER_SUCCESS_ONLY_BENEFIT";
        public const string KEY_TIME_SHOW_POPUP_BENEFIT = "KEY_TIME_SHOW_POPUP_BENEFIT";

        /// <summary>The scene a popup was opened from, kept when the user taps Register.</summary>
        public enum BENEFIT_SOURCE_SCENE { NONE, HOME, MATH }
        /// <summary>The feature that opened the popup; it names the popup's "shown today" key.</summary>
        public enum BENEFIT_SOUCRE { None, Categories, Math, LiveClass }
        public enum BENEFIT_TYPE_BACKGROUND { NONE, ENGLISH_1 }

        public static BENEFIT_SOUCRE source = BENEFIT_SOUCRE.None;
        public static BENEFIT_SOURCE_SCENE sourceSceen = BENEFIT_SOURCE_SCENE.NONE;
        public static BENEFIT_TYPE_BACKGROUND typeBackground = BENEFIT_TYPE_BACKGROUND.NONE;
        public static bool isShowBenefitOnHomeEnglish;

        public static void TrackingBenifit_View()
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("Benefit_View", "source", source.ToString());
        }

        public static void TrackingBenifit_Click()
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("Benefit_Click", "source", source.ToString());
        }
    }
}

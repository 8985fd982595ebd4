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

        // Issue 12 (the live class): what the end of a live class sets for the benefit popup.
        public enum BENEFIT_TYPE_BACKGROUND { NONE, ENGLISH_1 }
        public enum BENEFIT_SOUCRE { None, Categories, LiveClass, Math }
        /// <summary>The background of the benefit popup to show.</summary>
        public static BENEFIT_TYPE_BACKGROUND typeBackground;
        /// <summary>Where the benefit popup comes from (which KEY_SHOW_* flag it uses).</summary>
        public static BENEFIT_SOUCRE source;
        /// <summary>Whether the English home shows the benefit popup on its next opening.</summary>
        public static bool isShowBenefitOnHomeEnglish;
    }
}

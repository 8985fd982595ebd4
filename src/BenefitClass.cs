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
    }
}

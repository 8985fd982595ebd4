namespace MHBLLorrorixPro
{
    /// <summary>
    /// Switches of the in-app "Pro" package offer, set from the server's getConfig list
    /// (IS_ON_BABIPRO_INAPP and the icon and popup keys). All off until the server turns them on.
    /// </summary>
    public static class MHBLBabilalaPro
    {
        /// <summary>The offer exists at all.</summary>
        public static bool IS_ON_BABIPRO_INAPP;

        /// <summary>The offer's icon on the spin wheel.</summary>
        public static bool IS_ON_SPIN_ICON_BABIPRO_INAPP;

        /// <summary>The offer's popup on the English and the Math home.</summary>
        public static bool IS_ON_POPUP_ENG_BABIPRO_INAPP;
        public static bool IS_ON_POPUP_MATH_BABIPRO_INAPP;

        public static bool isON()
        {
            return IS_ON_BABIPRO_INAPP;
        }

        /// <summary>
        /// Reads the popup switches from the config APIRequest holds: "ON" in any case turns one
        /// on, any other value off; a missing key changes nothing.
        /// </summary>
        public static void ReadConfigCMS()
        {
            var configs = APIRequest.instance?.dataConfig?.data?.configs;
            if (configs == null) return;
            IS_ON_POPUP_ENG_BABIPRO_INAPP = Read(configs, "IS_ON_POPUP_ENG_BABIPRO_INAPP", IS_ON_POPUP_ENG_BABIPRO_INAPP);
            IS_ON_POPUP_MATH_BABIPRO_INAPP = Read(configs, "IS_ON_POPUP_MATH_BABIPRO_INAPP", IS_ON_POPUP_MATH_BABIPRO_INAPP);
        }

        static bool Read(System.Collections.Generic.List<NodeConfig> configs, string key, bool current)
        {
            NodeConfig config = configs.Find(x => x != null && key.Equals(x.key));
            return config == null ? current : !string.IsNullOrEmpty(config.value) && config.value.ToUpper().Equals("ON");
        }
    }
}

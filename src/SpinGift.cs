using System.Collections.Generic;

namespace Spin
{
    /// <summary>
    /// The gift popups of the normal (non flash-sale) purchase flow: the video popup and the gift
    /// box popup. Remote Config sets them first (DataManager.GetValueRemotePopupVideoNormal /
    /// GiftBoxNormal); a key of the same name in the server's getConfig list overrides that.
    /// </summary>
    public static class SpinGift
    {
        public const string KEY_IS_ON_POPUP_VIDEO = "IS_ON_POPUP_VIDEO";
        public const string KEY_IS_ON_POPUP_GIFTBOX = "IS_ON_POPUP_GIFTBOX";

        public static bool IS_ON_POPUP_VIDEO;
        public static bool IS_ON_POPUP_GIFTBOX;

        /// <summary>
        /// Reads the two switches from the getConfig list: "ON" in any case turns one on, any other
        /// value off. A missing key keeps the current value.
        /// </summary>
        public static void ReadConfigCMS(List<NodeConfig> configs)
        {
            if (configs == null) return;

            NodeConfig video = configs.Find(x => x != null && KEY_IS_ON_POPUP_VIDEO.Equals(x.key));
            if (video != null)
            {
                IS_ON_POPUP_VIDEO = !string.IsNullOrEmpty(video.value) && video.value.ToUpper().Equals("ON");
            }

            NodeConfig giftBox = configs.Find(x => x != null && KEY_IS_ON_POPUP_GIFTBOX.Equals(x.key));
            if (giftBox != null)
            {
                IS_ON_POPUP_GIFTBOX = !string.IsNullOrEmpty(giftBox.value) && giftBox.value.ToUpper().Equals("ON");
            }
        }
    }
}

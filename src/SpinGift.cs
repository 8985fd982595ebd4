using System.Collections.Generic;
using Firebase.Analytics;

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

        /// <summary>The lucky wheel popup's state (LuckyWheelController): NONE, START, END, NONE.</summary>
        public static WHEEL_STATE stateWheel = WHEEL_STATE.NONE;

        /// <summary>The normal registration popup (here the wheel) was shown.</summary>
        public static void TrackingNormal_PopUp_View()
        {
            FirebaseAnalytics.LogEvent("Normal_PopUp_View", "channel", CHANNEL_INFO_PARENT.PopupSpinGift.ToString());
        }

        /// <summary>The wheel was spun.</summary>
        public static void TrackingPopupSpinGift_Spin()
        {
            FirebaseAnalytics.LogEvent("PopupSpinGift_Spin");
        }

        /// <summary>The call to action after the reward, towards registration.</summary>
        public static void TrackingPopupSpinGift_Click_CTA()
        {
            FirebaseAnalytics.LogEvent("PopupSpinGift_Click_CTA");
        }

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

    /// <summary>
    /// The lucky wheel: NONE waits for a tap, START spins, END shows the reward (the next tap is
    /// the call to action); DISABLE ignores taps.
    /// </summary>
    public enum WHEEL_STATE
    {
        NONE,
        START,
        END,
        DISABLE
    }
}

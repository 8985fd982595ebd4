using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

namespace ReferralSocial
{
    // Issue 12 (the live class): where a referral share starts.
    public enum SOURCE_REFERRAL_LIVECLASS { View_LiveClass, Screenshot_LiveClass }
    public enum SOURCE_REFERRAL_ALL { Screenshot }
    public enum SHARE_SOURCE { LIVECLASS }

    /// <summary>
    /// Sharing the app with other parents (referral). Its switches come from the server's getConfig
    /// list.
    /// </summary>
    public static class Referral
    {
        public const string KEY_IS_ON_SHARE_LIVECLASS = "IS_ON_SHARE_LIVECLASS";

        /// <summary>Whether the live class offers the screenshot to share.</summary>
        public static bool IS_ON_SHARE_LIVECLASS;

        // Issue 12 (the live class): the share of a live-class screenshot.
        /// <summary>Whether the open live class is live (not a replay).</summary>
        public static bool isLiveClassLive;
        /// <summary>Whether the open live class carries the summer package offer (no screenshot then).</summary>
        public static bool isLiveClassPackageSummer2024;
        /// <summary>Whether a share is in progress (the live class holds its clock meanwhile).</summary>
        public static bool isStartingShare;
        public static SOURCE_REFERRAL_LIVECLASS sourceLiveClass;
        public static SOURCE_REFERRAL_ALL sourceAll;
        public static SHARE_SOURCE sourceShare;

        public static void Tracking_Referral_LiveClass_View() => FirebaseAnalytics.LogEvent("Referral_LiveClass_View", "source", sourceLiveClass.ToString());
        public static void Tracking_Referral_LiveClass_Click() => FirebaseAnalytics.LogEvent("Referral_LiveClass_Click", "source", sourceLiveClass.ToString());
        public static void Tracking_Referral_All_Click() => FirebaseAnalytics.LogEvent("Referral_All_Click", "source", sourceAll.ToString());

        /// <summary>
        /// Reads the referral switches from the config APIRequest holds: "ON" in any case turns one
        /// on, any other value off; a missing key or a config not loaded yet changes nothing.
        /// </summary>
        public static void ReadConfigCMS()
        {
            var configs = APIRequest.instance?.dataConfig?.data?.configs;
            if (configs == null) return;

            NodeConfig shareLiveClass = configs.Find(x => x != null && KEY_IS_ON_SHARE_LIVECLASS.Equals(x.key));
            if (shareLiveClass != null)
            {
                IS_ON_SHARE_LIVECLASS = !string.IsNullOrEmpty(shareLiveClass.value) && shareLiveClass.value.ToUpper().Equals("ON");
            }
        }

        /// <summary>
        /// At the home load: reads the switches again; only a user with a package is offered the
        /// sharing.
        /// </summary>
        public static void CheckConfigWithVipUser()
        {
            ReadConfigCMS();
            if (!Define.isUserVip())
            {
                IS_ON_SHARE_LIVECLASS = false;
            }
        }

        /// <summary>
        /// Captures the screen into the image and shows the referral panel that shares it.
        /// </summary>
        public static void TakeScreenshot(UnityEngine.UI.ProceduralImage.ProceduralImage image, UnityEngine.GameObject referral)
        {
            var shot = UnityEngine.ScreenCapture.CaptureScreenshotAsTexture();
            image.sprite = UnityEngine.Sprite.Create(shot, new UnityEngine.Rect(0, 0, shot.width, shot.height), UnityEngine.Vector2.one / 2);
            referral.SetActive(true);
        }
    }
}

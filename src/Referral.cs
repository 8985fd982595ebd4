namespace ReferralSocial
{
    /// <summary>
    /// Sharing the app with other parents (referral). Its switches come from the server's getConfig
    /// list.
    /// </summary>
    public static class Referral
    {
        public const string KEY_IS_ON_SHARE_LIVECLASS = "IS_ON_SHARE_LIVECLASS";

        /// <summary>Whether the live class offers the screenshot to share.</summary>
        public static bool IS_ON_SHARE_LIVECLASS;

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

/*
 * Tests the Home scene end to end against the in-process fixture server, driving it only through
 * hierarchy paths with Run, Get, Obj and WaitFor. Each test gets a fresh device id and a new user
 * created through the app's own API command, so no earlier test's points or flags carry over.
 * Tests seed what Home should show by writing straight into the server's shared Store before
 * loading the scene. OpenHome is the common precondition: its texts fill asynchronously, so
 * assertions made before it returns would race the requests.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Spin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The home screen's jobs through the Home scene the start builds, signed in on the server
    /// replacement.
    /// </summary>
    public class HomeTests : SceneTest, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The server's data store, used to find the signed-in profile and add points on the server
        /// side without going through the app.
        /// </summary>
        readonly ApiServer.Store store;

        public HomeTests(ServerFixture server)
        {
            store = server.App.Services.GetRequiredService<ApiServer.Store>();
            // Advances two frames before any command is sent.
            Player.Frames(2);
            // An eight-hex-digit suffix from a new Guid, e.g. "home-1a2b3c4d", makes the user
            // created next a new one for every test.
            APIRequest.instance.deviceID = "home-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Run($"call APIRequest APIRequest.ApiCreateNewUser 2019-05-12 {APIRequest.instance.deviceID} 1 Pixel7 android Pixel7 Pixel7 8192 1080x2400 GLES3.2 Android14");
            // PlayerPrefs returns -1 until sign-up has stored a user id, so the poll ends only
            // once the account exists.
            WaitFor(() => PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1) > 0);
        }

        /// <summary>Opens Home and waits until the profile, the levels and the sticker topics are shown.</summary>
        void OpenHome()
        {
            Load("Home");
            // Both texts start empty and are filled only when their requests answer; waiting on
            // both covers either order of arrival.
            WaitFor(() => Get<Text>("Canvas/PanelHome/TxtStickerTopics").text != "" && Get<Text>("Canvas/PanelHome/TxtLevels").text != "");
        }

        [Fact]
        public void OpenHome_ShowsWordsLevelsTopicsThemeAndBanner()
        {
            var profile = store.FindProfile(PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1));
            // Score 90 on each of the three parts for this profile, written before Home loads; the
            // word count, current level and level list asserted below depend on this seed.
            foreach (var part in new[] { 10011, 10012, 10013 }) store.AddPoint(profile, part, 90, 0);
            Run("call APIRequest APIRequest.GetConfigBabilala");
            // The config fetch must finish and the theme be prepared before Home opens, so the
            // background texture asserted below is the theme's.
            WaitFor(() => ThemeController.Instance.IsThemePrepare());

            OpenHome();
            Assert.Equal("4", Get<Text>("Canvas/PanelHome/TxtWordLearned").text);
            Assert.Equal("Level 1", Get<Text>("Canvas/PanelHome/TxtLevelCurrent").text);
            Assert.Equal("Level 1\nLevel 2", Get<Text>("Canvas/PanelHome/TxtLevels").text);
            Assert.StartsWith("Animals (level 1)", Get<Text>("Canvas/PanelHome/TxtStickerTopics").text);
            Assert.False(Obj("Canvas/PanelThongBao").activeSelf);
            Assert.False(Obj("Canvas/Loadding2").activeSelf);
            Assert.Equal("theme_tet_bg_home_long", Obj("Background").GetComponent<MeshRenderer>().material.mainTexture.name);
            // The version download runs on its own, so versionForce is only read after the state
            // reaches SUCCESS.
            WaitFor(() => MHBLClass.stateDownload == MHBLClass.MHBL_STATE_DOWNLOAD.SUCCESS);
            Assert.Equal("3", MHBLClass.versionForce);

            // The footer banner's sprite arrives after Home is shown; polling for a non-null
            // sprite avoids reading it too early.
            WaitFor(() => Get<Image>("Canvas/PanelHome/BannerFooter/imgBackground").sprite != null);
            Assert.Equal("banner_footer", Get<Image>("Canvas/PanelHome/BannerFooter/imgBackground").sprite.name);
            WaitFor(() => Get<AudioSource>("Canvas/PanelHome/BannerFooter/audioSource").isPlaying);
            Run("click Canvas/PanelHome/BannerFooter/imgClose");
            // Clicking the close image deactivates the whole footer, not just the image.
            Assert.False(Obj("Canvas/PanelHome/BannerFooter").activeSelf);
        }

        [Fact]
        public void OpenHome_WithTheServerDown_ShowsTheNotice()
        {
            var host = Environment.GetEnvironmentVariable("API_HOST");
            // Points API_HOST at a loopback address other than the fixture, so Home's requests
            // cannot reach the server; the finally restores the earlier value (null removes the
            // variable) so later tests reach it again.
            Environment.SetEnvironmentVariable("API_HOST", "http://127.0.0.1:9");
            try
            {
                Load("Home");
                WaitFor(() => Obj("Canvas/PanelThongBao").activeSelf);
                Assert.False(Obj("Canvas/PanelHome").activeSelf);
                Assert.False(Obj("Canvas/Loadding2").activeSelf);
            }
            finally { Environment.SetEnvironmentVariable("API_HOST", host); }
        }

        [Fact]
        public void LuckyWheel_HintSpinRevealCtaAndClose()
        {
            OpenHome();
            Run("click Canvas/PanelHome/BtnGift");
            const string wheel = "Canvas2/LuckyWheelPopup(Clone)";
            Player.Wait(3.2f);
            // The guide hint is checked after waiting 3.2 s following the popup's opening.
            Assert.True(Obj(wheel + "/guiding").activeSelf);

            // stateWheel is static, so the test sets it directly: a click while DISABLE leaves it
            // DISABLE, a click from NONE starts the spin, and a second click during START changes
            // nothing.
            SpinGift.stateWheel = WHEEL_STATE.DISABLE;
            Run($"call {wheel} LuckyWheelController.OnClickWheel");
            Assert.Equal(WHEEL_STATE.DISABLE, SpinGift.stateWheel);
            SpinGift.stateWheel = WHEEL_STATE.NONE;
            Run($"call {wheel} LuckyWheelController.OnClickWheel");
            Assert.Equal(WHEEL_STATE.START, SpinGift.stateWheel);
            Run($"call {wheel} LuckyWheelController.OnClickWheel");
            Assert.Equal(WHEEL_STATE.START, SpinGift.stateWheel);

            // The spin runs on its own until END, after which the reward sprite, the end panels
            // and the confetti clip are expected.
            WaitFor(() => SpinGift.stateWheel == WHEEL_STATE.END);
            Assert.NotNull(Get<Image>(wheel + "/imgRewards").sprite);
            Assert.True(Obj(wheel + "/spinEnd").activeSelf && Obj(wheel + "/rewardSucess").activeSelf);
            Assert.True(Logged("play clipConfeti"));
            // A click in the END state acts as the call to action: it leaves Home and logs the CTA
            // event.
            Run($"call {wheel} LuckyWheelController.OnClickWheel");
            WaitFor(() => SceneManager.GetActiveScene().name != "Home");
            Assert.True(Logged("PopupSpinGift_Click_CTA"));

            OpenHome();
            Run("click Canvas/PanelHome/BtnGift");
            // The reference is taken before closing because Unity's == reports a destroyed object
            // as null, which the check after one frame relies on.
            var popup = Obj(wheel);
            Run($"call {wheel} LuckyWheelController.OnClose");
            Player.Frames(1);
            Assert.True(popup == null);
            Assert.Equal(WHEEL_STATE.NONE, SpinGift.stateWheel);
            // Closing resets both the static wheel state and the home gift-click flag.
            Assert.False(DataManager.Instance.babilalaKeyBool.isClickGiftHome);
        }

        [Fact]
        public void LineAlerts_RingSeeMoreOnHomeAndMath()
        {
            OpenHome();
            var lines = Obj("Canvas/PanelHome/LineAlertBar/alertTransform").GetComponentsInChildren<LineAlert>();
            Assert.Equal(3, lines.Length);
            // The three lines form a ring: each objNext is the following line and the last points
            // back to the first.
            Assert.Equal(new[] { lines[1], lines[2], lines[0] }, lines.Select(l => l.objNext));
            // Kept before the click so the null check below can show the bar was destroyed with
            // Home.
            var bar = Obj("Canvas/PanelHome/LineAlertBar");
            Run("click Canvas/PanelHome/LineAlertBar/BtnSeeMore");
            Assert.NotNull(Obj("Canvas2/WaitingCycle"));
            Player.Wait(0.7f);
            Assert.True(SceneManager.GetSceneByName(Define.SCENE_MHBL_BABILALA_PRO).isLoaded);
            Assert.True(bar == null);

            // Math_1 has its own bar under Canvas; there See More deactivates it instead of
            // destroying it.
            Load("Math_1");
            Run("click Canvas/LineAlertBar/BtnSeeMore");
            Player.Wait(0.7f);
            Assert.True(SceneManager.GetSceneByName(Define.SCENE_MHBL_BABILALA_PRO).isLoaded);
            Assert.False(Obj("Canvas/LineAlertBar").activeSelf);
        }

        [Fact]
        public void Background_FollowsTheListSlower()
        {
            OpenHome();
            Run("drag Canvas/PanelHome/ScrollHorizontal -600 0");
            Player.Wait(1);
            float pos = Get<MyScrollRect>("Canvas/PanelHome/ScrollHorizontal").horizontalNormalizedPosition;
            Assert.True(pos > 0.1f);
            // The background offset is (pos − 0.41) / 5, compared to three decimals; e.g. pos 0.91
            // gives 0.1. The pos > 0.1 check makes sure the drag actually moved the list.
            Assert.Equal((pos - 0.41f) / 5f, Obj("Background").GetComponent<MeshRenderer>().material.mainTextureOffset.x, 3);
        }

        [Fact]
        public void TetPopup_NewDayOpensTheEventAndFinishedLessonCloses()
        {
            OpenHome();
            // The IsNewDay setter runs before the popup is activated, so activation shows the
            // new-day title and logs the show event.
            Run("call Canvas2/TetEventPopupMenu TetEventPopupMenu.set_IsNewDay true", "call Canvas2/TetEventPopupMenu GameObject.SetActive true");
            Assert.StartsWith("Năm mới", Get<TMPro.TMP_Text>("Canvas2/TetEventPopupMenu/Title").text);
            Assert.True(Logged("Tet2024_Show_NewDay_Popup"));
            Run("click Canvas2/TetEventPopupMenu/BtnOpen");
            WaitFor(() => SceneManager.GetActiveScene().name == Define.SCENE_TET_2024);
            // One frame after the Tet scene becomes active, its lixi menu is expected open.
            Player.Frames(1);
            Assert.True(Obj("Canvas/ListLixiMenu").activeSelf);
            Assert.True(Logged("Tet2024_Click_NewDay_Popup"));

            OpenHome();
            // Activated again without setting IsNewDay, the popup shows a different title and the
            // completePartClip audio.
            Run("call Canvas2/TetEventPopupMenu GameObject.SetActive true");
            Assert.StartsWith("Mr.Pink", Get<TMPro.TMP_Text>("Canvas2/TetEventPopupMenu/Title").text);
            Assert.Equal("completePartClip", Get<AudioSource>("Canvas2/TetEventPopupMenu/audioSource").clip.name);
            var tet = Obj("Canvas2/TetEventPopupMenu");
            Run("click Canvas2/TetEventPopupMenu/BtnClose");
            Player.Frames(1);
            // The close button destroys the popup and leaves the active scene on Home.
            Assert.True(tet == null);
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
        }
    }
}

/*
 * Tests the sticker screen, its parent gate, the Tet boards, the Tet event scene and the math
 * sticker popup and age gate, signed in against the server replacement. The constructor resets the
 * Tet event manager's static flags and gives each test its own device. The helpers either sign in
 * a seeded account or create a new one, with the event switch written into the server's shared
 * Content first. Do waits for each request's callback, so later steps see its result. Tests check
 * scene objects and the server's Store records. Dispose turns the switch off again, because
 * Content is shared by every test in the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The sticker screen, its parent gate and Tet boards, the math sticker topics, register popup and age gate,
    /// and the Tet event scene, signed in against the server replacement.
    /// </summary>
    public class StickerTetTests : SceneTest, IClassFixture<ServerFixture>
    {
        readonly ApiServer.Store store;
        /// <summary>
        /// Content.Config is the config the server returns, so changing it changes what
        /// GetConfigBabilala brings back.
        /// </summary>
        readonly ApiServer.Content content;

        public StickerTetTests(ServerFixture server)
        {
            store = server.App.Services.GetRequiredService<ApiServer.Store>();
            content = server.App.Services.GetRequiredService<ApiServer.Content>();
            Player.Frames(2);
            APIRequest.instance.deviceID = "device-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // These statics outlive a test, so they are reset here before any event check runs.
            Tet2024EventManager.MIsInitDone = false;
            Tet2024EventManager.MIsEventAvalable = false;
            Tet2024EventManager.LocalProfile = null;
            Tet2024EventManager.MOpenStickerScene = false;
        }

        /// <summary>
        /// -1 until a sign-in has stored a user id.
        /// </summary>
        static int UserId => PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
        /// <summary>
        /// The server's record for the signed-in profile id, looked up again on each read.
        /// </summary>
        ApiServer.Profile Profile => store.FindProfile(PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1));


        void LoginTuan()
        {
            // A seeded account from the server's data. Each Do waits until the request has
            // finished.
            Do("call APIRequest APIRequest.ApiLoginByUserNameAndPassword tuan.parent Hello123");
            Do("call APIRequest APIRequest.ApiProfileUser");
        }

        /// <summary>A new account on this device with its profile and the server's config, VIP when asked (the test's own call on the store).</summary>
        void NewUser(bool vip = false, bool eventOn = false)
        {
            // The event's switch (off in content.json) as the server's config holds it for this test.
            content.Config[Define.KEY_TET_EVENT_CONFIG] = eventOn ? Define.KEY_TET_EVENT_VALUE_ON : "OFF";
            string signUp = $"call APIRequest APIRequest.ApiCreateNewUser 2019-05-12 {APIRequest.instance.deviceID} 1 Pixel7 android Pixel7 Pixel7 8192 1080x2400 GLES3.2 Android14";
            Do(signUp);
            if (vip)
            {
                // The same device signs up again and gets its account back, now with the package.
                store.SetVip(UserId, 30);
                Do(signUp);
            }
            Do("call APIRequest APIRequest.ApiProfileUser");
            Do("call APIRequest APIRequest.GetConfigBabilala");
        }

        void LoadAndWait(string scene, Func<bool> ready)
        {
            Load(scene);
            // Waits until the loaded scene is ready by the test's own condition, e.g. tiles built
            // from server data.
            WaitFor(ready);
        }

        static bool Exists(string path)
        {
            // Obj throws InvalidOperationException for a missing path; that case becomes false
            // here.
            try { Obj(path); return true; } catch (InvalidOperationException) { return false; }
        }

        [Fact]
        public void StickerScreen_OneTilePerTopic_LockedAboveTheLevel_OpensATopic_BackToHome()
        {
            LoginTuan();
            // The tiles are built after the data arrives, so the wait is for the third tile to
            // exist.
            LoadAndWait("HomeSticker", () => Exists("Canvas/PanelSticker/Topics/Topic3"));
            Assert.False(Obj("Canvas/PanelSticker/Topics/Topic1/Lock").activeSelf);
            // Topic 1 is open and topic 2 is locked for this account's level.
            Assert.True(Obj("Canvas/PanelSticker/Topics/Topic2/Lock").activeSelf);
            Run("click Canvas/PanelSticker/Topics/Topic1");
            Assert.True(Obj("Canvas/PanelSticker/TopicDetail").activeSelf);
            Run("click Canvas/PanelSticker/BtnBack");
            WaitFor(() => SceneManager.GetActiveScene().name == "Home");
        }

        [Fact]
        public void StickerScreen_AfterAnUnlock_OpensItsTopicAndShowsTheBannerToANonVipUser()
        {
            LoginTuan();
            // Choosing sticker 2 and unlocking it makes the scene open on that topic's detail.
            Run("call - LocalStickerProfile.Instance.SaveChooseSticker 2", "call - LocalStickerProfile.Instance.DoUnlockSticker");
            LoadAndWait("HomeSticker", () => Obj("Canvas/PanelSticker/TopicDetail").activeSelf);
            // The banner is not there when the scene opens; it is added under Canvas2 within 5 s.
            Assert.Equal(0, Obj("Canvas/Canvas2").transform.childCount);
            WaitFor(() => Exists("Canvas/Canvas2/BannerSticker(Clone)"), 5);
        }

        [Fact]
        public void ParentGate_WrongDigitsClose_RightDigitsGoToRegistrationFromStickers()
        {
            LoginTuan();
            LoadAndWait("HomeSticker", () => Exists("Canvas/PanelSticker/Topics/Topic2"));
            const string gate = "Canvas/Canvas2/StickerParentGate(Clone)";
            // The digits the gate asks for live in a private field, read here by reflection.
            List<int> Digits() => (List<int>)typeof(StickerParentGate).GetField("listDA", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<StickerParentGate>(gate));

            Run("click Canvas/PanelSticker/Topics/Topic2");
            // Each digit plus one, modulo 10, so every key pressed is wrong (9 becomes 0).
            var wrong = Digits().Select(d => (d + 1) % 10).ToList();
            // The gate shows each digit as a localized word; the first word must match digit 0.
            Assert.Equal(LeanLocalizationWord(Digits()[0]), Get<Text>(gate + "/Panel/Word1").text);
            foreach (var d in wrong) Run($"click {gate}/Panel/Keypad/{d}");
            Player.Wait(0.5f);
            // A wrong entry closes the gate and logs the failure.
            Assert.False(Exists(gate));
            Assert.True(Logged("ParentGate_Failed"));

            Run("click Canvas/PanelSticker/Topics/Topic2");
            foreach (var d in Digits()) Run($"click {gate}/Panel/Keypad/{d}");
            WaitFor(() => SceneManager.GetActiveScene().name != "HomeSticker");
            Assert.Equal(CHANNEL_TO_MHBL_FROM_SCENE.STICKER, DataManager.Instance.babilalaState.channelMHBLFromAnother);
            // The right digits leave the sticker scene for registration, with the sticker channel
            // and the lock-sticker popup recorded as the source.
            Assert.Equal(REGISTER_RESULT_SOURCE.PopUpLockSticker, UsingFirebaseAnalytic.instance.sourceRegisterResult);
        }

        static string LeanLocalizationWord(int digit) =>
            Lean.Localization.LeanLocalization.GetTranslationText("number/" + new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" }[digit]);

        [Fact]
        public void TetBoard_PositionsAreUploadedAndReadBackOnTheNextVisit()
        {
            LoginTuan();
            LoadAndWait("HomeSticker", () => Exists("Canvas/PanelSticker/Topics/Topic1"));
            Assert.True(Get<Button>("Canvas/PanelSticker/BtnTet").interactable);
            Run("click Canvas/PanelSticker/BtnTet", "click Canvas/PanelSticker/Topics/Tet2024");
            // The Tet 2024 board holds 19 stickers.
            Assert.Equal(19, Obj("Canvas/Tet2024DetailPanel/Board").transform.childCount);
            Run("drag Canvas/Tet2024DetailPanel/Board/5 120 -40", "click Canvas/Tet2024DetailPanel/BtnBack");
            // Leaving the board uploads the positions as a profile setting; the drag moved sticker
            // 5 by (120, -40).
            WaitFor(() => store.Setting(Profile, PanelSticker.EVENT2024_POSITION) != null);

            // The next visit waits until the Tet 2024 data has been read back.
            LoadAndWait("HomeSticker", () => PanelSticker.instance?.dataTet2024 != null);
            Run("click Canvas/PanelSticker/BtnTet", "click Canvas/PanelSticker/Topics/Tet2024");
            Player.Frames(2);
            // After the read back, sticker 5 sits at the drag offset.
            Assert.Equal(new Vector2(120, -40), ((RectTransform)Obj("Canvas/Tet2024DetailPanel/Board/5").transform).anchoredPosition);
        }

        [Fact]
        public void TetTab_NeedsNineteenDistinctIds()
        {
            NewUser();
            var p = Profile;
            // Range(0, 18) gives 0 to 17, and 17 is added again: 19 entries but only 18 distinct
            // ids.
            foreach (var id in Enumerable.Range(0, 18).Append(17)) store.AddEventSticker(p, id);
            Do("call APIRequest APIRequest.ApiProfileUser");
            Assert.False(APIRequest.instance.IsUnlockedAll2025Sticker());
            LoadAndWait("HomeSticker", () => Exists("Canvas/PanelSticker/Topics/Topic1"));
            // With 18 distinct ids the Tet button is not interactable.
            Assert.False(Get<Button>("Canvas/PanelSticker/BtnTet").interactable);

            store.AddEventSticker(p, 99);
            Do("call APIRequest APIRequest.ApiProfileUser");
            // Adding 99 makes 19 distinct ids, and the check passes.
            Assert.True(APIRequest.instance.IsUnlockedAll2025Sticker());
        }

        [Fact]
        public void TetEvent_OpensAnEnvelope_CountsTheBoard_SavesPositions_GoesToTheTetTab()
        {
            NewUser(vip: true, eventOn: true);
            Run("call - Tet2024EventManager.CheckAndEnableEvent", "call - Tet2024EventManager.FetchTet2024EventData");
            // A VIP account with the switch on makes the event available.
            Assert.True(Tet2024EventManager.MIsEventAvalable);
            Load("Tet2024");
            Run("click Canvas/TetEventHomeMenu/BtnRules");
            Assert.True(Obj("Canvas/Rules").activeSelf);
            Run("click Canvas/Rules/BtnClose", "click Canvas/TetEventHomeMenu/BtnOpenLixi");
            // The envelope counter shows 2. Opening one stores one sticker on the server, with an
            // id from 0 to 17.
            Assert.Equal("2", Get<TMPro.TextMeshProUGUI>("Canvas/ListLixiMenu/Text").text);
            WaitFor(() => Profile.Tet2025.Count == 1);
            Assert.InRange(Profile.Tet2025[0], 0, 17);
            // the sticker won shows with its picture
            Assert.Equal("tet_2025_" + Profile.Tet2025[0], Get<Image>("Canvas/OpenLixiMenu/StickerImage").sprite.name);

            Run("click Canvas/ListLixiMenu/BtnBack", "click Canvas/TetEventHomeMenu/BtnStickerList");
            // The counter shows owned stickers out of 19.
            Assert.Equal("01/19", Get<TMPro.TextMeshProUGUI>("Canvas/StickerListMenu/Count").text);
            Player.Wait(0.3f);
            Assert.True(Obj("Canvas/StickerListMenu/Board/Sticker" + Profile.Tet2025[0]).activeSelf);
            Run("click Canvas/StickerListMenu/BtnBack");
            // Leaving the list uploads the 2025 board positions.
            WaitFor(() => store.Setting(Profile, PanelSticker.EVENT2025_POSITION) != null);

            Run("click Canvas/TetEventHomeMenu/BtnStickerScene");
            // The sticker scene opens on its Tet tab, once.
            WaitFor(() => SceneManager.GetActiveScene().name == "HomeSticker" && !Tet2024EventManager.MOpenStickerScene);
            // The Tet button is shown white on arrival.
            Assert.Equal(Color.white, Get<Image>("Canvas/PanelSticker/BtnTet").color);
        }

        [Fact]
        public void TetEvent_IsOffForANewUser_TheEnvelopeOpensNothing()
        {
            NewUser(eventOn: true);
            Run("call - Tet2024EventManager.CheckAndEnableEvent");
            // For a new account without a package the event stays unavailable even with the switch
            // on.
            Assert.False(Tet2024EventManager.MIsEventAvalable);
            Load("Tet2024");
            Run("click Canvas/TetEventHomeMenu/BtnOpenLixi");
            Assert.Equal("0", Get<TMPro.TextMeshProUGUI>("Canvas/ListLixiMenu/Text").text);
            // The counter shows 0, and opening stores nothing on the server.
            Assert.Empty(Profile.Tet2025);
        }

        public override void Dispose()
        {
            // Content is shared by the class fixture, so the switch goes back to OFF before the
            // next test.
            content.Config[Define.KEY_TET_EVENT_CONFIG] = "OFF";
            base.Dispose();
            CoreTests.Reinit(typeof(RemindLessonsForFreeUser));
        }

        [Fact]
        public void EnvelopeDraw_NeverAnOwnedId_TheSpecialIdOnRequest()
        {
            NewUser(vip: true, eventOn: true);
            Run("call - Tet2024EventManager.CheckAndEnableEvent");
            // The local profile owns 0 to 16 with two envelopes; 17 is the only free id left in 0
            // to 17.
            Tet2024EventManager.LocalProfile = new TetEvent2024 { dataEvent = Enumerable.Range(0, 17).ToList(), totalEventSticker = 2 };
            Assert.Equal(17, Tet2024EventManager.OpenLixi());
            Assert.Equal(1, Tet2024EventManager.GetAvailableOpen());

            // All of 0 to 17 owned: the envelope of the event scene holds the special sticker.
            Load("Tet2024");
            Run("click Canvas/TetEventHomeMenu/BtnOpenLixi");
            WaitFor(() => Profile.Tet2025.Count == 2);
            // The server ends with 17, then the special 99 from the scene's envelope.
            Assert.Equal(new[] { 17, 99 }, Profile.Tet2025);
            // With nothing left to open, OpenLixi returns -1.
            Assert.Equal(-1, Tet2024EventManager.OpenLixi());

            // A plain draw with all of 0 to 17 owned gives the special sticker as well.
            Tet2024EventManager.LocalProfile = new TetEvent2024 { dataEvent = Enumerable.Range(0, 18).ToList(), totalEventSticker = 1 };
            // With all of 0 to 17 owned, a plain draw returns the special 99.
            Assert.Equal(99, Tet2024EventManager.OpenLixi());
        }

        const string MathPopup = "Canvas/CanvasPopup/RegisterMHBLMathFromPopup(Clone)";

        /// <summary>The free Math switch on, the Math sticker screen open and its locked topic tapped: the register popup.</summary>
        void OpenMathPopup()
        {
            // Only the free-Math switch is written; the reminder class reads it on the next line.
            System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "remote_config.json"), "{\"IS_ON_MATH_FREE\":\"ON\"}");
            Run("call - RemindLessonsForFreeUser.GetConfigFirebase");
            LoadAndWait("MathSticker", () => Exists("Canvas/PanelStickerMath/Topics/Topic102"));
            Run("click Canvas/PanelStickerMath/Topics/Topic102");
            // Topic 102 is locked, so tapping it spawns the register popup under CanvasPopup, and
            // one frame lets it appear.
            Player.Frames(1);
        }

        [Fact]
        public void MathStickers_FirstTopicOpen_FreeMathUserRegistersThroughTheAgeGate()
        {
            Do("call APIRequest APIRequest.ApiLoginByUserNameAndPassword minhanh.parent Learn2024");
            Do("call APIRequest APIRequest.ApiProfileUser");
            OpenMathPopup();
            // Topic 101 is open and shows its detail.
            Assert.False(Obj("Canvas/PanelStickerMath/Topics/Topic101/Lock").activeSelf);
            Run("click Canvas/PanelStickerMath/Topics/Topic101");
            Assert.True(Obj("Canvas/PanelStickerMath/TopicDetail").activeSelf);
            Assert.Equal("Đăng ký ngay", Get<TMPro.TMP_Text>(MathPopup + "/ButtonText").text);
            Run($"call {MathPopup} RegisterMHBLMathFromPopup.OnClickRegister");
            // The click is logged as an analytics event with its source.
            Assert.True(Logged("FreeUser_Math_Popup_Click {source=StickerMathFree}"));
            // A year five years back goes through the age gate as a child and sets verifyStep to
            // 5. In the second pass, 30 years back sets it to 6.
            Run("type Canvas/CanvasPopup/MathAgeGate/Year " + (DateTime.Now.Year - 5));
            WaitFor(() => SceneManager.GetActiveScene().name == Define.SCENE_MATH_MHBL_FREE_USER);
            Assert.Equal(5, RemindLessonsForFreeUser.verifyStep);

            OpenMathPopup();
            Run($"call {MathPopup} RegisterMHBLMathFromPopup.OnClickRegister", "type Canvas/CanvasPopup/MathAgeGate/Year " + (DateTime.Now.Year - 30));
            WaitFor(() => SceneManager.GetActiveScene().name == Define.SCENE_MATH_MHBL_FREE_USER);
            Assert.Equal(6, RemindLessonsForFreeUser.verifyStep);
        }

        [Fact]
        public void MathStickers_ANewUserGetsTheNotice_ItsButtonGoesToRegistration()
        {
            NewUser();
            OpenMathPopup();
            // A new account gets the popup with the other button label; that button goes straight
            // to registration with the math channel recorded.
            Assert.Equal("Xác nhận", Get<TMPro.TMP_Text>(MathPopup + "/ButtonText").text);
            Run($"call {MathPopup} RegisterMHBLMathFromPopup.OnClickRegister");
            Player.Frames(2);
            Assert.Equal(Define.SCENE_MHBL_NORMAL_VER_2, Define.getNameScene());
            Assert.Equal(CHANNEL_TO_MHBL_FROM_SCENE.MATH, DataManager.Instance.babilalaState.channelMHBLFromAnother);
        }
    }
}

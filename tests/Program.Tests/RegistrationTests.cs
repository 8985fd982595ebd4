/*
 * Drives the registration screens through loaded scenes, the benefit panel and popup, and the
 * free-user lesson reminders, each test against a new account on the in-process server. The
 * constructor signs a new device up and waits until the user id is stored in PlayerPrefs. It then
 * fetches config and profile, so later steps can read the server's time and age settings from
 * APIRequest. Tests act only through typed commands (click, type, drag, call) and check both scene
 * objects and the server's Store records: orders, parent data, VIP days and points. Dispose resets
 * the screen, the benefit source and the static state of two classes, which would otherwise carry
 * into the next test.
 */
using System;
using System.IO;
using System.Linq;
using Benefit;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Registration: the landing page and its forms, the Benefit panel
    /// and popup, the free-user lesson reminders; each through the scenes the start builds, with
    /// a fresh account on the server replacement.
    /// </summary>
    public class RegistrationTests : SceneTest, IClassFixture<ServerFixture>
    {
        const string Page = "Canvas/MHBL";
        /// <summary>
        /// Form and the other paths are built from Page, so renaming the page root in the scene
        /// needs only Page changed.
        /// </summary>
        const string Form = Page + "/Scroll/Viewport/Body/Form";
        /// <summary>
        /// The server's own data, read directly, so asserts see what a request stored without a
        /// second round trip through the app.
        /// </summary>
        readonly ApiServer.Store store;

        public RegistrationTests(ServerFixture server)
        {
            // Taken from the server's service container, so this is the instance the request
            // handlers write into.
            store = server.App.Services.GetRequiredService<ApiServer.Store>();
            // Two frames are stepped before APIRequest.instance is used in the next line.
            Player.Frames(2);
            // An 8-hex-character random suffix gives each test its own device. A sign-up from a
            // device already known returns that device's account (NewUser in StickerTetTests
            // relies on it), so a fresh suffix is what makes the account new.
            APIRequest.instance.deviceID = "reg-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The method's arguments follow its name in order; the second is the device id set
            // just above.
            Run($"call APIRequest APIRequest.ApiCreateNewUser 2019-05-12 {APIRequest.instance.deviceID} 1 Pixel7 android Pixel7 Pixel7 8192 1080x2400 GLES3.2 Android14");
            // The id reads -1 while unset, so the wait ends once the sign-up response has stored a
            // positive user id.
            WaitFor(() => PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1) > 0);
            Run("call APIRequest APIRequest.GetConfigBabilala", "call APIRequest APIRequest.ApiProfileUser");
            // The null-conditional covers dataConfig not yet assigned; both config and profile
            // must have arrived before any scene is loaded.
            WaitFor(() => APIRequest.instance.dataConfig?.data != null && APIRequest.instance.profileUser != null);
        }

        /// <summary>
        /// Looked up again on every read, so Orders, Parent and DaysVip reflect whatever the server
        /// holds at the moment of the assert.
        /// </summary>
        ApiServer.User User => store.FindUser(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1));
        /// <summary>
        /// The device year. The form tests that use it assume the server's current_time falls in
        /// the same year; the child-range test overrides current_time and shadows this with its own
        /// constant.
        /// </summary>
        static int Year => DateTime.Now.Year;
        /// <summary>
        /// Each tab's _border child is the marker the tab tests read to see which tab is selected.
        /// </summary>
        static GameObject Border(int tab) => Obj($"{Page}/Tabs/Tab{tab}/_border");
        /// <summary>
        /// The scroll offset is read as Body's anchoredPosition.y, e.g. 900 after the first drag in
        /// the landing test.
        /// </summary>
        static RectTransform Body => (RectTransform)Obj(Page + "/Scroll/Viewport/Body").transform;

        void Keys(string path, int year)
        {
            // One keypad click per digit, in order: 1988 clicks Key1, Key9, Key8, Key8.
            foreach (char c in year.ToString()) Run($"click {path}/Key{c}");
        }

        /// <summary>Form 1 filled and sent: the order is taken and form 2 (version 1) opens.</summary>
        void SendForm1()
        {
            // The phone is typed with spaces; the register test shows the order stores it with the
            // spaces removed.
            Run($"type {Form}/inputName Nguyen Van A", $"type {Form}/inputPhone 0911 222 333",
                $"type {Form}/inputAddress 12 Hang Bai", $"click {Form}/BtnRegister");
            // Form2Ver1 opens only after the order was accepted, so callers can go straight to
            // form 2.
            WaitFor(() => Obj(Page + "/Form2Ver1").activeSelf);
        }

        public override void Dispose()
        {
            // Runs first: this removes the log handler, resets the player and deletes the data
            // folder before the static state below is reset.
            base.Dispose();
            // Restores the full-screen 1920x1080 size that ScreenTests also treats as the default
            // screen.
            Screen.SetResolution(1920, 1080, true);
            // Reinit is given each class whose static state must start clean in the next test,
            // such as the one-shot reminder flags set in the reminders test.
            CoreTests.Reinit(typeof(MHBLClass));
            CoreTests.Reinit(typeof(RemindLessonsForFreeUser));
            // The benefit source is a static field; the popup test sets it, and it has to be None
            // again before the next test.
            BenefitClass.source = BenefitClass.BENEFIT_SOUCRE.None;
        }

        [Fact]
        public void LandingPage_TabsScrollAndRepaint_TheVisibleSectionSelectsItsTab()
        {
            Load("MHBLNormalVer2");
            // At the top of the page the tab bar is hidden.
            Player.Wait(1.2f);
            Assert.False(Obj(Page + "/Tabs").activeSelf);
            // Dragging the scroll up by 900 moves Body to y = 900, where the tabs appear with the
            // first tab marked.
            Run($"drag {Page}/Scroll 0 900");
            Player.Wait(1.2f);
            Assert.True(Obj(Page + "/Tabs").activeSelf);
            Assert.True(Border(1).activeSelf);
            Run($"click {Page}/Tabs/Tab2");
            Player.Wait(0.5f);
            // Tab 2 scrolls Body to 1800. The selected border moves with it and leaves tab 1.
            Assert.Equal(1800, Body.anchoredPosition.y);
            Assert.True(Border(2).activeSelf);
            Assert.False(Border(1).activeSelf);
            // The footer's CTA with the form not filled scrolls back to the form.
            Run($"click {Page}/Footer/BtnRegister");
            Player.Wait(0.5f);
            // With the form still empty, the footer's button scrolls back to 900, the position
            // reached by the first drag.
            Assert.Equal(900, Body.anchoredPosition.y);
            Run($"click {Page}/BtnHeader");
            Player.Wait(1.5f);
            // The header button returns to the top, so tab 0 is marked and the tab bar is hidden
            // again.
            Assert.True(Border(0).activeSelf);
            Assert.False(Obj(Page + "/Tabs").activeSelf);
        }

        [Fact]
        public void Slides_AdvanceAlone_ReturnToTheFirst_StopForGoodOnASwipe()
        {
            Load("MHBLNormalVer2");
            var snap = Get<HorizontalScrollSnap>(Page + "/Scroll/Viewport/Body/Banner");
            // The banner turns by itself: page 1 after about 3 s, page 2 after about 6 s.
            Player.Wait(3.2f);
            Assert.Equal(1, snap.CurrentPage);
            Player.Wait(3f);
            Assert.Equal(2, snap.CurrentPage);
            Player.Wait(4f);
            // After the last page it wraps round to page 0.
            Assert.Equal(0, snap.CurrentPage);
            // A swipe left by 300 moves to the next page at once.
            Run($"drag {Page}/Scroll/Viewport/Body/Banner -300 0");
            Assert.Equal(1, snap.CurrentPage);
            Player.Wait(12f);
            // Twelve seconds later the page has not moved, so a manual swipe stops the automatic
            // turning.
            Assert.Equal(1, snap.CurrentPage);
        }

        [Fact]
        public void Back_ShowsTheKeepUserPopupOnce_ThenReturnsWhereTheUserCameFrom()
        {
            // The channel records the screen the user came from; back uses it to pick the scene to
            // return to.
            DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.CATEGORY;
            Load("MHBLNormalVer2");
            Run($"click {Page}/BtnBack");
            // The first back opens the keep-user popup instead of leaving.
            Assert.True(Obj(Page + "/KeepUser").activeSelf);
            Run($"click {Page}/KeepUser/BtnClose", $"click {Page}/BtnBack");
            Player.Wait(1);
            // The second back goes to the categories scene, and the channel is cleared once it has
            // been used.
            Assert.Equal(Define.SCENE_CATEGORIES, Define.getNameScene());
            Assert.Equal(CHANNEL_TO_MHBL_FROM_SCENE.NONE, DataManager.Instance.babilalaState.channelMHBLFromAnother);

            // Once registered on this device, back leaves at once.
            PlayerPrefs.SetString(DataInfo.REGISTER_FORM_V3_SUCCESS, DataInfo.YES);
            // The channel is NONE now, so back from this second visit goes home.
            Load("MHBLNormalVer2");
            Run($"click {Page}/BtnBack");
            Assert.False(Obj(Page + "/KeepUser").activeSelf);
            Player.Wait(1);
            Assert.Equal(Define.SCENE_HOME, Define.getNameScene());
        }

        [Fact]
        public void Register_AnEmptyOrWrongPhoneIsRefused_AGoodFormIsSentAsAnOrder()
        {
            Load("MHBLNormalVer2");
            Run($"type {Form}/inputName Nguyen Van A", $"type {Form}/inputAddress 12 Hang Bai", $"click {Form}/BtnRegister");
            // Without a phone number the form shows its error object and sends nothing.
            Assert.True(Obj(Form + "/error").activeSelf);
            // The refused numbers are one missing the leading 0 (nine digits), one with a letter,
            // and one with a +84 prefix; each gets the same wrong-number message.
            foreach (var wrong in new[] { "911222333", "09112223a3", "+84911222333" })
            {
                Run($"type {Form}/inputPhone {wrong}", $"click {Form}/BtnRegister");
                Assert.Equal("Số điện thoại không đúng!", Get<Text>(Form + "/txtError").text);
            }
            Player.Wait(1);
            // One second later the server still holds no order, so none of the refused attempts
            // reached it.
            Assert.Empty(User.Orders);

            Run($"type {Form}/inputPhone 0911 222 333", $"click {Form}/BtnRegister");
            WaitFor(() => Obj(Page + "/Form2Ver1").activeSelf);
            var order = Assert.Single(User.Orders);
            // The order kind is orderPackage, and the phone is stored with its spaces removed.
            Assert.Equal(("orderPackage", "Nguyen Van A", "0911222333", "12 Hang Bai"), (order.Kind, order.Name, order.Phone, order.Address));
            // Sending the form grants no VIP days.
            Assert.Equal(0, User.DaysVip);
        }

        [Fact]
        public void Form2_ParentBirthYearCheckedWithTheServersYear_SentAndTheSuccessPopupGoesHome()
        {
            Load("MHBLNormalVer2");
            SendForm1();
            const string f = Page + "/Form2Ver1";
            Run($"click {f}/TypeUser/BtnParent");
            // Picking parent stores IsParent "yes" on the server before any year is typed.
            WaitFor(() => User.Parent.IsParent == "yes");
            Keys(f + "/ParentAge", Year - 10);
            // A parent born 10 years ago is outside the parent range: the error shows and no
            // confirm step opens.
            Assert.True(Obj(f + "/Error").activeSelf);
            Assert.False(Obj(f + "/AgeConfirm").activeSelf);

            // Back on the keypad and parent picked again clears the rejected year.
            Run($"click {f}/ParentAge/BtnBack", $"click {f}/TypeUser/BtnParent");
            Keys(f + "/ParentAge", Year - 36);
            // The year is checked after a short delay, so the test waits 0.6 s before reading the
            // confirm step.
            Player.Wait(0.6f);
            Assert.Equal($"Bạn sinh năm {Year - 36} phải không ?", Get<Text>(f + "/AgeConfirm/Text").text);
            // A refused request hides the spinner and says so; the confirm step stays to send again.
            string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN);
            // An invalid token makes the server refuse the send. The original token is kept so it
            // can be put back.
            PlayerPrefs.SetString(DataInfo.KEY_TOKEN, "expired");
            Run($"click {f}/AgeConfirm/BtnConfirm");
            WaitFor(() => GameObject.Find("PopupDialog") != null);
            // After the refusal a dialog is open and the waiting spinner is gone.
            Assert.Null(GameObject.Find("WaitingCycle"));
            Assert.True(Obj(f + "/AgeConfirm").activeSelf);
            PlayerPrefs.SetString(DataInfo.KEY_TOKEN, token);
            Run($"click {f}/AgeConfirm/BtnConfirm");
            // The same confirm button with the valid token sends the year and opens the success
            // popup.
            WaitFor(() => Obj(f + "/PopupSuccess").activeSelf);
            Assert.Equal((Year - 36).ToString(), User.Orders.Last().YearOfBirth);
            Assert.Equal(DataInfo.YES, PlayerPrefs.GetString(DataInfo.REGISTER_FORM_V3_SUCCESS));
            // The success also stores today's date in the device's short date format.
            Assert.Equal(DateTime.Now.ToShortDateString(), PlayerPrefs.GetString(DataInfo.KEY_SAVE_DATE_NORMAL_MHBL_VERIFY));
            Player.Wait(4);
            // Four seconds after success the popup has gone home.
            Assert.Equal(Define.SCENE_HOME, Define.getNameScene());
            Assert.Equal(0, User.DaysVip);
        }

        [Fact]
        public void Form2_AChildsBirthYearUsesTheChildRangeAndTheServersYear()
        {
            // The server's clock, not the device's, dates the range.
            APIRequest.instance.dataConfig.data.current_time = "2040-06-01 08:00:00";
            // This constant hides the static Year property, so every birth year in this test is
            // counted from the server's 2040.
            const int Year = 2040;
            Load("MHBLNormalVer2");
            SendForm1();
            const string f = Page + "/Form2Ver1";
            Run($"click {f}/TypeUser/BtnStudent");
            WaitFor(() => Obj(f + "/ParentAge").activeSelf);
            // Picking student stores IsParent "no".
            Assert.Equal("no", User.Parent.IsParent);
            Keys(f + "/ParentAge", Year - 11);
            // Age 11 (2029) is outside the child range.
            Assert.True(Obj(f + "/Error").activeSelf);
            // Four deletes clear the four typed digits before the next year.
            for (int i = 0; i < 4; i++) Run($"click {f}/ParentAge/KeyDelete");
            Keys(f + "/ParentAge", Year - 6);
            Player.Wait(0.6f);
            // 2034 (age 6) is inside the child range; the confirm text is the child's wording with
            // that year.
            Assert.Equal($"Bé sinh năm {Year - 6} phải không ?", Get<Text>(f + "/AgeConfirm/Text").text);
        }

        [Fact]
        public void Form2_AnAgeConfigThatIsNotARangeKeepsTheDefaultRange()
        {
            // "18" has no dash and so is no range; the parent check keeps its default range, which
            // accepts age 36.
            APIRequest.instance.dataConfig.data.configs.Add(new NodeConfig { key = "NORMAL_MHBL_FORM3_VERIFY_AGE_VER3", value = "18" });
            // "3-x" has no numeric upper bound and is ignored as well; the child default still
            // accepts age 6.
            APIRequest.instance.dataConfig.data.configs.Add(new NodeConfig { key = "NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID", value = "3-x" });
            Load("MHBLNormalVer2");
            SendForm1();
            const string f = Page + "/Form2Ver1";
            Run($"click {f}/TypeUser/BtnParent");
            Keys(f + "/ParentAge", Year - 36);
            Player.Wait(0.6f);
            Assert.True(Obj(f + "/AgeConfirm").activeSelf);

            Run($"click {f}/ParentAge/BtnBack", $"click {f}/TypeUser/BtnStudent");
            WaitFor(() => Obj(f + "/ParentAge").activeSelf);
            Keys(f + "/ParentAge", Year - 6);
            Player.Wait(0.6f);
            Assert.False(Obj(f + "/Error").activeSelf);
            Assert.Equal($"Bé sinh năm {Year - 6} phải không ?", Get<Text>(f + "/AgeConfirm/Text").text);
        }

        [Fact]
        public void Form3_InsideBothRangesSent_OutsideTheWarningRejectedAndCleared_ElseConfirmed()
        {
            Load("MHBLNormalVer2");
            SendForm1();
            const string f = Page + "/Form3";
            // Form 3 is switched on directly with a call, since the test reaches it without going
            // through form 2.
            Run($"call {f} GameObject.SetActive true");
            Keys(f + "/ParentAge", Year - 10);
            Player.Wait(0.6f);
            Assert.True(Obj(f + "/Error").activeSelf);
            // Age 10 is outside the warning range: the year is rejected and the keypad's digits
            // are cleared.
            Assert.Equal("", Get<Text>(f + "/ParentAge/Age0").text);
            // The only order is still the one from form 1.
            Assert.Single(User.Orders);

            Keys(f + "/ParentAge", Year - 60);
            Player.Wait(0.6f);
            // Age 60 lies inside the warning range but outside the accepted one, so a confirm step
            // asks first.
            Assert.True(Obj(f + "/AgeConfirm").activeSelf);
            Run($"click {f}/AgeConfirm/BtnCancel");
            // Cancel returns to the keypad.
            Assert.True(Obj(f + "/ParentAge").activeSelf);

            // The last digit taken back and typed again within the half second: one check, one send.
            Keys(f + "/ParentAge", Year - 30);
            // With a current year of 2025 the year is 1995: the 5 is deleted and typed again
            // before the delayed check runs.
            Run($"click {f}/ParentAge/KeyDelete", $"click {f}/ParentAge/Key{(Year - 30) % 10}");
            WaitFor(() => Obj(f + "/PopupSuccess").activeSelf);
            Assert.Equal((Year - 30).ToString(), User.Orders.Last().YearOfBirth);
            // The year is stored on the order and on the parent record.
            Assert.Equal((Year - 30).ToString(), User.Parent.YearOfBirth);
            Player.Wait(1);
            // After another second there are still exactly two orders (form 1 and this one), so
            // the delete and retype caused one send.
            Assert.Equal(2, User.Orders.Count);
        }

        [Fact]
        public void BenefitPanel_LoadingBodyKeepUserScrollSuccess_ThenBackToTheMathScreen()
        {
            // Coming from the math screen decides where leaving the panel returns to.
            DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.MATH;
            Load("MHBLBenefit");
            const string b = "Canvas/BenefitPanel";
            // The loading object shows when the panel opens and is gone half a second later, with
            // the body shown.
            Assert.True(Obj(b + "/loading").activeSelf);
            Player.Wait(0.5f);
            Assert.False(Obj(b + "/loading").activeSelf);
            Assert.True(Obj(b + "/Scroll/Main/Body").activeSelf);
            Run($"click {b}/BtnQuit");
            // The first quit opens the keep-user popup instead of leaving.
            Assert.True(Obj(b + "/KeepUserPopup").activeSelf);
            Run($"click {b}/KeepUserPopup/BtnRegister");
            Player.Wait(1);
            // Its register button scrolls Main to 1899 and enables vertical scrolling.
            Assert.Equal(1899, ((RectTransform)Obj(b + "/Scroll/Main").transform).anchoredPosition.y);
            Assert.True(Get<MyScrollRect>(b + "/Scroll").vertical);
            // The success popup is opened by a direct call rather than a server round trip.
            Run($"call {b} BenefitRegisterPanelCtrl.OnShowPopupSuccess");
            Assert.True(Obj(b + "/SuccessPopup").activeSelf);
            Run($"click {b}/BtnQuit");
            Player.Wait(1);
            // Quitting after success goes to the current math level's scene and sets the learning
            // mode to math.
            Assert.Equal(DataManager.Instance.getMathLevelCurrent(), Define.getNameScene());
            Assert.Equal(BABILALA_EDU_FOR.MATH, DataManager.Instance.babilalaState.BabilalaEdu);
        }

        [Fact]
        public void BenefitPanel_LeavingPutsBackTheCanvasMatchItFound()
        {
            // The scene is loaded without Load's extra frame, so the scaler can be set before the
            // panel has run.
            SceneManager.LoadScene("MHBLBenefit");
            SceneManager.ProcessPending();
            var scaler = Get<CanvasScaler>("Canvas");
            scaler.matchWidthOrHeight = 0.5f; // as the scene's canvas has it
            // One frame lets the panel run with the canvas it found.
            Player.Frames(1);
            Run("call Canvas/BenefitPanel GameObject.SetActive false");
            // Hiding the panel puts the match value back to the 0.5 it found.
            Assert.Equal(0.5f, scaler.matchWidthOrHeight);
        }

        [Fact]
        public void BenefitPopup_RemembersItsSourceAndClearsItOnClose()
        {
            Load("BenefitPopup");
            // Showing the popup stores both benefit flags and marks the categories as its source.
            Assert.Equal(DataInfo.YES, PlayerPrefs.GetString(BenefitClass.KEY_SHOW_CATEGORIES_BENEFIT));
            Assert.Equal(DataInfo.NO, PlayerPrefs.GetString(BenefitClass.REGISTER_FORM_V3_SUCCESS_BENEFIT));
            Assert.Equal(BenefitClass.BENEFIT_SOUCRE.Categories, BenefitClass.source);
            Run("click Canvas/BenefitPopup/BtnClose");
            Player.Frames(1);
            Assert.Equal(BenefitClass.BENEFIT_SOUCRE.None, BenefitClass.source);
            // Close clears the source and destroys the popup object.
            Assert.Null(GameObject.Find("BenefitPopup"));
        }

        [Fact]
        public void Reminders_WhichPopupAFreeUserGets_OneShotFlags_TheSkipCreditsTheParts()
        {
            // Two switches are "ON"; the only-Math one is lowercase "on".
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "remote_config.json"),
                "{\"IS_ON_MATH_FREE\":\"ON\",\"IS_ON_MATH_POPUP_RECOMMEND_FREE\":\"ON\",\"IS_ON_MATH_POPUP_RECOMMEND_MATH\":\"on\"}");
            Load("FillBar");
            // The reminder class reads the file written above.
            Run("call - RemindLessonsForFreeUser.GetConfigFirebase");
            // With both back flags unset, no call-or-math popup is allowed.
            Assert.False(RemindLessonsForFreeUser.CanShowCallOrMathPopup());
            RemindLessonsForFreeUser.SetBackFromL1NewValue(true);
            RemindLessonsForFreeUser.SetBackFromFisrtLorrorixCallValue(true);
            // Once both back flags are set, the popup is allowed.
            Assert.True(RemindLessonsForFreeUser.CanShowCallOrMathPopup());
            // "on" is not "ON": the only-Math popup stays off.
            Assert.False(RemindLessonsForFreeUser.CanShowOnlyMathPopup());
            Assert.True(RemindLessonsForFreeUser.UsingBackFromL1New());
            // The first use of the flag returns true and consumes it, so the second use returns
            // false.
            Assert.False(RemindLessonsForFreeUser.UsingBackFromL1New());
            // With that flag consumed, the popup is not allowed again.
            Assert.False(RemindLessonsForFreeUser.CanShowCallOrMathPopup());

            // A user with a package gets no reminder popup.
            store.SetVip(User.Id, 30);
            // Signing up again from the same device returns the account, now carrying the 30 VIP
            // days set just above.
            Run($"call APIRequest APIRequest.ApiCreateNewUser 2019-05-12 {APIRequest.instance.deviceID} 1 Pixel7 android Pixel7 Pixel7 8192 1080x2400 GLES3.2 Android14");
            WaitFor(() => APIRequest.instance.IsVIPUser());
            RemindLessonsForFreeUser.SetBackFromL1NewValue(true);
            // For the VIP user the popup stays off even with the flag set again.
            Assert.False(RemindLessonsForFreeUser.CanShowCallOrMathPopup());

            int profile = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1);
            Run("call - RemindLessonsForFreeUser.AddInfomationL1ObjectUpPoint 24 101 1001 [10011,10012,10013] 3",
                "call - RemindLessonsForFreeUser.L1NewUpPointFake");
            // Three parts are listed, so the fake up-point leads to three point records on the
            // server for this profile.
            WaitFor(() => store.Points(store.FindProfile(profile)).Count == 3);
            // The last argument, "3", appears among the profile's stickers.
            Assert.Contains("3", store.FindProfile(profile).Stickers);
            // The credited parts finish lesson 1: the reminder is over.
            Run("call APIRequest APIRequest.ApiProfileUser");
            WaitFor(() => !APIRequest.instance.HaveNotCompletedAllL1LessonYet());

        }
    }
}

/*
 * Tests the app's local reminders, Firebase push handling and sticker unlocks by loading the
 * FillBar scene, then setting the server data on APIRequest.instance from JSON. Most tests call
 * handlers through Run command strings so that their logs can be checked, and call a few directly.
 * They then read three things: the fake LocalNotifications schedule, the log and the singleton
 * state. Tests share static fakes and singletons, so each one starts from a cleared schedule and a
 * reset Firebase input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The core's reminders, push messages and stickers from the start. What the server would send
    /// (reminder texts, config, profile, sticker topics) is given as the JSON the app deserializes.
    /// </summary>
    public class CorePushStickerTests : SceneTest
    {
        /// <summary>
        /// A one-entry reminder list at 19:00, reused for every key, which is why the checked
        /// deliveries fall at hour 19 or on a date plus 19 hours.
        /// </summary>
        const string Text = "[{title:'Hello',subTitle:'',content:'Time to learn',timePush:'19:00'}]";

        /// <summary>
        /// xUnit builds a new instance for every test, so this clears the static notification
        /// schedule and Firebase fake before each one; otherwise one test's reminders would show up
        /// in the next test's Scheduled.
        /// </summary>
        public CorePushStickerTests()
        {
            LocalNotifications.Clear();
            FirebaseInput.Reset();
        }

        static T Json<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        static CasePushNotificationCtrls Push => CasePushNotificationCtrls.instance;
        /// <summary>
        /// Ids are sorted so the assertions compare sets of reminders regardless of the order in
        /// which the handler scheduled them.
        /// </summary>
        static IEnumerable<int> Scheduled => LocalNotifications.Scheduled.Select(n => n.Id.Value).OrderBy(i => i);

        /// <summary>
        /// The API data is set only after the wait, so the handlers called later see exactly these
        /// reminder texts, configs and level-1 day count.
        /// </summary>
        void LoadWithReminderTexts(string configs, int daysAfterL1)
        {
            Load("FillBar");
            Player.Wait(1.5f); // channels registered, history loaded
            var api = APIRequest.instance;
            // Builds the keys notifyUS8 to notifyUS12, all holding the same Text, giving the
            // flash-sale handler five reminder slots to fill.
            api.notifyMKT = Json<NotifyMKT>("{notifyListMKT:{" + string.Join(",", new[] { 8, 9, 10, 11, 12 }.Select(n => "notifyUS" + n + ":" + Text)) + "}}");
            api.dataConfig = Json<DataConfig>("{data:{configs:[" + configs + "]}}");
            api.profileUser = Json<ProfileUser>("{days_complete_l1:" + daysAfterL1 + "}");
        }

        [Fact]
        public void FlashSaleReminders_ScheduledAndCancelledUnderTheSameIds_HistoryKept()
        {
            // With DAYS_NOTI_FLASH_SALE 2, the slots fall on days 3, 5, 7, 8 and 9 after level 1.
            // A user at day 4 has already passed day 3, so day 5 is tomorrow.
            LoadWithReminderTexts("{key:'DAYS_NOTI_FLASH_SALE',value:'2'}", 4);
            Run("call PushNotification CasePushNotificationCtrls.FetchDataFromConfig", "call PushNotification CasePushNotificationCtrls.HandlerNotiFlashSale");
            // days 2+1, 2+3, 2+5, 2+6, 2+7 after level 1: the first is past for a user at day 4
            Assert.Equal(new[] { 900, 1000, 1100, 1200 }, Scheduled);
            var first = LocalNotifications.Scheduled[0];
            // Tomorrow at 19:00 is day 5, the first reminder still in the future. Its payload and
            // channel carry the slot number 9.
            Assert.Equal((DateTime.Today.AddDays(1).AddHours(19), "flash_sale_9", "local_channel_us_9"), (first.DeliveryTime.Value, first.Data, first.Group));

            Run("call PushNotification CasePushNotificationCtrls.CancelNotificationFlashSale");
            Assert.All(new[] { 900, 1000, 1100, 1200 }, id => Assert.True(Logged("[notification] cancelled #" + id)));
            // Cancelling logs each id and then the same ids are back in the schedule, so the
            // cancel keeps ids stable rather than leaving gaps.
            Assert.Equal(new[] { 900, 1000, 1100, 1200 }, Scheduled); // scheduled again

            // The in-memory history is replaced with an empty one before loading, so the ids
            // checked next can only come from what was saved.
            Push.userNotificationAllSent = new UserNotificationsSent();
            Push.LoadInfoNotificationSent();
            Assert.Equal(new[] { 902, 1002, 1102, 1202 }, Push.userNotificationAllSent.userNotificationSents.Select(s => s.id));
        }

        [Fact]
        public void FlashSaleReminders_OffByConfigOrForVip()
        {
            // IS_ON_NOTI_FLASH_SALE set to false stops all scheduling even though the days config
            // is present.
            LoadWithReminderTexts("{key:'DAYS_NOTI_FLASH_SALE',value:'2'},{key:'IS_ON_NOTI_FLASH_SALE',value:'false'}", 0);
            Push.FetchDataFromConfig();
            Push.HandlerNotiFlashSale();
            Assert.Empty(Scheduled);
            // Removing the off switch leaves the VIP days as the only reason the schedule stays
            // empty after the cancel-and-reschedule call.
            APIRequest.instance.dataConfig.data.configs.RemoveAt(1);
            DataManager.Instance.babilalaKeyProfile.vipDay = 30;
            Push.CancelNotificationFlashSale();
            Assert.Empty(Scheduled);
        }

        [Fact]
        public void TetReminders_ForVipOnly_ScheduledAndCancelledUnderTheSameIds()
        {
            LoadWithReminderTexts("{key:'DAYS_NOTI_TET_2025',value:'2025-01-20'}", 0);
            // Six keys, N1TET to N6TET, each with the shared 19:00 text, set on the controller
            // rather than on APIRequest.
            Push.contentNotifyTet2025 = "{notifyTet2024:{" + string.Join(",", Enumerable.Range(1, 6).Select(n => "N" + n + "TET:" + Text)) + "}}";
            Push.FetchDataFromConfig();
            Push.HandlerNotiTet2024();
            // No reminders while vipDay is still 0: the Tet set is for VIP users only.
            Assert.Empty(Scheduled);

            DataManager.Instance.babilalaKeyProfile.vipDay = 30;
            Run("call PushNotification CasePushNotificationCtrls.HandlerNotiTet2024");
            var ids = new[] { 2100, 2200, 2300, 2400, 2500, 2600 };
            Assert.Equal(ids, Scheduled);
            var byId = LocalNotifications.Scheduled.ToDictionary(n => n.Id.Value, n => n.DeliveryTime.Value);
            // The first reminder lands on the configured date, 20 January 2025, and the fourth ten
            // days later, both at 19:00. The sixth is three days from today at 18:30, not at the
            // text's time.
            Assert.Equal((new DateTime(2025, 1, 20, 19, 0, 0), new DateTime(2025, 1, 30, 19, 0, 0), DateTime.Today.AddDays(3).AddHours(18.5)),
                (byId[2100], byId[2400], byId[2600]));

            Run("call PushNotification CasePushNotificationCtrls.CancelNotificationTet2024");
            Assert.All(ids, id => Assert.True(Logged("[notification] cancelled #" + id)));
            Assert.Equal(ids, Scheduled);
            // getCountNotifySend reports all six Tet reminders after the cancel-and-reschedule.
            Assert.Equal(6, Push.getCountNotifySend());
        }

        [Fact]
        public void Firebase_SavesTheTokenAndHandlesAPushMessageAndALink()
        {
            Load("FillBar");
            string code = null;
            // The handler is attached before Firebase starts, so the push sent in the same Run is
            // caught.
            UsingFirebaseAuth.instance.OnNotificationReceived += c => code = c;
            PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, 5);
            // The token call should land in FileBasedPrefs, and the push's query string gives the
            // code from noti_name and the type from Notify.
            Run("call Firebase UsingFirebaseAuth.InstiateFirebase", "call - FirebaseInput.Token abc",
                "call - FirebaseInput.Push \"Hi\" \"Time to learn\" \"noti_name=N1_D1&title=Hi&Notify=3\"");
            // The push is handled after Run returns, so the test polls until the callback has
            // fired.
            WaitFor(() => code != null);
            var auth = UsingFirebaseAuth.instance;
            Assert.True(auth.isAvailable);
            Assert.Equal("abc", FileBasedPrefs.GetString(DataInfo.TOKEN_FIREBASE));
            Assert.Equal(("N1_D1", "N1_D1", "3"), (code, UsingFirebaseAuth.ReceiveNotifyCode, auth.mTypeNotify));
            Assert.True(auth.IsRemindStudyL1New(code) && auth.IsSuggestLearnP1L1New(code) && !auth.IsSuggestToBuy(code));
            // Tracking and mark-read are logged later than the callback, so they get their own
            // wait.
            WaitFor(() => Logged("saveNotifyScheduleTracking") && Logged("notify/markRead"));

            // A push with only Link=x changes mTypeNotify to 2 and mTypeLink to x. It leaves
            // ReceiveNotifyCode at N1_D1, because this push has no noti_name.
            Run("call - FirebaseInput.Push \"A\" \"B\" \"Link=x\"", "call - FirebaseInput.DynamicLink https://app.example/openPrice");
            Assert.Equal(("N1_D1", "2", "x"), (UsingFirebaseAuth.ReceiveNotifyCode, auth.mTypeNotify, auth.mTypeLink));
        }

        [Fact]
        public void Stickers_LessonStickerUnlocksIsSavedReadBackAndMergedWithTheServerList()
        {
            Load("FillBar");
            var profile = LocalStickerProfile.Instance;
            // Clears any unlocks and choice left in the shared sticker profile by earlier tests.
            profile.ResetDataLocalStickerData();
            DataManager.Instance.babilalaKeyInt.idSticker = 12; // the lesson's sticker
            Run("call - LocalStickerProfile.Instance.DoUnlockSticker");
            Assert.True(Logged("Unlock_Sticker {sticker_id=12, source=LesionSticker}"));
            Run("call - LocalStickerProfile.Instance.LoadProfile");
            // LoadProfile swaps in a new Instance, so every later read goes through
            // LocalStickerProfile.Instance rather than the old profile variable.
            Assert.NotSame(profile, LocalStickerProfile.Instance);
            Assert.Equal(new[] { 12 }, LocalStickerProfile.Instance.mListUnlockedSticker);

            // The merge keeps local unlocks the server list lacks: the server's 3 and 4 plus the
            // local 12 read back as 3, 4, 12.
            Run("call - LocalStickerProfile.Instance.OverideProfileFromServer [3,4]"); // 12 not on the server yet: kept
            LocalStickerProfile.Instance.LoadProfile();
            Assert.Equal(new[] { 3, 4, 12 }, LocalStickerProfile.Instance.mListUnlockedSticker);
            Assert.Equal(-1, LocalStickerProfile.Instance.mUnpinedSticker);

            var stickers = StickerManager.Instance;
            stickers.ClearAllSticker();
            // Both lines add id 5; the first sprite and topic stay, so a duplicate id does not
            // replace an existing definition.
            Run("call - StickerManager.Instance.AddSticker first 5 1", "call - StickerManager.Instance.AddSticker second 5 2");
            Assert.Equal(("first", 1), (stickers.GetStickerDefById(5).mSprite.name, stickers.GetStickerDefById(5).mTopicId));
            APIRequest.instance.dataListStickerTopic = Json<List<DataListStickerTopic>>("[{stickers:[{id:5,filePath:'/stickers/5.png'}]}]");
            // The URL comes from the topic list on APIRequest; an id in no topic, such as 6, gives
            // null.
            Assert.Equal(("/stickers/5.png", null), (stickers.GetStickerUrlById(5), stickers.GetStickerUrlById(6)));
        }

        [Fact]
        public void StickerChoice_ChosenThenLessonThenFirstLockedInTopicOrder()
        {
            Load("FillBar");
            var profile = LocalStickerProfile.Instance;
            profile.ResetDataLocalStickerData();
            // The first topic has null stickers and must be skipped without failing; ids 1 and 2
            // then 3 set the topic order for the fallback.
            APIRequest.instance.dataListStickerTopic = Json<List<DataListStickerTopic>>("[{stickers:null},{stickers:[{id:1},{id:2}]},{stickers:[{id:3}]}]");
            DataManager.Instance.babilalaKeyInt.idSticker = 2;
            profile.SaveChooseSticker(3);
            // The chosen 3 comes first, then the lesson's 2, then the first still-locked id in
            // topic order, 1. Once 1, 2 and 3 are all unlocked, a fourth call adds 1 again with
            // the NoStickerLeft source.
            foreach (var (id, source) in new[] { (3, "UserChoose"), (2, "LesionSticker"), (1, "RandomSticker"), (1, "NoStickerLeft") })
            {
                profile.DoUnlockSticker();
                Assert.Equal(id, profile.mListUnlockedSticker.Last());
                Assert.True(Logged("Unlock_Sticker {sticker_id=" + id + ", source=" + source + "}"));
            }
            // Unlocking the chosen sticker clears the choice back to -1.
            Assert.Equal(-1, profile.GetChooseSticker());
        }
    }
}

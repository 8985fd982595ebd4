/*
 * Tests DataManager, APIRequest, Define, MHBLClass and LocalPathUtils after the FillBar scene
 * loads (or LoadImageOnDemand for images and scenes). Server replies are written straight onto the
 * APIRequest fields as JSON. Results are read back from logs, from PlayerPrefs and from the
 * DataManager and profile singletons. Several tests change static switches, the current culture or
 * the remote_config.json file, and undo these in finally blocks, so later tests see launch values.
 * Reinit does this by running a type's static initializer again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Spin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The core (issue 3) from the start: the account rules on the profile the app holds, DataManager's
    /// counters, resets and popups, Define, MHBLClass and the lab endpoints. What the server would
    /// send is given as the JSON the app deserializes.
    /// </summary>
    public class CoreTests : SceneTest
    {
        static T Json<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        static DataManager Dm => DataManager.Instance;
        static APIRequest Api => APIRequest.instance;
        /// <summary>
        /// Dates in ddMMyyyy, the form these tests write into the popup-shown keys. Day(0) is today
        /// and Day(7) a week ago.
        /// </summary>
        static string Day(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("ddMMyyyy");

        [Fact]
        public void AccountStatus_ReadsTheUserInfoAndProfileTheAppHolds()
        {
            Load("FillBar");
            Api.userInfo = Json<UserInfo>("{info:{days_vip:30}}");
            // English level 24 is finished and 25 is not, so the next English level is 2 with id
            // 25. Math 31 is finished, giving level 2 with id 34.
            Api.profileUser = Json<ProfileUser>("{resultCode:1,days_register_mhbl:3,data:{levelInfos:{'24':{isFinishedLevel:true},'25':{isFinishedLevel:false}},levelInfosMath:{'31':{isFinishedLevel:true}}}}");
            Run("call APIRequest APIRequest.IsVIPUser", "call APIRequest APIRequest.IsAllFreeUser", "call APIRequest APIRequest.IsRegisteredMHBL",
                "call APIRequest APIRequest.GetNextLvEnglishInfomation", "call APIRequest APIRequest.GetNextLvMathInfomation");
            Assert.True(Logged("IsVIPUser -> true"));
            Assert.True(Logged("IsAllFreeUser -> false"));
            Assert.True(Logged("IsRegisteredMHBL -> true"));
            Assert.True(Logged("GetNextLvEnglishInfomation -> {\"level\":2,\"idLv\":25,\"isFinished\":false}"));
            Assert.True(Logged("GetNextLvMathInfomation -> {\"level\":2,\"idLv\":34,\"isFinished\":false}"));
        }

        [Fact]
        public void VipRules_EnglishMathAllFreeAndFull()
        {
            Load("FillBar");
            // Each row: vip days, Math vip days, then the expected English VIP, Math VIP, all-free
            // and full-English results. 5001 days counts as full English, 30 does not.
            foreach (var (days, math, vip, vipMath, free, full) in new[] {
                (0, 0, false, false, true, false), (30, 0, true, false, false, false),
                (5001, 0, true, false, false, true), (0, 10, false, true, false, false) })
            {
                Api.userInfo = Json<UserInfo>($"{{info:{{days_vip:{days},days_vip_math:{math}}}}}");
                Assert.Equal((vip, vipMath, free, full), (Api.IsVIPUser(), Api.IsVIPMath(), Api.IsAllFreeUser(), Api.IsFullVIPEnglish()));
                Dm.babilalaKeyProfile.vipDay = days;
                Dm.babilalaKeyProfile.vipDayMath = math;
                // Define reads the same rules from the local profile, so both sources must agree
                // for each row.
                Assert.Equal((vip, vipMath, free), (Define.isUserVip(), Define.isUserVipMath(), Define.isUserFree()));
            }
            Dm.babilalaKeyProfile.vipDayMath = 0;
            Dm.babilalaKeyProfile.vipDayStory = 5;
            // A story VIP with no English or Math days still counts as a free user.
            Assert.True(Define.isUserVipStory() && Define.isUserFree());
        }

        [Fact]
        public void NextLevel_FirstUnfinishedElseFirstMissingElseFive()
        {
            Load("FillBar");
            // With no level data, the first level, id 24, is next and unfinished.
            Assert.Equal((1, 24, false), Next());
            // Rows: a gap at 25 gives level 2. With 24, 25, 30 and 53 finished, level 5 (id 57) is
            // next. With 57 finished too, level 5 is returned again but marked finished.
            foreach (var (levels, expected) in new[] {
                ("'24':{isFinishedLevel:true},'30':{isFinishedLevel:true}", (2, 25, false)),
                ("'24':{isFinishedLevel:true},'25':{isFinishedLevel:true},'30':{isFinishedLevel:true},'53':{isFinishedLevel:true}", (5, 57, false)),
                ("'24':{isFinishedLevel:true},'25':{isFinishedLevel:true},'30':{isFinishedLevel:true},'53':{isFinishedLevel:true},'57':{isFinishedLevel:true}", (5, 57, true)) })
            {
                Api.profileUser = Json<ProfileUser>("{data:{levelInfos:{" + levels + "}}}");
                Assert.Equal(expected, Next());
            }

            (int, int, bool) Next()
            {
                var n = Api.GetNextLvEnglishInfomation();
                return (n.level, n.idLv, n.isFinished);
            }
        }

        [Fact]
        public void DataManager_RatesThePartFromTheAverageAndResetsOnLogout()
        {
            Load("FillBar");
            Api.upPoint = Json<UpPoint>("{steps:{'1':{point:40},'2':{point:60},'3':{point:80}}}");
            Run("call DataManager DataManager.CalAvgPoint");
            // The steps average (40 + 60 + 80) / 3 = 60, which rates as two stars.
            Assert.True(Logged("CalAvgPoint -> 60"));
            Dm.ShowPartRatingScene(Dm.CalAvgPoint());
            Assert.Equal(2, Dm.babilalaKeyInt.numberStar);

            Dm.babilalaKeyInt.idLevel = 30;
            Dm.babilalaKeyInt.level = 3;
            Dm.babilalaKeyProfile.vipDay = 30;
            Dm.babilalaKeyProfile.token = "t";
            LocalStickerProfile.Instance.SaveChooseSticker(7);
            // Logout should reset level, lesson, stars, VIP days and token, clear the sticker
            // choice and set the flag that skips the home flash sale.
            Run("call DataManager DataManager.ResetDataLogOut");
            Assert.Equal((1, 24, -1, 0), (Dm.getLevel(), Dm.getIdLevel(), Dm.getIdLesson(), Dm.babilalaKeyInt.numberStar));
            Assert.Equal((0, null), (Dm.babilalaKeyProfile.vipDay, Dm.babilalaKeyProfile.token));
            Assert.Equal(-1, LocalStickerProfile.Instance.GetChooseSticker());
            Assert.True(FlashSale.isIgnoreLoadHomeFlashSale);
        }

        [Fact]
        public void Stars_OneUpTo30_TwoBelow80_ThreeFrom80()
        {
            Load("FillBar");
            // Define.getStarByPoint takes the ceiling, so 30.5 becomes 31 and gets two stars,
            // while 30 stays at one. ShowPartRatingScene never gives fewer than one star, even for
            // 0 points.
            foreach (var (point, byPoint, rating) in new[] { (0f, 0, 1), (30f, 1, 1), (30.5f, 2, 2), (79f, 2, 2), (80f, 3, 3) })
            {
                Dm.ShowPartRatingScene(point);
                Assert.Equal((byPoint, rating), (Define.getStarByPoint((int)Math.Ceiling(point)), Dm.babilalaKeyInt.numberStar));
            }
        }

        [Fact]
        public void FreeUserParts_RunOutAndComeBackOnANewDay()
        {
            Load("FillBar");
            // On a fresh install, two saved free parts are enough to be out of date, and the
            // stored Math part count is 0.
            Run("call DataManager DataManager.GetNumGameFreeUser", "call DataManager DataManager.SaveNumLessonFreeUser",
                "call DataManager DataManager.SaveNumLessonFreeUser", "call DataManager DataManager.isOutOfDateFreeUser");
            Assert.True(Logged("isOutOfDateFreeUser -> true"));
            Assert.Equal(0, PlayerPrefs.GetInt(DataInfo.KEY_LENGTH_PART_FREE_USER_MATH));

            Define.checkNewDay(); // first visit: the day's parts and the login gift of category games
            Assert.Equal((2, 1), (Dm.babilalaMathConfig.maxPartOnDayFreeUserMath, Dm.babilalaCategoryConfig.categoryGamePerDay));
            Dm.SaveNumLessonFreeUser();
            Define.checkNewDay(); // the same day: nothing given again
            // One part spent leaves 1; the second checkNewDay on the same day gives neither parts
            // nor games back.
            Assert.Equal((1, 1), (Dm.babilalaMathConfig.maxPartOnDayFreeUserMath, Dm.babilalaCategoryConfig.categoryGamePerDay));

            var yesterday = DateTime.Today.AddDays(-1).ToString("MM/dd/yyyy");
            PlayerPrefs.SetString(DataInfo.KEY_TIME_UNLOCK_PART_MATH, yesterday);
            PlayerPrefs.SetString(DataInfo.KEY_TIME_LOGIN_CATEGORY, yesterday);
            Define.checkNewDay();
            // Yesterday's dates count as a new day. The parts return to 2, and category games rise
            // by one to 2 rather than resetting.
            Assert.Equal((2, 2), (Dm.babilalaMathConfig.maxPartOnDayFreeUserMath, Dm.babilalaCategoryConfig.categoryGamePerDay));
            Dm.ResetDataNewDay();
            // ResetDataNewDay zeroes the category games both in config and in PlayerPrefs.
            Assert.Equal((0, 0), (Dm.babilalaCategoryConfig.categoryGamePerDay, PlayerPrefs.GetInt(DataInfo.KEY_LENGTH_GAME_CATEGORY)));

            Dm.babilalaKeyProfile.vipDayMath = 10; // a Math VIP spends no free part
            Dm.SaveNumLessonFreeUser();
            Assert.Equal(2, Dm.babilalaMathConfig.maxPartOnDayFreeUserMath);
        }

        [Fact]
        public void NewDay_DatesAreKeptInvariantUnderAnyCulture_AndAnUnreadableDateCountsAsYesterday()
        {
            Load("FillBar");
            // Stored dates are expected in invariant MM/dd/yyyy. A Thai calendar year or German
            // separators would write a different string.
            string today = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // A Buddhist calendar (Thai) and another date separator (German).
                foreach (var name in new[] { "th-TH", "de-DE" })
                {
                    // The culture is changed for the whole process; the finally block restores it
                    // so the other tests parse as before.
                    CultureInfo.CurrentCulture = new CultureInfo(name);
                    PlayerPrefs.DeleteKey(DataInfo.KEY_TIME_UNLOCK_PART_MATH);
                    PlayerPrefs.DeleteKey(DataInfo.KEY_TIME_LOGIN_CATEGORY);
                    Define.checkNewDay(); // first visit
                    Assert.Equal((today, today), (PlayerPrefs.GetString(DataInfo.KEY_TIME_UNLOCK_PART_MATH), PlayerPrefs.GetString(DataInfo.KEY_TIME_LOGIN_CATEGORY)));
                    Dm.SaveNumLessonFreeUser();
                    int games = Dm.babilalaCategoryConfig.categoryGamePerDay;
                    Define.checkNewDay(); // the same day: nothing given again
                    // The date written under this culture must read back as today, or the second
                    // call would hand out parts again.
                    Assert.Equal((1, games), (Dm.babilalaMathConfig.maxPartOnDayFreeUserMath, Dm.babilalaCategoryConfig.categoryGamePerDay));
                }
            }
            finally { CultureInfo.CurrentCulture = culture; }

            // An unreadable stored date is a day old: the day's parts and games come back.
            PlayerPrefs.SetString(DataInfo.KEY_TIME_UNLOCK_PART_MATH, "garbage");
            PlayerPrefs.SetString(DataInfo.KEY_TIME_LOGIN_CATEGORY, "garbage");
            // Taken before the call, so the check shows exactly one game added.
            int before = Dm.babilalaCategoryConfig.categoryGamePerDay;
            Define.checkNewDay();
            // Unreadable dates make checkNewDay act as on a new day and then write today's date in
            // invariant form.
            Assert.Equal((2, before + 1), (Dm.babilalaMathConfig.maxPartOnDayFreeUserMath, Dm.babilalaCategoryConfig.categoryGamePerDay));
            Assert.Equal((today, today), (PlayerPrefs.GetString(DataInfo.KEY_TIME_UNLOCK_PART_MATH), PlayerPrefs.GetString(DataInfo.KEY_TIME_LOGIN_CATEGORY)));
        }

        [Fact]
        public void RemoteConfig_SwitchesComeFromTheFile_PcKeepsItsOwn()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            // The file is in place before the scene loads and before GetRemoteConfigBabilala reads
            // it.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "remote_config.json"),
                "{\"Onboarding_New_Test\":true,\"IS_ON_POPUP_VIDEO\":\"on\",\"IS_ON_POPUPUNLOCK\":\"off\",\"popupsticker_remote\":false," +
                "\"rule_verify_form3\":\"ON\",\"IS_ON_MHBL_VER2\":\"ON\",\"time_skip_video\":\"5\"}");
            Load("FillBar");
            try
            {
                Run("call DataManager DataManager.GetRemoteConfigBabilala");
                Assert.True(Logged("remote onboarind from firebase: TRUE"));
                // on turns the video popup on; off turns off the unlock popup; the gift box switch
                // stays off.
                Assert.Equal((true, false, false), (SpinGift.IS_ON_POPUP_VIDEO, SpinGift.IS_ON_POPUP_GIFTBOX, NonVipInstall.IS_ON_POPUPUNLOCK));
                var remote = Dm.babilalaRemoteConfig;
                Assert.Equal(ENGLISH_BABILALA.REMOTE_CONFIG_POPUP_STICKER.FALSE, remote.remotePopupSticker);
                Assert.Equal(REMOTE_RULE_AGE_FORM_3.OFF, remote.remoteRuleAgeForm3); // only "on" in lower case
                // PC: fixed values whatever the file says
                Assert.False(MHBLClass.IS_ON_MHBL_VER2);
                // Even though the file sets the MHBL ver2 switch ON and the skip time to 5, the PC
                // build keeps MHBL ver2 off and a skip time of 10.
                Assert.Equal(10, Dm.babilalaKeyInt.timeEnableSkipVideo);
                Assert.True(Dm.isRemotePopupSticker() && Dm.isRemoteOnBoarding() && !Dm.isRemoteMathFreetrialMHBL());
                Dm.babilalaKeyBool.isIgnoreNewOnboarding = true;
                // isIgnoreNewOnboarding overrides the remote onboarding switch.
                Assert.False(Dm.isRemoteOnBoarding());
            }
            finally
            {
                // The static popup switches set from the file are put back to what the other tests
                // expect.
                SpinGift.IS_ON_POPUP_VIDEO = false;
                NonVipInstall.IS_ON_POPUPUNLOCK = true;
            }
        }

        [Fact]
        public void PackageDays_CountFromTheServerTime_AndSpaceTheSuggestMathPopup()
        {
            Load("FillBar");
            Api.dataConfig = Json<DataConfig>("{data:{configs:[],current_time:'2024-03-01 00:00:00'}}");
            var info = "{data:{LORRORIX:{product:'LORRORIX',lastTimeActivePackagePaid:1707523200000}}}"; // 2024-02-10
            // Calling twice must still leave one product. The server time 2024-03-01 minus
            // activation on 2024-02-10 gives 20 days.
            Run("call DataManager DataManager.FetchDataPackageProduct " + info, "call DataManager DataManager.FetchDataPackageProduct " + info);
            var english = Assert.Single(Dm.babilalaConfigAPI.packageProducts);
            Assert.Equal(20, english.daysTimeAfterActive);

            Assert.Equal(-1, Dm.isShowSuggestLearnMath()); // not an English VIP
            Dm.babilalaKeyProfile.vipDay = 30;
            // Rows: package days, days since last shown (null means never), expected result. At 20
            // days the popup needs a 7-day gap and returns 1. At 10 days it returns -1. At 200
            // days it needs only a 4-day gap and returns 2.
            foreach (var (days, shownDaysAgo, expected) in new[] {
                (20, (int?)null, 1), (20, 0, -1), (20, 6, -1), (20, 7, 1), (10, null, -1), (200, 3, -1), (200, 4, 2) })
            {
                english.daysTimeAfterActive = days;
                PlayerPrefs.SetString(DataInfo.KEY_SHOW_SUGGEST_LEARN_MATH, shownDaysAgo.HasValue ? Day(shownDaysAgo.Value) : "");
                Assert.Equal(expected, Dm.isShowSuggestLearnMath());
            }
            // A Math VIP never gets the suggestion.
            Dm.babilalaKeyProfile.vipDayMath = 1;
            Assert.Equal(-1, Dm.isShowSuggestLearnMath());
        }

        [Fact]
        public void DailyLessonsAndMathOffer_WaitForTheirDays()
        {
            Load("FillBar");
            Dm.babilalaConfigAPI.packageProducts.Add(new PackageProduct { product = "LORRORIX", daysTimeAfterActive = 15 });
            Api.userInfo = Json<UserInfo>("{info:{days_vip:30}}");
            Api.profileUser = new ProfileUser();
            Assert.False(Dm.IsShowDailyLessonsPopup()); // a limited package waits 20 days
            Api.userInfo.info.days_vip = 6000;
            Assert.True(Dm.IsShowDailyLessonsPopup()); // the unlimited one 15
            // Marking the popup as shown today hides it until another day.
            PlayerPrefs.SetString(DataInfo.KEY_SHOW_DAILY_LESSONS, Day(0));
            Assert.False(Dm.IsShowDailyLessonsPopup());

            Assert.False(Dm.isShowMHBLMath());
            Dm.babilalaKeyProfile.vipDay = 30;
            Assert.True(Dm.isShowMHBLMath()); // 15 days of English >= 14, no Math registration
            // A Math registration of 30 days still blocks the offer; 31 lets it through again.
            Api.profileUser.days_register_mhbl_math = 30;
            Assert.False(Dm.isShowMHBLMath());
            Api.profileUser.days_register_mhbl_math = 31;
            Assert.True(Dm.isShowMHBLMath());
            Dm.babilalaKeyProfile.vipDayMath = 1;
            Assert.False(Dm.isShowMHBLMath());
        }

        [Fact]
        public void Define_LoadsScenesConvertsDatesAndSavesImages()
        {
            Load("LoadImageOnDemand");
            var png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets", "sticker.png"));
            // The file is written under persistentDataPath, and LoadImage takes only the part of
            // the path under it, together with the target object's path.
            Define.SaveImage(Application.persistentDataPath + "/images/a.png", png);
            Run("call - Define.LoadImage /images/a.png Canvas/Photo");
            // The sprite covers the whole picture, 64 by 48 pixels.
            Assert.Equal(new Rect(0, 0, 64, 48), Get<Image>("Canvas/Photo").sprite.rect);

            // The stamp is in milliseconds: 1500 is 1.5 seconds after the Unix epoch.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, 500), Define.ConvertTimeStampToDateTime(1500));
            Assert.Equal(new DateTime(2024, 2, 10, 18, 30, 0), Define.ConvertStringtoDateTime("2024-02-10 18:30:00"));
            // An unparseable string falls back to the current time.
            Assert.InRange(Define.ConvertStringtoDateTime("no date"), DateTime.Now.AddMinutes(-1), DateTime.Now);

            Run("call - Define.loadScene TetEvent", "call - Define.loadSceneAddtive LineAlert");
            Assert.Equal("TetEvent", Define.getNameScene());
            Assert.True(SceneManager.GetSceneByName("LineAlert").isLoaded);
            // Unloading finishes a frame later, so one frame is run before the check.
            Run("call - Define.unloadSceneAddtive LineAlert", "frames 1");
            Assert.False(SceneManager.GetSceneByName("LineAlert").isLoaded);
            // DataManager survives the scene changes.
            Assert.NotNull(Obj("DataManager").GetComponent<DataManager>());
        }

        [Fact]
        public void MHBL_ReadsTheCmsConfigAndMovesToTheScreenItsFlagsChoose()
        {
            Load("FillBar");
            // An empty age value should fall back to the default range. A value of 1 for form 2
            // does not turn it on, while on turns on the address form.
            Api.dataConfig = Json<DataConfig>("{data:{configs:[{key:'IS_ON_MHBL2_FORM1_ADDRESS',value:'on'},{key:'IS_ON_MHBL2_FORM2',value:'1'}," +
                "{key:'NORMAL_MHBL2_FORM3_VERIFY_AGE',value:''},{key:'NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID',value:'4-9'}]}}");
            try
            {
                Run("call - MHBLClass.ReadConfigCMS");
                Assert.True(MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS);
                Assert.False(MHBLClass.IS_ON_MHBL2_FORM2_VER);
                // The missing warning-age key keeps its 18-100 default.
                Assert.Equal(("21-50", "4-9", "18-100"), (MHBLClass.NORMAL_MHBL2_FORM3_VERIFY_AGE,
                    MHBLClass.NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID, MHBLClass.NORMAL_MHBL2_FORM3_WARNING_AGE));

                // With NORMAL_VER3 on, MoveMHBL opens MHBLNormalVer2; with it off, HomeAccount.
                Run("call - MHBLClass.MoveMHBL");
                Assert.Equal("MHBLNormalVer2", Define.getNameScene());
                MHBLClass.IS_ON_MHBL_NORMAL_VER3 = false;
                Run("call - MHBLClass.MoveMHBL");
                Assert.Equal("HomeAccount", Define.getNameScene());
                MHBLClass.IS_ON_MHBL_NORMAL_VER3 = true;
                // The remote file with InstallGate_v4 set to Gate is read again when FillBar
                // reloads, and then MoveMHBL goes to HomeAccount even with VER3 on.
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "remote_config.json"), "{\"InstallGate_v4\":\"Gate\"}");
                Run("scene FillBar", "call - MHBLClass.MoveMHBL");
                Assert.Equal("HomeAccount", Define.getNameScene());
            }
            finally
            {
                // ReadConfigCMS and the test changed MHBLClass statics; rerunning its initializer
                // restores them.
                Reinit(typeof(MHBLClass));
            }
        }

        [Fact]
        public void LabServer_RebuildsTheEndpointsOnTheLabHost()
        {
            Load("FillBar");
            // Collected before switching: every public static API_ field that starts with the main
            // URL, which the lab switch must move.
            var endpoints = typeof(LocalPathUtils).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.Name.StartsWith("API_") && ((string)f.GetValue(null)).StartsWith(LocalPathUtils.mainURL)).ToList();
            try
            {
                // false keeps the main host, so the later true shows the switch itself changing
                // every listed field.
                Run("call - LocalPathUtils.SetAPIForServerLab false");
                Assert.Equal("https://api.learnapp.example/api/profile/info", LocalPathUtils.API_PROFILE_USER);
                Run("call - LocalPathUtils.SetAPIForServerLab true");
                Assert.Equal("https://api.learnapp-lab.example/api/profile/info", LocalPathUtils.API_PROFILE_USER);
                Assert.All(endpoints, f => Assert.StartsWith("https://api.learnapp-lab.example/api/", (string)f.GetValue(null)));
            }
            finally
            {
                // The endpoint fields are static, so they are rebuilt from the initializer for the
                // tests that follow.
                Reinit(typeof(LocalPathUtils));
            }
        }

        /// <summary>Runs the class's static initializers again: its statics as at launch.</summary>
        internal static void Reinit(Type type) => type.TypeInitializer.Invoke(null, null);
    }
}

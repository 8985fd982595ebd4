/*
 * Tests run the app's own network requests, typed as command strings, against a server replacement
 * provided by the fixture. They then check what the app kept in PlayerPrefs, in its shared static
 * lists and on the APIRequest instance, and what the server's Store recorded. Each test gets a
 * fresh device id, so sign-ups from different tests never share a user. ServerDown and
 * ServerAnswers redirect every request by swapping the API_HOST environment variable and put the
 * old value back in finally. Direct calls are checked by the line Do returns; work sent in the
 * background is polled with WaitFor against the store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The app's network jobs against the server replacement: each runs the app's own requests by
    /// the player's typed commands (as the README shows) and reads back what the app stored and
    /// what the server kept.
    /// </summary>
    public class ApiTests : SceneTest, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The server's Store, shared by every test in the class, so assertions on its records
        /// filter by this test's device id or by a user looked up by phone number.
        /// </summary>
        readonly ApiServer.Store store;

        public ApiTests(ServerFixture server)
        {
            // The store is resolved from the fixture's service provider, so it is the same object
            // the server writes to.
            store = server.App.Services.GetRequiredService<ApiServer.Store>();
            Player.Frames(2);
            // Each test is a device of its own.
            Api.deviceID = "device-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        static APIRequest Api => APIRequest.instance;
        /// <summary>
        /// -1 means no user id has been stored; the failed-login test relies on this default.
        /// </summary>
        static int UserId => PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
        static int ProfileId => PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1);


        /// <summary>
        /// Only the device id varies between calls: the same id signs back into the same user, and
        /// a new id creates another user.
        /// </summary>
        string SignUp(string device) =>
            Do($"call APIRequest APIRequest.ApiCreateNewUser 2019-05-12 {device} 1 Pixel7 android Pixel7 Pixel7 8192 1080x2400 GLES3.2 Android14");

        /// <summary>A new account on this device, with its profile loaded, as the app has it after sign-up.</summary>
        void NewUser()
        {
            // Sign-up and the profile request must both succeed before a test goes on, since most
            // later calls read UserId, ProfileId or the stored token.
            Assert.Contains("(true)", SignUp(Api.deviceID));
            Assert.Contains("(true)", Do("call APIRequest APIRequest.ApiProfileUser"));
        }

        string Login(string name, string password) => Do($"call APIRequest APIRequest.ApiLoginByUserNameAndPassword {name} {password}");

        void ServerDown(Action action)
        {
            // The old value is read first so that finally can restore it, even when the action's
            // assertion throws.
            var host = Environment.GetEnvironmentVariable("API_HOST");
            // Loopback port 9 is used as a host where no server is expected to answer, so every
            // request in the action fails as if the network were down.
            Environment.SetEnvironmentVariable("API_HOST", "http://127.0.0.1:9");
            try { action(); }
            finally { Environment.SetEnvironmentVariable("API_HOST", host); }
        }

        /// <summary>Runs the action with every request answered by a loopback server with this JSON body.</summary>
        void ServerAnswers(string body, Action action)
        {
            // Binding to port 0 makes the OS pick a free port; the listener is stopped at once so
            // that HttpListener can take the same port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            // HttpListener prefixes must end in '/'; the slash is trimmed again before the URL is
            // used as API_HOST.
            string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Every request, whatever its path, gets the same body. The task is never awaited; its
            // loop ends when the listener is stopped in finally.
            var serving = Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            var host = Environment.GetEnvironmentVariable("API_HOST");
            Environment.SetEnvironmentVariable("API_HOST", url.TrimEnd('/'));
            try { action(); }
            finally
            {
                // The host is restored before the listener stops, so no request made after this
                // points at a closed port.
                Environment.SetEnvironmentVariable("API_HOST", host);
                listener.Stop();
            }
        }

        /// <summary>
        /// The "(" after the label stops prefixes matching each other: counting "GetListPart" does
        /// not count "GetListPartMath(" lines. Logs is read under its lock so the count does not
        /// race with lines being added.
        /// </summary>
        int Callbacks(string label) { lock (Logs) return Logs.Count(l => l.StartsWith("[callback] APIRequest." + label + "(")); }

        [Fact]
        public void SignUpStoresTheIdsAndASecondDeviceGetsAnotherUser()
        {
            // A new user must be bound to this device, hold the ids and token the server issued,
            // and start with no VIP days.
            Assert.Equal("[callback] APIRequest.ApiCreateNewUser(true)", SignUp(Api.deviceID));
            var user = store.FindUser(UserId);
            Assert.Equal(Api.deviceID, user.DeviceId);
            Assert.Equal(user.Profiles[0].Id, ProfileId);
            Assert.Equal(user.Tokens[0], DataManager.Instance.babilalaKeyProfile.token);
            Assert.False(Api.IsVIPUser());
            Assert.Equal(0, user.DaysVip);

            // Signing up again from the same device returns the same user; a different device id
            // creates a new one.
            int first = UserId;
            SignUp(Api.deviceID);
            Assert.Equal(first, UserId);
            SignUp("tablet-" + Guid.NewGuid().ToString("N"));
            Assert.NotEqual(first, UserId);
        }

        [Fact]
        public void LoginsStoreTheToken()
        {
            // The account is looked up by phone, so this test depends on the server's seeded
            // account with that number.
            var user = store.FindUserByPhone("0912345678");
            Assert.Equal("[callback] APIRequest.ApiLoginByUserNameAndPassword(1, \"Logged in.\", \"minhanh.parent\", -1)", Login("minhanh.parent", "Learn2024"));
            Assert.Equal(user.Id, UserId);
            Assert.Equal(user.Profiles[0].Id, ProfileId);
            Assert.Equal(user.Tokens[0], PlayerPrefs.GetString(DataInfo.KEY_TOKEN));

            // Clearing PlayerPrefs makes the email login prove that it stores the token itself,
            // not just reuse the one from the first login.
            PlayerPrefs.DeleteAll();
            Assert.Contains("(1, \"Logged in.\"", Do("call APIRequest APIRequest.ApiLoginByEmailAndPassword minhanh.parent@mail.example Learn2024"));
            Assert.Equal(user.Tokens[0], PlayerPrefs.GetString(DataInfo.KEY_TOKEN));
        }

        [Fact]
        public void ALoginWithTheOfflineChannelFlagAtZeroIsANormalLogin()
        {
            // The canned answer sends the offline-channel flag as the string "0". The ids 70 and
            // 71 and the token t-70 must still be stored as in a normal login, from info.id,
            // users[0].id and the token.
            const string answer = "{\"resultCode\":1,\"message\":\"Logged in.\",\"isOfflineChannel\":\"0\",\"token\":\"t-70\",\"errorCode\":0,"
                + "\"info\":{\"id\":70,\"days_vip\":0,\"days_vip_math\":0},\"users\":[{\"id\":71,\"gender\":1}],\"access_token\":[{\"token\":\"t-70\"}]}";
            ServerAnswers(answer, () =>
            {
                Assert.Equal("[callback] APIRequest.ApiLoginByUserNameAndPassword(1, \"Logged in.\", \"minhanh.parent\", -1)", Login("minhanh.parent", "Learn2024"));
                Assert.Equal((70, 71, "t-70"), (UserId, ProfileId, PlayerPrefs.GetString(DataInfo.KEY_TOKEN)));
                PlayerPrefs.DeleteAll();
                // Unlike the username login, the email login's callback carries three values, with
                // no trailing code.
                Assert.Equal("[callback] APIRequest.ApiLoginByEmailAndPassword(1, \"Logged in.\", \"minhanh.parent@mail.example\")",
                    Do("call APIRequest APIRequest.ApiLoginByEmailAndPassword minhanh.parent@mail.example Learn2024"));
                Assert.Equal((70, 71), (UserId, ProfileId));
            });
        }

        [Fact]
        public void AWrongPasswordOrNoServerStoresNothing()
        {
            // The token count is taken first, so the test can check that failed logins add no
            // token on the server.
            int tokens = store.FindUserByPhone("0912345678").Tokens.Count;
            Assert.Equal("[callback] APIRequest.ApiLoginByUserNameAndPassword(0, \"The password is not correct.\", \"minhanh.parent\", 2)", Login("minhanh.parent", "learn2024"));
            Assert.Equal("[callback] APIRequest.ApiLoginByEmailAndPassword(0, \"No account uses this email.\", \"nobody@mail.example\")",
                Do("call APIRequest APIRequest.ApiLoginByEmailAndPassword nobody@mail.example Learn2024"));
            // Only the prefix is checked, because the message for an unreachable host is not
            // fixed.
            ServerDown(() => Assert.StartsWith("[callback] APIRequest.ApiLoginByUserNameAndPassword(0, ", Login("minhanh.parent", "Learn2024")));
            Assert.Equal(-1, UserId);
            Assert.Equal("", PlayerPrefs.GetString(DataInfo.KEY_TOKEN));
            Assert.Equal(tokens, store.FindUserByPhone("0912345678").Tokens.Count);
        }

        [Fact]
        public void UpdatePhoneSavesANewNumberAndRefusesAnotherAccountsOne()
        {
            // Two refusals come first: a number owned by the seeded account and a malformed one.
            // Neither may change the stored phone.
            NewUser();
            string token = DataManager.Instance.babilalaKeyProfile.token;
            Assert.Equal("[callback] APIRequest.ApiUpdateUserPhone(false, \"This phone number belongs to another account. Please log in with it.\", 0)",
                Do($"call APIRequest APIRequest.ApiUpdateUserPhone {UserId} 0912345678 {token} 1"));
            Assert.Equal("[callback] APIRequest.ApiUpdateUserPhone(false, \"The phone number is not valid.\", 0)",
                Do($"call APIRequest APIRequest.ApiUpdateUserPhone {UserId} 12ab {token} 0"));
            Assert.Null(store.FindUser(UserId).Phone);

            // Next's upper bound is exclusive, so this gives "09" plus eight digits, a ten-digit
            // number unlikely to clash with earlier runs.
            string phone = "09" + new System.Random().Next(10000000, 99999999);
            Assert.Equal("[callback] APIRequest.ApiUpdateUserPhone(true, \"Your phone number is saved.\", 0)",
                Do($"call APIRequest APIRequest.ApiUpdateUserPhone {UserId} {phone} {token} 1"));
            Assert.Equal(phone, store.FindUser(UserId).Phone);
            // A saved number must show up both on the server and in the app's copy of the user
            // info, with the token left as the server issued it.
            Assert.Equal(phone, Api.userInfo.info.phone);
            Assert.Equal(store.FindUser(UserId).Tokens[0], PlayerPrefs.GetString(DataInfo.KEY_TOKEN));
        }

        [Fact]
        public void TheProfileFollowsTheStoredScores()
        {
            NewUser();
            Assert.Equal(1, Api.profileUser.resultCode);
            Assert.Equal("schl-01", Api.profileUser.gender_info.flow);
            Assert.True(Api.profileUser.is_new_version_over2024);
            Assert.True(Api.IsNewProfile());

            // In an interpolated string "{{}}" becomes a literal "{}", passed as the last
            // argument. Run does not wait for the score to reach the server, hence the WaitFor.
            Run($"call DataManager DataManager.UpPointWhenSkip 10011 {{}}");
            WaitFor(() => store.Points(store.FindProfile(ProfileId)).ContainsKey(10011));
            Do("call APIRequest APIRequest.ApiProfileUser");
            // Part 10011's skip counts as one point under level "24" once the profile is fetched
            // again.
            Assert.Equal(1f, Api.profileUser.data.levelInfos["24"].partPoints["10011"]);
            Assert.Equal(1, Api.PartNumbersHasPointInL1New());
            Assert.False(Api.IsCompletedFirstLesson());
        }

        [Fact]
        public void LevelListsAreSortedByLevel()
        {
            NewUser();
            Assert.Equal("[callback] APIRequest.ApiGetListLevel(true)", Do("call APIRequest APIRequest.ApiGetListLevel"));
            Assert.Equal(new[] { 24, 25 }, Api.dataHome.data.Select(l => l.id));
            // After sorting, level 2 maps to id 25, the second entry of the list above.
            Assert.Equal(25, Define.GetLevelIdByLevel(2));
            Assert.Equal("[callback] APIRequest.ApiGetListLevel_MATH(true)", Do("call APIRequest APIRequest.ApiGetListLevel_MATH 5"));
            Assert.Equal(new[] { 31, 34 }, Api.dataLevelMath.data.Select(l => l.id));
        }

        [Fact]
        public void AnEmptyLevelListAnswersFalse()
        {
            NewUser();
            // A body of "{}" has no level data, and the call must answer false rather than succeed
            // with an empty list.
            ServerAnswers("{}", () => Assert.Equal("[callback] APIRequest.ApiGetListLevel(false)", Do("call APIRequest APIRequest.ApiGetListLevel")));
        }

        [Fact]
        public void OfflineTheMathUnitAndPartListsAnswerFalseOnce()
        {
            NewUser();
            // Reachability is a shared setting, so finally sets it back to reachable to keep later
            // tests online.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                Assert.Equal("[callback] APIRequest.ApiGetListUnitAndLesson_MATH(false, \"31\")",
                    Do($"call APIRequest APIRequest.ApiGetListUnitAndLesson_MATH 31 0 0 WindowsPlayer {Api.deviceID} {UserId}"));
                Assert.Equal("[callback] APIRequest.GetListPartMath(false)", Do($"call APIRequest APIRequest.GetListPartMath 5001 0 0 WindowsPlayer {Api.deviceID} {UserId}"));
                // Extra frames give any delayed second callback a chance to appear before each
                // callback is counted as exactly one.
                Player.Frames(5);
                Assert.Equal((1, 1), (Callbacks("ApiGetListUnitAndLesson_MATH"), Callbacks("GetListPartMath")));
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        [Fact]
        public void UnitsAndLessonsAndTheOfflineCache()
        {
            NewUser();
            Assert.Equal("[callback] APIRequest.ApiGetListUnitAndLesson(true, 24)", Do("call APIRequest APIRequest.ApiGetListUnitAndLesson 24"));
            Assert.Equal(2, Api.dataUnit.data.Count);
            Assert.All(Api.dataUnit.data, u => Assert.Equal(24, u.info.levelId));
            // "{{0}}" leaves "{0}" in the string for the string.Format calls below.
            string math = $"call APIRequest APIRequest.ApiGetListUnitAndLesson_MATH {{0}} 0 0 WindowsPlayer {Api.deviceID} {UserId}";
            Assert.Equal("[callback] APIRequest.ApiGetListUnitAndLesson_MATH(true, \"31\")", Do(string.Format(math, 31)));
            Assert.Equal(31, Api.dataUnitMath.data[0].info.levelId);

            ServerDown(() =>
            {
                // With the server down, level 24 and math level 31, fetched above, answer true
                // from the offline cache, while 25 and 34, never fetched, answer false.
                Assert.Equal("[callback] APIRequest.ApiGetListUnitAndLesson(true, 24)", Do("call APIRequest APIRequest.ApiGetListUnitAndLesson 24"));
                Assert.Equal("[callback] APIRequest.ApiGetListUnitAndLesson(false, 25)", Do("call APIRequest APIRequest.ApiGetListUnitAndLesson 25"));
                Assert.Equal("[callback] APIRequest.ApiGetListUnitAndLesson_MATH(true, \"31\")", Do(string.Format(math, 31)));
                Assert.Equal("[callback] APIRequest.ApiGetListUnitAndLesson_MATH(false, \"34\")", Do(string.Format(math, 34)));
            });
            // The failed request for level 25 leaves the cached units of level 24 in place.
            Assert.Equal(24, Api.dataUnit.data[0].info.levelId);
        }

        [Fact]
        public void PartListsFillTheSharedPartStatus()
        {
            NewUser();
            Assert.Equal("[callback] APIRequest.GetListPart(true)", Do("call APIRequest APIRequest.GetListPart 1001"));
            // partIdentity is a shared static list filled by GetListPart; codes A, B and C follow
            // the order of parts 10011 to 10013.
            var parts = LessonAndPartIdentity.partIdentity;
            Assert.Equal(new[] { "A", "B", "C" }, new[] { 10011, 10012, 10013 }.Select(id => parts.Single(p => p.partIdentity == id).currentPartCode));
            Assert.True(TrialPartID.trialPartIDs.Single(t => t.partID == 10011).isFirstPart);
            Assert.True(TrialPartID.trialPartIDs.Single(t => t.partID == 10013).isLastPart);

            Assert.Equal("[callback] APIRequest.GetListPartMath(true)", Do($"call APIRequest APIRequest.GetListPartMath 5001 0 0 WindowsPlayer {Api.deviceID} {UserId}"));
            Assert.Contains(parts, p => p.partIdentity == 50012);
            Assert.True(TrialPartsMath.trialPartsMathInfo.Single(t => t.partID == 50011).isFirstPart);

            Assert.Equal("[callback] APIRequest.ApiGetListPartNgam(1002, true)", Do("call APIRequest APIRequest.ApiGetListPartNgam 1002"));
            Assert.Equal(new[] { 10021, 10022 }, LessonAndPartIdentity.partIdentityNgam.Select(p => p.partIdentity));
        }

        [Fact]
        public void AnEmptyOrUnknownLessonAddsNoParts()
        {
            NewUser();
            int known = LessonAndPartIdentity.partIdentity.Count;
            // Lesson 2002 exists but has no parts, so it answers true with an empty list; the
            // unknown lesson 999 answers false. Neither adds entries.
            Assert.Equal("[callback] APIRequest.GetListPart(true)", Do("call APIRequest APIRequest.GetListPart 2002"));
            Assert.Empty(Api.dataPart.parts);
            Assert.Equal("[callback] APIRequest.GetListPart(false)", Do("call APIRequest APIRequest.GetListPart 999"));
            Assert.Equal(known, LessonAndPartIdentity.partIdentity.Count);
        }

        [Fact]
        public void PartActivitiesAndTheExerciseVideo()
        {
            NewUser();
            Do("call APIRequest APIRequest.GetListPart 1001");
            // GetListGame reports through a task line, not a callback, and marks the part's data
            // as done.
            Assert.Equal("[task] APIRequest.GetListGame done: true", Do("call APIRequest APIRequest.GetListGame 10011"));
            var status = LessonAndPartIdentity.partIdentity.Single(p => p.partIdentity == 10011);
            Assert.Equal(new[] { 100111, 100112, 100113 }, status.listStepsId);
            Assert.True(status.statusDoneDataPart);
            Assert.Equal("/video/en_l1_hello.mp4", Api.dicData["100111"].video);
            Assert.Equal("3;4", Api.dicData["100112"].scriptId);

            // The background load of the next lesson's part.
            Do("call APIRequest APIRequest.ApiGetListPartNgam 1002");
            Assert.Equal("[task] APIRequest.TaskGetListGameNgam done: true", Do("call APIRequest APIRequest.TaskGetListGameNgam 10021"));
            Assert.Equal(new[] { 100211 }, LessonAndPartIdentity.partIdentityNgam.Single(p => p.partIdentity == 10021).listStepsId);

            string info = "call APIRequest APIRequest.ApiGetGameInfo ";
            // The game info's link follows the activity: a pack for 100121 and a video for 100111.
            Assert.Equal("[callback] APIRequest.ApiGetGameInfo(true, 100121, \"/packs/en_l1_say_win.zip\")", Do(info + 100121));
            Assert.Equal("[callback] APIRequest.ApiGetGameInfo(true, 100111, \"/video/en_l1_hello.mp4\")", Do(info + 100111));
            // Setting Sub_UnSub to "1" in PlayerPrefs switches the same activity to its "_sub"
            // video.
            Run("call - PlayerPrefs.SetString Sub_UnSub 1");
            Assert.Equal("[callback] APIRequest.ApiGetGameInfo(true, 100111, \"/video/en_l1_hello_sub.mp4\")", Do(info + 100111));
        }

        [Fact]
        public void TheConfigIsApplied()
        {
            NewUser();
            Assert.Equal("[task] APIRequest.GetConfigBabilala done: true", Do("call APIRequest APIRequest.GetConfigBabilala"));
            var data = DataManager.Instance;
            Assert.Equal(3, data.babilalaCategoryConfig.categoryGameLogin);
            Assert.Contains(1, data.babilalaUnlockLessonConfig.infoUnlockLessonConfigs[0].unitUnlocks);
            Assert.Contains(10012, data.babilalaConfigL1.listPartClassifyEnglish);
            Assert.Equal(5, data.babilalaMathConfig.maxLessonPerWeekMathVipLv1);
            Assert.Equal("18-45", data.babilalaConfigAPI.rangeVerifyAgeForm3Normal);
            Assert.True(FlashSale.isFlashSaleON);
            Assert.Equal(new[] { "/images/l1new_boy_a.png", "/images/l1new_boy_b.png" }, Api.GetPartImagesL1New());
            // A profile with no gender info (so no flow) gets no part images.
            Api.profileUser.gender_info = null;
            Assert.Empty(Api.GetPartImagesL1New());
        }

        [Fact]
        public void TheMathReportFollowsTheScoresAndWordsComeWithTheirAlternatives()
        {
            NewUser();
            // Without scores the report is not a review and no mission is done. After parts 50011
            // and 50012 are scored it is a review, with the first mission done and the second not.
            string report = $"call APIRequest APIRequest.GetLessonReport 5001 {ProfileId}";
            Assert.Equal("[task] APIRequest.GetLessonReport done: true", Do(report));
            Assert.False(Api.mathReportInfo.IsReview);
            Assert.All(Api.mathReportInfo.Missions, m => Assert.False(m.IsDone));

            foreach (var part in new[] { 50011, 50012 }) Run($"call DataManager DataManager.UpPointWhenSkip {part} {{}}");
            WaitFor(() => store.Points(store.FindProfile(ProfileId)).Count == 2);
            Do(report);
            Assert.True(Api.mathReportInfo.IsReview);
            Assert.Equal(new[] { true, false }, Api.mathReportInfo.Missions.Select(m => m.IsDone));

            // Words are passed comma-separated, and the result keeps them as keys in the order
            // given.
            Do("call APIRequest APIRequest.ApiGetTuDongAm hello,cat");
            Assert.Equal(new[] { "hello", "cat" }, Api.jsonTuDongAm.tuDongAmIspeak.Keys);
        }

        [Fact]
        public void TrackingAndLogsAreKeptByTheServer()
        {
            NewUser();
            DataManager.Instance.TrackingForBabilalaServer(new Dictionary<string, string> { ["trigger_event"] = "Open_Lesson", ["lesson_id"] = "1001" });
            DataManager.Instance.SendLogToServer(new Dictionary<string, string> { ["log_type"] = "download_error", ["part_id"] = "10011" });
            Run("call Firebase UsingFirebaseAuth.L1NewClickNotify N1_D1");
            string device = Api.deviceID;
            // All three records are sent in the background, so the test waits until each one
            // carrying this device id has reached the store.
            WaitFor(() => store.Records("tracking").Any(r => r["deviceid"] == device) && store.Records("log").Any(r => r["deviceid"] == device)
                && store.Records("notifyTracking").Any(r => r["deviceid"] == device));
            var tracking = store.Records("tracking").Single(r => r["deviceid"] == device);
            Assert.Equal("Open_Lesson", tracking["trigger_event"]);
            // The tracking record must carry the profile id that was loaded at sign-up.
            Assert.Equal(ProfileId.ToString(), tracking["profileid"]);
            Assert.Equal("10011", store.Records("log").Single(r => r["deviceid"] == device)["part_id"]);
            Assert.Equal("N1_D1", store.Records("notifyTracking").Single(r => r["deviceid"] == device)["noti_name"]);
        }

        [Fact]
        public void RemindersFollowTheProgress()
        {
            var user = store.FindUserByPhone("0912345678");
            Login("minhanh.parent", "Learn2024");
            Do("call APIRequest APIRequest.ApiProfileUser");
            // The seeded account's reminders start as N1 and NAll; once part 10011 has a score, N1
            // is replaced by N2.
            WaitFor(() => store.Scheduled(user.Id).SequenceEqual(new[] { "N1", "NAll" }));

            Run($"call DataManager DataManager.UpPointWhenSkip 10011 {{}}");
            WaitFor(() => store.Points(store.FindProfile(ProfileId)).ContainsKey(10011));
            Do("call APIRequest APIRequest.ApiProfileUser");
            WaitFor(() => store.Scheduled(user.Id).SequenceEqual(new[] { "N2", "NAll" }));
        }

        [Fact]
        public void AVipAccountGetsItsPackagesAndNoReminders()
        {
            NewUser();
            // The config is loaded first, so the package list checked below comes from it.
            Do("call APIRequest APIRequest.GetConfigBabilala");
            var user = store.FindUserByPhone("0987654321");
            Login("tuan.parent", "Hello123");
            Do("call APIRequest APIRequest.ApiProfileUser");
            Assert.False(Api.IsVIPUser());
            Assert.Empty(DataManager.Instance.babilalaConfigAPI.packageProducts);
            // A non-VIP account has two reminders scheduled and no package products.
            WaitFor(() => store.Scheduled(user.Id).Count == 2);

            // After the store grants 365 VIP days, a fresh login and profile fetch make the app
            // see VIP (not full English VIP), fill the package products and clear the scheduled
            // reminders.
            store.SetVip(user.Id, 365);
            Login("tuan.parent", "Hello123");
            Do("call APIRequest APIRequest.ApiProfileUser");
            Assert.True(Api.IsVIPUser());
            Assert.False(Api.IsFullVIPEnglish());
            Assert.Equal(0, DataManager.Instance.babilalaConfigAPI.packageProducts.Single(p => p.product == "LORRORIX").daysTimeAfterActive);
            WaitFor(() => store.Scheduled(user.Id).Count == 0);
        }

        [Fact]
        public void PushTokenReadMarkAndTheMarketingLists()
        {
            NewUser();
            Assert.Equal("[callback] APIRequest.ApiAddNotifyToken(true, \"Token saved.\")", Do($"call APIRequest APIRequest.ApiAddNotifyToken {UserId} fcm-{Api.deviceID} android"));
            Assert.Equal(UserId.ToString(), store.Records("pushToken").Single(r => r["firebasetoken"] == "fcm-" + Api.deviceID)["userid"]);
            // The quoted title is passed as one argument despite its spaces, and is stored as the
            // read mark's title.
            Do($"call APIRequest APIRequest.ApiMarkReadNotify msg-{Api.deviceID} {UserId} \"Time to learn!\"");
            Assert.Equal("Time to learn!", store.Records("markRead").Single(r => r["notificationid"] == "msg-" + Api.deviceID)["title"]);

            // FetchDataMKT runs in the background; the popup list being set is taken as the sign
            // that the marketing data has arrived.
            Run("call DataManager DataManager.FetchDataMKT");
            WaitFor(() => Api.popupMKTList != null);
            Assert.Equal(2, Api.notifyMKT.notifyListMKT.notifyUS10.Count);
            Assert.Equal(new[] { 800, 900, 1000, 1100, 1200 }, CasePushNotificationCtrls.instance.userNotificationAll.userNotifications.Select(n => n.id));
        }
    }
}

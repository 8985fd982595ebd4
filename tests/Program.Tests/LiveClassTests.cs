/*
 * Tests the live class from the HomeLiveClass lobby into the Game scene's live panel against the
 * fixture server. Open signs up (optionally), fetches the profile and units, loads the lobby, sets
 * the class's server start time the given seconds ago, clicks the class and waits until its video
 * plays; that offset decides where the video time begins. A second account's profile, logged in on
 * the server, plays another child: the tests post its scores and reactions through the app's API
 * so they appear in the rankings and the flowers. Maybe and Video let polls wait for objects that
 * are created or replaced later.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The live class from its lobby (HomeLiveClass) into the Game scene's live-class panel, against
    /// the server replacement: joining, the games and their ranking, the flowers, the offer, the end.
    /// </summary>
    public class LiveClassTests : SceneTest, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The live-class panel inside the Game scene; most paths below start here.
        /// </summary>
        const string Panel = "Canvas/Game/PanelLiveClass";
        /// <summary>
        /// Store and content are the fixture's shared server data;
        /// Offer_ShowsAtItsSecondForAVipUser changes both.
        /// </summary>
        readonly ApiServer.Store store;
        readonly ApiServer.Content content;

        public LiveClassTests(ServerFixture server)
        {
            store = server.App.Services.GetRequiredService<ApiServer.Store>();
            content = server.App.Services.GetRequiredService<ApiServer.Content>();
            Player.Frames(2);
            // the parts the app registered (static, as in the app) belong to the earlier tests' app
            LessonAndPartIdentity.partIdentity.Clear();
            APIRequest.instance.deviceID = "device-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        static GameObject Maybe(string path)
        {
            // Obj throws InvalidOperationException when nothing is at the path; Maybe turns that
            // into null so polls can wait for objects that do not exist yet.
            try { return Obj(path); } catch (InvalidOperationException) { return null; }
        }

        /// <summary>
        /// After a stall reload a new player sits under the parent, so the last one is the player
        /// in use; null while the parent is absent.
        /// </summary>
        static VideoPlayer Video => Maybe(Panel + "/VideoLiveClassParent")?.GetComponentsInChildren<VideoPlayer>().LastOrDefault();
        static LiveClassControler Live => Get<LiveClassControler>(Panel);


        void SignUp() => Do($"call APIRequest APIRequest.ApiCreateNewUser 2019-05-12 {APIRequest.instance.deviceID} 1 Pixel7 android Pixel7 Pixel7 8192 1080x2400 GLES3.2 Android14");

        /// <summary>A new child opens the class, which started the given seconds ago; waits until its video plays.</summary>
        void Open(int id, int startedSecondsAgo = 0, bool signUp = true)
        {
            if (signUp) SignUp();
            Do("call APIRequest APIRequest.ApiProfileUser");
            Do("call APIRequest APIRequest.ApiGetListUnitAndLesson 24");
            Load("HomeLiveClass");
            // Set after the lobby loads and before the click, so the join offsets from it; e.g. 8
            // seconds ago starts the video between 8 and 10 s.
            ApiServer.Routes.SetLiveClassStart(id, DateTime.UtcNow.AddSeconds(-startedSecondsAgo));
            Run("click Canvas/PopupRoot/LiveClass/Lobby/Class" + id);
            WaitFor(() => Video != null && Video.isPlaying, 60);
        }

        /// <summary>
        /// Logs in the second account each time it is read and takes its first profile, whose Id is
        /// used in the requests as the other participant.
        /// </summary>
        ApiServer.Profile Other => store.Login("tuan.parent", "Hello123", false, out _).Profiles[0];

        [Fact]
        public void Join_StartsAtTheClassesSecond()
        {
            Open(1, 8);
            Assert.Equal("https://static.learnapp.example/video/liveclass_1.mp4", Video.url);
            Assert.InRange(Video.time, 8, 10);
            Assert.False(Obj("Canvas/PopupRoot/LiveClass/Lobby").activeSelf);
            Assert.False(Obj(Panel + "/mLoadingTxt").activeSelf);
            Assert.Equal("Live class: Hello, friends!", Get<Text>(Panel + "/TitlePause/TextTitleLiveClass").text);
        }

        [Fact]
        public void Join_PlaysTheBackupWhenTheMainVideoFails()
        {
            // Class 2's main video fails to open, so the player falls back to the backup URL and
            // logs the error.
            Open(2);
            Assert.Equal("https://static.learnapp.example/video/liveclass_1_backup.mp4", Video.url);
            Assert.True(Logged("Video get error: Cannot open https://static.learnapp.example/video/liveclass_2.mp4"));
        }

        [Fact]
        public void AStall_ReloadsTheVideoAndSeeksOn()
        {
            Open(1);
            var stalled = Video;
            // Pausing the player stands for a stall; the panel replaces it with a new player that
            // resumes within 4 s of the paused time, and the old one is destroyed.
            stalled.Pause();
            double at = stalled.time;
            WaitFor(() => Video != stalled && Video.isPlaying, 30);
            Assert.True(stalled == null, "the stalled player is dropped");
            Assert.InRange(Video.time, at, at + 4);
            WaitFor(() => Logged("[analytics] LiveClass_Video_Stuck_Retry {try=0, success=1}"), 30);
        }

        [Fact]
        public void Games_ShowAtTheirSecond_UploadTheScore_AndRank()
        {
            Open(1);
            var game = Obj("Canvas/Game/GameRoot/MiniGame#0");
            WaitFor(() => game.activeSelf);
            // The first game appears between 3 and 4 s of video time, with a progress slider whose
            // maximum matches the game's 10 s time limit.
            Assert.InRange(Video.time, 3, 4);
            Assert.True(Obj(Panel + "/Progress").activeSelf);
            Assert.Equal(10, Obj(Panel + "/Progress").transform.GetChild(0).GetComponent<Slider>().maxValue);
            Assert.Equal(10, game.GetComponent<MiniGameFrameWork.EduMiniGame>().mLimitTime);

            // The other profile's score of 90 for game 900111 is posted before ours, so the
            // ranking has a second entry with its name.
            Do($"call APIRequest APIRequest.ApiUpPointLiveClass {Other.Id} 0 x 1 900111 90 5");
            game.GetComponent<MiniGameFrameWork.EduMiniGame>().ReportFinalScore(80, 6);
            WaitFor(() => Maybe(Panel + "/ParentUI/PanelXepHang(Clone)") != null, 30);
            // the ranking's names come over HTTP within the panel's 3.5 s: slower frames give it that time
            float step = Player.TimeStep;
            Player.TimeStep = step / 10;
            // TimeStep is a shared setting, so the finally restores it even if the wait fails.
            try { WaitFor(() => Obj(Panel + "/TopScore").activeSelf, 30); }
            finally { Player.TimeStep = step; }
            var ranking = Get<PanelXepHangLiveClass>(Panel + "/ParentUI/PanelXepHang(Clone)");
            // A score of 80 earns Excellent with all three stars; the other profile's name fills
            // the first name slot and the rest stay empty.
            Assert.Equal("Excellent", ranking.ImgKhen.sprite.name);
            Assert.All(ranking.ListSao, s => Assert.True(s.transform.GetChild(0).gameObject.activeSelf));
            Assert.Equal(new[] { "Tuan", "", "" }, ranking.listTextName.Select(t => t.text));
            Assert.NotNull(ranking.ListImgAvata[1].GetComponent<Image>().sprite);
            // The game is deactivated once its ranking has shown.
            Assert.False(game.activeSelf);
            Assert.True(Logged("[analytics] LiveClass_UpPoint {score=80}"));
        }

        [Fact]
        public void Games_MissedBeforeTheJoinAreSkipped()
        {
            // Joining 5 s in, then waiting 5 more, passes the first game's second, so only the
            // second game shows, at 24 to 25 s.
            Open(1, 5);
            Player.Wait(5);
            Assert.False(Obj("Canvas/Game/GameRoot/MiniGame#0").activeSelf);
            WaitFor(() => Obj("Canvas/Game/GameRoot/MiniGame#1").activeSelf, 30);
            Assert.InRange(Video.time, 24, 25);
        }

        [Fact]
        public void Stars_FollowTheScore()
        {
            Open(1);
            var game = Obj("Canvas/Game/GameRoot/MiniGame#0");
            WaitFor(() => game.activeSelf);
            // 29 gives GoodJob with one star, while 30 in the second game gives Perfect with two;
            // each game's ranking is its own clone (#0, #1).
            game.GetComponent<MiniGameFrameWork.EduMiniGame>().ReportFinalScore(29, 6);
            WaitFor(() => Maybe(Panel + "/ParentUI/PanelXepHang(Clone)/Step2")?.activeSelf == true, 30);
            var ranking = Get<PanelXepHangLiveClass>(Panel + "/ParentUI/PanelXepHang(Clone)");
            Assert.Equal("GoodJob", ranking.ImgKhen.sprite.name);
            Assert.Equal(new[] { true, false, false }, ranking.ListSao.Select(s => s.transform.GetChild(0).gameObject.activeSelf));

            var game2 = Obj("Canvas/Game/GameRoot/MiniGame#1");
            WaitFor(() => game2.activeSelf, 30);
            game2.GetComponent<MiniGameFrameWork.EduMiniGame>().ReportFinalScore(30, 6);
            WaitFor(() => Maybe(Panel + "/ParentUI/PanelXepHang(Clone)#1/Step2")?.activeSelf == true, 30);
            ranking = Get<PanelXepHangLiveClass>(Panel + "/ParentUI/PanelXepHang(Clone)#1");
            Assert.Equal("Perfect", ranking.ImgKhen.sprite.name);
            Assert.Equal(new[] { true, true, false }, ranking.ListSao.Select(s => s.transform.GetChild(0).gameObject.activeSelf));
        }

        [Fact]
        public void Resume_InTheLastGameOrAfterTheLastRanking_ShowsNeitherAgain()
        {
            Open(1);
            var game2 = Obj("Canvas/Game/GameRoot/MiniGame#1");
            WaitFor(() => game2.activeSelf, 60);
            game2.GetComponent<MiniGameFrameWork.EduMiniGame>().ReportFinalScore(85, 6);
            // back from the background within the last game: its score stays for its ranking
            Run("pause", "resume");
            WaitFor(() => Maybe(Panel + "/ParentUI/PanelXepHang(Clone)#1/Step2")?.activeSelf == true, 30);
            Assert.Equal("Excellent", Get<PanelXepHangLiveClass>(Panel + "/ParentUI/PanelXepHang(Clone)#1").ImgKhen.sprite.name);
            // back from the background after the last ranking: no ranking opens again
            Run("pause", "resume");
            Player.Wait(3);
            // The true argument counts inactive rankings too: still two after a resume past the
            // last one, so none was reopened.
            Assert.Equal(2, Obj(Panel + "/ParentUI").GetComponentsInChildren<PanelXepHangLiveClass>(true).Length);
        }

        [Fact]
        public void Flowers_SendAReaction_AndTheOthersArriveByName()
        {
            Open(1);
            Run("click " + Panel + "/BtnTangHoa");
            Do($"call APIRequest APIRequest.ApiPushReact x false {Other.Id} 1");
            // Read after the other profile's reaction is posted; the counter then rises by one and
            // one like item shows the other profile's name.
            int before = int.Parse(Get<Text>(Panel + "/textNumberOfFlower").text);
            WaitFor(() => Obj(Panel + "/ParentItemLike").transform.childCount > 0, 30);
            Assert.Equal("Tuan", Obj(Panel + "/ParentItemLike").transform.GetChild(0).GetChild(1).GetComponent<Text>().text);
            Assert.Equal(1, Obj(Panel + "/ParentItemLike").transform.childCount);
            WaitFor(() => Get<Text>(Panel + "/textNumberOfFlower").text == (before + 1).ToString());
            Assert.True(Logged("/api/liveClass/pushReact -> 200"));
        }

        [Fact]
        public void Offer_ShowsAtItsSecondForAVipUser()
        {
            SignUp();
            // VIP is set on the server for the user just created; signing up again on the same
            // device id fetches the user after the change.
            store.SetVip(store.FindUser(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1)).Id, 30);
            SignUp();
            // The offer flag is on only while the config is fetched, then reset in the finally
            // because Content is shared.
            content.Config["IS_SHOW_SPECIAL_PACKAGE_SUMMER_2024"] = "true";
            try
            {
                Do("call APIRequest APIRequest.GetConfigBabilala");
            }
            finally
            {
                content.Config["IS_SHOW_SPECIAL_PACKAGE_SUMMER_2024"] = "false";
            }
            // signUp is false so the VIP user stays; joining 14 s in, the offer is absent at first
            // and appears at 17 to 18 s, marked as coming from the live class.
            Open(1, 14, false);
            Assert.Null(Maybe(Panel + "/ParentUI/PanelVAS(Clone)"));
            WaitFor(() => Maybe(Panel + "/ParentUI/PanelVAS(Clone)") != null, 30);
            Assert.InRange(Video.time, 17, 18);
            Assert.True(Get<PanelRegisterVAS>(Panel + "/ParentUI/PanelVAS(Clone)").isFromLiveClass);
        }

        [Fact]
        public void End_ShowsTheTrophyByTheAverage_ThenHomeWithTheBanner()
        {
            Open(1);
            var game = Obj("Canvas/Game/GameRoot/MiniGame#0");
            WaitFor(() => game.activeSelf, 30);
            game.GetComponent<MiniGameFrameWork.EduMiniGame>().ReportFinalScore(85, 6);
            var game2 = Obj("Canvas/Game/GameRoot/MiniGame#1");
            WaitFor(() => game2.activeSelf, 30);
            // Scores 85 and 15 average 50, which shows the middle of the three trophies.
            game2.GetComponent<MiniGameFrameWork.EduMiniGame>().ReportFinalScore(15, 6);
            WaitFor(() => Maybe(Panel + "/ParentUI/PanelFinalLiveClass(Clone)") != null, 60);
            var final = Get<PanelFinalLiveClass>(Panel + "/ParentUI/PanelFinalLiveClass(Clone)");
            Assert.Equal(new[] { false, true, false }, final.listCupFinal.Select(c => c.activeSelf));
            Assert.Null(Maybe(Panel + "/ParentUI/PanelVAS(Clone)"));
            // The end sets the benefit to show on Home with LiveClass as its source, so Home opens
            // with the upgrade banner.
            Assert.True(Benefit.BenefitClass.isShowBenefitOnHomeEnglish);
            Assert.Equal(Benefit.BenefitClass.BENEFIT_SOUCRE.LiveClass, Benefit.BenefitClass.source);
            WaitFor(() => Logged("scene Home loaded"), 30);
            Assert.True(Obj("Canvas/PopupRoot/LiveClass/BannerUpgradeVIP").activeSelf);
        }

        [Fact]
        public void Back_AsksThenLeavesToTheLobby()
        {
            Open(1);
            // Back asks first; confirming destroys the panel and shows the lobby again.
            Run("click " + Panel + "/BtnBack");
            Assert.Equal("Rời đi", Get<Text>("Canvas/Canvas2/PopupDialog/Yes/Text").text);
            Run("click Canvas/Canvas2/PopupDialog/Yes");
            WaitFor(() => Maybe(Panel) == null);
            Assert.True(Obj("Canvas/PopupRoot/LiveClass/Lobby").activeSelf);
        }

        [Fact]
        public void NoInternet_ShowsTheReconnectPopup()
        {
            Open(1);
            // With no internet the reconnect popup opens and the video stops; reachability is
            // restored in the finally for later tests, and OK returns to Home.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                WaitFor(() => Obj(Panel + "/PopupErrorInternet").activeSelf);
                Assert.False(Video.isPlaying);
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            Run("click " + Panel + "/PopupErrorInternet/BtnOk");
            WaitFor(() => Logged("scene Home loaded"));
        }
    }
}

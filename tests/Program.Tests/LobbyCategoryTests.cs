/*
 * Drives the supermarket lobby and category scenes with scripted commands (call, click, type,
 * wait, frames) and checks the objects, popups, scene names and log lines that result. The
 * constructor makes a fresh user with a random device id and loads its profile, so each test
 * begins as a free user with no category plays. Tests that need packages first set the seeded
 * account's days in the store the server reads, then log in. Static settings such as the
 * flash-sale flag and the API_HOST variable are changed inside try blocks and put back in finally,
 * so they don't carry into other tests. SlowServer sits between the game and the server and holds
 * one download open for as long as a test needs.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LobbyGame;
using Microsoft.Extensions.DependencyInjection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The supermarket lobby and the category screens, through the scenes the start builds, against
    /// the server replacement, for a new (free) user whose profile is loaded.
    /// </summary>
    public class LobbyCategoryTests : SceneTest, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Same store instance the running server reads from, so edits made here show up in the
        /// next API answer.
        /// </summary>
        readonly ApiServer.Store store;

        public LobbyCategoryTests(ServerFixture server)
        {
            store = server.App.Services.GetRequiredService<ApiServer.Store>();
            Player.Frames(2);
            // A new device id per test instance, "device-" plus the first 8 hex digits of a GUID
            // (for example device-3f2a9c1b). Account creation therefore makes a new user instead
            // of meeting one that an earlier test made.
            APIRequest.instance.deviceID = "device-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Do($"call APIRequest APIRequest.ApiCreateNewUser 2019-05-12 {APIRequest.instance.deviceID} 1 Pixel7 android Pixel7 Pixel7 8192 1080x2400 GLES3.2 Android14");
            // Loads the profile of the user just created; later tests read and edit
            // APIRequest.instance.profileUser.
            Do("call APIRequest APIRequest.ApiProfileUser");
        }

        /// <summary>
        /// Category config holding the daily play allowance: tests add plays with AddGamePerDay and
        /// read what is left in categoryGamePerDay.
        /// </summary>
        static BabilalaCategoryConfig Plays => DataManager.Instance.babilalaCategoryConfig;


        /// <summary>Logs in the seeded account after the server's store gave it these package days.</summary>
        void LoginWithPackages(int daysVip, int daysVipMath)
        {
            Do("call APIRequest APIRequest.GetConfigBabilala");
            // The days are written to the store before logging in, so the login and the profile
            // call that follow already reflect them.
            store.SetVip(store.FindUserByPhone("0987654321").Id, daysVip, daysVipMath);
            Do("call APIRequest APIRequest.ApiLoginByUserNameAndPassword tuan.parent Hello123");
            Do("call APIRequest APIRequest.ApiProfileUser");
        }

        /// <summary>
        /// Obj throws InvalidOperationException for a path it can't find, so Has turns both that
        /// and a null result into false; it is used where the object may rightly be absent.
        /// </summary>
        static bool Has(string path)
        {
            try { return Obj(path) != null; }
            catch (InvalidOperationException) { return false; }
        }

        void OpenLobby()
        {
            Load("SupperMarketGame");
            // The loading panel goes inactive once the lobby is ready, so nothing after this
            // touches a half-built market.
            WaitFor(() => !Obj("Canvas/Market/PanelLoading").activeSelf);
        }

        void OpenCategories()
        {
            Load("Categories");
            // The game tile Game9201 appearing is the sign that the category lists have been
            // built.
            WaitFor(() => Has("Canvas/Categories/Games/Game9201"));
        }

        [Fact]
        public void Lobby_LoadsThenBlocksAtZeroPlaysElsePlaysAGameAndCountsIt()
        {
            OpenLobby();
            Assert.Equal(1f, Get<Slider>("Canvas/Market/PanelLoading/Slider").value);
            Assert.True(Obj("Canvas/Market/BtnMHBL").activeSelf);
            // A fresh free user has used none of the plays shown, hence 0/5.
            Assert.Equal("0/5", Get<TextMeshProUGUI>("Canvas/Market/PlayTotal/NumPlay").text);

            // With no plays left, starting game 0 only opens the out-of-play popup, and GameRoot
            // stays empty.
            Run("call Canvas/Lobby LobbyGameManager.StarGame 0", "wait 1");
            Assert.NotNull(Obj("Canvas/PopupRoot/PanelOutOfPlayCategory(Clone)"));
            Assert.Equal(0, Obj("Canvas/Lobby/GameRoot").transform.childCount);

            // Two plays are added and starting one game uses one, so the counter goes from 2 to 1.
            Plays.AddGamePerDay(2);
            Run("call Canvas/Lobby LobbyGameManager.StarGame 0");
            WaitFor(() => Obj("Canvas/Lobby/GameRoot").transform.childCount == 1 && !Obj("Canvas/Lobby/LobbyMenu").activeSelf);
            Assert.Equal(1, Plays.categoryGamePerDay);
            Assert.True(Logged(" enters"));

            // Ending the game through the instance under GameRoot removes it and brings the lobby
            // menu back.
            Run("call Canvas/Lobby/GameRoot/lobby_fruit_shelf ILorrorixGame.OnGameEnd true", "frames 2");
            Assert.True(Obj("Canvas/Lobby/LobbyMenu").activeSelf);
            Assert.Equal(0, Obj("Canvas/Lobby/GameRoot").transform.childCount);
            Assert.True(Logged("ends game 0 happy"));
        }

        [Fact]
        public void Lobby_MhblButtonHiddenForVipAndItsClickOpensRegistrationOrTheSaleGate()
        {
            OpenLobby();
            var profile = APIRequest.instance.profileUser;
            // With the new-version flag on, a nonzero days_register_mhbl (3 here) hides the button
            // and 0 shows it; CheckShowMHBL is run after each edit so the button follows the
            // changed profile.
            profile.is_new_version_over2024 = true;
            profile.days_register_mhbl = 3;
            Run("call Canvas/Market MarketGamesLoader.CheckShowMHBL");
            Assert.False(Obj("Canvas/Market/BtnMHBL").activeSelf);
            profile.days_register_mhbl = 0;
            Run("call Canvas/Market MarketGamesLoader.CheckShowMHBL");
            Assert.True(Obj("Canvas/Market/BtnMHBL").activeSelf);
            // A click while the button shows loads the normal registration scene.
            Run("click Canvas/Market/BtnMHBL", "frames 2");
            Assert.Equal(Define.SCENE_MHBL_NORMAL_VER_2, Define.getNameScene());

            // With the flash sale on and days_complete_l1 equal to dayFlashSale, the same click
            // opens the parent gate instead. The flag is static, so finally turns it off again.
            FlashSale.isFlashSaleON = true;
            APIRequest.instance.profileUser.days_complete_l1 = FlashSale.dayFlashSale;
            try
            {
                OpenLobby();
                Run("click Canvas/Market/BtnMHBL");
                var gate = Get<PanelBoMe>("Canvas/PopupRoot/ParentGate(Clone)");
                Assert.Equal(1, gate.indexChild);
                // The answer is the sum of the numbers in the gate question: each run of digits is
                // read, so a question holding 7 and 5 gives 12.
                var sum = Regex.Matches(gate.question.text, @"\d+").Sum(m => int.Parse(m.Value));
                Run($"type Canvas/PopupRoot/ParentGate(Clone)/Answer {sum}", "call Canvas/PopupRoot/ParentGate(Clone) PanelBoMe.OnClickConfirm", "frames 2");
                Assert.Equal(Define.SCENE_MHBL_FLASH_SALE, Define.getNameScene());
            }
            finally { FlashSale.isFlashSaleON = false; }

            // A year of the first package makes the user VIP, and the reopened lobby then hides
            // the button.
            LoginWithPackages(365, 0);
            Assert.True(Define.isUserVip());
            OpenLobby();
            Assert.False(Obj("Canvas/Market/BtnMHBL").activeSelf);
        }

        [Fact]
        public void FreePlayGates_LobbyMarketAndGameTileChooseDifferently()
        {
            LoginWithPackages(0, 365);
            Assert.True(Define.isUserVipMath());
            OpenLobby();
            // For a math-package user the two checks differ: the lobby's check opens the earn-play
            // math panel and the market's check opens the out-of-play popup.
            Run("call Canvas/Lobby LobbyGameManager.OnCheckPlayFree", "call Canvas/Market MarketGamesLoader.OnCheckPlayFree");
            Assert.NotNull(Obj("Canvas/PopupRoot/PanelEarnPlayMath(Clone)"));
            Assert.NotNull(Obj("Canvas/PopupRoot/PanelOutOfPlayCategory(Clone)"));

            // The category game tile, by contrast, goes on to open the detail scene for this user.
            OpenCategories();
            Run("click Canvas/Categories/Games/Game9201");
            WaitFor(() => Has("Canvas/CategoryDetail"));
        }

        [Fact]
        public void Lobby_DeliveryMarkComesBackEachCycle()
        {
            OpenLobby();
            // Shortens the show, hide and countdown delivery timings to 2, so the exclamation mark
            // should come and go on a 4-second cycle.
            Run("call Canvas/Lobby LobbyGameManager._timeShowDelivery 2", "call Canvas/Lobby LobbyGameManager._timeHideDelivery 2",
                "call Canvas/Lobby LobbyGameManager._countDownShowDelivery 2");
            var mark = Obj("Canvas/Lobby/LobbyMenu/DeliveryBtn/exclamationMark");
            // The extra 0.1 gives a margin past the first 2-second countdown; each later wait of 2
            // flips the mark once.
            Run("wait 2.1");
            Assert.True(mark.activeSelf);
            Run("wait 2");
            Assert.False(mark.activeSelf);
            Run("wait 2");
            Assert.True(mark.activeSelf);
        }

        [Fact]
        public void Lobby_AGameThatFailsToLoadFadesTheLoaderOut()
        {
            OpenLobby();
            // One play is added so the click isn't stopped by the zero-play popup, and the first
            // bundle path points at a missing zip so the load fails.
            Plays.AddGamePerDay(1);
            Get<LobbyGameManager>("Canvas/Lobby")._listBundlePaths[0] = LocalPathUtils.domain + "/packs/missing.zip";
            Run("click Canvas/Lobby/LobbyMenu/BtnGame0");
            WaitFor(() => Logged("has no LorrorixGame"));
            Run("frames 2");
            Assert.True(Logged("[animator] MiniLoading: trigger fadeOut"));
            Assert.True(Obj("Canvas/Lobby/LobbyMenu").activeSelf);
        }

        [Fact]
        public void Categories_TilesMarksGiftFullListAndAVideoPlayedBackToLearned()
        {
            OpenCategories();
            // Waits for the last video thumbnail before reading the status marks: 9001 starts as
            // learned and 9003 has no mark.
            WaitFor(() => Get<CategoryItem>("Canvas/Categories/Rows/Videos/Item9003").thumb.sprite != null);
            Assert.Equal("status_learned", Get<CategoryItem>("Canvas/Categories/Rows/Videos/Item9001").imageStatus.sprite.name);
            Assert.Null(Get<CategoryItem>("Canvas/Categories/Rows/Videos/Item9003").imageStatus.sprite);

            // Half a second after the click the tile is no longer interactable. After 3 more
            // seconds its title background is on and no gift object was added under it.
            Run("click Canvas/Categories/Rows/Videos/Item9002", "wait 0.5");
            Assert.False(Get<Button>("Canvas/Categories/Rows/Videos/Item9002").interactable);
            Run("wait 3");
            Assert.True(Obj("Canvas/Categories/Rows/Videos/Item9002/TitleBg").activeSelf);
            Assert.Null(Obj("Canvas/Categories/Rows/Videos/Item9002").transform.Find("Gift(Clone)"));

            Run("click Canvas/Categories/Rows/Videos/ShowFull");
            WaitFor(() => Obj("Canvas/Categories/FullList").activeSelf && Obj("Canvas/Categories/FullList/Content").transform.childCount == 4);

            Run("click Canvas/Categories/Rows/Videos/Item9003");
            // The video plays to its end and the detail scene closes; the tile's mark then turns
            // to learned.
            WaitFor(() => Logged("[video] end") && !Has("Canvas/CategoryDetail"));
            Assert.Equal(9003, DataManager.Instance.babilalaCategoryConfig.idVideoSelected);
            Assert.True(Logged("Video_LoadDone_NewDownloaded {PartId=9003}"));
            Assert.Equal("status_learned", Get<CategoryItem>("Canvas/Categories/Rows/Videos/Item9003").imageStatus.sprite.name);
            // Thumbnail requests are counted before and after reopening the categories, and equal
            // counts mean images already loaded are not fetched again. Logs is locked while
            // counting because other code appends to it.
            int thumbs;
            lock (Logs) thumbs = Logs.Count(l => l.Contains("/images/category/"));
            OpenCategories();
            Assert.NotNull(Get<CategoryItem>("Canvas/Categories/Rows/Videos/Item9003").thumb.sprite);
            lock (Logs) Assert.Equal(thumbs, Logs.Count(l => l.Contains("/images/category/")));
        }

        [Fact]
        public void Categories_AThumbnailThatFailedIsAskedForAgainNextTime()
        {
            // Two rounds each point 9003 at a missing image and refill the tile. Two logged
            // requests show that a failed thumbnail is not kept and is asked for again, unlike the
            // loaded ones counted in the test above.
            for (int i = 0; i < 2; i++)
            {
                OpenCategories();
                Get<CategoryItem>("Canvas/Categories/Rows/Videos/Item9003").urlImg = "/images/category/missing1.png";
                Run("call Canvas/Categories/Rows/Videos/Item9003 CategoryItem.FillData", "wait 1");
            }
            lock (Logs) Assert.Equal(2, Logs.Count(l => l.Contains("/images/category/missing1.png")));
        }

        [Fact]
        public void Categories_StoryTapIsTheSelectedStoryAndItsEndReturns()
        {
            OpenCategories();
            Run("click Canvas/Categories/Rows/Stories/Item9101");
            WaitFor(() => Has("Canvas/CategoryDetail/GameRoot/StoryGameCtrl"));
            Assert.Equal(9101, DataManager.Instance.babilalaCategoryConfig.idStorySelected);
            Assert.True(Logged("Story_LoadDone_NewDownloaded {PartId=9101}"));
            // Ending the story closes the detail scene and records 9101 as a completed step.
            Run("call Canvas/CategoryDetail/GameRoot/StoryGameCtrl StoryGame.StoryCtrl.EndGame", "frames 2");
            Assert.False(Has("Canvas/CategoryDetail"));
            Assert.Contains(9101, CategoryPointData.idStepCompleted);
        }

        [Fact]
        public void GameTile_FreeUserAtZeroGetsThePopupElseTheGamePlays()
        {
            OpenCategories();
            // At zero plays a free user's tap shows the out-of-free popup, and the scene stays on
            // Categories.
            Run("click Canvas/Categories/Games/Game9201", "frames 2");
            Assert.NotNull(Obj("Canvas/PopupRoot/PanelOutOfFreeCategory(Clone)"));
            Assert.Equal(Define.SCENE_CATEGORIES, Define.getNameScene());

            // One added play lets the same tap open the game, and ending the game closes the
            // detail scene.
            Plays.AddGamePerDay(1);
            Run("click Canvas/Categories/Games/Game9201");
            WaitFor(() => Has("Canvas/CategoryDetail/GameRoot/BigGame200"));
            Run("call Canvas/CategoryDetail/GameRoot/BigGame200 IBigGame.EndGame", "frames 2");
            Assert.False(Has("Canvas/CategoryDetail"));
        }

        /// <summary>
        /// Fetches the item's info, then sets the id and URL before the additive load so they are
        /// in place when the detail scene starts.
        /// </summary>
        void OpenItemDetail(int id, string url)
        {
            Do($"call APIRequest APIRequest.ApiGetGameInfo {id}");
            APIRequest.instance.CategoryExerciseID = id;
            APIRequest.instance.CategoryURL = url;
            Define.loadSceneAddtive(Define.SCENE_CATEGORY_DETAILS);
            Player.Frames(2);
        }

        [Fact]
        public void CategoryDetail_OfflineFor30SecondsShowsTheNoticeAndLeaves()
        {
            // The original host is kept for the finally block, so later tests talk to the test
            // server again.
            var host = Environment.GetEnvironmentVariable("API_HOST");
            OpenCategories();
            // Game info is fetched while the host still points at the test server; requests made
            // after the switch go to a local address instead.
            Do("call APIRequest APIRequest.ApiGetGameInfo 9004");
            Environment.SetEnvironmentVariable("API_HOST", "http://127.0.0.1:9");
            try
            {
                OpenItemDetail(9004, "/video/en_l1_hello.mp4");
                // No notice after 25 seconds, but one within the next 10 with the detail closed,
                // puts the timeout between 25 and 35 seconds.
                Run("wait 25");
                Assert.False(Logged("notice: the connection is lost"));
                WaitFor(() => Logged("notice: the connection is lost") && !Has("Canvas/CategoryDetail"), 10);
                Assert.True(Obj("Canvas/PopupRoot/PanelPopUpThongBao(Clone)").activeInHierarchy);
            }
            finally { Environment.SetEnvironmentVariable("API_HOST", host); }
        }

        [Fact]
        public void CategoryDetail_StuckAt99AsksToQuitOrWait()
        {
            OpenCategories();
            OpenItemDetail(9001, "/video/missing.mp4");
            // The loader climbs to 99% even though the video file is missing, then stays there.
            WaitFor(() => Get<Slider>("Canvas/Loader/PanelLoading/Slider").value >= 0.99f, 15);
            // No dialog at 55 seconds but one by 61 places the quit-or-wait dialog in that window
            // after the loader reached 99%.
            Run("wait 55");
            Assert.Null(Obj("Canvas/Canvas2").transform.Find("PopupDialog"));
            Run("wait 6");
            // Choosing No keeps waiting: the lost-connection notice has not come 110 seconds
            // later, but it has after 11 more.
            Run("click Canvas/Canvas2/PopupDialog/No", "wait 110");
            Assert.False(Logged("notice: the connection is lost"));
            Run("wait 11");
            Assert.True(Logged("notice: the connection is lost"));

            OpenItemDetail(9001, "/video/missing.mp4");
            // On a second open, Yes in the same dialog leaves the item and closes the detail
            // scene.
            Run("wait 72", "click Canvas/Canvas2/PopupDialog/Yes", "frames 2");
            Assert.False(Has("Canvas/CategoryDetail"));
        }

        /// <summary>
        /// Passes each request on to the server replacement, but holds the answer for one path
        /// until Release: a download that takes as long as the test wants.
        /// </summary>
        sealed class SlowServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            readonly HttpClient client = new HttpClient();
            /// <summary>
            /// Completed once by Release; every request for the held path awaits it before being
            /// forwarded.
            /// </summary>
            readonly TaskCompletionSource released = new TaskCompletionSource();
            public readonly string Url;

            public SlowServer(string server, string heldPath)
            {
                // Port 0 makes the system pick a free port. The port is read and the probe stopped
                // so that HttpListener can bind to it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // Accepts requests for as long as the listener runs, each on its own task so a
                // held request doesn't stop the others.
                Task.Run(async () =>
                {
                    while (listener.IsListening)
                    {
                        var context = await listener.GetContextAsync();
                        _ = Task.Run(async () =>
                        {
                            if (context.Request.Url.AbsolutePath == heldPath) await released.Task;
                            // Sends the same method, path and query to the real server; TrimEnd
                            // avoids a double slash when the server address ends in one.
                            var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), server.TrimEnd('/') + context.Request.Url.PathAndQuery);
                            if (context.Request.HasEntityBody)
                            {
                                // The body and its content type go on the content, because
                                // HttpRequestMessage accepts Content-* headers only there.
                                request.Content = new StreamContent(context.Request.InputStream);
                                if (context.Request.ContentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", context.Request.ContentType);
                            }
                            // Host and Connection are left for HttpClient to set for the target,
                            // and Content-* headers were already handled with the body.
                            foreach (string name in context.Request.Headers)
                                if (name != "Host" && name != "Connection" && !name.StartsWith("Content-"))
                                    request.Headers.TryAddWithoutValidation(name, context.Request.Headers[name]);
                            var answer = await client.SendAsync(request);
                            // The whole answer is buffered, then written back with its status code
                            // and content type.
                            var body = await answer.Content.ReadAsByteArrayAsync();
                            context.Response.StatusCode = (int)answer.StatusCode;
                            context.Response.ContentType = answer.Content.Headers.ContentType?.ToString();
                            await context.Response.OutputStream.WriteAsync(body);
                            context.Response.Close();
                        });
                    }
                });
            }

            /// <summary>
            /// TrySetResult makes repeated calls harmless, as when Dispose follows an explicit
            /// Release.
            /// </summary>
            public void Release() => released.TrySetResult();

            public void Dispose()
            {
                // Releasing first lets any held request finish forwarding rather than wait
                // forever; then the listener and client are closed.
                Release();
                listener.Close();
                client.Dispose();
            }
        }

        [Fact]
        public void CategoryDetail_WaitChosenThenTheDownloadEndsKeepsTheItemOpen()
        {
            var host = Environment.GetEnvironmentVariable("API_HOST");
            OpenCategories();
            Do("call APIRequest APIRequest.ApiGetGameInfo 9101");
            // The proxy holds the story zip, so the loader reaches 99% and the quit-or-wait dialog
            // appears while the download is still open.
            using var slow = new SlowServer(host, "/packs/category_story_cat.zip");
            Environment.SetEnvironmentVariable("API_HOST", slow.Url);
            try
            {
                APIRequest.instance.CategoryExerciseID = 9101;
                APIRequest.instance.CategoryURL = "/packs/category_story_cat.zip";
                Define.loadSceneAddtive(Define.SCENE_CATEGORY_DETAILS);
                Player.Frames(2);
                WaitFor(() => Get<Slider>("Canvas/Loader/PanelLoading/Slider").value >= 0.99f, 15);
                // No is chosen at 61 seconds, and only then is the download let through.
                Run("wait 61", "click Canvas/Canvas2/PopupDialog/No");
                slow.Release();
                WaitFor(() => Has("Canvas/CategoryDetail/GameRoot/StoryGameCtrl"));
                // Two minutes later the story is still open and no lost-connection notice has
                // come, unlike the missing-file case where it came 110 to 121 seconds after No.
                Run("wait 120");
                Assert.False(Logged("notice: the connection is lost"));
                Assert.True(Has("Canvas/CategoryDetail/GameRoot/StoryGameCtrl"));
            }
            finally { Environment.SetEnvironmentVariable("API_HOST", host); }
        }
    }
}

/*
 * Plays lesson parts in the Game scene against the fixture server, following progress mostly
 * through log lines. The constructor empties the static part registries and resource pool, which
 * live for the whole process, and sets a new device id. ChoosePart signs up, fetches the profile,
 * units and parts, and writes the unit, lesson and part ids into DataManager as the home screen
 * would; it must run before Load("Game"). Count and Logged read the shared Logs list, and Listen
 * paces voice turns by the running count of the mascot's listening triggers.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// A lesson part on the Game scene against the server replacement: the download, the steps in
    /// order (video, picture quiz with its AI talk, pack mini-game), pause and quit, the corrupt
    /// pack, the background download of what comes next.
    /// </summary>
    public class LessonTests : SceneTest, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Path of the picture-quiz step that the part instantiates under GameRoot.
        /// </summary>
        const string Quiz = "Canvas/Game/GameRoot/Game19(Clone)";

        /// <summary>
        /// The server's lesson content, edited in place by the story-step test.
        /// </summary>
        readonly ApiServer.Content content;

        public LessonTests(ServerFixture server)
        {
            content = server.App.Services.GetRequiredService<ApiServer.Content>();
            LessonAndPartIdentity.partIdentity.Clear();
            LessonAndPartIdentity.partIdentityNgam.Clear();
            // Cached resources from an earlier test would otherwise be reused instead of loaded
            // for this part.
            GameDataPool.resources.Clear();
            Player.Frames(2);
            APIRequest.instance.deviceID = "lesson-" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Counts every log line containing the text, reading Logs under a lock on the list.
        /// </summary>
        int Count(string text) { lock (Logs) return Logs.Count(l => l.Contains(text)); }

        /// <summary>Signs up, lists the lesson's parts and chooses the part, as the home screen does.</summary>
        void ChoosePart(int part, string partCode)
        {
            Run("call APIRequest APIRequest.ApiCreateNewUser 2019-05-12 " + APIRequest.instance.deviceID + " 1 Pixel7 android Pixel7 Pixel7 8192 1080x2400 GLES3.2 Android14");
            WaitFor(() => Logged("ApiCreateNewUser(true)"));
            Run("call APIRequest APIRequest.ApiProfileUser");
            WaitFor(() => Logged("ApiProfileUser(true)"));
            Run("call APIRequest APIRequest.ApiGetListUnitAndLesson 24", "call APIRequest APIRequest.GetListPart 1001");
            // Both list requests were sent together, so the wait needs both success lines in
            // either order.
            WaitFor(() => Logged("GetListPart(true)") && Logged("ApiGetListUnitAndLesson(true"));
            // part and partCode must match, e.g. 10011 with L1U01B01P01, together with fixed unit
            // 101 and lesson 1001.
            Run("call DataManager DataManager.babilalaKeyInt.idUnit 101", "call DataManager DataManager.babilalaKeyInt.idLesson 1001",
                "call DataManager DataManager.babilalaKeyInt.idPart " + part, "call DataManager DataManager.babilalaKeyString.lesson_Code L1U01B01",
                "call DataManager DataManager.babilalaKeyString.part_Code " + partCode);
        }

        void Listen(int turn)
        {
            // The trigger count is cumulative over the part, so turn 3 waits for the third
            // listening trigger, up to 60 s.
            WaitFor(() => Count("Hippo2: trigger isListening") >= turn, 60);
        }

        [Fact]
        public void Part_PlaysVideoQuizAndMiniGameInOrderThenRatesIt()
        {
            ChoosePart(10011, "L1U01B01P01");
            Load("Game");
            WaitFor(() => Logged("[video] play"), 30);
            var root = Obj("Canvas/Game/GameRoot").transform;
            // The part's steps are created in order under GameRoot, and only the video is active
            // at the start.
            Assert.Equal(new[] { "VideoGame(Clone)", "Game19(Clone)", "MiniGame" }, Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name));
            Assert.True(root.GetChild(0).gameObject.activeSelf);
            Assert.False(root.GetChild(1).gameObject.activeSelf);

            // round 1: a wrong pick, then the right one on the second of three tries: 100 / 2
            WaitFor(() => Logged("play quesAudioFirst/1"), 30);
            // Item #2 is a wrong pick: the mascot's isFalse trigger fires, and the next pick waits
            // until item #0 is enabled again.
            Run($"click {Quiz}/Phase1Panel/ItemRoot/Item(Clone)#2");
            WaitFor(() => Logged("Hippo1: trigger isFalse"));
            WaitFor(() => Get<UnityEngine.UI.Button>($"{Quiz}/Phase1Panel/ItemRoot/Item(Clone)#0").enabled);
            Run($"click {Quiz}/Phase1Panel/ItemRoot/Item(Clone)#0");
            // the pick's clip from the pack
            WaitFor(() => Logged("[audio] play step1/0"));
            // the voice turn: a near-miss of "hello" is sent as "hello"; the talk runs to isFinal
            Listen(1);
            Run("say yellow");
            // A voice message whose thread line ends in "hello" proves the near-miss "yellow" was
            // sent as the expected word.
            lock (Logs) Assert.Contains(Logs, l => l.Contains("threadId: ") && l.EndsWith("message: hello"));
            Listen(2);
            Run("say hello");
            // round 2: right on the first try
            WaitFor(() => Logged("play quesAudioFirst/2"), 60);
            Run($"click {Quiz}/Phase1Panel/ItemRoot/Item(Clone)#1");
            Listen(3);
            Run("say hi");
            WaitFor(() => Obj("Canvas/Game/GameRoot/MiniGame").activeSelf, 60);

            var steps = APIRequest.instance.upPoint.steps;
            // Round 1 scores 50 and round 2 scores 100, and the step's point is their mean, 75.
            Assert.Equal(50f, steps["100112"].result["1"].point);
            Assert.Equal(100f, steps["100112"].result["2"].point);
            Assert.Equal(75f, steps["100112"].point);
            // The mini-game reports turn 1 with score 80, then a final score of 20, then ends; the
            // turn's score is stored as result 1 of step 100113.
            Run("call Canvas/Game/GameRoot/MiniGame EduMiniGame.ReportTurn 1 hello 80 5",
                "call Canvas/Game/GameRoot/MiniGame EduMiniGame.ReportFinalScore 20 12",
                "call Canvas/Game/GameRoot/MiniGame EduMiniGame.EndGame");
            Assert.Equal(80f, steps["100113"].result["1"].point);
            WaitFor(() => SceneManager.GetActiveScene().name == "PartRating");
            // (100 + 75 + 20) / 3 = 65: two stars
            Assert.Equal(2, DataManager.Instance.babilalaKeyInt.numberStar);
            Assert.True(DataManager.Instance.babilalaKeyBool.isFromSceneGame);
        }

        [Fact]
        public void Quiz_AWrongPickStaysOff_AndASecondRecognizerErrorSendsTheWordOnce()
        {
            ChoosePart(10011, "L1U01B01P01");
            Load("Game");
            WaitFor(() => Logged("play quesAudioFirst/1"), 60);
            string item = $"{Quiz}/Phase1Panel/ItemRoot/Item(Clone)";
            // two different wrong picks: neither can be picked again, so the right one is the last try
            Run($"click {item}#2");
            // After each wrong pick, item #0 is re-enabled while the wrong item stays disabled, as
            // asserted below.
            WaitFor(() => Get<UnityEngine.UI.Button>(item + "#0").enabled);
            Run($"click {item}#1");
            WaitFor(() => Get<UnityEngine.UI.Button>(item + "#0").enabled);
            Assert.False(Get<UnityEngine.UI.Button>(item + "#2").enabled);
            Assert.False(Get<UnityEngine.UI.Button>(item + "#1").enabled);
            Run($"click {item}#0");

            // the voice turn: the recognizer fails twice, so the word counts as heard and is sent once
            Listen(1);
            // Two recognizer errors in one turn: after the second, "hello" is sent once, asserted
            // right after.
            Run($"call {Quiz} Game19Controller.DictationError \"no speech\" 1", $"call {Quiz} Game19Controller.DictationError \"no speech\" 1");
            int Sent(string word) { lock (Logs) return Logs.Count(l => l.Contains("threadId: ") && l.EndsWith("message: " + word)); }
            Assert.Equal(1, Sent("hello"));
            // past the turn's 10 s limit: nothing more is sent
            Player.Wait(12);
            // After the 12 s wait, no "." message has been sent and "hello" is still counted once.
            Assert.Equal(0, Sent("."));
            Assert.Equal(1, Sent("hello"));
        }

        [Fact]
        public void StoryStepThatFailsToLoad_IsSkipped_AndThePartGoesOn()
        {
            var part = content.FindPart(10012).part;
            // A STORY activity with a pack, inserted as the first activity of part 10012 on the
            // shared server content; the part is expected to skip it and reach the mini-game.
            var story = new ApiServer.Activity
            {
                Id = 100120, GameCode = "STORY", Name = "Story", Type = "story", ScriptAi = "0",
                JsonObj = JsonDocument.Parse("{\"platform_code\":\"101.0\",\"pack_file_window\":\"/packs/en_l1_say_win.zip\"}").RootElement
            };
            part.Activities.Insert(0, story);
            try
            {
                ChoosePart(10012, "L1U01B01P02");
                Load("Game");
                var game = Obj("Canvas/Game/GameRoot");
                // transform.Find returns null until MiniGame exists, and the ?. keeps the poll
                // from throwing meanwhile.
                WaitFor(() => game.transform.Find("MiniGame")?.gameObject.activeSelf == true, 60);
                Run("call Canvas/Game/GameRoot/MiniGame EduMiniGame.EndGame");
                WaitFor(() => SceneManager.GetActiveScene().name == "PartRating");
            }
            finally
            {
                // The content is shared by every test using the fixture, so the extra activity is
                // removed even when the test fails.
                part.Activities.Remove(story);
            }
        }

        [Fact]
        public void PauseButtonAndEscape_OpenAndCloseTheQuitPanel()
        {
            ChoosePart(10011, "L1U01B01P01");
            Load("Game");
            WaitFor(() => Logged("[video] play"), 30);
            // Escape opens the quit panel, found by its PanelQuit tag, sets timeScale to 0 and
            // pauses the video; the pause button undoes all three one frame later.
            Run("key Escape");
            Assert.NotNull(GameObject.FindGameObjectWithTag("PanelQuit"));
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Get<UnityEngine.Video.VideoPlayer>("Canvas/Game/GameRoot/VideoGame(Clone)/videoPlayer").isPlaying);
            Run("click Canvas/Game/ButtonPause");
            Player.Frames(1);
            Assert.Null(GameObject.FindGameObjectWithTag("PanelQuit"));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Get<UnityEngine.Video.VideoPlayer>("Canvas/Game/GameRoot/VideoGame(Clone)/videoPlayer").isPlaying);
            // Quitting from the panel returns to Home within two frames.
            Run("call Canvas/Game StatusManagerWhilePlayingGame.OnClickQuitGame");
            Player.Frames(2);
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void CorruptPack_IsDeletedDownloadedAgainAndThePartGoesOn()
        {
            ChoosePart(10011, "L1U01B01P01");
            string pack = LocalPathUtils.GetMiniGameData("1001", "100113") + "/en_l1_say_win.zip";
            // The directory may not exist yet for a new device, and WriteAllText needs it.
            Directory.CreateDirectory(Path.GetDirectoryName(pack));
            // A text file in place of the step's zip pack; loading must log part_download_again
            // and replace it with a real bundle, which LoadFromFile then opens.
            File.WriteAllText(pack, "broken");
            Load("Game");
            WaitFor(() => Logged("[video] play"), 30);
            Assert.True(Logged("part_download_again"));
            Assert.NotNull(AssetBundle.LoadFromFile(pack));
            Assert.NotNull(Obj("Canvas/Game/GameRoot/MiniGame").GetComponent<MiniGameFrameWork.EduMiniGame>());
        }

        [Fact]
        public void LastPart_DownloadsTheNextLessonsFirstPartInTheBackground()
        {
            ChoosePart(10013, "L1U01B01P03");
            Load("Game");
            WaitFor(() => Logged("part 10021 downloaded in the background"), 30);
            // Single also checks that part 10021 is registered exactly once, and that its
            // resources are marked done.
            Assert.True(LessonAndPartIdentity.partIdentityNgam.Single(p => p.partIdentity == 10021).statusDoneResources);
            WaitFor(() => SceneManager.GetActiveScene().name == "PartRating");
        }
    }
}

/*
 * Plays the pronunciation buttons' clips. The standard button downloads and plays its clip on
 * click, and the child button plays the mp3 or wav URL that SetURLAudio gave it. A missing URL or
 * a failed download shows the alert, each with its own sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    public class PronunciationTests : SceneTest, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// IClassFixture has xUnit create the server fixture for this class; the constructor takes
        /// it without using it.
        /// </summary>
        public PronunciationTests(ServerFixture server) { }

        [Fact]
        public void StandardAndChildClipsDownloadAndPlay()
        {
            Load("PronunciationButtons");
            var standard = Get<AudioSource>("Canvas/ButtonPhatAmChuan");
            Run("click Canvas/ButtonPhatAmChuan");
            WaitFor(() => standard.isPlaying);
            // The clip length range checks that the download decoded into real audio.
            Assert.InRange(standard.clip.length, 1.1f, 1.4f);

            foreach (var file in new[] { "child.mp3", "child.wav" })
            {
                // The scene is reloaded for each format so one run's button state can't carry into
                // the next.
                Load("PronunciationButtons");
                var child = Get<AudioSource>("Canvas/ButtonPhatAmCuaBe");
                Run("call Canvas/ButtonPhatAmCuaBe ButtonPhatAmCuaBe.SetURLAudio https://static.learnapp.example/audio/" + file, "click Canvas/ButtonPhatAmCuaBe");
                WaitFor(() => child.isPlaying);
                Assert.InRange(child.clip.length, 0.75f, 1f);
                Assert.False(Obj("Canvas/SpeakAlert").activeSelf);
            }
        }

        [Fact]
        public void ChildButtonAlertsWhenTheUrlIsMissingOrTheDownloadFails()
        {
            Load("PronunciationButtons");
            // With no URL set, the alert shows at once; a failed download shows it later with the
            // error sprite.
            Run("click Canvas/ButtonPhatAmCuaBe");
            Assert.True(Obj("Canvas/SpeakAlert").activeSelf);
            Assert.Equal("spNotAvailable", Get<Image>("Canvas/SpeakAlert").sprite.name);

            Load("PronunciationButtons");
            Run("call Canvas/ButtonPhatAmCuaBe ButtonPhatAmCuaBe.SetURLAudio https://static.learnapp.example/audio/missing.mp3", "click Canvas/ButtonPhatAmCuaBe");
            WaitFor(() => Obj("Canvas/SpeakAlert").activeSelf);
            Assert.Equal("spError", Get<Image>("Canvas/SpeakAlert").sprite.name);
        }
    }
}

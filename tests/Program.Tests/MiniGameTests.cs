/*
 * Loads small scenes one at a time and checks single components: the weighted fortune wheel, a
 * speech-to-text sample, scrolling line alerts, the delivery game's audio, blocker and customer,
 * and the static object pool. Randomness is fixed by zeroing weights or seeding Random, and time
 * is advanced with Player.Wait and Player.Frames. The pool's state is static, so both pool tests
 * end by flushing it.
 */
using System.Linq;
using deliveryGame;
using LobbyGame;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    public class MiniGameTests : SceneTest
    {
        [Fact]
        public void FortuneWheel_SpinLandsOnTheWeightedSectorAndFadesTheOthers()
        {
            Load("FortuneWheelManager");
            var wheel = Get<FortuneWheelManager>("Canvas/FortuneWheel");
            bool rewarded = false;
            // Every weight is zeroed and sector 3 is given 1, so the spin must stop there.
            foreach (var s in wheel.Sectors) s.Probability = 0;
            wheel.Sectors[3].Probability = 1;
            wheel.Sectors[3].RewardCallback.AddListener(() => rewarded = true);
            Sprite reward = null;
            wheel.RegisterCallBack(s => reward = s);

            Run("click Canvas/FortuneWheel/FreeTurnButton");
            // The button stops taking raycasts while the wheel turns and takes them again once the
            // reward callback has run.
            Assert.False(wheel.FreeTurnButton.GetComponent<Image>().raycastTarget);
            WaitFor(() => reward != null);

            Assert.True(rewarded);
            Assert.Equal("reward_3", reward.name);
            // Sector 0 stops at 45 degrees in the next test and sector 3 stops at 180 here, 3
            // steps of 45, which fits the eight sectors around 360.
            Assert.Equal(180f, wheel.Circle.transform.eulerAngles.z, 1);
            Assert.True(wheel.FreeTurnButton.GetComponent<Image>().raycastTarget);
            // Every sector except the winning one gets its fade shown.
            Assert.Equal(new[] { true, true, true, false, true, true, true, true }, wheel.Sectors.Select(s => s.BackgroundFade.activeSelf));
        }

        [Fact]
        public void FortuneWheel_WithNoWeightKeepsTheFirstSector()
        {
            Load("FortuneWheelManager");
            var wheel = Get<FortuneWheelManager>("Canvas/FortuneWheel");
            // With all weights at zero the wheel settles on sector 0.
            foreach (var s in wheel.Sectors) s.Probability = 0;
            Sprite reward = null;
            wheel.RegisterCallBack(s => reward = s);
            wheel.TurnWheelButtonClick();
            WaitFor(() => reward != null);
            Assert.Equal("reward_0", reward.name);
            Assert.Equal(45f, wheel.Circle.transform.eulerAngles.z, 1);
        }

        [Fact]
        public void SpeechSample_ShowsWhatIsSaid()
        {
            Load("MobileSpeechToTextListener");
            var text = Get<TMP_Text>("Canvas/SpeechSample/SpeechText");
            // The sample reports permission first, and only then is the start button clicked.
            WaitFor(() => text.text == "Permission granted");
            Run("click Canvas/SpeechSample/StartSpeechToTextButton");
            Assert.False(Get<Button>("Canvas/SpeechSample/StartSpeechToTextButton").interactable);
            // The spoken text is shown in full, and a partial result for its first words is logged
            // along the way.
            Run("say xin chao cac ban");
            Assert.Equal("xin chao cac ban", text.text);
            Assert.True(Logged("OnPartialResultReceived: xin chao"));
            // Stopping right after a new start logs the error result and makes the start button
            // usable again.
            Run("click Canvas/SpeechSample/StartSpeechToTextButton", "click Canvas/SpeechSample/StopSpeechToTextButton");
            Assert.True(Logged("OnResultReceived:  --- Error: 7"));
            Assert.True(Get<Button>("Canvas/SpeechSample/StartSpeechToTextButton").interactable);
        }

        [Fact]
        public void LineAlert_MovesAcrossAndStartsTheNextLineAfterFourSeconds()
        {
            Load("LineAlert");
            Run("call Canvas/Line1 LineAlert.InitData \"Hello\"", "call Canvas/Line1 LineAlert.StartRun");
            var first = (RectTransform)Obj("Canvas/Line1/Content").transform;
            var second = (RectTransform)Obj("Canvas/Line2/Content").transform;
            Assert.Equal("Hello", Get<Text>("Canvas/Line1/Content/Text").text);
            // The ranges fit a line moving left at about 200 units a second from 1200. The first
            // line is near 600 after 3 seconds and near 0 after 6, while the second waits at 1200
            // until 4 seconds and is near 800 at 6.
            Player.Wait(3);
            Assert.InRange(first.anchoredPosition.x, 550, 650);
            Assert.Equal(1200, second.anchoredPosition.x);
            Player.Wait(3);
            Assert.InRange(first.anchoredPosition.x, -50, 50);
            Assert.InRange(second.anchoredPosition.x, 750, 850);
        }

        [Fact]
        public void DeliveryGame_SoundsBlockerAndCustomer()
        {
            Load("DeliveryGame");
            var audio = AudioManager.Instance;
            Assert.True(audio.IsPlaying("backgroundmusic"));
            audio.Pause("backgroundmusic");
            Assert.False(audio.IsPlaying("backgroundmusic"));
            // Before any congrats sound plays, its length reads 0. Afterwards it matches the one
            // non-background clip playing, and Single also checks that this clip is unique.
            Assert.Equal(0, audio.GetCongratsSoundLength());
            audio.PlayCongratSound();
            var played = audio.sounds.Single(s => s.audioSource.isPlaying && s.name != "backgroundmusic");
            Assert.Equal(played.audioClip.length, audio.GetCongratsSoundLength());

            var blocker = Obj("Canvas/Lane/Blocker");
            float x = blocker.transform.position.x;
            Player.Wait(1);
            // The blocker moves left about 4.2 to 4.6 units in one second.
            Assert.InRange(blocker.transform.position.x, x - 4.6f, x - 4.2f);
            Run("collide Canvas/Lane/Blocker Canvas/Conveyor");
            // Colliding with the conveyor destroys the blocker; Unity's == treats a destroyed
            // object as null.
            Assert.True(blocker == null);

            var customer = Get<Customer>("Customer");
            var skeleton = Get<SkeletonAnimation>("Customer");
            Assert.Equal("Sprites/Default", Get<MeshRenderer>("Customer").sharedMaterial.shader.name);
            // The received-product animation plays happy, then goes back to idle within 3 seconds.
            customer.SetAnimationName("idle", "happy");
            var task = customer.PlayReceivedProductAnimationAsync();
            Assert.Equal("happy", skeleton.state.GetCurrent(0).Animation.Name);
            WaitFor(() => task.IsCompleted, 3);
            Assert.Equal("idle", skeleton.state.GetCurrent(0).Animation.Name);
        }

        [Fact]
        public void DeliveryGame_ASecondAudioManagerLeavesTheFirstOneWorking()
        {
            Load("DeliveryGame");
            var audio = AudioManager.Instance;
            // A duplicate AudioManager is spawned. Two frames later the original is still alive,
            // is still the Instance and still plays sounds.
            UnityEngine.Object.Instantiate(Obj("DeliveryGame/AudioManager"));
            Player.Frames(2);
            Assert.True(audio != null);
            Assert.Same(audio, AudioManager.Instance);
            audio.PlayCongratSound();
            Assert.True(audio.sounds.Any(s => s.audioSource.isPlaying && s.name != "backgroundmusic"));
        }

        [Fact]
        public void Blocker_LanesMoveAndLayerTheBlocker()
        {
            Load("DeliveryGame");
            var blocker = Get<Blocker>("Canvas/Lane/Blocker");
            // Seeding makes the 20 lane picks repeatable.
            Random.InitState(1);
            for (int i = 0; i < 20; i++)
            {
                // The position is reset each round so the y read afterwards comes from
                // SetRandomLane alone.
                blocker.transform.localPosition = Vector3.zero;
                blocker.SetRandomLane();
                float y = blocker.transform.localPosition.y;
                int order = blocker.GetComponent<Canvas>().sortingOrder;
                switch (blocker.m_laneID)
                {
                    // Lower lanes get higher sorting orders, so they draw over the lanes above
                    // them.
                    case Blocker.LANE_ID.TOP_LANE: Assert.Equal((170f, 4), (y, order)); break;
                    case Blocker.LANE_ID.MID_LANE: Assert.Equal((0f, 5), (y, order)); break;
                    default: Assert.Equal((-170f, 6), (y, order)); break;
                }
            }
        }

        [Fact]
        public void Pool_ReusesFreeObjectsListsDeactivatesAndFlushes()
        {
            Load("SRC_Pool");
            var prefab = Obj("Pool/Prefab");
            var parent = Obj("Pool/Parent");
            var a = SRC_Pool.GetFreeObject(prefab, parent);
            var b = SRC_Pool.GetFreeObject(prefab, parent);
            Assert.NotSame(a, b);
            Assert.True(a.activeSelf && b.activeSelf);
            Assert.Same(parent.transform, a.transform.parent);
            // The pool lists objects per prefab in the order they were made.
            Assert.Equal(new[] { a, b }, SRC_Pool.GetObjectList(prefab));

            // Deactivating also unparents the objects, and the next request reuses a rather than
            // making a third object.
            SRC_Pool.DeactivateAllObject();
            Assert.False(a.activeSelf || b.activeSelf);
            Assert.Null(a.transform.parent);
            Assert.Same(a, SRC_Pool.GetFreeObject(prefab));
            Assert.Equal(2, SRC_Pool.GetObjectList(prefab).Count);

            // Flush empties the pool's list but does not destroy the objects.
            SRC_Pool.Flush();
            Assert.Empty(SRC_Pool.GetObjectList(prefab));
            Assert.True(a != null);
        }

        [Fact]
        public void Pool_GivesANewObjectWhenItsFreeOneWasDestroyed()
        {
            Load("SRC_Pool");
            var prefab = Obj("Pool/Prefab");
            var a = SRC_Pool.GetFreeObject(prefab, Obj("Pool/Parent"));
            a.SetActive(false);
            // Destroy takes effect at the end of the frame, hence the frame before asking the pool
            // again.
            UnityEngine.Object.Destroy(a);
            Player.Frames(1);

            var b = SRC_Pool.GetFreeObject(prefab);
            Assert.True(b != null && b.activeSelf);
            // The destroyed entry is dropped, and only the new object is listed.
            Assert.Equal(new[] { b }, SRC_Pool.GetObjectList(prefab));
            // Clears the static pool so later tests start empty.
            SRC_Pool.Flush();
        }
    }
}

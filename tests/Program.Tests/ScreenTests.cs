/*
 * Checks scenes that need no server: the Tet menus switching panels, the unpin hint and drag,
 * on-demand image loading and freeing, the sticker's gender sprites, the safe-area anchors and the
 * fill-bar maximum. Each test loads one scene and drives it with the same typed commands the
 * player uses. The safe-area test changes the shared Screen values and restores them in finally.
 */
using System.IO;
using MHBLNormalNew;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;

namespace Program.Tests
{
    public class ScreenTests : SceneTest
    {
        [Fact]
        public void TetMenus_SwitchPanels()
        {
            Load("Tet2024");
            Run("click Canvas/TetEventHomeMenu/BtnOpenLixi");
            // Opening a submenu hides the home menu; its back button brings the home menu back.
            Assert.False(Obj("Canvas/TetEventHomeMenu").activeSelf);
            Assert.True(Obj("Canvas/ListLixiMenu").activeSelf);
            Run("click Canvas/ListLixiMenu/BtnBack");
            Assert.True(Obj("Canvas/TetEventHomeMenu").activeSelf);
            Assert.False(Obj("Canvas/ListLixiMenu").activeSelf);
            Run("click Canvas/TetEventHomeMenu/BtnStickerList");
            Assert.False(Obj("Canvas/TetEventHomeMenu").activeSelf);
            Assert.True(Obj("Canvas/StickerListMenu").activeSelf);
        }

        [Fact]
        public void TetUnpinSticker_ShowsTheHintThenFollowsTheDrag()
        {
            Load("Tet2024");
            // The event data is fetched before the sticker list opens. The pin feature is started
            // on the unpin sticker with the target sticker's path.
            Run("call - Tet2024EventManager.FetchTet2024EventData", "click Canvas/TetEventHomeMenu/BtnStickerList",
                "call Canvas/StickerListMenu/PinPanel/UnpinSticker TetUnpinSticker.ActivePinFearture Canvas/StickerListMenu/PinPanel/TargetSticker");
            var guide = Obj("Canvas/Guiding");
            Player.Wait(2.5f);
            Assert.False(guide.activeSelf);
            Player.Wait(1);
            // The hint is still hidden at 2.5 s and shown by 3.5 s.
            Assert.True(guide.activeSelf);

            var sticker = (RectTransform)Obj("Canvas/StickerListMenu/PinPanel/UnpinSticker").transform;
            var start = sticker.anchoredPosition;
            Assert.Equal(new Vector2(-300, 0), start); // where the scene puts it
            Run("drag Canvas/StickerListMenu/PinPanel/UnpinSticker 200 50");
            Assert.False(guide.activeSelf);
            // The drag hides the hint and moves the sticker by exactly the drag offset.
            Assert.Equal(start + new Vector2(200, 50), sticker.anchoredPosition);
            // Shown again, the sticker is back where it started.
            Run("call Canvas/StickerListMenu GameObject.SetActive false", "call Canvas/StickerListMenu GameObject.SetActive true");
            // Hiding and showing the menu puts the sticker back at its start position.
            Assert.Equal(start, sticker.anchoredPosition);
        }

        [Fact]
        public void LoadImageOnDemand_LoadsTheFileAndDropsItWhenDisabled()
        {
            Load("LoadImageOnDemand");
            var image = Get<Image>("Canvas/Photo");
            Run("call Canvas/Photo LoadImageOnDemand.LoadImage");
            // The sprite covers the whole 64x48 image read from the file.
            Assert.Equal(new Rect(0, 0, 64, 48), image.sprite.rect);
            Run("call Canvas/Photo GameObject.SetActive false");
            // Disabling the object drops the sprite.
            Assert.Null(image.sprite);
        }

        [Fact]
        public void LoadImageOnDemand_FreesTheTextureOfEachImageItDrops()
        {
            Load("LoadImageOnDemand");
            var image = Get<Image>("Canvas/Photo");
            Run("call Canvas/Photo LoadImageOnDemand.LoadImage");
            var first = image.sprite;
            // Unity destroys objects at the end of a frame, and its overloaded == reports a
            // destroyed texture as null, so the frame is needed before the check.
            Run("call Canvas/Photo GameObject.SetActive false", "frames 1");
            Assert.True(first.texture == null);

            Run("call Canvas/Photo GameObject.SetActive true", "call Canvas/Photo LoadImageOnDemand.LoadImage");
            var second = image.sprite;
            // Loading again while a sprite is shown replaces it, frees the previous texture and
            // keeps the new one.
            Run("call Canvas/Photo LoadImageOnDemand.LoadImage", "frames 1");
            Assert.True(second.texture == null);
            Assert.True(image.sprite.texture != null);
        }

        [Fact]
        public void StickerUnit_ShowsGirlsByDefaultAndBoysForGenderOne()
        {
            Load("StickerUnit");
            Assert.Equal("girl_1", Get<Image>("Canvas/StickerUnit/Character1").sprite.name);
            // Gender "1" is read when the object is enabled again, and the sprite becomes the
            // boy's.
            PlayerPrefs.SetString("Gender", "1");
            Run("call Canvas/StickerUnit GameObject.SetActive false", "call Canvas/StickerUnit GameObject.SetActive true");
            Assert.Equal("boy_1", Get<Image>("Canvas/StickerUnit/Character1").sprite.name);
        }

        [Fact]
        public void SafeArea_FitsTheSidesAndTopButKeepsTheBottom()
        {
            // The safe area spans x 108 to 972 of 1080 (anchors 0.1 to 0.9) and y 100 to 2300 of
            // 2400. Only the top edge, 2300/2400, is applied; the bottom anchor stays at 0.
            Screen.safeArea = new Rect(108, 100, 864, 2200);
            Screen.width = 1080;
            Screen.height = 2400;
            try
            {
                Load("MHBLSafeArea");
                var rt = (RectTransform)Obj("Canvas/SafeArea").transform;
                Assert.Equal(new Vector2(0.1f, 0), rt.anchorMin);
                Assert.Equal(new Vector2(0.9f, 2300f / 2400), rt.anchorMax);
            }
            finally
            {
                // Restored even on failure, since every later test shares these Screen values.
                Screen.width = 1920;
                Screen.height = 1080;
                Screen.safeArea = new Rect(0, 0, 1920, 1080);
            }
        }

        [Fact]
        public void DemoChildClass_SetsTheFillBarMaximum()
        {
            Load("FillBar");
            var child = Get<DemoChildClass>("Canvas/DemoChild");
            child.TimeMax = 30;
            // SetTimeToMax sets timeRemaining to TimeMax, here 30.
            child.SetTimeToMax();
            Assert.Equal(30, child.timeRemaining);
        }
    }
}

/*
 * Builds three scenes in code: the supermarket lobby with its characters and market loader, the
 * categories list, and a category item's detail screen. Each scene starts from Canvas() and a
 * fresh Prefabs object that is deactivated before anything goes under it, so the templates there
 * stay inactive. Components are wired either by direct field assignment or through Set with a
 * member name as a string, so those strings must match the components' members. LoadingPanel and
 * NoticePopup are shared builders: the market loader and the detail loader each get their own
 * copies. In CategoryDetail, host and loader are linked both ways.
 */
using System.Collections.Generic;
using System.Linq;
using LobbyGame;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The supermarket: the lobby (its menu with a game button, the scroll to the exit door and the
        /// delivery button, the game root, the mini loading), its characters, the scene's level, and
        /// the market loader with its loading panel, MHBL button, plays-left counter and popups.
        /// Prefabs sit in an inactive holder.
        /// </summary>
        static void SupperMarketGame()
        {
            var canvas = Canvas();
            // Made with new GameObject rather than UI, and left at the scene root outside the
            // canvas.
            var prefabs = new GameObject("Prefabs");
            // Deactivated before any child is added, so everything built under it stays inactive
            // and its components get no Awake or OnEnable there.
            prefabs.SetActive(false);

            var lobby = UI("Lobby", canvas.transform).AddComponent<LobbyGameManager>();
            var menu = UI("LobbyMenu", lobby.transform);
            Set(lobby, "_lobbyMenu", menu);
            Set(lobby, "_GameRoot", UI("GameRoot", lobby.transform));
            var scroll = UI("Scroll", menu.transform).AddComponent<ScrollRect>();
            var content = UI("Content", scroll.transform);
            // The ScrollRect moves this Content child; contentPanel below receives the same
            // RectTransform.
            scroll.content = content.GetComponent<RectTransform>();
            Set(lobby, "scrollRect", scroll);
            Set(lobby, "contentPanel", scroll.content);
            // The exit door and the character's exit point sit inside the scrolled content, so
            // they move with it.
            lobby.positionSnapToExit = UI("ExitDoor", content.transform);
            lobby.positionCharacterExit = UI("CharacterExit", content.transform);
            var delivery = UI("DeliveryBtn", menu.transform, typeof(Image), typeof(Button));
            // The delivery button's exclamation mark starts hidden.
            UI("exclamationMark", delivery.transform, typeof(Image)).SetActive(false);
            Set(lobby, "_deliveryBtn", delivery);
            // There is one game button, passing index 0, which matches the single game in
            // _ListGamePref and the single bundle path.
            ButtonTo("BtnGame0", menu.transform, () => lobby.StarGame(0));
            // The Animator sits on MiniLoading, nested in MiniLoadingHolder under the lobby; Set
            // receives the Animator itself, not its object.
            Set(lobby, "_miniLoading", UI("MiniLoading", UI("MiniLoadingHolder", lobby.transform).transform).AddComponent<Animator>());
            Set(lobby, "bgMusic", lobby.gameObject.AddComponent<AudioSource>());
            lobby.gameAudio = lobby.gameObject.AddComponent<AudioSource>();
            // Six clips, lobby_0 to lobby_5, each holding 22050 samples of one channel at 22050
            // Hz, i.e. one second long.
            lobby.gameAudioClip = Enumerable.Range(0, 6).Select(i => AudioClip.Create("lobby_" + i, 22050, 1, 22050, false)).ToList();
            // One clip for entering the fruit shelf, in the same one-second mono format.
            lobby.audioEnterSection = new List<AudioClip> { AudioClip.Create("enter_fruit_shelf", 22050, 1, 22050, false) };
            // The fruit shelf game is built inside the inactive Prefabs holder and is the first
            // and only entry of the game list.
            var game = UI("FruitShelf", prefabs.transform).AddComponent<ILorrorixGame>();
            Set(lobby, "_ListGamePref", new List<ILorrorixGame> { game });
            // The path is built from LocalPathUtils.domain, so it takes whatever that value holds
            // when this line runs.
            lobby._listBundlePaths = new List<string> { LocalPathUtils.domain + "/packs/lobby_fruit_shelf.zip" };

            var characters = UI("Characters", canvas.transform).AddComponent<CharacterManager>();
            lobby.characterManager = characters;
            // Character IDs are 1 and 2, not counted from 0; each character is hidden and added to
            // the manager's list in that order.
            for (int i = 1; i <= 2; i++)
            {
                var character = UI("Character" + i, characters.transform, typeof(Image), typeof(Animator)).AddComponent<Character>();
                character.m_characterID = i;
                character.gameObject.SetActive(false);
                characters.characters.Add(character);
            }
            // Supermarket is only added to the scene; nothing here keeps a reference to it.
            UI("Supermarket", canvas.transform).AddComponent<SupermarketLobyGame>();

            var market = UI("Market", canvas.transform).AddComponent<MarketGamesLoader>();
            // The loading panel is a live child of the market object, not a prefab.
            market.panelLoading = LoadingPanel(market.transform);
            // Unlike the loading panel, the notice popup goes into the inactive Prefabs holder.
            market.PanelPopUpPanelThongBao = NoticePopup(prefabs.transform);
            // Both curves run from value 0 at time 0 to value 1 at time 1, easing at both ends.
            market.curveLen = AnimationCurve.EaseInOut(0, 0, 1, 1);
            market.curveLui = AnimationCurve.EaseInOut(0, 0, 1, 1);
            var popupRoot = UI("PopupRoot", canvas.transform);
            popupRoot.tag = "PopupRoot";
            // The market's GameRoot is this tagged popup root, not the lobby's own GameRoot object
            // made above.
            Set(market, "GameRoot", popupRoot.transform);
            var mhbl = ButtonTo("BtnMHBL", market.transform, market.OnClickMHBL);
            // The MHBL button starts hidden; the play counter below is built and then hidden the
            // same way.
            mhbl.gameObject.SetActive(false);
            Set(market, "btnMHBL", mhbl.gameObject);
            var playTotal = UI("PlayTotal", market.transform);
            Set(market, "_numPlay", UI("NumPlay", playTotal.transform).AddComponent<TextMeshProUGUI>());
            playTotal.SetActive(false);
            Set(market, "_playTotal", playTotal);
            // Each string names both the object and the market member it is handed to; all five
            // panels are Image objects in the inactive holder.
            foreach (var panel in new[] { "PanelOutOfPlayCategory", "PanelEarnPlayCategory", "PanelEarnEnoughCategory", "PanelLoadingQuit", "PanelEarnPlayMath" })
                Set(market, panel, UI(panel, prefabs.transform, typeof(Image)));
            // The gate panel gets a question Text and an answer InputField; the market receives
            // only the gate's object, under parentGate.
            var gate = UI("ParentGate", prefabs.transform, typeof(Image)).AddComponent<PanelBoMe>();
            gate.question = UI("Question", gate.transform).AddComponent<Text>();
            gate.answer = UI("Answer", gate.transform).AddComponent<InputField>();
            Set(market, "parentGate", gate.gameObject);
        }

        /// <summary>The loading panel: its bar and fill, percent text, and the owl (a Spine child) and ship flying between two points.</summary>
        static PanelLoading LoadingPanel(Transform parent)
        {
            var panel = UI("PanelLoading", parent).AddComponent<PanelLoading>();
            panel._slider = UI("Slider", panel.transform).AddComponent<Slider>();
            panel.textLoading = UI("TextLoading", panel.transform).AddComponent<Text>();
            panel.FillFake = UI("FillFake", panel.transform, typeof(Image));
            panel.Owl = UI("Owl", panel.transform);
            // Made outside UI with a MeshRenderer for the Spine component to draw through;
            // SetParent with false keeps its local position at zero, so it sits at the Owl's
            // origin.
            var owl = new GameObject("OwlSpine", typeof(MeshRenderer)).AddComponent<SkeletonAnimation>();
            owl.transform.SetParent(panel.Owl.transform, false);
            // A fresh SkeletonDataAsset is given two named animations, fly_1 and fly_2, each with
            // its own number.
            owl.skeletonDataAsset = new SkeletonDataAsset();
            owl.skeletonDataAsset.AddAnimation("fly_1", 1f);
            owl.skeletonDataAsset.AddAnimation("fly_2", 0.8f);
            panel.PhiThuyen = UI("PhiThuyen", panel.transform, typeof(Image));
            panel.PointFrom = UI("PointFrom", panel.transform).transform;
            panel.PointTo = UI("PointTo", panel.transform).transform;
            // The two points sit 600 units apart, 300 to either side of the panel's centre on the
            // x axis.
            panel.PointTo.localPosition = new Vector3(300, 0, 0);
            panel.PointFrom.localPosition = new Vector3(-300, 0, 0);
            return panel;
        }

        /// <summary>The notice popup prefab (shown when the connection is lost), with its close button.</summary>
        static GameObject NoticePopup(Transform holder)
        {
            // The popup goes under the given holder, and only its textPopUp1 text is assigned.
            var popup = UI("PanelPopUpThongBao", holder, typeof(Image)).AddComponent<PanelPopUpThongBaoUnLock>();
            popup.textPopUp1 = UI("Text", popup.transform).AddComponent<Text>();
            return popup.gameObject;
        }

        /// <summary>
        /// The categories: the manager (rows, the games row, the full-list panel) with the item
        /// loader, and the tile, row and popup prefabs in an inactive holder.
        /// </summary>
        static void Categories()
        {
            var canvas = Canvas();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var manager = UI("Categories", canvas.transform).AddComponent<CategoryManager>();
            // LoadCategoryItem sits on the manager's own object; no field points to it.
            manager.gameObject.AddComponent<LoadCategoryItem>();
            manager.rowRoot = UI("Rows", manager.transform).transform;
            manager.gameRow = UI("Games", manager.transform).transform;
            manager.panelFullList = UI("FullList", manager.transform);
            manager.fullListTitle = UI("Title", manager.panelFullList.transform).AddComponent<Text>();
            manager.fullListContent = UI("Content", manager.panelFullList.transform).transform;
            // Close only hides the full-list panel; the panel also starts hidden.
            ButtonTo("BtnClose", manager.panelFullList.transform, () => manager.panelFullList.SetActive(false));
            manager.panelFullList.SetActive(false);
            var popupRoot = UI("PopupRoot", canvas.transform);
            popupRoot.tag = "PopupRoot";
            manager.popupRoot = popupRoot.transform;
            // This panel is a template in the inactive holder, while popupRoot is the live parent
            // inside the canvas.
            manager.panelOutOfFreeCategory = UI("PanelOutOfFreeCategory", prefabs.transform, typeof(Image));

            manager.rowPrefab = UI("Row", prefabs.transform);
            // The row template's title Text is only a child; the manager keeps no field for it.
            UI("Title", manager.rowPrefab.transform).AddComponent<Text>();
            var item = UI("Item", prefabs.transform, typeof(Image), typeof(Button)).AddComponent<CategoryItem>();
            item.thumb = UI("Thumb", item.transform).AddComponent<ProceduralImage>();
            item.imageStatus = UI("Status", item.transform).AddComponent<ProceduralImage>();
            // The title text is nested in a TitleBg image, two levels below the item.
            item.title = UI("Title", UI("TitleBg", item.transform, typeof(Image)).transform).AddComponent<TextMeshProUGUI>();
            // Status sprites by index: 0 is status_new and 1 is status_learned.
            item.spriteStatusLearnedOrNot = new List<Sprite> { Sprite.Placeholder("status_new"), Sprite.Placeholder("status_learned") };
            // giftAnim is built directly in the Prefabs holder, not under the item.
            item.giftAnim = UI("Gift", prefabs.transform, typeof(Image), typeof(Animator));
            manager.itemPrefab = item;
            // Game tiles use CategoryItemGameUnit with their own thumb and title, separate from
            // the category tiles.
            var game = UI("GameItem", prefabs.transform, typeof(Image), typeof(Button)).AddComponent<CategoryItemGameUnit>();
            game.thumb = UI("Thumb", game.transform).AddComponent<ProceduralImage>();
            game.title = UI("Title", game.transform).AddComponent<TextMeshProUGUI>();
            manager.gamePrefab = game;
        }

        /// <summary>
        /// A category item's screen: the host (CategoryDetailController) with its game root, and the
        /// loader (CategoryDetailLoader) with its loading panel and notice popup.
        /// </summary>
        static void CategoryDetail()
        {
            var canvas = Canvas();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var host = UI("CategoryDetail", canvas.transform).AddComponent<CategoryDetailController>();
            host.gameRoot = UI("GameRoot", host.transform).transform;
            // Canvas2 is a second Canvas beside the host at the canvas's level, not inside the
            // host.
            host.canvas_2 = UI("Canvas2", canvas.transform, typeof(Canvas)).transform;
            var loader = UI("Loader", canvas.transform).AddComponent<CategoryDetailLoader>();
            loader.panelLoading = LoadingPanel(loader.transform);
            loader.PanelPopUpPanelThongBao = NoticePopup(prefabs.transform);
            // The loader's gameplayController and DetailController both point to the same host,
            // and the host points back at the loader, so each can reach the other.
            loader.gameplayController = host;
            loader.DetailController = host;
            host.loadingPanelController = loader;
        }
    }
}

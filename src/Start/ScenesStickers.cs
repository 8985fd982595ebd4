/*
 * Builds three scenes from code: the sticker screen, the math sticker topics and the Tet event.
 * Each builder makes a canvas, adds the screen's controller components to new UI objects and hands
 * them their references, either by assigning public fields or through Set with the field name as a
 * string, so a renamed field is not caught at compile time. Templates that controllers clone go
 * under an inactive Prefabs root, and panels shown later are created and then hidden. The Tet
 * sticker ids are shared by the sticker screen's Tet board and the event's collection board.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The sticker screen (HomeSticker), the math sticker topics (MathSticker) and the Tet event
    /// (Tet2024).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The Tet event's sticker ids: 0 to 17 from envelopes, and the special 99.</summary>
        static readonly int[] tetIds = Enumerable.Range(0, 18).Append(99).ToArray();

        /// <summary>An inactive root holding the prefabs a scene instantiates (active themselves, as prefab assets are).</summary>
        static Transform Prefabs()
        {
            var root = new GameObject("Prefabs");
            // While the root is inactive its children do not show or run in the scene, yet each
            // keeps its own active flag set, so copies instantiated elsewhere come out active.
            root.SetActive(false);
            return root.transform;
        }

        static Text TextUI(string name, Transform parent) => UI(name, parent, typeof(Text)).GetComponent<Text>();

        /// <summary>
        /// Deactivates and returns the same object, so it can wrap a UI call inline while the
        /// caller keeps the reference to show it later.
        /// </summary>
        static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        static void HomeSticker()
        {
            var prefabs = Prefabs();
            var canvas = Canvas();
            new GameObject("FullScreen").AddComponent<FullScreen>();
            // The tile template and the parent gate are built under prefabs; TopicSticker
            // instantiates the gate into Canvas2 when a locked topic is tapped, and shows the
            // hidden TopicDetail for an open one.
            var panel = UI("PanelSticker", canvas.transform).AddComponent<PanelSticker>();
            panel.TopicStickerParent = UI("Topics", panel.transform);
            panel.Canvas2 = UI("Canvas2", canvas.transform);
            panel.PanelStickerDetail = Hidden(UI("TopicDetail", panel.transform, typeof(Image)));
            panel.BannerSticker = UI("BannerSticker", prefabs, typeof(Image));

            // the topic tile
            var tile = UI("TopicSticker", prefabs, typeof(Image), typeof(Button)).AddComponent<TopicSticker>();
            // TopicSticker.ShowLock activates this overlay while the topic's unlock level is above
            // the profile's level.
            Set(tile, "mLockPanel", UI("Lock", tile.transform, typeof(Image)));
            panel.mStickerTopicPref = tile.gameObject;

            // the parent gate: digits as words, the typed digits, the keypad
            var gate = UI("StickerParentGate", prefabs).AddComponent<StickerParentGate>();
            var box = UI("Panel", gate.transform);
            gate.TextNum_1 = TextUI("Word1", box.transform);
            gate.TextNum_2 = TextUI("Word2", box.transform);
            gate.TextNum_3 = TextUI("Word3", box.transform);
            // Three typed-digit slots, Typed1 to Typed3, held in that order in NUM.
            gate.NUM = Enumerable.Range(1, 3).Select(i => TextUI("Typed" + i, box.transform)).ToList();
            gate.Input = UI("Keypad", box.transform);
            // Twelve keypad keys under Keypad, named 0 to 9, then Delete and OK; only their images
            // and buttons are made here, with no listeners.
            foreach (var key in Enumerable.Range(0, 10).Select(i => i.ToString()).Append("Delete").Append("OK"))
                UI(key, gate.Input.transform, typeof(Image), typeof(Button));
            gate.btnBack = UI("BtnBack", box.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            panel.stickerParentGate = gate.gameObject;

            // the tabs and back
            Set(panel, "stickerBtn", ButtonTo("BtnSticker", panel.transform, panel.OnClickStickerBtn));
            Set(panel, "tetHolidayBtn", ButtonTo("BtnTet", panel.transform, panel.OnClickTetHolidayBtn));
            Set(panel, "backBtn", ButtonTo("BtnBack", panel.transform, panel.BackToHome));
            Set(panel, "activeColor", Color.white);
            Set(panel, "inactiveColor", Color.gray);
            var years = new List<Tet2024TopicSticker>();
            // One tile per Tet year, started hidden; its year field holds the PanelSticker
            // constant, and its button calls OnClickTopic, which hands that year to the action
            // registered later.
            foreach (var year in new[] { PanelSticker.TET2024, PanelSticker.TET2025 })
            {
                var topic = UI("Tet" + year, panel.TopicStickerParent.transform, typeof(Image), typeof(Button)).AddComponent<Tet2024TopicSticker>();
                Set(topic, "year", year);
                topic.GetComponent<Button>().onClick.AddListener(topic.OnClickTopic);
                topic.gameObject.SetActive(false);
                years.Add(topic);
            }
            // The list keeps year order, TET2024 then TET2025.
            Set(panel, "tetEventTopic", years);

            // the Tet board of a year
            var board = Hidden(UI("Tet2024DetailPanel", canvas.transform, typeof(Image))).AddComponent<Tet2024DetailPanel>();
            Set(board, "bg", board.GetComponent<Image>());
            var root = UI("Board", board.transform);
            ((RectTransform)root.transform).sizeDelta = new Vector2(1600, 800);
            Set(board, "rootOnBg", root.transform);
            // The item template lives in prefabs, so the board's copies start active.
            var item = UI("Item", prefabs, typeof(Image)).AddComponent<Tet2024StickerItem>();
            Set(board, "itemPrefab", item.gameObject);
            foreach (var field in new[] { "collection2024", "collection2025" })
                Set(board, field, tetIds.Select(id => new TetEventItem { stickerId = id, itemImage = Sprite.Placeholder("tet_" + field.Substring(10) + "_" + id) }).ToList());
            ButtonTo("BtnBack", board.transform, board.OnClickBack);
            Set(panel, "tet2024DetailPanel", board);
        }

        static void MathSticker()
        {
            var prefabs = Prefabs();
            var canvas = Canvas();
            var panel = UI("PanelStickerMath", canvas.transform).AddComponent<PanelStickerMath>();
            // Tile template for the math topics, with name text, sticker count and a lock overlay.
            var tile = UI("TopicStickerMath", prefabs, typeof(Image), typeof(Button)).AddComponent<TopicStickerMath>();
            Set(tile, "topicNameText", UI("Name", tile.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(tile, "stickersCount", UI("Count", tile.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(tile, "mLockPanel", UI("Lock", tile.transform, typeof(Image)));
            Set(panel, "mTopicPrefab", tile.gameObject);
            Set(panel, "mTopicParent", UI("Topics", panel.transform).transform);
            Set(panel, "mTopicDetail", Hidden(UI("TopicDetail", panel.transform, typeof(Image))));
            var popups = UI("CanvasPopup", canvas.transform);
            Set(panel, "mCanvasPopup", popups.transform);
            // The age gate sits under CanvasPopup and starts hidden; the panel receives it as
            // mAgeGate.
            var gate = Hidden(UI("MathAgeGate", popups.transform)).AddComponent<StickerMathGateForFreeUser>();
            Set(gate, "ipfYear", UI("Year", gate.transform, typeof(Image), typeof(InputField)).GetComponent<InputField>());
            Set(gate, "txtYearConfirm", TextUI("YearConfirm", gate.transform));
            Set(panel, "mAgeGate", gate.gameObject);
            // The register popup (a prefab): its buttons are wired in the editor, so a copy is
            // driven with `call`.
            var popup = UI("RegisterMHBLMathFromPopup", prefabs).AddComponent<RegisterMHBLMathFromPopup>();
            Set(popup, "contentText", UI("Content", popup.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(popup, "buttonText", UI("ButtonText", popup.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(panel, "mRegisterPopup", popup.gameObject);
            ButtonTo("BtnBack", panel.transform, panel.BackToHome);
        }

        static void Tet2024()
        {
            // Tagged MainCamera so Camera.main finds it in this scene.
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            var canvas = Canvas();
            var manager = UI("TetEventManager", canvas.transform).AddComponent<TetEventManager>();
            var home = UI("TetEventHomeMenu", canvas.transform).AddComponent<TetEventHomeMenu>();
            var rules = Hidden(UI("Rules", canvas.transform, typeof(Image)));
            var list = UI("ListLixiMenu", canvas.transform).AddComponent<TetEventListLixiMenu>();
            var open = UI("OpenLixiMenu", canvas.transform).AddComponent<TetEventOpenLixiMenu>();
            var stickers = UI("StickerListMenu", canvas.transform).AddComponent<Tet2024StickerListMenu>();
            Set(manager, "mMainMenu", home);
            Set(manager, "mRules", rules);
            Set(manager, "mOpenSticker", list);
            Set(manager, "mStickerCollection", stickers);
            // The four menus as one list; Rules is not in it and is held separately as mRules.
            Set(manager, "mAllPanel", new List<GameObject> { home.gameObject, list.gameObject, open.gameObject, stickers.gameObject });
            Set(manager, "musicSource", manager.gameObject.AddComponent<AudioSource>());

            // the main menu
            home.mListLixiMenu = list.gameObject;
            home.mStickerListMenu = stickers.gameObject;
            ButtonTo("BtnOpenLixi", home.transform, manager.ShowOpenLuckyMoneyPanel);
            ButtonTo("BtnStickerList", home.transform, manager.ShowCollectionStickerPanel);
            // A lambda, since ShowRulesPanel takes a bool and the button callback takes none.
            ButtonTo("BtnRules", home.transform, () => manager.ShowRulesPanel(true));
            ButtonTo("BtnStickerScene", home.transform, manager.GoToStickerScene);
            ButtonTo("BtnBack", home.transform, manager.BackToHome);
            // The rules panel's only button closes it.
            ButtonTo("BtnClose", rules.transform, manager.HideRulesPanel);

            // the envelopes: the count left, and the panel that shows the sticker won
            list.mMainEventMenu = home.gameObject;
            list.mOpenLixiMenu = open.gameObject;
            // Text of the envelope list, which the overview above calls the count left.
            list.mText = UI("Text", list.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            ButtonTo("BtnBack", list.transform, list.OnlickBack);
            ButtonTo("BtnLixi", list.transform, list.OnClickLixi);
            open.mListStickerMenu = list.gameObject;
            // The sticker image and the effect start hidden inside the open-envelope menu, which
            // shows the sticker won.
            open.mStickerImage = Hidden(UI("StickerImage", open.transform, typeof(Image)));
            open.mEffectObj = Hidden(UI("Effect", open.transform));
            open.mLixiAnim = UI("LixiAnim", open.transform, typeof(Image));

            // the collection board: one draggable sticker per event id
            Set(stickers, "stickerNumber", UI("Count", stickers.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(stickers, "fxSource", stickers.gameObject.AddComponent<AudioSource>());
            var board = UI("Board", stickers.transform);
            ((RectTransform)board.transform).sizeDelta = new Vector2(1600, 800);
            // One Tet2024StickerCtrl per event id, 19 in all, each named Sticker plus its id and
            // drawn with the tet_2025 sprite of that id, for example Sticker99 with tet_2025_99.
            Set(stickers, "items", tetIds.Select(id =>
            {
                var s = UI("Sticker" + id, board.transform, typeof(Image)).AddComponent<Tet2024StickerCtrl>();
                s.GetComponent<Image>().sprite = Sprite.Placeholder("tet_2025_" + id);
                Set(s, "stickerId", id);
                return s;
            }).ToList());
            ButtonTo("BtnBack", stickers.transform, stickers.OnClickBack);

            // the drag sticker of the older menus
            var pin = UI("PinPanel", stickers.transform);
            var target = UI("TargetSticker", pin.transform, typeof(Image)).AddComponent<TetStickerCtrl>();
            ((RectTransform)target.transform).anchoredPosition = new Vector2(300, 0);
            var sticker = UI("UnpinSticker", pin.transform, typeof(Image)).AddComponent<TetUnpinSticker>();
            ((RectTransform)sticker.transform).anchoredPosition = new Vector2(-300, 0);
            // The guiding image goes under the canvas rather than the pin panel, so hiding the pin
            // panel does not hide it.
            sticker.mGuildingObj = Hidden(UI("Guiding", canvas.transform, typeof(Image)));
            // The PointerDown entry discards its event data and calls the parameterless
            // OnPointerDown.
            var trigger = sticker.gameObject.AddComponent<EventTrigger>();
            var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
            down.callback.AddListener(_ => sticker.OnPointerDown());
            trigger.triggers.Add(down);
            // These three are hidden only after all their fields are set, which leaves the home
            // menu as the only menu visible at start.
            list.gameObject.SetActive(false);
            open.gameObject.SetActive(false);
            stickers.gameObject.SetActive(false);
        }
    }
}

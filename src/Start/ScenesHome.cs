/*
 * Builds the English and Math home scenes in code. Home puts its managers and panels on a canvas,
 * and templates under a "Prefabs" object that is made inactive first, so the objects under it do
 * not run their Awake or Start. Home and Math1 both call LineAlertBar. The bar's line template
 * lives under that inactive root; the bar is handed the template, its alert texts and an empty
 * list. Fields reached by name go through Set; public ones are assigned directly.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The English home: HomeManager and Loadding, the home panel (words learned, levels, sticker
        /// topics, the gift, the unit icons, the bonus, the footer banner, the line alerts) over the
        /// repeating background, the live class's lobby under the PopupRoot (as HomeLiveClass has it),
        /// the popup canvas with the Tet popup (hidden until the event shows it), and the lucky wheel
        /// popup that the gift instantiates.
        /// </summary>
        static void Home()
        {
            // Deactivated before anything is parented to it, so the line alert and wheel templates
            // stay dormant.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var home = new GameObject("HomeManager").AddComponent<HomeManager>();
            // Loadding shares HomeManager's object and receives the home panel and the bonus
            // below.
            var loadding = home.gameObject.AddComponent<Loadding>();

            var canvas = Canvas();
            var screen = canvas.AddComponent<FullScreen>();
            // FullScreen drives this canvas's own scaler.
            screen.scalers.Add(canvas.GetComponent<CanvasScaler>());
            // Canvas2 holds the Tet popup, apart from the main canvas.
            var canvas2 = new GameObject("Canvas2", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            home.canvas2 = canvas2;

            var panel = UI("PanelHome", canvas.transform);
            loadding.PanelHome = panel;
            home.txtWordLearned = UI("TxtWordLearned", panel.transform, typeof(Text)).GetComponent<Text>();
            home.txtLevelCurrent = UI("TxtLevelCurrent", panel.transform, typeof(Text)).GetComponent<Text>();
            home.txtLevels = UI("TxtLevels", panel.transform, typeof(Text)).GetComponent<Text>();
            home.txtStickerTopics = UI("TxtStickerTopics", panel.transform, typeof(Text)).GetComponent<Text>();
            ButtonTo("BtnGift", panel.transform, home.OnClickGiftHome);
            UI("PanelUnitIcons", panel.transform).AddComponent<PanelUnitIconsController>();
            loadding.homeBonus = UI("HomeBonus", panel.transform).AddComponent<HomeBonus>();
            // The bonus starts hidden.
            loadding.homeBonus.gameObject.SetActive(false);
            UI("BannerFooter", panel.transform).AddComponent<BannerFooter>();

            var scroll = UI("ScrollHorizontal", panel.transform).AddComponent<MyScrollRect>();
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(1000, 500);
            scroll.viewport = (RectTransform)scroll.transform;
            scroll.content = (RectTransform)UI("Content", scroll.transform).transform;
            scroll.content.sizeDelta = new Vector2(3000, 500);
            scroll.vertical = false;
            var background = new GameObject("Background", typeof(MeshRenderer)).AddComponent<BackGroundRepeat>();
            // The repeating background reads this scroll rect.
            background.scrollHorizontal = scroll;
            home.BGRepeat = background.gameObject;

            // The bar goes on the home panel and its line template under the inactive Prefabs
            // root.
            LineAlertBar(panel.transform, prefabs.transform);
            home.Bird = UI("Bird", canvas.transform, typeof(Image));
            home.Bird.SetActive(false);
            home.Loadding2 = UI("Loadding2", canvas.transform, typeof(Image));
            home.Loadding2.SetActive(false);
            home.PointCheckBot = UI("PointCheckBot", canvas.transform).transform;
            // 400 units below the canvas centre.
            home.PointCheckBot.localPosition = new Vector3(0, -400, 0);
            home.PointCheckRight = UI("PointCheckRight", canvas.transform).transform;
            // 1200 units right of the canvas centre.
            home.PointCheckRight.localPosition = new Vector3(1200, 0, 0);
            home.PanelThongBao = UI("PanelThongBao", canvas.transform, typeof(Image));
            // The connection-lost notice starts hidden.
            UI("Text", home.PanelThongBao.transform, typeof(Text)).GetComponent<Text>().text = "The connection was lost. Please check the network and try again.";
            home.PanelThongBao.SetActive(false);
            LiveClassLobby(canvas.transform);

            var tet = UI("TetEventPopupMenu", canvas2.transform).AddComponent<TetEventPopupMenu>();
            Set(tet, "title", UI("Title", tet.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            ButtonTo("BtnOpen", tet.transform, tet.OnOpenLixi);
            ButtonTo("BtnClose", tet.transform, tet.OnClose);
            // Hidden until the Tet event shows it.
            tet.gameObject.SetActive(false);

            // The lucky wheel popup (a prefab): its buttons are wired in the editor, so a copy is
            // driven with `call`.
            var wheel = UI("LuckyWheelPopup", prefabs.transform).AddComponent<LuckyWheelController>();
            // Built under the inactive root, so the wheel stays a template until it is
            // instantiated.
            Set(wheel, "wheelManager", Wheel(wheel.transform));
            foreach (var name in new[] { "rewardSucess", "spinEnd", "guiding", "effectSmoke", "effectConfeti" })
            {
                var part = UI(name, wheel.transform, typeof(Image));
                // Only effectSmoke also gets a ParticleSystem; every part is an image, starts
                // hidden and fills the wheel field of the same name.
                if (name == "effectSmoke") part.AddComponent<ParticleSystem>();
                part.SetActive(false);
                Set(wheel, name, part);
            }
            // HomeManager keeps the template; the gift button's handler instantiates it.
            home.popupLuckyWheel = wheel.gameObject;
        }

        /// <summary>A Math home with only the Math manager and the line alerts.</summary>
        static void Math1()
        {
            var canvas = Canvas();
            // The Math manager opens its popups on this canvas.
            new GameObject("MathManager").AddComponent<MathManager>().canvasPopup = canvas.transform;
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            // Math1 has no home panel, so the bar goes straight on the canvas.
            LineAlertBar(canvas.transform, prefabs.transform);
        }

        /// <summary>The line alert bar, with its configured texts, and the line prefab it copies.</summary>
        static void LineAlertBar(Transform parent, Transform prefabs)
        {
            var bar = UI("LineAlertBar", parent).AddComponent<LineAlertController>();
            var line = UI("LineAlert", prefabs).AddComponent<LineAlert>();
            var content = UI("Content", line.transform);
            // The text sits inside rectContent, which the line moves.
            Set(line, "rectContent", (RectTransform)content.transform);
            Set(line, "txtAlert", UI("Text", content.transform, typeof(Text)).GetComponent<Text>());
            // A float, since speedMove takes 100f.
            Set(line, "speedMove", 100f);
            Set(bar, "lineAlertPrefabs", line.gameObject);
            // The texts the bar shows; leading and trailing spaces are kept as they are.
            Set(bar, "dataAlerts", new List<string> { "New songs every week! ", " Learn with Mr.Pink today", "Pro: live lessons with a teacher" });
            // Starts empty.
            Set(bar, "alerts", new List<LineAlert>());
            ButtonTo("BtnClose", bar.transform, bar.OnClose);
            ButtonTo("BtnSeeMore", bar.transform, bar.OnClickSeeMore);
        }
    }
}

/*
 * Builds the live class's two screens in code: the lobby, whose numbered class buttons call its
 * controller, and the Game scene's hidden panel, whose LiveClassControler fields are filled with
 * new children, popups and prefabs. LiveClassPanel borrows the host's game root and second canvas
 * rather than making its own, so the host must have both before the panel is built. The prefabs
 * sit under one inactive holder. RankingPrefab and the three-argument Hidden fill parts of that
 * holder. Sibling order follows the order of the calls, so reordering them changes child indices.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The live class's lobby (LiveClassController under the PopupRoot): a button per class of
        /// the server's content opens it (the Game scene then plays it on top).
        /// </summary>
        static void HomeLiveClass() => LiveClassLobby(Canvas().transform);

        /// <summary>The PopupRoot with the live class's lobby, its class buttons and its upgrade banner.</summary>
        static void LiveClassLobby(Transform canvas)
        {
            // The PopupRoot tag must be defined in the project's tag list; assigning an unknown
            // tag throws at run time.
            var root = UI("PopupRoot", canvas);
            root.tag = "PopupRoot";
            var lobby = UI("LiveClass", root.transform).AddComponent<LiveClassController>();
            lobby.panelLobby = UI("Lobby", lobby.transform);
            // Class numbers start at 1: Class1 passes 1 and Class2 passes 2 to OnClickLiveClass.
            ButtonTo("Class1", lobby.panelLobby.transform, () => lobby.OnClickLiveClass(1));
            ButtonTo("Class2", lobby.panelLobby.transform, () => lobby.OnClickLiveClass(2));
            lobby.bannerUpgradeVIP = UI("BannerUpgradeVIP", lobby.transform, typeof(Image));
            // The banner is built and then hidden, so it starts off.
            lobby.bannerUpgradeVIP.SetActive(false);
        }

        /// <summary>
        /// The Game scene's live-class panel (inactive until the host shows it): the video prefab
        /// (0: the player, 1: the title button, 2: the thumbnail), the flowers button, the
        /// reactions, the game bar (two sliders), the ranking, offer and final prefabs, the popups
        /// and the referral objects. The class's games are the host's steps under its game root.
        /// </summary>
        static GameObject LiveClassPanel(StatusManagerWhilePlayingGame host)
        {
            // The controller goes on a child of the host, so the panel is destroyed together with
            // the host's object.
            var lc = UI("PanelLiveClass", host.transform).AddComponent<LiveClassControler>();
            var panel = lc.gameObject;
            // Hidden before any child is added; the children are built active but stay invisible
            // in the hierarchy until the panel itself is shown.
            panel.SetActive(false);
            // No games are built here: the controller gets the host's existing game root, so host
            // and panel share one set of game objects, and gameRoot and canvas_2 must already be
            // set on the host.
            lc.listGameObject = host.gameRoot.gameObject;
            lc.Canvas2 = host.canvas_2.gameObject;
            lc.VideoLiveClassParent = UI("VideoLiveClassParent", panel.transform);
            lc.ParentUI = UI("ParentUI", panel.transform);
            lc.AvataUser = UI("AvataUser", panel.transform, typeof(Image));
            lc.mLoadingTxt = UI("mLoadingTxt", panel.transform, typeof(TextMeshProUGUI));
            lc.mLoadingTxt.SetActive(false);
            lc.Progress = UI("Progress", panel.transform);
            // The two sliders are only children of Progress; no field keeps them, so they can only
            // be reached through Progress.
            UI("Slider0", lc.Progress.transform, typeof(Slider));
            UI("Slider1", lc.Progress.transform, typeof(Slider));
            lc.TopScore = UI("TopScore", panel.transform);
            lc.TopScore.SetActive(false);
            lc.ListImgTopScore = new Image[3];
            // Three images Top0 to Top2, one per top-score place, stored at indices 0 to 2.
            for (int i = 0; i < 3; i++) lc.ListImgTopScore[i] = UI("Top" + i, lc.TopScore.transform, typeof(Image)).GetComponent<Image>();
            lc.ImgLive = UI("ImgLive", panel.transform);
            lc.ImgLive.SetActive(false);
            lc.TitlePause = UI("TitlePause", panel.transform);
            lc.TextTitleLiveClass = UI("TextTitleLiveClass", lc.TitlePause.transform, typeof(Text)).GetComponent<Text>();
            ButtonTo("BtnTangHoa", panel.transform, lc.OnClickButtonTangHoa);
            // Set receives the member name as a string, so renaming btnBack or objReferCamera on
            // the controller must be matched here.
            Set(lc, "btnBack", ButtonTo("BtnBack", panel.transform, lc.OnClickBackLiveClass).gameObject);
            Set(lc, "objReferCamera", ButtonTo("BtnCamera", panel.transform, lc.OnTakeScreenshot).gameObject);
            lc.popupErrorInternet = UI("PopupErrorInternet", panel.transform);
            // Both error popups share one handler and are told apart by the argument: 0 for the
            // internet popup, 1 for the server popup.
            ButtonTo("BtnOk", lc.popupErrorInternet.transform, () => lc.OnClickErrorInternetPopup(0));
            lc.popupErrorInternet.SetActive(false);
            lc.mPopupFakeServerError = UI("PopupServerError", panel.transform);
            ButtonTo("BtnOk", lc.mPopupFakeServerError.transform, () => lc.OnClickErrorInternetPopup(1));
            lc.mPopupFakeServerError.SetActive(false);
            var referral = UI("Referral", panel.transform).AddComponent<ReferralSuggestController>();
            ButtonTo("BtnShare", referral.transform, referral.OnClickShare);
            ButtonTo("BtnLater", referral.transform, referral.OnClickLater);
            referral.gameObject.SetActive(false);
            Set(lc, "objReferral", referral.gameObject);
            // Each string is used twice, as the object's name and as the controller member it is
            // handed to, so the two must stay equal.
            foreach (var name in new[] { "objReferQR", "objReferLogo" })
            {
                var go = UI(name, panel.transform);
                go.SetActive(false);
                Set(lc, name, go);
            }

            // the prefabs, in an inactive holder
            var prefabs = UI("LiveClassPrefabs", panel.transform);
            // Deactivated before any prefab is added, so components added beneath get no Awake or
            // OnEnable while they stay in this holder.
            prefabs.SetActive(false);
            var video = UI("Video", prefabs.transform);
            // Creation order fixes the Video prefab's child indices: Player 0, BtnTitle 1,
            // Thumbnail 2; inserting a child before these shifts every index.
            var player = UI("Player", video.transform, typeof(VideoPlayer), typeof(RawImage));
            // The RawImage starts disabled, so the player's surface draws nothing until it is
            // enabled.
            player.GetComponent<RawImage>().enabled = false;
            UI("BtnTitle", video.transform, typeof(Image), typeof(Button));
            UI("Thumbnail", video.transform, typeof(Image));
            lc.Video = video;
            lc.ItemLike = UI("ItemLike", prefabs.transform);
            UI("Icon", lc.ItemLike.transform, typeof(Image));
            UI("Name", lc.ItemLike.transform, typeof(Text));
            lc.EffectHoa = UI("EffectHoa", prefabs.transform, typeof(Image));
            lc.panelVAS = UI("PanelVAS", prefabs.transform, typeof(PanelRegisterVAS));
            var final = UI("PanelFinalLiveClass", prefabs.transform).AddComponent<PanelFinalLiveClass>();
            // Makes Cup0, Cup1 and Cup2 under the final panel, all hidden.
            final.listCupFinal = Hidden(final.transform, "Cup", 3);
            lc.PanelFinalLiveClass = final.gameObject;
            lc.PanelXepHangPrefab = RankingPrefab(prefabs.transform);
            return panel;
        }

        /// <summary>
        /// Builds the ranking prefab in two hidden stages and returns its object for the panel's
        /// PanelXepHangPrefab: step1 holds ImgKhen with its three sprites and three stars, and
        /// step2 holds three avatars with their name texts.
        /// </summary>
        static GameObject RankingPrefab(Transform holder)
        {
            var ranking = UI("PanelXepHang", holder).AddComponent<PanelXepHangLiveClass>();
            ranking.step1 = UI("Step1", ranking.transform);
            ranking.step2 = UI("Step2", ranking.transform);
            ranking.ImgKhen = UI("ImgKhen", ranking.step1.transform, typeof(Image)).GetComponent<Image>();
            // The sprites are indexed 0 GoodJob, 1 Perfect, 2 Excellent, so picking one by index
            // follows this order.
            ranking.ListSpriteKhen = new[] { Sprite.Placeholder("GoodJob"), Sprite.Placeholder("Perfect"), Sprite.Placeholder("Excellent") };
            ranking.ListSao = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                ranking.ListSao[i] = UI("Star" + i, ranking.step1.transform);
                // Each star gets a hidden Lit child, so every star starts unlit.
                UI("Lit", ranking.ListSao[i].transform).SetActive(false);
            }
            ranking.ListImgAvata = new GameObject[3];
            ranking.listTextName = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                // Avatar i and Name i share an index, so ListImgAvata[i] and listTextName[i]
                // belong to the same place.
                ranking.ListImgAvata[i] = UI("Avatar" + i, ranking.step2.transform, typeof(Image));
                ranking.listTextName[i] = UI("Name" + i, ranking.step2.transform, typeof(Text)).GetComponent<Text>();
            }
            ranking.step1.SetActive(false);
            ranking.step2.SetActive(false);
            return ranking.gameObject;
        }

        /// <summary>
        /// Makes count hidden children named name plus their index, e.g. Cup0 to Cup2 for count 3;
        /// a count of 0 gives an empty array. It differs from the other Hidden overload only in its
        /// parameter list.
        /// </summary>
        static GameObject[] Hidden(Transform parent, string name, int count)
        {
            var list = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                list[i] = UI(name + i, parent);
                list[i].SetActive(false);
            }
            return list;
        }
    }
}

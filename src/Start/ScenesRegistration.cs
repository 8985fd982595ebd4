/*
 * Builds the registration screens in code on a canvas whose world points equal screen pixels, so
 * screen and world positions agree. MHBLNormalVer2 lays out a scrolling body of four sections
 * stacked SectionHeight apart. It ties three tabs to the first three section offsets, then adds
 * the keep-user popup and three forms, each hidden only after it is fully wired. Rect, Keypad,
 * Texts, Hidden and SuccessPopup are the small builders the forms reuse. MHBLBenefit builds the
 * Benefit panel with its own scroll, and BenefitPopupScene sets static state before building its
 * popup.
 */
using System;
using System.Collections.Generic;
using Benefit;
using MHBLNormalNew;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Valtalin.MHBLNormal;

namespace Start
{
    /// <summary>
    /// The registration scenes: the MHBL landing page with its forms and popups, the Benefit panel,
    /// and the two popups no scene of the build opens (the Math register popup over the Math
    /// sticker screen, the Benefit popup).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Height of each MHBL section. The body height, section offsets, tab scroll targets and
        /// form position all derive from it; for example, four sections make the body 3600 tall.
        /// </summary>
        const float SectionHeight = 900f;

        /// <summary>
        /// A canvas at the screen's centre, seen by an orthographic main camera one world unit a
        /// pixel, so its children's world points are screen points.
        /// </summary>
        static GameObject ScreenCanvas()
        {
            // Tagged MainCamera so Camera.main finds it, and named Main Camera, the name
            // MHBLNormalVer2 looks it up by.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.orthographic = true;
            // Half the screen height: a 1920-pixel screen gives size 960, so the camera sees 1920
            // world units top to bottom, one per pixel.
            camera.orthographicSize = Screen.height / 2f;
            // Centred on the screen, e.g. at (540, 960) for 1080×1920, so world (0, 0) is the
            // bottom-left pixel; z -10 puts the camera in front of the canvas at z 0.
            camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
            var canvas = Canvas();
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            return canvas;
        }

        /// <summary>
        /// Sets the pivot (top by default), the size and a vertical offset with x 0; with pivotY 1
        /// the y value is where the top edge sits. The cast throws InvalidCastException if the
        /// object has a plain Transform.
        /// </summary>
        static RectTransform Rect(GameObject go, float width, float height, float y, float pivotY = 1f)
        {
            var rt = (RectTransform)go.transform;
            rt.pivot = new Vector2(0.5f, pivotY);
            rt.sizeDelta = new Vector2(width, height);
            rt.anchoredPosition = new Vector2(0, y);
            return rt;
        }

        /// <summary>Keys 0-9 and a delete key, as the forms' keypads have them.</summary>
        static void Keypad(Transform parent, Action<int> choose, UnityEngine.Events.UnityAction delete)
        {
            for (int i = 0; i < 10; i++)
            {
                // Copied per iteration because the lambda captures it; capturing i itself would
                // make every key pass 10, the loop's final value.
                int n = i;
                ButtonTo("Key" + i, parent, () => choose(n));
            }
            // The delete key is created after Key0 to Key9, so it is the last child.
            ButtonTo("KeyDelete", parent, delete);
        }

        static List<Text> Texts(Transform parent, string prefix, int count)
        {
            var list = new List<Text>();
            // Makes prefix0 to prefix(count-1) in list order, e.g. Age0 to Age3 for count 4.
            for (int i = 0; i < count; i++) list.Add(UI(prefix + i, parent, typeof(Text)).GetComponent<Text>());
            return list;
        }

        /// <summary>The error and the input blocker of a form, hidden until the form shows them.</summary>
        static GameObject Hidden(string name, Transform parent)
        {
            var go = UI(name, parent);
            go.SetActive(false);
            return go;
        }

        static MHBLSuccessController SuccessPopup(Transform parent)
        {
            // Each form gets its own hidden success popup under it, with close and CTA buttons.
            var popup = UI("PopupSuccess", parent).AddComponent<MHBLSuccessController>();
            ButtonTo("BtnClose", popup.transform, popup.OnClose);
            ButtonTo("BtnCTA", popup.transform, popup.TrackingCTA);
            popup.gameObject.SetActive(false);
            return popup;
        }

        static void MHBLNormalVer2()
        {
            var canvas = ScreenCanvas();
            var page = UI("MHBL", canvas.transform, typeof(MHBLSafeArea)).AddComponent<MHBLNormalVerion2Controller>();
            page._positionTab = 300;
            page._positionIgnoreVisible = 100;

            // The page scrolls in a viewport below a 100 px header; the body's Y is how far it is
            // scrolled. Sections are a little narrower than the screen, inside its margins.
            var scroll = UI("Scroll", page.transform).AddComponent<ScrollRect>();
            scroll.horizontal = false;
            // Full width and 100 shorter than the screen, with its top at Screen.height/2 - 100
            // from the centre: on a 1920 screen, height 1820 with the top at 860, which is 100
            // below the screen's top at 960.
            var viewport = Rect(UI("Viewport", scroll.transform), Screen.width, Screen.height - 100, Screen.height / 2f - 100);
            // The body is 120 narrower than the screen, four sections tall (3600), with its top at
            // the viewport's top.
            var body = Rect(UI("Body", viewport), Screen.width - 120, SectionHeight * 4, 0);
            scroll.viewport = viewport;
            scroll.content = body;
            Set(page, "scrollRect", scroll);
            Set(page, "rectTransform", body);
            Set(page, "_transBody", body);

            // Sections top to bottom: the banner slides, the register form, two of information; each
            // selects its tab when it is fully on screen.
            var sessions = new[] { MHBLClass.MHBL2_CTA_FOOTER_SESSION.CTA_Footer_Section3, MHBLClass.MHBL2_CTA_FOOTER_SESSION.CTA_Form1, MHBLClass.MHBL2_CTA_FOOTER_SESSION.CTA_Footer_Section4, MHBLClass.MHBL2_CTA_FOOTER_SESSION.CTA_Footer_Section5 };
            var names = new[] { "Banner", "Form", "Teachers", "Lessons" };
            var sections = new List<GameObject>();
            for (int i = 0; i < names.Length; i++)
            {
                var section = UI(names[i], body);
                var visible = section.AddComponent<MHBLVisibleCamera>();
                // Sections 0, 1, 2, 3 get tabs 0, 1, 2, 2, so the third tab covers both
                // information sections.
                visible._idTab = Math.Min(i, 2);
                visible.typeSession = sessions[i];
                // Found by the name ScreenCanvas gave it; GameObject.Find sees only active objects
                // and returns null otherwise, and GetComponent on null would throw.
                Set(visible, "mainCam", GameObject.Find("Main Camera").GetComponent<Camera>());
                // Section i is 900 tall with its top at -900·i, i.e. 0, -900, -1800 and -2700, so
                // the last one ends at -3600, the body's bottom.
                Set(visible, "myRectTransform", Rect(section, Screen.width - 120, SectionHeight, -SectionHeight * i));
                sections.Add(section);
            }

            // The banner section is its own horizontal scroller: vertical scrolling off, its own
            // rect as viewport and Slides as content.
            var snap = sections[0].AddComponent<HorizontalScrollSnap>();
            var slideScroll = sections[0].AddComponent<ScrollRect>();
            slideScroll.vertical = false;
            slideScroll.viewport = (RectTransform)sections[0].transform;
            slideScroll.content = (RectTransform)UI("Slides", sections[0].transform).transform;
            // Three slides; the three dots below match them one to one.
            for (int i = 0; i < 3; i++) UI("Slide" + i, slideScroll.content, typeof(Image));
            var slide = sections[0].AddComponent<MHBLSlideController>();
            slide.typeMHBLSwipe = MHBLClass.MHBL2_SWIPE.BannerSlide_Swipe;
            slide.timeSwipe = 3;
            Set(slide, "horizontalScroll", snap);
            var dots = new List<Image>();
            for (int i = 0; i < 3; i++) dots.Add(UI("Dot" + i, sections[0].transform, typeof(Image)).GetComponent<Image>());
            Set(slide, "pointPaginations", dots);
            // Every page change calls SwipeTime; the page index the event passes is ignored.
            snap.OnSelectionPageChangedEvent.AddListener(_ => slide.SwipeTime());
            Set(slide, "btnNext", ButtonTo("BtnNext", sections[0].transform, slide.OnNextPage).gameObject);
            Set(slide, "btnPreview", ButtonTo("BtnPreview", sections[0].transform, slide.OnPreviewPage).gameObject);

            var form = sections[1].AddComponent<MHBLFormRegisterController>();
            Set(form, "body", body);
            // 900 is the form section's top offset below the body's top, the same value the second
            // tab scrolls to.
            Set(form, "positionForm", SectionHeight);
            Set(page, "formRegister", form);
            ButtonTo("BtnRegister", sections[1].transform, form.OnRegister);

            var tabs = new List<MHBLTab>();
            var panelTab = UI("Tabs", page.transform);
            for (int i = 0; i < 3; i++)
            {
                var tab = UI("Tab" + i, panelTab.transform, typeof(Image), typeof(Button)).AddComponent<MHBLTab>();
                // The cast needs MHBL2_TAB values 0, 1 and 2 in the same order as the tabs.
                tab.tab = (MHBLClass.MHBL2_TAB)i;
                Set(tab, "_idTab", i);
                // Tab i scrolls to 900·i, i.e. 0, 900 and 1800, the tops of the first three
                // sections.
                Set(tab, "_positionToScroll", SectionHeight * i);
                // Orange marks the selected tab and grey the others.
                Set(tab, "colorSelected", new Color32(255, 120, 0, 255));
                Set(tab, "colorUnSelected", new Color32(120, 120, 120, 255));
                tab.GetComponent<Button>().onClick.AddListener(tab.OnClickTab);
                tabs.Add(tab);
            }
            Set(page, "tabs", tabs);
            Set(page, "panelTab", panelTab);
            var footer = UI("Footer", page.transform);
            // The footer's register button passes true to OnClickBottom.
            ButtonTo("BtnRegister", footer.transform, () => page.OnClickBottom(true));
            Set(page, "panelFooter", footer);
            ButtonTo("BtnBack", page.transform, page.OnClickQuit);
            ButtonTo("BtnHeader", page.transform, page.OnClickHeader);

            var keepUser = UI("KeepUser", page.transform).AddComponent<MHBLKeepUser>();
            // The keep-user popup stays active while it is wired and is hidden at the end together
            // with the forms.
            ButtonTo("BtnRegister", keepUser.transform, keepUser.OnClickRegister);
            ButtonTo("BtnClose", keepUser.transform, keepUser.OnClose);
            Set(page, "panelKeepUser", keepUser.gameObject);

            var form2 = UI("Form2", page.transform).AddComponent<MHBLForm2Controller>();
            ButtonTo("BtnParent", form2.transform, form2.ChooseParent);
            ButtonTo("BtnStudent", form2.transform, form2.ChooseStudent);
            ButtonTo("BtnClose", form2.transform, form2.OnClose);
            Set(page, "panelForm2", form2.gameObject);

            // Form 2, version 1: who uses the app, then the birth year on the keypad, then confirm.
            var form2Ver1 = UI("Form2Ver1", page.transform).AddComponent<MHBLForm2ControllerVer1>();
            // Form2Ver1 has three stages, TypeUser, ParentAge with the keypad and AgeConfirm, each
            // handed to the form by member name further down.
            var typeUser = UI("TypeUser", form2Ver1.transform);
            ButtonTo("BtnParent", typeUser.transform, form2Ver1.ChooseParent);
            ButtonTo("BtnStudent", typeUser.transform, form2Ver1.ChooseStudent);
            // There are two close buttons: CloseForm at the first stage and CloseFormV2HasLogEvent
            // at the age stage.
            ButtonTo("BtnClose", typeUser.transform, form2Ver1.CloseForm);
            var parentAge = UI("ParentAge", form2Ver1.transform);
            Keypad(parentAge.transform, form2Ver1.ChooseNumber, form2Ver1.DeleteNumber);
            ButtonTo("BtnBack", parentAge.transform, form2Ver1.BackToTypeUser);
            ButtonTo("BtnClose", parentAge.transform, form2Ver1.CloseFormV2HasLogEvent);
            // Four Age texts, one per digit entered on the keypad.
            Set(form2Ver1, "textAges", Texts(parentAge.transform, "Age", 4));
            var ageConfirm = UI("AgeConfirm", form2Ver1.transform);
            ButtonTo("BtnConfirm", ageConfirm.transform, form2Ver1.ConfirmAge);
            ButtonTo("BtnChange", ageConfirm.transform, form2Ver1.ChangeAge);
            Set(form2Ver1, "TypeUser", typeUser);
            Set(form2Ver1, "ParentAge", parentAge);
            Set(form2Ver1, "AgeConfirm", ageConfirm);
            Set(form2Ver1, "textAgeConfirm", UI("Text", ageConfirm.transform, typeof(Text)).GetComponent<Text>());
            // Error is a hidden child whose TextMeshProUGUI child becomes _txtError, so the text
            // shows only when Error does.
            var error = Hidden("Error", form2Ver1.transform);
            Set(form2Ver1, "Error", error);
            Set(form2Ver1, "BlockInput", Hidden("BlockInput", form2Ver1.transform));
            Set(form2Ver1, "_txtError", UI("Text", error.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(form2Ver1, "PopupSuccess", SuccessPopup(form2Ver1.transform).gameObject);
            Set(page, "panelForm2Ver1", form2Ver1.gameObject);

            // Form 3: the parent's birth year, checked against the warning and verify ranges.
            var form3 = UI("Form3", page.transform).AddComponent<MHBLForm3Controller>();
            var parentAge3 = UI("ParentAge", form3.transform);
            Keypad(parentAge3.transform, form3.ChooseNumber, form3.DeleteNumber);
            // Form3 stores its back button as a field as well as wiring its click.
            Set(form3, "BtnBack", ButtonTo("BtnBack", parentAge3.transform, form3.OnBackInputAge).gameObject);
            ButtonTo("BtnClose", parentAge3.transform, form3.OnClose);
            Set(form3, "textAges", Texts(parentAge3.transform, "Age", 4));
            var ageConfirm3 = UI("AgeConfirm", form3.transform);
            ButtonTo("BtnConfirm", ageConfirm3.transform, form3.OnConfirmAge);
            ButtonTo("BtnCancel", ageConfirm3.transform, form3.OnCancelConfirmAge);
            ButtonTo("BtnBack", ageConfirm3.transform, form3.OnBackConfirmAge);
            // A second Age0 to Age3 set under AgeConfirm; the names repeat only across different
            // parents.
            Set(form3, "textAgesConfirm", Texts(ageConfirm3.transform, "Age", 4));
            Set(form3, "ParentAge", parentAge3);
            Set(form3, "AgeConfirm", ageConfirm3);
            Set(form3, "PopupSuccess", SuccessPopup(form3.transform).gameObject);
            Set(form3, "Error", Hidden("Error", form3.transform));
            Set(form3, "BlockInput", Hidden("BlockInput", form3.transform));
            Set(page, "panelForm3", form3.gameObject);

            // Hidden last, after every field is set, so all four start closed with their
            // references already in place.
            keepUser.gameObject.SetActive(false);
            form2.gameObject.SetActive(false);
            form2Ver1.gameObject.SetActive(false);
            form3.gameObject.SetActive(false);
        }

        static void MHBLBenefit()
        {
            var canvas = ScreenCanvas();
            // FullScreen's list gets the canvas's CanvasScaler, so the canvas must carry one.
            var screen = canvas.AddComponent<FullScreen>();
            screen.scalers.Add(canvas.GetComponent<CanvasScaler>());
            var panel = UI("BenefitPanel", canvas.transform).AddComponent<BenefitRegisterPanelCtrl>();
            var scroll = UI("Scroll", panel.transform).AddComponent<MyScrollRect>();
            panel.scrollRect = scroll;
            panel.mScrollRect = scroll.gameObject;
            // Main is one screen wide and 3000 tall, with its top at y 0 inside the scroll.
            panel.transMain = Rect(UI("Main", scroll.transform), Screen.width, 3000, 0);
            panel.mBodyDefault = UI("Body", panel.transMain, typeof(Image));
            // The register button scrolls the panel to the bottom, while the focus-form button
            // calls SetBodyRegister(true).
            ButtonTo("BtnRegister", panel.mBodyDefault.transform, () => panel.OnScrollToBottom());
            ButtonTo("BtnFocusForm", panel.mBodyDefault.transform, () => panel.SetBodyRegister(true));
            ButtonTo("BtnQuit", panel.transform, panel.OnQuit);
            var keepUser = UI("KeepUserPopup", panel.transform).AddComponent<BenefitKeepUserPopupCtrl>();
            ButtonTo("BtnRegister", keepUser.transform, keepUser.OnClickRegister);
            ButtonTo("BtnQuit", keepUser.transform, keepUser.OnClickQuit);
            // The panel keeps both popups as objects; only the success popup starts hidden.
            panel.mKeepUserPopup = keepUser.gameObject;
            panel.mSucessPopup = UI("SuccessPopup", panel.transform);
            panel.mSucessPopup.SetActive(false);
        }

        /// <summary>The Benefit popup as the categories screen opens it: its source set first.</summary>
        static void BenefitPopupScene()
        {
            // A static field set before the popup's component is added, so it already holds
            // Categories when the popup starts and keeps that value after this scene.
            BenefitClass.source = BenefitClass.BENEFIT_SOUCRE.Categories;
            var canvas = ScreenCanvas();
            var popup = UI("BenefitPopup", canvas.transform).AddComponent<BenefitPopupController>();
            ButtonTo("BtnRegister", popup.transform, popup.OnRegister);
            ButtonTo("BtnClose", popup.transform, popup.OnClose);
        }
    }
}

// Stand-in for Unity's UI (Canvas, CanvasGroup, RectTransformUtility and UnityEngine.UI): plain
// components that keep their state; layout groups, fitters and scroll rects work, nothing is drawn.
// UI screen coordinates are the world coordinates of a canvas at the origin (camera null).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStub;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress, NintendoNetworkAccount, Social, Search, DecimalPad, OneTimeCode }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; } = 16;
        /// <summary>
        /// No OS font is loaded; the result is only a Font carrying the given name and size.
        /// </summary>
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        float scale = 1f;
        public Canvas() { UITick.Add(this); }

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int targetDisplay { get; set; }
        public bool pixelPerfect { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool isRootCanvas => ParentCanvas() == null;
        public Canvas rootCanvas
        {
            get
            {
                var c = this;
                for (var p = ParentCanvas(); p != null; p = p.ParentCanvas()) c = p;
                return c;
            }
        }
        /// <summary>A nested canvas has its root's; a screen-space root with an enabled CanvasScaler has the scaler's.</summary>
        public float scaleFactor
        {
            get
            {
                var root = rootCanvas;
                if (root != this) return root.scaleFactor;
                if (renderMode != RenderMode.WorldSpace && gameObject != null)
                {
                    var scaler = GetComponent<CanvasScaler>();
                    if (scaler != null && scaler.enabled) return scaler.Scale();
                }
                return scale;
            }
            set => scale = value;
        }

        /// <summary>Runs the pending layout now (what the stand-in does every frame).</summary>
        public static void ForceUpdateCanvases() => UITick.Run(false);

        Canvas ParentCanvas()
        {
            for (var t = transform?.parent; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) return c;
            }
            return null;
        }

        void Awake() => Drive();

        // A screen-space root canvas covers the screen: its size is the screen's over the scale factor.
        internal void Drive()
        {
            if (renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt) || !isRootCanvas) return;
            float s = scaleFactor;
            if (s <= 0) s = 1;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            // Only the size and scale are driven here, and the position is left as it is; Unity
            // also centres a screen-space root canvas on the screen, and for ScreenSpaceCamera
            // places it planeDistance in front of worldCamera, which this code never reads.
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.localScale = new Vector3(s, s, s);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float a = 1f;
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;
        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public Color GetColor() => color;
        public void SetColor(Color c) => color = c;
        public float GetAlpha() => color.a;
        public void SetAlpha(float alpha) => color.a = alpha;
        public void Clear() { }
    }

    /// <summary>With a null camera (overlay canvas) a screen point is the world point (x, y) in the
    /// rect's plane; with a camera, the camera's own mapping.</summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // With a camera the point is taken at depth 0 and then moved to the rect's z, not
            // found by casting a ray onto the rect's plane as Unity does; this always returns
            // true, whereas Unity returns false when the ray misses that plane.
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            worldPoint.z = rect.position.z;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p) && rect.rect.Contains(p);
    }
}

namespace UnityEngine.UI
{
    // ---- the per-frame work of the UI: canvas sizes, layout, scroll rects (after Update) ----
    internal static class UITick
    {
        static readonly List<Component> items = new List<Component>();
        static readonly HashSet<RectTransform> marked = new HashSet<RectTransform>();

        internal static void Add(Component c)
        {
            items.Add(c);
            Player.OnUpdate -= Frame;
            Player.OnUpdate += Frame;
        }

        static void Frame() => Run(true);

        static List<Component> Live()
        {
            items.RemoveAll(c => c.destroyed);
            return items.Where(c => c.gameObject != null && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)).ToList();
        }

        internal static void Run(bool scroll)
        {
            var live = Live();
            foreach (var c in live.OfType<Canvas>()) c.Drive();
            var roots = marked.Where(r => r != null).ToList();
            marked.Clear();
            Layout(live, d => roots.Any(r => d.transform.IsChildOf(r)));
            if (scroll) foreach (var s in live.OfType<ScrollRect>()) if (!s.destroyed) s.Tick();
        }

        internal static void Mark(RectTransform rect)
        {
            // The layout root: the topmost ancestor in an unbroken chain of layout groups.
            var root = rect;
            for (var t = rect?.parent as RectTransform; t != null && t.GetComponent<LayoutGroup>() != null; t = t.parent as RectTransform) root = t;
            if (root != null) marked.Add(root);
        }

        internal static void Rebuild(RectTransform root) => Layout(Live().Where(c => c.transform.IsChildOf(root)).ToList(), d => true);

        static void Layout(List<Component> live, Func<Component, bool> force)
        {
            var drivers = live.Where(c => c is ILayoutDriver)
                .OrderBy(c => Depth(c.transform)).ThenBy(c => c is LayoutGroup ? 1 : 0).ToList();
            foreach (var d in drivers) if (!d.destroyed) ((ILayoutDriver)d).Layout(force(d));
        }

        static int Depth(Transform t) { int n = 0; for (var p = t.parent; p != null; p = p.parent) n++; return n; }
    }

    internal interface ILayoutDriver { void Layout(bool force); }

    // The layout sizes of an element (min, preferred, flexible), as the layout groups read them.
    internal static class LayoutSizes
    {
        static LayoutElement Element(RectTransform rt)
        {
            var e = rt.GetComponent<LayoutElement>();
            return e != null && e.enabled ? e : null;
        }
        static LayoutGroup Group(RectTransform rt)
        {
            var g = rt.GetComponent<LayoutGroup>();
            return g != null && g.enabled ? g : null;
        }
        internal static bool Ignored(RectTransform rt) => Element(rt)?.ignoreLayout == true;

        internal static float Min(RectTransform rt, int axis)
        {
            var e = Element(rt);
            float v = e == null ? -1 : axis == 0 ? e.minWidth : e.minHeight;
            if (v >= 0) return v;
            var g = Group(rt);
            return g != null ? g.Sizes(axis).x : 0f;
        }

        /// <summary>
        /// Components are tried in a fixed order and the first answer wins, and the result is not
        /// raised to the min size; Unity takes the largest preferred value among the components of
        /// highest priority and never returns less than the min size.
        /// </summary>
        internal static float Preferred(RectTransform rt, int axis)
        {
            var e = Element(rt);
            float v = e == null ? -1 : axis == 0 ? e.preferredWidth : e.preferredHeight;
            if (v >= 0) return v;
            var g = Group(rt);
            if (g != null) return g.Sizes(axis).y;
            var text = rt.GetComponent<Text>();
            if (text != null && text.enabled) return axis == 0 ? text.preferredWidth : text.preferredHeight;
            var tmp = rt.GetComponent<TMPro.TMP_Text>();
            if (tmp != null && tmp.enabled) return axis == 0 ? tmp.preferredWidth : tmp.preferredHeight;
            var image = rt.GetComponent<Image>();
            if (image != null && image.enabled) return axis == 0 ? image.preferredWidth : image.preferredHeight;
            var raw = rt.GetComponent<RawImage>();
            if (raw != null && raw.enabled && raw.texture != null) return axis == 0 ? raw.texture.width : raw.texture.height;
            return Min(rt, axis);
        }

        internal static float Flexible(RectTransform rt, int axis)
        {
            var e = Element(rt);
            float v = e == null ? -1 : axis == 0 ? e.flexibleWidth : e.flexibleHeight;
            if (v >= 0) return v;
            var g = Group(rt);
            return g != null ? g.Sizes(axis).z : 0f;
        }

        internal static float Of(Vector2 v, int axis) => axis == 0 ? v.x : v.y;

        /// <summary>Puts a driven child at an offset from the parent's top-left corner, with that size.</summary>
        internal static void Place(RectTransform parent, RectTransform child, Vector2 fromTopLeft, Vector2 size)
        {
            var pr = parent.rect;
            child.anchorMin = new Vector2(0, 1);
            child.anchorMax = new Vector2(0, 1);
            child.sizeDelta = size;
            child.anchoredPosition = new Vector2(pr.xMin + fromTopLeft.x + child.pivot.x * size.x, pr.yMax - fromTopLeft.y - (1 - child.pivot.y) * size.y);
        }

        // A plain text measure: half the font size a character, 1.15 times it a line.
        internal static Vector2 Measure(string text, float fontSize, float lineSpacing, bool richText, float wrapWidth)
        {
            if (string.IsNullOrEmpty(text)) return Vector2.zero;
            if (richText) text = Regex.Replace(text, "<[^<>]*>", "");
            float charW = fontSize * 0.5f;
            int perLine = wrapWidth > 0 && charW > 0 ? Math.Max(1, (int)(wrapWidth / charW)) : int.MaxValue;
            int widest = 0, lines = 0;
            foreach (var line in text.Split('\n'))
            {
                widest = Math.Max(widest, Math.Min(line.Length, perLine));
                lines += line.Length == 0 ? 1 : (line.Length + perLine - 1) / perLine;
            }
            return new Vector2(widest * charW, lines * fontSize * 1.15f * lineSpacing);
        }
    }

    // ---- graphics ----
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMat;
        static readonly Dictionary<Graphic, Action> fades = new Dictionary<Graphic, Action>();
        Color col = Color.white;
        Material mat;
        bool raycast = true;

        public static Material defaultGraphicMaterial => defaultMat ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
        public virtual Color color { get => col; set => col = value; }
        public virtual bool raycastTarget { get => raycast; set => raycast = value; }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => mat != null ? mat : defaultMaterial; set => mat = value; }
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        /// <summary>Tweens the CanvasRenderer's color (not Graphic.color) over game time, as Unity does.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            var cr = canvasRenderer;
            if (fades.TryGetValue(this, out var old)) { Player.OnUpdate -= old; fades.Remove(this); }
            var from = cr.GetColor();
            var to = new Color(useRGB ? targetColor.r : from.r, useRGB ? targetColor.g : from.g, useRGB ? targetColor.b : from.b, useAlpha ? targetColor.a : from.a);
            if (duration <= 0 || !isActiveAndEnabled) { cr.SetColor(to); return; }
            float t = 0;
            Action tick = null;
            tick = () =>
            {
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (this != null) cr.SetColor(Color.Lerp(from, to, t / duration));
                if (t >= duration || this == null) { Player.OnUpdate -= tick; fades.Remove(this); }
            };
            fades[this] = tick;
            Player.OnUpdate += tick;
        }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => CrossFadeColor(new Color(1, 1, 1, alpha), duration, ignoreTimeScale, true, false);
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        Sprite spr, overrideSpr;
        float fill = 1f;
        public Sprite sprite { get => spr; set => spr = value; }
        public Sprite overrideSprite { get => overrideSpr != null ? overrideSpr : spr; set => overrideSpr = value; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
        public float pixelsPerUnit
        {
            get
            {
                float spritePpu = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
                float refPpu = canvas != null ? canvas.referencePixelsPerUnit : 100f;
                return spritePpu / refPpu * pixelsPerUnitMultiplier;
            }
        }
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
        public virtual float preferredWidth => overrideSprite == null ? 0 : overrideSprite.rect.width / pixelsPerUnit;
        public virtual float preferredHeight => overrideSprite == null ? 0 : overrideSprite.rect.height / pixelsPerUnit;

        /// <summary>Sets the RectTransform to the sprite's size (anchors collapsed to anchorMin).</summary>
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            var rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => texture;
        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (texture == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string txt = "";
        public virtual string text { get => txt; set => txt = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool supportRichText { get; set; } = true;
        /// <summary>
        /// The best-fit settings are only stored: the measured size always uses fontSize, whereas
        /// Unity resizes the font between the two limits to fit the rect.
        /// </summary>
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;
        public bool alignByGeometry { get; set; }
        public override Texture mainTexture => null;
        public virtual float preferredWidth => LayoutSizes.Measure(txt, fontSize, lineSpacing, supportRichText, 0).x;
        public virtual float preferredHeight => LayoutSizes.Measure(txt, fontSize, lineSpacing, supportRichText,
            horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0).y;
    }

    // ---- selectables ----
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(245 / 255f, 245 / 255f, 245 / 255f, 1f),
            pressedColor = new Color(200 / 255f, 200 / 255f, 200 / 255f, 1f),
            selectedColor = new Color(245 / 255f, 245 / 255f, 245 / 255f, 1f),
            disabledColor = new Color(200 / 255f, 200 / 255f, 200 / 255f, 128 / 255f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f,
        };
    }

    public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public bool wrapAround;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        bool interact = true;
        public bool interactable
        {
            get => interact;
            set
            {
                if (interact == value) return;
                interact = value;
                Tint();
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject && !es.alreadySelecting) es.SetSelectedGameObject(null);
            }
        }
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        /// <summary>Its own flag, and no enabled CanvasGroup above it (up to one ignoring its parents) that is not interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!interact) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        void Tint()
        {
            // Only ColorTint does anything here, so SpriteSwap and Animation change nothing,
            // unlike Unity; the tint is also set at once rather than over colors.fadeDuration, and
            // only when interactable changes.
            if (transition != Transition.ColorTint || targetGraphic == null) return;
            var c = colors;
            targetGraphic.CrossFadeColor((IsInteractable() ? c.normalColor : c.disabledColor) * c.colorMultiplier, 0f, true, true);
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            var es = EventSystem.current;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject, eventData);
        }
        /// <summary>
        /// These handlers keep no hover, press or selection state, so the highlighted, pressed and
        /// selected colors are never applied; Unity tracks that state and tints to match.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }

        /// <summary>What a click does: invokes onClick when the button is active, enabled and interactable.</summary>
        internal bool Press()
        {
            if (!IsActive() || !IsInteractable()) return false;
            clicked.Invoke();
            return true;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        ToggleGroup grp;
        ToggleEvent changed = new ToggleEvent();
        public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;
        public Graphic graphic { get; set; }
        public ToggleEvent onValueChanged { get => changed; set => changed = value; }
        public ToggleGroup group
        {
            get => grp;
            set
            {
                if (grp == value) return;
                grp?.UnregisterToggle(this);
                grp = value;
                if (grp == null) return;
                grp.RegisterToggle(this);
                if (on && IsActive() && grp.isActiveAndEnabled) grp.NotifyToggleOn(this);
            }
        }
        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (on == value) return;
            bool grouped = grp != null && grp.isActiveAndEnabled && IsActive();
            // In a group that does not allow switching off, the last toggle on stays on.
            if (!value && grouped && !grp.allowSwitchOff && !grp.ActiveToggles().Any(t => t != this)) return;
            on = value;
            if (on && grouped) grp.NotifyToggleOn(this, notify);
            if (graphic != null) graphic.CrossFadeAlpha(on ? 1f : 0f, toggleTransition == ToggleTransition.None ? 0f : 0.1f, true);
            if (notify) changed.Invoke(on);
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) InternalToggle();
        }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    [RequireComponent(typeof(RectTransform))]
    public class ToggleGroup : UIBehaviour
    {
        List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (!toggles.Contains(toggle)) throw new ArgumentException($"Toggle {toggle} is not part of ToggleGroup {this}");
            foreach (var t in toggles.ToArray())
                if (t != toggle && t != null)
                {
                    if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
                }
        }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);
        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public bool AnyTogglesOn() => toggles.Any(t => t != null && t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t != null && t.isOn).ToList();
        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in toggles.ToArray())
                if (t != null) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
            allowSwitchOff = old;
        }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float min, max = 1f, val;
        bool whole;
        SliderEvent changed = new SliderEvent();
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public float minValue { get => min; set { if (min == value) return; min = value; Set(val, true); UpdateVisuals(); } }
        public float maxValue { get => max; set { if (max == value) return; max = value; Set(val, true); UpdateVisuals(); } }
        public bool wholeNumbers { get => whole; set { if (whole == value) return; whole = value; Set(val, true); UpdateVisuals(); } }
        public virtual float value { get => whole ? Mathf.Round(val) : val; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(min, max) ? 0f : Mathf.InverseLerp(min, max, value);
            set => this.value = Mathf.Lerp(min, max, value);
        }
        public SliderEvent onValueChanged { get => changed; set => changed = value; }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Mathf.Clamp(input, min, max);
            if (whole) v = Mathf.Round(v);
            if (val == v) return;
            val = v;
            UpdateVisuals();
            if (sendCallback) changed.Invoke(v);
        }

        int Axis => direction == Direction.LeftToRight || direction == Direction.RightToLeft ? 0 : 1;
        bool Reverse => direction == Direction.RightToLeft || direction == Direction.TopToBottom;

        void UpdateVisuals()
        {
            float n = normalizedValue;
            int axis = Axis;
            if (fillRect != null)
            {
                var img = fillRect.GetComponent<Image>();
                if (img != null && img.type == Image.Type.Filled) img.fillAmount = n;
                else
                {
                    // The cross axis keeps the anchors it already has, whereas Unity sets them to
                    // 0 and 1 so the fill and the handle span the whole area across.
                    Vector2 a = fillRect.anchorMin, b = fillRect.anchorMax;
                    a[axis] = Reverse ? 1 - n : 0;
                    b[axis] = Reverse ? 1 : n;
                    fillRect.anchorMin = a; fillRect.anchorMax = b;
                }
            }
            if (handleRect != null)
            {
                Vector2 a = handleRect.anchorMin, b = handleRect.anchorMax;
                a[axis] = b[axis] = Reverse ? 1 - n : n;
                handleRect.anchorMin = a; handleRect.anchorMax = b;
            }
        }

        // The pointer's place along the slider's area sets the value.
        void UpdateDrag(PointerEventData e)
        {
            var area = (handleRect?.parent ?? fillRect?.parent) as RectTransform ?? rectTransform;
            if (area == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(area, e.position, e.pressEventCamera, out var local)) return;
            var r = area.rect;
            float size = LayoutSizes.Of(r.size, Axis);
            if (size <= 0) return;
            // A press on the handle also moves the value to the pointer; Unity keeps the pointer's
            // offset inside the handle, so the handle does not jump.
            float n = Mathf.Clamp01((LayoutSizes.Of(local, Axis) - LayoutSizes.Of(r.position, Axis)) / size);
            normalizedValue = Reverse ? 1 - n : n;
        }
        RectTransform rectTransform => transform as RectTransform;

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            UpdateDrag(eventData);
        }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    /// <summary>
    /// The handle's anchors are never moved when value or size change, and a press on the track
    /// outside the handle does nothing; Unity places the handle from both and steps the value
    /// towards a press outside it.
    /// </summary>
    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        float val, sz = 0.2f;
        int steps;
        ScrollEvent changed = new ScrollEvent();
        Vector2 dragStart;
        float dragStartValue;
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public float value
        {
            get => steps > 1 ? Mathf.Round(val * (steps - 1)) / (steps - 1) : val;
            set => Set(value, true);
        }
        public float size { get => sz; set => sz = Mathf.Clamp01(value); }
        public int numberOfSteps { get => steps; set => steps = Mathf.Clamp(value, 0, 11); }
        public ScrollEvent onValueChanged { get => changed; set => changed = value; }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool notify)
        {
            float old = value;
            val = Mathf.Clamp01(input);
            if (old == value) return;
            if (notify) changed.Invoke(value);
        }

        int Axis => direction == Direction.LeftToRight || direction == Direction.RightToLeft ? 0 : 1;
        bool Reverse => direction == Direction.RightToLeft || direction == Direction.TopToBottom;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            dragStart = eventData.pressPosition;
            dragStartValue = value;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            var area = handleRect?.parent as RectTransform ?? transform as RectTransform;
            float room = LayoutSizes.Of(area.rect.size, Axis) * (1 - sz);
            if (room <= 0) return;
            float d = LayoutSizes.Of(eventData.position - dragStart, Axis) / room;
            Set(dragStartValue + (Reverse ? -d : d), true);
        }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        Scrollbar hBar, vBar;
        ScrollRectEvent changed = new ScrollRectEvent();
        Vector2 vel, pointerStart, contentStart, prevPos, prevContentSize, prevViewSize;
        bool dragging, hasPrev;

        public ScrollRect() { UITick.Add(this); }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar
        {
            get => hBar;
            set { hBar?.onValueChanged.RemoveListener(SetHorizontal); hBar = value; hBar?.onValueChanged.AddListener(SetHorizontal); }
        }
        public Scrollbar verticalScrollbar
        {
            get => vBar;
            set { vBar?.onValueChanged.RemoveListener(SetVertical); vBar = value; vBar?.onValueChanged.AddListener(SetVertical); }
        }
        public Vector2 velocity { get => vel; set => vel = value; }
        public ScrollRectEvent onValueChanged { get => changed; set => changed = value; }

        protected RectTransform viewRect => viewport != null ? viewport : transform as RectTransform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalizedPosition(value, 1); }
        void SetHorizontal(float v) => SetNormalizedPosition(v, 0);
        void SetVertical(float v) => SetNormalizedPosition(v, 1);

        public virtual void StopMovement() => vel = Vector2.zero;

        // Content and view bounds in the view's space.
        void Bounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax)
        {
            var view = viewRect;
            var r = view.rect;
            viewMin = r.min; viewMax = r.max;
            if (content == null) { contentMin = viewMin; contentMax = viewMax; return; }
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            contentMin = new Vector2(float.MaxValue, float.MaxValue);
            contentMax = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                Vector2 p = view.InverseTransformPoint(c);
                contentMin = Vector2.Min(contentMin, p);
                contentMax = Vector2.Max(contentMax, p);
            }
        }

        float GetNormalized(int axis)
        {
            Bounds(out var vMin, out var vMax, out var cMin, out var cMax);
            float cs = cMax[axis] - cMin[axis], vs = vMax[axis] - vMin[axis];
            if (cs <= vs || Mathf.Approximately(cs, vs)) return vMin[axis] > cMin[axis] ? 1f : 0f;
            return (vMin[axis] - cMin[axis]) / (cs - vs);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (content == null) return;
            Bounds(out var vMin, out var vMax, out var cMin, out var cMax);
            float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            float delta = vMin[axis] - value * hidden - cMin[axis];
            if (Mathf.Abs(delta) <= 0.01f) return;
            var d = Vector2.zero;
            d[axis] = delta;
            MoveContent(d);
        }

        // Moves the content by a vector of the view's space.
        void MoveContent(Vector2 viewDelta)
        {
            var view = viewRect;
            var local = view.InverseTransformPoint(content.position);
            content.position = view.TransformPoint(local + (Vector3)viewDelta);
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!horizontal) position.x = content.anchoredPosition.x;
            if (!vertical) position.y = content.anchoredPosition.y;
            if (position != content.anchoredPosition) content.anchoredPosition = position;
        }

        // How far the content must move (in the view's space) to be inside the view; content smaller
        // than the view counts as the view's size around the content's pivot.
        Vector2 Offset()
        {
            Bounds(out var vMin, out var vMax, out var cMin, out var cMax);
            var off = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !horizontal : !vertical) continue;
                float excess = (vMax[axis] - vMin[axis]) - (cMax[axis] - cMin[axis]);
                float lo = cMin[axis], hi = cMax[axis];
                if (excess > 0) { float p = LayoutSizes.Of(content.pivot, axis); lo -= excess * p; hi += excess * (1 - p); }
                if (lo > vMin[axis]) off[axis] = vMin[axis] - lo;
                else if (hi < vMax[axis]) off[axis] = vMax[axis] - hi;
            }
            return off;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) vel = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out pointerStart)) return;
            contentStart = content.anchoredPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out var local)) return;
            // In Elastic mode the content follows the pointer one to one past the edges, without
            // the rubber-band damping Unity applies while dragging.
            SetContentAnchoredPosition(contentStart + (local - pointerStart));
            if (movementType == MovementType.Clamped) MoveContent(Offset());
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) dragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            SetContentAnchoredPosition(content.anchoredPosition - delta * scrollSensitivity);
            if (movementType == MovementType.Clamped) MoveContent(Offset());
        }

        // Each frame: inertia, the elastic return or the clamp, and onValueChanged when the content
        // or the sizes moved since the last frame.
        internal void Tick()
        {
            if (content == null) return;
            float dt = Time.unscaledDeltaTime;
            // No velocity is measured during a drag, so releasing a drag leaves the content where
            // it is; Unity records the drag speed so that inertia carries the content on. Here
            // only a velocity set through the property decays.
            if (!dragging && dt > 0)
            {
                var off = Offset();
                if (movementType == MovementType.Clamped && off != Vector2.zero) { MoveContent(off); off = Vector2.zero; }
                var step = Vector2.zero;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (movementType == MovementType.Elastic && off[axis] != 0)
                    {
                        float speed = vel[axis];
                        step[axis] = Mathf.Abs(off[axis]) < 0.5f ? off[axis] : Mathf.SmoothDamp(0, off[axis], ref speed, elasticity, Mathf.Infinity, dt);
                        vel[axis] = Mathf.Abs(off[axis]) < 0.5f ? 0 : speed;
                    }
                    else if (inertia && vel[axis] != 0)
                    {
                        vel[axis] *= Mathf.Pow(decelerationRate, dt);
                        if (Mathf.Abs(vel[axis]) < 1) vel[axis] = 0;
                        step[axis] = vel[axis] * dt;
                    }
                    else vel[axis] = 0;
                }
                if (step != Vector2.zero)
                {
                    if (!horizontal) step.x = 0;
                    if (!vertical) step.y = 0;
                    MoveContent(step);
                }
            }
            var pos = content.anchoredPosition;
            var cs = content.rect.size;
            var vs = viewRect.rect.size;
            if (hasPrev && (pos != prevPos || cs != prevContentSize || vs != prevViewSize))
            {
                if (hBar != null) { hBar.size = cs.x > 0 ? Mathf.Clamp01(vs.x / cs.x) : 1; hBar.SetValueWithoutNotify(horizontalNormalizedPosition); }
                if (vBar != null) { vBar.size = cs.y > 0 ? Mathf.Clamp01(vs.y / cs.y) : 1; vBar.SetValueWithoutNotify(verticalNormalizedPosition); }
                changed.Invoke(normalizedPosition);
            }
            prevPos = pos; prevContentSize = cs; prevViewSize = vs; hasPrev = true;
        }
    }

    // ---- input fields (the typing is UnityStub.UIInput.Type) ----
    internal enum EntryKind { None, Digit, Integer, Decimal, Alphanumeric, Name, EmailAddress }

    internal static class TextEntry
    {
        const string EmailSpecials = "!#$%&'*+-/=?^_`{|}~";

        internal static EntryKind Kind(Enum validation) => Enum.TryParse(validation.ToString(), out EntryKind k) ? k : EntryKind.None;

        /// <summary>The character as the validation lets it in at that place, or '\0' when refused.</summary>
        internal static char Validate(EntryKind kind, string text, int pos, char ch)
        {
            switch (kind)
            {
                case EntryKind.Digit: return char.IsDigit(ch) && ch < 128 ? ch : '\0';
                case EntryKind.Integer:
                case EntryKind.Decimal:
                    if (ch >= '0' && ch <= '9') return (pos == 0 && text.StartsWith("-")) ? '\0' : ch;
                    if (ch == '-') return pos == 0 && !text.Contains('-') ? ch : '\0';
                    if ((ch == '.' || ch == ',') && kind == EntryKind.Decimal) return !text.Contains('.') && !text.Contains(',') ? ch : '\0';
                    return '\0';
                case EntryKind.Alphanumeric:
                    return (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') ? ch : '\0';
                case EntryKind.Name:
                    char prev = pos > 0 ? text[pos - 1] : ' ';
                    if (char.IsLetter(ch)) return prev == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                    if (ch == '\'') return !text.Contains('\'') && prev != ' ' ? ch : '\0';
                    if (ch == ' ') return pos > 0 && prev != ' ' && prev != '\'' ? ch : '\0';
                    return '\0';
                case EntryKind.EmailAddress:
                    if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
                    if (ch == '@') return !text.Contains('@') ? ch : '\0';
                    if (EmailSpecials.IndexOf(ch) >= 0) return ch;
                    if (ch == '.') return pos > 0 && text[pos - 1] != '.' ? ch : '\0';
                    return '\0';
                default: return ch;
            }
        }

        /// <summary>What setting the text keeps of a value: each character validated, cut at the limit.</summary>
        internal static string Filter(string value, bool singleLine, Func<string, int, char, char> validate, int limit)
        {
            value ??= "";
            if (singleLine) value = value.Replace("\n", "").Replace("\r", "").Replace("\t", "");
            if (validate != null)
            {
                var sb = new System.Text.StringBuilder();
                foreach (char c in value)
                {
                    char v = validate(sb.ToString(), sb.Length, c);
                    if (v != '\0') sb.Append(v);
                }
                value = sb.ToString();
            }
            if (limit > 0 && value.Length > limit) value = value.Substring(0, limit);
            return value;
        }

        /// <summary>Types the characters as a user does into a field just focused: its whole text is
        /// selected, so the first accepted character replaces it; each change is assigned (and
        /// notified) at once. An empty input clears the field.</summary>
        internal static void Type(string current, string typed, bool singleLine, Func<string, int, char, char> validate, int limit, Action<string> assign)
        {
            bool selectedAll = current.Length > 0;
            foreach (char c in typed)
            {
                if (c == '\r' || (singleLine && (c == '\n' || c == '\t'))) continue;
                string basis = selectedAll ? "" : current;
                if (limit > 0 && basis.Length >= limit) continue;
                char v = validate != null ? validate(basis, basis.Length, c) : c;
                if (v == '\0') continue;
                selectedAll = false;
                current = basis + v;
                assign(current);
            }
            if (typed.Length == 0 && selectedAll) assign("");
        }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string txt = "";
        Text label;
        Graphic placeholderGraphic;
        int limit;
        ContentType content;
        bool focused;
        OnChangeEvent changed = new OnChangeEvent();
        SubmitEvent endEdit = new SubmitEvent(), submit = new SubmitEvent();

        public string text { get => txt; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        public OnChangeEvent onValueChanged { get => changed; set => changed = value; }
        public SubmitEvent onEndEdit { get => endEdit; set => endEdit = value; }
        public SubmitEvent onSubmit { get => submit; set => submit = value; }
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get => limit; set => limit = Math.Max(0, value); }
        public ContentType contentType
        {
            get => content;
            set
            {
                content = value;
                switch (value)
                {
                    case ContentType.Standard: Apply(InputType.Standard, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                    case ContentType.Autocorrected: Apply(InputType.AutoCorrect, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                    case ContentType.IntegerNumber: Apply(InputType.Standard, TouchScreenKeyboardType.NumberPad, CharacterValidation.Integer); break;
                    case ContentType.DecimalNumber: Apply(InputType.Standard, TouchScreenKeyboardType.NumbersAndPunctuation, CharacterValidation.Decimal); break;
                    case ContentType.Alphanumeric: Apply(InputType.Standard, TouchScreenKeyboardType.ASCIICapable, CharacterValidation.Alphanumeric); break;
                    case ContentType.Name: Apply(InputType.Standard, TouchScreenKeyboardType.NamePhonePad, CharacterValidation.Name); break;
                    case ContentType.EmailAddress: Apply(InputType.Standard, TouchScreenKeyboardType.EmailAddress, CharacterValidation.EmailAddress); break;
                    case ContentType.Password: Apply(InputType.Password, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                    case ContentType.Pin: Apply(InputType.Password, TouchScreenKeyboardType.NumberPad, CharacterValidation.Integer); break;
                }
                if (value != ContentType.Custom && lineType != LineType.SingleLine && value != ContentType.Standard && value != ContentType.Autocorrected) lineType = LineType.SingleLine;
            }
        }
        void Apply(InputType input, TouchScreenKeyboardType keyboard, CharacterValidation validation)
        {
            inputType = input; keyboardType = keyboard; characterValidation = validation;
        }
        public InputType inputType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public LineType lineType { get; set; }
        public bool multiLine => lineType != LineType.SingleLine;
        public bool readOnly { get; set; }
        public char asteriskChar { get; set; } = '*';
        public bool shouldActivateOnSelect { get; set; } = true;
        public bool isFocused => focused;
        public Text textComponent { get => label; set { label = value; UpdateLabel(); } }
        public Graphic placeholder { get => placeholderGraphic; set { placeholderGraphic = value; UpdateLabel(); } }
        public int caretPosition { get; set; }

        Func<string, int, char, char> Validator()
        {
            if (onValidateInput != null) return (t, i, c) => onValidateInput(t, i, c);
            var kind = TextEntry.Kind(characterValidation);
            return kind == EntryKind.None ? null : (t, i, c) => TextEntry.Validate(kind, t, i, c);
        }

        void SetText(string value, bool notify) => Assign(TextEntry.Filter(value, lineType == LineType.SingleLine, Validator(), limit), notify);

        void Assign(string value, bool notify)
        {
            if (txt == value) return;
            txt = value;
            caretPosition = txt.Length;
            UpdateLabel();
            if (notify) changed.Invoke(txt);
        }

        void UpdateLabel()
        {
            if (label != null) label.text = inputType == InputType.Password ? new string(asteriskChar, txt.Length) : txt;
            if (placeholderGraphic != null) placeholderGraphic.enabled = txt.Length == 0;
        }

        public void ActivateInputField()
        {
            // Focus is taken at once and no text is selected; Unity activates the field on the
            // next frame and then, by default, selects all of its text.
            if (focused || !IsActive() || !IsInteractable()) return;
            focused = true;
        }
        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            endEdit.Invoke(txt);
        }

        /// <summary>The stand-in's typing: focus, the characters, then end of edit (onEndEdit).</summary>
        internal void TypeText(string typed)
        {
            ActivateInputField();
            if (!focused) return;
            if (!readOnly) TextEntry.Type(txt, typed, lineType == LineType.SingleLine, Validator(), limit, s => Assign(s, true));
            DeactivateInputField();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            if (shouldActivateOnSelect) ActivateInputField();
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable() && !focused) ActivateInputField();
        }
    }

    // ---- masks and effects ----
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public Graphic graphic => GetComponent<Graphic>();
        /// <summary>
        /// Nothing is clipped or hidden here; the flag and the graphic are only stored and read
        /// back.
        /// </summary>
        public virtual bool MaskEnabled() => IsActive() && graphic != null;
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding { get; set; }
        public Vector2Int softness { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// This is the rect in the mask's own space; Unity's canvasRect is expressed in the
        /// canvas's space.
        /// </summary>
        public Rect canvasRect => rectTransform.rect;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();
    }

    public class Shadow : BaseMeshEffect
    {
        /// <summary>
        /// Shadow and Outline add no geometry here; Unity's add copies of the graphic, offset by
        /// effectDistance and drawn in effectColor.
        /// </summary>
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;
    }

    public class Outline : Shadow { }

    // ---- layout ----
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public virtual bool ignoreLayout { get; set; }
        public virtual float minWidth { get; set; } = -1;
        public virtual float minHeight { get; set; } = -1;
        public virtual float preferredWidth { get; set; } = -1;
        public virtual float preferredHeight { get; set; } = -1;
        public virtual float flexibleWidth { get; set; } = -1;
        public virtual float flexibleHeight { get; set; } = -1;
        /// <summary>
        /// layoutPriority is never read: a LayoutElement value of 0 or more always wins here,
        /// whereas Unity takes the value of the highest-priority component and, at equal priority,
        /// the largest one.
        /// </summary>
        public virtual int layoutPriority { get; set; } = 1;
    }

    /// <summary>Lays out its active children when the result changes (or a rebuild is forced), after
    /// Update each frame: a child moved by hand stays until the layout changes, as in Unity.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutDriver
    {
        internal struct Placement { public RectTransform rt; public Vector2 pos, size; }

        RectOffset pad = new RectOffset();
        List<Placement> last;

        protected LayoutGroup() { UITick.Add(this); }

        public RectOffset padding { get => pad; set => pad = value ?? new RectOffset(); }
        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;
        protected RectTransform rectTransform => transform as RectTransform;
        public float minWidth => Sizes(0).x;
        public float preferredWidth => Sizes(0).y;
        public float flexibleWidth => Sizes(0).z;
        public float minHeight => Sizes(1).x;
        public float preferredHeight => Sizes(1).y;
        public float flexibleHeight => Sizes(1).z;

        internal List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            foreach (Transform t in transform)
                if (t is RectTransform rt && t.gameObject.activeInHierarchy && !LayoutSizes.Ignored(rt)) list.Add(rt);
            return list;
        }
        internal float Pad(int axis) => axis == 0 ? pad.horizontal : pad.vertical;
        internal float Align(int axis) => axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f;

        /// <summary>(min, preferred, flexible) along the axis, padding included.</summary>
        internal abstract Vector3 Sizes(int axis);
        internal abstract void Compute(List<Placement> result);

        void ILayoutDriver.Layout(bool force)
        {
            var rt = rectTransform;
            if (rt == null) return;
            var result = new List<Placement>();
            Compute(result);
            if (!force && last != null && last.Count == result.Count
                && last.Zip(result, (a, b) => a.rt == b.rt && a.pos == b.pos && a.size == b.size).All(x => x)) return;
            last = result;
            foreach (var p in result) LayoutSizes.Place(rt, p.rt, p.pos, p.size);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        /// <summary>
        /// Both childScale flags are only stored; sizes are never multiplied by the child's
        /// localScale as Unity does.
        /// </summary>
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
        public bool reverseArrangement { get; set; }

        internal abstract bool Vertical { get; }
        bool Control(int axis) => axis == 0 ? childControlWidth : childControlHeight;
        bool Expand(int axis) => axis == 0 ? childForceExpandWidth : childForceExpandHeight;
        bool Main(int axis) => (axis == 1) == Vertical;

        Vector3 Child(RectTransform c, int axis)
        {
            float min, pref, flex;
            if (Control(axis))
            {
                min = LayoutSizes.Min(c, axis);
                pref = Mathf.Max(min, LayoutSizes.Preferred(c, axis));
                flex = LayoutSizes.Flexible(c, axis);
            }
            else { min = pref = LayoutSizes.Of(c.rect.size, axis); flex = 0; }
            if (Expand(axis)) flex = Mathf.Max(flex, 1);
            return new Vector3(min, pref, flex);
        }

        internal override Vector3 Sizes(int axis)
        {
            var kids = Children();
            var t = Vector3.zero;
            foreach (var c in kids)
            {
                var s = Child(c, axis);
                t = Main(axis) ? t + s : new Vector3(Mathf.Max(t.x, s.x), Mathf.Max(t.y, s.y), Mathf.Max(t.z, s.z));
            }
            if (Main(axis) && kids.Count > 1) { t.x += spacing * (kids.Count - 1); t.y += spacing * (kids.Count - 1); }
            return new Vector3(t.x + Pad(axis), t.y + Pad(axis), t.z);
        }

        internal override void Compute(List<Placement> result)
        {
            var kids = Children();
            if (reverseArrangement) kids.Reverse();
            var size = rectTransform.rect.size;
            var pos = new Vector2[kids.Count];
            var sz = new Vector2[kids.Count];
            for (int axis = 0; axis < 2; axis++)
            {
                float inner = LayoutSizes.Of(size, axis) - Pad(axis);
                float start = axis == 0 ? padding.left : padding.top;
                float align = Align(axis);
                if (Main(axis))
                {
                    var tot = Sizes(axis);
                    float tMin = tot.x - Pad(axis), tPref = tot.y - Pad(axis), tFlex = tot.z;
                    float lerp = 0, flexUnit = 0;
                    if (inner < tPref) lerp = tPref > tMin ? Mathf.Clamp01((inner - tMin) / (tPref - tMin)) : 0;
                    else if (tFlex > 0) flexUnit = (inner - tPref) / tFlex;
                    float p = start;
                    if (tFlex == 0 && inner > tPref) p += (inner - tPref) * align;
                    for (int i = 0; i < kids.Count; i++)
                    {
                        var s = Child(kids[i], axis);
                        float slot = inner < tPref ? Mathf.Lerp(s.x, s.y, lerp) : s.y + s.z * flexUnit;
                        float cs = Control(axis) ? slot : LayoutSizes.Of(kids[i].rect.size, axis);
                        pos[i][axis] = p + (slot - cs) * align;
                        sz[i][axis] = cs;
                        p += slot + spacing;
                    }
                }
                else
                {
                    for (int i = 0; i < kids.Count; i++)
                    {
                        var s = Child(kids[i], axis);
                        float cs = Control(axis) ? Mathf.Clamp(inner, s.x, s.z > 0 ? Mathf.Max(inner, s.x) : s.y) : LayoutSizes.Of(kids[i].rect.size, axis);
                        pos[i][axis] = start + (inner - cs) * align;
                        sz[i][axis] = cs;
                    }
                }
            }
            for (int i = 0; i < kids.Count; i++) result.Add(new Placement { rt = kids[i], pos = pos[i], size = sz[i] });
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override bool Vertical => false; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override bool Vertical => true; }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        int count = 2;
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get => count; set => count = Math.Max(1, value); }

        float Span(int cells, int axis) => cells <= 0 ? 0 : cells * LayoutSizes.Of(cellSize, axis) + (cells - 1) * LayoutSizes.Of(spacing, axis);
        int Fit(float size, int axis)
        {
            float step = LayoutSizes.Of(cellSize, axis) + LayoutSizes.Of(spacing, axis);
            return step <= 0 ? int.MaxValue : Math.Max(1, Mathf.FloorToInt((size - Pad(axis) + LayoutSizes.Of(spacing, axis) + 0.001f) / step));
        }
        static int Ceil(int n, int per) => per <= 0 ? 1 : (n + per - 1) / per;

        internal override Vector3 Sizes(int axis)
        {
            int n = Children().Count;
            if (axis == 0)
            {
                int minCols, prefCols;
                if (constraint == Constraint.FixedColumnCount) minCols = prefCols = count;
                else if (constraint == Constraint.FixedRowCount) minCols = prefCols = Ceil(n, count);
                else { minCols = 1; prefCols = Mathf.CeilToInt(Mathf.Sqrt(n)); }
                return new Vector3(Pad(0) + Span(minCols, 0), Pad(0) + Span(prefCols, 0), 0);
            }
            int rows = constraint == Constraint.FixedColumnCount ? Ceil(n, count)
                : constraint == Constraint.FixedRowCount ? count
                : Ceil(n, Fit(rectTransform.rect.width, 0));
            float v = Pad(1) + Span(rows, 1);
            return new Vector3(v, v, 0);
        }

        internal override void Compute(List<Placement> result)
        {
            var kids = Children();
            int n = kids.Count;
            if (n == 0) return;
            var size = rectTransform.rect.size;
            int cellsX, cellsY;
            if (constraint == Constraint.FixedColumnCount) { cellsX = count; cellsY = Ceil(n, count); }
            else if (constraint == Constraint.FixedRowCount) { cellsY = count; cellsX = Ceil(n, count); }
            else { cellsX = Fit(size.x, 0); cellsY = Fit(size.y, 1); }
            int perMain, actualX, actualY;
            if (startAxis == Axis.Horizontal) { perMain = cellsX; actualX = Math.Min(cellsX, n); actualY = Ceil(n, perMain); }
            else { perMain = cellsY; actualY = Math.Min(cellsY, n); actualX = Ceil(n, perMain); }
            var start = new Vector2(padding.left + (size.x - Pad(0) - Span(actualX, 0)) * Align(0),
                                    padding.top + (size.y - Pad(1) - Span(actualY, 1)) * Align(1));
            for (int i = 0; i < n; i++)
            {
                int x = startAxis == Axis.Horizontal ? i % perMain : i / perMain;
                int y = startAxis == Axis.Horizontal ? i / perMain : i % perMain;
                if ((int)startCorner % 2 == 1) x = actualX - 1 - x;
                if ((int)startCorner / 2 == 1) y = actualY - 1 - y;
                result.Add(new Placement { rt = kids[i], pos = start + new Vector2(x * (cellSize.x + spacing.x), y * (cellSize.y + spacing.y)), size = cellSize });
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutDriver
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        float lastW = float.NaN, lastH = float.NaN;

        public ContentSizeFitter() { UITick.Add(this); }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        void ILayoutDriver.Layout(bool force)
        {
            if (!(transform is RectTransform rt)) return;
            Fit(rt, 0, horizontalFit, ref lastW, force);
            Fit(rt, 1, verticalFit, ref lastH, force);
        }

        static void Fit(RectTransform rt, int axis, FitMode mode, ref float last, bool force)
        {
            if (mode == FitMode.Unconstrained) return;
            float size = mode == FitMode.MinSize ? LayoutSizes.Min(rt, axis) : LayoutSizes.Preferred(rt, axis);
            if (!force && size == last) return;
            last = size;
            rt.SetSizeWithCurrentAnchors(axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, size);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour, ILayoutDriver
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        Vector2 last = new Vector2(float.NaN, float.NaN);

        public AspectRatioFitter() { UITick.Add(this); }
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;

        void ILayoutDriver.Layout(bool force)
        {
            if (!(transform is RectTransform rt) || aspectMode == AspectMode.None || aspectRatio <= 0) return;
            var size = rt.rect.size;
            Vector2 want;
            switch (aspectMode)
            {
                case AspectMode.WidthControlsHeight: want = new Vector2(size.x, size.x / aspectRatio); break;
                case AspectMode.HeightControlsWidth: want = new Vector2(size.y * aspectRatio, size.y); break;
                default:
                    var p = rt.parent is RectTransform pr ? pr.rect.size : new Vector2(Screen.width, Screen.height);
                    want = new Vector2(p.x, p.x / aspectRatio);
                    if (aspectMode == AspectMode.FitInParent ? want.y > p.y : want.y < p.y) want = new Vector2(p.y * aspectRatio, p.y);
                    break;
            }
            if (!force && want == last) return;
            last = want;
            if (aspectMode == AspectMode.FitInParent || aspectMode == AspectMode.EnvelopeParent)
            {
                // Unity stretches the anchors to the parent's corners and sizes the rect relative
                // to them; here both anchors sit at the parent's centre with an absolute size.
                // This gives the same rect only when the pivot is centred: with a pivot of (0,0),
                // Unity puts the bottom-left corner at the parent's bottom-left, and this code
                // puts it at the parent's centre.
                rt.anchorMin = new Vector2(0.5f, 0.5f);
                rt.anchorMax = new Vector2(0.5f, 0.5f);
                rt.anchoredPosition = Vector2.zero;
                rt.sizeDelta = want;
            }
            else
            {
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, want.x);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, want.y);
            }
        }
    }

    public class LayoutRebuilder
    {
        /// <summary>Lays out the layout groups and fitters under the rect now.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { if (layoutRoot != null) UITick.Rebuild(layoutRoot); }
        /// <summary>Forces the layout of the rect's layout root at the end of this frame.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { if (rect != null) UITick.Mark(rect); }
    }

    // ---- canvas helpers ----
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        public ScaleMode uiScaleMode { get; set; }
        /// <summary>
        /// This value is never passed on to the canvas, so Image.pixelsPerUnit keeps reading the
        /// canvas's own referencePixelsPerUnit; Unity's scaler copies it to the canvas on each
        /// update.
        /// </summary>
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public Unit physicalUnit { get; set; } = Unit.Points;
        public float fallbackScreenDPI { get; set; } = 96f;
        public float defaultSpriteDPI { get; set; } = 96f;
        public float dynamicPixelsPerUnit { get; set; } = 1f;

        /// <summary>The canvas scale factor this scaler gives for the current screen.</summary>
        internal float Scale()
        {
            switch (uiScaleMode)
            {
                case ScaleMode.ScaleWithScreenSize:
                    if (referenceResolution.x <= 0 || referenceResolution.y <= 0) return 1f;
                    float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
                    if (screenMatchMode == ScreenMatchMode.Expand) return Mathf.Min(w, h);
                    if (screenMatchMode == ScreenMatchMode.Shrink) return Mathf.Max(w, h);
                    return Mathf.Pow(2, Mathf.Lerp(Mathf.Log(w, 2), Mathf.Log(h, 2), matchWidthOrHeight));
                case ScaleMode.ConstantPhysicalSize:
                    float dpi = Screen.dpi > 0 ? Screen.dpi : fallbackScreenDPI;
                    float target = physicalUnit switch { Unit.Centimeters => 2.54f, Unit.Millimeters => 25.4f, Unit.Inches => 1f, Unit.Picas => 6f, _ => 72f };
                    return dpi / target;
                default: return scaleFactor;
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }
        public override Camera eventCamera
        {
            get
            {
                var c = GetComponent<Canvas>();
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }
    }
}

// Stand-in for TextMeshPro (TMPro): text components that keep their text and style (nothing is
// drawn; sizes are measured plainly) and TMP_InputField, typed through UnityStub.UIInput.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        string txt = "";
        public virtual string text { get => txt; set => txt = value ?? ""; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public bool enableWordWrapping { get; set; } = true;
        public float characterSpacing { get; set; }
        public float lineSpacing { get; set; }
        public virtual float preferredWidth => Measure(0).x;
        public virtual float preferredHeight => Measure(enableWordWrapping && rectTransform != null ? rectTransform.rect.width : 0).y;
        Vector2 Measure(float wrap) => LayoutSizes.Measure(txt, fontSize, 1f, richText, wrap);

        /// <summary>
        /// Does nothing in this stub, unlike TMP, which regenerates the text mesh and layout
        /// information at once.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(StringBuilder sourceText) => text = sourceText?.ToString();
        public void SetText(char[] sourceText) => text = sourceText == null ? "" : new string(sourceText);
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1);
        public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2);
        public void SetText(string sourceText, float arg0, float arg1, float arg2, float arg3) => text = Format(sourceText, arg0, arg1, arg2, arg3);

        /// <summary>TMP's number placeholders: {i} prints argument i; {i:N} with N a number of decimals
        /// (e.g. {0:2} gives 6.35); another spec after the colon is a .NET number format.</summary>
        static string Format(string source, params float[] args)
        {
            if (source == null) return "";
            return Regex.Replace(source, @"\{(\d+)(?::([^}]*))?\}", m =>
            {
                int i = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                if (i >= args.Length) return m.Value;
                float v = args[i];
                string spec = m.Groups[2].Success ? m.Groups[2].Value : null;
                if (string.IsNullOrEmpty(spec)) return v.ToString(CultureInfo.InvariantCulture);
                if (int.TryParse(spec, NumberStyles.None, CultureInfo.InvariantCulture, out int decimals))
                {
                    // Rounded as written (6.345 to 6.35), not as the float's binary value.
                    if (float.IsFinite(v) && Math.Abs(v) < 1e20f && decimals <= 20)
                        return Math.Round((decimal)v, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, CultureInfo.InvariantCulture);
                    return v.ToString("F" + decimals, CultureInfo.InvariantCulture);
                }
                return v.ToString(spec, CultureInfo.InvariantCulture);
            });
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        string txt = "";
        TMP_Text label;
        Graphic placeholderGraphic;
        int limit;
        ContentType content;
        bool focused;
        OnChangeEvent changed = new OnChangeEvent();
        SubmitEvent endEdit = new SubmitEvent(), submit = new SubmitEvent();
        SelectionEvent select = new SelectionEvent(), deselect = new SelectionEvent();

        public string text { get => txt; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        public OnChangeEvent onValueChanged { get => changed; set => changed = value; }
        public SubmitEvent onEndEdit { get => endEdit; set => endEdit = value; }
        public SubmitEvent onSubmit { get => submit; set => submit = value; }
        public SelectionEvent onSelect { get => select; set => select = value; }
        public SelectionEvent onDeselect { get => deselect; set => deselect = value; }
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
                    case ContentType.Name: Apply(InputType.Standard, TouchScreenKeyboardType.Default, CharacterValidation.Name); break;
                    case ContentType.EmailAddress: Apply(InputType.Standard, TouchScreenKeyboardType.EmailAddress, CharacterValidation.EmailAddress); break;
                    case ContentType.Password: Apply(InputType.Password, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                    case ContentType.Pin: Apply(InputType.Password, TouchScreenKeyboardType.NumberPad, CharacterValidation.Digit); break;
                }
                if (value != ContentType.Custom && value != ContentType.Standard && value != ContentType.Autocorrected) lineType = LineType.SingleLine;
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
        public TMP_Text textComponent { get => label; set { label = value; UpdateLabel(); } }
        public Graphic placeholder { get => placeholderGraphic; set { placeholderGraphic = value; UpdateLabel(); } }
        public RectTransform textViewport { get; set; }
        public int caretPosition { get; set; }
        public float pointSize { get => label != null ? label.fontSize : 0; set { if (label != null) label.fontSize = value; } }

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
            if (focused || !IsActive() || !IsInteractable()) return;
            focused = true;
        }
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            endEdit.Invoke(txt);
        }

        /// <summary>The stand-in's typing: selection (onSelect), the characters, end of edit
        /// (onEndEdit), then deselection (onDeselect).</summary>
        internal void TypeText(string typed)
        {
            if (!focused)
            {
                if (!IsActive() || !IsInteractable()) return;
                select.Invoke(txt);
                ActivateInputField();
            }
            if (!readOnly) TextEntry.Type(txt, typed, lineType == LineType.SingleLine, Validator(), limit, s => Assign(s, true));
            DeactivateInputField();
            deselect.Invoke(txt);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            select.Invoke(txt);
            if (shouldActivateOnSelect) ActivateInputField();
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            deselect.Invoke(txt);
            base.OnDeselect(eventData);
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!focused) { ActivateInputField(); return; }
            submit.Invoke(txt);
            DeactivateInputField();
        }
    }
}

// Stand-in for UnityEngine.Input, KeyCode and Touch: reports what the UnityStub.InputState hooks
// set (a desktop without a touch screen: no touches).
using System;
using System.Linq;
using UnityStub;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => InputState.MousePosition;
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button) => InputState.Held(Mouse(button));
        public static bool GetMouseButtonDown(int button) => InputState.Changed(Mouse(button), true);
        public static bool GetMouseButtonUp(int button) => InputState.Changed(Mouse(button), false);

        public static bool GetKey(KeyCode key) => InputState.Held(key);
        public static bool GetKeyDown(KeyCode key) => InputState.Changed(key, true);
        public static bool GetKeyUp(KeyCode key) => InputState.Changed(key, false);
        public static bool GetKey(string name) => GetKey(KeyByName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyByName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyByName(name));

        public static bool anyKey => InputState.Known.ToArray().Any(InputState.Held);
        public static bool anyKeyDown => InputState.Known.ToArray().Any(k => InputState.Changed(k, true));

        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        static KeyCode Mouse(int button) => button >= 0 && button <= 6 ? KeyCode.Mouse0 + button : throw new ArgumentException("Invalid mouse button index.");

        // Key names as Unity's input manager writes them: "a", "1", "escape", "left shift", "up", "[1]", "mouse 0".
        static KeyCode KeyByName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int b) && b >= 0 && b <= 6) return KeyCode.Mouse0 + b;
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left cmd": return KeyCode.LeftCommand;
                case "right cmd": return KeyCode.RightCommand;
            }
            string compact = n.Replace(" ", "");
            // Any KeyCode member name also passes here, with spaces dropped and case ignored. So
            // "left shift" gives LeftShift, but "leftshift" does too, and "alpha1" gives Alpha1.
            // Unity's key-name lookup throws for names like these. It also accepts "joystick
            // button 0", which throws here because this KeyCode has no joystick members.
            if (compact.Length > 0 && !char.IsDigit(compact[0]) && Enum.TryParse(compact, true, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock = 301, ScrollLock = 302,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}

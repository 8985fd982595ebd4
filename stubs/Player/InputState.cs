// Stand-in hooks for the device input that UnityEngine.Input reports (keys, mouse). A hook takes
// effect in the next frame's Update; a key or button change is seen for exactly one frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStub
{
    public static class InputState
    {
        // Every change is stamped with the frame (Time.frameCount) in which Update first sees it.
        readonly struct Change
        {
            public readonly int frame;
            public readonly bool down;
            public Change(int frame, bool down) { this.frame = frame; this.down = down; }
        }

        static readonly Dictionary<KeyCode, List<Change>> keys = new Dictionary<KeyCode, List<Change>>();
        static readonly List<(int frame, Vector2 pos)> positions = new List<(int, Vector2)>();
        // The pointer's latest scheduled change: a move, or a button press or release.
        static int lastPointerFrame;
        static bool lastWasMove;

        static int Next => Time.frameCount + 1;

        /// <summary>The key is down in the next frame (after any pending press of it) and up in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            var list = Changes(key);
            int f = list.Count > 0 ? Math.Max(Next, list[^1].frame + 1) : Next;
            list.Add(new Change(f, true));
            list.Add(new Change(f + 1, false));
        }

        /// <summary>The pointer is there from the next frame; successive moves are seen one frame each.</summary>
        public static void SetMouse(Vector2 position)
        {
            int f = Math.Max(Next, lastPointerFrame + 1);
            int now = Time.frameCount, seen = positions.FindLastIndex(p => p.frame <= now);
            if (seen > 0) positions.RemoveRange(0, seen);
            positions.Add((f, position));
            lastPointerFrame = f; lastWasMove = true;
        }

        /// <summary>The button goes down in the next frame, at the position just set if any.</summary>
        public static void MouseDown(int button = 0) => Button(button, true);
        /// <summary>The button goes up in the next frame, or the one after a pending press.</summary>
        public static void MouseUp(int button = 0) => Button(button, false);

        static void Button(int button, bool down)
        {
            var list = Changes(KeyCode.Mouse0 + button);
            int f = Math.Max(Next, lastWasMove ? lastPointerFrame : lastPointerFrame + 1);
            list.Add(new Change(f, down));
            lastPointerFrame = f; lastWasMove = false;
        }

        /// <summary>Forgets all pending and current input (between tests).</summary>
        public static void Clear() { keys.Clear(); positions.Clear(); lastPointerFrame = 0; lastWasMove = false; }

        static List<Change> Changes(KeyCode key)
        {
            if (!keys.TryGetValue(key, out var list)) keys[key] = list = new List<Change>();
            // Keeps the last change already seen (it gives the held state) and the pending ones.
            int now = Time.frameCount, seen = list.FindLastIndex(c => c.frame < now);
            if (seen > 0) list.RemoveRange(0, seen);
            return list;
        }

        internal static bool Held(KeyCode key)
        {
            if (!keys.TryGetValue(key, out var list)) return false;
            int now = Time.frameCount;
            for (int i = list.Count - 1; i >= 0; i--) if (list[i].frame <= now) return list[i].down;
            return false;
        }

        /// <summary>True in the frame where the key went down (or up).</summary>
        internal static bool Changed(KeyCode key, bool down)
        {
            if (!keys.TryGetValue(key, out var list)) return false;
            int now = Time.frameCount;
            for (int i = list.Count - 1; i >= 0; i--)
                if (list[i].frame == now) return list[i].down == down && (i == 0 ? false : list[i - 1].down) != down;
            return false;
        }

        internal static IEnumerable<KeyCode> Known => keys.Keys;

        internal static Vector2 MousePosition
        {
            get
            {
                int now = Time.frameCount;
                for (int i = positions.Count - 1; i >= 0; i--) if (positions[i].frame <= now) return positions[i].pos;
                return Vector2.zero;
            }
        }
    }
}

// The stand-in's pointer and keyboard on UI objects (the player's click, type, press and drag
// commands, and tests): each sends what Unity's event system would send for that gesture on the
// object, and returns a line saying what received it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStub
{
    public static class UIInput
    {
        // A press not released yet (Press with release: false), continued by Drag or ended by the next gesture.
        static PointerEventData held;
        static GameObject heldObject;

        /// <summary>A tap on a Button: the object's Button, or the nearest parent's when no other click
        /// handler comes first, runs onClick if active, enabled and interactable and reachable by the
        /// pointer (a CanvasGroup that does not block raycasts, or Graphics that all have raycastTarget
        /// off, let the tap through: nothing happens). Throws when there is no Button or the object is inactive.</summary>
        public static string Click(GameObject go)
        {
            string path = Need(go, "click");
            string before = FinishHeld();
            Button button = null;
            for (var t = go.transform; t != null && button == null; t = t.parent)
            {
                button = t.GetComponent<Button>();
                if (button != null) break;
                var other = t.GetComponents<Component>().FirstOrDefault(c => c is IPointerClickHandler && c is Behaviour b && b.isActiveAndEnabled);
                if (other != null)
                    throw new InvalidOperationException($"click {path}: the tap goes to {other.GetType().Name} on {PathOf(t.gameObject)}, which is not a Button (use press)");
            }
            if (button == null) throw new InvalidOperationException($"click {path}: no Button on it or its parents");
            string what = before + "click " + path + (button.gameObject == go ? "" : " (Button on " + PathOf(button.gameObject) + ")");
            string blocked = Blocked(go);
            if (blocked != null) return what + ": nothing happened (" + blocked + ")";
            if (!button.enabled) return what + ": nothing happened (the Button is disabled)";
            if (!button.IsInteractable()) return what + ": nothing happened (the Button is not interactable)";
            int listeners = button.onClick.ListenerCount;
            button.Press();
            return what + ": onClick ran " + listeners + " listener(s)";
        }

        /// <summary>Typing into the object's InputField or TMP_InputField as a user does: focus (all the
        /// text selected, so the first character replaces it), each character through the field's
        /// validation and character limit with onValueChanged for each change, then the end of the
        /// edit (onEndEdit; TMP also onSelect before and onDeselect after). Empty text clears the field.</summary>
        public static string Type(GameObject go, string text)
        {
            string path = Need(go, "type");
            string before = FinishHeld();
            text ??= "";
            var field = go.GetComponent<InputField>();
            var tmp = go.GetComponent<TMP_InputField>();
            Selectable s = field != null ? field : tmp;
            if (s == null) throw new InvalidOperationException($"type {path}: no InputField or TMP_InputField on it");
            string what = before + "type into " + path;
            string blocked = Blocked(go);
            if (blocked != null) return what + ": nothing happened (" + blocked + ")";
            if (!s.enabled) return what + ": nothing happened (the input field is disabled)";
            if (!s.IsInteractable()) return what + ": nothing happened (the input field is not interactable)";
            bool readOnly = field != null ? field.readOnly : tmp.readOnly;
            if (field != null) field.TypeText(text); else tmp.TypeText(text);
            string now = field != null ? field.text : tmp.text;
            return what + (readOnly ? ": read-only, the text stays " : ": the text is ") + Quote(now)
                + (!readOnly && now != text ? " (typed " + Quote(text) + ")" : "");
        }

        /// <summary>A tap with the pointer: pointer down on the nearest IPointerDownHandler up the
        /// hierarchy, then (if release) pointer up on it and a click on the nearest IPointerClickHandler
        /// when that is the same object, as Unity's event system does. With release false the pointer
        /// stays down until Drag on the same object (or the next gesture) goes on from there. Throws when
        /// nothing on the object or its parents takes the pointer.</summary>
        public static string Press(GameObject go, bool release = true)
        {
            string path = Need(go, "press");
            string before = FinishHeld();
            var down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(go);
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            var drag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (down == null && click == null && (release || drag == null))
                throw new InvalidOperationException($"press {path}: nothing on it or its parents takes the pointer (no IPointerDownHandler or IPointerClickHandler)");
            string what = before + (release ? "press " : "press (held) ") + path;
            string blocked = Blocked(go);
            if (blocked != null) return what + ": nothing happened (" + blocked + ")";
            var log = new List<string>();
            var ev = Down(go, down, click, drag, log);
            if (!release)
            {
                held = ev; heldObject = go;
                return what + ": " + Join(log);
            }
            Release(ev, go, log);
            return what + ": " + Join(log);
        }

        /// <summary>A drag by delta (screen units) from the object's position: pointer down (unless a
        /// press is held on it), potential drag, then, past the event system's drag threshold, pointer up
        /// on the pressed object if it is not the dragged one, begin drag (at the press position), one
        /// drag with the whole delta, pointer up and end drag, on the nearest IDragHandler up the
        /// hierarchy. A shorter move is a tap. Throws when nothing on the object or its parents takes a drag.</summary>
        public static string Drag(GameObject go, Vector2 delta)
        {
            string path = Need(go, "drag");
            string what = "drag " + path + " by (" + F(delta.x) + ", " + F(delta.y) + ")";
            var log = new List<string>();
            PointerEventData ev;
            if (held != null && heldObject == go)
            {
                ev = held;
                held = null; heldObject = null;
            }
            else
            {
                what = FinishHeld() + what;
                var drag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
                if (drag == null) throw new InvalidOperationException($"drag {path}: nothing on it or its parents takes a drag (no IDragHandler)");
                string blocked = Blocked(go);
                if (blocked != null) return what + ": nothing happened (" + blocked + ")";
                ev = Down(go, ExecuteEvents.GetEventHandler<IPointerDownHandler>(go), ExecuteEvents.GetEventHandler<IPointerClickHandler>(go), drag, log);
            }
            EventSystem.pointerOverUI = true;
            float threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
            if (ev.pointerDrag == null) log.Add("no IDragHandler: no drag");
            else if (ev.useDragThreshold && delta.sqrMagnitude < threshold * threshold) log.Add("moved less than the drag threshold: no drag");
            else
            {
                if (ev.pointerPress != null && ev.pointerPress != ev.pointerDrag)
                {
                    Send(ev.pointerPress, ev, ExecuteEvents.pointerUpHandler, "up", log);
                    ev.pointerPress = null;
                    ev.rawPointerPress = null;
                }
                ev.eligibleForClick = false;
                ev.dragging = true;
                Send(ev.pointerDrag, ev, ExecuteEvents.beginDragHandler, "begin drag", log);
                ev.position = ev.pressPosition + delta;
                ev.delta = delta;
                Send(ev.pointerDrag, ev, ExecuteEvents.dragHandler, "drag", log);
            }
            ev.position = ev.pressPosition + delta;
            Release(ev, go, log);
            return what + ": " + Join(log);
        }

        /// <summary>Where the pointer is put for the object: its rect's centre on the screen (the world
        /// point for an overlay canvas, the event camera's mapping otherwise).</summary>
        public static Vector2 ScreenPosition(GameObject go)
        {
            var cam = Raycaster(go)?.eventCamera;
            var t = go.transform;
            Vector3 world = t is RectTransform rt ? rt.TransformPoint(rt.rect.center) : t.position;
            return RectTransformUtility.WorldToScreenPoint(cam, world);
        }

        // ---- the gestures' parts ----
        static PointerEventData Down(GameObject go, GameObject down, GameObject click, GameObject drag, List<string> log)
        {
            var pos = ScreenPosition(go);
            var hit = new RaycastResult { gameObject = go, module = Raycaster(go), screenPosition = pos, worldPosition = go.transform.position };
            var ev = new PointerEventData(EventSystem.current)
            {
                position = pos, pressPosition = pos, delta = Vector2.zero, button = PointerEventData.InputButton.Left,
                eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime, useDragThreshold = true,
                pointerEnter = go, pointerCurrentRaycast = hit, pointerPressRaycast = hit,
            };
            EventSystem.pointerOverUI = true;
            if (down != null) Send(down, ev, ExecuteEvents.pointerDownHandler, "down", log);
            ev.pointerPress = down != null ? down : click;
            ev.rawPointerPress = go;
            ev.pointerDrag = drag;
            if (drag != null) ExecuteEvents.Execute(drag, ev, ExecuteEvents.initializePotentialDrag);
            return ev;
        }

        static void Release(PointerEventData ev, GameObject over, List<string> log)
        {
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            var pressed = ev.pointerPress;
            if (pressed != null) Send(pressed, ev, ExecuteEvents.pointerUpHandler, "up", log);
            if (pressed != null && pressed == click && ev.eligibleForClick) Send(click, ev, ExecuteEvents.pointerClickHandler, "click", log);
            if (ev.dragging && ev.pointerDrag != null) Send(ev.pointerDrag, ev, ExecuteEvents.endDragHandler, "end drag", log);
            ev.dragging = false;
            ev.pointerPress = null;
            ev.rawPointerPress = null;
            ev.pointerDrag = null;
            EventSystem.pointerOverUI = false;
        }

        /// <summary>Releases a held press left by Press(..., release: false); says what it did.</summary>
        static string FinishHeld()
        {
            if (held == null) return "";
            var ev = held;
            var go = heldObject;
            held = null; heldObject = null;
            var log = new List<string>();
            if (go != null && go.activeInHierarchy) Release(ev, go, log);
            else EventSystem.pointerOverUI = false;
            return log.Count == 0 ? "" : "release " + PathOf(go) + ": " + Join(log) + "; ";
        }

        static void Send<T>(GameObject target, PointerEventData ev, ExecuteEvents.EventFunction<T> f, string name, List<string> log) where T : IEventSystemHandler
        {
            var names = target.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Select(c => c.GetType().Name).ToList();
            if (!ExecuteEvents.Execute(target, ev, f)) return;
            log.Add(name + " -> " + PathOf(target) + " (" + string.Join(", ", names) + ")");
        }

        // ---- helpers ----
        static string Need(GameObject go, string verb)
        {
            if (go == null) throw new InvalidOperationException(verb + ": no object");
            if (!go.activeInHierarchy) throw new InvalidOperationException($"{verb} {PathOf(go)}: the object is inactive");
            return PathOf(go);
        }

        /// <summary>Why the pointer cannot reach the object, or null: a CanvasGroup above it that does not
        /// block raycasts, or Graphics under it none of which is an enabled raycast target. (An object
        /// with no Graphic at all counts as reachable: the stand-in's objects may lack their art.)</summary>
        static string Blocked(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return "a CanvasGroup on " + PathOf(t.gameObject) + " does not block raycasts";
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            var graphics = go.GetComponentsInChildren<Graphic>();
            if (graphics.Length > 0 && !graphics.Any(g => g.enabled && g.raycastTarget)) return "no raycast target: its Graphics are disabled or have raycastTarget off";
            return null;
        }

        static BaseRaycaster Raycaster(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var r = t.GetComponent<GraphicRaycaster>();
                if (r != null && r.enabled) return r;
            }
            return null;
        }

        internal static string PathOf(GameObject go)
        {
            if (go == null) return "(none)";
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Add(t.name);
            names.Reverse();
            return string.Join("/", names);
        }

        static string Join(List<string> log) => log.Count == 0 ? "nothing received it" : string.Join(", ", log);
        static string Quote(string s) => "\"" + s + "\"";
        static string F(float v) => v.ToString(CultureInfo.InvariantCulture);
    }
}

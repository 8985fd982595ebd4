// The player's typed commands (one a line, from standard input in the start; tests call Execute):
// wait, frames, click, call, type, press, drag, collide, key, say, pause, resume, scene, tree, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityStub
{
    public static partial class Player
    {
        /// <summary>Runs the frames in real time and the typed commands from the reader, until quit or
        /// the end of the input.</summary>
        public static void Run(TextReader input)
        {
            Realtime = true;
            var lines = new System.Collections.Concurrent.BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            SceneManager.ProcessPending();
            while (!QuitRequested)
            {
                Frame();
                if (lines.TryTake(out var line, 15)) Commands.Execute(line);
                else if (lines.IsCompleted) break;
            }
            Commands.Execute("quit");
        }
    }

    public static class Commands
    {
        public static readonly List<string> Output = new List<string>();

        static void Say(string s) => Debug.Log(s);

        /// <summary>Runs one typed command; the frames it waits for run inside.</summary>
        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            Console.Out.WriteLine("> " + line);
            var words = Split(line);
            string cmd = words[0];
            try
            {
                switch (cmd)
                {
                    case "wait": Player.Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "frames": Player.Frames(int.Parse(words[1])); break;
                    case "click": Say(UIInput.Click(Find(words[1]))); Player.Frames(1); break;
                    case "type": Say(UIInput.Type(Find(words[1]), string.Join(" ", words.Skip(2)))); Player.Frames(1); break;
                    case "press": Say(UIInput.Press(Find(words[1]))); Player.Frames(1); break;
                    case "drag": Drag(Find(words[1]), Num(words[2]), Num(words[3])); break;
                    case "collide": Say(Physics.Collide(Find(words[1]), Find(words[2]))); Player.Frames(1); break;
                    case "key": InputState.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Player.Frames(2); break;
                    case "say": Say(Speech.Say(string.Join(" ", words.Skip(1)))); Player.Frames(1); break;
                    case "pause": Broadcast("OnApplicationFocus", false); Broadcast("OnApplicationPause", true); Player.Frames(1); break;
                    case "resume": Broadcast("OnApplicationPause", false); Broadcast("OnApplicationFocus", true); Player.Frames(1); break;
                    case "scene": SceneManager.LoadScene(words[1]); Player.Frames(1); break;
                    case "tree": Say(Tree(words.Count > 1 ? Find(words[1]) : null)); break;
                    case "call": Call(words); break;
                    case "quit":
                        Broadcast("OnApplicationQuit", null);
                        Player.QuitRequested = true;
                        break;
                    default: Say("unknown command: " + cmd); break;
                }
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                Debug.LogError(cmd + " failed: " + e.GetType().Name + ": " + e.Message);
            }
        }

        static float Num(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (c == ' ' && !quoted) { if (any) words.Add(sb.ToString()); sb.Clear(); any = false; continue; }
                sb.Append(c); any = true;
            }
            if (any) words.Add(sb.ToString());
            return words;
        }

        static void Broadcast(string message, object arg)
        {
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>()) Messages.Call(mb, message, arg);
        }

        /// <summary>A GameObject by its path from a scene root, inactive ones too.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Trim('/').Split('/');
            foreach (var root in Player.Roots().Where(r => r.name == parts[0]))
            {
                var t = root.transform;
                foreach (var part in parts.Skip(1))
                {
                    if (t == null) break;
                    // NAME#N: the N-th (from 0) of the children with that name
                    var m = System.Text.RegularExpressions.Regex.Match(part, @"^(.*)#(\d+)$");
                    t = !m.Success ? t.Find(part) : Enumerable.Range(0, t.childCount).Select(t.GetChild)
                        .Where(c => c.name == m.Groups[1].Value).Skip(int.Parse(m.Groups[2].Value)).FirstOrDefault();
                }
                if (t != null) return t.gameObject;
            }
            throw new InvalidOperationException("no object at " + path);
        }

        static void Drag(GameObject go, float dx, float dy)
        {
            var start = UIInput.ScreenPosition(go);
            InputState.SetMouse(start);
            InputState.MouseDown();
            // The press reaches the object in the frame that sees the pointer there, as in Unity.
            Player.Frames(1);
            Say(UIInput.Press(go, release: false));
            const int steps = 5;
            for (int i = 1; i <= steps; i++)
            {
                InputState.SetMouse(start + new Vector2(dx, dy) * i / steps);
                Player.Frames(1);
            }
            Say(UIInput.Drag(go, new Vector2(dx, dy)));
            InputState.MouseUp();
            Player.Frames(2);
        }

        // ---- call PATH Component.Method [args] ----
        // Component (or a type, with `-` as PATH) may be followed by fields or properties, e.g.
        // `call - LocalStickerProfile.Instance.DoUnlockSticker`; a field or property in the place of
        // the method, with no argument, prints its value, e.g. `call DataManager
        // DataManager.babilalaKeyInt.numberStar`; a field with one argument is set to it. An argument for a list or an object is JSON (strings
        // in single quotes, as the line's double quotes group words), e.g. `[3,4]`; for a Sprite, a
        // blank sprite of that name.
        static void Call(List<string> words)
        {
            var go = words[1] == "-" ? null : Find(words[1]);
            var dot = words[2].LastIndexOf('.');
            string typeName = words[2].Substring(0, dot), method = words[2].Substring(dot + 1);
            var args = words.Skip(3).ToList();
            object target = null;
            Type type;
            if (typeName == "GameObject") { target = go; type = typeof(GameObject); }
            else
            {
                target = go?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == typeName || c.GetType().FullName == typeName);
                type = target?.GetType() ?? FindType(typeName);
                if (type == null && !MemberPath(go, typeName, out target, out type))
                    throw new InvalidOperationException("no component or type " + typeName + (go ? " on " + words[1] : ""));
            }
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | (target != null ? BindingFlags.Instance : 0) | BindingFlags.FlattenHierarchy;
            var m = type.GetMethods(flags).Where(x => x.Name == method && !x.IsGenericMethodDefinition)
                .OrderBy(x => x.GetParameters().Length == args.Count ? 0 : 1)
                .FirstOrDefault(x => x.GetParameters().Count(p => !p.HasDefaultValue && !IsDelegate(p.ParameterType)) <= args.Count && x.GetParameters().Count(p => !IsDelegate(p.ParameterType)) >= args.Count);
            if (m == null && args.Count == 0 && Member(type, target, method, out var value))
            {
                Say("[call] " + typeName + "." + method + " -> " + Show(value));
                return;
            }
            if (m == null && args.Count == 1 && type.GetField(method, flags) is FieldInfo field)
            {
                field.SetValue(field.IsStatic ? null : target, Parse(args[0], field.FieldType));
                Say("[call] " + typeName + "." + method + " = " + Show(field.GetValue(field.IsStatic ? null : target)));
                return;
            }
            if (m == null) throw new InvalidOperationException("no method " + method + " on " + type.Name + " taking " + args.Count + " argument(s)");
            var ps = m.GetParameters();
            var values = new object[ps.Length];
            int a = 0;
            for (int i = 0; i < ps.Length; i++)
            {
                if (IsDelegate(ps[i].ParameterType)) values[i] = Printer(ps[i].ParameterType, typeName + "." + method);
                else if (a < args.Count) values[i] = Parse(args[a++], ps[i].ParameterType);
                else values[i] = ps[i].DefaultValue;
            }
            var result = m.Invoke(m.IsStatic ? null : target, values);
            Report(typeName + "." + method, result, target as MonoBehaviour);
            Player.Frames(1);
        }

        static bool IsDelegate(Type t) => typeof(Delegate).IsAssignableFrom(t);

        /// <summary>`Head.a.b`: Head a component on the object (or a type), then fields or properties.</summary>
        static bool MemberPath(GameObject go, string path, out object target, out Type type)
        {
            target = null; type = null;
            var parts = path.Split('.');
            for (int i = parts.Length - 1; i > 0; i--)
            {
                var head = string.Join(".", parts.Take(i));
                object obj = go?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == head || c.GetType().FullName == head);
                Type t = obj?.GetType() ?? FindType(head);
                if (t == null) continue;
                foreach (var name in parts.Skip(i))
                {
                    if (!Member(t, obj, name, out obj)) throw new InvalidOperationException("no field or property " + name + " on " + t.Name);
                    if (obj == null) throw new InvalidOperationException(name + " is null");
                    t = obj.GetType();
                }
                target = obj; type = t;
                return true;
            }
            return false;
        }

        static bool Member(Type type, object target, string name, out object value)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | (target != null ? BindingFlags.Instance : 0) | BindingFlags.FlattenHierarchy;
            value = null;
            if (type.GetField(name, flags) is FieldInfo f) { value = f.GetValue(f.IsStatic ? null : target); return true; }
            if (type.GetProperty(name, flags) is PropertyInfo p && p.GetIndexParameters().Length == 0 && p.GetGetMethod(true) is MethodInfo g)
            {
                value = g.Invoke(g.IsStatic ? null : target, null);
                return true;
            }
            return false;
        }

        static Type FindType(string name) => AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .Where(t => t.Name == name || t.FullName == name).OrderBy(t => t.Namespace == null ? 0 : 1).FirstOrDefault();

        static object Parse(string s, Type t)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            if (t == typeof(string)) return s;
            if (t == typeof(object)) return s;
            if (s == "null") return null;
            if (t == typeof(GameObject)) return Find(s);
            if (typeof(Component).IsAssignableFrom(t)) return Find(s).GetComponent(t);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (Nullable.GetUnderlyingType(t) is Type u) return Parse(s, u);
            if (t == typeof(Vector2)) { var p = s.Split(','); return new Vector2(Num(p[0]), Num(p[1])); }
            if (t == typeof(Vector3)) { var p = s.Split(','); return new Vector3(Num(p[0]), Num(p[1]), p.Length > 2 ? Num(p[2]) : 0); }
            if (t == typeof(Sprite)) return Sprite.Placeholder(s);
            if (s.StartsWith("[") || s.StartsWith("{")) return Newtonsoft.Json.JsonConvert.DeserializeObject(s, t);
            return Convert.ChangeType(s, t, inv);
        }

        /// <summary>A delegate of the given type that prints its arguments.</summary>
        static Delegate Printer(Type delegateType, string label)
        {
            var invoke = delegateType.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var print = typeof(Commands).GetMethod(nameof(PrintCallback), BindingFlags.NonPublic | BindingFlags.Static);
            var array = System.Linq.Expressions.Expression.NewArrayInit(typeof(object), ps.Select(p => System.Linq.Expressions.Expression.Convert(p, typeof(object))));
            System.Linq.Expressions.Expression body = System.Linq.Expressions.Expression.Call(print, System.Linq.Expressions.Expression.Constant(label), array);
            if (invoke.ReturnType != typeof(void)) body = System.Linq.Expressions.Expression.Block(body, System.Linq.Expressions.Expression.Default(invoke.ReturnType));
            return System.Linq.Expressions.Expression.Lambda(delegateType, body, ps).Compile();
        }

        static void PrintCallback(string label, object[] args) => Say("[callback] " + label + "(" + string.Join(", ", args.Select(Show)) + ")");

        public static string Show(object o)
        {
            switch (o)
            {
                case null: return "null";
                case string s: return "\"" + s + "\"";
                case Object uo: return uo == null ? "null (destroyed)" : uo.name + " (" + uo.GetType().Name + " #" + uo.GetInstanceID() + ")";
                case bool b: return b ? "true" : "false";
                case IFormattable f: return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]";
            }
            var text = o.ToString();
            return text == o.GetType().ToString() ? Newtonsoft.Json.JsonConvert.SerializeObject(o, new ObjectName()) : text;
        }

        /// <summary>Inside a value shown as JSON, an engine object is written as Show writes it.</summary>
        sealed class ObjectName : Newtonsoft.Json.JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override bool CanRead => false;
            public override object ReadJson(Newtonsoft.Json.JsonReader r, Type t, object v, Newtonsoft.Json.JsonSerializer s) => throw new NotSupportedException();
            public override void WriteJson(Newtonsoft.Json.JsonWriter w, object v, Newtonsoft.Json.JsonSerializer s) => w.WriteValue(Show(v));
        }

        static void Report(string label, object result, MonoBehaviour owner)
        {
            switch (result)
            {
                case null: return;
                case IEnumerator e when owner != null:
                    owner.StartCoroutine(Finish(e, label));
                    return;
            }
            var asTask = result.GetType().GetMethod("AsTask", Type.EmptyTypes);
            if (asTask != null) result = asTask.Invoke(result, null);
            if (result is Task task)
            {
                task.ContinueWith(t =>
                {
                    if (t.IsFaulted) Debug.LogError("[task] " + label + " failed: " + t.Exception.InnerException.Message);
                    else
                    {
                        var r = t.GetType().IsGenericType ? t.GetType().GetProperty("Result").GetValue(t) : null;
                        Say("[task] " + label + " done" + (r != null && r.GetType().Name != "VoidTaskResult" ? ": " + Show(r) : ""));
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
                return;
            }
            Say("[call] " + label + " -> " + Show(result));
        }

        static IEnumerator Finish(IEnumerator e, string label)
        {
            yield return e;
            Say("[coroutine] " + label + " done");
        }

        // ---- tree ----
        public static string Tree(GameObject root)
        {
            var sb = new StringBuilder();
            void Walk(Transform t, int depth)
            {
                var go = t.gameObject;
                sb.Append(new string(' ', depth * 2)).Append(go.name);
                if (!go.activeSelf) sb.Append(" [inactive]");
                var comps = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
                if (comps.Any()) sb.Append(" {").Append(string.Join(", ", comps)).Append('}');
                if (t is RectTransform rt && rt.anchoredPosition != Vector2.zero) sb.Append(" pos=").Append(rt.anchoredPosition);
                else if (!(t is RectTransform) && t.localPosition != Vector3.zero) sb.Append(" pos=").Append(t.localPosition);
                if (t.localEulerAngles.z != 0) sb.Append(" rot=").Append(t.localEulerAngles.z.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture));
                foreach (var extra in Describe.Select(d => d(go)).Where(s => !string.IsNullOrEmpty(s))) sb.Append(' ').Append(extra);
                sb.AppendLine();
                foreach (Transform ch in t) Walk(ch, depth + 1);
            }
            if (root != null) Walk(root.transform, 0);
            else foreach (var r in Player.Roots()) Walk(r.transform, 0);
            return sb.ToString().TrimEnd();
        }

        /// <summary>What each stand-in adds to a tree line (texts, sprites, states).</summary>
        public static readonly List<Func<GameObject, string>> Describe = new List<Func<GameObject, string>>
        {
            go => go.GetComponent<UnityEngine.UI.Image>() is UnityEngine.UI.Image i ? "sprite=" + (i.sprite == null ? "none" : i.sprite.name + " " + i.sprite.rect.width + "x" + i.sprite.rect.height) + (i.enabled ? "" : " (disabled)") : null,
            go => go.GetComponent<UnityEngine.UI.Text>() is UnityEngine.UI.Text t ? "text=\"" + t.text + "\"" : null,
            go => go.GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text t ? "text=\"" + t.text + "\"" : null,
            go => go.GetComponent<UnityEngine.UI.Selectable>() is UnityEngine.UI.Selectable s && !s.interactable ? "(not interactable)" : null,
            go => go.GetComponent<AudioSource>() is AudioSource a && a.isPlaying ? "playing=" + a.clip?.name : null,
            go => go.transform is RectTransform r && r.anchorMin != r.anchorMax ? "anchors=" + r.anchorMin + "-" + r.anchorMax : null,
        };
    }
}

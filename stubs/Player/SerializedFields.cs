// The plain form of Unity's scene serialization for objects a scene builder creates: a null
// serialized field of type GameObject, Transform/RectTransform or a concrete component gets a child
// GameObject named after the field, holding that component; a null Sprite, AudioClip, Texture or
// Material gets a blank placeholder named after the field.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStub
{
    public static class SerializedFields
    {
        public static IEnumerable<FieldInfo> Of(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        internal static void Fill(List<Component> created)
        {
            foreach (var c in created.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Fill(c, new List<Type>());
        }

        static void Fill(Component c, List<Type> chain)
        {
            if (c.GetType().Assembly == typeof(SerializedFields).Assembly) return;
            chain.Add(c.GetType());
            foreach (var f in Of(c.GetType()))
            {
                // A null reference in one of these fields is filled with a new child or
                // placeholder here, unlike Unity, which leaves an unassigned object reference
                // field null.
                if (f.IsDefined(typeof(HideInInspector), false) || f.GetValue(c) is object v && !(v is Object o && o == null)) continue;
                var ft = f.FieldType;
                if (ft == typeof(GameObject)) f.SetValue(c, Child(c, f.Name).gameObject);
                else if (ft == typeof(Transform)) f.SetValue(c, Child(c, f.Name));
                else if (ft == typeof(RectTransform)) { var t = Child(c, f.Name); t.gameObject.UseRectTransform(); f.SetValue(c, t.gameObject.transform); }
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !chain.Contains(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
                {
                    var go = Child(c, f.Name).gameObject;
                    var comp = go.AddComponent(ft);
                    f.SetValue(c, comp);
                    Fill(comp, chain);
                }
                else if (ft == typeof(Sprite)) f.SetValue(c, Sprite.Placeholder(f.Name));
                else if (ft == typeof(AudioClip)) f.SetValue(c, AudioClip.Create(f.Name, 44100, 1, 44100, false));
                else if (ft == typeof(Texture) || ft == typeof(Texture2D)) f.SetValue(c, new Texture2D(1, 1) { name = f.Name });
                else if (ft == typeof(Material)) f.SetValue(c, new Material((Shader)null) { name = f.Name });
            }
            chain.RemoveAt(chain.Count - 1);
        }

        static Transform Child(Component owner, string name)
        {
            var go = new GameObject(name);
            if (owner.transform is RectTransform) go.UseRectTransform();
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }
    }

    /// <summary>Object.Instantiate: a deep copy of the hierarchy and its components; references
    /// inside the copied hierarchy point at the copies.</summary>
    static class Cloner
    {
        static readonly FieldInfo[] skip =
        {
            typeof(Object).GetField("destroyed", BindingFlags.Instance | BindingFlags.NonPublic),
            typeof(Component).GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic),
            typeof(Component).GetField("awoken", BindingFlags.Instance | BindingFlags.NonPublic),
            typeof(MonoBehaviour).GetField("started", BindingFlags.Instance | BindingFlags.NonPublic),
            typeof(Transform).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic),
            typeof(Transform).GetField("parentT", BindingFlags.Instance | BindingFlags.NonPublic),
        };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                var go = (GameObject)Clone(comp.gameObject, parent, worldPositionStays);
                int index = comp.gameObject.components.IndexOf(comp);
                return go.components[index];
            }
            if (!(original is GameObject src))
            {
                // Any other Object gets a shallow member copy here, so a list or nested class
                // inside it is shared with the original, unlike Unity, whose Instantiate gives the
                // copy its own serialized values.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject result = null;
            Player.Build(() =>
            {
                result = CopyTree(src, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                result.name = src.name + "(Clone)";
                if (parent != null) result.transform.SetParent(parent, worldPositionStays);
            }, false);
            return result;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform) { tag = src.tag, layer = src.layer };
            go.active = src.active;
            map[src] = go;
            CopyFields(src.transform, go.transform, map);
            map[src.transform] = go.transform;
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(go);
                    go.components.Add(copy);
                    map[c] = copy;
                    Player.ComponentAdded(copy);
                }
            foreach (var ch in src.transform.children)
            {
                var child = CopyTree(ch.gameObject, map);
                child.transform.SetParent(go.transform, false);
                CopyFields(ch, child.transform, map);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Cloner).Assembly;
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || skip.Contains(f)) continue;
                    bool own = t.Assembly == typeof(Cloner).Assembly;
                    if (!own && !engine && (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map, 0));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                // A delegate in a copied field keeps pointing at the original's target here,
                // unlike Unity, which does not serialize delegates and gives the copy only what
                // its constructor sets.
                case Delegate _: return value;
                // Nesting stops at four levels here, and deeper values are shared with the
                // original; Unity's serialization goes ten levels deep.
                case Array a when depth < 4:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case System.Collections.IList list when depth < 4 && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var l = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) l.Add(Remap(item, map, depth + 1));
                    return l;
            }
            var type = value.GetType();
            if (depth < 4 && type.IsClass && type.IsSerializable && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                && type.Assembly != typeof(object).Assembly)
            {
                var copy = Activator.CreateInstance(type, true);
                foreach (var f in SerializedFields.Of(type)) f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                return copy;
            }
            // A value of an unserialized type, such as a Dictionary, is shared with the original
            // here, while in Unity the copy keeps what its constructor sets.
            return value;
        }
    }
}

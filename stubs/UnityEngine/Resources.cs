// Stand-in for UnityEngine.Resources, TextAsset and AssetBundle: Resources serves what the start
// registered, else a blank placeholder; an AssetBundle reads a pack (a zip with a manifest of its assets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

        /// <summary>Puts an asset at a Resources path (stand-in only; the start fills the registry).</summary>
        public static void Register(string path, Object asset) => registry[Normalize(path)] = asset;

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = Normalize(path);
            if (registry.TryGetValue(key, out var asset) && asset != null)
            {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            }
            // A missing asset gives a blank placeholder Sprite, Texture or AudioClip here, and
            // null with a log line for a prefab or component, where Unity returns null without
            // logging.
            return Placeholder(key, systemTypeInstance);
        }

        static Object Placeholder(string key, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Debug.Log("[resources] no prefab at " + key);
                return null;
            }
            if (placeholders.TryGetValue((key, type), out var made) && made != null) return made;
            string name = key.Substring(key.LastIndexOf('/') + 1);
            if (type == typeof(Sprite)) made = Sprite.Placeholder(name);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) made = new Texture2D(4, 4) { name = name };
            else if (type == typeof(AudioClip)) made = AudioClip.Create(name, 44100, 1, 44100, false);
            else return null;
            placeholders[(key, type)] = made;
            return made;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var key = Normalize(path);
            return registry.Where(kv => (key == "" || kv.Key == key || kv.Key.StartsWith(key + "/")) && kv.Value != null && systemTypeInstance.IsInstanceOfType(kv.Value))
                .Select(kv => kv.Value).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// The load runs at once and the request is already finished on return, unlike Unity, where
        /// it completes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { loaded = Load(path, type) };
            r.FinishOperation();
            return r;
        }

        /// <summary>
        /// Nothing is unloaded; the operation only reports itself finished.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.FinishOperation();
            return op;
        }

        /// <summary>
        /// An empty body: the asset stays loaded, unlike Unity, which frees it.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    public class TextAsset : Object
    {
        readonly byte[] content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => Encoding.UTF8.GetString(content);
        public byte[] bytes => content;
        public override string ToString() => text;
    }

    /// <summary>
    /// A pack: a zip whose manifest.json names its assets, {"assets":[{"name", "type", ...}]}. A
    /// GameObject asset is an inactive prefab carrying the component class its "component" names
    /// (full name) and the empty children its "children" names; a Sprite, Texture2D, AudioClip or TextAsset is read from the zip's "file".
    /// </summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        class Entry { public string name, type, component, file; public List<string> children; }
        class Manifest { public List<Entry> assets = new List<Entry>(); }

        Dictionary<string, byte[]> files;
        List<Entry> assets;
        readonly Dictionary<string, Object> made = new Dictionary<string, Object>();

        /// <summary>The pack of a file that exists and reads as a pack; null and a log line otherwise.</summary>
        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        /// <summary>
        /// crc and offset are ignored, so no checksum is checked and the file is read from its
        /// start, while Unity verifies the crc and begins reading at offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var b = new AssetBundle { name = Path.GetFileName(path), files = new Dictionary<string, byte[]>() };
            try
            {
                using (var zip = System.IO.Compression.ZipFile.OpenRead(path))
                    foreach (var e in zip.Entries)
                        using (var s = e.Open()) { var m = new MemoryStream(); s.CopyTo(m); b.files[e.FullName] = m.ToArray(); }
                b.assets = Newtonsoft.Json.JsonConvert.DeserializeObject<Manifest>(Encoding.UTF8.GetString(b.files["manifest.json"])).assets;
            }
            catch (Exception e) when (e is InvalidDataException || e is KeyNotFoundException || e is Newtonsoft.Json.JsonException || e is IOException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + b.name + "'.");
                return null;
            }
            loaded.Add(b);
            return b;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => LoadFromFileAsync(path, crc, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            var r = new AssetBundleCreateRequest { bundle = LoadFromFile(path, crc, offset) };
            r.FinishOperation();
            return r;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var b in loaded.ToArray()) b.Unload(unloadAllObjects);
        }

        public bool isStreamedSceneAssetBundle => false;
        public bool Contains(string name) => assets.Any(a => a.name == name);
        public string[] GetAllAssetNames() => assets.Select(a => a.name).ToArray();
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            var entry = assets.FirstOrDefault(a => a.name == name && IsOf(a, type));
            if (entry == null) return null;
            if (!made.TryGetValue(name + "|" + entry.type, out var asset) || asset == null)
                made[name + "|" + entry.type] = asset = Make(entry);
            return asset;
        }
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public Object[] LoadAllAssets(Type type) => assets.Where(a => IsOf(a, type)).Select(a => LoadAsset(a.name, type)).Where(a => a != null).ToArray();
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public AssetBundleRequest LoadAssetAsync(string name) => Request(LoadAsset(name));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => Request(LoadAsset(name, type));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => Request(LoadAsset(name, typeof(T)));
        public AssetBundleRequest LoadAllAssetsAsync() => Request(null);
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object => Request(null);

        static Type TypeOf(Entry e) => e.type switch
        {
            "GameObject" => typeof(GameObject), "Sprite" => typeof(Sprite), "Texture2D" => typeof(Texture2D),
            "AudioClip" => typeof(AudioClip), "TextAsset" => typeof(TextAsset), _ => null,
        };

        static bool IsOf(Entry e, Type type) => TypeOf(e) != null && type.IsAssignableFrom(TypeOf(e));

        Object Make(Entry e)
        {
            switch (e.type)
            {
                case "GameObject":
                    var go = new GameObject(e.name);
                    go.SetActive(false);
                    var component = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(e.component ?? "")).FirstOrDefault(t => t != null);
                    if (component != null) go.AddComponent(component);
                    else Debug.LogError("The pack " + name + " names a missing class: " + e.component);
                    foreach (var child in e.children ?? new List<string>()) new GameObject(child).transform.SetParent(go.transform, false);
                    return go;
                case "Sprite":
                case "Texture2D":
                    var tex = new Texture2D(2, 2) { name = e.name };
                    tex.LoadImage(files[e.file]);
                    if (e.type == "Texture2D") return tex;
                    var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    sprite.name = e.name;
                    return sprite;
                case "AudioClip":
                    return UnityStub.AudioDecoder.Decode(files[e.file], AudioType.UNKNOWN, e.name);
                default:
                    return new TextAsset(Encoding.UTF8.GetString(files[e.file])) { name = e.name };
            }
        }

        static AssetBundleRequest Request(Object asset)
        {
            var r = new AssetBundleRequest { loaded = asset };
            r.FinishOperation();
            return r;
        }

        /// <summary>Unloads the pack: the object compares equal to null afterwards, and its prefabs are destroyed.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            // Prefabs made from the pack are destroyed whatever unloadAllLoadedObjects says,
            // whereas Unity destroys loaded objects only when it is true.
            foreach (var go in made.Values.OfType<GameObject>()) if (go) Destroy(go);
            destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle => bundle;
    }

    public class AssetBundleRequest : ResourceRequest
    {
        /// <summary>
        /// Always empty, and LoadAllAssetsAsync leaves asset null, unlike Unity, which fills
        /// allAssets with the loaded assets.
        /// </summary>
        public Object[] allAssets => new Object[0];
    }
}

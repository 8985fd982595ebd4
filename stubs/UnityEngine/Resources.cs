// Stand-in for UnityEngine.Resources, TextAsset and AssetBundle: Resources serves what the start
// registered, else a blank placeholder; an AssetBundle opens a file that exists but holds no assets.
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
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { loaded = Load(path, type) };
            r.FinishOperation();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.FinishOperation();
            return op;
        }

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

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        /// <summary>A bundle for a file that exists (it holds no assets); null and a log line otherwise.</summary>
        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var b = new AssetBundle { name = Path.GetFileName(path) };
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
        public bool Contains(string name) => false;
        public string[] GetAllAssetNames() => new string[0];
        public Object LoadAsset(string name) => null;
        public Object LoadAsset(string name, Type type) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public Object[] LoadAllAssets() => new Object[0];
        public Object[] LoadAllAssets(Type type) => new Object[0];
        public T[] LoadAllAssets<T>() where T : Object => new T[0];
        public AssetBundleRequest LoadAssetAsync(string name) => Request();
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => Request();
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => Request();
        public AssetBundleRequest LoadAllAssetsAsync() => Request();
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object => Request();

        static AssetBundleRequest Request()
        {
            var r = new AssetBundleRequest();
            r.FinishOperation();
            return r;
        }

        /// <summary>Unloads the bundle: the object compares equal to null afterwards.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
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
        public Object[] allAssets => new Object[0];
    }
}

// Stand-in for UnityEngine.SceneManagement (headless engine stand-in): a scene is built by the
// builder that the start registered under its name; a name with no builder loads an empty scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStub;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct Scene
    {
        internal string sceneName;
        public string name => sceneName;
        /// <summary>
        /// The path is always the name under one fixed folder with the .unity extension, whereas
        /// Unity returns the path where the scene asset really is.
        /// </summary>
        public string path => sceneName == null ? null : "Assets/Scenes/" + sceneName + ".unity";
        public int buildIndex => SceneManager.IndexOf(sceneName);
        public bool isLoaded => sceneName != null && SceneManager.loaded.Contains(sceneName);
        public int handle => sceneName == null ? 0 : sceneName.GetHashCode();
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => sceneName != null;
        public GameObject[] GetRootGameObjects() { var n = sceneName; return Player.Roots().Where(g => SceneManager.SceneOf(g).sceneName == n).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.sceneName == b.sceneName;
        public static bool operator !=(Scene a, Scene b) => a.sceneName != b.sceneName;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        internal static readonly List<string> loaded = new List<string>();
        static readonly Dictionary<GameObject, string> owner = new Dictionary<GameObject, string>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> queue = new List<(string, LoadSceneMode, AsyncOperation)>();
        static string active;
        const string Kept = "DontDestroyOnLoad";

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Registers the builder of a scene (the start does this).</summary>
        public static void Register(string name, Action build)
        {
            builders.RemoveAll(b => b.name == name);
            builders.Add((name, build));
        }
        internal static int IndexOf(string name) => builders.FindIndex(b => b.name == name);
        public static int sceneCount => loaded.Count;
        public static int sceneCountInBuildSettings => builders.Count;

        internal static void Adopt(GameObject go)
        {
            if (go.keep) owner[go] = Kept;
            else if (active != null && !owner.ContainsKey(go)) owner[go] = active;
        }
        internal static Scene SceneOf(GameObject go)
        {
            var root = go.transform.root.gameObject;
            if (root.keep) return new Scene { sceneName = Kept };
            return new Scene { sceneName = owner.TryGetValue(root, out var n) ? n : active };
        }

        public static Scene GetActiveScene() => new Scene { sceneName = active };
        /// <summary>
        /// Only the plain name is matched here; Unity also finds a loaded scene by its path.
        /// </summary>
        public static Scene GetSceneByName(string name) => loaded.Contains(name) ? new Scene { sceneName = name } : default;
        public static Scene GetSceneAt(int index) => new Scene { sceneName = loaded[index] };
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = GetActiveScene();
            active = scene.name;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(int index) => LoadScene(builders[index].name);
        public static void LoadScene(int index, LoadSceneMode mode) => LoadScene(builders[index].name, mode);
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            Debug.Log("[scene] loading " + name);
            queue.Add((name, mode, null));
        }
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(builders[index].name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Debug.Log("[scene] loading " + name);
            queue.Add((name, mode, op));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            // Nothing checks that the scene is loaded or that other scenes remain, so an operation
            // is always returned and always finishes; Unity returns null instead when a scene
            // cannot be unloaded, such as the only loaded one.
            var op = new AsyncOperation();
            Player.Post(() => { Unload(name); op.FinishOperation(); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);
        /// <summary>
        /// The options argument is ignored, so UnloadAllEmbeddedSceneObjects has no extra effect
        /// here.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string name, UnloadSceneOptions options) => UnloadSceneAsync(name);

        static void Unload(string name)
        {
            foreach (var r in Player.Roots().Where(g => !g.keep && SceneOf(g).sceneName == name)) Player.DestroyNow(r);
            loaded.Remove(name);
            sceneUnloaded?.Invoke(new Scene { sceneName = name });
            if (active == name) active = loaded.LastOrDefault();
        }

        /// <summary>Loads the queued scenes (end of frame, or at once from the start).</summary>
        public static void ProcessPending()
        {
            while (queue.Count > 0)
            {
                var (name, mode, op) = queue[0];
                queue.RemoveAt(0);
                if (op != null && !op.allowSceneActivation) { queue.Insert(0, (name, mode, op)); return; }
                if (mode == LoadSceneMode.Single)
                    foreach (var s in loaded.ToArray()) Unload(s);
                loaded.Add(name);
                var previous = active;
                if (mode == LoadSceneMode.Single || active == null) active = name;
                var build = builders.FirstOrDefault(b => b.name == name).build;
                string holder = active;
                active = name;
                Player.Build(() => build?.Invoke(), true);
                active = holder;
                Time.levelLoadTime = Time.timeAsDouble;
                if (build == null) Debug.Log("scene " + name + " loaded (empty)");
                else Debug.Log("scene " + name + " loaded");
                sceneLoaded?.Invoke(new Scene { sceneName = name }, mode);
                if (previous != active) activeSceneChanged?.Invoke(new Scene { sceneName = previous }, GetActiveScene());
                op?.FinishOperation();
            }
        }

        internal static void ResetScenes()
        {
            loaded.Clear(); owner.Clear(); queue.Clear(); active = null;
        }
    }
}

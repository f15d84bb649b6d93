// Stand-in for UnityEngine.SceneManagement: scenes kept in memory, built by host-registered builders, loaded a frame later.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        static int nextHandle;
        internal readonly string name, path;
        internal readonly int buildIndex, handle = ++nextHandle;
        internal bool loaded, valid = true;
        internal readonly List<Transform> roots = new List<Transform>();

        internal SceneData(string name, int buildIndex, string path = "")
        {
            this.name = name;
            this.buildIndex = buildIndex;
            this.path = path;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onCompleted;
        bool allow = true;

        /// <summary>
        /// No progress value is kept, unlike Unity's AsyncOperation, which reports one from 0 to 1.
        /// </summary>
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get => allow; set => allow = value; }

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }

        internal void Complete()
        {
            isDone = true;
            onCompleted?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.valid && data.loaded;
        public int handle => data?.handle ?? 0;
        public bool IsValid() => data != null && data.valid;

        public GameObject[] GetRootGameObjects()
        {
            var r = new List<GameObject>();
            if (data != null) foreach (Transform t in data.roots) r.Add(t.gameObject);
            return r.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        sealed class Pending
        {
            internal AsyncOperation op;
            internal string name;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal int frame;
        }

        static readonly List<string> buildNames = new List<string>();
        static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>();
        static readonly List<Pending> pending = new List<Pending>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // Host: the code that fills the scene of that name when it loads. Build index = registration order
        // (registering a name again replaces its builder). Kept across EngineLoop.Reset.
        public static void RegisterBuilder(string name, Action<Scene> build)
        {
            if (!builders.ContainsKey(name)) buildNames.Add(name);
            builders[name] = build;
        }

        public static int sceneCount => EngineLoop.scenes.Count;

        public static Scene GetActiveScene() => new Scene(EngineLoop.ActiveScene());

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !EngineLoop.scenes.Contains(scene.data)) return false;
            SetActive(scene.data);
            return true;
        }

        static void SetActive(SceneData s)
        {
            SceneData old = EngineLoop.activeScene;
            if (old == s) return;
            EngineLoop.activeScene = s;
            activeSceneChanged?.Invoke(new Scene(old), new Scene(s));
        }

        public static Scene GetSceneAt(int index) => new Scene(EngineLoop.scenes[index]);

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in EngineLoop.scenes) if (s.name == name || s.path == name) return new Scene(s);
            return default;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (SceneData s in EngineLoop.scenes) if (s.buildIndex == buildIndex) return new Scene(s);
            return default;
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var p = new Pending { op = new AsyncOperation(), name = sceneName, mode = mode, frame = Time.frameCount };
            pending.Add(p);
            return p.op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            // Queues an unload even of the last loaded scene, which Unity does not allow.
            var p = new Pending { op = new AsyncOperation(), unload = scene.data, frame = Time.frameCount };
            pending.Add(p);
            return p.op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null || !scene.IsValid()) return;
            EngineLoop.MoveToScene(go, scene.data);
        }

        internal static void ProcessPending()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (p.frame >= Time.frameCount) continue;
                if (p.unload == null && !p.op.allowSceneActivation) continue;
                pending.Remove(p);
                if (p.unload != null)
                {
                    if (p.unload.valid) Unload(p.unload);
                    p.op.Complete();
                }
                else Load(p);
            }
        }

        static void Load(Pending p)
        {
            string name = p.name.Contains("/") ? System.IO.Path.GetFileNameWithoutExtension(p.name) : p.name;
            var sd = new SceneData(name, buildNames.IndexOf(name), p.name.Contains("/") ? p.name : "");
            SceneData outer = EngineLoop.loadingScene;
            EngineLoop.loadingScene = sd;
            if (p.mode == LoadSceneMode.Single)
                foreach (SceneData s in EngineLoop.scenes.ToArray()) Unload(s);
            EngineLoop.scenes.Add(sd);
            try
            {
                // An unregistered name loads an empty scene here, where Unity logs an error and
                // loads nothing for a scene not in the build.
                if (builders.TryGetValue(name, out Action<Scene> build)) build(new Scene(sd));
            }
            catch (Exception e) { Debug.LogException(e); }
            EngineLoop.loadingScene = outer;
            sd.loaded = true;
            if (p.mode == LoadSceneMode.Single)
            {
                Time.levelLoad = Time.scaled;
                SetActive(sd);
            }
            else if (EngineLoop.activeScene == null) SetActive(sd);
            foreach (Transform t in sd.roots.ToArray()) EngineLoop.RefreshActive(t.gameObject);
            sceneLoaded?.Invoke(new Scene(sd), p.mode);
            p.op.Complete();
        }

        static void Unload(SceneData s)
        {
            s.loaded = false;
            foreach (Transform t in s.roots.ToArray()) EngineLoop.DestroyNow(t.gameObject);
            EngineLoop.scenes.Remove(s);
            s.valid = false;
            if (EngineLoop.activeScene == s)
            {
                EngineLoop.activeScene = null;
                foreach (SceneData o in EngineLoop.scenes) if (o.loaded) { SetActive(o); break; }
            }
            sceneUnloaded?.Invoke(new Scene(s));
        }

        // World reset: pending loads dropped, and the scene events' subscribers (the old world's) removed.
        internal static void ResetState()
        {
            pending.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}

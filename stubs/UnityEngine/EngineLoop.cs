// Stand-in for the engine's player loop: simulated frames in Unity's order, the object registry, activation and destruction.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FrameTime { get; set; } = 1f / 60f;
        public static event Action OnReset;
        internal static event Action<float> PreUpdate;
        internal static event Action<float> PhysicsStep;
        internal static event Action<float> AnimationStep;

        static int lastId;
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<Type, List<Component>> byType = new Dictionary<Type, List<Component>>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene, loadingScene;
        static SceneData ddol;

        internal static int NewId() => ++lastId;

        // Host: a GameObject in no scene, like a prefab asset: never active itself, its Instantiate copies go
        // into the active scene. Parent children to it before adding their components (no Awake on assets).
        public static GameObject NewPrefab(string name) => new GameObject(name, (SceneData)null, typeof(Transform));

        public static void Reset()
        {
            foreach (GameObject g in gameObjects)
            {
                g.destroyed = true;
                g.activeInHier = false;
                foreach (Component c in g.comps) c.destroyed = true;
            }
            foreach (ScriptableObject so in scriptables) so.destroyed = true;
            gameObjects.Clear(); scriptables.Clear(); behaviours.Clear(); byType.Clear(); startQueue.Clear(); pendingDestroy.Clear();
            scenes.Clear(); activeScene = null; loadingScene = null; ddol = null;
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            Random.InitState(0);
            SceneManagement.SceneManager.ResetState();
            Application.ResetState();
            Resources.ResetState();
            PlayerPrefs.ResetState();
            OnReset?.Invoke();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void RunSeconds(float unscaledSeconds)
        {
            Step((int)Math.Ceiling(unscaledSeconds / FrameTime - 1e-4));
        }

        public static bool RunUntil(Func<bool> done, float maxUnscaledSeconds)
        {
            double start = Time.unscaled;
            while (!done())
            {
                if (Time.unscaled - start >= maxUnscaledSeconds - 1e-9) return false;
                Frame();
            }
            return true;
        }

        static void Frame()
        {
            Time.BeginFrame(FrameTime);
            SceneManagement.SceneManager.ProcessPending();
            StartPass();
            while (Time.FixedStepDue())
            {
                Time.inFixed = true;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    MethodSet m = MessageDispatch.For(mb.GetType());
                    if (m.fixedUpdate != null && mb.live && mb.started) MessageDispatch.CallMessage(mb, m.fixedUpdate);
                }
                Run(PhysicsStep, Time.fixedDeltaTime);
                Coroutines.RunFixed();
                Time.inFixed = false;
            }
            Run(PreUpdate, Time.deltaTime);
            StartPass();
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                MethodSet m = MessageDispatch.For(mb.GetType());
                if (m.update != null && mb.live && mb.started) MessageDispatch.CallMessage(mb, m.update);
            }
            Coroutines.RunFrame();
            Invokes.Run();
            Run(AnimationStep, Time.deltaTime);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                MethodSet m = MessageDispatch.For(mb.GetType());
                if (m.lateUpdate != null && mb.live && mb.started) MessageDispatch.CallMessage(mb, m.lateUpdate);
            }
            Coroutines.RunEndOfFrame();
            // Destroyed objects go away only after the end-of-frame coroutines, so those
            // coroutines still see them; Unity finishes pending destroys before rendering, which
            // comes before WaitForEndOfFrame.
            ProcessDestroys();
            Application.ProcessQuit();
        }

        static void Run(Action<float> step, float dt)
        {
            if (step == null) return;
            foreach (Action<float> a in step.GetInvocationList())
            {
                try { a(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void StartPass()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.started || !mb.live || mb.destroyed) continue;
                    mb.started = true;
                    if (MessageDispatch.CallMessage(mb, MessageDispatch.For(mb.GetType()).start) is System.Collections.IEnumerator e)
                        Coroutines.Start(mb, e, "Start");
                }
            }
        }

        internal static void OnApplicationQuit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                MethodSet m = MessageDispatch.For(mb.GetType());
                if (m.onApplicationQuit != null && mb.go.activeInHier) MessageDispatch.CallMessage(mb, m.onApplicationQuit);
            }
        }

        // Each frame, the built-in components of type T that are live: on an active object of a loaded scene
        // and, for a Behaviour, enabled. Creation order.
        internal static IEnumerable<T> ActiveComponents<T>() where T : class
        {
            if (!byType.TryGetValue(typeof(T), out List<Component> list))
            {
                list = new List<Component>();
                foreach (GameObject g in gameObjects) foreach (Component c in g.comps) if (c is T) list.Add(c);
                byType[typeof(T)] = list;
            }
            foreach (Component c in list.ToArray())
                if (!c.destroyed && c.go.activeInHier && (!(c is Behaviour b) || b.live)) yield return c as T;
        }

        internal static void RegisterGameObject(GameObject g) => gameObjects.Add(g);
        internal static void RegisterScriptable(ScriptableObject so) => scriptables.Add(so);

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            foreach (var kv in byType) if (kv.Key.IsInstanceOfType(c)) kv.Value.Add(c);
        }

        static void Unregister(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
            foreach (var kv in byType) if (kv.Key.IsInstanceOfType(c)) kv.Value.Remove(c);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject g in gameObjects.ToArray()) if (!g.destroyed) yield return g;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in scriptables.ToArray()) if (!so.destroyed && type.IsInstanceOfType(so)) yield return so;
                yield break;
            }
            foreach (GameObject g in gameObjects.ToArray())
            {
                if (g.destroyed || g.sceneData == null || !g.sceneData.loaded || !(includeInactive || g.activeInHier)) continue;
                if (type == typeof(GameObject)) { yield return g; continue; }
                foreach (Component c in g.comps.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Activation: recompute activeInHierarchy below g, then run Awake/OnEnable/OnDisable where it changed.
        internal static void RefreshActive(GameObject g)
        {
            var changed = new List<GameObject>();
            Collect(g, changed);
            foreach (GameObject x in changed) SyncObject(x);
        }

        static void Collect(GameObject g, List<GameObject> changed)
        {
            bool now = g.ComputeActive();
            if (now == g.activeInHier) return;
            g.activeInHier = now;
            changed.Add(g);
            foreach (Transform c in g.tr.children) Collect(c.gameObject, changed);
        }

        static void SyncObject(GameObject g)
        {
            if (g.destroyed) return;
            foreach (Component c in g.comps.ToArray())
            {
                if (c.destroyed) continue;
                if (g.activeInHier)
                {
                    if (!c.awoken) { c.awoken = true; Run(c.EngineAwake); }
                    if (!g.activeInHier) return;
                }
                if (c is Behaviour b) SyncBehaviour(b);
                if (!g.activeInHier && c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
        }

        internal static void SyncBehaviour(Behaviour b)
        {
            bool want = b.enabledSelf && !b.destroyed && b.awoken && b.go.activeInHier;
            if (want == b.live) return;
            b.live = want;
            if (want)
            {
                Run(b.EngineEnable);
                if (b is MonoBehaviour mb && !mb.started) startQueue.Add(mb);
            }
            else Run(b.EngineDisable);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!c.go.activeInHier) return;
            c.awoken = true;
            Run(c.EngineAwake);
            if (c is Behaviour b) SyncBehaviour(b);
        }

        internal static void QueueDestroy(Object o, float t) => pendingDestroy.Add(new KeyValuePair<Object, double>(o, Time.scaled + t));

        static void ProcessDestroys()
        {
            var due = new List<Object>();
            pendingDestroy.RemoveAll(p => { if (p.Value > Time.scaled + 1e-9) return false; due.Add(p.Key); return true; });
            foreach (Object o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed || o.destroying) return;
            switch (o)
            {
                case GameObject g:
                    DestroyGameObject(g);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    c.destroying = true;
                    if (c is Behaviour b && b.live) { b.live = false; Run(b.EngineDisable); }
                    if (c.awoken) Run(c.EngineDestroy);
                    c.go.comps.Remove(c);
                    c.destroyed = true;
                    Unregister(c);
                    break;
                case ScriptableObject so:
                    so.destroying = true;
                    so.CallMessage(MessageDispatch.For(so.GetType()).onDisable);
                    so.CallMessage(MessageDispatch.For(so.GetType()).onDestroy);
                    so.destroyed = true;
                    scriptables.Remove(so);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject g)
        {
            var all = new List<GameObject>();
            foreach (Transform t in g.tr.GetComponentsInChildren<Transform>(true)) { all.Add(t.gameObject); t.gameObject.destroying = true; }
            foreach (GameObject x in all)
                foreach (Component c in x.comps.ToArray())
                    if (c is Behaviour b && b.live) { b.live = false; Run(b.EngineDisable); }
            foreach (GameObject x in all)
                foreach (Component c in x.comps.ToArray())
                    if (c.awoken && !c.destroyed) { c.destroying = true; Run(c.EngineDestroy); }
            if (g.tr.parentTr != null) g.tr.parentTr.children.Remove(g.tr);
            else RemoveRoot(g);
            foreach (GameObject x in all)
            {
                x.destroyed = true;
                x.activeInHier = false;
                gameObjects.Remove(x);
                foreach (Component c in x.comps) { c.destroyed = true; Unregister(c); }
            }
        }

        // Scenes: the one new objects go to (the scene being built, else the active one, made if none).
        internal static SceneData CreationScene() => loadingScene ?? ActiveScene();

        internal static SceneData ActiveScene()
        {
            if (activeScene == null)
            {
                activeScene = new SceneData("Untitled", -1) { loaded = true };
                scenes.Add(activeScene);
            }
            return activeScene;
        }

        internal static SceneData DontDestroyScene => ddol ?? (ddol = new SceneData("DontDestroyOnLoad", -1) { loaded = true });

        internal static void AddRoot(SceneData s, GameObject g)
        {
            if (s != null) s.roots.Add(g.tr);
            SetSceneRecursive(g, s);
        }

        internal static void RemoveRoot(GameObject g) => g.sceneData?.roots.Remove(g.tr);

        internal static void SetSceneRecursive(GameObject g, SceneData s)
        {
            g.sceneData = s;
            foreach (Transform c in g.tr.children) SetSceneRecursive(c.gameObject, s);
        }

        internal static void MoveToScene(GameObject g, SceneData s)
        {
            if (g.sceneData == s) return;
            RemoveRoot(g);
            AddRoot(s, g);
            RefreshActive(g);
        }
    }
}

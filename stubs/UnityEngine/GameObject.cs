// Stand-in for UnityEngine.GameObject: components, activation, tags, layers, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true, activeInHier;
        internal SceneData sceneData;
        internal string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, EngineLoop.CreationScene(), typeof(Transform))
        {
            EngineLoop.RefreshActive(this);
        }

        internal GameObject(string name, SceneData scene, Type transformType)
        {
            this.name = name;
            EngineLoop.RegisterGameObject(this);
            Attach((Transform)Activator.CreateInstance(transformType, true));
            if (scene != null) EngineLoop.AddRoot(scene, this);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        /// <summary>
        /// The stub stores any int as the layer, while Unity reports an error for values outside 0
        /// to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// The stub stores any string as the tag, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = value; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeInHier;
        public SceneManagement.Scene scene => new SceneManagement.Scene(sceneData);

        public bool CompareTag(string tag) => tagName == tag;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            activeSelfFlag = value;
            EngineLoop.RefreshActive(this);
        }

        internal bool ComputeActive() => activeSelfFlag && !destroyed && sceneData != null && sceneData.loaded
            && (tr.parentTr == null || tr.parentTr.gameObject.activeInHier);

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t) tr = t;
            comps.Add(c);
            EngineLoop.RegisterComponent(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return null;
            if (componentType == typeof(RectTransform))
            {
                if (tr is RectTransform) return null;
                return tr.ReplaceWithRect();
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 == typeof(RectTransform) && !(tr is RectTransform)) tr.ReplaceWithRect();
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Serializer.ApplyDefaults(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            GetComponents(l);
            return l.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in comps) if (!c.destroyed && c is T t) results.Add(t);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        // The object itself is always searched; its children only when active (or includeInactive).
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in tr.children)
            {
                if (!includeInactive && !child.gameObject.activeInHier) continue;
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, l);
            var r = new T[l.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)(object)l[i];
            return r;
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> l)
        {
            if (!includeInactive && !activeInHier) return;
            foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
            foreach (Transform child in tr.children) child.gameObject.CollectInChildren(type, includeInactive, l);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = tr; t != null; t = t.parentTr)
            {
                if (!includeInactive && !t.gameObject.activeInHier) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            bool got = activeInHier && MessageDispatch.Deliver(this, methodName, value);
            if (!got) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName)
        {
            bool got = false;
            for (Transform t = tr; t != null; t = t.parentTr)
                if (t.gameObject.activeInHier) got |= MessageDispatch.Deliver(t.gameObject, methodName, null);
            if (!got) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in EngineLoop.AllGameObjects())
            {
                if (!g.activeInHier || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.tr;
                int i = parts.Length - 1;
                while (i > 0 && t.parentTr != null && t.parentTr.name == parts[i - 1]) { t = t.parentTr; i--; }
                if (i == 0 && (!rooted || t.parentTr == null)) return g;
            }
            return null;
        }

        /// <summary>
        /// In this stub a tag that is not defined only finds nothing and returns null, while Unity
        /// throws for such a tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineLoop.AllGameObjects()) if (g.activeInHier && g.tagName == tag) return g;
            return null;
        }
    }
}

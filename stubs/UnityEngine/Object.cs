// Stand-in for UnityEngine.Object: identity, fake null after destruction, Destroy, Instantiate (deep copy), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal int instanceId = EngineLoop.NewId();
        internal bool destroyed, destroying;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;

        internal static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineLoop.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(g)) return;
            if (g.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            EngineLoop.MoveToScene(g, EngineLoop.DontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (Object o in EngineLoop.FindObjects(type, includeInactive)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in EngineLoop.FindObjects(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
    }

    // Instantiate: copies a GameObject hierarchy with its components (serialized fields, references inside remapped),
    // a ScriptableObject by its serialized fields, any other object member by member.
    static class Cloner
    {
        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy;
                var map = new Dictionary<Object, Object>();
                if (original is ScriptableObject)
                {
                    copy = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, copy, map);
                }
                else
                {
                    // Any other object is copied with MemberwiseClone, so its reference-typed
                    // fields stay shared with the original and no Awake or OnEnable runs. Unity
                    // duplicates the object's own data instead.
                    copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                    copy.instanceId = EngineLoop.NewId();
                }
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so)
                {
                    EngineLoop.RegisterScriptable(so);
                    so.CallMessage(MessageDispatch.For(so.GetType()).awake);
                    so.CallMessage(MessageDispatch.For(so.GetType()).onEnable);
                }
                return copy;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            var remap = new Dictionary<Object, Object>();
            GameObject root = CopyTree(srcGo, null, pairs, remap);
            root.name = srcGo.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, remap);

            Transform rt = root.transform;
            SceneData scene = parent != null ? parent.gameObject.sceneData : EngineLoop.CreationScene();
            EngineLoop.AddRoot(scene, root);
            if (parent != null) rt.Link(parent, worldStays);
            if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            else if (parent == null) { rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation; }
            EngineLoop.RefreshActive(root);
            return original is GameObject ? root : remap[original];
        }

        static GameObject CopyTree(GameObject src, Transform parentCopy, List<KeyValuePair<Component, Component>> pairs, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, (SceneData)null, src.transform.GetType());
            g.activeSelfFlag = src.activeSelf;
            g.tagName = src.tag;
            g.layer = src.layer;
            Transform st = src.transform, t = g.transform;
            map[src] = g;
            map[st] = t;
            t.localPos = st.localPos; t.localRot = st.localRot; t.localScl = st.localScl;
            if (parentCopy != null) { t.parentTr = parentCopy; parentCopy.children.Add(t); }
            pairs.Add(new KeyValuePair<Component, Component>(st, t));
            foreach (Component c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).enabledSelf = b.enabledSelf;
                g.Attach(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.children) CopyTree(child.gameObject, t, pairs, map);
            return g;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
            {
                bool standIn = Serializer.IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (standIn ? Serializer.NotSerialized(f) || typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serializer.IsSerialized(f)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth + 1));
                }
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a custom serializable class stays null in this copy. Unity's
            // serializer has no null for such classes, so in Unity the clone gets a new default
            // instance there.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            // Dictionary and HashSet values that reach this point are copied entry by entry,
            // though Unity's serializer does not serialize those types. Dictionary keys are
            // reused, and only the values are cloned.
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
            {
                if (v is IDictionary d)
                {
                    var nd = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry e in d) nd[e.Key] = CloneValue(e.Value, map, depth + 1);
                    return nd;
                }
                var nl = Activator.CreateInstance(t);
                MethodInfo add = t.GetMethod("Add");
                foreach (object e in (IEnumerable)v) add.Invoke(nl, new[] { CloneValue(e, map, depth + 1) });
                return nl;
            }
            if (Serializer.Marked(t) && !(v is Delegate) && t.Namespace != "System")
            {
                // The copy takes the value's runtime type. Without SerializeReference, Unity's
                // serializer rebuilds such a field from its declared type, so a derived instance
                // held in a base-typed field would come back as the base type.
                object nv = t.IsValueType ? v : Serializer.New(t);
                CopyFields(v, nv, map, depth);
                return nv;
            }
            return v;
        }
    }
}

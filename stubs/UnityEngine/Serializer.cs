// Stand-in for the engine serializer's effect on a scene-loaded object: which fields it serializes, what it leaves in null ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        const int MaxDepth = 10;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static bool NotSerialized(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute), false);
        internal static bool Marked(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        internal static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !NotSerialized(f)
               && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        static bool IsElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System")) return false;
            return Marked(t);
        }

        // The serialized fields of a type: its own and its bases' (stand-in engine types: every field not [NonSerialized]).
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] r)) return r;
            var l = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                var own = new List<FieldInfo>();
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (standIn ? !NotSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f)) own.Add(f);
                l.InsertRange(0, own);
            }
            return cache[type] = l.ToArray();
        }

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // After AddComponent / CreateInstance: fill the null serialized fields of the game's own types.
        internal static void ApplyDefaults(Object target)
        {
            if (!IsStandIn(target.GetType())) Fill(target, target as Component, 0);
        }

        static void Fill(object obj, Component owner, int depth)
        {
            for (Type t = obj.GetType(); t != null && !IsStandIn(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!IsSerialized(f)) continue;
                    object v = f.GetValue(obj);
                    if (v == null) f.SetValue(obj, DefaultFor(f.FieldType, f.Name, owner, depth));
                    else if (depth < MaxDepth) FillInside(v, f, obj, owner, depth);
                }
        }

        static void FillInside(object v, FieldInfo f, object obj, Component owner, int depth)
        {
            Type ft = v.GetType();
            if (v is Object || ft.IsPrimitive || ft.IsEnum || v is string) return;
            if (v is IList list)
            {
                Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == null) list[i] = DefaultFor(et, f.Name, owner, depth + 1);
                    else if (!IsStandIn(et) && !et.IsPrimitive && !et.IsEnum && et != typeof(string) && !typeof(Object).IsAssignableFrom(et))
                    {
                        object e = list[i];
                        Fill(e, owner, depth + 1);
                        if (et.IsValueType) list[i] = e;
                    }
                }
            }
            else if (!IsStandIn(ft))
            {
                Fill(v, owner, depth + 1);
                if (ft.IsValueType) f.SetValue(obj, v);
            }
        }

        static object DefaultFor(Type t, string fieldName, Component owner, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // Unassigned engine-object fields get a named blank object here, where Unity leaves
            // such a reference null; fields typed MonoBehaviour, ScriptableObject or a game type
            // still stay null.
            if (typeof(Object).IsAssignableFrom(t))
                return IsStandIn(t) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) ? Placeholder(t, fieldName, owner) : null;
            if (depth >= MaxDepth || !IsElement(t)) return null;
            object o = New(t);
            if (!IsStandIn(t)) Fill(o, owner, depth + 1);
            return o;
        }

        // A blank engine object named after the field: GameObjects and components far off in the owner's scene, assets bare.
        static Object Placeholder(Type t, string fieldName, Component owner)
        {
            if (t.IsAbstract)
            {
                Type concrete = null;
                foreach (Type c in typeof(Object).Assembly.GetTypes())
                    if (!c.IsAbstract && t.IsAssignableFrom(c) && c.IsPublic && (concrete == null || string.CompareOrdinal(c.Name, concrete.Name) < 0)) concrete = c;
                if (concrete == null) return null;
                t = concrete;
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var g = new GameObject(fieldName, owner?.go.sceneData, t == typeof(RectTransform) ? t : typeof(Transform));
                g.transform.position = new Vector3(100000f, -100000f, 100000f);
                Object r = t == typeof(GameObject) ? g : typeof(Transform).IsAssignableFrom(t) ? g.transform : (Object)g.AddComponent(t);
                EngineLoop.RefreshActive(g);
                return r;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(t);
                so.name = fieldName;
                return so;
            }
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = fieldName;
            return o;
        }
    }
}

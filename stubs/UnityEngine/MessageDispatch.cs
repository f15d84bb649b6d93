// Stand-in for the engine's script messages: methods found by name (private ones too), cached per type, called by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MethodSet
    {
        internal MethodInfo awake, onEnable, start, fixedUpdate, update, lateUpdate, onDisable, onDestroy, onApplicationQuit;
    }

    internal static class MessageDispatch
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, MethodSet> sets = new Dictionary<Type, MethodSet>();
        static readonly Dictionary<(Type, string), MethodInfo[]> named = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodSet For(Type t)
        {
            if (sets.TryGetValue(t, out MethodSet s)) return s;
            s = new MethodSet
            {
                awake = NoArg(t, "Awake"), onEnable = NoArg(t, "OnEnable"), start = NoArg(t, "Start"),
                fixedUpdate = NoArg(t, "FixedUpdate"), update = NoArg(t, "Update"), lateUpdate = NoArg(t, "LateUpdate"),
                onDisable = NoArg(t, "OnDisable"), onDestroy = NoArg(t, "OnDestroy"), onApplicationQuit = NoArg(t, "OnApplicationQuit"),
            };
            sets[t] = s;
            return s;
        }

        static MethodInfo NoArg(Type t, string name)
        {
            foreach (MethodInfo m in Find(t, name)) if (m.GetParameters().Length == 0) return m;
            return null;
        }

        // Methods of that name with at most one parameter, the most derived first, overridden ones once.
        internal static MethodInfo[] Find(Type t, string name)
        {
            if (named.TryGetValue((t, name), out MethodInfo[] r)) return r;
            var list = new List<MethodInfo>();
            for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(ScriptableObject) && x != typeof(object); x = x.BaseType)
                foreach (MethodInfo m in x.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition())) continue;
                    list.Add(m);
                }
            return named[(t, name)] = list.ToArray();
        }

        internal static object CallMessage(object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        // SendMessage delivery: every MonoBehaviour of g (enabled or not) that has the method; true if any had it.
        internal static bool Deliver(GameObject g, string method, object arg)
        {
            bool got = false;
            foreach (Component c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                MethodInfo[] ms = Find(c.GetType(), method);
                if (ms.Length == 0) continue;
                got = true;
                Call(mb, ms, method, arg);
            }
            return got;
        }

        // For the stand-in's physics: OnTrigger*/OnCollision*/OnControllerColliderHit(arg) on every MonoBehaviour of target's GameObject.
        internal static bool Send(Component target, string method, object arg) => Deliver(target.gameObject, method, arg);

        static object Call(MonoBehaviour mb, MethodInfo[] ms, string method, object arg)
        {
            MethodInfo zero = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { zero = zero ?? m; continue; }
                if (arg != null ? ps[0].ParameterType.IsInstanceOfType(arg) : false)
                    return CallMessage(mb, m, new[] { arg });
            }
            if (zero != null) return CallMessage(mb, zero);
            Debug.LogError("Failed to call function " + method + " of class " + mb.GetType().Name + (arg == null
                ? ". Calling function " + method + " with no parameters but the function requires 1."
                : ". Calling function " + method + " with the wrong argument type."));
            return null;
        }

        // Invoke / StartCoroutine(string): the method of that name on mb; null (and an error) if it has none.
        internal static object InvokeNamed(MonoBehaviour mb, string method, object arg)
        {
            MethodInfo[] ms = Find(mb.GetType(), method);
            if (ms.Length == 0)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
                return null;
            }
            return Call(mb, ms, method, arg);
        }
    }
}

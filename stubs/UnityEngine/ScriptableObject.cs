// Stand-in for UnityEngine.ScriptableObject: data objects made by CreateInstance (serializer defaults, Awake, OnEnable).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            // An abstract type throws here, where Unity logs an error and returns null.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(so);
            EngineLoop.RegisterScriptable(so);
            MethodSet m = MessageDispatch.For(type);
            so.CallMessage(m.awake);
            so.CallMessage(m.onEnable);
            return so;
        }

        internal void CallMessage(System.Reflection.MethodInfo m) => MessageDispatch.CallMessage(this, m);
    }
}

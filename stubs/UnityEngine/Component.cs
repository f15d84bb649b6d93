// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lifecycle messages, coroutines, Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);

        // Engine hooks: Awake/OnDestroy equivalents for stand-in components; MonoBehaviour routes them to the script's messages.
        internal virtual void EngineAwake() { }
        internal virtual void EngineDestroy() { }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>(false);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessageUpwards(string methodName) => go.SendMessageUpwards(methodName);
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true, live;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (go != null && awoken) EngineLoop.SyncBehaviour(this);
            }
        }

        public bool isActiveAndEnabled => live;

        // Engine hooks: OnEnable/OnDisable equivalents for stand-in behaviours.
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override void EngineAwake() => MessageDispatch.CallMessage(this, MessageDispatch.For(GetType()).awake);
        internal override void EngineEnable() => MessageDispatch.CallMessage(this, MessageDispatch.For(GetType()).onEnable);
        internal override void EngineDisable() => MessageDispatch.CallMessage(this, MessageDispatch.For(GetType()).onDisable);
        internal override void EngineDestroy() => MessageDispatch.CallMessage(this, MessageDispatch.For(GetType()).onDestroy);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator e = MessageDispatch.Find(GetType(), methodName).Length == 0 ? null : MessageDispatch.InvokeNamed(this, methodName, value) as IEnumerator;
            if (e == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Coroutines.Start(this, e, methodName);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.routine == routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        /// <summary>
        /// A negative repeatRate calls the method once here; Unity throws for a nonzero rate at or
        /// below 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);
        public void CancelInvoke() => Invokes.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);
    }
}

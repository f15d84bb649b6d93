// Stand-in for UnityEngine coroutines and yield instructions, and MonoBehaviour.Invoke scheduling, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait) until = -1f;
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Coroutines.Wait wait;
        internal object waitOn;
        internal int waitFrame;
        internal double waitUntil;
        internal bool done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, Custom, Fixed, EndOfFrame, Routine, Async }

        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (co.done) return;
                if (!more) { Finish(co); return; }
                object y = co.routine.Current;
                co.waitFrame = Time.frameCount;
                co.waitOn = y;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.wait = Wait.Seconds;
                        co.waitUntil = Time.scaled + w.seconds;
                        return;
                    case WaitForFixedUpdate _:
                        co.wait = Wait.Fixed;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Wait.EndOfFrame;
                        return;
                    case CustomYieldInstruction c:
                        if (!c.keepWaiting) continue;
                        co.wait = Wait.Custom;
                        return;
                    case Coroutine c:
                        if (c.done) { co.wait = Wait.Frame; return; }
                        c.waiters.Add(co);
                        co.wait = Wait.Routine;
                        return;
                    case IEnumerator e:
                        Coroutine child = Start(co.owner, e, null);
                        if (child == null || child.done) continue;
                        child.waiters.Add(co);
                        co.wait = Wait.Routine;
                        return;
                    case AsyncOperation _:
                        co.wait = Wait.Async;
                        return;
                    default:
                        co.wait = Wait.Frame;
                        return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
            foreach (Coroutine w in co.waiters.ToArray()) if (!w.done) Advance(w);
            co.waiters.Clear();
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            var stopped = running.FindAll(c => c.owner == owner && !c.done && match(c));
            foreach (Coroutine c in stopped) { c.done = true; running.Remove(c); }
            foreach (Coroutine c in stopped) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        static void Pass(Func<Coroutine, bool> due)
        {
            foreach (Coroutine co in running.ToArray())
                if (!co.done && due(co)) Advance(co);
        }

        internal static void RunFixed() => Pass(c => c.wait == Wait.Fixed);
        internal static void RunEndOfFrame() => Pass(c => c.wait == Wait.EndOfFrame);

        internal static void RunFrame() => Pass(c =>
        {
            if (c.waitFrame >= Time.frameCount) return false;
            switch (c.wait)
            {
                case Wait.Frame: return true;
                case Wait.Seconds: return Time.scaled >= c.waitUntil - 1e-7;
                case Wait.Custom: return !((CustomYieldInstruction)c.waitOn).keepWaiting;
                case Wait.Async: return ((AsyncOperation)c.waitOn).isDone;
                default: return false;
            }
        });
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            internal MonoBehaviour target;
            internal string method;
            internal double due;
            internal float repeat;
            internal bool cancelled;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Clear() => entries.Clear();

        internal static void Add(MonoBehaviour target, string method, float time, float repeat)
            => entries.Add(new Entry { target = target, method = method, due = Time.scaled + time, repeat = repeat });

        internal static void Cancel(MonoBehaviour target, string method)
        {
            foreach (Entry e in entries) if (e.target == target && (method == null || e.method == method)) e.cancelled = true;
            entries.RemoveAll(e => e.cancelled);
        }

        internal static void Run()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (e.cancelled || Time.scaled < e.due - 1e-7) continue;
                if (e.target.destroyed) { e.cancelled = true; continue; }
                if (e.repeat > 0f) e.due += e.repeat;
                else e.cancelled = true;
                MessageDispatch.InvokeNamed(e.target, e.method, null);
            }
            entries.RemoveAll(e => e.cancelled);
        }
    }
}

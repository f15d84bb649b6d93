// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimatorClipInfo, AnimationClip, StateMachineBehaviour: parameters and a state machine run on time, no poses.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>
    /// Holds only the clip, while Unity's AnimatorClipInfo also carries the clip's blend weight.
    /// </summary>
    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip) => this.clip = clip;

        public AnimationClip clip { get; }
    }

    /// <summary>
    /// Carries only the hashes and normalizedTime, while Unity's also reports length, speed, loop
    /// and tags through IsTag.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(AnimatorState state, float normalizedTime)
        {
            fullPathHash = state.fullHash;
            shortNameHash = state.shortHash;
            this.normalizedTime = normalizedTime;
        }

        readonly int fullPathHash, shortNameHash;
        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == fullPathHash || h == shortNameHash);
        }
    }

    /// <summary>
    /// Only enter, update and exit are called here; Unity also calls OnStateMove, OnStateIK and the
    /// state machine enter and exit callbacks.
    /// </summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // Each frame after Update, per layer: an asked-for Play or the first transition that holds (triggers consumed) is
    // taken, then the state's time, events and OnStateUpdate run. Enabling restarts it at its defaults, as Unity does.
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public class Animator : Behaviour
    {
        static readonly uint[] crc = new uint[256];

        static Animator()
        {
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                crc[i] = c;
            }
            // Only UnscaledTime changes the step; Unity's AnimatePhysics mode, which steps in the
            // physics loop, has no value here.
            EngineLoop.AnimationStep += dt => { foreach (Animator a in EngineLoop.ActiveComponents<Animator>()) a.Advance((a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : dt) * a.speed); };
        }

        sealed class Run
        {
            internal AnimatorState state, pending;
            internal float time, pendingTime;
            internal bool entering, fromStart;
        }

        RuntimeAnimatorController controller;
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        [NonSerialized] readonly Dictionary<int, float> values = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> copies = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
        [NonSerialized] Run[] runs;

        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) c = crc[(c ^ b) & 0xFF] ^ (c >> 8);
            return (int)~c;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                copies.Clear();
                if (live) Restart();
            }
        }

        internal override void EngineEnable() => Restart();

        void Restart()
        {
            runs = null;
            if (controller == null) return;
            values.Clear();
            foreach (var kv in controller.parameters) values[StringToHash(kv.Key)] = kv.Value;
            runs = new Run[controller.layers.Count];
            for (int i = 0; i < runs.Length; i++) runs[i] = new Run { state = controller.layers[i].Default, entering = true, fromStart = true };
        }

        /// <summary>
        /// Any name is accepted and stored, while Unity logs that the parameter does not exist and
        /// changes nothing.
        /// </summary>
        public void SetBool(string name, bool value) => values[StringToHash(name)] = value ? 1f : 0f;
        public void SetBool(int id, bool value) => values[id] = value ? 1f : 0f;
        public bool GetBool(string name) => Value(StringToHash(name)) != 0f;
        public void SetTrigger(string name) => values[StringToHash(name)] = 1f;
        public void SetTrigger(int id) => values[id] = 1f;
        public void SetInteger(string name, int value) => values[StringToHash(name)] = value;
        public int GetInteger(string name) => (int)Value(StringToHash(name));
        public void SetFloat(string name, float value) => values[StringToHash(name)] = value;

        // Damped: moves toward value by deltaTime / dampTime of the way.
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            int h = StringToHash(name);
            float cur = Value(h);
            values[h] = dampTime > 0f ? cur + (value - cur) * Math.Min(1f, deltaTime / dampTime) : value;
        }

        float Value(int id) => values.TryGetValue(id, out float v) ? v : 0f;

        /// <summary>
        /// Does nothing, while Unity stores the weight and blends the layer's pose by it.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) { }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (runs == null) return;
            if (layer >= runs.Length)
            {
                Debug.LogError("Invalid Layer Index '" + layer + "'");
                return;
            }
            for (int i = layer < 0 ? 0 : layer; i < (layer < 0 ? runs.Length : layer + 1); i++)
            {
                AnimatorState s = controller.layers[i].Find(stateNameHash);
                if (s == null) continue;
                runs[i].pending = s;
                runs[i].pendingTime = normalizedTime;
                return;
            }
            Debug.LogWarning("Animator.GotoState: State could not be found");
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Run r = runs != null && layerIndex >= 0 && layerIndex < runs.Length ? runs[layerIndex] : null;
            return r?.state == null ? default : new AnimatorStateInfo(r.state, Normalized(r));
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            Run r = runs != null && layerIndex >= 0 && layerIndex < runs.Length ? runs[layerIndex] : null;
            return r?.state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(r.state.clip) };
        }

        static float Normalized(Run r) => r.time / Math.Max(r.state.length, 1e-4f);

        void Advance(float dt)
        {
            if (runs == null) return;
            for (int i = 0; i < runs.Length && live && runs != null; i++) StepLayer(i, runs[i], dt);
        }

        void StepLayer(int layer, Run r, float dt)
        {
            if (r.pending != null)
            {
                AnimatorState p = r.pending;
                r.pending = null;
                bool keep = p == r.state && float.IsNegativeInfinity(r.pendingTime) && !r.entering;
                if (!keep) Enter(layer, r, p, float.IsNegativeInfinity(r.pendingTime) ? 0f : r.pendingTime);
            }
            else if (r.entering && r.state != null) Enter(layer, r, r.state, 0f);
            else if (r.state != null) TakeTransition(layer, r);
            if (r.state == null || !live || runs == null) return;

            float start = Normalized(r), before = r.fromStart ? start - 1e-6f : start;
            r.fromStart = false;
            r.time += dt * r.state.speed;
            float now = Normalized(r);
            AnimatorState state = r.state;
            foreach (var e in state.events.ToArray())
            {
                if (state.loop)
                {
                    for (float k = Math.Max(0f, (float)Math.Ceiling(before - e.time)); k + e.time <= now; k++)
                        if (k + e.time > before) Fire(state, e.function, e.arg);
                }
                else if (before < e.time && e.time <= now) Fire(state, e.function, e.arg);
                if (!live || r.state != state) return;
            }
            foreach (StateMachineBehaviour b in Behaviours(state)) Call(() => b.OnStateUpdate(this, new AnimatorStateInfo(state, Normalized(r)), layer));
        }

        void TakeTransition(int layer, Run r)
        {
            AnimatorLayer l = controller.layers[layer];
            foreach (bool any in new[] { true, false })
                foreach (AnimatorTransition t in l.transitions)
                {
                    if ((t.from == null) != any || (!any && t.from != r.state.name)) continue;
                    if (t.exitTime >= 0f && Normalized(r) < t.exitTime) continue;
                    if (!t.conditions.TrueForAll(Holds)) continue;
                    foreach (var c in t.conditions) if (c.mode == 0) values[StringToHash(c.param)] = 0f;
                    AnimatorState to = l.Find(t.to);
                    if (to == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
                    // Switches at once, while Unity blends over the transition's duration, during
                    // which GetNextAnimatorStateInfo reports the target.
                    Enter(layer, r, to, 0f);
                    return;
                }
        }

        bool Holds((string param, int mode, float threshold) c)
        {
            float v = Value(StringToHash(c.param));
            switch (c.mode)
            {
                case 0: case 1: return v != 0f;
                case 2: return v == 0f;
                default: return (int)v == (int)c.threshold;
            }
        }

        // Leaves the current state (unless it is being entered for the first time) and enters state.
        void Enter(int layer, Run r, AnimatorState state, float normalizedTime)
        {
            if (!r.entering && r.state != null)
            {
                AnimatorState old = r.state;
                var info = new AnimatorStateInfo(old, Normalized(r));
                foreach (StateMachineBehaviour b in Behaviours(old)) Call(() => b.OnStateExit(this, info, layer));
                if (!live || runs == null) return;
            }
            r.entering = false;
            r.state = state;
            r.time = normalizedTime * state.length;
            r.fromStart = true;
            var now = new AnimatorStateInfo(state, normalizedTime);
            foreach (StateMachineBehaviour b in Behaviours(state)) Call(() => b.OnStateEnter(this, now, layer));
        }

        // This Animator's own copies of the state's behaviours, made on first use.
        List<StateMachineBehaviour> Behaviours(AnimatorState state)
        {
            var list = new List<StateMachineBehaviour>();
            foreach (StateMachineBehaviour t in state.behaviours)
            {
                if (t == null) continue;
                if (!copies.TryGetValue(t, out StateMachineBehaviour c)) copies[t] = c = Instantiate(t);
                list.Add(c);
            }
            return list;
        }

        void Fire(AnimatorState state, string function, object arg)
        {
            if (!MessageDispatch.Deliver(gameObject, function, arg))
                Debug.LogError("'" + gameObject.name + "' AnimationEvent '" + function + "' on animation '" + state.clip.name + "' has no receiver! Are you missing a component?");
        }

        static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

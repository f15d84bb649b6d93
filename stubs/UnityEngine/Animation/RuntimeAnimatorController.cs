// Stand-in for UnityEngine.RuntimeAnimatorController: the state machine a controller asset would hold, built in code by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's class has no public layers, parameters or builders; its state machine is authored as
    /// an AnimatorController asset, and it exposes animationClips instead.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorLayer> layers = new List<AnimatorLayer> { new AnimatorLayer("Base Layer") };
        // Parameter defaults by name (bools and triggers as 1/0); unlisted ones start at 0.
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AnimatorLayer AddLayer(string name)
        {
            var l = new AnimatorLayer(name);
            layers.Add(l);
            return l;
        }

        public AnimatorState AddState(string name, float length = 1f, bool loop = false, int layer = 0) => layers[layer].AddState(name, length, loop);
        public AnimatorTransition AddTransition(string from, string to, int layer = 0) => layers[layer].AddTransition(from, to);
    }

    public class AnimatorLayer
    {
        public readonly string name;
        public readonly List<AnimatorState> states = new List<AnimatorState>();
        public readonly List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        public string defaultState;   // null: the first state added

        internal AnimatorLayer(string name) => this.name = name;

        public AnimatorState AddState(string name, float length = 1f, bool loop = false)
        {
            var s = new AnimatorState(this, name, length, loop);
            states.Add(s);
            return s;
        }

        // from null: from any state.
        public AnimatorTransition AddTransition(string from, string to)
        {
            var t = new AnimatorTransition(from, to);
            transitions.Add(t);
            return t;
        }

        internal AnimatorState Find(string name) => states.Find(s => s.name == name);
        internal AnimatorState Find(int hash) => states.Find(s => s.shortHash == hash || s.fullHash == hash);
        internal AnimatorState Default => defaultState != null ? Find(defaultState) : states.Count > 0 ? states[0] : null;
    }

    public class AnimatorState
    {
        public readonly string name;
        public readonly AnimationClip clip;   // rename it to the clip name the game reads
        public float speed = 1f;
        public bool loop;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        internal readonly List<(float time, string function, object arg)> events = new List<(float, string, object)>();
        internal readonly int shortHash, fullHash;

        internal AnimatorState(AnimatorLayer layer, string name, float length, bool loop)
        {
            this.name = name;
            this.loop = loop;
            clip = new AnimationClip { name = name, length = length };
            shortHash = Animator.StringToHash(name);
            fullHash = Animator.StringToHash(layer.name + "." + name);
        }

        public float length => clip.length;

        public AnimatorState AddBehaviour(StateMachineBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            return this;
        }

        // An animation event: at normalizedTime (0..1 of the clip) the function is sent to the Animator's GameObject.
        public AnimatorState AddEvent(float normalizedTime, string function, object parameter = null)
        {
            events.Add((normalizedTime, function, parameter));
            return this;
        }
    }

    // Taken when every condition holds and, with an exit time, once the state's normalized time reaches it.
    public class AnimatorTransition
    {
        internal readonly string from, to;
        internal float exitTime = -1f;
        internal readonly List<(string param, int mode, float threshold)> conditions = new List<(string, int, float)>();

        internal AnimatorTransition(string from, string to) { this.from = from; this.to = to; }

        public AnimatorTransition ExitTime(float normalizedTime = 1f) { exitTime = normalizedTime; return this; }
        public AnimatorTransition Trigger(string parameter) => Add(parameter, 0, 0f);
        public AnimatorTransition If(string parameter, bool value = true) => Add(parameter, value ? 1 : 2, 0f);
        public AnimatorTransition Equal(string parameter, int value) => Add(parameter, 5, value);

        AnimatorTransition Add(string parameter, int mode, float threshold)
        {
            conditions.Add((parameter, mode, threshold));
            return this;
        }
    }
}

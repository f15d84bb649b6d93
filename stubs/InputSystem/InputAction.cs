// Stand-in for UnityEngine.InputSystem.InputAction: value from its bindings' controls, phases and callbacks (default and Press/Tap/Hold interactions), triggered, overrides.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public sealed class InputAction
    {
        internal readonly InputActionMap map;
        internal int[] idx = new int[0];   // this action's bindings, as indices into the map's bindings
        internal readonly bool initialStateCheck;
        readonly bool vector;
        IInputInteraction[] inters;
        List<InputControl>[] controls;
        int resolvedVersion = -1, performedFrame = -1;
        Vector2 value;
        float lastActuation;
        bool wasDown;

        public string name { get; }
        public Guid id { get; }
        public InputActionType type { get; }
        public string expectedControlType { get; }
        public string interactions { get; }
        public InputActionMap actionMap => map;
        public bool enabled { get; private set; }
        public bool triggered => enabled && performedFrame == Time.frameCount;
        InputActionPhase current = InputActionPhase.Waiting;

        public event Action<CallbackContext> started, performed, canceled;

        internal InputAction(InputActionMap map, string name, Guid id, InputActionType type, string expectedControlType, string interactions, bool initialStateCheck)
        {
            this.map = map;
            this.name = name;
            this.id = id;
            this.type = type;
            this.expectedControlType = expectedControlType ?? "";
            this.interactions = interactions ?? "";
            this.initialStateCheck = initialStateCheck;
            string t = this.expectedControlType.ToLowerInvariant();
            vector = t == "vector2" || t == "stick" || t == "dpad" || t == "delta";
        }

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(Array.ConvertAll(idx, i => map.bindingArr[i]));

        public TValue ReadValue<TValue>() where TValue : struct => Read<TValue>();

        public void Enable()
        {
            if (enabled) return;
            inters = inters ?? ParseInteractions();
            Vector2 v = Evaluate();
            bool check = type == InputActionType.Value || initialStateCheck;
            value = check ? Vector2.zero : v;
            lastActuation = check ? 0f : Actuation(v);
            wasDown = !check && lastActuation >= 0.5f;
            current = InputActionPhase.Waiting;
            enabled = true;
            InputSystem.enabled.Add(this);
            InputSystem.dirty = true;
        }

        // Disabling an action in progress cancels it.
        public void Disable()
        {
            if (!enabled) return;
            InputActionPhase was = current;
            value = Vector2.zero;
            if (was == InputActionPhase.Started || was == InputActionPhase.Performed) Fire(InputActionPhase.Canceled, null);
            enabled = false;
            InputSystem.enabled.Remove(this);
            current = InputActionPhase.Waiting;
            foreach (IInputInteraction it in inters) SetActive(it, false);
        }

        public void ApplyBindingOverride(int bindingIndex, string path) => map.ApplyBindingOverride(idx[bindingIndex], new InputBinding { overridePath = path });

        public void RemoveAllBindingOverrides()
        {
            foreach (int i in idx) map.bindingArr[i].overridePath = null;
            InputSystem.version++;
        }

        // One frame of input: the value of the most actuated binding, then the phase changes it causes.
        internal void Step(double now)
        {
            Vector2 v = Evaluate();
            float act = Actuation(v);
            bool down = act >= 0.5f, changed = v != value;
            value = v;
            if (inters.Length == 0)
            {
                if (type == InputActionType.Button)
                {
                    if (down && !wasDown) { Fire(InputActionPhase.Started, null); Fire(InputActionPhase.Performed, null); }
                    else if (!down && wasDown && current != InputActionPhase.Waiting) Fire(InputActionPhase.Canceled, null);
                }
                else if (type == InputActionType.Value)
                {
                    if (act > 0f && lastActuation == 0f) { Fire(InputActionPhase.Started, null); Fire(InputActionPhase.Performed, null); }
                    else if (act > 0f && changed) Fire(InputActionPhase.Performed, null);
                    else if (act == 0f && lastActuation > 0f && current != InputActionPhase.Waiting) Fire(InputActionPhase.Canceled, null);
                }
                else if (changed) Fire(InputActionPhase.Performed, null);
            }
            else foreach (IInputInteraction it in inters) Interact(it, down, now);
            lastActuation = act;
            wasDown = down;
        }

        // Each interaction runs on its own and reports its performed; the action starts with the first one to
        // start and is canceled when the last one still going ends without performing.
        void Interact(IInputInteraction it, bool down, double now)
        {
            bool pressed = down && !wasDown;
            switch (it)
            {
                case PressInteraction p:
                    if (pressed) { p.active = true; Start(p); Fire(InputActionPhase.Performed, p); }
                    else if (p.active && !down) { p.active = false; End(p); }
                    break;
                case TapInteraction t:
                    if (pressed) { t.active = true; t.start = now; Start(t); }
                    else if (t.active && !down)
                    {
                        t.active = false;
                        if (now - t.start <= t.Duration + 1e-6)
                        {
                            Fire(InputActionPhase.Performed, t);
                            if (!AnyActive()) current = InputActionPhase.Waiting;
                        }
                        else End(t);
                    }
                    else if (t.active && now - t.start > t.Duration + 1e-6) { t.active = false; End(t); }
                    break;
                case HoldInteraction h:
                    if (pressed) { h.active = true; h.done = false; h.start = now; Start(h); }
                    else if (h.active && !down) { h.active = false; End(h); }
                    else if (h.active && !h.done && now - h.start >= h.Duration - 1e-6) { h.done = true; Fire(InputActionPhase.Performed, h); }
                    break;
            }
        }

        void Start(IInputInteraction it)
        {
            if (current == InputActionPhase.Waiting) Fire(InputActionPhase.Started, it);
        }

        void End(IInputInteraction it)
        {
            if (!AnyActive() && current != InputActionPhase.Waiting) Fire(InputActionPhase.Canceled, it);
        }

        bool AnyActive() => Array.Exists(inters, IsActive);
        internal bool Timing => inters.Length > 0 && AnyActive();
        static bool IsActive(IInputInteraction it) => it is PressInteraction p ? p.active : it is TapInteraction t ? t.active : it is HoldInteraction h && h.active;

        static void SetActive(IInputInteraction it, bool on)
        {
            if (it is PressInteraction p) p.active = on;
            else if (it is TapInteraction t) t.active = on;
            else if (it is HoldInteraction h) h.active = on;
        }

        void Fire(InputActionPhase p, IInputInteraction it)
        {
            if (!enabled) return;
            current = p == InputActionPhase.Canceled ? InputActionPhase.Waiting : p;
            if (p == InputActionPhase.Performed) performedFrame = Time.frameCount;
            var ctx = new CallbackContext(this, p, it);
            Call(p == InputActionPhase.Started ? started : p == InputActionPhase.Performed ? performed : canceled, ctx);
            if (map.asset) Call(map.asset.notify, ctx);
        }

        static void Call(Action<CallbackContext> handlers, CallbackContext ctx)
        {
            if (handlers == null) return;
            foreach (Action<CallbackContext> h in handlers.GetInvocationList())
            {
                try { h(ctx); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        float Actuation(Vector2 v) => vector ? v.magnitude : Math.Abs(v.x);

        Vector2 Evaluate()
        {
            if (resolvedVersion != InputSystem.version)
            {
                controls = new List<InputControl>[idx.Length];
                for (int i = 0; i < idx.Length; i++)
                {
                    controls[i] = new List<InputControl>();
                    InputBinding b = map.bindingArr[idx[i]];
                    if (!b.isComposite) InputSystem.Resolve(b.effectivePath, controls[i]);
                }
                resolvedVersion = InputSystem.version;
            }
            Vector2 best = Vector2.zero;
            float bestAct = 0f;
            for (int i = 0; i < idx.Length; i++)
            {
                InputBinding b = map.bindingArr[idx[i]];
                if (b.isPartOfComposite) continue;
                Vector2 v = b.isComposite ? Composite(i, b.path) : Strongest(controls[i]).Value;
                float a = Actuation(v);
                if (a > bestAct) { best = v; bestAct = a; }
            }
            return best;
        }

        static InputControl Strongest(List<InputControl> list)
        {
            InputControl best = null;
            foreach (InputControl c in list) if (best == null || c.Actuation > best.Actuation) best = c;
            return best ?? Idle;
        }

        static readonly InputControl Idle = new Controls.AxisControl();

        // 2DVector (up/down/left/right, kept within length 1) and 1DAxis (negative/positive) composites.
        Vector2 Composite(int head, string kind)
        {
            float up = 0f, down = 0f, left = 0f, right = 0f;
            for (int i = head + 1; i < idx.Length && map.bindingArr[idx[i]].isPartOfComposite; i++)
            {
                float a = Strongest(controls[i]).Actuation;
                switch (map.bindingArr[idx[i]].name.ToLowerInvariant())
                {
                    case "up": case "positive": up = Math.Max(up, a); break;
                    case "down": case "negative": down = Math.Max(down, a); break;
                    case "left": left = Math.Max(left, a); break;
                    case "right": right = Math.Max(right, a); break;
                }
            }
            if (kind.StartsWith("1DAxis", StringComparison.OrdinalIgnoreCase)) return new Vector2(up - down, 0f);
            // Each part counts with its analog actuation, and the vector is only clamped to length
            // 1, so a right part at 0.3 gives (0.3, 0). The Input System's default 2DVector mode
            // treats each part as pressed or not and then normalizes, which gives (0, 0) for the
            // same input.
            return Vector2.ClampMagnitude(new Vector2(right - left, up - down), 1f);
        }

        internal TValue Read<TValue>() where TValue : struct
        {
            if (Actuation(value) == 0f) return default;
            if (typeof(TValue) == typeof(Vector2) && vector) return (TValue)(object)value;
            if (typeof(TValue) == typeof(float) && !vector) return (TValue)(object)value.x;
            throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from action '" + map.name + "/" + name + "' (" + expectedControlType + ")");
        }

        // "Tap,Hold(duration=0.6),Press" on the action and on its bindings, each kind once.
        IInputInteraction[] ParseInteractions()
        {
            // Interactions on the action and on each of its bindings go into one shared list,
            // driven by the action's strongest value. The Input System instead runs each binding's
            // interactions on that binding's own controls.
            var list = new List<IInputInteraction>();
            var text = new List<string> { interactions };
            foreach (int i in idx) text.Add(map.bindingArr[i].interactions);
            foreach (string s in text)
                foreach (Match m in Regex.Matches(s ?? "", @"(\w+)\s*(?:\(([^)]*)\))?"))
                {
                    float duration = 0f;
                    foreach (Match p in Regex.Matches(m.Groups[2].Value, @"duration\s*=\s*([-\d.eE]+)"))
                        duration = float.Parse(p.Groups[1].Value, CultureInfo.InvariantCulture);
                    string kind = m.Groups[1].Value.ToLowerInvariant();
                    if (list.Exists(x => x.GetType().Name.ToLowerInvariant().StartsWith(kind))) continue;
                    // Only press, tap and hold are made, and only a duration parameter is read.
                    // Other Input System interactions, such as SlowTap or MultiTap, are dropped.
                    // Press's behavior and pressPoint parameters are ignored, so Press always acts
                    // on the press itself, at the 0.5 threshold.
                    if (kind == "press") list.Add(new PressInteraction());
                    else if (kind == "tap") list.Add(new TapInteraction { duration = duration });
                    else if (kind == "hold") list.Add(new HoldInteraction { duration = duration });
                }
            return list.ToArray();
        }

        public override string ToString() => map.name + "/" + name;

        /// <summary>
        /// This context carries only the action, the phase and the interaction. The Input System's
        /// context also gives the triggering control, its timestamps and its duration.
        /// </summary>
        public struct CallbackContext
        {
            readonly InputAction owner;
            readonly InputActionPhase at;
            readonly IInputInteraction by;

            internal CallbackContext(InputAction action, InputActionPhase phase, IInputInteraction interaction)
            {
                owner = action;
                at = phase;
                by = interaction;
            }

            public InputAction action => owner;
            public bool started => at == InputActionPhase.Started;
            public bool performed => at == InputActionPhase.Performed;
            public bool canceled => at == InputActionPhase.Canceled;
            public IInputInteraction interaction => by;
            public TValue ReadValue<TValue>() where TValue : struct => owner.Read<TValue>();
        }
    }
}

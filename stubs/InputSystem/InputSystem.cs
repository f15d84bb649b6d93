// Stand-in for UnityEngine.InputSystem.InputSystem: the devices, the enabled actions and the input update run each frame before Update.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static Keyboard keyboard;
        internal static Mouse mouse;
        internal static Gamepad gamepad;
        internal static bool usePad;
        internal static int version;   // bumped when devices or binding overrides change, so actions find their controls again
        internal static int nextFrame;
        internal static bool dirty;   // an action was enabled: it checks its controls' state at the next update
        static int seenVersion;
        internal static readonly List<InputAction> enabled = new List<InputAction>();
        internal static readonly List<InputActionAsset> assets = new List<InputActionAsset>();
        internal static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        static InputSystem()
        {
            EngineLoop.OnReset += Clear;
            EngineLoop.PreUpdate += Update;
            Clear();
        }

        static void Clear()
        {
            enabled.Clear();
            assets.Clear();
            pending.Clear();
            nextFrame = 0;
            keyboard = new Keyboard();
            mouse = new Mouse();
            gamepad = null;
            usePad = false;
            version++;
        }

        internal static void PlugGamepad()
        {
            if (gamepad != null) return;
            gamepad = new Gamepad();
            version++;
        }

        // Each frame: the host's input due now reaches the controls, then every enabled action reacts to it.
        static void Update(float dt)
        {
            int frame = Time.frameCount;
            var due = pending.FindAll(p => p.Key <= frame);
            pending.RemoveAll(p => p.Key <= frame);
            foreach (var p in due) p.Value();
            keyboard.RefreshAnyKey();
            // Values change only through the host's input; otherwise only running Tap/Hold timers move on.
            bool changed = due.Count > 0 || dirty || seenVersion != version;
            dirty = false;
            seenVersion = version;
            double now = Time.unscaled;
            foreach (InputAction a in enabled.ToArray()) if (a.enabled && (changed || a.Timing)) a.Step(now);
        }

        // The controls a binding path names: "<Keyboard>/e", "<Mouse>/scroll/y", "<Gamepad>/dpad/up", "<Gamepad>/<Button>".
        internal static void Resolve(string path, List<InputControl> into)
        {
            int close = string.IsNullOrEmpty(path) ? -1 : path.IndexOf('>');
            if (path == null || !path.StartsWith("<") || close < 0) return;
            InputDevice device;
            switch (path.Substring(1, close - 1).ToLowerInvariant())
            {
                case "keyboard": device = keyboard; break;
                case "mouse": case "pointer": device = mouse; break;
                case "gamepad": device = gamepad; break;
                default: device = null; break;
            }
            if (device == null) return;
            string rest = path.Substring(close + 1).TrimStart('/');
            if (rest.Equals("<Button>", StringComparison.OrdinalIgnoreCase))
            {
                foreach (InputControl c in device.children.Values) if (c is ButtonControl && c != keyboard.anyKey) into.Add(c);
                return;
            }
            InputControl cur = device;
            foreach (string part in rest.Split('/'))
            {
                cur = cur.Child(part);
                if (cur == null) return;
            }
            into.Add(cur);
        }
    }
}

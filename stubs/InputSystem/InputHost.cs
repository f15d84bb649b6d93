// Stand-in host controls for the Input System (not in the package): the host and tests press keys and actions by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    // Input reaches the controls at a later frame's input update, one step after another; an action name presses the
    // control of its first binding on the device in use, so every action bound to that control reacts, as to a real key.
    public static class InputHost
    {
        // Keyboard and mouse (false, the start) or a gamepad (true, plugged in if none): the bindings names press.
        public static void UseGamepad(bool gamepad)
        {
            if (gamepad) InputSystem.PlugGamepad();
            InputSystem.usePad = gamepad;
        }

        // Down for `seconds` (at least one frame: a tap), then up; `value` for analog controls (e.g. Scroll 120).
        public static void Press(string action, float value = 1f, float seconds = 0f) => Pulse(Targets(action, new Vector2(value, 0f)), seconds);

        public static void Hold(string action, float value = 1f) => Set(Targets(action, new Vector2(value, 0f)), false);
        public static void Release(string action) => Set(Targets(action, Vector2.zero), false);

        // Held until set again: Move/Look and other Vector2 actions (keys of a 2D composite get the parts).
        public static void SetVector(string action, Vector2 value) => Set(Targets(action, value), true);

        // A key by its binding name ("e", "4", "space", "escape"): Keyboard.current.<x>Key.wasPressedThisFrame for one frame.
        public static void TypeKey(string key) => Pulse(new List<KeyValuePair<InputControl, Vector2>> { new KeyValuePair<InputControl, Vector2>(Keyboard.current.Key(key), Vector2.right) }, 0f);

        static int Slot() => InputSystem.nextFrame = Math.Max(InputSystem.nextFrame, Time.frameCount + 1);
        static void At(int frame, Action a) => InputSystem.pending.Add(new KeyValuePair<int, Action>(frame, a));

        static void Pulse(List<KeyValuePair<InputControl, Vector2>> set, float seconds)
        {
            if (set == null) return;
            int start = Slot(), frames = Math.Max(1, (int)Math.Ceiling(seconds / EngineLoop.FrameTime - 1e-4));
            At(start, () => { foreach (var kv in set) kv.Key.Set(kv.Value); });
            At(start + frames, () => { foreach (var kv in set) kv.Key.Set(Vector2.zero); });
            InputSystem.nextFrame = start + frames + 1;
        }

        static void Set(List<KeyValuePair<InputControl, Vector2>> set, bool sameStep)
        {
            if (set == null) return;
            int at = Slot();
            At(at, () => { foreach (var kv in set) kv.Key.Set(kv.Value); });
            if (!sameStep) InputSystem.nextFrame = at + 1;
        }

        // The controls of the action's first binding on the device in use (else on any plugged device), with their values.
        static List<KeyValuePair<InputControl, Vector2>> Targets(string actionPath, Vector2 value)
        {
            InputAction action = Find(actionPath);
            if (action == null)
            {
                Debug.LogWarning("InputHost: no input action named " + actionPath);
                return null;
            }
            InputBinding[] all = action.map.bindingArr;
            for (int pass = 0; pass < 2; pass++)
                for (int k = 0; k < action.idx.Length; k++)
                {
                    InputBinding b = all[action.idx[k]];
                    if (b.isPartOfComposite) continue;
                    string path = b.isComposite && k + 1 < action.idx.Length ? all[action.idx[k + 1]].effectivePath : b.effectivePath;
                    if (pass == 0 && (path ?? "").StartsWith("<Gamepad>", StringComparison.OrdinalIgnoreCase) != InputSystem.usePad) continue;
                    var set = new List<KeyValuePair<InputControl, Vector2>>();
                    if (!b.isComposite) Add(set, b.effectivePath, value);
                    else
                        for (int p = k + 1; p < action.idx.Length && all[action.idx[p]].isPartOfComposite; p++)
                        {
                            InputBinding part = all[action.idx[p]];
                            float v;
                            switch (part.name.ToLowerInvariant())
                            {
                                case "up": v = value.y; break;
                                case "down": v = -value.y; break;
                                case "left": case "negative": v = -value.x; break;
                                default: v = value.x; break;
                            }
                            Add(set, part.effectivePath, new Vector2(Math.Max(v, 0f), 0f));
                        }
                    if (set.Count > 0) return set;
                }
            Debug.LogWarning("InputHost: " + action + " has no binding on a plugged device");
            return null;
        }

        static void Add(List<KeyValuePair<InputControl, Vector2>> set, string path, Vector2 value)
        {
            var found = new List<InputControl>();
            InputSystem.Resolve(path, found);
            if (found.Count > 0) set.Add(new KeyValuePair<InputControl, Vector2>(found[0], value));
        }

        // Prefer the asset a PlayerInput drives (the one that carries the overrides and the labels), then an enabled action.
        static InputAction Find(string actionPath)
        {
            int slash = actionPath.IndexOf('/');
            string mapName = slash >= 0 ? actionPath.Substring(0, slash) : null, name = actionPath.Substring(slash + 1);
            InputAction best = null;
            int bestScore = -1;
            foreach (InputActionAsset asset in InputSystem.assets)
            {
                if (!asset) continue;
                foreach (InputActionMap m in asset.maps)
                {
                    if (mapName != null && !string.Equals(m.name, mapName, StringComparison.OrdinalIgnoreCase)) continue;
                    InputAction a = m.FindAction(name);
                    int score = a == null ? -1 : (asset.players > 0 ? 2 : 0) + (a.enabled ? 1 : 0);
                    if (score > bestScore) { best = a; bestScore = score; }
                }
            }
            return best;
        }
    }
}

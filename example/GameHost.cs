/*
 * Runs the game headless. Boot resets the engine loop and clears Managers, registers a builder for
 * each scene name and loads the boot scene. After one stepped frame it switches the managers on in
 * list order, then steps until the title menu shows. Register wraps each builder so that any
 * Extend entry for that scene runs after it. The input helpers push a change into InputHost and
 * step a few frames so the game can see it. Click finds a visible, interactable object by name or
 * path end and sends it a pointer click. Command maps one text line onto these helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Delusion.Example
{
    // The engine's part: registers the scenes the game loads, builds the boot scene, steps frames, turns input into presses.
    public partial class GameHost
    {
        public const string BootScene = "DelusionBoot", AudioScene = "DelusionAudio", MenuScene = "DelusionMenu",
            MainScene = "DelusionMain", DebugScene = "DelusionDebugScene", CreditsScene = "DelusionCredits",
            AdditiveDebugScene = "AdditiveDebugScene";

        // Manager objects of the boot scene, in the order they are switched on.
        public readonly List<GameObject> Managers = new List<GameObject>();

        // Extra content a test adds to a scene after the host's builder: scene name -> builder.
        public readonly Dictionary<string, Action<Scene>> Extend = new Dictionary<string, Action<Scene>>();

        /// <summary>
        /// This throws when no DelusionManager exists. AtTitle and InGame test Instance first, and
        /// &amp;&amp; stops before State is read.
        /// </summary>
        public static DelusionManager.GameState State => MonoSingleton<DelusionManager>.Instance.CurrentGameState;

        /// <summary>
        /// Only DelusionManager is null-checked. The GUI, menu and cinematics singletons are read
        /// as soon as the manager exists.
        /// </summary>
        public bool AtTitle => MonoSingleton<DelusionManager>.Instance != null && State == DelusionManager.GameState.PREGAME
            && MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.title
            && MonoSingleton<DelusionMenu>.Instance.titleScreen.activeInHierarchy
            && MonoSingleton<DelusionCinematics>.Instance.cinemaState == DelusionCinematics.CinemaState.Inactive;

        public bool InGame => MonoSingleton<DelusionManager>.Instance != null && State == DelusionManager.GameState.RUNNING
            && SceneManager.GetActiveScene().name == MainScene;

        // A fresh world booted to the title menu (logos and intro video included); false if not there within maxSeconds.
        public bool Boot(float maxSeconds = 30f)
        {
            // Clearing Managers keeps objects from an earlier Boot from being switched on again.
            EngineLoop.Reset();
            Managers.Clear();
            Register(BootScene, BuildBoot);
            Register(AudioScene, BuildAudio);
            Register(MenuScene, BuildMenu);
            Register(MainScene, BuildMain);
            // The debug scene is built by the main scene's builder. The additive debug scene gets
            // an empty one, so only an Extend entry gives it content.
            Register(DebugScene, BuildMain);
            Register(CreditsScene, BuildCredits);
            Register(AdditiveDebugScene, s => { });
            SceneManager.LoadScene(BootScene);
            // The load gets one frame before the managers are switched on.
            EngineLoop.Step();
            foreach (GameObject g in Managers) g.SetActive(true);
            return EngineLoop.RunUntil(() => AtTitle, maxSeconds);
        }

        /// <summary>
        /// Extend is read when the scene is built, not when it is registered, so entries added
        /// after Boot still apply to later loads.
        /// </summary>
        void Register(string name, Action<Scene> build)
            => SceneManager.RegisterBuilder(name, s => { build(s); if (Extend.TryGetValue(name, out Action<Scene> more)) more(s); });

        // Title -> slot (empty: difficulty) -> normal or hard -> the main play scene, RUNNING.
        public bool NewGame(string slotButton = "SlotOne", string difficultyButton = "NormalMode", float maxSeconds = 30f)
        {
            // || stops early, so the slot is never clicked if PlayButton was not found. A null
            // difficultyButton skips that step, as for a slot that is not empty.
            if (!Click("PlayButton") || !Click(slotButton)) return false;
            if (difficultyButton != null && !Click(difficultyButton)) return false;
            return EngineLoop.RunUntil(() => InGame, maxSeconds);
        }

        // ---- input --------------------------------------------------------------------------------------------

        public static void Step(int frames = 1) => EngineLoop.Step(frames);
        public static void Wait(float seconds) => EngineLoop.RunSeconds(seconds);
        public static bool RunUntil(Func<bool> done, float maxSeconds) => EngineLoop.RunUntil(done, maxSeconds);

        // An action pressed for `seconds` (a tap when 0), then let go; returns once it has been released.
        public static void Press(string action, float seconds = 0f)
        {
            InputHost.Press(action, 1f, seconds);
            // If the frame time were 1/60 s, 0.5 s gives ceil(30 − 0.0001) = 30, plus 2 = 32
            // frames, and a tap gives max(1, 0) + 2 = 3. The small subtraction keeps an exact
            // multiple from rounding up one frame.
            Step(Math.Max(1, (int)Math.Ceiling(seconds / EngineLoop.FrameTime - 1e-4)) + 2);
        }

        public static void Hold(string action) { InputHost.Hold(action); Step(2); }
        public static void Release(string action) { InputHost.Release(action); Step(2); }
        public static void Move(float x, float y) { InputHost.SetVector("Move", new Vector2(x, y)); Step(2); }
        public static void Look(float x, float y) { InputHost.SetVector("Look", new Vector2(x, y)); Step(2); }

        // A pointer click on the visible object of that name (or hierarchy path end) that takes clicks.
        public static bool Click(string name)
        {
            GameObject target = FindClickable(name);
            if (target == null)
            {
                Debug.LogWarning("click: nothing visible named " + name);
                return false;
            }
            // The click handler runs inside this call; the step after it lets the game react.
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Step();
            return true;
        }

        public static GameObject FindClickable(string name)
        {
            // The first match in the order FindObjectsOfType returns wins. That method skips
            // inactive objects.
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                // A name holding slashes, such as "Menu/PlayButton", matches any object whose full
                // path ends with it.
                if (t.name != name && !PathOf(t).EndsWith("/" + name)) continue;
                if (t.GetComponent<IPointerClickHandler>() == null || !Seen(t)) continue;
                // Objects with no Selectable pass this test.
                if (t.GetComponent<Selectable>() is Selectable s && !s.interactable) continue;
                return t.gameObject;
            }
            return null;
        }

        static bool Seen(Transform t)
        {
            // An enabled CanvasGroup with alpha at or below 0, on the object or on any ancestor,
            // hides it. Disabled groups are ignored.
            for (; t != null; t = t.parent)
                foreach (CanvasGroup cg in t.GetComponents<CanvasGroup>()) if (cg.enabled && cg.alpha <= 0f) return false;
            return true;
        }

        static string PathOf(Transform t)
        {
            string p = t.name;
            // For example, PlayButton under Menu under Canvas gives "Canvas/Menu/PlayButton".
            for (Transform u = t.parent; u != null; u = u.parent) p = u.name + "/" + p;
            return p;
        }

        // The text of every visible Text/TMP element that shows something, as "path: text".
        public static List<string> Screen()
        {
            var lines = new List<string>();
            foreach ((string path, string text) in ScreenText.Visible())
                if (!string.IsNullOrWhiteSpace(text)) lines.Add(path + ": " + text.Replace("\n", " / "));
            return lines;
        }

        // One line of the program's input; false on `quit`. Unknown lines are reported, not fatal.
        public bool Command(string line, Action<string> output)
        {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs
            // of it. Blank lines and lines starting with "#" return true and do nothing.
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            string arg = w.Length > 1 ? w[1] : null;
            // The invariant culture makes "0.5" parse the same in every locale. A missing argument
            // raises IndexOutOfRangeException and a bad number raises FormatException; the catch
            // below reports both.
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            try
            {
                switch (w[0])
                {
                    case "quit": return false;
                    case "press": Press(arg, w.Length > 2 ? F(2) : 0f); break;
                    case "hold": Hold(arg); break;
                    case "release": Release(arg); break;
                    case "move": Move(F(1), F(2)); break;
                    case "look": Look(F(1), F(2)); break;
                    // The remaining words are joined again, so names with spaces can be clicked. A
                    // failed click only logs a warning.
                    case "click": Click(string.Join(" ", w, 1, w.Length - 1)); break;
                    case "wait": Wait(F(1)); break;
                    case "screen":
                        output("--- screen (" + State + ", " + SceneManager.GetActiveScene().name + ")");
                        foreach (string s in Screen()) output("  " + s);
                        output("---");
                        break;
                    default: output("? unknown command: " + line); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                output("? bad arguments: " + line);
            }
            return true;
        }
    }
}

using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Delusion.Example
{
    // Small builders for the objects a scene file would hold: GameObjects, UI panels, texts and buttons, data files.
    public static class Ui
    {
        public static string DataDir => Path.Combine(AppContext.BaseDirectory, "data");

        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent, false);
            if (!active) g.SetActive(false);
            return g;
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
            => Go(name, parent, active).AddComponent<T>();

        // A GameObject with a Canvas (its Transform becomes a RectTransform, so it is read after).
        public static Transform Canvas(string name, Transform parent = null, bool active = true)
        {
            GameObject g = Go(name, parent, active);
            g.AddComponent<UnityEngine.Canvas>();
            return g.transform;
        }

        // A panel: a GameObject under `parent`, shown or hidden by the game with SetActive.
        public static GameObject Panel(string name, Transform parent, bool active = false)
        {
            GameObject g = Go(name, parent, active);
            g.AddComponent<Image>();
            return g;
        }

        // A Text; with a key, the game's LocalisedMenuText fills it in the current language.
        public static Text Label(string name, Transform parent, string key = null, string text = "")
        {
            var t = Add<Text>(name, parent);
            t.text = text;
            if (key != null) t.gameObject.AddComponent<LocalisedMenuText>().key = key;
            return t;
        }

        // A Button the host's `click <name>` finds, calling `onClick` as its inspector wiring would, with a label.
        public static Button Button(string name, Transform parent, UnityAction onClick, string key = null, bool active = true)
        {
            var b = Add<Button>(name, parent, active);
            if (onClick != null) b.onClick.AddListener(onClick);
            Label("Text", b.transform, key);
            return b;
        }

        // A private [SerializeField] field, as the inspector sets it.
        public static void Set(object target, string field, object value)
            => target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .SetValue(target, value);

        public static TextAsset Text(string file)
        {
            var t = new TextAsset(File.ReadAllText(Path.Combine(DataDir, file)));
            t.name = Path.GetFileNameWithoutExtension(file);
            return t;
        }

        // A ScriptableObject asset from its JSON in data/ (as the asset file holds it).
        public static T Asset<T>(string jsonFile) where T : ScriptableObject
        {
            var a = ScriptableObject.CreateInstance<T>();
            a.name = Path.GetFileNameWithoutExtension(jsonFile);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(DataDir, jsonFile)), a);
            return a;
        }

        public static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}

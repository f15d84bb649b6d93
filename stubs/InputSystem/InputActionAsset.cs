// Stand-in for UnityEngine.InputSystem.InputActionMap and InputActionAsset: maps of actions and bindings, overrides, and the .inputactions JSON (FromJson).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap : IEnumerable<InputAction>
    {
        internal InputBinding[] bindingArr;
        internal InputAction[] actionArr;

        public string name { get; }
        public Guid id { get; }
        public InputActionAsset asset { get; internal set; }
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingArr);

        internal InputActionMap(string name, Guid id)
        {
            this.name = name;
            this.id = id;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (InputAction a in actionArr)
                if (string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || a.id.ToString() == actionNameOrId.Trim('{', '}')) return a;
            if (throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'");
            return null;
        }

        public void Enable() { foreach (InputAction a in actionArr) a.Enable(); }
        public void Disable() { foreach (InputAction a in actionArr) a.Disable(); }

        /// <summary>
        /// Only the overridePath is copied here, and the index is not range-checked; Unity's
        /// ApplyBindingOverride also takes the binding's overrideInteractions and
        /// overrideProcessors.
        /// </summary>
        public void ApplyBindingOverride(int bindingIndex, InputBinding binding)
        {
            bindingArr[bindingIndex].overridePath = binding.overridePath;
            InputSystem.version++;
        }

        public void RemoveAllBindingOverrides()
        {
            for (int i = 0; i < bindingArr.Length; i++) bindingArr[i].overridePath = null;
            InputSystem.version++;
        }

        public IEnumerator<InputAction> GetEnumerator() => ((IEnumerable<InputAction>)actionArr).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InputActionAsset : ScriptableObject
    {
        internal InputActionMap[] maps = new InputActionMap[0];
        internal Action<InputAction.CallbackContext> notify;   // PlayerInput's wiring
        internal int players;                                   // PlayerInputs whose input is active on this asset

        static InputActionAsset()
        {
            Resources.AddLoader(typeof(InputActionAsset), ".json", (file, type) => FromJson(File.ReadAllText(file)));
        }

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(maps);

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap m in maps)
                if (string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase) || m.id.ToString() == nameOrId.Trim('{', '}')) return m;
            if (throwIfNotFound) throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'");
            return null;
        }

        // "Map/Action", or an action name looked up in every map in order.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            InputAction found = null;
            if (slash >= 0) found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else foreach (InputActionMap m in maps) if ((found = m.FindAction(actionNameOrId)) != null) break;
            if (found == null && throwIfNotFound) throw new KeyNotFoundException("No action '" + actionNameOrId + "' in asset '" + name + "'");
            return found;
        }

        public void Enable() { foreach (InputActionMap m in maps) m.Enable(); }
        public void Disable() { foreach (InputActionMap m in maps) m.Disable(); }

        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                JsonElement root = doc.RootElement;
                asset.name = Str(root, "name");
                var maps = new List<InputActionMap>();
                if (root.TryGetProperty("maps", out JsonElement ms))
                    foreach (JsonElement m in ms.EnumerateArray()) maps.Add(ReadMap(m, asset));
                asset.maps = maps.ToArray();
            }
            InputSystem.assets.Add(asset);
            return asset;
        }

        static InputActionMap ReadMap(JsonElement e, InputActionAsset asset)
        {
            var map = new InputActionMap(Str(e, "name"), Id(e)) { asset = asset };
            var actions = new List<InputAction>();
            if (e.TryGetProperty("actions", out JsonElement acts))
                foreach (JsonElement a in acts.EnumerateArray())
                {
                    Enum.TryParse(Str(a, "type"), true, out InputActionType type);
                    actions.Add(new InputAction(map, Str(a, "name"), Id(a), type, Str(a, "expectedControlType"), Str(a, "interactions"), Bool(a, "initialStateCheck")));
                }
            var bindings = new List<InputBinding>();
            if (e.TryGetProperty("bindings", out JsonElement bs))
                foreach (JsonElement b in bs.EnumerateArray())
                    bindings.Add(new InputBinding
                    {
                        name = Str(b, "name"), id = Id(b), path = Str(b, "path"), interactions = Str(b, "interactions"),
                        groups = Str(b, "groups"), action = Str(b, "action"), isComposite = Bool(b, "isComposite"), isPartOfComposite = Bool(b, "isPartOfComposite"),
                    });
            map.bindingArr = bindings.ToArray();
            map.actionArr = actions.ToArray();
            foreach (InputAction a in map.actionArr)
            {
                var idx = new List<int>();
                for (int i = 0; i < map.bindingArr.Length; i++)
                {
                    string target = map.bindingArr[i].action;
                    if (string.Equals(target, a.name, StringComparison.OrdinalIgnoreCase) || string.Equals(target, map.name + "/" + a.name, StringComparison.OrdinalIgnoreCase)
                        || target.Trim('{', '}') == a.id.ToString()) idx.Add(i);
                }
                a.idx = idx.ToArray();
            }
            return map;
        }

        static string Str(JsonElement e, string key) => e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        static bool Bool(JsonElement e, string key) => e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.True;
        static Guid Id(JsonElement e) => Guid.TryParse(Str(e, "id"), out Guid g) ? g : Guid.NewGuid();
    }
}

// Stand-in for UnityEngine.InputSystem.PlayerInput: one current action map enabled, its callbacks sent to On<ActionName>(CallbackContext) on this GameObject (the game's Invoke-Unity-Events wiring).
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        InputActionAsset asset;
        [NonSerialized] InputActionMap map;
        [NonSerialized] bool active;

        // Resources.Load<PlayerInput>("X") reads data/Resources/X.json: a prefab-like object holding the asset.
        static PlayerInput()
        {
            Resources.AddLoader(typeof(PlayerInput), ".json", (file, type) =>
            {
                var input = EngineLoop.NewPrefab(Path.GetFileNameWithoutExtension(file)).AddComponent<PlayerInput>();
                input.actions = InputActionAsset.FromJson(File.ReadAllText(file));
                return input;
            });
        }

        public InputActionAsset actions
        {
            get => asset;
            set
            {
                if (asset == value) return;
                bool was = active;
                DeactivateInput();
                asset = value;
                map = null;
                if (was) ActivateInput();
            }
        }

        public string defaultActionMap { get; set; }

        // Until set, the default map (or the first one).
        public InputActionMap currentActionMap
        {
            get
            {
                if (map == null && asset) map = asset.FindActionMap(defaultActionMap ?? "") ?? (asset.maps.Length > 0 ? asset.maps[0] : null);
                return map;
            }
            set
            {
                if (active) currentActionMap?.Disable();
                map = value;
                if (active) map?.Enable();
            }
        }

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            InputActionMap m = asset ? asset.FindActionMap(mapNameOrId) : null;
            if (m == null)
            {
                Debug.LogError("Cannot find action map '" + mapNameOrId + "' in actions '" + asset + "'");
                return;
            }
            currentActionMap = m;
        }

        public void ActivateInput()
        {
            if (active || !asset) return;
            active = true;
            asset.players++;
            asset.notify += Dispatch;
            currentActionMap?.Enable();
        }

        public void DeactivateInput()
        {
            if (!active) return;
            currentActionMap?.Disable();
            asset.notify -= Dispatch;
            asset.players--;
            active = false;
        }

        internal override void EngineEnable()
        {
            base.EngineEnable();
            ActivateInput();
        }

        internal override void EngineDisable()
        {
            DeactivateInput();
            base.EngineDisable();
        }

        // Started, performed and canceled of the current map's actions go to On<Name>(CallbackContext), the name's
        // letters and digits only ("Ship_Move" -> OnShipMove), on every MonoBehaviour of this GameObject that has it.
        void Dispatch(InputAction.CallbackContext context)
        {
            if (context.action.actionMap != map) return;
            // Unity's PlayerInput in Send Messages mode passes an InputValue rather than the
            // context; this stub passes the CallbackContext for each phase and calls only the
            // first matching method on each component.
            var method = new StringBuilder("On");
            foreach (char c in context.action.name) if (char.IsLetterOrDigit(c)) method.Append(method.Length == 2 ? char.ToUpperInvariant(c) : c);
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                foreach (MethodInfo m in MessageDispatch.Find(mb.GetType(), method.ToString()))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != 1 || ps[0].ParameterType != typeof(InputAction.CallbackContext)) continue;
                    MessageDispatch.CallMessage(mb, m, new object[] { context });
                    break;
                }
        }
    }
}

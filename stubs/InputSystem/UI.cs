// Stand-in for UnityEngine.InputSystem.UI.InputSystemUIInputModule and DefaultInputActions: the UI actions asset, enabled while the module is.
namespace UnityEngine.InputSystem.UI
{
    /// <summary>
    /// Derives from MonoBehaviour and sends no UI events, while the package module is a
    /// BaseInputModule that turns its actions into navigation, pointer and submit events.
    /// </summary>
    public class InputSystemUIInputModule : MonoBehaviour
    {
        InputActionAsset asset;

        public InputActionAsset actionsAsset
        {
            get => asset;
            set
            {
                if (isActiveAndEnabled) UIMap()?.Disable();
                asset = value;
                if (isActiveAndEnabled) UIMap()?.Enable();
            }
        }

        InputActionMap UIMap() => asset ? asset.FindActionMap("UI") : null;

        internal override void EngineEnable()
        {
            base.EngineEnable();
            UIMap()?.Enable();
        }

        internal override void EngineDisable()
        {
            UIMap()?.Disable();
            base.EngineDisable();
        }
    }
}

namespace UnityEngine.InputSystem
{
    // The package's default actions, only the UI map's Navigate (sticks, d-pad, WASD and arrow keys).
    public class DefaultInputActions
    {
        public InputActionAsset asset { get; }

        /// <summary>
        /// Only the asset is exposed, while the package class also wraps its maps as typed
        /// properties such as UI and Player.
        /// </summary>
        public DefaultInputActions()
        {
            asset = InputActionAsset.FromJson(@"{""name"":""DefaultInputActions"",""maps"":[{""name"":""UI"",""id"":""180d8fb4-39bd-49b4-8bac-ed670f1c2da5"",
""actions"":[{""name"":""Navigate"",""type"":""PassThrough"",""id"":""91afc487-0d22-4438-b82b-d9d86740d2b5"",""expectedControlType"":""Vector2""}],
""bindings"":[
{""name"":"""",""id"":""164a25a2-5fd5-4088-a2cb-02c0283cc53d"",""path"":""<Gamepad>/leftStick"",""groups"":"";Gamepad"",""action"":""Navigate""},
{""name"":"""",""id"":""01449abb-7e6a-4e2e-a319-aa9ba256abed"",""path"":""<Gamepad>/dpad"",""groups"":"";Gamepad"",""action"":""Navigate""},
{""name"":""Keyboard"",""id"":""3ea9874b-a180-4ff9-be08-2a83e3e753a4"",""path"":""2DVector"",""action"":""Navigate"",""isComposite"":true},
{""name"":""up"",""id"":""1de8187e-ee8b-4639-b2ad-02ef2dc30ad9"",""path"":""<Keyboard>/w"",""groups"":"";Keyboard&Mouse"",""action"":""Navigate"",""isPartOfComposite"":true},
{""name"":""up"",""id"":""eb5e65a0-b2f6-4438-ba22-7b153290dfbe"",""path"":""<Keyboard>/upArrow"",""groups"":"";Keyboard&Mouse"",""action"":""Navigate"",""isPartOfComposite"":true},
{""name"":""down"",""id"":""bc3c66a9-03db-4f89-a8f2-c8d3cbe9e17e"",""path"":""<Keyboard>/s"",""groups"":"";Keyboard&Mouse"",""action"":""Navigate"",""isPartOfComposite"":true},
{""name"":""down"",""id"":""8ffdfb78-b6e8-49ad-95d1-f6021d787212"",""path"":""<Keyboard>/downArrow"",""groups"":"";Keyboard&Mouse"",""action"":""Navigate"",""isPartOfComposite"":true},
{""name"":""left"",""id"":""1eb1bd8e-cabf-47e7-bcba-ecb41b74341d"",""path"":""<Keyboard>/a"",""groups"":"";Keyboard&Mouse"",""action"":""Navigate"",""isPartOfComposite"":true},
{""name"":""left"",""id"":""a1a40581-334a-4f27-b46f-68068674504c"",""path"":""<Keyboard>/leftArrow"",""groups"":"";Keyboard&Mouse"",""action"":""Navigate"",""isPartOfComposite"":true},
{""name"":""right"",""id"":""d48e3079-4d6b-4299-8ea1-314d6f9b35b4"",""path"":""<Keyboard>/d"",""groups"":"";Keyboard&Mouse"",""action"":""Navigate"",""isPartOfComposite"":true},
{""name"":""right"",""id"":""2f912efb-9e4b-48eb-8ed0-1918af93aa3c"",""path"":""<Keyboard>/rightArrow"",""groups"":"";Keyboard&Mouse"",""action"":""Navigate"",""isPartOfComposite"":true}]}],
""controlSchemes"":[]}");
        }
    }
}

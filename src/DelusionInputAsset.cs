// The game's input actions wrapper, in the form the Input System's code generator gives it: the actions asset from data/Resources/Input/DelusionInputAsset.json and a struct per map.
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Loads one InputActionAsset when it is built and keeps each of its four maps and their actions in
/// readonly fields. The nested structs hand those cached objects out by map, and Enable/Disable act
/// on the whole asset. Each new wrapper owns its own asset, so actions from two wrappers are
/// separate objects with separate enabled state and callbacks.
/// </summary>
public class DelusionInputAsset
{
    /// <summary>
    /// Set only by the constructor and has no setter, so the wrapper stays tied to the one asset it
    /// loaded, and every cached map and action below comes out of that asset.
    /// </summary>
    public InputActionAsset asset { get; }

    /// <summary>
    /// Construction either fills every field or throws. If the Resources entry is missing, Load
    /// returns null and .text throws NullReferenceException. If a map or action name is absent from
    /// the JSON, FindActionMap or FindAction throws because throwIfNotFound is true.
    /// </summary>
    public DelusionInputAsset()
    {
        // One copy of the actions per wrapper, read from the same JSON as DelusionInput's PlayerInput.
        asset = InputActionAsset.FromJson(Resources.Load<TextAsset>("Input/DelusionInputAsset").text);
        // Player
        m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
        // Each string must match an action name in the JSON; renaming an action there without
        // changing the string here makes the constructor throw.
        m_Player_Move = m_Player.FindAction("Move", throwIfNotFound: true);
        m_Player_Look = m_Player.FindAction("Look", throwIfNotFound: true);
        m_Player_Jump = m_Player.FindAction("Jump", throwIfNotFound: true);
        m_Player_Sprint = m_Player.FindAction("Sprint", throwIfNotFound: true);
        m_Player_Crouch = m_Player.FindAction("Crouch", throwIfNotFound: true);
        m_Player_Inventory = m_Player.FindAction("Inventory", throwIfNotFound: true);
        m_Player_Interact = m_Player.FindAction("Interact", throwIfNotFound: true);
        m_Player_Attack = m_Player.FindAction("Attack", throwIfNotFound: true);
        m_Player_Spell = m_Player.FindAction("Spell", throwIfNotFound: true);
        m_Player_Block = m_Player.FindAction("Block", throwIfNotFound: true);
        m_Player_Menu = m_Player.FindAction("Menu", throwIfNotFound: true);
        m_Player_Item = m_Player.FindAction("Item", throwIfNotFound: true);
        m_Player_SwitchWeapon = m_Player.FindAction("SwitchWeapon", throwIfNotFound: true);
        m_Player_HolsterWeapon = m_Player.FindAction("HolsterWeapon", throwIfNotFound: true);
        m_Player_SwitchSpell = m_Player.FindAction("SwitchSpell", throwIfNotFound: true);
        m_Player_SwitchItem = m_Player.FindAction("SwitchItem", throwIfNotFound: true);
        m_Player_Map = m_Player.FindAction("Map", throwIfNotFound: true);
        m_Player_KeyPressed = m_Player.FindAction("KeyPressed", throwIfNotFound: true);
        m_Player_AnyGamepadButton = m_Player.FindAction("AnyGamepadButton", throwIfNotFound: true);
        m_Player_DebugPublic = m_Player.FindAction("DebugPublic", throwIfNotFound: true);
        // UI
        m_UI = asset.FindActionMap("UI", throwIfNotFound: true);
        m_UI_Cancel = m_UI.FindAction("Cancel", throwIfNotFound: true);
        m_UI_Confirm = m_UI.FindAction("Confirm", throwIfNotFound: true);
        m_UI_Inventory = m_UI.FindAction("Inventory", throwIfNotFound: true);
        m_UI_Map = m_UI.FindAction("Map", throwIfNotFound: true);
        m_UI_Menu = m_UI.FindAction("Menu", throwIfNotFound: true);
        m_UI_PageLeft = m_UI.FindAction("PageLeft", throwIfNotFound: true);
        m_UI_PageRight = m_UI.FindAction("PageRight", throwIfNotFound: true);
        m_UI_PanelLeft = m_UI.FindAction("PanelLeft", throwIfNotFound: true);
        m_UI_PanelRight = m_UI.FindAction("PanelRight", throwIfNotFound: true);
        m_UI_Scroll = m_UI.FindAction("Scroll", throwIfNotFound: true);
        m_UI_GamepadUIStick = m_UI.FindAction("GamepadUIStick", throwIfNotFound: true);
        // KeyPressed and AnyGamepadButton also exist in Player and Airship. A handler subscribed
        // through UI.KeyPressed hears only this map's action, so code that must react in every
        // mode has to subscribe to each map's copy.
        m_UI_KeyPressed = m_UI.FindAction("KeyPressed", throwIfNotFound: true);
        m_UI_AnyGamepadButton = m_UI.FindAction("AnyGamepadButton", throwIfNotFound: true);
        m_UI_DebugPublic = m_UI.FindAction("DebugPublic", throwIfNotFound: true);
        // Airship
        m_Airship = asset.FindActionMap("Airship", throwIfNotFound: true);
        m_Airship_Ship_Move = m_Airship.FindAction("Ship_Move", throwIfNotFound: true);
        m_Airship_Ship_Look = m_Airship.FindAction("Ship_Look", throwIfNotFound: true);
        m_Airship_Ship_Boost = m_Airship.FindAction("Ship_Boost", throwIfNotFound: true);
        m_Airship_Ship_Exit = m_Airship.FindAction("Ship_Exit", throwIfNotFound: true);
        m_Airship_Ship_Ascend = m_Airship.FindAction("Ship_Ascend", throwIfNotFound: true);
        m_Airship_Ship_Descend = m_Airship.FindAction("Ship_Descend", throwIfNotFound: true);
        m_Airship_Ship_TiltUp = m_Airship.FindAction("Ship_TiltUp", throwIfNotFound: true);
        m_Airship_Ship_TiltDown = m_Airship.FindAction("Ship_TiltDown", throwIfNotFound: true);
        m_Airship_Ship_Interact = m_Airship.FindAction("Ship_Interact", throwIfNotFound: true);
        m_Airship_Ship_Reverse = m_Airship.FindAction("Ship_Reverse", throwIfNotFound: true);
        m_Airship_Ship_RecenterCamera = m_Airship.FindAction("Ship_RecenterCamera", throwIfNotFound: true);
        m_Airship_Ship_Map = m_Airship.FindAction("Ship_Map", throwIfNotFound: true);
        m_Airship_Zoom = m_Airship.FindAction("Zoom", throwIfNotFound: true);
        m_Airship_ScrollZoom = m_Airship.FindAction("ScrollZoom", throwIfNotFound: true);
        m_Airship_Menu = m_Airship.FindAction("Menu", throwIfNotFound: true);
        m_Airship_KeyPressed = m_Airship.FindAction("KeyPressed", throwIfNotFound: true);
        m_Airship_AnyGamepadButton = m_Airship.FindAction("AnyGamepadButton", throwIfNotFound: true);
        // Debug
        m_Debug = asset.FindActionMap("Debug", throwIfNotFound: true);
        m_Debug_Debug1 = m_Debug.FindAction("Debug1", throwIfNotFound: true);
        m_Debug_Debug2 = m_Debug.FindAction("Debug2", throwIfNotFound: true);
        m_Debug_Debug3 = m_Debug.FindAction("Debug3", throwIfNotFound: true);
        m_Debug_Debug4 = m_Debug.FindAction("Debug4", throwIfNotFound: true);
        m_Debug_Debug5 = m_Debug.FindAction("Debug5", throwIfNotFound: true);
        m_Debug_Debug6 = m_Debug.FindAction("Debug6", throwIfNotFound: true);
        m_Debug_Debug7 = m_Debug.FindAction("Debug7", throwIfNotFound: true);
        m_Debug_Debug8 = m_Debug.FindAction("Debug8", throwIfNotFound: true);
        m_Debug_Debug9 = m_Debug.FindAction("Debug9", throwIfNotFound: true);
        m_Debug_Debug10 = m_Debug.FindAction("Debug10", throwIfNotFound: true);
        m_Debug_DebugSave = m_Debug.FindAction("DebugSave", throwIfNotFound: true);
        m_Debug_DebugFly = m_Debug.FindAction("DebugFly", throwIfNotFound: true);
    }

    /// <summary>
    /// Enables every action map in the asset at once: Debug, and also any map in the JSON that is
    /// not cached here. To run one mode alone, use the per-map Enable and Disable on the structs,
    /// or call them after this.
    /// </summary>
    public void Enable()
    {
        // A map enabled earlier stays enabled; this only switches on the ones that were off.
        asset.Enable();
    }

    /// <summary>
    /// Disables every action in the asset, and any action in the middle of an interaction is
    /// canceled. The per-map state is not remembered, so a later Enable turns all maps back on.
    /// </summary>
    public void Disable()
    {
        asset.Disable();
    }

    // Player
    private readonly InputActionMap m_Player;
    /// <summary>
    /// Readonly and assigned once in the constructor, so the InputAction returned by
    /// PlayerActions.Move is the same object on every access, and subscriptions made through it
    /// stay valid for the wrapper's lifetime.
    /// </summary>
    private readonly InputAction m_Player_Move;
    private readonly InputAction m_Player_Look;
    private readonly InputAction m_Player_Jump;
    private readonly InputAction m_Player_Sprint;
    private readonly InputAction m_Player_Crouch;
    private readonly InputAction m_Player_Inventory;
    private readonly InputAction m_Player_Interact;
    private readonly InputAction m_Player_Attack;
    private readonly InputAction m_Player_Spell;
    private readonly InputAction m_Player_Block;
    private readonly InputAction m_Player_Menu;
    private readonly InputAction m_Player_Item;
    private readonly InputAction m_Player_SwitchWeapon;
    private readonly InputAction m_Player_HolsterWeapon;
    private readonly InputAction m_Player_SwitchSpell;
    private readonly InputAction m_Player_SwitchItem;
    private readonly InputAction m_Player_Map;
    private readonly InputAction m_Player_KeyPressed;
    private readonly InputAction m_Player_AnyGamepadButton;
    /// <summary>
    /// The last Player action; the PlayerActions properties below expose these fields one for one.
    /// </summary>
    private readonly InputAction m_Player_DebugPublic;
    /// <summary>
    /// A thin view over the wrapper. It stores only the wrapper reference and each property reads a
    /// cached field, so every copy of the struct refers to the same actions and map.
    /// </summary>
    public struct PlayerActions
    {
        /// <summary>
        /// default(PlayerActions) leaves this null, so every property and Get would throw
        /// NullReferenceException. Obtain the struct through the Player property, which passes the
        /// wrapper in.
        /// </summary>
        private DelusionInputAsset m_Wrapper;
        public PlayerActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        /// <summary>
        /// Reads the field on each call and caches nothing in the struct, so a copy made before or
        /// after any map change returns the same action.
        /// </summary>
        public InputAction Move => m_Wrapper.m_Player_Move;
        public InputAction Look => m_Wrapper.m_Player_Look;
        public InputAction Jump => m_Wrapper.m_Player_Jump;
        public InputAction Sprint => m_Wrapper.m_Player_Sprint;
        public InputAction Crouch => m_Wrapper.m_Player_Crouch;
        public InputAction Inventory => m_Wrapper.m_Player_Inventory;
        public InputAction Interact => m_Wrapper.m_Player_Interact;
        public InputAction Attack => m_Wrapper.m_Player_Attack;
        public InputAction Spell => m_Wrapper.m_Player_Spell;
        public InputAction Block => m_Wrapper.m_Player_Block;
        public InputAction Menu => m_Wrapper.m_Player_Menu;
        public InputAction Item => m_Wrapper.m_Player_Item;
        public InputAction SwitchWeapon => m_Wrapper.m_Player_SwitchWeapon;
        public InputAction HolsterWeapon => m_Wrapper.m_Player_HolsterWeapon;
        public InputAction SwitchSpell => m_Wrapper.m_Player_SwitchSpell;
        public InputAction SwitchItem => m_Wrapper.m_Player_SwitchItem;
        public InputAction Map => m_Wrapper.m_Player_Map;
        public InputAction KeyPressed => m_Wrapper.m_Player_KeyPressed;
        public InputAction AnyGamepadButton => m_Wrapper.m_Player_AnyGamepadButton;
        public InputAction DebugPublic => m_Wrapper.m_Player_DebugPublic;
        /// <summary>
        /// Returns the cached Player map, which owns every action above; the Enable and Disable
        /// below act only on this map.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_Player; }
        /// <summary>
        /// Enabling one map leaves the other maps as they were, so switching modes takes a Disable
        /// on the old map and an Enable on the new one.
        /// </summary>
        public void Enable() { Get().Enable(); }
        /// <summary>
        /// Disabling the map disables all of its actions together, including ones that share a name
        /// with actions in other maps; those other actions keep their own state.
        /// </summary>
        public void Disable() { Get().Disable(); }
    }
    /// <summary>
    /// Returns a new struct on each read, but a struct holding one reference, so reading
    /// Player.Move every frame allocates nothing on the heap and always yields the same action.
    /// </summary>
    public PlayerActions Player => new PlayerActions(this);

    // UI
    private readonly InputActionMap m_UI;
    /// <summary>
    /// Filled from the UI map in the constructor; it has the same once-only, readonly lifetime as
    /// the Player fields.
    /// </summary>
    private readonly InputAction m_UI_Cancel;
    private readonly InputAction m_UI_Confirm;
    private readonly InputAction m_UI_Inventory;
    private readonly InputAction m_UI_Map;
    private readonly InputAction m_UI_Menu;
    private readonly InputAction m_UI_PageLeft;
    private readonly InputAction m_UI_PageRight;
    private readonly InputAction m_UI_PanelLeft;
    private readonly InputAction m_UI_PanelRight;
    private readonly InputAction m_UI_Scroll;
    private readonly InputAction m_UI_GamepadUIStick;
    private readonly InputAction m_UI_KeyPressed;
    private readonly InputAction m_UI_AnyGamepadButton;
    private readonly InputAction m_UI_DebugPublic;
    /// <summary>
    /// Mirrors PlayerActions over the UI map, with the same null-wrapper rule for a default
    /// instance.
    /// </summary>
    public struct UIActions
    {
        private DelusionInputAsset m_Wrapper;
        public UIActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Cancel => m_Wrapper.m_UI_Cancel;
        public InputAction Confirm => m_Wrapper.m_UI_Confirm;
        public InputAction Inventory => m_Wrapper.m_UI_Inventory;
        public InputAction Map => m_Wrapper.m_UI_Map;
        public InputAction Menu => m_Wrapper.m_UI_Menu;
        public InputAction PageLeft => m_Wrapper.m_UI_PageLeft;
        public InputAction PageRight => m_Wrapper.m_UI_PageRight;
        public InputAction PanelLeft => m_Wrapper.m_UI_PanelLeft;
        public InputAction PanelRight => m_Wrapper.m_UI_PanelRight;
        public InputAction Scroll => m_Wrapper.m_UI_Scroll;
        public InputAction GamepadUIStick => m_Wrapper.m_UI_GamepadUIStick;
        public InputAction KeyPressed => m_Wrapper.m_UI_KeyPressed;
        public InputAction AnyGamepadButton => m_Wrapper.m_UI_AnyGamepadButton;
        /// <summary>
        /// UI.DebugPublic is a separate action from Player.DebugPublic, so subscribing to one does
        /// not catch presses delivered to the other.
        /// </summary>
        public InputAction DebugPublic => m_Wrapper.m_UI_DebugPublic;
        /// <summary>
        /// Returns only the UI map. Its Enable and Disable leave Player, Airship and Debug
        /// untouched, so opening a menu over gameplay needs Player disabled separately if gameplay
        /// input should stop.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_UI; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }
    /// <summary>
    /// A fresh struct per read, with the same allocation-free behaviour as Player.
    /// </summary>
    public UIActions UI => new UIActions(this);

    // Airship
    private readonly InputActionMap m_Airship;
    /// <summary>
    /// Airship fields are filled in the same constructor as every other map's fields, so a missing
    /// Ship_ action stops the whole wrapper from building, not just airship control.
    /// </summary>
    private readonly InputAction m_Airship_Ship_Move;
    private readonly InputAction m_Airship_Ship_Look;
    private readonly InputAction m_Airship_Ship_Boost;
    private readonly InputAction m_Airship_Ship_Exit;
    private readonly InputAction m_Airship_Ship_Ascend;
    private readonly InputAction m_Airship_Ship_Descend;
    private readonly InputAction m_Airship_Ship_TiltUp;
    private readonly InputAction m_Airship_Ship_TiltDown;
    private readonly InputAction m_Airship_Ship_Interact;
    private readonly InputAction m_Airship_Ship_Reverse;
    private readonly InputAction m_Airship_Ship_RecenterCamera;
    private readonly InputAction m_Airship_Ship_Map;
    private readonly InputAction m_Airship_Zoom;
    private readonly InputAction m_Airship_ScrollZoom;
    private readonly InputAction m_Airship_Menu;
    private readonly InputAction m_Airship_KeyPressed;
    private readonly InputAction m_Airship_AnyGamepadButton;
    /// <summary>
    /// Mirrors the other views over the Airship map; only the property names differ.
    /// </summary>
    public struct AirshipActions
    {
        private DelusionInputAsset m_Wrapper;
        public AirshipActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Ship_Move => m_Wrapper.m_Airship_Ship_Move;
        public InputAction Ship_Look => m_Wrapper.m_Airship_Ship_Look;
        public InputAction Ship_Boost => m_Wrapper.m_Airship_Ship_Boost;
        public InputAction Ship_Exit => m_Wrapper.m_Airship_Ship_Exit;
        public InputAction Ship_Ascend => m_Wrapper.m_Airship_Ship_Ascend;
        public InputAction Ship_Descend => m_Wrapper.m_Airship_Ship_Descend;
        public InputAction Ship_TiltUp => m_Wrapper.m_Airship_Ship_TiltUp;
        public InputAction Ship_TiltDown => m_Wrapper.m_Airship_Ship_TiltDown;
        public InputAction Ship_Interact => m_Wrapper.m_Airship_Ship_Interact;
        public InputAction Ship_Reverse => m_Wrapper.m_Airship_Ship_Reverse;
        public InputAction Ship_RecenterCamera => m_Wrapper.m_Airship_Ship_RecenterCamera;
        public InputAction Ship_Map => m_Wrapper.m_Airship_Ship_Map;
        /// <summary>
        /// Zoom and ScrollZoom are two separate actions, looked up under two names; each keeps its
        /// own callbacks.
        /// </summary>
        public InputAction Zoom => m_Wrapper.m_Airship_Zoom;
        public InputAction ScrollZoom => m_Wrapper.m_Airship_ScrollZoom;
        /// <summary>
        /// Airship has its own Menu action, separate from Player.Menu and UI.Menu, so a menu opened
        /// during flight is driven through this one while only Airship is enabled.
        /// </summary>
        public InputAction Menu => m_Wrapper.m_Airship_Menu;
        public InputAction KeyPressed => m_Wrapper.m_Airship_KeyPressed;
        public InputAction AnyGamepadButton => m_Wrapper.m_Airship_AnyGamepadButton;
        /// <summary>
        /// Returns the cached Airship map; enabling it does not disable Player, so leaving the
        /// ground takes a separate Player.Disable if both should not run together.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_Airship; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }
    /// <summary>
    /// A new struct per read, allocation-free, over the same cached Airship objects.
    /// </summary>
    public AirshipActions Airship => new AirshipActions(this);

    // Debug
    private readonly InputActionMap m_Debug;
    /// <summary>
    /// The Debug fields are assigned in the constructor just like the others, and only through
    /// DebugActions can code outside the class reach them.
    /// </summary>
    private readonly InputAction m_Debug_Debug1;
    private readonly InputAction m_Debug_Debug2;
    private readonly InputAction m_Debug_Debug3;
    private readonly InputAction m_Debug_Debug4;
    private readonly InputAction m_Debug_Debug5;
    private readonly InputAction m_Debug_Debug6;
    private readonly InputAction m_Debug_Debug7;
    private readonly InputAction m_Debug_Debug8;
    private readonly InputAction m_Debug_Debug9;
    private readonly InputAction m_Debug_Debug10;
    private readonly InputAction m_Debug_DebugSave;
    private readonly InputAction m_Debug_DebugFly;
    /// <summary>
    /// Mirrors the other views over the Debug map, exposing Debug1 to Debug10, DebugSave and
    /// DebugFly.
    /// </summary>
    public struct DebugActions
    {
        private DelusionInputAsset m_Wrapper;
        public DebugActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Debug1 => m_Wrapper.m_Debug_Debug1;
        public InputAction Debug2 => m_Wrapper.m_Debug_Debug2;
        public InputAction Debug3 => m_Wrapper.m_Debug_Debug3;
        public InputAction Debug4 => m_Wrapper.m_Debug_Debug4;
        public InputAction Debug5 => m_Wrapper.m_Debug_Debug5;
        public InputAction Debug6 => m_Wrapper.m_Debug_Debug6;
        public InputAction Debug7 => m_Wrapper.m_Debug_Debug7;
        public InputAction Debug8 => m_Wrapper.m_Debug_Debug8;
        public InputAction Debug9 => m_Wrapper.m_Debug_Debug9;
        public InputAction Debug10 => m_Wrapper.m_Debug_Debug10;
        /// <summary>
        /// DebugSave and DebugFly are plain actions like Debug1 to Debug10; they differ from them
        /// only in the name looked up.
        /// </summary>
        public InputAction DebugSave => m_Wrapper.m_Debug_DebugSave;
        public InputAction DebugFly => m_Wrapper.m_Debug_DebugFly;
        /// <summary>
        /// Returns the Debug map; its Disable is the way to keep debug input off after the
        /// wrapper-wide Enable has turned it on.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_Debug; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }
    /// <summary>
    /// A new struct per read over the cached Debug map and actions.
    /// </summary>
    public DebugActions Debug => new DebugActions(this);
}

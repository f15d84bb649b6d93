/*
 * Central input hub. Input System callbacks arrive through the public On* methods. Each stores the
 * latest value in a public field or a pressure float, and usually raises the matching C# event
 * only in the performed phase. Update polls every frame to detect gamepad stick or d-pad use,
 * decide whether the player is on a controller or on keyboard and mouse, raise up/down navigation
 * events while a menu or panel is open, and fire debug actions. The shared isControllerOn flag
 * chooses which half of the inputStrings table GetInputString returns. That table is rebuilt from
 * playerInput's current action map each time the map switches. Binding overrides on the controls
 * asset are saved to and loaded from PlayerPrefs as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;

/// <summary>
/// Singleton component; the other singletons used here are reached through
/// MonoSingleton&lt;T&gt;.Instance in the same way.
/// </summary>
public class DelusionInput : MonoSingleton<DelusionInput>
{
    /// <summary>
    /// Wrapper instance created in Init and enabled and disabled with this component; it is used
    /// only to poll the Debug map each frame.
    /// </summary>
    private DelusionInputAsset delusionControls;
    /// <summary>
    /// Asset whose binding overrides are saved, loaded and reset, and which supplies the
    /// AnyGamepadButton action and both Inventory actions.
    /// </summary>
    public InputActionAsset controls;
    /// <summary>
    /// Only its UI/Navigate action is read, once per frame in DirectionMovedForUI, so keyboard
    /// navigation also drives the UI direction events.
    /// </summary>
    public InputActionAsset defaultNavControls;
    /// <summary>
    /// Its current action map is the source for the inputStrings table, and SwitchActionMap changes
    /// that map; if it is null, it is reloaded from Resources.
    /// </summary>
    public PlayerInput playerInput;

    [HideInInspector]
    public Vector2 moveInput;
    [HideInInspector]
    public Vector2 shipMoveInput;
    [HideInInspector]
    public Vector2 shipLookValue;
    [HideInInspector]
    public float shipZoomValue;
    [HideInInspector]
    public Vector2 lookValue;
    [HideInInspector]
    public Vector2 gamepadUIStickInput;
    public Vector2 gamepadStickValues;
    /// <summary>
    /// Applied on both signs, so an axis value of 0.1 or -0.1 is ignored while 0.2 or -0.2 counts
    /// as movement.
    /// </summary>
    private float stickDeadZoneForUI = 0.15f;
    [HideInInspector]
    public float debugFlyValue;
    [HideInInspector]
    public bool sprintHeld;

    /// <summary>
    /// Each counter records how far the player has got through one key sequence in OnKeyPressed; a
    /// wrong key sets it back to zero.
    /// </summary>
    int cheatCodeCounter = 0;
    int debugModeCounter = 0;
    int altStartModeCounter = 0;
    int demoDisableCounter = 0;

    /// <summary>
    /// Raw pressure values read from the action; the bool properties below turn them into
    /// pressed/not-pressed.
    /// </summary>
    float _isPressingSpell;
    float _isPressingBlock;
    float _isPressingAttack;
    public float isPressingShipTiltUp;
    public float isPressingShipTiltDown;
    public float isPressingAscend;
    public float isPressingDescend;

    /// <summary>
    /// True only above 0.2, so an analog trigger at 0.15 reads as not pressed and one at 0.5 as
    /// pressed; exactly 0.2 is still false.
    /// </summary>
    public bool isPressingSpell
    {
        get
        {
            if (_isPressingSpell > 0.2f)
            {
                return true;
            }
            return false;
        }
    }

    public bool isPressingBlock
    {
        get
        {
            if (_isPressingBlock > 0.2f)
            {
                return true;
            }
            return false;
        }
    }

    public bool isPressingAttack
    {
        get
        {
            if (_isPressingAttack > 0.2f)
            {
                return true;
            }
            return false;
        }
    }

    private bool useInput;
    private bool clickDelay; 

    /// <summary>
    /// Maps an action name to its (keyboard, gamepad) display text, for example ("X/Y", "Z") when
    /// two keyboard bindings exist; it is rebuilt whenever the current map changes.
    /// </summary>
    Dictionary<string, (string, string)> inputStrings = new Dictionary<string, (string, string)>();
    /// <summary>
    /// Set true by OnAnyGamepadButton and by CheckCurrentControlType; set false when keyboard or
    /// mouse activity is seen.
    /// </summary>
    bool isControllerOn = false;

    InputAction defaultNavAction;
    InputAction anyGamepadButton;

    /// <summary>
    /// Records the last map chosen through SwitchActionMap; it is not read back from playerInput,
    /// so a map switched elsewhere is not reflected here.
    /// </summary>
    public DelusionInput.ActionMapState actionMapState = ActionMapState.Player;

    public enum ActionMapState
    {
        Player, UI, Airship
    }

    /// <summary>
    /// Each event stays null until something subscribes, which is why every raise below is guarded
    /// by a null check.
    /// </summary>
    public event Action Move;
    public event Action Jump;
    public event Action Sprint;
    public event Action Crouch;
    public event Action Inventory;
    public event Action Interact;
    public event Action Attack;
    public event Action AttackPress;
    public event Action PowerAttack;
    public event Action AttackCancelled;
    public event Action Spell;
    public event Action SpellCancelled;
    public event Action Menu;
    public event Action Item;
    public event Action Block;
    public event Action BlockCancelled;
    public event Action SwitchWeapon;
    public event Action HolsterWeapon;
    public event Action SwitchSpell;
    public event Action SwitchItem;

    public event Action PanelLeft;
    public event Action PanelRight;
    public event Action PageLeft;
    public event Action PageRight;
    public event Action Confirm;
    public event Action ScrollUp;
    public event Action ScrollDown;
    public event Action Map;
    public event Action GamepadDirectionsMoved;
    public event Action DirectionMovedUp;
    public event Action DirectionMovedDown;
    public event Action UIUpInstant;
    public event Action UIDownInstant;
    public event Action GamepadUIStick;

    public event Action Ship_Menu;
    public event Action Ship_Move;
    public event Action Ship_Look;
    public event Action Ship_Boost;
    public event Action Ship_Exit;
    public event Action Ship_Ascend;
    public event Action Ship_Descend;
    public event Action Ship_TiltUp;
    public event Action Ship_TiltDown;
    public event Action Ship_Interact;
    public event Action Ship_Reverse;
    public event Action Ship_RecenterCamera;
    public event Action Ship_KeyPresses;
    public event Action Ship_Map;
    public event Action Ship_Debug;
    public event Action Ship_ScrollZoomIn;
    public event Action Ship_ScrollZoomOut;

    public event Action DebugPublic;
    public event Action Debug1;
    public event Action Debug2;
    public event Action Debug3;
    public event Action Debug4;
    public event Action Debug5;
    public event Action Debug6;
    public event Action Debug7;
    public event Action Debug8;
    public event Action Debug9;
    public event Action Debug10;
    public event Action DebugSave;

    /// <summary>
    /// Overrides are applied to controls before anything else reads it. Init also creates
    /// delusionControls, which OnEnable dereferences without a guard, so Init must have run first.
    /// FindActionMap and FindAction return null for unknown names, and a null here would only fail
    /// later, in Update.
    /// </summary>
    public override void Init()
    {
        base.Init();

        LoadControlOverrides();

        delusionControls = new DelusionInputAsset();

        PopulateInputStrings();

        defaultNavAction = defaultNavControls.FindActionMap("UI").FindAction("Navigate");
        anyGamepadButton = controls.FindActionMap("Player").FindAction("AnyGamepadButton");
    }

    public void OnEnable()
    {
        delusionControls.Enable();
    }

    public void OnDisable()
    {
        if (delusionControls != null)
        {
            delusionControls.Disable();
        }
    }

    /// <summary>
    /// Runs in a fixed order each frame: gamepad movement, then control-type detection, then UI
    /// navigation, then debug actions. Moving a step could let a listener see a control type that
    /// has not been updated yet for this frame.
    /// </summary>
    private void Update()
    {
        CheckGamepadInput();
        CheckCurrentControlType();
        DirectionMovedForUI();
        UpdateConstantActionValues();
    }

    /// <summary>
    /// Polled rather than callback-driven. The triggered property is true only in the frame the
    /// action fired, so each debug event fires once per press. While cheat mode is off,
    /// debugFlyValue keeps whatever it last held.
    /// </summary>
    void UpdateConstantActionValues()
    {
        if (MonoSingleton<DelusionManager>.Instance.debugCheatMode)
        {
            if (delusionControls.Debug.Debug1.triggered && Debug1 != null)
            {
                Debug1();
            }
            if (delusionControls.Debug.Debug2.triggered && Debug2 != null)
            {
                Debug2();
            }
            if (delusionControls.Debug.Debug3.triggered && Debug3 != null)
            {
                Debug3();
            }
            if (delusionControls.Debug.Debug4.triggered && Debug4 != null)
            {
                Debug4();
            }
            if (delusionControls.Debug.Debug5.triggered && Debug5 != null)
            {
                Debug5();
            }
            if (delusionControls.Debug.Debug6.triggered && Debug6 != null)
            {
                Debug6();
            }
            if (delusionControls.Debug.Debug7.triggered && Debug7 != null)
            {
                Debug7();
            }
            if (delusionControls.Debug.Debug8.triggered && Debug8 != null)
            {
                Debug8();
            }
            if (delusionControls.Debug.Debug9.triggered && Debug9 != null)
            {
                Debug9();
            }
            if (delusionControls.Debug.Debug10.triggered && Debug10 != null)
            {
                Debug10();
            }
            if (delusionControls.Debug.DebugSave.triggered && DebugSave != null)
            {
                DebugSave();
            }
            debugFlyValue = delusionControls.Debug.DebugFly.ReadValue<float>();
        }
    }

    /// <summary>
    /// Reports whether input should be accepted: it returns false when the manager singleton is
    /// missing or a scene switch is in progress. OnMenu and OnConfirm use it to drop presses during
    /// transitions.
    /// </summary>
    public bool CheckInputActive()
    {
        if (MonoSingleton<DelusionManager>.Instance == null)
        {
            return false;
        }

        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.SCENE_SWITCH)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// An unknown action name gives an empty string rather than an exception. Otherwise it returns
    /// the keyboard text (Item1) or the gamepad text (Item2), depending on the control type
    /// detected last.
    /// </summary>
    public string GetInputString(string inputName)
    {
        if (inputStrings.ContainsKey(inputName))
        {
            if (isControllerOn == false)
            {
                return inputStrings[inputName].Item1;
            }
            else
            {
                return inputStrings[inputName].Item2;
            }
        }
        else
        {
            return string.Empty;
        }
    }

    public bool IsControllerOn()
    {
        return isControllerOn;
    }

    /// <summary>
    /// For each action in the current map, the display strings of its bindings are joined with "/",
    /// and keyboard and gamepad bindings are kept apart. Group membership is tested with a
    /// substring Contains, so a binding listed in both groups appears in both strings. An action
    /// with no matching binding maps to empty strings. The builders are cleared after each action
    /// so text does not carry over, and a repeated action name overwrites the earlier entry.
    /// </summary>
    void PopulateInputStrings()
    {
        inputStrings.Clear();
        StringBuilder keyboardString = new StringBuilder();
        StringBuilder gamepadString = new StringBuilder();

        foreach (InputAction action in playerInput.currentActionMap)
        {
            for (int i = 0; i < action.bindings.Count; i++)
            {
                if (action.bindings[i].groups.Contains("Controller"))
                {
                    if (gamepadString.Length > 0)
                    {
                        gamepadString.Append("/");
                    }
                    gamepadString.Append(action.bindings[i].ToDisplayString());
                }
                if (action.bindings[i].groups.Contains("Keyboard"))
                {
                    if (keyboardString.Length > 0)
                    {
                        keyboardString.Append("/");
                    }
                    keyboardString.Append(action.bindings[i].ToDisplayString());
                }
            }

            inputStrings[action.name] = (keyboardString.ToString(), gamepadString.ToString());
            keyboardString.Clear();
            gamepadString.Clear();
        }
    }

    /// <summary>
    /// True selects the Airship map; false always returns to Player, not to whichever map was
    /// active before.
    /// </summary>
    public void ToggleAirshipInput(bool isActive)
    {
        if(isActive)
        {
            SwitchActionMap(ActionMapState.Airship);
        }
        else
        {
            SwitchActionMap(ActionMapState.Player);
        }
    }

    /// <summary>
    /// When playerInput is missing, it falls back to loading one from Resources. If that also
    /// fails, it returns without changing the map or actionMapState. Each case refreshes
    /// inputStrings, because that table is built from the map that is now current.
    /// </summary>
    public void SwitchActionMap(ActionMapState newActionMap)
    {
        if(playerInput == null)
        {
            Debug.LogWarning("trying to switch action map but PLAYER INPUT IS NULL.");
            playerInput = Resources.Load<PlayerInput>("Input/DelusionInputAsset");

            if (playerInput == null)
            {
                Debug.LogError("Could not get DelusionInputAsset from Resources.Load");
                return;
            }
        }

        switch (newActionMap)
        {
            case ActionMapState.Player:
                playerInput.SwitchCurrentActionMap("Player");
                actionMapState = ActionMapState.Player;
                PopulateInputStrings();
                break;
            case ActionMapState.UI:
                playerInput.SwitchCurrentActionMap("UI");
                actionMapState = ActionMapState.UI;
                PopulateInputStrings();
                break;
            case ActionMapState.Airship:
                playerInput.SwitchCurrentActionMap("Airship");
                actionMapState = ActionMapState.Airship;
                PopulateInputStrings();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The value is stored on every phase, not only performed, so moveInput follows the started,
    /// performed and canceled callbacks; the Move event fires only when performed.
    /// </summary>
    public void OnMove(InputAction.CallbackContext context)
    {
        moveInput = context.ReadValue<Vector2>();

        if (Move != null && context.performed == true)
        {
            Move();
        }
    }

    public void OnLook(InputAction.CallbackContext context)
    {
        lookValue = context.ReadValue<Vector2>();
    }

    /// <summary>
    /// The stick value is stored only when a subscriber exists and the phase is performed, so
    /// gamepadUIStickInput can lag behind the stick when nothing is listening.
    /// </summary>
    public void OnGamepadUIStick(InputAction.CallbackContext context)
    {
        if (GamepadUIStick != null && context.performed == true)
        {
            gamepadUIStickInput = context.ReadValue<Vector2>();
            GamepadUIStick();
        }
    }

    /// <summary>
    /// The first log runs on every phase of the action; the second runs only when the event is
    /// actually raised.
    /// </summary>
    public void OnDebugPublic(InputAction.CallbackContext context)
    {
        Debug.Log("DEBUG_PUBLIC_1");
        if (DebugPublic != null && context.performed == true)
        {
            Debug.Log("DEBUG_PUBLIC_2");
            DebugPublic();
        }
    }

    /// <summary>
    /// Any phase of any gamepad button sets controller mode; CheckCurrentControlType can flip it
    /// back on the next keyboard or mouse activity.
    /// </summary>
    public void OnAnyGamepadButton(InputAction.CallbackContext context)
    {
        isControllerOn = true;
    }


    public void OnJump(InputAction.CallbackContext context)
    {
        if (Jump != null && context.performed == true)
        {
            Jump();
        }
    }

    /// <summary>
    /// Uses started and canceled instead of performed: Sprint fires once at press time, while
    /// sprintHeld stays true until release so the state can be polled.
    /// </summary>
    public void OnSprint(InputAction.CallbackContext context)
    {
        if (context.started == true)
        {
            sprintHeld = true;
            if (Sprint != null)
            {
                Sprint();
            }
        }

        if (context.canceled == true)
        {
            sprintHeld = false;
        }
    }

    public void OnCrouch(InputAction.CallbackContext context)
    {
        if (Crouch != null && context.performed == true)
        {
            Crouch();
        }
    }

    public void OnInventory(InputAction.CallbackContext context)
    {
        if (Inventory != null && context.performed == true)
        {
            Inventory();
        }
    }

    /// <summary>
    /// While delayedInteract is set, every phase is ignored before the performed check runs.
    /// </summary>
    public void OnInteract(InputAction.CallbackContext context)
    {
        if(delayedInteract == true)
        {
            Debug.Log("INTERACT delayed");
            return;
        }

        if (Interact != null && context.performed == true)
        {
            Debug.Log("INTERACT PRESSED");
            Interact();
        }
    }

    bool delayedInteract;
    /// <summary>
    /// Keeps delayedInteract true while the coroutine is suspended at its yield, so OnInteract
    /// drops presses until the coroutine resumes.
    /// </summary>
    IEnumerator DelayedInteract()
    {
        delayedInteract = true;
        yield return 3;
        delayedInteract = false;
    }

    /// <summary>
    /// A single action can carry several interactions; context.interaction says which one fired, so
    /// a hold raises PowerAttack, a tap raises Attack and a press raises AttackPress. Any phase
    /// other than performed zeroes the pressure, and cancel zeroes it again after raising
    /// AttackCancelled.
    /// </summary>
    public void OnAttack(InputAction.CallbackContext context)
    {
        if (context.performed == true)
        {
            _isPressingAttack = context.ReadValue<float>();

            if (context.interaction is HoldInteraction && PowerAttack != null)
            {
                PowerAttack();
            }

            if (context.interaction is TapInteraction && Attack != null)
            {
                Attack();
            }

            if(context.interaction is PressInteraction && AttackPress != null)
            {
                AttackPress();
            }
        }
        else
        {
            _isPressingAttack = 0f;
        }

        if (AttackCancelled != null && context.canceled == true)
        {
            AttackCancelled();
            _isPressingAttack = 0f;
        }
    }

    /// <summary>
    /// The pressure is read on every phase, so isPressingSpell follows the trigger continuously,
    /// while Spell and SpellCancelled fire only on their phases.
    /// </summary>
    public void OnSpell(InputAction.CallbackContext context)
    {
        _isPressingSpell = context.ReadValue<float>();
        if (Spell != null && context.performed == true)
        {
            Spell();
        }

        if (SpellCancelled != null && context.canceled == true)
        {
            SpellCancelled();
        }
    }

    /// <summary>
    /// Menu presses are dropped when CheckInputActive fails, for example during a scene switch.
    /// </summary>
    public void OnMenu(InputAction.CallbackContext context)
    {
        if (CheckInputActive() == false)
        {
            return;
        }

        if (Menu != null && context.performed == true)
        {
            Menu();
        }
    }

    public void OnItem(InputAction.CallbackContext context)
    {
        if (Item != null && context.performed == true)
        {
            Item();
        }
    }

    /// <summary>
    /// Same pattern as OnSpell: the pressure is tracked on every phase, and separate events fire
    /// for performed and canceled.
    /// </summary>
    public void OnBlock(InputAction.CallbackContext context)
    {
        _isPressingBlock = context.ReadValue<float>();
        if (Block != null && context.performed == true)
        {
            Block();
        }

        if (BlockCancelled != null && context.canceled == true)
        {
            BlockCancelled();
        }
    }

    /// <summary>
    /// One button serves two actions through its interactions: holding it raises HolsterWeapon and
    /// tapping it raises SwitchWeapon.
    /// </summary>
    public void OnSwitchWeapon(InputAction.CallbackContext context)
    {
        if (context.performed == true)
        {
            if (context.interaction is HoldInteraction && HolsterWeapon != null)
            {
                HolsterWeapon();             
            }

            if (context.interaction is TapInteraction && SwitchWeapon != null)
            {               
                SwitchWeapon();
            }
        }
    }

    public void OnHolsterWeapon(InputAction.CallbackContext context)
    {
        if (HolsterWeapon != null && context.performed == true)
        {
            HolsterWeapon();
        }
    }

    public void OnMap(InputAction.CallbackContext context)
    {
        if (Map != null && context.performed == true)
        {
            Map();
        }
    }

    public void OnSwitchSpell(InputAction.CallbackContext context)
    {
        if (SwitchSpell != null && context.performed == true)
        {
            SwitchSpell();
        }
    }

    public void OnSwitchItem(InputAction.CallbackContext context)
    {
        if (SwitchItem != null && context.performed == true)
        {
            SwitchItem();
        }
    }

    /// <summary>
    /// Page and panel navigation is ignored while the game state is RUNNING; the same guard appears
    /// in the three handlers below.
    /// </summary>
    public void OnPageLeft(InputAction.CallbackContext context)
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            return;
        }

        if (PageLeft != null && context.performed == true)
        {
            PageLeft();
        }
    }

    public void OnPageRight(InputAction.CallbackContext context)
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            return;
        }

        if (PageRight != null && context.performed == true)
        {
            PageRight();
        }
    }

    public void OnPanelLeft(InputAction.CallbackContext context)
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            return;
        }

        if (PanelLeft != null && context.performed == true)
        {
            PanelLeft();
        }
    }

    public void OnPanelRight(InputAction.CallbackContext context)
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            return;
        }

        if (PanelRight != null && context.performed == true)
        {
            PanelRight();
        }
    }

    /// <summary>
    /// Gated like OnMenu, so confirm presses during a scene switch are dropped.
    /// </summary>
    public void OnConfirm(InputAction.CallbackContext context)
    {
        if (CheckInputActive() == false)
        {
            return;
        }

        if (Confirm != null && context.performed == true)
        {
            Confirm();
        }
    }

    /// <summary>
    /// Compared with 10 rather than 0: a performed value of 120 raises ScrollUp, while -120 or 5
    /// raises ScrollDown, and exactly 10 raises neither.
    /// </summary>
    public void OnScroll(InputAction.CallbackContext context)
    {
        if (!context.performed)
        {
            return;
        }

        float value = context.ReadValue<float>();

        if (value > 10.0f)
        {
            if (ScrollUp != null)
            {
                ScrollUp();
            }
        }
        else if (value < 10.0f)
        {
            if (ScrollDown != null)
            {
                ScrollDown();
            }
        }
    }

    /// <summary>
    /// Runs four independent key-sequence state machines. Each reads Keyboard.current for the key
    /// pressed this frame instead of using the context value. A counter advances only on its
    /// expected next key, and any other performed key press in the same game state resets it to
    /// zero. The final step calls the manager and leaves the counter unchanged.
    /// </summary>
    public void OnKeyPressed(InputAction.CallbackContext context)
    {
        if (Keyboard.current == null)
        {
            return;
        }

        if (!context.performed)
        {
            return;
        }

        //active cheats code
        if (MonoSingleton<DelusionManager>.instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            // Active only while RUNNING. Five keys in order toggle cheat mode, for example counter
            // 2 plus the expected key gives 3, and any other key gives 0.
            if (cheatCodeCounter == 0 && Keyboard.current.lKey.wasPressedThisFrame)
            {
                cheatCodeCounter++;
            }
            else if (cheatCodeCounter == 1 && Keyboard.current.hKey.wasPressedThisFrame)
            {
                cheatCodeCounter++;
            }
            else if (cheatCodeCounter == 2 && Keyboard.current.pKey.wasPressedThisFrame)
            {
                cheatCodeCounter++;
            }
            else if (cheatCodeCounter == 3 && Keyboard.current.digit4Key.wasPressedThisFrame)
            {
                cheatCodeCounter++;
            }
            else if (cheatCodeCounter == 4 && Keyboard.current.digit2Key.wasPressedThisFrame)
            {
                MonoSingleton<DelusionManager>.Instance.ToggleCheatMode();
            }
            else
            {
                cheatCodeCounter = 0;
            }
        }

        //debug mode code
        if (MonoSingleton<DelusionManager>.instance.CurrentGameState == DelusionManager.GameState.PREGAME)
        {
            // Active only in PREGAME. A six-key sequence toggles debug mode and closes the menu.
            if (debugModeCounter == 0 && Keyboard.current.dKey.wasPressedThisFrame)
            {
                debugModeCounter++;
            }
            else if (debugModeCounter == 1 && Keyboard.current.eKey.wasPressedThisFrame)
            {
                debugModeCounter++;
                Debug.Log("eKey.wasPressedThisFrame");
            }
            else if (debugModeCounter == 2 && Keyboard.current.bKey.wasPressedThisFrame)
            {
                debugModeCounter++;
                Debug.Log("bKey.wasPressedThisFrame");
            }
            else if (debugModeCounter == 3 && Keyboard.current.uKey.wasPressedThisFrame)
            {
                debugModeCounter++;
                Debug.Log("uKey.wasPressedThisFrame");
            }
            else if (debugModeCounter == 4 && Keyboard.current.gKey.wasPressedThisFrame)
            {
                debugModeCounter++;
                Debug.Log("gKey.wasPressedThisFrame");
            }
            else if (debugModeCounter == 5 && Keyboard.current.mKey.wasPressedThisFrame)
            {
                MonoSingleton<DelusionManager>.Instance.ToggleDebugMode();
                MonoSingleton<DelusionMenu>.instance.ActivateMenu(false);
            }
            else
            {
                debugModeCounter = 0;
            }
        }

        //alt start code

        if (MonoSingleton<DelusionManager>.instance.CurrentGameState == DelusionManager.GameState.PREGAME)
        {
            // Also active in PREGAME and evaluated on the same callback as the debug sequence, so
            // a single key press can advance one counter while resetting the other.
            if (altStartModeCounter == 0 && Keyboard.current.aKey.wasPressedThisFrame)
            {
                altStartModeCounter++;
            }
            else if (altStartModeCounter == 1 && Keyboard.current.lKey.wasPressedThisFrame)
            {
                altStartModeCounter++;
            }
            else if (altStartModeCounter == 2 && Keyboard.current.tKey.wasPressedThisFrame)
            {
                altStartModeCounter++;
            }
            else if (altStartModeCounter == 3 && Keyboard.current.sKey.wasPressedThisFrame)
            {
                MonoSingleton<DelusionManager>.Instance.ToggleAltStart();
                MonoSingleton<DelusionMenu>.instance.ActivateMenu(false);
            }
            else
            {
                altStartModeCounter = 0;
            }
        }

        //demo timer disable code
        if (MonoSingleton<DelusionManager>.instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            // Shares the RUNNING state and some keys with the cheat sequence, and both counters
            // are updated on the same key press. Three keys in order disable the demo timer.
            if (demoDisableCounter == 0 && Keyboard.current.digit4Key.wasPressedThisFrame)
            {
                demoDisableCounter++;
            }
            else if (demoDisableCounter == 1 && Keyboard.current.digit2Key.wasPressedThisFrame)
            {
                demoDisableCounter++;
            }
            else if (demoDisableCounter == 2 && Keyboard.current.digit0Key.wasPressedThisFrame)
            {
                MonoSingleton<DelusionManager>.Instance.DisableDemoTimer();
            }
            else
            {
                demoDisableCounter = 0;
            }
        }
    }

    /// <summary>
    /// The value is kept on every phase for continuous steering; the event fires only when
    /// performed.
    /// </summary>
    public void OnShipMove(InputAction.CallbackContext context)
    {
        shipMoveInput = context.ReadValue<Vector2>();
        if(Ship_Move != null && context.performed == true)
        {
            Ship_Move();
        }

    }

    public void OnShipLook(InputAction.CallbackContext context)
    {
        shipLookValue = context.ReadValue<Vector2>();

        if (Ship_Look != null && context.performed == true)
        {
            Ship_Look();
        }
    }

    public void OnShipBoost(InputAction.CallbackContext context)
    {
        if (Ship_Boost != null && context.performed == true)
        {
            Ship_Boost();
        }
    }

    public void OnShipExit(InputAction.CallbackContext context)
    {
        if (Ship_Exit != null && context.performed == true)
        {
            Ship_Exit();
        }
    }

    /// <summary>
    /// The float is kept on every phase, so holding ascend can be polled each frame; the ascend,
    /// descend and tilt handlers below follow the same pattern.
    /// </summary>
    public void OnShipAscend(InputAction.CallbackContext context)
    {
        isPressingAscend = context.ReadValue<float>();

        if (Ship_Ascend != null && context.performed == true)
        {       
            Ship_Ascend();
        }
    }

    public void OnShipDescend(InputAction.CallbackContext context)
    {
        isPressingDescend = context.ReadValue<float>();

        if (Ship_Descend != null && context.performed == true)
        {

            Ship_Descend();
        }
    }

    public void OnShipTiltUp(InputAction.CallbackContext context)
    {
        isPressingShipTiltUp = context.ReadValue<float>();

        if (Ship_TiltUp != null && context.performed == true)
        {            
            Ship_TiltUp();
        }
    }

    public void OnShipTiltDown(InputAction.CallbackContext context)
    {
        isPressingShipTiltDown = context.ReadValue<float>();

        if (Ship_TiltDown != null && context.performed == true)
        {
            
            Ship_TiltDown();
        }
    }

    public void OnShipInteract(InputAction.CallbackContext context)
    {
        if (Ship_Interact != null && context.performed == true)
        {
            Ship_Interact();
        }
    }
    public void OnShipReverse(InputAction.CallbackContext context)
    {
        if (Ship_Reverse != null && context.performed == true)
        {
            Ship_Reverse();
        }
    }

    public void OnShipRecenterCamera(InputAction.CallbackContext context)
    {
        if (Ship_RecenterCamera != null && context.performed == true)
        {
            Ship_RecenterCamera();
        }
    }

    public void OnShipMap(InputAction.CallbackContext context)
    {
        if (Ship_Map != null && context.performed == true)
        {
            Ship_Map();
        }
    }

    /// <summary>
    /// Continuous zoom axis stored for polling; no event is raised.
    /// </summary>
    public void OnZoom(InputAction.CallbackContext context)
    {
        shipZoomValue = context.ReadValue<float>();
    }
    /// <summary>
    /// Only the sign matters: a positive value zooms in, a negative one zooms out, and zero does
    /// nothing.
    /// </summary>
    public void OnScrollZoom(InputAction.CallbackContext context)
    {
        var zoomValue = context.ReadValue<float>();
        if(zoomValue > 0)
        {
            Ship_ScrollZoomIn?.Invoke();
        }
        else if (zoomValue < 0)
        {
            Ship_ScrollZoomOut?.Invoke();
        }
    }

    /// <summary>
    /// Fires GamepadDirectionsMoved at most once per frame, and keeps firing every frame the stick
    /// or d-pad is held. X is checked before Y and the d-pad last, for example a left stick at
    /// (0.1, -0.3) fires through the Y branch.
    /// </summary>
    void CheckGamepadInput()
    {
        if (CheckGamepadActive() == false)
        {
            return;
        }

        Gamepad gamepad = Gamepad.current;
        var LSValue = gamepad.leftStick.ReadValue();
        var DpadValue = gamepad.dpad.ReadValue();

        if (LSValue.x > stickDeadZoneForUI || LSValue.x < -stickDeadZoneForUI)
        {
            GamePadStickUsed();
        }
        else if (LSValue.y > stickDeadZoneForUI || LSValue.y < -stickDeadZoneForUI)
        {
            GamePadStickUsed();
        }
        else if (DpadValue.x != 0f || DpadValue.y != 0f)
        {
            GamePadStickUsed();
        }
    }

    /// <summary>
    /// With no mouse or no keyboard device, controller mode is forced. Keyboard or mouse activity
    /// is checked before the gamepad, so keyboard or mouse wins when both happen in the same frame.
    /// A mouse delta must have a squared length above 2: a delta of (1, 1) gives 2 and does not
    /// switch, while (2, 0) gives 4 and does.
    /// </summary>
    void CheckCurrentControlType()
    {
        if(Mouse.current == null)
        {
            isControllerOn = true;
            return;
        }

        if(Keyboard.current == null)
        {
            isControllerOn = true;
            return;
        }

        if (Keyboard.current.anyKey.wasPressedThisFrame || Mouse.current.delta.ReadValue().sqrMagnitude > 2f)
        {
            isControllerOn = false;
            return;
        }

        if (Gamepad.current != null)
        {
            if (anyGamepadButton.triggered == true)
            {
                isControllerOn = true;
            }
        }
    }

    /// <summary>
    /// True whenever any gamepad is connected, whether or not it has been used.
    /// </summary>
    public bool CheckGamepadActive()
    {
        if (Gamepad.current == null)
        {
            return false;
        }

        return true;
    }


    void GamePadStickUsed()
    {
        if (GamepadDirectionsMoved != null)
        {
            GamepadDirectionsMoved();
        }
    }

    /// <summary>
    /// Does nothing unless a menu or a game panel is open. Up is tested before down, using the left
    /// stick, the d-pad or keyboard navigation. DirectionMovedUp and DirectionMovedDown fire every
    /// frame the direction is held, while UIUpInstant and UIDownInstant fire only in the frame the
    /// d-pad button goes down. Without a gamepad, the stick and d-pad read as zero and only
    /// navigateVec counts.
    /// </summary>
    void DirectionMovedForUI()
    {
        if (MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.inactive && MonoSingleton<DelusionGUI>.Instance.gamePanelState == DelusionGUI.GamePanelState.inactive)
        {
            return;
        }

        Gamepad gamepad = Gamepad.current;
        var LSValue = gamepad != null ? gamepad.leftStick.ReadValue() : Vector2.zero;
        var DpadValue = gamepad != null ? gamepad.dpad.ReadValue() : Vector2.zero;
        bool isPressedDown = gamepad != null && gamepad.dpad.down.wasPressedThisFrame;
        bool isPressedUp = gamepad != null && gamepad.dpad.up.wasPressedThisFrame;
        var navigateVec = defaultNavAction.ReadValue<Vector2>();

        if (LSValue.y > stickDeadZoneForUI || DpadValue.y > stickDeadZoneForUI || navigateVec.y > stickDeadZoneForUI)
        {
            if (isPressedUp == true)
            {
                if (UIUpInstant != null)
                {
                    UIUpInstant();
                }
            }

            if (DirectionMovedUp != null)
            {
                DirectionMovedUp();
            }
        }
        else if (LSValue.y < -stickDeadZoneForUI || DpadValue.y < -stickDeadZoneForUI || navigateVec.y < -stickDeadZoneForUI)
        {
            if (isPressedDown == true)
            {
                if (UIDownInstant != null)
                {
                    UIDownInstant();
                }
            }

            if (DirectionMovedDown != null)
            {
                DirectionMovedDown();
            }
        }
    }

    /// <summary>
    /// Only bindings with an override are saved, each keyed by its binding GUID string, under the
    /// PlayerPrefs key "ControlOverrides". With no overrides, an empty list is written, which
    /// replaces any earlier save.
    /// </summary>
    public void StoreControlOverrides()
    {
        // Serialize the override paths for all bindings in the input controls asset.
        // See https://docs.unity3d.com/Packages/com.unity.inputsystem@1.6/manual/ActionBindings.html#binding-ids for
        // information on how to uniquely identify bindings within an action set.
        var bindingSerialized = new BindingWrapperClass();
        foreach (var actionMap in controls.actionMaps)
            foreach (var binding in actionMap.bindings)
                if (!string.IsNullOrEmpty(binding.overridePath))
                    bindingSerialized.bindingList.Add(new BindingSerializable(binding.id.ToString(), binding.overridePath));

        PlayerPrefs.SetString("ControlOverrides", JsonUtility.ToJson(bindingSerialized));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// With no saved key, nothing changes. Saved entries are matched to bindings by GUID rather
    /// than by position, then applied at that binding's index within its map. Dictionary.Add throws
    /// on a repeated id, and the Guid constructor throws on a malformed one.
    /// </summary>
    public void LoadControlOverrides()
    {
        // Load and apply override paths to the input controls asset.
        // See https://docs.unity3d.com/Packages/com.unity.inputsystem@1.6/manual/ActionBindings.html#binding-ids for
        // information on how to uniquely identify bindings within an action set.
        if (!PlayerPrefs.HasKey("ControlOverrides"))
            return;
        var bindingSerialized = JsonUtility.FromJson(PlayerPrefs.GetString("ControlOverrides"), typeof(BindingWrapperClass)) as BindingWrapperClass;
        Dictionary<Guid, string> bindingmapping = new Dictionary<Guid, string>();

        foreach (BindingSerializable bindingSave in bindingSerialized.bindingList)
            bindingmapping.Add(new Guid(bindingSave.id), bindingSave.path);

        foreach (var actionMap in controls.actionMaps)
        {
            var bindings = actionMap.bindings;
            for (var i = 0; i < bindings.Count; ++i)
            {
                if (bindingmapping.TryGetValue(bindings[i].id, out var overridePath))
                    actionMap.ApplyBindingOverride(i, new InputBinding { overridePath = overridePath });
            }
        }

    }

    /// <summary>
    /// JsonUtility cannot serialize a bare list at the top level, so the list is wrapped in a
    /// serializable class.
    /// </summary>
    [Serializable]
    private class BindingWrapperClass
    {
        public List<BindingSerializable> bindingList = new List<BindingSerializable>();
    }

    /// <summary>
    /// The fields are public so that JsonUtility includes them in the JSON.
    /// </summary>
    [Serializable]
    private struct BindingSerializable
    {
        public string id;
        public string path;

        public BindingSerializable(string bindingId, string bindingPath)
        {
            id = bindingId;
            path = bindingPath;
        }
    }

    /// <summary>
    /// Clears every override and then saves, so the stored list becomes empty and the next load
    /// applies nothing; the display strings are rebuilt to show the defaults.
    /// </summary>
    public void ResetAllOverrides()
    {
        // Remove all overrides in the input controls asset.
        foreach (var actionMap in controls.actionMaps)
            actionMap.RemoveAllBindingOverrides();
        StoreControlOverrides();
        PopulateInputStrings();
    }

    /// <summary>
    /// Copies the Player Inventory overrides onto the UI Inventory action by binding index, so the
    /// two actions' bindings must line up position by position. Bindings without an override have a
    /// null path and keep their defaults after the reset. The UI action is disabled while it is
    /// rewritten and enabled again at the end.
    /// </summary>
    public void SpecialInventoryUIBind()
    {
        var actionUI = controls.FindActionMap("UI").FindAction("Inventory");
        var actionPlayer = controls.FindActionMap("Player").FindAction("Inventory");
        actionUI.Disable();
        actionUI.RemoveAllBindingOverrides();

        for (int i = 0; i < actionPlayer.bindings.Count; i++)
        {
            string overridePath = actionPlayer.bindings[i].overridePath;
            if (overridePath != null)
            {
                actionUI.ApplyBindingOverride(i, overridePath);
                Debug.Log("Override UI Inventory Control:" + actionUI.bindings[i].overridePath + " with Player Inventory Control:" + overridePath);
            }
        }
        actionUI.Enable();
    }
}

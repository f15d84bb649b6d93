/*
 * Runs the game's UI state machine. Two fields drive it: menuState covers the pause, title and
 * cinematic menus, and gamePanelState covers in-game panels such as the journal, dialogue, shop
 * and books. Input callbacks and public Activate methods change those fields, mostly through
 * ToggleMenuCanvas and ToggleCharPanelCanvas. The fields then decide which canvases show, which
 * input action map is active, whether the cursor shows, and which state DelusionManager is put
 * into. Update applies the cursor flag every frame. Screen fades disable the player, and
 * ScreenFadeCompleted restores the running state before raising OnScreenFadeComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DelusionGUI : MonoSingleton<DelusionGUI>
{
    /// <summary>
    /// When menuState is anything but inactive it takes priority: ChangeControlInput and
    /// UpdateMainGameState then ignore gamePanelState entirely.
    /// </summary>
    public enum MenuState { inactive, pause, title, cinematic };
    public MenuState menuState;
    public bool hideUseIcon;
    /// <summary>
    /// ToggleCharPanelCanvas has no case for activeShop, activeCraft or playerHouse. Those three
    /// are set only by writing the field directly in the Activate*Canvas and
    /// ActivatePlayerHousePanel methods.
    /// </summary>
    public enum GamePanelState { inactive, activePanel, activeSpeech, activeChoice, activeRoll, activeRest, activeShop, activeCraft, activeBook, activeQuestNote, activeCharCreation, cinematic, playerHouse, debugSpawn};
    public GamePanelState gamePanelState;

    [Header("GUI Canvases")]
    public GameObject menuCanvas;
    public GameObject gamePanelCanvas;
    public GameObject hudCanvas;
    /// <summary>
    /// Shown while no panel is open and for the roll, rest, player house and library panels; hidden
    /// for every other panel and for cinematics.
    /// </summary>
    public GameObject hudToggle;

    [Header("HUD objects")]
    public HUDFlashScript flashScript;
    public EnemyHealthBar enemyHealthBar;
    public GameObject scopeScreen;
    public FadeCanvas fadeCanvasScript;
    /// <summary>
    /// Shown or hidden as a group through DelusionManager.ToggleObjectArray; Restart shows them.
    /// </summary>
    public GameObject[] hideWhileOnAirship;

    /// <summary>
    /// Created in Init, which binds its Menu and Cancel actions. It is enabled in OnEnable and
    /// disabled in OnDestroy.
    /// </summary>
    DelusionInputAsset controls;

    /// <summary>
    /// Static reference reassigned each time this component is enabled, kept alongside the
    /// MonoSingleton Instance.
    /// </summary>
    public static DelusionGUI instance;

    /// <summary>
    /// Written only by MouseActivate and MouseDeactivate, and read every frame by Update to set
    /// cursor lock and visibility.
    /// </summary>
    bool cursorEnabled;

    /// <summary>
    /// Enabling controls here relies on Init having already created the input asset.
    /// </summary>
    private void OnEnable()
    {
        instance = this;
        controls.Enable();
    }

    /// <summary>
    /// Removes the OpenMap subscription only when the input singleton still exists, so teardown
    /// order between singletons doesn't throw here.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.Map -= OpenMap;
        }

        if (controls != null)
        {
            controls.Disable();
        }       
    }

    /// <summary>
    /// Builds the input asset, routes Menu presses to MenuInput and Cancel presses to CancelInput,
    /// and subscribes to the DelusionInput Inventory and Map events. The scope overlay starts
    /// hidden.
    /// </summary>
    public override void Init()
    {
        base.Init();

        Debug.Log("Delusion Menu Init!");

        controls = new DelusionInputAsset();

        // The lambdas drop the callback context because both handlers take no arguments.
        controls.Player.Menu.performed += ctx => { MenuInput(); };
        controls.UI.Cancel.performed += ctx => { CancelInput(); };

        MonoSingleton<DelusionInput>.Instance.Inventory += InventoryInput;

        if(MonoSingleton<DelusionInput>.Instance != null)
        { MonoSingleton<DelusionInput>.Instance.Map += OpenMap; }
        else { Debug.LogError("[DELUSION INPUT] is null, but trying to subscribe to event."); }

        scopeScreen.SetActive(false);
    }

    void Start()
    {
        Restart();
    }

    /// <summary>
    /// Title with no sound, no panel, and airship-hidden objects visible. ToggleMenuCanvas sets
    /// PREGAME; the later panel close reruns UpdateStates, but menuState is still title, so the
    /// state stays PREGAME on the UI map.
    /// </summary>
    public void Restart()
    {
        ToggleMenuCanvas(MenuState.title, false);
        ToggleCharPanelCanvas(GamePanelState.inactive);
        ShowHUDWhileOnAirship(true);
    }
    

    /// <summary>
    /// End of Screen Fade 
    /// </summary>
    public void ScreenFadeCompleted()
    {
        // Game and player state are restored before listeners run, so subscribers already see
        // RUNNING and Idle.
        FadeCanvasComplete();

        if (OnScreenFadeComplete != null)
        {
            OnScreenFadeComplete.Invoke();
        }
    }

    /// <summary>
    /// Works through a priority order: an open confirm screen first, then any menu, then an
    /// inventory selection sub-mode, which steps back one screen, and finally the open panel.
    /// </summary>
    void CancelInput()
    {
        // A confirm screen swallows the whole Cancel press, so nothing underneath closes on the
        // same press.
        if(TryCloseConfirmScreen())
        {
            return;
        }

        if (menuState != MenuState.inactive)
        {
            MonoSingleton<DelusionMenu>.Instance.CancelMenuInput();
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.EquipmentSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToEquipmentScreen();
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.UpgradeSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToCraftingScreen();
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.AlchemySelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToAlchemyScreen();
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.AirshipEquipSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToAirshipScreen();
        }
        else
        {
            switch (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode)
            {
                case DelusionInventory.SelectionMode.EquipmentSelect:
                    MonoSingleton<DelusionInventory>.Instance.ReturnToEquipmentScreen();
                    break;
                case DelusionInventory.SelectionMode.UpgradeSelect:
                    MonoSingleton<DelusionInventory>.Instance.ReturnToCraftingScreen();
                    break;
                case DelusionInventory.SelectionMode.AlchemySelect:
                    MonoSingleton<DelusionInventory>.Instance.ReturnToAlchemyScreen();
                    break;
                case DelusionInventory.SelectionMode.AirshipEquipSelect:
                    MonoSingleton<DelusionInventory>.Instance.ReturnToAirshipScreen();
                    break;
                default:
                    // Closes by panel type. Journal, player house, shop and craft close with the
                    // journal sound, while rest and book close silently. Quest notes and character
                    // creation hand off to DelusionBooks. Speech, choice, roll, cinematic and
                    // debug spawn ignore Cancel.
                    switch (MonoSingleton<DelusionGUI>.Instance.gamePanelState)
                    {
                        case DelusionGUI.GamePanelState.playerHouse:
                            PlayAudioJournalClose();
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            break;
                        case DelusionGUI.GamePanelState.activePanel:
                            PlayAudioJournalClose();
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            break;
                        case DelusionGUI.GamePanelState.activeRest:
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            break;
                        case DelusionGUI.GamePanelState.activeShop:
                            PlayAudioJournalClose();
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            break;
                        case DelusionGUI.GamePanelState.activeCraft:
                            PlayAudioJournalClose();
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            break;
                        case DelusionGUI.GamePanelState.activeBook:
                            MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            break;
                        case DelusionGUI.GamePanelState.activeQuestNote:
                            MonoSingleton<DelusionBooks>.Instance.BookButtonExit();
                            break;
                        case DelusionGUI.GamePanelState.activeCharCreation:
                            MonoSingleton<DelusionBooks>.Instance.CharStoryBackBtn();
                            break;
                        default:
                            if(MonoSingleton<DelusionGUI>.Instance.gamePanelState == GamePanelState.activePanel)
                            {
                                MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                            }
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Returns true only when a confirm screen was open and has been closed; callers use that to
    /// stop handling the press.
    /// </summary>
    private bool TryCloseConfirmScreen()
    {
        if(MonoSingleton<DelusionMenu>.Instance.confirmScreenActive)
        {
            MonoSingleton<DelusionMenu>.Instance.CancelConfirmScreen();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Title ignores the press, pause resumes with sound, and cinematic tries a skip. Otherwise the
    /// open panel decides, with the journal closing and dialogue ignoring it.
    /// </summary>
    void MenuInput()   //  PAUSE GAME
    {
        // Nothing happens while DelusionInput reports input inactive, not even closing a confirm
        // screen.
        if(!MonoSingleton<DelusionInput>.Instance.CheckInputActive())
        {
            return;
        }

        if (TryCloseConfirmScreen())
        {
            return;
        }

        switch (menuState)
        {
            case MenuState.title:
                break;
            case MenuState.pause:
                ToggleMenuCanvas(MenuState.inactive, true);
                break;
            case MenuState.cinematic:
                MonoSingleton<DelusionCinematics>.Instance.TrySkipCinematic();
                break;
            default:
                switch (gamePanelState)
                {
                    case GamePanelState.activePanel:
                        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.journalClose);
                        ToggleCharPanelCanvas(GamePanelState.inactive);
                        break;
                    case GamePanelState.activeSpeech:
                    case GamePanelState.activeChoice:
                        break;
                    default:
                        // Pause opens from any other panel state unless the player is disabled
                        // (for example during a screen fade) or a region is loading or unloading.
                        // Example: pausing in a shop leaves gamePanelState at activeShop, so
                        // resuming returns to the UI map with the mouse on.
                        if (!(MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.PLAYER_DISABLED || MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading()))
                        {
                            ToggleMenuCanvas(MenuState.pause, true);
                        }
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// The journal opens only when the player is idle, but the open sound plays either way.
    /// </summary>
    public void TriggerInventory()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
        {
            ToggleCharPanelCanvas(GamePanelState.activePanel);
        }

        PlayAudioJournalOpen();
    }

    /// <summary>
    /// Demo mode always allows the inventory. Otherwise it is blocked only when both conditions
    /// hold: the player lacks the journal and is in the InqCell world state.
    /// </summary>
    private bool InventoryIsActive()
    {
        if(MonoSingleton<DelusionManager>.Instance.demoMode)
        {
            return true;
        }

        if (MonoSingleton<DelusionStats>.Instance.characterStats.playerHasInvJournal == false && MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState == CharWorldState.InqCell)
        {
            return false;
        }
        else

        { return true; }
    }

    /// <summary>
    /// Acts as a toggle and only while no menu is up. Inactive opens the journal when allowed; an
    /// open journal closes it. Every other panel state ignores the key.
    /// </summary>
    void InventoryInput()  
    {
        if(menuState != MenuState.inactive)
        {
            return;
        }

        switch(gamePanelState)
        {
            case GamePanelState.inactive:
                if (InventoryIsActive() && MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
                {
                    ToggleCharPanelCanvas(GamePanelState.activePanel);
                }
                break;
            case GamePanelState.activePanel:
                // The result is ignored here, so a confirm screen and the journal close on the
                // same press.
                TryCloseConfirmScreen();
                PlayAudioJournalClose();
                ToggleCharPanelCanvas(GamePanelState.inactive);
                break;
        }
    }

    void PlayAudioJournalOpen()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.journalOpen);
    }

    void PlayAudioJournalClose()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.journalClose);
    }

    /// <summary>
    /// Tears down any menu and panel first. Entering sets the cinematic panel while menuState is
    /// still inactive, so that inner update leaves the game state alone. menuState then becomes
    /// cinematic, and the final UpdateStates sets CINEMATIC with the UI map. Leaving applies
    /// nextMenuState and raises OnGUIChange from a coroutine.
    /// </summary>
    public void ToggleCinematics(bool isActive, MenuState nextMenuState)
    {
        if(menuState != MenuState.inactive)
        {
            ToggleMenuCanvas(MenuState.inactive, false);
            // Raises OnGUIExit; the panel itself stays up if it is the cinematic one, and the
            // check below closes it.
            DeactivateGUI();
        }

        if(gamePanelState != GamePanelState.inactive)
        {
            ToggleCharPanelCanvas(GamePanelState.inactive);
        }

        if(isActive)
        {
            ToggleCharPanelCanvas(GamePanelState.cinematic);
            menuState = MenuState.cinematic;
        }
        else
        {
            ToggleMenuCanvas(nextMenuState, false);
            StartCoroutine(DelayedGUIChange(0));
        }

        UpdateStates();
    }

    /// <summary>
    /// Handles only inactive, pause and title. Passing cinematic leaves menuState and the canvases
    /// unchanged but still reruns the state, input and selection updates and raises OnGUIChange.
    /// </summary>
    public void ToggleMenuCanvas(MenuState newMenuState, bool hasSound = false)
    {
        Debug.Log(string.Format("ToggleMenuCanvas called : {0}", newMenuState));

        switch (newMenuState)
        {
            case MenuState.inactive:
                menuState = MenuState.inactive;
                menuCanvas.SetActive(false);
                hudCanvas.SetActive(true);
                break;
            case MenuState.pause:
                menuState = MenuState.pause;
                menuCanvas.SetActive(true);
                MonoSingleton<DelusionMenu>.Instance.ActivateMenu(hasSound);
                // The HUD stays visible when pausing while the scope is in use.
                if(MonoSingleton<DelusionPlayerActions>.Instance.equipmentItemUsed != DelusionPlayerActions.EquipmentItemUsed.scope)
                {
                    hudCanvas.SetActive(false);
                }
                break;
            case MenuState.title:
                menuState = MenuState.title;
                menuCanvas.SetActive(true);
                MonoSingleton<DelusionMenu>.Instance.ActivateMenu(hasSound);
                hudCanvas.SetActive(false);
                break;
        }

        // The game state is updated first, then the action map and cursor, then UI selection is
        // cleared, and only then are listeners told.
        UpdateMainGameState();
        ChangeControlInput();
        ClearSelectedObject();
        GUIChangeEvent();
    }

    public void ShowHUDWhileOnAirship(bool show)
    {
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(hideWhileOnAirship, show);
    }

    /// <summary>
    /// Sets gamePanelState, shows or hides the panel canvas, tells DelusionCharPanels which panel
    /// to build, and sets hudToggle. It then runs UpdateStates and raises OnGUIChange. An unhandled
    /// value such as activeShop changes nothing but still runs both steps.
    /// </summary>
    public void ToggleCharPanelCanvas(GamePanelState newGamePanelState)
    {
        Debug.Log(string.Format("DelusionGUI.ToggleCharPanelCanvas called -- GUI Mode set to : {0}", newGamePanelState));

        switch (newGamePanelState)
        {
            case GamePanelState.inactive:
                gamePanelState = GamePanelState.inactive;
                gamePanelCanvas.SetActive(false);
                MonoSingleton<DelusionCharPanels>.Instance.DisableAllPanels();
                hudToggle.SetActive(true);
                // Cancels pending Invoke calls on the DelusionCharPanels component so delayed
                // panel actions don't fire after it closes.
                MonoSingleton<DelusionCharPanels>.Instance.CancelInvoke();
                break;
            case GamePanelState.activePanel:
                gamePanelState = GamePanelState.activePanel;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateCharPanels();
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeSpeech:
                gamePanelState = GamePanelState.activeSpeech;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivatePanel(DelusionCharPanels.ActiveCharacterPanel.speech);
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeChoice:
                gamePanelState = GamePanelState.activeChoice;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivatePanel(DelusionCharPanels.ActiveCharacterPanel.choice);
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeRoll:
                gamePanelState = GamePanelState.activeRoll;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateRoll();
                hudToggle.SetActive(true);
                break;
            case GamePanelState.activeRest:
                gamePanelState = GamePanelState.activeRest;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateRest();
                hudToggle.SetActive(true);
                break;
            case GamePanelState.activeBook:
                gamePanelState = GamePanelState.activeBook;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateBook();
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeQuestNote:
                gamePanelState = GamePanelState.activeQuestNote;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateQuestNote();
                hudToggle.SetActive(false);
                break;
            case GamePanelState.activeCharCreation:
                gamePanelState = GamePanelState.activeCharCreation;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateCharCreation();
                hudToggle.SetActive(false);
                break;
            case GamePanelState.debugSpawn:
                gamePanelState = GamePanelState.debugSpawn;
                gamePanelCanvas.SetActive(true);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateDebugSpawn();
                hudToggle.SetActive(false);
                break;
            case GamePanelState.cinematic:
                gamePanelState = GamePanelState.cinematic;
                // Hides the canvas like inactive, but keeps hudToggle hidden and records the
                // cinematic state, which DeactivateGUI then refuses to close.
                gamePanelCanvas.SetActive(false);
                MonoSingleton<DelusionCharPanels>.Instance.DisableAllPanels();
                hudToggle.SetActive(false);
                MonoSingleton<DelusionCharPanels>.Instance.CancelInvoke();
                break;
        }

        UpdateStates();
        GUIChangeEvent();
    }

    /// <summary>
    /// Synchronous notification; it is also raised by both toggle methods and the player house and
    /// library panels.
    /// </summary>
    public void GUIChangeEvent()
    {
        if (OnGUIChange != null)
        {
            OnGUIChange.Invoke();
        }
    }

    /// <summary>
    /// Same event as GUIChangeEvent, but raised from a coroutine instead of immediately, so
    /// listeners run after the current call finishes.
    /// </summary>
    public void DelayedGUIChangeEvent()
    {
        StartCoroutine(DelayedGUIChange(5));
    }

    IEnumerator DelayedGUIChange(int delayFrames)
    {        
        yield return delayFrames;

        if (OnGUIChange != null)
        {
            OnGUIChange.Invoke();
        }
    }

    /// <summary>
    /// OnGUIExit fires and any forced camera look is cancelled even during a cinematic; only the
    /// panel close is skipped in that state.
    /// </summary>
    public void DeactivateGUI()
    {
        if (OnGUIExit != null)
        {
            OnGUIExit.Invoke();
        }

        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();

        if (gamePanelState == GamePanelState.cinematic)
        {
            return;
        }
        else
        {
            ToggleCharPanelCanvas(GamePanelState.inactive);
        }
    }
   
    /// <summary>
    /// Uses the same gate as the inventory key. It opens the journal first and then switches it to
    /// the quest panel and its third subcategory. That order matters, because ActivateCharPanels
    /// would otherwise pick the default panel.
    /// </summary>
    public void OpenMap()
    {
        if (InventoryIsActive() && MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
        {
            ToggleCharPanelCanvas(GamePanelState.activePanel);
            MonoSingleton<DelusionCharPanels>.Instance.ActivateQuest();
            MonoSingleton<DelusionCharPanels>.Instance.SelectSubCatThree(true);
            PlayAudioJournalOpen();
        }
    }

    public void ActivateDialogueSpeech()
    {
        ToggleCharPanelCanvas(GamePanelState.activeSpeech);
    }

    public void ActivateDialogueChoice()
    {
        Debug.Log("activate dialogue choice!!");
        ToggleCharPanelCanvas(GamePanelState.activeChoice);
    }

    /// <summary>
    /// Sets the journal state directly without touching hudToggle or raising OnGUIChange.
    /// </summary>
    public void ActivateItem()
    {
        gamePanelState = GamePanelState.activePanel;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateItem();
        UpdateStates();
    }

    /// <summary>
    /// DelusionCharPanels builds the shop from the given buy list and sell categories.
    /// UpdateMainGameState maps the shop to SPEECH.
    /// </summary>
    public void ActivateShopCanvas(List<ItemInstance> buyList, SellCategory[] sellCats)
    {
        PlayAudioJournalOpen();

        gamePanelState = GamePanelState.activeShop;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateShop(buyList, sellCats);
        hudToggle.SetActive(false);

        UpdateStates();
    }

    internal void ActivateCraftingCanvas()
    {
        PlayAudioJournalOpen();

        gamePanelState = GamePanelState.activeCraft;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateEquipCraft(true);
        hudToggle.SetActive(false);

        UpdateStates();        
    }

    /// <summary>
    /// Alchemy reuses the activeCraft state, so Cancel closes it with the journal sound and the
    /// game state becomes SPEECH.
    /// </summary>
    internal void ActivateAlchemyCanvas()
    {
        PlayAudioJournalOpen();

        gamePanelState = GamePanelState.activeCraft;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateAlchemy(true);
        hudToggle.SetActive(false);

        UpdateStates();
    }

    /// <summary>
    /// The airship panel also reuses activeCraft and shares its cancel and game-state behaviour.
    /// </summary>
    internal void ActivateAirshipCanvas()
    {
        PlayAudioJournalOpen();

        gamePanelState = GamePanelState.activeCraft;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateAirship();
        hudToggle.SetActive(false);

        UpdateStates();
    }

    internal void ActivateBook()
    {
        ToggleCharPanelCanvas(GamePanelState.activeBook);
    }

    internal void ActivateDebugSpawn()
    {
        ToggleCharPanelCanvas(GamePanelState.debugSpawn);
    }

    internal void ActivateCharCreation()
    {
        ToggleCharPanelCanvas(GamePanelState.activeCharCreation);
    }

    internal void ActivateQuestNote()
    {
        ToggleCharPanelCanvas(GamePanelState.activeQuestNote);
    }

    /// <summary>
    /// playerHouse has no case in UpdateMainGameState, so the manager state is left as it was,
    /// while ChangeControlInput falls to its default of UI map and visible mouse.
    /// </summary>
    public void ActivatePlayerHousePanel(PlayerHouse playerHouseScript)
    {
        PlayAudioJournalOpen();

        gamePanelState = GamePanelState.playerHouse;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivatePlayerHouse(playerHouseScript);
        hudToggle.SetActive(true);
        UpdateStates();
        GUIChangeEvent();
    }

    /// <summary>
    /// Uses the activeBook state, so the game state becomes BOOK and Cancel closes it without
    /// sound, but hudToggle stays visible.
    /// </summary>
    public void ActivateLibraryPanel()
    {
        gamePanelState = GamePanelState.activeBook;
        gamePanelCanvas.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateLibraryPanel();
        hudToggle.SetActive(true);
        UpdateStates();
        GUIChangeEvent();
    }

    /// <summary>
    /// The same sequence ToggleMenuCanvas ends with, minus the OnGUIChange event.
    /// </summary>
    private void UpdateStates()
    {
        UpdateMainGameState();
        ChangeControlInput();
        ClearSelectedObject();
    }

    public void AcceptItem()
    {
        ToggleCharPanelCanvas(GamePanelState.inactive);
    }

    /// <summary>
    /// Matches CancelInput's sub-mode handling but plays the menu-back sound when stepping back.
    /// Otherwise it closes any panel with the journal sound.
    /// </summary>
    public void CloseCharacterPanels()
    {
        if(MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.EquipmentSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToEquipmentScreen();
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuBack);
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.UpgradeSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToCraftingScreen();
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuBack);
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.AlchemySelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToAlchemyScreen();
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuBack);
        }
        else if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.AirshipEquipSelect)
        {
            MonoSingleton<DelusionInventory>.Instance.ReturnToAirshipScreen();
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuBack);
        }
        else
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.journalClose);
            ToggleCharPanelCanvas(GamePanelState.inactive);
        }
    }

    /// <summary>
    /// Clears the EventSystem selection so no button from the previous screen stays selected after
    /// a state change.
    /// </summary>
    public void ClearSelectedObject()
    {
        EventSystem.current.SetSelectedGameObject(null);
    } 

    /// <summary>
    /// With no menu and no panel, the Airship or Player map is chosen depending on whether the
    /// airship is active. Speech uses the UI map with the cursor hidden. Every other panel, and
    /// every menu state including cinematic, uses the UI map with the cursor on.
    /// </summary>
    public void ChangeControlInput()
    {
        switch (menuState)
        {
            case MenuState.inactive:
                switch (gamePanelState)
                {
                    case GamePanelState.inactive:
                        if (MonoSingleton<DelusionInput>.Instance != null)
                        {
                            // Reads the static instance field of DelusionPlayerActions rather than
                            // its MonoSingleton Instance.
                            if (MonoSingleton<DelusionPlayerActions>.instance.CheckAirshipActive())
                            {
                                MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.Airship);
                            }
                            else
                            { MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.Player); }
                        }

                        // hide mouse if the player house GUI is not active.
                        if (MonoSingleton<DelusionCharPanels>.Instance.GetPlayerHousePanelScript().gameObject.activeInHierarchy)
                        {
                            MouseActivate();
                        }
                        else
                        {
                            MouseDeactivate();
                        }
                        break;
                    case GamePanelState.activeSpeech:
                        MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.UI);
                        MouseDeactivate();
                        break;
                    default:
                        MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.UI);
                        MouseActivate();
                        break;
                }
                break;
            case MenuState.pause:
            case MenuState.title:
            default:
                MonoSingleton<DelusionInput>.Instance.SwitchActionMap(DelusionInput.ActionMapState.UI);
                MouseActivate();
                break;
        }
    }

    private void MouseDeactivate()
    {    
        cursorEnabled = false;
    }

    private void MouseActivate()
    {     
        cursorEnabled = true;
    }

    /// <summary>
    /// Re-applied every frame: while a controller is in use the cursor is always locked and hidden,
    /// whatever cursorEnabled says.
    /// </summary>
    void Update()
    {
        if(MonoSingleton<DelusionInput>.Instance.IsControllerOn())
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        else
        {
            // With a mouse, an enabled cursor is confined to the window and visible; otherwise it
            // is locked and hidden.
            Cursor.lockState = (cursorEnabled) ? CursorLockMode.Confined : CursorLockMode.Locked;
            Cursor.visible = cursorEnabled;
        }
    }

    /// <summary>
    /// Menu states map directly to PAUSED, PREGAME or CINEMATIC. With no menu, the panel decides.
    /// Shop, craft, speech and choice all count as SPEECH, and book, quest note and character
    /// creation as BOOK. Cinematic, playerHouse and debugSpawn panels leave the state unchanged.
    /// </summary>
    public void UpdateMainGameState()
    {
        switch (menuState)
        {
            case MenuState.pause:
                MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PAUSED);
                break;
            case MenuState.title:
                MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PREGAME);
                break;
            case MenuState.cinematic:
                MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.CINEMATIC);
                break;
            default:
                switch (gamePanelState)
                {
                    case GamePanelState.inactive:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
                        break;
                    case GamePanelState.activeSpeech:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
                        break;
                    case GamePanelState.activeChoice:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
                        break;
                    case GamePanelState.activePanel:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.CHARPANELS);
                        break;
                    case GamePanelState.activeRoll:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.ROLL);
                        break;
                    case GamePanelState.activeRest:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.REST);
                        break;
                    case GamePanelState.activeShop:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
                        break;
                    case GamePanelState.activeBook:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.BOOK);
                        break;
                    case GamePanelState.activeQuestNote:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.BOOK);
                        break;
                    case GamePanelState.activeCharCreation:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.BOOK);
                        break;
                    case GamePanelState.activeCraft:
                        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SPEECH);
                        break;
                }
                break;
        }
    }

    public void ToggleScopeScreen(bool isActive)
    {
        scopeScreen.SetActive(isActive);
    }

    public void FlashRedScreen()
    {
        // The flash object is activated before the flash starts, so a hidden flash still plays.
        flashScript.gameObject.SetActive(true);
        flashScript.EnableRedFlash();
    }

    public void FlashWhiteScreen()
    {
        flashScript.gameObject.SetActive(true);
        flashScript.EnableWhiteFlash();
    }

    public void DisplayEnemyHealth(EnemyStats enemyStats)
    {
        // Only this entry point activates the health bar object; the two buff variants below
        // assume it is already visible.
        enemyHealthBar.gameObject.SetActive(true);
        enemyHealthBar.DisplayEnemyHealthBar(enemyStats);
    }

    public void DisplayEnemyHealth_BuffDamage(EnemyStats enemyStats)
    {
        enemyHealthBar.DisplayEnemyHealthBar_BuffDamage(enemyStats);
    }

    public void DisplayEnemyHealth_BuffRecover(EnemyStats enemyStats)
    {
        enemyHealthBar.DisplayEnemyHealthBar_BuffRecover(enemyStats);
    }


   
    /// <summary>
    /// Marks both the game and the player as disabled for the fade. FadeCanvasComplete undoes only
    /// those exact values when ScreenFadeCompleted runs.
    /// </summary>
    public void GeneralScreenFade(float timer, bool hasArtwork = false)
    {
        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PLAYER_DISABLED);
        MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.ScreenFade;
        FadeCanvas(timer, hasArtwork);
    }

    /// <summary>
    /// Same as GeneralScreenFade, but the fade also gets a condition, passed through unchanged to
    /// StartScreenFadeWhile.
    /// </summary>
    public void GeneralScreenFadeWhile(float timer, Func<bool> condition, bool hasArtwork = false)
    {
        MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PLAYER_DISABLED);
        MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.ScreenFade;
        FadeCanvasWhile(timer, condition, hasArtwork);
    }

    void FadeCanvas(float timer, bool hasArtwork)
    {        
        fadeCanvasScript.gameObject.SetActive(true);
        fadeCanvasScript.StartScreenFade(timer, hasArtwork);       
    }

    void FadeCanvasWhile(float timer, Func<bool> condition, bool hasArtwork)
    {        
        fadeCanvasScript.gameObject.SetActive(true);
        fadeCanvasScript.StartScreenFadeWhile(timer, condition, hasArtwork);
    }

    /// <summary>
    /// Each reset is conditional, so a state set by someone else during the fade survives. Example:
    /// if the game was PAUSED mid-fade, it stays PAUSED, and only a still-ScreenFade player becomes
    /// Idle.
    /// </summary>
    void FadeCanvasComplete()
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.PLAYER_DISABLED)
        {
            MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
        }

        if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.ScreenFade)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Idle;
        }
    }

    /// <summary>
    /// Raised by DeactivateGUI before the forced look is cancelled and before any panel closes.
    /// </summary>
    public event Action OnGUIExit;
    /// <summary>
    /// Raised by ScreenFadeCompleted after the game and player states have been restored.
    /// </summary>
    public event Action OnScreenFadeComplete;
    /// <summary>
    /// Raised immediately by GUIChangeEvent and from a coroutine by DelayedGUIChange.
    /// </summary>
    public event Action OnGUIChange;
}

/*
 * Runs the menu screens for title and pause: it records which panel and which controls page is
 * open, switches GameObjects on and off, and sends back-navigation and page-left/right input to
 * the right screen. Every Activate method first calls DisableAllPanels, then shows one screen,
 * sets activeMenuPanel and raises the GUI change event. Init must run before paging input arrives,
 * since it subscribes the page handlers. Confirm dialogs are held as a ConfirmPanelStates object
 * in confirmState. The menu starts it, shows its message and passes accept or cancel to it. For
 * the quantity dialog it also keeps a slider, clamped to 1–99, with its price text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DelusionMenu : MonoSingleton<DelusionMenu>
{
    [Header("Menu States")]
    public bool confirmScreenActive;
    /// <summary>
    /// Read by CancelMenuInput to pick where "back" goes and by the page handlers to decide between
    /// paging controls and stepping the slider.
    /// </summary>
    public ActiveMenuPanel activeMenuPanel;
    public ActiveBindingPanel activeBindingPanel;
    public enum ActiveMenuPanel
    {
        root,
        load,
        options,
        controls,
        resolution,
        difficulty
    }
    /// <summary>
    /// Pages of the controls screen; ScrollControlsRight cycles them in the order movement,
    /// actions, selection, menus, airship1, airship2, which differs from the declaration order.
    /// </summary>
    public enum ActiveBindingPanel
    {
        menus,
        movement,
        actions,
        selection,
        airship1,
        airship2
    }

    [Header("GUI Panels")]
    public GameObject titleScreen;
    public GameObject loadScreen;
    public GameObject difficultyScreen;
    public GameObject demoLoadScreen;
    public GameObject pauseScreen;
    public GameObject optionsScreen;
    public GameObject optionsRoot;
    public GameObject optionsResolution;
    public GameObject controlScreen;
    public GameObject confirmScreen;
    public GameObject confirmAmtScreen;
    public GameObject confirmCanvas;
    public GameObject blackPanel;

    [Header("Binding Panels")]
    public GameObject menusBindingPanel;
    public GameObject movementBindingPanel;
    public GameObject actionsBindingPanel;
    public GameObject selectionBindingPanel;
    public GameObject airshipBindingPanel_1;
    public GameObject airshipBindingPanel_2;

    [Header("Save Slots")]
    public Text[] saveSlotText;
    public GameObject[] eraseSaveButtons;
    public GameObject[] quickStartButtons;

    [Header("Variables")]
    public Text confirmScreenText;
    public Text confirmAmtScreenText;
    public Text confirmAmtText;
    public Text confirmAmtPriceText;
    public Slider confirmAmtSlider;
    private DelusionInputAsset controls;
    /// <summary>
    /// Non-null while a confirm dialog is open; DeactivateConfirmScreen resets it, and
    /// Accept/Cancel do nothing while it is null.
    /// </summary>
    protected ConfirmPanelStates confirmState = null;

    private void OnEnable()
    {
        controls.Enable();
    }

    private void OnDisable()
    {
        // Init creates controls, so a disable before Init has run is skipped here.
        if (controls != null)
        {
            controls.Disable();
        }
    }

    public override void Init()
    {
        base.Init();
        controls = new DelusionInputAsset();
        // The page-left/right events drive both the binding-page cycling and the ±10 slider step,
        // depending on the open panel.
        MonoSingleton<DelusionInput>.Instance.PageLeft += CheckScrollType_Left;
        MonoSingleton<DelusionInput>.Instance.PageRight += CheckScrollType_Right;
        Debug.Log("Delusion Menu Init!");
    }

    /// <summary>
    /// On the controls panel this pages the bindings. Elsewhere it lowers the quantity slider by
    /// 10, but only while the amount dialog is visible. For example, 25 becomes 15, and 5 becomes 1
    /// after clamping.
    /// </summary>
    private void CheckScrollType_Left()
    {
        if (activeMenuPanel == ActiveMenuPanel.controls)
        {
            ScrollControlsLeft();
        }
        else
        {
            if (confirmAmtScreen.gameObject.activeInHierarchy)
            {
                IterateAmountSlider(-10);
            }
        }
    }

    private void CheckScrollType_Right()
    {
        if (activeMenuPanel == ActiveMenuPanel.controls)
        {
            ScrollControlsRight();
        }
        else
        {
            if (confirmAmtScreen.gameObject.activeInHierarchy)
            {
                IterateAmountSlider(10);
            }
        }
    }

    //=================================================
    public void CancelMenuInput()
    {
        if (!MonoSingleton<DelusionInput>.Instance.CheckInputActive())
        {
            return;
        }
        if (MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.inactive)
        {
            return;
        }
        // Both flags are checked, so a dialog counts as open if either the bool or the state
        // object is set.
        if (confirmScreenActive || confirmState != null)
        {
            DeactivateConfirmScreen();
            return;
        }
        switch (activeMenuPanel)
        {
            case ActiveMenuPanel.root:
                if (MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.pause)
                {
                    DeactivateMenu();
                }
                break;
            case ActiveMenuPanel.load:
                ActivateMenu(true);
                break;
            case ActiveMenuPanel.options:
                ActivateMenu(true);
                break;
            case ActiveMenuPanel.controls:
                ActivateMenu(true);
                break;
            case ActiveMenuPanel.resolution:
                ActivateOptionsScreen();
                break;
            // The difficulty panel is the only enum value without its own case and lands here;
            // since it is not root, it returns to the root menu with the back sound.
            default:
                if (activeMenuPanel == ActiveMenuPanel.root)
                {
                    if (MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.pause)
                    {
                        DeactivateMenu();
                    }
                }
                else
                {
                    ActivateMenu(true);
                }
                break;
        }
    }

    //=================================================
    public void DisableDebugMode()
    {
        MonoSingleton<DelusionManager>.instance.debugMode = false;
        ActivateMenu(false);
    }

    /// <summary>
    /// Returns to the root screen for the current GUI state. Pause shows the pause screen over the
    /// black backdrop, and title shows the title screen. Any other state shows no panel. The sound
    /// flag lets callers such as DisableDebugMode switch back silently.
    /// </summary>
    public void ActivateMenu(bool hasSound)
    {
        DisableAllPanels();
        activeMenuPanel = ActiveMenuPanel.root;
        switch (MonoSingleton<DelusionGUI>.Instance.menuState)
        {
            case DelusionGUI.MenuState.pause:
                pauseScreen.SetActive(true);
                blackPanel.SetActive(true);
                break;
            case DelusionGUI.MenuState.title:
                titleScreen.SetActive(true);
                break;
        }
        if (hasSound)
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuBack);
        }
        // Raised after the panel change so listeners see the new active objects.
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    /// <summary>
    /// Closes the whole menu. blackPanel is hidden explicitly because DisableAllPanels leaves it
    /// alone.
    /// </summary>
    public void DeactivateMenu()
    {
        Debug.Log("DeactivatingMenu");
        DisableAllPanels();
        activeMenuPanel = ActiveMenuPanel.root;
        MonoSingleton<DelusionGUI>.Instance.ToggleMenuCanvas(DelusionGUI.MenuState.inactive, true);
        blackPanel.SetActive(false);
    }

    //=================================================
    public void ActivateLoadScreen()
    {
        DisableAllPanels();
        activeMenuPanel = ActiveMenuPanel.load;
        // Slot texts and buttons are filled before the screen is shown, so the first frame already
        // shows current save data.
        RefreshSaveButtons();
        AfterRefreshSaveButtons();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuClick);
    }

    public void ActivateDifficultyScreen()
    {
        DisableAllPanels();
        activeMenuPanel = ActiveMenuPanel.difficulty;
        difficultyScreen.SetActive(true);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuClick);
    }

    /// <summary>
    /// Shows the demo load screen instead of the normal one when demo mode is on; both share the
    /// slot widgets refreshed beforehand.
    /// </summary>
    public void AfterRefreshSaveButtons()
    {
        if (MonoSingleton<DelusionManager>.instance.demoMode)
        {
            demoLoadScreen.SetActive(true);
        }
        else
        {
            loadScreen.SetActive(true);
        }
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    public void ActivateOptionsScreen()
    {
        DisableAllPanels();
        activeMenuPanel = ActiveMenuPanel.options;
        optionsScreen.SetActive(true);
        // The options screen is a container, and optionsRoot and optionsResolution are its
        // sub-pages; DisableAllPanels hides both, so the wanted one must be switched on here.
        optionsRoot.SetActive(true);
        MonoSingleton<DelusionSettings>.Instance.OnMenuEnabled();
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuClick);
    }

    public void ActivateResolutionScreen()
    {
        DisableAllPanels();
        activeMenuPanel = ActiveMenuPanel.resolution;
        optionsScreen.SetActive(true);
        optionsResolution.SetActive(true);
        MonoSingleton<DelusionSettings>.Instance.FillResolutionPanel();
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuClick);
    }

    public void ActivateControlScreen()
    {
        DisableAllPanels();
        activeMenuPanel = ActiveMenuPanel.controls;
        // The controls screen always opens on the movement page, whatever page was last shown.
        EnableBindingPanel(ActiveBindingPanel.movement);
        controlScreen.SetActive(true);
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuClick);
    }

    private void DisableAllBindingPanels()
    {
        menusBindingPanel.SetActive(false);
        movementBindingPanel.SetActive(false);
        actionsBindingPanel.SetActive(false);
        selectionBindingPanel.SetActive(false);
        airshipBindingPanel_1.SetActive(false);
        airshipBindingPanel_2.SetActive(false);
    }

    /// <summary>
    /// Clears UI selection, hides every page, then shows one page and records it. A value outside
    /// the enum matches no case, which leaves all pages hidden and activeBindingPanel unchanged.
    /// </summary>
    private void EnableBindingPanel(ActiveBindingPanel panel)
    {
        MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
        DisableAllBindingPanels();
        switch (panel)
        {
            case ActiveBindingPanel.menus:
                activeBindingPanel = ActiveBindingPanel.menus;
                menusBindingPanel.SetActive(true);
                break;
            case ActiveBindingPanel.movement:
                activeBindingPanel = ActiveBindingPanel.movement;
                movementBindingPanel.SetActive(true);
                break;
            case ActiveBindingPanel.actions:
                activeBindingPanel = ActiveBindingPanel.actions;
                actionsBindingPanel.SetActive(true);
                break;
            case ActiveBindingPanel.selection:
                activeBindingPanel = ActiveBindingPanel.selection;
                selectionBindingPanel.SetActive(true);
                break;
            case ActiveBindingPanel.airship1:
                activeBindingPanel = ActiveBindingPanel.airship1;
                airshipBindingPanel_1.SetActive(true);
                break;
            case ActiveBindingPanel.airship2:
                activeBindingPanel = ActiveBindingPanel.airship2;
                airshipBindingPanel_2.SetActive(true);
                break;
        }
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    /// <summary>
    /// Advances one page, wrapping from airship2 back to movement. It is ignored unless the
    /// controls panel is open and the menu is active. The scroll sound plays after any switch.
    /// </summary>
    public void ScrollControlsRight()
    {
        if (activeMenuPanel != ActiveMenuPanel.controls || MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.inactive)
        {
            return;
        }
        switch (activeBindingPanel)
        {
            case ActiveBindingPanel.movement:
                EnableBindingPanel(ActiveBindingPanel.actions);
                break;
            case ActiveBindingPanel.actions:
                EnableBindingPanel(ActiveBindingPanel.selection);
                break;
            case ActiveBindingPanel.selection:
                EnableBindingPanel(ActiveBindingPanel.menus);
                break;
            case ActiveBindingPanel.menus:
                EnableBindingPanel(ActiveBindingPanel.airship1);
                break;
            case ActiveBindingPanel.airship1:
                EnableBindingPanel(ActiveBindingPanel.airship2);
                break;
            case ActiveBindingPanel.airship2:
                EnableBindingPanel(ActiveBindingPanel.movement);
                break;
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.invScroll);
    }

    /// <summary>
    /// Steps back through the same cycle as ScrollControlsRight, so movement wraps to airship2.
    /// </summary>
    public void ScrollControlsLeft()
    {
        if (activeMenuPanel != ActiveMenuPanel.controls || MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.inactive)
        {
            return;
        }
        switch (activeBindingPanel)
        {
            case ActiveBindingPanel.movement:
                EnableBindingPanel(ActiveBindingPanel.airship2);
                break;
            case ActiveBindingPanel.actions:
                EnableBindingPanel(ActiveBindingPanel.movement);
                break;
            case ActiveBindingPanel.selection:
                EnableBindingPanel(ActiveBindingPanel.actions);
                break;
            case ActiveBindingPanel.menus:
                EnableBindingPanel(ActiveBindingPanel.selection);
                break;
            case ActiveBindingPanel.airship1:
                EnableBindingPanel(ActiveBindingPanel.menus);
                break;
            case ActiveBindingPanel.airship2:
                EnableBindingPanel(ActiveBindingPanel.airship1);
                break;
        }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.invScroll);
    }

    //=================================================
    public void DisableAllPanels()
    {
        MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
        titleScreen.SetActive(false);
        loadScreen.SetActive(false);
        difficultyScreen.SetActive(false);
        demoLoadScreen.SetActive(false);
        pauseScreen.SetActive(false);
        optionsScreen.SetActive(false);
        controlScreen.SetActive(false);
        optionsResolution.SetActive(false);
        optionsRoot.SetActive(false);
        DeactivateConfirmScreen();
    }

    //=================================================
    public void ActivateConfirm_Quit()
    {
        // Each of these wrappers builds a fresh state object and opens the plain yes/no screen by
        // passing isAmtScreen false.
        ActivateConfirmScreen(new ConfirmPanel_QuitGame(), false);
    }

    public void ActivateConfirm_ResetControls()
    {
        ActivateConfirmScreen(new ConfirmPanel_ResetControls(), false);
    }

    public void ActivateConfirm_ReturnTitle()
    {
        ActivateConfirmScreen(new ConfirmPanel_ReturnToTitle(), false);
    }

    public void ActivateConfirm_EraseSlot1()
    {
        ActivateConfirmScreen(new ConfirmPanel_EraseData(SaveSlot.Save1), false);
    }

    public void ActivateConfirm_EraseSlot2()
    {
        ActivateConfirmScreen(new ConfirmPanel_EraseData(SaveSlot.Save2), false);
    }

    public void ActivateConfirm_EraseSlot3()
    {
        ActivateConfirmScreen(new ConfirmPanel_EraseData(SaveSlot.Save3), false);
    }

    public void ActivateConfirm_ChangeResolution()
    {
        ActivateConfirmScreen(new ConfirmPanel_ChangeResolution(), false);
    }

    public void ActivateConfirm_UseItem()
    {
        ActivateConfirmScreen(new ConfirmPanel_UseItem(), false);
    }

    public void ActivateConfirm_NewFurnishings()
    {
        ActivateConfirmScreen(new ConfirmPanel_HouseFurnishings(), false);
    }

    public void ActivateConfirm_NewHouseUpgrade()
    {
        ActivateConfirmScreen(new ConfirmPanel_HouseUpgrades(), false);
    }

    //=================================================
    public void ActivateConfirmScreen(ConfirmPanelStates state, bool isAmtScreen = false)
    {
        confirmState = state;
        confirmCanvas.SetActive(true);
        confirmScreen.SetActive(!isAmtScreen);
        confirmAmtScreen.SetActive(isAmtScreen);
        OverrideAmountSlider(1);
        confirmScreenActive = true;
        MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
        confirmState.OnStart();
        if (!isAmtScreen)
        {
            confirmScreenText.text = confirmState.messageText;
        }
        else
        {
            // This assigns the unclamped stack limit after OverrideAmountSlider has set a clamped
            // one; the next OverrideAmountSlider or ChangeAmountSlider call clamps it to 1–99
            // again.
            confirmAmtSlider.maxValue = MonoSingleton<DelusionInventory>.Instance.maxStackableAmt;
            confirmAmtScreenText.text = confirmState.messageText;
        }
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuSelect);
    }

    //=================================================
    public void IterateAmountSlider(int value)
    {
        // The float slider value is truncated to int before the step is added. For example, 12 +
        // 10 gives 22, which OverrideAmountSlider then clamps.
        int iAmt = (int)confirmAmtSlider.value + value;
        OverrideAmountSlider(iAmt);
    }

    /// <summary>
    /// Sets the slider to a quantity and refreshes its labels. The maximum is the stack limit
    /// clamped to 1–99, and the value is clamped to 1..max. For example, with a limit of 0 the max
    /// is 1, so any request shows 1. With a limit of 150 the max is 99, so 105 becomes 99. A
    /// request of -5 becomes 1.
    /// </summary>
    public void OverrideAmountSlider(int newValue)
    {
        confirmAmtSlider.maxValue = Mathf.Clamp(MonoSingleton<DelusionInventory>.Instance.maxStackableAmt, 1, 99);
        newValue = Mathf.Clamp(newValue, 1, (int)confirmAmtSlider.maxValue);
        confirmAmtSlider.value = newValue;
        confirmAmtText.text = newValue.ToString();
        confirmAmtPriceText.text = MonoSingleton<DelusionInventory>.Instance.ReturnTotalStackablePrice(newValue).ToString();
    }

    /// <summary>
    /// Refreshes the amount and price labels from the slider's current value, but only while the
    /// amount dialog is visible. The price turns red when the amount cannot be afforded, except
    /// when selling.
    /// </summary>
    public void ChangeAmountSlider()
    {
        if (!confirmAmtScreen.gameObject.activeInHierarchy)
        {
            return;
        }
        confirmAmtSlider.maxValue = Mathf.Clamp(MonoSingleton<DelusionInventory>.Instance.maxStackableAmt, 1, 99);
        int amt = (int)confirmAmtSlider.value;
        confirmAmtText.text = amt.ToString();
        int price = MonoSingleton<DelusionInventory>.Instance.ReturnTotalStackablePrice(amt);
        confirmAmtPriceText.text = price.ToString();
        if (!MonoSingleton<DelusionInventory>.Instance.CanAffordStackableAmount() && !MonoSingleton<DelusionInventory>.Instance.isSellingStackables)
        {
            confirmAmtPriceText.color = Color.red;
        }
        else
        {
            confirmAmtPriceText.color = Color.white;
        }
    }

    /// <summary>
    /// Passes cancel to the current state; this method itself neither hides the panel nor clears
    /// confirmState.
    /// </summary>
    public void CancelConfirmScreen()
    {
        if (confirmState == null)
        {
            return;
        }
        confirmState.OnCancel();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuBack);
    }

    /// <summary>
    /// Passes accept to the current state; as with cancel, closing the dialog is not done here.
    /// </summary>
    public void AcceptConfirmScreen()
    {
        if (confirmState == null)
        {
            return;
        }
        confirmState.OnAccept();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.menuClick);
    }

    /// <summary>
    /// Hides both dialog panels and drops the state; confirmCanvas stays active.
    /// </summary>
    public void DeactivateConfirmScreen()
    {
        confirmState = null;
        confirmScreen.SetActive(false);
        confirmAmtScreen.SetActive(false);
        confirmScreenActive = false;
        MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();
    }

    //=================================================
    public void RefreshSaveButtons()
    {
        // Each slot passes its array index (slot n uses n-1) and the text key for its number,
        // together with the results of the existence and corruption checks.
        ToggleSaveButtons(SaveSlot.Save1, 0, "ONE", MonoSingleton<DelusionSave>.Instance.CheckFile(SaveSlot.Save1), MonoSingleton<DelusionSave>.Instance.CheckDataIsCorrupt_Error(SaveSlot.Save1));
        ToggleSaveButtons(SaveSlot.Save2, 1, "TWO", MonoSingleton<DelusionSave>.Instance.CheckFile(SaveSlot.Save2), MonoSingleton<DelusionSave>.Instance.CheckDataIsCorrupt_Error(SaveSlot.Save2));
        ToggleSaveButtons(SaveSlot.Save3, 2, "THREE", MonoSingleton<DelusionSave>.Instance.CheckFile(SaveSlot.Save3), MonoSingleton<DelusionSave>.Instance.CheckDataIsCorrupt_Error(SaveSlot.Save3));
    }

    public void ToggleSaveButtons(SaveSlot slot, int arrayNum, string slotNum, bool saveDataExists, bool corruptData)
    {
        // Corruption is checked first, so a corrupt file shows the corrupt label even though it
        // exists. Erase is offered for corrupt and filled slots, not for empty ones. The
        // quick-start button is hidden in all three cases.
        if (corruptData)
        {
            saveSlotText[arrayNum].text = MonoSingleton<DelusionTextFiles>.instance.GetText("CORRUPT_DATA");
            eraseSaveButtons[arrayNum].SetActive(true);
            quickStartButtons[arrayNum].SetActive(false);
        }
        else if (!saveDataExists)
        {
            saveSlotText[arrayNum].text = MonoSingleton<DelusionTextFiles>.instance.GetText("EMPTY_SLOT");
            eraseSaveButtons[arrayNum].SetActive(false);
            quickStartButtons[arrayNum].SetActive(false);
        }
        else
        {
            string slot1Name = MonoSingleton<DelusionTextFiles>.instance.GetText("SLOT");
            string slotName = MonoSingleton<DelusionTextFiles>.instance.GetText(slotNum);
            string delusionName = MonoSingleton<DelusionTextFiles>.instance.GetText("DELUSIONS");
            (int amt, bool hard) = MonoSingleton<DelusionSave>.Instance.CheckComplete(slot);
            // For example, with 3 completed and hard set, the label is the localized "SLOT", the
            // slot-number word, " - 3 ", the localized "DELUSIONS", then a line break and HARD.
            saveSlotText[arrayNum].text = slot1Name + " " + slotName + " - " + amt + " " + delusionName + "\n" + (hard ? "HARD" : "NORMAL");
            eraseSaveButtons[arrayNum].SetActive(true);
            quickStartButtons[arrayNum].SetActive(false);
        }
    }
}

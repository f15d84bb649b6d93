/*
 * Drives the journal-style menu UI. It decides which of many panel GameObjects is visible, tracks
 * the current panel and its sub-tab, and maps input events to panel and page scrolling. Each
 * Activate method first calls DisableAllPanels, then sets activeCharPanel and turns on the objects
 * that panel needs, often asking a singleton such as DelusionInventory to fill them. The four
 * journal tabs also set lastActiveCharPanel. EnableSubCategories builds a row of up to five
 * sub-tabs from sprites and restores the saved sub-tab through ChangeSubCategory and the
 * SelectSubCat methods, which end in EnableSubcatSelected. Init must run before scroll input
 * arrives, because it subscribes the four scroll handlers to DelusionInput.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using TMPro;
using XNode;

/// <summary>
/// Other code reaches this component through MonoSingleton&lt;DelusionCharPanels&gt;, the same way
/// it reaches the DelusionInventory, DelusionGUI and DelusionAudio singletons it calls.
/// </summary>
public class DelusionCharPanels : MonoSingleton<DelusionCharPanels>
{
    /// <summary>
    /// Reopens the journal on whichever of the four main tabs was last shown. requiredParents are
    /// switched on first, because in Unity a child object stays hidden while any parent is
    /// inactive.
    /// </summary>
    public void ActivateCharPanels()
    {
        foreach (var item in requiredParents)
        {
            item.SetActive(true);
        }

        // Within this class, lastActiveCharPanel is written only by ActivateInventory,
        // ActivateCharacter, ActivateEquipment and ActivateQuest. Every other value, inventory
        // included, lands in the default branch and opens inventory.
        switch (lastActiveCharPanel)
        {
            case ActiveCharacterPanel.character:
                ActivatePanel(ActiveCharacterPanel.character);
                break;
            case ActiveCharacterPanel.equipment:
                ActivatePanel(ActiveCharacterPanel.equipment);
                break;
            case ActiveCharacterPanel.quest:
                ActivatePanel(ActiveCharacterPanel.quest);
                break;

            default:
                ActivatePanel(ActiveCharacterPanel.inventory);
                break;
        }

        // Cancels every Invoke call still scheduled on this MonoBehaviour.
        CancelInvoke();
    }

    /// <summary>
    /// Drives scroll handling, sub-tab routing and which per-panel sub-tab field gets saved, so it
    /// must be set before EnableSubCategories runs.
    /// </summary>
    public ActiveCharacterPanel activeCharPanel;
    /// <summary>
    /// Unlike activeCharPanel, this does not change when a shop, speech, craft or other non-journal
    /// panel opens, so ActivateCharPanels can return to the last journal tab.
    /// </summary>
    public ActiveCharacterPanel lastActiveCharPanel;

    /// <summary>
    /// Each field remembers the selected sub-tab of one journal panel. EnableSubcatSelected writes
    /// it and EnableSubCategories reads it when that panel reopens. A fresh component starts on
    /// tab1, the enum's zero value.
    /// </summary>
    public SubCatType inventorySubCat;
    public SubCatType equipmentSubCat;
    public SubCatType characterSubCat;
    public SubCatType questSubCat;

    /// <summary>
    /// SetEquipmentTab reads indexes 0 to 2 and SetCharacterTab reads 0 to 3, so the serialized
    /// arrays need at least that many entries.
    /// </summary>
    [Header("SubCat Panels")]
    public GameObject[] equipmentTabs = new GameObject[2];
    public GameObject[] characterTabs = new GameObject[3];

    /// <summary>
    /// SetSelectedMainTab uses the button order inventory, equipment, character, quest.
    /// </summary>
    [Header("Main Tabs")]
    public Button[] mainTabButtons = new Button[4];

    /// <summary>
    /// Slot i of each array belongs to SubCatType value i. Bot objects are the unselected tab look
    /// and Top objects the selected look. Every array needs five entries, because SetSubCategories
    /// and EnableSubcatSelected index 0 to 4.
    /// </summary>
    [Header("SubCat Tabs")]
    public GameObject[] subCat_Bot = new GameObject[5];
    public Image[] subCat_BotImage = new Image[5];
    public GameObject[] subCat_Top = new GameObject[5];
    public Image[] subCat_TopImage = new Image[5];
    /// <summary>
    /// Holds the sprites last passed to SetSubCategories. A null entry marks an unused slot.
    /// </summary>
    private Sprite[] newTabSprites = new Sprite[5];
    /// <summary>
    /// Records which of the five slots currently has a sprite. EnableSubcatSelected reads it to
    /// decide which unselected tabs to show.
    /// </summary>
    private bool[] activeTabs = new bool[5];

    //Tab Animation Stuff
    [Header("Playables Animation")]
    public PlayableDirector charPanelsDirector;

    //GUI Panels to Animate
    [Header("GUI Panels")]
    public GameObject[] requiredParents;
    /// <summary>
    /// DisableAllPanels switches off most of the panels below. mainPanel, mainTabs,
    /// itemAcceptButton and subcatBotParent are not touched there, so they keep whatever state the
    /// last Activate call left them in.
    /// </summary>
    public GameObject subcatBotParent;
    public GameObject journalContainer;
    public GameObject mainTabs;
    public GameObject closePanelsTab;
    public GameObject mainPanel;
    public GameObject sidePanel;
    public GameObject inventoryPanel;
    public GameObject itemPanel;
    public GameObject itemAcceptButton;
    public GameObject statsNotesPanel;
    public GameObject characterPanel;
    public GameObject equipmentPanel;
    public GameObject rollPanel;
    public GameObject speechPanel;
    public GameObject choicePanel;
    public GameObject itemPanelSeperate;
    public GameObject restPanel;
    public GameObject alchemyPanel;
    public GameObject airshipPanel;
    public GameObject booksPanel;
    public GameObject questNotePanel;
    public GameObject charCreatePanel;
    public GameObject mapPanel;
    /// <summary>
    /// These fields are components rather than GameObjects, so this class shows and hides them
    /// through their gameObject.
    /// </summary>
    public DebugSpawnPanel debugSpawnPanel;
    public CoinDisplaySeperate coinDisplay;
    public PlayerHousePanel playerHousePanel;
    public LibraryBookPanel libraryBookPanel;

    //SpeechPanels
    [Header("Speech Panels")]
    public GameObject dialogueText;
    /// <summary>
    /// ActivateDialogue and HideDialogue pairs at the end of the class toggle these pieces one at a
    /// time. DisableAllPanels only hides the enclosing speechPanel.
    /// </summary>
    public GameObject dialogueChoices;
    public GameObject choiceArrows;
    public GameObject dialogueOptions;

    //inputs
    private DelusionInputAsset controls;

    /// <summary>
    /// controls is created in Init, so Init must have run before this line executes.
    /// </summary>
    void OnEnable()
    {
        controls.Enable();
    }

    void OnDisable()
    {
        // Guards the case where the component is disabled before Init has created controls.
        if (controls != null)
        {
            controls.Disable();
        }
    }

    /// <summary>
    /// Builds the input asset and connects the two scroll layers. PanelLeft and PanelRight step
    /// between main journal tabs, and PageLeft and PageRight step between sub-tabs.
    /// </summary>
    public override void Init()
    {
        base.Init();

        controls = new DelusionInputAsset();
        MonoSingleton<DelusionInput>.Instance.PanelLeft += ScrollPanelLeft;
        MonoSingleton<DelusionInput>.Instance.PanelRight += ScrollPanelRight;
        MonoSingleton<DelusionInput>.Instance.PageLeft += ScrollPageLeft;
        MonoSingleton<DelusionInput>.Instance.PageRight += ScrollPageRight;

        // The journal starts in the inventory state, although no panel is shown until an Activate
        // method runs.
        activeCharPanel = ActiveCharacterPanel.inventory;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // When the input singleton reports null, there are no subscriptions left to remove, so the
        // handlers are not detached.
        if (MonoSingleton<DelusionInput>.Instance == null)
        {
            return;
        }
        // Detaching all four handlers stops DelusionInput from calling into this destroyed
        // component.
        MonoSingleton<DelusionInput>.Instance.PageLeft -= ScrollPageLeft;
        MonoSingleton<DelusionInput>.Instance.PageRight -= ScrollPageRight;

        MonoSingleton<DelusionInput>.Instance.PanelLeft -= ScrollPanelLeft;
        MonoSingleton<DelusionInput>.Instance.PanelRight -= ScrollPanelRight;
    }

    /// <summary>
    /// The main tabs run in the order inventory, equipment, character, quest, and a left scroll
    /// moves one step toward inventory. For example, character goes to equipment. Inventory is the
    /// first tab and does not wrap.
    /// </summary>
    private void ScrollPanelLeft()
    {
        if (!CheckCanScrollPage())
        {
            return;
        }

        switch (activeCharPanel)
        {
            case ActiveCharacterPanel.equipment:
                PlayAudioStainGlassButtons();
                ActivateInventory();
                break;
            case ActiveCharacterPanel.character:
                PlayAudioStainGlassButtons();
                ActivateEquipment();
                break;
            case ActiveCharacterPanel.quest:
                PlayAudioStainGlassButtons();
                ActivateCharacter();
                break;
            case ActiveCharacterPanel.inventory:
                break;

            // Reached for any panel that passes CheckCanScrollPage but is not a journal tab, such
            // as shop, craft or rest.
            default:
                Debug.LogError("Wrong Character Panel: " + activeCharPanel);
                break;
        }
    }

    /// <summary>
    /// The mirror of ScrollPanelLeft. A right scroll moves one step toward quest, for example
    /// inventory goes to equipment, and quest stays where it is.
    /// </summary>
    private void ScrollPanelRight()
    {
        if (!CheckCanScrollPage())
        {
            return;
        }

        switch (activeCharPanel)
        {
            case ActiveCharacterPanel.inventory:
                PlayAudioStainGlassButtons();
                ActivateEquipment();
                break;
            case ActiveCharacterPanel.equipment:
                PlayAudioStainGlassButtons();
                ActivateCharacter();
                break;
            case ActiveCharacterPanel.character:
                PlayAudioStainGlassButtons();
                ActivateQuest();
                break;
            case ActiveCharacterPanel.quest:
                break;

            default:
                Debug.LogError("Wrong Character Panel: " + activeCharPanel);
                break;
        }
    }
    private void RefreshStats()
    {
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
    }

    //Main ActivatePanel Function (Used just about everywhere)
    public void ActivatePanel(ActiveCharacterPanel newPanel)
    {
        // Clears everything before dispatching, even though each Activate method also calls
        // DisableAllPanels. GUIChangeEvent fires only after the new panel is in place.
        DisableAllPanels();

        // Only the four journal tabs and the default branch play charPanelsDirector here. craft
        // and alchemy animate inside ActivateCraft because true is passed, and airship always
        // animates through ActivateAirship. roll, rest, book, charCreate and choice open without
        // sound.
        switch (newPanel)
        {
            case ActiveCharacterPanel.inventory:
                PlayAudioJournalOpen();
                ActivateInventory();
                charPanelsDirector.Play();
                break;
            case ActiveCharacterPanel.character:
                PlayAudioJournalOpen();
                ActivateCharacter();
                charPanelsDirector.Play();
                break;
            case ActiveCharacterPanel.equipment:
                PlayAudioJournalOpen();
                ActivateEquipment();
                charPanelsDirector.Play();
                break;
            case ActiveCharacterPanel.quest:
                PlayAudioJournalOpen();
                ActivateQuest();
                charPanelsDirector.Play();
                break;
            case ActiveCharacterPanel.craft:
                PlayAudioJournalOpen();
                ActivateEquipCraft(true);
                break;
            case ActiveCharacterPanel.speech:
                PlayAudioSpeechOpen();
                ActivateSpeech();
                break;
            case ActiveCharacterPanel.choice:
                ActivateChoice();
                break;
            case ActiveCharacterPanel.item:
                PlayAudioJournalOpen();
                ActivateItem();
                break;
            case ActiveCharacterPanel.roll:
                ActivateRoll();
                break;
            case ActiveCharacterPanel.rest:
                ActivateRest();
                break;
            case ActiveCharacterPanel.alchemy:
                PlayAudioJournalOpen();
                ActivateAlchemy(true);
                break;
            case ActiveCharacterPanel.book:
                ActivateBook();
                break;
            case ActiveCharacterPanel.charCreate:
                ActivateCharCreation();
                break;
            case ActiveCharacterPanel.airship:
                PlayAudioJournalOpen();
                ActivateAirship();
                break;
            // This branch only plays the open sound. The house panel itself is opened by
            // ActivatePlayerHouse, which needs a PlayerHouse argument.
            case ActiveCharacterPanel.playerHouse:
                PlayAudioJournalOpen();
                break;
            // shop has no case of its own, because it needs a buy list. It lands here and opens
            // the inventory instead.
            default:
                PlayAudioJournalOpen();
                ActivateInventory();
                charPanelsDirector.Play();
                break;
        }

        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    public void UpdateCoinDisplay()
    {
        coinDisplay.RefreshText(); 
    }

    /// <summary>
    /// Refreshes the text whenever the display is shown, so it never shows a stale amount.
    /// </summary>
    public void ActivateCoinDisplay(bool isActive)
    {
        if (isActive)
        {
            coinDisplay.gameObject.SetActive(true);
            coinDisplay.RefreshText();
            return;
        }
        coinDisplay.gameObject.SetActive(false);
    }

    /// <summary>
    /// The book, note, character creation, roll, rest and debug panels share one pattern: hide
    /// everything, set the state, hide the main tabs, then show a single panel. Setting the book
    /// state also makes CheckCanScrollPage refuse all scrolling.
    /// </summary>
    internal void ActivateBook()
    {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.book;

        mainTabs.SetActive(false);
        booksPanel.SetActive(true);
    }

    internal void ActivateQuestNote()
    {
        DisableAllPanels();
        // Uses the book state, so scrolling is blocked on the quest note just as it is on the
        // book.
        activeCharPanel = ActiveCharacterPanel.book;

        mainTabs.SetActive(false);
        questNotePanel.SetActive(true);
    }

    internal void ActivateCharCreation()
    {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.charCreate;

        mainTabs.SetActive(false);
        charCreatePanel.SetActive(true);
    }

    /// <summary>
    /// roll passes the scroll gate. PageLeft then reaches the default branch of ScrollPageLeft, and
    /// SelectSubCatOne(true) logs "TAB 1 does not exist for roll" and returns before any tab is
    /// highlighted.
    /// </summary>
    public void ActivateRoll()
    {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.roll;

        mainTabs.SetActive(false);
        rollPanel.SetActive(true);
    }

    public void ActivateRest()
    {
        DisableAllPanels();
        activeCharPanel = ActiveCharacterPanel.rest;

        mainTabs.SetActive(false);
        restPanel.SetActive(true);
    }

    public void ActivateDebugSpawn()
    {
        DisableAllPanels();
        // Reuses the speech state for the debug spawner, so scroll and sub-tab logic treat it as
        // speech.
        activeCharPanel = ActiveCharacterPanel.speech;

        mainTabs.SetActive(false);
        debugSpawnPanel.gameObject.SetActive(true);
    }

    private void PlayAudioSpeechOpen()
    {
    }

    private void PlayAudioJournalOpen()
    {
        // Plays clips held as fields on the DelusionAudio singleton. Each PlayAudio helper differs
        // only in which clip it passes.
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.journalOpen);
    }

    private void PlayAudioJournalClose()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.journalClose);
    }

    private void PlayAudioStainGlassButtons()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.stainGlassButtons);
    }

    private void PlayAudioPageTurn()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.pageTurn);
    }

    //Panel Activation Specifics//
    public void ActivateInventoryButton()
    {
        // The button wrappers add the stained-glass click. The plain Activate methods stay silent,
        // so ActivatePanel can play the journal-open sound instead.
        ActivateInventory();
        PlayAudioStainGlassButtons();
    }

    /// <summary>
    /// Shows the inventory layout, fills it through StartInventoryDisplay, then rebuilds the
    /// sub-tabs. EnableSubCategories(true) also reloads content for the saved tab. For example, a
    /// saved tab3 leads through SelectSubCatThree to SwitchToUseables.
    /// </summary>
    public void ActivateInventory()
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.inventory;
        lastActiveCharPanel = ActiveCharacterPanel.inventory;

        journalContainer.SetActive(true);
        inventoryPanel.SetActive(true);
        itemPanel.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);

        MonoSingleton<DelusionInventory>.Instance.StartInventoryDisplay();
        EnableSubCategories(true);
        SetSelectedMainTab(ActiveCharacterPanel.inventory);
    }

    /// <summary>
    /// Turns on requiredParents itself so the shop can open while the journal is closed.
    /// lastActiveCharPanel is not changed, so the next ActivateCharPanels returns to the previous
    /// journal tab.
    /// </summary>
    public void ActivateShop(List<ItemInstance> buyList, SellCategory[] sellCats)
    {
        foreach (var item in requiredParents)
        {
            item.SetActive(true);
        }

        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.shop;

        journalContainer.SetActive(true);
        inventoryPanel.SetActive(true);
        itemPanel.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);

        MonoSingleton<DelusionInventory>.Instance.StartShop(buyList, sellCats);
        // With false, EnableSubCategories shows the Buy and Coin tabs and highlights tab1 through
        // SelectSubCatOne(false), without calling SwitchToBuy again after StartShop.
        EnableSubCategories(false);
        // Shown so the shop can be left, since this layout has no main tabs of its own.
        closePanelsTab.SetActive(true);

        charPanelsDirector.Play();
        PlayAudioStainGlassButtons();
    }

    public void ActivateAirship()
    {
        ActivateCraft(ActiveCharacterPanel.airship, true);
    }

    public void ActivateAlchemy(bool animates)
    {
        ActivateCraft(ActiveCharacterPanel.alchemy, animates);
    }

    /// <summary>
    /// No timeline plays here. DisableAllPanels hides coinDisplay, so ActivateCoinDisplay must come
    /// after it.
    /// </summary>
    public void ActivatePlayerHouse(PlayerHouse playerHouseScript)
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.playerHouse;
        playerHousePanel.gameObject.SetActive(true);
        ActivateCoinDisplay(true);
        mainTabs.SetActive(false);
        // The house script is passed straight through. The panel computes its contents from it
        // each time the panel opens.
        playerHousePanel.CalculateHousePanel(playerHouseScript);
    }

    public void ActivateLibraryPanel()
    {
        DisableAllPanels();
        
        // Uses the book state, so scrolling is blocked while the library is open.
        activeCharPanel = ActiveCharacterPanel.book;
        libraryBookPanel.gameObject.SetActive(true);
        mainTabs.SetActive(false);
        libraryBookPanel.RefreshAllBookButtons();
    }

    public PlayerHousePanel GetPlayerHousePanelScript()
    {
        return playerHousePanel;
    }

    public void ActivateEquipCraft(bool animates)
    {
        ActivateCraft(ActiveCharacterPanel.craft, animates);
    }

    /// <summary>
    /// Shared by crafting, alchemy and the airship screen. Any craftType other than alchemy or
    /// airship opens equipment crafting. activeCharPanel is set inside the switch, before
    /// EnableSubCategories reads it to choose the tab sprites. For example, alchemy gets a single
    /// IconAlchemy tab, and craft gets Craft and Weave.
    /// </summary>
    public void ActivateCraft(ActiveCharacterPanel craftType, bool animates)
    {
        // requiredParents are enabled here as in ActivateShop, so crafting can open while the
        // journal is closed.
        foreach (var item in requiredParents)
        {
            item.SetActive(true);
        }

        DisableAllPanels();

        journalContainer.SetActive(true);
        itemPanel.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);

        switch (craftType)
        {
            case ActiveCharacterPanel.alchemy:
                activeCharPanel = ActiveCharacterPanel.alchemy;
                alchemyPanel.SetActive(true);
                MonoSingleton<DelusionAlchemy>.Instance.StartAlchemy();
                break;
            case ActiveCharacterPanel.airship:
                activeCharPanel = ActiveCharacterPanel.airship;
                airshipPanel.SetActive(true);
                MonoSingleton<AirshipUpgradeSystem>.Instance.StartSelection();
                break;
            default:
                activeCharPanel = ActiveCharacterPanel.craft;
                inventoryPanel.SetActive(true);
                MonoSingleton<DelusionInventory>.Instance.StartCraft();
                break;
        }

        // false means the tab row only shows tab1 as selected. It does not call StartCraft or
        // StartAlchemy a second time after the switch above.
        EnableSubCategories(false);
        closePanelsTab.SetActive(true);

        if (animates)
        {
            charPanelsDirector.Play();
        }
    }

    /// <summary>
    /// Shows the standalone item panel, then the coroutine sets it active again one frame later.
    /// </summary>
    public void ActivateItem()
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.item;
        itemPanelSeperate.SetActive(true);

        StartCoroutine(DelayedItemOpen());
    }

    IEnumerator DelayedItemOpen()
    {
        // Yielding 0 from a Unity coroutine resumes it on the next frame.
        yield return 0;
        itemPanelSeperate.SetActive(true);
    }

    public void ActivateCharacterButton()
    {
        PlayAudioStainGlassButtons();
        ActivateCharacter();
    }

    /// <summary>
    /// Character content comes from DelusionStats, so stats are refreshed after the tab row is
    /// rebuilt and the chosen character tab is shown.
    /// </summary>
    public void ActivateCharacter()
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.character;
        lastActiveCharPanel = ActiveCharacterPanel.character;

        journalContainer.SetActive(true);
        mainPanel.SetActive(true);
        characterPanel.SetActive(true);
        itemPanel.SetActive(true);

        EnableSubCategories(true);
        SetSelectedMainTab(ActiveCharacterPanel.character);

        MonoSingleton<DelusionStats>.Instance.RefreshStats();
    }

    public void ActivateEquipmentButton()
    {
        PlayAudioStainGlassButtons();
        ActivateEquipment();
    }

    /// <summary>
    /// RefreshEquipment runs before the panels become visible, so they first appear with current
    /// data.
    /// </summary>
    public void ActivateEquipment()
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.equipment;
        lastActiveCharPanel = ActiveCharacterPanel.equipment;

        MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();

        journalContainer.SetActive(true);
        mainPanel.SetActive(true);
        equipmentPanel.SetActive(true);
        statsNotesPanel.SetActive(true);

        EnableSubCategories(true);
        SetSelectedMainTab(ActiveCharacterPanel.equipment);
    }

    /// <summary>
    /// ActivateEquipment first restores the saved equipmentSubCat, then ChangeSubCategory overrides
    /// it with tab1 and stores tab1 as the new saved tab.
    /// </summary>
    public void ActivateEquipmentSubCat()
    {
        ActivateEquipment();
        ChangeSubCategory(SubCatType.tab1, true);
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    /// <summary>
    /// Same as ActivateEquipmentSubCat, but forces tab2, which SetEquipmentTab maps to index 1.
    /// </summary>
    public void ActivateUsablesSubCat()
    {
        ActivateEquipment();
        ChangeSubCategory(SubCatType.tab2, true);
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    /// <summary>
    /// Hides all three equipment pages, then shows one. tab1, tab4 and tab5 all fall back to index
    /// 0. Stats are refreshed because the pages display them.
    /// </summary>
    private void SetEquipmentTab(SubCatType tab)
    {
        equipmentTabs[0].SetActive(false);
        equipmentTabs[1].SetActive(false);
        equipmentTabs[2].SetActive(false);

        switch (tab)
        {
            case SubCatType.tab2:
                equipmentTabs[1].SetActive(true);
                break;
            case SubCatType.tab3:
                equipmentTabs[2].SetActive(true);
                break;
            default:
                equipmentTabs[0].SetActive(true);
                break;
        }

        MonoSingleton<DelusionStats>.Instance.RefreshStats();
    }

    /// <summary>
    /// Hides all four character pages, then shows one. tab1 and tab5 fall back to index 0.
    /// </summary>
    private void SetCharacterTab(SubCatType tab)
    {
        characterTabs[0].SetActive(false);
        characterTabs[1].SetActive(false);
        characterTabs[2].SetActive(false);
        characterTabs[3].SetActive(false);

        switch (tab)
        {
            case SubCatType.tab2:
                characterTabs[1].SetActive(true);
                return;
            case SubCatType.tab3:
                characterTabs[2].SetActive(true);
                return;
            case SubCatType.tab4:
                characterTabs[3].SetActive(true);
                return;
            default:
                characterTabs[0].SetActive(true);
                return;
        }
    }

    public void ActivateQuestButton()
    {
        PlayAudioStainGlassButtons();
        ActivateQuest();
    }

    /// <summary>
    /// Fills the list with active quests, then replays the saved questSubCat. If that tab is tab3,
    /// QuestMapToggle(true) hides the inventoryPanel that was just turned on and shows the map.
    /// </summary>
    public void ActivateQuest()
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.quest;
        lastActiveCharPanel = ActiveCharacterPanel.quest;

        journalContainer.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);
        inventoryPanel.SetActive(true);
        itemPanel.SetActive(true);

        MonoSingleton<DelusionInventory>.Instance.StartActiveQuests();

        EnableSubCategories(true);
        SetSelectedMainTab(ActiveCharacterPanel.quest);
    }

    /// <summary>
    /// The quest list and the map are mutually exclusive views in the same space. The map is
    /// refreshed at once and again through the coroutine.
    /// </summary>
    public void QuestMapToggle(bool isActive)
    {
        inventoryPanel.SetActive(!isActive);
        mapPanel.SetActive(isActive);

        if (isActive)
        {
            MonoSingleton<DelusionBooks>.Instance.RefreshMap();
            StartCoroutine(DelayedRefreshMap());
        }
    }

    IEnumerator DelayedRefreshMap()
    {
        // Unity treats a yielded int as a wait of one frame; the value 1 is not a frame count.
        yield return 1;
        MonoSingleton<DelusionBooks>.Instance.RefreshMap();
    }

    /// <summary>
    /// The current tab's button is made non-interactable so it cannot be pressed again. Indexes are
    /// 0 inventory, 1 equipment, 2 character and 3 quest. Any other panel value disables button 0.
    /// </summary>
    private void SetSelectedMainTab(ActiveCharacterPanel tab)
    {

        mainTabButtons[0].interactable = true;
        mainTabButtons[1].interactable = true;
        mainTabButtons[2].interactable = true;
        mainTabButtons[3].interactable = true;

        switch (tab)
        {
            case ActiveCharacterPanel.equipment:
                mainTabButtons[1].interactable = false;
                break;
            case ActiveCharacterPanel.character:
                mainTabButtons[2].interactable = false;
                break;
            case ActiveCharacterPanel.quest:
                mainTabButtons[3].interactable = false;
                break;
            default:
                mainTabButtons[0].interactable = false;
                break;
        }

        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    /// <summary>
    /// Speech and choice show the same speechPanel and differ only in activeCharPanel. Their text,
    /// choices and arrows are toggled separately by the dialogue methods below.
    /// </summary>
    public void ActivateSpeech()
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.speech;
        speechPanel.SetActive(true);
    }

    public void ActivateChoice()
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.choice;
        speechPanel.SetActive(true);
    }

    /// <summary>
    /// Sets the inventory state without touching lastActiveCharPanel, the sub-tabs or the main tab
    /// buttons, and shows closePanelsTab so the selection can be dismissed.
    /// </summary>
    public void ActivateEquipmentSelect()
    {
        DisableAllPanels();

        activeCharPanel = ActiveCharacterPanel.inventory;

        journalContainer.SetActive(true);
        mainPanel.SetActive(true);
        itemAcceptButton.SetActive(false);
        inventoryPanel.SetActive(true);
        itemPanel.SetActive(true);
        closePanelsTab.SetActive(true);
    }
    //END Panel Activation Specifics//

    public void DisableAllPanels()
    {

        // Clears the GUI's selected object before hiding anything. Any new panel GameObject has to
        // be added to this list, otherwise it stays visible when another panel opens.
        MonoSingleton<DelusionGUI>.Instance.ClearSelectedObject();

        journalContainer.SetActive(false);
        inventoryPanel.SetActive(false);
        itemPanel.SetActive(false);
        characterPanel.SetActive(false);
        statsNotesPanel.SetActive(false);
        equipmentPanel.SetActive(false);
        rollPanel.SetActive(false);
        speechPanel.SetActive(false);
        itemPanelSeperate.SetActive(false);
        restPanel.SetActive(false);
        closePanelsTab.SetActive(false);
        alchemyPanel.SetActive(false);
        airshipPanel.SetActive(false);
        booksPanel.SetActive(false);
        questNotePanel.SetActive(false);
        charCreatePanel.SetActive(false);
        mapPanel.SetActive(false);
        debugSpawnPanel.gameObject.SetActive(false);
        coinDisplay.gameObject.SetActive(false);
        playerHousePanel.gameObject.SetActive(false);
        libraryBookPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// All page and panel scrolling goes through this gate. Scrolling is blocked while paused, with
    /// no panel open, on a book or note page, in an item selection mode, or while a confirm
    /// screen is open.
    /// </summary>
    private bool CheckCanScrollPage()
    {
        if (MonoSingleton<DelusionGUI>.Instance.menuState == DelusionGUI.MenuState.pause)
        {
            return false;
        }

        if (MonoSingleton<DelusionGUI>.Instance.gamePanelState == DelusionGUI.GamePanelState.inactive) 
        {
            return false;
        }

        if (activeCharPanel == ActiveCharacterPanel.book)
        {
            return false;
        }

        // Four DelusionInventory selection modes block scrolling. Buy, Sell and any mode not
        // listed here do not, which is what lets ScrollPageLeft and ScrollPageRight switch between
        // the shop's sides.
        if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.UpgradeSelect || MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.EquipmentSelect ||
            MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.AlchemySelect || MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.AirshipEquipSelect)
        {
            return false;
        }

        if (MonoSingleton<DelusionMenu>.instance.confirmScreenActive)
        {
            return false;
        }


        return true;
    }

    /// <summary>
    /// Moves one sub-tab left, stopping at tab1. For example, inventorySubCat tab3 (value 2) gives
    /// index 1, so tab2 opens, while tab1 gives -1 and nothing happens.
    /// </summary>
    private void ScrollPageLeft()
    {
        if (!CheckCanScrollPage())
        {
            return;
        }

        int subCatIndex = 0;
        switch (activeCharPanel)
        {
            case ActiveCharacterPanel.inventory:
                subCatIndex = (int)inventorySubCat - 1;
                if (subCatIndex >= 0)
                {
                    PlayAudioPageTurn();
                    ChangeSubCategory((SubCatType)subCatIndex, true);
                }
                break;
            case ActiveCharacterPanel.character:
                subCatIndex = (int)characterSubCat - 1;
                if (subCatIndex >= 0)
                {
                    PlayAudioPageTurn();
                    ChangeSubCategory((SubCatType)subCatIndex, true);
                }
                break;
            case ActiveCharacterPanel.equipment:
                subCatIndex = (int)equipmentSubCat - 1;
                if (subCatIndex >= 0)
                {
                    PlayAudioPageTurn();
                    ChangeSubCategory((SubCatType)subCatIndex, true);
                }
                break;
            case ActiveCharacterPanel.quest:
                subCatIndex = (int)questSubCat - 1;
                if (subCatIndex >= 0)
                {
                    PlayAudioPageTurn();
                    ChangeSubCategory((SubCatType)subCatIndex, true);
                }
                break;
            // The shop only moves from Sell back to Buy. EnableSubcatSelected is called directly
            // because SwitchToBuy has already run, whereas SelectSubCatOne would call it again.
            case ActiveCharacterPanel.shop:
                if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.Sell)
                {
                    PlayAudioPageTurn();
                    MonoSingleton<DelusionInventory>.Instance.SwitchToBuy();
                    EnableSubcatSelected(SubCatType.tab1);
                }                
                break;
            // Crafting moves left only from Weave back to Craft, mirroring the shop's Buy and Sell
            // pair.
            case ActiveCharacterPanel.craft:
                if (MonoSingleton<DelusionInventory>.Instance.lastUsedCraftMode == CraftType.Weave)
                {
                    PlayAudioPageTurn();
                    MonoSingleton<DelusionInventory>.Instance.StartCraft();
                    EnableSubcatSelected(SubCatType.tab1);
                }
                break;
            // For alchemy this restarts alchemy through SelectSubCatOne. Panels with no tab1
            // handler, such as airship, log an error there instead.
            default:
                {
                    SelectSubCatOne(true);
                    break;
                }
        }
    }
    /// <summary>
    /// Moves one sub-tab right. The limits 5, 4, 3 and 3 match the number of sprites
    /// EnableSubCategories gives inventory, character, equipment and quest. For example, character
    /// on tab4 (value 3) gives 4, which is not below 4, so nothing happens.
    /// </summary>
    private void ScrollPageRight()
    {
        if (!CheckCanScrollPage())
        {
            return;
        }

        int subCatIndex = 0;
        switch (activeCharPanel)
        {
            case ActiveCharacterPanel.inventory:
                subCatIndex = (int)inventorySubCat + 1;
                if (subCatIndex < 5)
                {
                    PlayAudioPageTurn();
                    ChangeSubCategory((SubCatType)subCatIndex, true);
                }
                break;
            case ActiveCharacterPanel.character:
                subCatIndex = (int)characterSubCat + 1;
                if (subCatIndex < 4)
                {
                    PlayAudioPageTurn();
                    ChangeSubCategory((SubCatType)subCatIndex, true);
                }
                break;
            case ActiveCharacterPanel.equipment:
                subCatIndex = (int)equipmentSubCat + 1;
                if (subCatIndex < 3)
                {
                    PlayAudioPageTurn();
                    ChangeSubCategory((SubCatType)subCatIndex, true);
                }
                break;
            case ActiveCharacterPanel.quest:
                subCatIndex = (int)questSubCat + 1;
                if (subCatIndex < 3)
                {
                    PlayAudioPageTurn();
                    ChangeSubCategory((SubCatType)subCatIndex, true);
                }
                break;
            // Switches from Buy to Sell only. Called while already on Sell, the handler does
            // nothing.
            case ActiveCharacterPanel.shop:
                if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.Buy)
                {
                    PlayAudioPageTurn();
                    MonoSingleton<DelusionInventory>.Instance.SwitchToSell();
                    EnableSubcatSelected(SubCatType.tab2);
                }
                break;
            case ActiveCharacterPanel.craft:
                if (MonoSingleton<DelusionInventory>.Instance.lastUsedCraftMode == CraftType.Craft)
                {
                    PlayAudioPageTurn();
                    MonoSingleton<DelusionInventory>.Instance.StartWeave();
                    EnableSubcatSelected(SubCatType.tab2);
                }
                break;
            default:
                {
                    SelectSubCatOne(true);
                    break;
                }
        }
    }

    private void AnimatePanels()
    {

    }

    /// <summary>
    /// Works in two passes. The first chooses the tab sprites for the current panel, which also
    /// sets activeTabs. The second restores the saved sub-tab. isSwitching true also reloads that
    /// tab's content, while false only moves the highlight.
    /// </summary>
    public void EnableSubCategories(bool isSwitching)
    {
        switch (activeCharPanel)
        {
            case ActiveCharacterPanel.inventory:
                // Sprites are looked up by name in DelusionItemDatabase. Passing null for a slot
                // hides that tab.
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconWeapons"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconRing"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconUsable"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconSpells"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconKeys"));
                break;
            case ActiveCharacterPanel.character:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconChar"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconSkills"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconStatus"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconStats"),
                    null);
                break;
            case ActiveCharacterPanel.equipment:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconEquip"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconSpells"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconUsable"),
                    null,
                    null);
                break;
            case ActiveCharacterPanel.quest:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconQuest"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconQuestComplete"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconMap"),
                    null,
                    null);
                break;
            case ActiveCharacterPanel.shop:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconBuy"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconCoin"),
                    null,
                    null,
                    null);
                break;
            case ActiveCharacterPanel.craft:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconCraft"),
                    MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconWeave"),
                    null,
                    null,
                    null);
                break;
            case ActiveCharacterPanel.alchemy:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconAlchemy"),
                    null,
                    null,
                    null,
                    null);
                break;
            case ActiveCharacterPanel.airship:
                SetSubCategories(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconAirship"),
                    null,
                    null,
                    null,
                    null);
                break;
            // These panels leave the previous sprites and activeTabs in place, because
            // SetSubCategories is not called for them.
            case ActiveCharacterPanel.speech:
                break;
            case ActiveCharacterPanel.choice:
                break;
            case ActiveCharacterPanel.item:
                break;
            case ActiveCharacterPanel.roll:
                break;
            case ActiveCharacterPanel.rest:
                break;
            default:
                break;
        }

        // Panels without a saved sub-tab field, such as shop, craft and alchemy, always start on
        // tab1.
        switch (activeCharPanel)
        {
            case ActiveCharacterPanel.inventory:
                ChangeSubCategory(inventorySubCat, isSwitching);
                break;
            case ActiveCharacterPanel.character:
                ChangeSubCategory(characterSubCat, isSwitching);
                break;
            case ActiveCharacterPanel.equipment:
                ChangeSubCategory(equipmentSubCat, isSwitching);
                break;
            case ActiveCharacterPanel.quest:
                ChangeSubCategory(questSubCat, isSwitching);
                break;
            default:
                SelectSubCatOne(isSwitching);
                break;
        }
    }

    /// <summary>
    /// Every sub-tab change, whether from buttons, scrolling or panel opening, ends with a stats
    /// refresh and a GUIChangeEvent. The default branch catches values cast from out-of-range
    /// integers, so (SubCatType)7 is treated as tab1.
    /// </summary>
    public void ChangeSubCategory(SubCatType tab, bool isSwitching)
    {
        switch (tab)
        {
            case SubCatType.tab1:
                SelectSubCatOne(isSwitching);
                break;
            case SubCatType.tab2:
                SelectSubCatTwo(isSwitching);
                break;
            case SubCatType.tab3:
                SelectSubCatThree(isSwitching);
                break;
            case SubCatType.tab4:
                SelectSubCatFour(isSwitching);
                break;
            case SubCatType.tab5:
                SelectSubCatFive(isSwitching);
                break;
            default:
                SelectSubCatOne(isSwitching);
                break;
        }

        MonoSingleton<DelusionStats>.Instance.RefreshStats();
        MonoSingleton<DelusionGUI>.Instance.GUIChangeEvent();
    }

    /// <summary>
    /// Hides every tab, then shows the unselected look for each non-null sprite. Both images get
    /// the sprite so the selected look matches. For example, the equipment sprites Equip, Spells,
    /// Usable, null, null show slots 0 to 2 and leave activeTabs as true, true, true, false, false.
    /// </summary>
    public void SetSubCategories(Sprite spr0, Sprite spr1, Sprite spr2, Sprite spr3, Sprite spr4)
    {
        DisableAllSubcats();

        newTabSprites[0] = spr0;
        newTabSprites[1] = spr1;
        newTabSprites[2] = spr2;
        newTabSprites[3] = spr3;
        newTabSprites[4] = spr4;

        for (int i = 0; i < newTabSprites.Length; i++)
        {
            if (newTabSprites[i] != null)
            {
                subCat_Bot[i].SetActive(true);
                subCat_BotImage[i].sprite = newTabSprites[i];
                // The selected look stays hidden until EnableSubcatSelected turns on the one for
                // the chosen slot.
                subCat_TopImage[i].sprite = newTabSprites[i];
                activeTabs[i] = true;
            }
            else
            {
                subCat_Bot[i].SetActive(false);
                activeTabs[i] = false;
            }
        }
    }

    private void DisableAllSubcats()
    {
        foreach (var item in subCat_Bot)
        {
            item.SetActive(false);
        }
        foreach (var item in subCat_Top)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Draws the tab row with the chosen slot in its selected look and every other slot with a
    /// sprite in its unselected look. The chosen slot is shown even if activeTabs marks it unused.
    /// </summary>
    private void EnableSubcatSelected(SubCatType tab)
    {
        DisableAllSubcats();
        subcatBotParent.SetActive(true);

        for (int i = 0; i < activeTabs.Length; i++)
        {
            if (i == (int)tab)
            {
                subCat_Bot[i].SetActive(false);
                subCat_Top[i].SetActive(true);
            }
            else
            {
                if (activeTabs[i])
                {
                    subCat_Bot[i].SetActive(true);
                }
                else
                {
                    subCat_Bot[i].SetActive(false);
                }
            }
        }

        // The choice is saved only for the four journal panels. Shop and craft keep their mode
        // inside DelusionInventory.
        switch (activeCharPanel)
        {
            case ActiveCharacterPanel.inventory:
                inventorySubCat = tab;
                break;
            case ActiveCharacterPanel.character:
                characterSubCat = tab;
                break;
            case ActiveCharacterPanel.equipment:
                equipmentSubCat = tab;
                break;
            case ActiveCharacterPanel.quest:
                questSubCat = tab;
                break;
            default:
                break;
        }
    }

    public void SelectSubcatOneButton()
    {
        // The button wrappers add the page-turn sound, which the plain SelectSubCat methods leave
        // out.
        PlayAudioPageTurn();
        SelectSubCatOne(true);
    }
    /// <summary>
    /// When isSwitching is true, the current panel's tab1 content is loaded before the highlight
    /// moves. A panel with no tab1 handler logs an error and returns without changing the
    /// highlight. When isSwitching is false, only the highlight moves. For quest, tab1 hides the
    /// map and lists the active quests.
    /// </summary>
    public void SelectSubCatOne(bool isSwitching)
    {
        if (isSwitching)
        {
            switch (activeCharPanel)
            {
                case ActiveCharacterPanel.inventory:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToEquipment();
                    break;
                case ActiveCharacterPanel.character:
                    SetCharacterTab(SubCatType.tab1);
                    break;
                case ActiveCharacterPanel.equipment:
                    SetEquipmentTab(SubCatType.tab1);
                    break;
                case ActiveCharacterPanel.quest:
                    QuestMapToggle(false);
                    MonoSingleton<DelusionInventory>.Instance.SwitchQuestsToActive();
                    break;
                case ActiveCharacterPanel.shop:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToBuy();
                    break;
                case ActiveCharacterPanel.craft:
                    MonoSingleton<DelusionInventory>.Instance.StartCraft();
                    break;
                case ActiveCharacterPanel.alchemy:
                    MonoSingleton<DelusionAlchemy>.Instance.StartAlchemy();
                    break;
                default:
                    Debug.LogError("Switching SubCats: " + "TAB 1" + " does not exist for " + activeCharPanel);
                    return;
            }
        }

        EnableSubcatSelected(SubCatType.tab1);
    }

    public void SelectSubcatTwoButton()
    {
        PlayAudioPageTurn();
        SelectSubCatTwo(true);
    }
    /// <summary>
    /// The tab2 handlers load completed quests for quest, Sell for shop and Weave for craft.
    /// alchemy has no tab2, so it logs an error and keeps the old highlight.
    /// </summary>
    public void SelectSubCatTwo(bool isSwitching)
    {
        if (isSwitching)
        {
            switch (activeCharPanel)
            {
                case ActiveCharacterPanel.inventory:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToAccessories();
                    break;
                case ActiveCharacterPanel.character:
                    SetCharacterTab(SubCatType.tab2);
                    break;
                case ActiveCharacterPanel.equipment:
                    SetEquipmentTab(SubCatType.tab2);
                    break;
                case ActiveCharacterPanel.quest:
                    QuestMapToggle(false);
                    MonoSingleton<DelusionInventory>.Instance.SwitchQuestsToComplete();
                    break;
                case ActiveCharacterPanel.shop:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToSell();
                    break;
                case ActiveCharacterPanel.craft:
                    MonoSingleton<DelusionInventory>.Instance.StartWeave();
                    break;
                default:
                    Debug.LogError("Switching SubCats: " + "TAB 2" + " does not exist for " + activeCharPanel);
                    return;
            }
        }

        EnableSubcatSelected(SubCatType.tab2);
    }

    public void SelectSubcatThreeButton()
    {
        PlayAudioPageTurn();
        SelectSubCatThree(true);
    }
    /// <summary>
    /// For quest, tab3 shows the map through QuestMapToggle(true) and leaves the quest list
    /// contents unchanged. Shop and craft have no tab3.
    /// </summary>
    public void SelectSubCatThree(bool isSwitching)
    {
        if (isSwitching) 
        {
            switch (activeCharPanel)
            {
                case ActiveCharacterPanel.inventory:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToUseables();
                    break;
                case ActiveCharacterPanel.character:
                    SetCharacterTab(SubCatType.tab3);
                    break;
                case ActiveCharacterPanel.equipment:
                    SetEquipmentTab(SubCatType.tab3);
                    break;
                case ActiveCharacterPanel.quest:
                    QuestMapToggle(true);
                    break;
                default:
                    Debug.LogError("Switching SubCats: " + "TAB 3" + " does not exist for " + activeCharPanel);
                    return;
            }
        }

        EnableSubcatSelected(SubCatType.tab3);
    }

    public void SelectSubCatFourButton()
    {
        PlayAudioPageTurn();
        SelectSubCatFour(true);
    }
    /// <summary>
    /// Only inventory (spells) and character (fourth page) have a tab4. Every other panel logs an
    /// error.
    /// </summary>
    public void SelectSubCatFour(bool isSwitching)
    {
        if (isSwitching)
        {
            switch (activeCharPanel)
            {
                case ActiveCharacterPanel.inventory:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToSpells();
                    break;
                case ActiveCharacterPanel.character:
                    SetCharacterTab(SubCatType.tab4);
                    break;
                default:
                    Debug.LogError("Switching SubCats: " + "TAB 4" + " does not exist for " + activeCharPanel);
                    return;
            }
        }

        EnableSubcatSelected(SubCatType.tab4);
    }

    public void SelectSubCatFiveButton()
    {
        PlayAudioPageTurn();
        SelectSubCatFive(true);
    }
    /// <summary>
    /// Only inventory has a tab5, the keys list. Every other panel logs an error and returns.
    /// </summary>
    public void SelectSubCatFive(bool isSwitching)
    {
        if (isSwitching)
        {
            switch (activeCharPanel)
            {
                case ActiveCharacterPanel.inventory:
                    MonoSingleton<DelusionInventory>.Instance.SwitchToKeys();
                    break;
                default:
                    Debug.LogError("Switching SubCats: " + "TAB 5" + " does not exist for " + activeCharPanel);
                    return;
            }
        }

        EnableSubcatSelected(SubCatType.tab5);
    }

    /// <summary>
    /// The dialogue show and hide methods each toggle only their own object. They change neither
    /// activeCharPanel nor any other panel.
    /// </summary>
    public void ActivateDialogueChoice()
    {
        dialogueChoices.SetActive(true);
    }
    public void HideDialogueChoice()
    {
        dialogueChoices.SetActive(false);
    }

    public void ActivateDialogueChoiceArrows()
    {
        choiceArrows.SetActive(true);

    }

    public void HideDialogueChoiceArrows()
    {
        choiceArrows.SetActive(false);
    }

    public void ActivateDialogueSpeech()
    {
        dialogueText.SetActive(true);
    }
    public void HideDialogueSpeech()
    {
        dialogueText.SetActive(false);
    }

    public void ActivateDialogueOptions()
    {
        dialogueOptions.SetActive(true);
    }

    public void HideDialogueOptions()
    {
        dialogueOptions.SetActive(false);
    }

    /// <summary>
    /// Only the names matter here, because no arithmetic is done on these values. Because inventory
    /// comes first, fields of this type default to inventory.
    /// </summary>
    public enum ActiveCharacterPanel
    {
        inventory,
        character,
        equipment,
        quest,
        speech,
        choice,
        item,
        roll,
        rest,
        shop,
        craft,
        alchemy,
        book,
        charCreate,
        playerHouse,
        airship
    }

    /// <summary>
    /// The values are used as integers: as indexes into the subCat arrays and activeTabs, and with
    /// plus or minus 1 in ScrollPageLeft and ScrollPageRight. Reordering or inserting a value would
    /// change which slot each tab means.
    /// </summary>
    public enum SubCatType
    {
        tab1,
        tab2,
        tab3,
        tab4,
        tab5
    }
}

/*
 * Runs the player's inventory and the menu grid that shows it: stored items live in
 * inventoryData.inventoryDataList, and each add or remove also writes a per-item fact in
 * DelusionSave so the held count can be read back. Each screen (inventory tabs, equipment, alchemy
 * and airship pickers, upgrades, crafting, shop buy and sell, quests) sets activeSelectionMode and
 * a grid size, builds categoryItemList or a task list, points currentlyUsedList at it, then calls
 * RefreshInventory or RefreshQuests. Those refreshes cut the visible page out of the list from
 * currentTopRow and write it into the slot GameObjects. Paging state (currentTopRow,
 * inventoryColumns, inventoryRows, the scroll flags) is shared by all screens, so a screen must
 * choose its grid before its list is paged. Shop trades take two steps: a Start method fills
 * itemToTrade, currentPrice and related fields and opens a confirm panel, and the panel's Finish
 * call then moves items and coins between the inventory and actualShopList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Held as a single instance through MonoSingleton; Init does the one-time setup and OnDestroy
/// removes the input handlers that Init added.
/// </summary>
public class DelusionInventory : MonoSingleton<DelusionInventory>
{
    /// <summary>
    /// Tab chosen in the inventory; when not selling, SwitchInventoryCategory maps each value to
    /// exactly one ItemCategory.
    /// </summary>
    public enum ActiveInventoryCategory
    {
        equipment = 1,
        accessories = 2,
        useables = 3,
        spells = 4,
        key = 5,
        airshipParts = 6
    }

    public enum ActiveQuestCategory
    {
        active = 1,
        completed = 2
    }

    public enum GridType
    {
        largeGrid = 0,
        smallGrid = 1
    }

    /// <summary>
    /// Which screen the grid is serving. Set it before building a list: ChangeItemCategorySpecific
    /// filters by it, CalculateExitButton reads it, and the scroll methods switch to task paging
    /// when it is Quests.
    /// </summary>
    public enum SelectionMode
    {
        defaultInventory = 0,
        EquipmentSelect = 1,
        Buy = 2,
        Sell = 3,
        CraftingRoot = 4,
        UpgradeSelect = 5,
        AlchemySelect = 6,
        Quests = 7,
        AlchemyRoot = 8,
        AirshipRoot = 9,
        AirshipEquipSelect = 10
    }

    #region Variables
    #region Inspector Variables
    [Header ("Inventory Data SO")]
    public InventoryData inventoryData;

    [Header ("GUI GameObjects and Data")]
    public Button scrollUp;
    public Button scrollDown;
    public Sprite blankSprite;
    /// <summary>
    /// Slots of the large grid, filled row by row; Init logs an error unless the array length
    /// equals columns times rows (4 x 3 = 12 at start).
    /// </summary>
    public GameObject[] inventoryDisplaySlots = new GameObject[12];
    /// <summary>
    /// Slots of the small grid with one item per row, used for shop lists, upgrade choices and
    /// quests.
    /// </summary>
    public GameObject[] smallGridDisplaySlots = new GameObject[3];
    public GameObject firstSelected;
    public GameObject firstSelectedSmallGrid;
    public GameObject inventoryGridOfTwelve;
    public GameObject inventoryGridOfThree;
    public GameObject coinsPanel;
    public GameObject noItemCancelBtn;
    /// <summary>
    /// Overwritten by SmallGridCalculate and LargeGridCalculate on every page refresh, so these
    /// values describe whichever grid was paged last: 1 x 3 or 4 x 3.
    /// </summary>
    private int inventoryColumns = 4;
    private int inventoryRows = 3;
    /// <summary>
    /// Upper bound for a stack's amount, both in the inventory and in the shop list; StoreItem and
    /// StoreItemInShop clamp to it.
    /// </summary>
    public int inventoryItemCap = 999;

    [Header("Standalone Item Box")]
    [SerializeField] protected InfoContextual infoContextual;

    [Header("Shop Barter Values")]
    private List<ItemInstance> expensiveGoods = new List<ItemInstance>();
    private List<ItemInstance> cheapGoods = new List<ItemInstance>();

    [Header ("Used by confirm panel")]
    [HideInInspector] public int currentPrice;
    [HideInInspector] public int tradeAmount;
    [HideInInspector] public int maxStackableAmt = 1;
    [HideInInspector] public ItemInstance itemToTrade;
    [HideInInspector] public ItemInstance itemToUpgrade;
    [HideInInspector] public ItemInstance tempUpgradedItem;

    /// <summary>
    /// actualShopList is the shop's own stock list. duplicateShopList is rebuilt from it before
    /// each buy display, and PopulateBuyList copies that again into categoryItemList for sorting
    /// and paging.
    /// </summary>
    private List<ItemInstance> actualShopList = new List<ItemInstance>(); 
    private List<ItemInstance> duplicateShopList = new List<ItemInstance>();
    private List<ItemInstance> categoryItemList = new List<ItemInstance>();
    private List<ItemInstance> subCategoryItemList = new List<ItemInstance>();
    /// <summary>
    /// Points at the list the grid is paging (categoryItemList or subCategoryItemList). It is
    /// reassigned rather than copied, so it and that list are the same object.
    /// </summary>
    private List<ItemInstance> currentlyUsedList = new List<ItemInstance>();
    /// <summary>
    /// The part of currentlyUsedList that is on screen now, rebuilt by CalculateCurrentRange.
    /// </summary>
    public List<ItemInstance> currentlyShownItemsList = new List<ItemInstance>();
    private List<Task> currentTaskList = new List<Task>();
    private List<Task> currentlyShownQuestsList = new List<Task>();

    GridType gridType;

    #endregion
    #region Public Variables
    [Header ("Variables")]
    public SelectionMode activeSelectionMode;
    /// <summary>
    /// Holds the last result of CalculateRows.
    /// </summary>
    int numberOfRows;
    /// <summary>
    /// Set by FillInventoryDisplay just before it calls CalculateExitButton, so the cancel button
    /// reflects the page that was just filled.
    /// </summary>
    bool listIsEmpty;
    SaveItemList shopSaveItemList;
    [HideInInspector] public bool isSellingStackables;
    int multipleTradePrice;

    [Header ("Page ScrollingVariables")]
    public int currentTopRow = 1;
    public GameObject[] invCategoryObjs = new GameObject[5];
    public ActiveInventoryCategory activeInvCat;
    public SellCategory[] activeSellCategories;
    public ActiveQuestCategory activeQuestCat;
    public bool scrollUpPossible;
    public bool scrollDownPossible;
    /// <summary>
    /// True while ScrollDelay runs; both scroll methods ignore input during that time.
    /// </summary>
    bool scrollDelay;
    public GameObject scrollBarObject;
    Scrollbar scrollbar;
    public GameObject scrollBarFakeObject;
    Scrollbar scrollbarFake;

    [Header ("InventorySubTypes")]
    public GameObject invCategoryTabsParent;
    /// <summary>
    /// Slot picked when a picker opened, kept until the matching Finish method passes it on; the
    /// Return methods set it back to a default value.
    /// </summary>
    private EquippedSlot equipmentSlotToFill;
    private AlchemySlot alchemySlotToFill;
    private AirshipUpgradeSystem.AirshipPartSlot airshipSlotToFill;

    /// <summary>
    /// When resetOnAwake is ticked, Init empties the stored inventory list.
    /// </summary>
    [Header("Reset")]
    [SerializeField] bool resetOnAwake = false;
    #endregion
    #endregion

    public override void Init()
    {
        base.Init();

        // Compares the starting 4 x 3 layout with the large grid's slot array; it only logs, so
        // setup goes on even when they differ.
        if (inventoryColumns * inventoryRows != inventoryDisplaySlots.Length) { Debug.LogError ("Inventory columns and rows (ints) do not match the number of slots (GameObjects)!"); }

        // The scrollbar components are taken only when the objects carry one; otherwise the fields
        // stay null.
        if (scrollBarObject.GetComponent<Scrollbar>() != null)
        { scrollbar = scrollBarObject.GetComponent<Scrollbar>(); }

        if (scrollBarFakeObject.GetComponent<Scrollbar>() != null)
        { scrollbarFake = scrollBarFakeObject.GetComponent<Scrollbar>(); }

        // Clears the list held by the InventoryData asset, which drops every stored item.
        if(resetOnAwake)
        {
            inventoryData.inventoryDataList.Clear();
        }

        // Scroll input pages whichever list is showing; OnDestroy removes these same two handlers.
        DelusionInput.Instance.ScrollDown += ScrollDownList;
        DelusionInput.Instance.ScrollUp += ScrollUpList;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // The input singleton may already be gone during teardown, so unsubscribing is skipped in
        // that case.
        if (DelusionInput.Instance != null)
        {
            DelusionInput.Instance.ScrollDown -= ScrollDownList;
            DelusionInput.Instance.ScrollUp -= ScrollUpList;
        }
    }


    #region Helper Methods

    /// <summary>
    /// Passes each stored entry to DelusionManager for achievement checks; StoreItem calls this
    /// after adding a new entry.
    /// </summary>
    public void CheckInventoryForAchievements()
    {
        for (int i = 0; i<inventoryData.inventoryDataList.Count; i++)
        {
            DelusionManager.Instance.CheckItemIsAchievement(inventoryData.inventoryDataList[i]);
        }
    }

    public bool CheckItemNull(ItemInstance itemInst)
    {
        // An entry counts as empty when the instance or its item is missing, or when the item ID
        // is empty or equals "Null_Item".
        if (itemInst == null) { return true; }
        if (itemInst.item == null) {return true; }
        if (itemInst.item.itemID == "Null_Item" || string.IsNullOrEmpty (itemInst.item.itemID)) { return true; }

        return false;
    }

    #endregion

    #region Facts
    ///<summary>
    ///This function is used when we're loading items from a save file
    ///</summary>
    public void ValidateItemFact (ItemInstance itemInstance)
    {
        // Zeroing the fact first makes ChangeItemFact rebuild it from this one entry. A stackable
        // ends at its amount, and a counted non-stackable ends at 1 instead of adding to an older
        // count.
        DelusionSave.Instance.Facts.SetFact(itemInstance.itemInstanceID, 0);
        ChangeItemFact (itemInstance, true, itemInstance.item.isStackable);
    }

    /// <summary>
    /// Keeps the save fact for an instance ID in step with the inventory. For stackables the fact
    /// is the stack amount; for non-stackables it counts how many copies are held, going up on add
    /// and down on remove.
    /// </summary>
    void ChangeItemFact (ItemInstance itemInstance, bool isAdding, bool isStackable)
    {
		int currentFact;

        // Stackables copy the current amount, so the caller must change the amount first; the same
        // line serves both adding and removing.
        if (isStackable) //stackable
        {
			Debug.Log ("[INVENTORY] setting item fact ~ ID: " + itemInstance.itemInstanceID +" amount: " + itemInstance.amount + " and isStackable");
            DelusionSave.Instance.Facts.SetFact(itemInstance.itemInstanceID, itemInstance.amount);
        }
        else if (isAdding) //nonstackable, adding
        {
            if (DelusionSave.Instance.Facts.GetFact (itemInstance.itemInstanceID, out currentFact))
            {
                // Example: a fact of 2 becomes 3 when another copy is stored.
                currentFact++;

				Debug.Log ("[INVENTORY] setting item fact ~ ID: " + itemInstance.itemInstanceID +" amount: " + currentFact + " and NOT Stackable / adding / already has fact");
                DelusionSave.Instance.Facts.SetFact(itemInstance.itemInstanceID, currentFact);
            }
            else
            {
                Debug.Log ("[INVENTORY] setting item fact ~ ID: " + itemInstance.itemInstanceID +" amount: 1 (hard-coded) and NOT Stackable / adding / doesn't have fact");
                DelusionSave.Instance.Facts.SetFact(itemInstance.itemInstanceID, 1);
            }
            
        }
        else //nonstackable removing
        {
            if (DelusionSave.Instance.Facts.GetFact (itemInstance.itemInstanceID, out currentFact))
            {
                // Clamped at 0 so removing a copy that was never counted cannot make the fact
                // negative; for example, 1 becomes 0 and 0 stays 0.
                currentFact--;
                currentFact = Mathf.Clamp (currentFact, 0, 999999);

				Debug.Log ("[INVENTORY] setting item fact ~ ID: " + itemInstance.itemInstanceID +" amount: " + currentFact + " and NOT Stackable / removing / already has fact");
                DelusionSave.Instance.Facts.SetFact(itemInstance.itemInstanceID, currentFact);
            }
            else
            {
                Debug.Log ("[INVENTORY] setting item fact ~ ID: " + itemInstance.itemInstanceID +" amount: 0 (hard-coded) and NOT Stackable / removing / doesn't have fact");
                DelusionSave.Instance.Facts.SetFact(itemInstance.itemInstanceID, 0);
            }
        }

		// Reads the fact back after writing it, so the console line shows the stored value next to
		// the instance amount.
		int displayNumber = 0;
        DelusionSave.Instance.Facts.GetFact(itemInstance.itemInstanceID, out displayNumber);
		DelusionNote.Instance.DebugAndConsole("[ITEM] " + itemInstance.itemInstanceID + " [INV AMT]: " + itemInstance.amount + " [FACT AMT]: " + displayNumber.ToString ());


    }

    #endregion

    #region StoreItem & RemoveItem Functions
    /// <summary>
    /// Special function to store item, which can prevent stackables piling up past the item cap, and also sets item facts
    /// Can also handle a couple of special cases, like lockpics
    /// </summary>
    public bool StoreItemFromShop (ItemInstance itemInstance, ItemPopupMode itemPopupMode, int itemAmountOverride)
    {
        // Lockpicks never enter the item list. They go to the pick counter in DelusionStats, and
        // the method returns false when picks are already full, which FinishBuyItem treats as a
        // failed purchase. Other items are stored as a CloneItem result whose amount is the
        // override.
        Debug.Log ("[INVENTORY] Storing item from shop. ID: " + itemInstance.item.itemID + " amount: " + itemAmountOverride);
        //first: handle lockpics
        if (itemInstance.item.itemID == "lockpick")
        {
            LockpickCounterDisplay.instance.RevealPickDisplay(3);
            if (DelusionStats.Instance.CheckIfPicksAreFull (true)) //if we're already have 3 picks maxed out, let's return out of this method
            { return false; }
            else //if the player doesn't have any picks, let's give the player X number of picks
            {
                // An override of 0 or less gives one pick; an override of 2 adds 2.
                if (itemAmountOverride > 0)
                { DelusionStats.Instance.IncreaseLockpics(itemAmountOverride, true); }

                else
                { DelusionStats.Instance.IncreaseLockpics (1, true); }
                return true;
            }
        }
        //if we're not dealing with lockpics, let's store the item like normal
        else
        {
            ItemInstance tempItemToStore = itemInstance.CloneItem();
            tempItemToStore.amount = itemAmountOverride;

            return StoreItem(tempItemToStore, itemPopupMode, itemAmountOverride);
        }
    }

    /// <summary>
    /// Adds an item and returns false when it cannot be stored. A stackable is merged into an
    /// existing stack of the same ID and rarity. Only a new entry triggers the achievement scan
    /// and, unless debug mode is on or saveAfter is false, a save; merging into a stack does
    /// neither.
    /// </summary>
    public bool StoreItem(ItemInstance itemInstance, ItemPopupMode itemPopupMode = ItemPopupMode.PopupIfNew, int itemAmountOverride = 0, bool saveAfter = true)
    {
        if(!itemInstance.CalculateItemInstance()) //this fixes a lot of issues with transitioning scenes before a pickup-item animation is done; item data isn't assigned yet, so it can't be stored in inv yet.
        {
            return false;
        }

        int potentialAmount = 0;
        // A positive override takes priority over the instance's amount. Otherwise the instance's
        // own amount is clamped to 1..inventoryItemCap, so a stored amount of 0 becomes 1.
        if(itemAmountOverride > 0)
        {
            potentialAmount = itemAmountOverride;
        }
        else
        {
            itemInstance.amount = Mathf.Clamp(itemInstance.amount, 1, inventoryItemCap);
            potentialAmount = itemInstance.amount;
        }

        // Sets the player flag every time the journal item is stored, not only the first time.
        if (itemInstance.item.itemID == "journal")
        {
            DelusionStats.Instance.characterStats.playerHasInvJournal = true;
        }

        if (itemInstance.item.isStackable) //if it's a stackable, check for existing stackables
        {
            for (int i = 0; i < inventoryData.inventoryDataList.Count; i++) //for every item in our inventory...
            {
                if (CheckItemMatchesIDAndRarity (inventoryData.inventoryDataList[i], itemInstance)) //if the IDs and rarities match.... (this way it'll still kind of work without calculating item data, but will also work when it's calculated too)
                {
                    // A stack already at the cap refuses the whole store and shows a note, so
                    // nothing is added and a shop purchase is not charged.
                    if (inventoryData.inventoryDataList[i].amount >= inventoryItemCap)
                    {
						Debug.Log("inventoryData.inventoryDataList[i].amount: " + inventoryData.inventoryDataList[i].amount + " is more than inventoryItemCap : " + inventoryItemCap);
                        DelusionNote.Instance.StartNewNote(null, DelusionTextFiles.Instance.GetText("NOTE_CANT_STORE"), false);
                        return false;
                    }

                    // An amount that goes past the cap is still accepted but trimmed by the clamp
                    // below. With a cap of 999, holding 990 and adding 20 gives 999, and the extra
                    // 11 are lost.
                    if (potentialAmount + inventoryData.inventoryDataList[i].amount > inventoryItemCap)
                    {
                        //this means the item amount that's trying to be added pushes the current amount WAY past the limit
                        Debug.LogWarning(itemInstance.ReturnItemName() + " was over the item cap limit; some of its amount was trimmed.");
                    }

                    // ForcePopup opens the item tooltip, NoNote stays silent, and every other mode
                    // shows a gained note.
                    if (itemPopupMode == ItemPopupMode.ForcePopup)
                    {
                        ShowItemTooltip(itemInstance);
                    }
                    else if(itemPopupMode == ItemPopupMode.NoNote)
                    {
                        //no note
                    }
                    else
                    {
                        string noteString = DelusionTextFiles.Instance.GetText ("NOTE_GAINED") + " " + itemInstance.ReturnItemName();
                        DelusionNote.Instance.StartNewNote (itemInstance.ReturnItemSprite(), noteString);
                    }

					inventoryData.inventoryDataList[i].amount += potentialAmount;
                    inventoryData.inventoryDataList[i].amount = Mathf.Clamp(inventoryData.inventoryDataList[i].amount, 0, inventoryItemCap);

                    // The fact is written from the merged list entry, so it records the new total
                    // and not the incoming amount.
                    ChangeItemFact(inventoryData.inventoryDataList[i], true, true);
                    DelusionEquipment.Instance.RefreshEquipment();
                    return true;
                }
            }
        }
        //if we're not a stackable OR a stackable of that item doesn't exist,
        //it's not a stackable or it is a stackable but doesn't exist in our inventory list
        //basically, here's where we add a stackable to the list if if doesn't exist yet.
        AddItem(itemInstance, itemPopupMode);
        // Must stay after AddItem, which decides between a note and the tooltip by whether a fact
        // for this ID existed before this store.
        ChangeItemFact(itemInstance, true, itemInstance.item.isStackable);
        DelusionEquipment.Instance.RefreshEquipment();
        CheckInventoryForAchievements();
        // Skipped in debug mode, or when the caller passes saveAfter as false.
        if(!DelusionManager.Instance.debugMode & saveAfter)
        {
            DelusionSave.Instance.Save();
        }

        return true;
    }

    /// <summary>
    /// Two entries match when their item IDs are equal and, only if the listed item has rarity,
    /// their rarities are equal too; an item without rarity matches any rarity of the same ID.
    /// </summary>
    public bool CheckItemMatchesIDAndRarity(ItemInstance itemFromList, ItemInstance newItemToStore)
    {
        bool itemMatch = false;
        bool itemIDMatch = false;
        bool itemRarityMatch = false;

        if (itemFromList.item.itemID == newItemToStore.item.itemID)
        { itemIDMatch = true; }

        if (!itemFromList.item.hasRarity)
        { itemRarityMatch = true; }
        else if (itemFromList.rarity == newItemToStore.rarity)
        { itemRarityMatch = true; }

        if (itemIDMatch && itemRarityMatch)
        { itemMatch = true; }

        return itemMatch;
    }

    /// <summary>
    /// Checks if the item with that ID and rarity is in our inventory. Does not do anything else.
    /// </summary>
    public bool CheckItemInInventory (string itemID, ItemRarity rarity, bool rarityMatters)
    {
        // Only checks whether the item is present. When rarityMatters is false, the first entry
        // with the ID counts whatever its rarity.
        ItemInstance itemToUpgrade = null;
        if (rarityMatters)
        { itemToUpgrade = GetItemFromInventory (itemID, rarity);}
        else
        { itemToUpgrade = GetItemFromInvAnyRarity(itemID); }

        if (itemToUpgrade == null) //if the item doesn't exist, we can stop here.
        { return false; }
        return true;
    }

    public ItemInstance GetItemFromInventory (string itemID, ItemRarity rarity)
    {
        return GetItemFromInv (itemID, rarity, true);
    }

    public ItemInstance GetItemFromInvAnyRarity (string itemID)
    {
        // The rarity argument has no effect here, because rarityMatters is false.
        return GetItemFromInv (itemID, ItemRarity.Poor, false);
    }

    /// <summary>
    /// Finds the first entry that matches the ID (and the rarity, if asked) and takes amtToRemove
    /// from it through RemoveItem; returns false when no entry is found.
    /// </summary>
    public bool RemoveItemByID (string itemID, ItemRarity rarity, bool rarityMatters, int amtToRemove, bool hasNote)
    {
        ItemInstance itemToUpgrade = GetItemFromInv (itemID, rarity, rarityMatters);
        //check to see if the item exists
        if (itemToUpgrade == null) //if we dont have it, let's return early
        { return false; }

        else return RemoveItem (itemToUpgrade, amtToRemove, hasNote);
    }

    /// <summary>
    /// Returns the first entry in list order that qualifies, or null. An ID match always qualifies
    /// when rarity does not matter or when the item has no rarity; otherwise its rarity must equal
    /// the argument.
    /// </summary>
    ItemInstance GetItemFromInv (string itemID, ItemRarity rarity, bool rarityMatters)
    {
        for (int i = 0; i < inventoryData.inventoryDataList.Count; i++)
        {
            if (rarityMatters == false & inventoryData.inventoryDataList[i].item.itemID == itemID)
            { return inventoryData.inventoryDataList[i]; }

            if (inventoryData.inventoryDataList[i].item.itemID == itemID && !inventoryData.inventoryDataList[i].item.hasRarity )
            { return inventoryData.inventoryDataList[i]; }

            else if (rarityMatters && inventoryData.inventoryDataList[i].item.itemID == itemID && inventoryData.inventoryDataList[i].rarity == rarity)
            { return inventoryData.inventoryDataList[i]; }
        }
        return null;
    }

    public void RefreshAllItemsFromDatabase ()
    {
        // Recalculates every stored instance from its item data through CalculateItemInstance.
        foreach (ItemInstance itemInst in inventoryData.inventoryDataList)
        {
            itemInst.CalculateItemInstance();
        }
    }

    /// <summary>
    /// Builds a new instance from the database entry for itemID; it is not in the inventory until
    /// it is passed to StoreItem.
    /// </summary>
    public ItemInstance CreateItem (string itemID, ItemRarity quality, int amount = 1)
    {
        Item newItem = DelusionItemDatabase.Instance.GetItem (itemID);
        Debug.Log ("newItem = " + newItem.itemID);
        return new ItemInstance (newItem, quality, amount);
    }

    /// <summary>
    /// Appends the instance itself, without merging, and then tells the player. ForceNote, or a
    /// fact already existing for the instance ID, gives a short note; otherwise the item tooltip
    /// opens; NoNote suppresses both.
    /// </summary>
    private void AddItem (ItemInstance itemInstance, ItemPopupMode itemPopupMode)
    {
        inventoryData.inventoryDataList.Add (itemInstance);

		int fact;
		bool hasFact = DelusionSave.Instance.Facts.GetFact(itemInstance.itemInstanceID, out fact);

        // StoreItem writes the fact only after this call returns, so hasFact means this ID was
        // held or counted before this store.
        if (itemPopupMode == ItemPopupMode.ForceNote || hasFact)
        {
            string noteString = DelusionTextFiles.Instance.GetText ("NOTE_ITEM_GAINED") + " " + itemInstance.ReturnItemName();
            if (itemPopupMode != ItemPopupMode.NoNote)
            {
                DelusionNote.Instance.StartNewNote (itemInstance.ReturnItemSprite(), noteString);
            }
        }
        else if (itemPopupMode != ItemPopupMode.NoNote)
        {   
            ShowItemTooltip (itemInstance);
        }
        Debug.Log ("[INVENTORY] Added item to inventory: " + itemInstance.ReturnItemName() + " , rarity: " + itemInstance.rarity);
    }

    /// <summary>
    /// Removes by reference, not by ID: only that exact instance in the list is affected. Equipped
    /// items are unequipped first. Stackables lose amountToRemove and leave the list when used up;
    /// non-stackables are taken out whole. Equipment is refreshed even when nothing matched, and
    /// the note appears only on success and when hasNote is true.
    /// </summary>
    public bool RemoveItem (ItemInstance itemInstance, int amountToRemove = 1, bool hasNote = true)
    {
        bool itemRemoved = false;

        // Walks backwards so that removing entry i does not shift entries that still have to be
        // checked.
        for (int i = inventoryData.inventoryDataList.Count - 1; i >= 0; i--)
        {
            if (inventoryData.inventoryDataList[i] == itemInstance)
            {
                if (itemInstance.isEquipped) //if we're getting rid of an equpped item, always call the OnUnequip()!
                { itemInstance.OnUnequip(); }

                if (itemInstance.item.isStackable)
                {
                    // DepleteStackableItem returns true when the stack survives, and then the fact
                    // is written from the remaining list entry. On false the entry has been
                    // removed, so the fact comes from the passed instance, whose amount has
                    // already been reduced.
                    if (DepleteStackableItem (inventoryData.inventoryDataList[i], amountToRemove) == true)
                    {
                        ChangeItemFact (inventoryData.inventoryDataList[i], false, true);
                    }
                    else
                    {
                        ChangeItemFact(itemInstance, false, true);
                    }
                }
                else
                {
                    inventoryData.inventoryDataList.Remove (inventoryData.inventoryDataList[i]);
                    ChangeItemFact (itemInstance, false, false);
                }
                itemRemoved = true;

                Debug.Log ("[INVENTORY] Removed item from inventory: " + itemInstance.ReturnItemName() + " , rarity: " + itemInstance.rarity);
            }
        }
        DelusionEquipment.Instance.RefreshEquipment();

        if (itemRemoved && hasNote)
        {
            string noteString = DelusionTextFiles.Instance.GetText ("NOTE_ITEM_REMOVED") + " " + itemInstance.ReturnItemName();
            DelusionNote.Instance.StartNewNote (itemInstance.ReturnItemSprite(), noteString);
        }
        return itemRemoved;
    }

    /// <summary>
    /// Lowers a stored stack by amount and removes it from the list when
    /// ReduceAmount_TrueIfDepleted reports it as used up. Returns false only when the entry was
    /// removed; a non-stackable returns true with nothing changed.
    /// </summary>
    public bool DepleteStackableItem (ItemInstance stackable, int amount)
    {
        if (stackable.item.isStackable)
        {
            // Find compares references, so this is the same instance that was passed in; when
            // called from RemoveItem it is known to be in the list.
            ItemInstance itemInstTemp = inventoryData.inventoryDataList.Find(myItemInst => myItemInst == stackable);
            if (itemInstTemp.ReduceAmount_TrueIfDepleted (amount) )
            {
                inventoryData.inventoryDataList.Remove(itemInstTemp);
                DelusionInventory.Instance.inventoryData.inventoryDataList.TrimExcess();
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Adds goods the player sold to the current shop list. A stackable with a matching ID and
    /// rarity grows by amountToAdd, clamped to the cap. Anything else is added as a CloneItem
    /// result with soldToShop set and amountToAdd as its amount.
    /// </summary>
    public void StoreItemInShop (ItemInstance itemInstance, int amountToAdd)
    {
        itemInstance.CalculateItemInstance ();

        if (itemInstance.item.isStackable) //if it's a stackable, go through every item in the current shop and search for a match
        {
            for (int i = 0; i < actualShopList.Count; i++)
            {
                if (CheckItemMatchesIDAndRarity (actualShopList[i], itemInstance))
                {
                    actualShopList[i].amount += amountToAdd;
                    actualShopList[i].amount = Mathf.Clamp (actualShopList[i].amount, 0, inventoryItemCap);
                    return;
                }
            }
        }
        ItemInstance newItem = itemInstance.CloneItem ();
        newItem.soldToShop = true;
        newItem.amount = amountToAdd;
        actualShopList.Add (newItem);
    }

    /// <summary>
    /// Matches by reference, like RemoveItem. Stackables are reduced, and dropped when used up, by
    /// DepleteShopStackable; others are removed outright. Returns whether the instance was found.
    /// </summary>
    public bool RemoveItemFromShop (ItemInstance itemInstance, int amountToRemove)
    {
        bool itemRemoved = false;

        for (int i = actualShopList.Count - 1; i >= 0; i--)
        {
            if (actualShopList[i] == itemInstance)
            {
                if (itemInstance.item.isStackable)
                {
                    DepleteShopStackable (itemInstance, amountToRemove);
                }
                else
                {
                    actualShopList.Remove (actualShopList[i]);
                }
                itemRemoved = true;
            }
        }

        return itemRemoved;
    }


    public void DepleteShopStackable (ItemInstance stackable, int amount)
    {
        if (stackable.item.isStackable)
        {
            // The false argument is passed through to ReduceAmount_TrueIfDepleted; only a used-up
            // stack leaves the shop list.
            if (stackable.ReduceAmount_TrueIfDepleted (amount, false) )
            {
                actualShopList.Remove (stackable);
                actualShopList.TrimExcess();
            }
        }
    }
    #endregion

    /// <summary>
    /// Rebuilds the current inventory tab, opens the item view and shows the tooltip, then shows it
    /// again one frame later through DelayedItemRefresh.
    /// </summary>
    private void ShowItemTooltip (ItemInstance itemInstance)
    {
        SwitchInventoryCategory (activeInvCat, false);

        DelusionGUI.Instance.ActivateItem ();
        infoContextual.ShowTooltip (itemInstance);

        StartCoroutine(DelayedItemRefresh(itemInstance));
    }

    IEnumerator DelayedItemRefresh (ItemInstance itemInt)
    {
        // Waits one frame before repeating ShowTooltip.
        yield return 0;
        infoContextual.ShowTooltip (itemInt);
    }


    #region International Paging Methods
    /// <summary>
    /// Moves down one row when rows exist below the visible ones. Example with the 4-column grid:
    /// 13 items make 4 rows; at top row 1 the bottom row is 3, so the view moves to rows 2 to 4.
    /// Quest mode checks the task list instead and returns before the scroll sound plays.
    /// </summary>
    public void ScrollDownList ()
    {
        if (scrollDownPossible == false || scrollDelay == true) { return; }

        int bottomRow = currentTopRow + inventoryRows - 1; //-1 here because I'm offsetting the index either way don't want to have both and have an extra extra
        // Task rows are counted with the current column count, which CalculateQuestRange has set
        // to 1, so each task is one row.
        if (activeSelectionMode == SelectionMode.Quests && CalculateTotalQuestRows (currentTaskList) > bottomRow)
        {
            currentTopRow += 1;
            CalculateQuestRange (currentTaskList);
            RefreshQuests();
            return;
        }

        if (CalculateTotalRows (currentlyUsedList) > bottomRow)
        {
            currentTopRow += 1;
            RefreshInventory ();
        }
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.invScroll);
    }

    /// <summary>
    /// Moves up one row but never above row 1. In quest mode it repages the tasks and returns
    /// before the scroll sound.
    /// </summary>
    public void ScrollUpList ()
    {
        if (scrollUpPossible == false || scrollDelay == true) { return; }

        if (currentTopRow - 1 < 1)
        { return; }

        currentTopRow -= 1;

        if (activeSelectionMode == SelectionMode.Quests)
        {
            CalculateQuestRange (currentTaskList);
            RefreshQuests();
            return;
        }

        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.invScroll);
        RefreshInventory ();
    }
    #endregion


    #region Upgrades

    /// <summary>
    /// Opens the rarity picker for itemInst: mode, grid and selection are set, and the list is
    /// filled with one clone per reachable rarity. PopulateCraftingList runs first, and its list is
    /// then replaced by PopulateInventoryListGeneric, so the picker ends up showing only the
    /// upgrade options.
    /// </summary>
    public void StartUpgradeSelection (ItemInstance itemInst)
    {
        itemToUpgrade = itemInst;
		Debug.Log ("[[1]START UPGRADE SELECTION.");
        activeSelectionMode = SelectionMode.UpgradeSelect;
        invCategoryTabsParent.SetActive (false);
        EnableGrid (GridType.smallGrid);
        PopulateCraftingList (CraftType.Craft);
        PopulateInventoryListGeneric (PossibleUpgradeList (itemToUpgrade));
        EventSystem.current.SetSelectedGameObject (firstSelectedSmallGrid);
    }

    /// <summary>
    /// Stores the chosen rarity clone; the upgrade confirm panel then leads to
    /// FinishUpgradeSelection.
    /// </summary>
    internal void UpgradeSelect (ItemInstance itemInst)
    {
        Debug.Log ("UPGRADE SELECT");
        tempUpgradedItem = itemInst;
        DelusionMenu.Instance.ActivateConfirmScreen (new ConfirmPanel_Upgrade());
    }

    /// <summary>
    /// Applies the upgrade. It removes the materials the chosen clone reports, copies that clone's
    /// rarity onto itemToUpgrade, and, when the item is worn, unequips and re-equips it so OnEquip
    /// runs with the new rarity.
    /// </summary>
    public void FinishUpgradeSelection ()
    {
        DelusionPlayerWeapons.Instance.InstantHolster ();
        ItemUpgradeMats upgradeMat = tempUpgradedItem.ReturnUpgradeMatsNeeded();
        // When the material result reports no item, nothing is removed and the rarity stays as it
        // was.
        if (upgradeMat.noItem)
        {
            Debug.Log ("[NULL ITEM]");
            return;
        }

        int i = inventoryData.inventoryDataList.Count;
        // Every entry with the material's ID and rarity that holds at least the needed amount
        // loses that amount, with no note (hasNote is false).
        while (i-- > 0) //use a while loop since we're removing stuff
        {
            if (inventoryData.inventoryDataList[i].item.itemID == upgradeMat.itemID && inventoryData.inventoryDataList[i].rarity == upgradeMat.rarity && inventoryData.inventoryDataList[i].amount >= upgradeMat.amount)
            {
                RemoveItem (inventoryData.inventoryDataList[i], upgradeMat.amount, false);
            }
        }

        itemToUpgrade.rarity = tempUpgradedItem.rarity;
        DelusionManager.instance.CheckUpgradeIsAchievement(itemToUpgrade);

        if (itemToUpgrade.isEquipped)
        {
            itemToUpgrade.OnUnequip();
            itemToUpgrade.OnEquip();
        }

        invCategoryTabsParent.SetActive(true);
        ShowItemTooltip(itemToUpgrade);
        DelusionEquipment.Instance.RefreshEquipment();
    }

    /// <summary>
    /// Builds one clone of upgradeItem per rarity tier, in the fixed order Common, Fine, Emberian,
    /// Shroomweave, Clockwork, Void, as reported by CalculatePossibleUpgrades. Possible tiers give
    /// plain clones; NotEnoughMats tiers give clones with notEnoughUpgradeMats set, which
    /// FillInventoryDisplay turns into slots that cannot be picked; any other result adds nothing.
    /// An item without rarity gives an empty list.
    /// </summary>
    public List<ItemInstance> PossibleUpgradeList (ItemInstance upgradeItem)
    {
        Debug.Log ("[[5]POSSIBLE UPGRADE LIST:]");
        List<ItemInstance> possibleItemList = new List<ItemInstance>();

        if (!upgradeItem.item.hasRarity) { return possibleItemList; } //if the item doesn't have a rarity, return.

        

        CraftingUpgrades possibleUpgrades = upgradeItem.CalculatePossibleUpgrades ();

        if (possibleUpgrades.commonPossible == CraftPossible.Possible) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Common)); }
        else if (possibleUpgrades.commonPossible == CraftPossible.NotEnoughMats) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Common, true)); }

        if (possibleUpgrades.finePossible == CraftPossible.Possible) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Fine)); }
        else if (possibleUpgrades.finePossible == CraftPossible.NotEnoughMats) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Fine, true)); }

        if (possibleUpgrades.emberianPossible == CraftPossible.Possible) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Emberian)); }
        else if (possibleUpgrades.emberianPossible == CraftPossible.NotEnoughMats) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Emberian, true)); }

        if (possibleUpgrades.shroomPossible == CraftPossible.Possible) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Shroomweave)); }
        else if (possibleUpgrades.shroomPossible == CraftPossible.NotEnoughMats) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Shroomweave, true)); }

        if (possibleUpgrades.clockPossible == CraftPossible.Possible) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Clockwork)); }
        else if (possibleUpgrades.clockPossible == CraftPossible.NotEnoughMats) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Clockwork, true)); }

        if (possibleUpgrades.voidPossible == CraftPossible.Possible) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Void)); }
        else if (possibleUpgrades.voidPossible == CraftPossible.NotEnoughMats) { possibleItemList.Add (CloneAndUpgradeDummy (upgradeItem, ItemRarity.Void, true)); }

        Debug.Log ("[[5]POSSIBLE UPGRADE LIST LENGTH:]" + possibleItemList.Count);
        return possibleItemList;
    }

    ItemInstance CloneAndUpgradeDummy (ItemInstance oldItem, ItemRarity newRarity)
    {
        ItemInstance newItem = oldItem.CloneItem();
        newItem.rarity = newRarity;
        return newItem;
    }

    /// <summary>
    /// Same as the two-argument overload, but also stores the materials flag on the clone.
    /// </summary>
    ItemInstance CloneAndUpgradeDummy (ItemInstance oldItem, ItemRarity newRarity, bool notEnoughMats)
    {
        ItemInstance newItem = oldItem.CloneItem();
        Debug.Log ("Item upgrade possible, but not enough mats.");
        newItem.rarity = newRarity;
        newItem.notEnoughUpgradeMats = notEnoughMats;
        return newItem;
    }

    #endregion

    #region Equipment Methods
    /// <summary>
    /// Opens the part picker for one airship slot. Mode and slot are stored before
    /// ChangeItemCategorySpecific, which reads the mode, and the list is narrowed to airship parts
    /// of the slot's sub category. A slot not handled by the switch leaves currentlyUsedList as it
    /// was.
    /// </summary>
    internal void StartAirshipPartSelection(AirshipUpgradeSystem.AirshipPartSlot slot)
    {
        activeSelectionMode = SelectionMode.AirshipEquipSelect;
        airshipSlotToFill = slot;
        invCategoryTabsParent.SetActive(false);
        currentTopRow = 1;
        EnableGrid(GridType.largeGrid);

        switch (slot)
        {
            case AirshipUpgradeSystem.AirshipPartSlot.Hull:
                ChangeItemCategorySpecific(ActiveInventoryCategory.airshipParts, SubItemCategory.Hull);
                break;
            case AirshipUpgradeSystem.AirshipPartSlot.Sails:
                ChangeItemCategorySpecific(ActiveInventoryCategory.airshipParts, SubItemCategory.Sails);
                break;
            case AirshipUpgradeSystem.AirshipPartSlot.Cabin:
                ChangeItemCategorySpecific(ActiveInventoryCategory.airshipParts, SubItemCategory.Cabin);
                break;
            default:
                break;
        }
        DelusionCharPanels.Instance.ActivateEquipmentSelect();
        RefreshInventory();
        EventSystem.current.SetSelectedGameObject(firstSelected);
    }

    /// <summary>
    /// Hands the chosen part and the stored slot to AirshipUpgradeSystem, then goes back to the
    /// airship screen.
    /// </summary>
    internal void FinishAirshipPartSelection(ItemInstance itemInst)
    {
        AirshipUpgradeSystem.Instance.SelectItem(itemInst, airshipSlotToFill);
        ReturnToAirshipScreen();
        DelusionCharPanels.Instance.subcatBotParent.SetActive(true);
        DelusionEquipment.Instance.RefreshEquipment();
    }

    internal void ReturnToAirshipScreen()
    {
        activeSelectionMode = SelectionMode.AirshipRoot;
        airshipSlotToFill = AirshipUpgradeSystem.AirshipPartSlot.Hull;
        DelusionCharPanels.Instance.ActivateAirship();
    }

    /// <summary>
    /// Same flow as the equipment picker, limited to useables of sub category Useable. Because the
    /// mode is set to AlchemySelect first, ChangeItemCategorySpecific also drops anything not
    /// marked as an alchemy ingredient.
    /// </summary>
    internal void StartAlchemySelection(AlchemySlot alchemySlot)
    {
        activeSelectionMode = SelectionMode.AlchemySelect;
        alchemySlotToFill = alchemySlot;
        invCategoryTabsParent.SetActive(false);
        currentTopRow = 1;
        EnableGrid(GridType.largeGrid);       
        ChangeItemCategorySpecific(ActiveInventoryCategory.useables, SubItemCategory.Useable);
        DelusionCharPanels.Instance.ActivateEquipmentSelect();
        RefreshInventory();
        EventSystem.current.SetSelectedGameObject(firstSelected);
    }

    internal void FinishAlchemySelection (ItemInstance itemInst)
    {
        DelusionAlchemy.Instance.SelectAlchemyItem (itemInst, alchemySlotToFill);
        ReturnToAlchemyScreen();
        DelusionCharPanels.Instance.subcatBotParent.SetActive(true);
        DelusionEquipment.Instance.RefreshEquipment();
    }

    /// <summary>
    /// Opens the equipment picker for equipSlot on the large grid at row 1. The mode must already
    /// be EquipmentSelect when ChangeItemCategorySpecific runs, so that useables without
    /// usableEquip are filtered out.
    /// </summary>
    public void StartEquipmentSelection (EquippedSlot equipSlot, ActiveInventoryCategory newCategory, SubItemCategory subItemCategory)
    {
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.equipSlot);
        activeSelectionMode = SelectionMode.EquipmentSelect;
        equipmentSlotToFill = equipSlot;
        invCategoryTabsParent.SetActive (false);
        currentTopRow = 1;
        EnableGrid(GridType.largeGrid);
        ChangeItemCategorySpecific (newCategory, subItemCategory);
        DelusionCharPanels.Instance.ActivateEquipmentSelect();
        RefreshInventory();
        EventSystem.current.SetSelectedGameObject (firstSelected);
    }

    /// <summary>
    /// Equips the chosen item into the stored slot and returns to the equipment screen. If the
    /// drawn weapon comes from that same slot, it is holstered before the slot's contents change.
    /// </summary>
    public void FinishEquipmentSelection (ItemInstance itemInst)
    {
        //first, let's check if the weapon we're going to replace is currently equipped
        if (DelusionPlayerWeapons.Instance.currentWeapon != null) //if you don't have a currentWeapon, it's null
        {
            if (DelusionPlayerWeapons.Instance.currentWeapon.equippedSlot == equipmentSlotToFill)
            {
                DelusionPlayerWeapons.Instance.InstantHolster ();
            }
        }


        Debug.Log ("Equipping " + itemInst.ReturnItemName() + " in slot " + equipmentSlotToFill);
        DelusionEquipment.Instance.EquipItem (itemInst, equipmentSlotToFill);
        ReturnToEquipmentScreen();
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.equipSelect);
        DelusionCharPanels.Instance.subcatBotParent.SetActive(true);
    }

    /// <summary>
    /// Resets the mode and the stored slot, so the next equipment pick starts from a clean state.
    /// </summary>
    public void ReturnToEquipmentScreen ()
    {
        activeSelectionMode = SelectionMode.defaultInventory;
        equipmentSlotToFill = EquippedSlot.None;
        DelusionCharPanels.Instance.ActivateEquipment();
    }

    public void ReturnToAlchemyScreen()
    {
        activeSelectionMode = SelectionMode.AlchemyRoot;
        alchemySlotToFill = AlchemySlot.ItemA;
        DelusionCharPanels.Instance.ActivateAlchemy(false);
    }
    #endregion

    #region Crafting Methods
    public CraftType lastUsedCraftMode = CraftType.Craft;

    /// <summary>
    /// Reopens whichever of crafting or weaving was used last.
    /// </summary>
    public void ReturnToCraftingScreen()
    {
        activeSelectionMode = SelectionMode.CraftingRoot;
        if (lastUsedCraftMode == CraftType.Craft)
        { StartCraft(); }
        else
        { StartWeave(); }
    }

    /// <summary>
    /// Shows the category tabs and the item panel; each display screen below calls it.
    /// </summary>
    private void DisplayEssentials ()
    {
        invCategoryTabsParent.SetActive (true);
        DelusionCharPanels.Instance.itemPanel.SetActive (true);
    }

    #endregion

    #region Display Methods
    /// <summary>
    /// Start Inventory Display and refresh the inventory - this function is called from the RootMenuActivator before the displays are enabled
    /// </summary>
    public void StartInventoryDisplay ()
    {
        // Rebuilds the tab that was active last time, so the inventory reopens on the same
        // category at row 1.
        activeSelectionMode = SelectionMode.defaultInventory;
        EnableGrid(GridType.largeGrid);
        DisplayEssentials ();
        SwitchInventoryCategory (activeInvCat, false);
        EventSystem.current.SetSelectedGameObject(firstSelected);
        coinsPanel.SetActive (true);
    }

    /// <summary>
    /// Records Craft for ReturnToCraftingScreen, then lists equipment that can be crafted; the coin
    /// panel is hidden on this screen.
    /// </summary>
    internal void StartCraft ()
    {
        lastUsedCraftMode = CraftType.Craft;
        EnableGrid(GridType.largeGrid);
        DisplayEssentials();
        activeSelectionMode = SelectionMode.CraftingRoot;
        PopulateCraftingList (CraftType.Craft);
        EventSystem.current.SetSelectedGameObject(firstSelected);
        coinsPanel.SetActive(false);
    }

    internal void StartWeave ()
    {
        lastUsedCraftMode = CraftType.Weave;
        EnableGrid (GridType.largeGrid);
        DisplayEssentials();
        activeSelectionMode = SelectionMode.CraftingRoot;
        PopulateCraftingList (CraftType.Weave);
        EventSystem.current.SetSelectedGameObject(firstSelected);
        coinsPanel.SetActive(false);
    }

    /// <summary>
    /// Sets up a shop visit. It recalculates each stock item, stores the sell categories, and keeps
    /// the caller's list itself as actualShopList, so later buys and sales change that list. Barter
    /// values come from the lists last given to SetBarterValues, so that call must happen first for
    /// this shop; they are applied before the display copy is taken.
    /// </summary>
    public void StartShop (List<ItemInstance> itemList, SellCategory[] sellCategories)
    {
        foreach (ItemInstance itemInst in itemList)
        {
            itemInst.CalculateItemInstance();
        }
        activeSellCategories = sellCategories;
        
        actualShopList = itemList;
        duplicateShopList.Clear();

        CaluclateBarterPrices (itemList);

        duplicateShopList.AddRange (itemList);

        BuyDisplay ();
    }

    /// <summary>
    /// Opens the sell tab at row 1.
    /// </summary>
    private void SellDisplay ()
    {
        currentTopRow = 1;
        SellDisplayEssentials();
    }

    /// <summary>
    /// Recopies the shop stock into the display copy after a sale, then rebuilds the sell list from
    /// the inventory.
    /// </summary>
    private void RefreshSell ()
    {
        duplicateShopList.Clear();
        duplicateShopList.AddRange (actualShopList);
        SellDisplayEssentials();
    }

    /// <summary>
    /// The sell list comes from the inventory through SwitchInventoryCategory with isSelling true,
    /// filtered by the shop's sell categories.
    /// </summary>
    private void SellDisplayEssentials ()
    {
        EnableGrid (GridType.smallGrid);
        DisplayEssentials();
        activeSelectionMode = SelectionMode.Sell;

        SwitchInventoryCategory (activeInvCat, true);

        EventSystem.current.SetSelectedGameObject (firstSelectedSmallGrid);
        coinsPanel.SetActive(true);
    }

    private void BuyDisplay ()
    {
        currentTopRow = 1;
        BuyDisplayEssentials();
    }

    ///refreshes the buy menu but doesn't reset the current top row
    private void RefreshBuy ()
    {
        duplicateShopList.Clear(); //clears the dupe list; dupe list is the list that's actually being displayed on the screen
        duplicateShopList.AddRange (actualShopList); //adds all list
        BuyDisplayEssentials();
    }

    /// <summary>
    /// Pages duplicateShopList in the one-column grid. Unlike BuyDisplay it keeps currentTopRow,
    /// which CalculateCurrentRange resets to 1 only when the row is now past the end.
    /// </summary>
    void BuyDisplayEssentials()
    {
        EnableGrid (GridType.smallGrid);
        DisplayEssentials();
        activeSelectionMode = SelectionMode.Buy;
        PopulateBuyList (duplicateShopList);
        EventSystem.current.SetSelectedGameObject (firstSelectedSmallGrid);
        coinsPanel.SetActive(true);
    }

    /// <summary>
    /// Exactly one grid object stays active, and gridType records which one; CalculateCurrentRange
    /// and FillInventoryDisplay read it, so this must run before a list is populated.
    /// </summary>
    private void EnableGrid (GridType newGridType)
    {
        inventoryGridOfTwelve.SetActive (false);
        inventoryGridOfThree.SetActive (false);

        if (newGridType == GridType.smallGrid)
        {
            inventoryGridOfThree.SetActive (true);
            gridType = GridType.smallGrid;
        }
        else
        {
            inventoryGridOfTwelve.SetActive (true);
            gridType = GridType.largeGrid;
        }
    }
    #endregion

    #region Category Population

    /// <summary>
    /// Empties the working lists and drops entries without an item before a new list is built.
    /// currentlyUsedList is an alias, so clearing it empties whichever list it last pointed at,
    /// such as subCategoryItemList after a picker.
    /// </summary>
    void SwitchCategoryEssentials ()
    {
        currentlyUsedList.Clear();
        categoryItemList.Clear();
        RemoveNullItemsFromLists ();
    }

    /// <summary>
    /// Copies the given list into categoryItemList and sorts the copy, so the order of the shop's
    /// own lists is left alone.
    /// </summary>
    private void PopulateBuyList (List<ItemInstance> buyList)
    {
        SwitchCategoryEssentials();
        categoryItemList.AddRange (buyList);
        categoryItemList.Sort ();
        currentlyUsedList = categoryItemList;
        RefreshInventory ();
    }

    /// <summary>
    /// Lists equipment with at least one possible upgrade, then keeps only items whose craft type
    /// suits the mode: Craft also accepts CraftArmour, while Weave accepts only Weave. Starts at
    /// row 1 and refreshes the grid.
    /// </summary>
    public void PopulateCraftingList(CraftType craftType)
    {
        currentTopRow = 1;
        SwitchCategoryEssentials ();
        // FindAll returns a new list, so the removals below do not touch the inventory.
        categoryItemList = inventoryData.inventoryDataList.FindAll (myItemInst => myItemInst.item.itemCategory == ItemCategory.EQUIPMENT); //basically: put all insts into the category list if the inst's item is of a certain category


        int i = categoryItemList.Count;
        while (i-- > 0)
        {
            if (!categoryItemList[i].CheckIfAnyUpgradesPossible())
            {
                categoryItemList.Remove (categoryItemList[i]);
            }
        }

        if (craftType == CraftType.Craft)
        {
            int j = categoryItemList.Count;
            while (j-- > 0) //use a while loop since we're removing stuff; IF statement needs to be inside of while loop!!
            {
                if (categoryItemList[j].CalculateCraftType() != CraftType.Craft && categoryItemList[j].CalculateCraftType() != CraftType.CraftArmour) //if the selected crafttype isn't what we want...
                {
                    categoryItemList.Remove (categoryItemList[j]);
                }
            }
        }
        else
        {
            int j = categoryItemList.Count;
            while (j-- > 0) //use a while loop since we're removing stuff; IF statement needs to be inside of while loop!!
            {
                if (categoryItemList[j].CalculateCraftType() != CraftType.Weave) //if the selected crafttype isn't what we want...
                {
                    categoryItemList.Remove(categoryItemList[j]);
                }
            }
        }

        categoryItemList.TrimExcess ();
        categoryItemList.Sort ();
        currentlyUsedList = categoryItemList;
        RefreshInventory ();
    }

    /// <summary>
    /// Pages the caller's list directly; it is sorted in place, so the caller sees the new order.
    /// </summary>
    private void PopulateInventoryListGeneric (List<ItemInstance> listToUse)
    {
        currentTopRow = 1;
        SwitchCategoryEssentials ();
        categoryItemList = listToUse;

        categoryItemList.TrimExcess ();
        categoryItemList.Sort ();
        currentlyUsedList = categoryItemList;
        foreach (ItemInstance itemInst in categoryItemList)
        {
            Debug.Log ("[BROKEN ARMOUR BUG]: " + itemInst.item.itemID);
        }
        RefreshInventory ();
    }

    /// <summary>
    /// Builds categoryItemList for a tab. When not selling, it is a new list of entries in the
    /// tab's item category. When selling, it holds each inventory entry that is sellable and whose
    /// sell category is in activeSellCategories, with barter values applied; with no sell
    /// categories set the list stays empty. In both cases stackables with an amount below 1 are
    /// dropped, and the list is sorted and shown from row 1.
    /// </summary>
    public void SwitchInventoryCategory (ActiveInventoryCategory newCategory, bool isSelling)
    {
        currentTopRow = 1;
        SwitchCategoryEssentials ();

        //first of all, if we're NOT selling...
        if (!isSelling)
        {
            switch (newCategory) //storing base item lists
            {
                case ActiveInventoryCategory.equipment:
                    categoryItemList = inventoryData.inventoryDataList.FindAll (myItemInst => myItemInst.item.itemCategory == ItemCategory.EQUIPMENT); //basically: put all insts into the category list if the inst's item is of a certain category
                    break;
                case ActiveInventoryCategory.accessories:
                    categoryItemList = inventoryData.inventoryDataList.FindAll (myItemInst => myItemInst.item.itemCategory == ItemCategory.ACCESSORY);
                    break;
                case ActiveInventoryCategory.useables:
                    categoryItemList = inventoryData.inventoryDataList.FindAll (myItemInst => myItemInst.item.itemCategory == ItemCategory.USEABLE);
                    break;
                case ActiveInventoryCategory.spells:
                    categoryItemList = inventoryData.inventoryDataList.FindAll (myItemInst => myItemInst.item.itemCategory == ItemCategory.SPELL);
                    break;
                case ActiveInventoryCategory.key:
                    categoryItemList = inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.KEY);
                    break;
                case ActiveInventoryCategory.airshipParts:
                    categoryItemList = inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.AIRSHIP);
                    break;
                default:
                    break;
            }
        }

        if (isSelling && activeSellCategories != null) //then let's handle the case in which we ARE selling...
        {
            categoryItemList.Clear(); //clear this because it might have content already
            categoryItemList.AddRange(inventoryData.inventoryDataList);
            Debug.Log ("[SELL]: categoryItemList.Count: " + categoryItemList.Count);

            for (int i = categoryItemList.Count - 1; i >= 0; i--) //we're going to sort out which items are sellable here, then which categories match the sell categories
            {
                if (categoryItemList[i].item.isSellable == false)
                {
                    categoryItemList.Remove(categoryItemList[i]);
                    continue;
                }

                if (!ItemInSellList(categoryItemList[i].item.sellCategory, activeSellCategories))
                {
                    categoryItemList.Remove(categoryItemList[i]);
                    continue;
                }
            }
            // Marks inventory entries as expensive or cheap for this shop, so sell prices use the
            // same barter lists as the stock.
            CaluclateBarterPrices(categoryItemList);
        }

        // Backward loop, so removals do not skip entries.
        for (int i = categoryItemList.Count - 1; i >= 0; i--)
        {
            if (categoryItemList[i].item.isStackable && categoryItemList[i].amount < 1)
            {
                categoryItemList.Remove (categoryItemList[i]);
            }
        }

        categoryItemList.Sort ();
        currentlyUsedList = categoryItemList;
        RefreshInventory ();
    }

    /// <summary>
    /// True when sellCat appears in the array; a null or empty array matches nothing.
    /// </summary>
    private bool ItemInSellList (SellCategory sellCat, SellCategory[] sellCatsToCheck)
    {
        if (sellCatsToCheck == null) { return false; }
        if (sellCatsToCheck.Length < 1) { return false; }

        for (int i = 0; i<sellCatsToCheck.Length; i++)
        {
            if (sellCatsToCheck [i] == sellCat)
            {
                Debug.Log ("[SELL] Sell Category Match: " + sellCat + " and " + sellCatsToCheck [i]);
                return true;
            }
        }
        return false;
    }
    #endregion

    #region GUI Filling Methods
    /// <summary>
    /// Pages currentlyUsedList: first it picks and shows the visible part, then it sets the scroll
    /// buttons. The order matters because CalculateCurrentRange sets the column count that the row
    /// count divides by.
    /// </summary>
    public void RefreshInventory ()
    {
        CalculateCurrentRange (currentlyUsedList);
        CalculatePageScrollbar (currentlyUsedList);
    }

    void SmallGridCalculate()
    {
        inventoryColumns = 1;
        inventoryRows = 3;
    }

    void LargeGridCalculate()
    {
        inventoryColumns = 4;
        inventoryRows = 3;
    }

    /// <summary>
    /// Takes up to rows x columns items starting at row currentTopRow. Example with the 4 x 3 grid
    /// and 10 items at top row 2: the start is 4 and 6 items remain, so items 4 to 9 fill 6 slots.
    /// </summary>
    private void CalculateCurrentRange (List<ItemInstance> itemList)
    {
        switch (gridType)
        {
            case GridType.smallGrid:
                SmallGridCalculate();
                break;
            case GridType.largeGrid:
                LargeGridCalculate();
                break;
            default:
                break;
        }

        if (currentTopRow < 1)
        { currentTopRow = 1; }

        // The limit is Count / columns + 1 with integer division; for example, 10 items in 4
        // columns allow top rows up to 3. It keeps startingPoint at or below Count, so numOver and
        // the GetRange length never go negative.
        if (currentTopRow > (itemList.Count / inventoryColumns) + 1) //basically find total num of rows and if we're on some topRow greater than that, just reset the topRow
        { currentTopRow = 1; }

        int length = inventoryRows * inventoryColumns;
        int startingPoint = (currentTopRow - 1) * inventoryColumns;
        int numOver = (itemList.Count - startingPoint);

        if (numOver < length) //if the num over from the newly calculate range is less than the original "length," we'll re-calculate the length
        { length = numOver;}

        currentlyShownItemsList = itemList.GetRange (startingPoint, length);

        FillInventoryDisplay (currentlyShownItemsList);
    }

    /// <summary>
    /// Writes invList into the active grid's slots in order, then blanks and hides the slots that
    /// are left over.
    /// </summary>
    void FillInventoryDisplay (List<ItemInstance> invList)
    {
        GameObject[] currentDisplaySlots;
        if (gridType == GridType.smallGrid)
        { currentDisplaySlots = smallGridDisplaySlots; }
        else
        { currentDisplaySlots = inventoryDisplaySlots; }

        int inventoryIndex = 0;
        int maxLength = currentDisplaySlots.Length;

        //determining if the list is empty or not
        if (invList.Count == 0)
        { listIsEmpty = true; }
        else
        {
            listIsEmpty = false;
        }
        //this has to be down here after listIsEmpty is reassigned
        CalculateExitButton();

        // Items beyond the slot count are not shown; the loop stops once each slot is used.
        for (int i = 0; i < invList.Count; i++)
        {
            GameObject currentSlot = currentDisplaySlots [inventoryIndex];

            SlotInventory currentSlotInventory;
            if (currentSlot.GetComponent<SlotInventory>() != null)
            { currentSlotInventory = currentSlot.GetComponent<SlotInventory>(); }
            else
            { Debug.LogError (currentDisplaySlots [inventoryIndex].name + " cannot find 'SlotInventory' or 'SlotShop' script."); break; }

            currentSlotInventory.itemInst = invList [i];

            // Upgrade options that lack materials stay visible but cannot be chosen.
            if (invList [i].notEnoughUpgradeMats)
            {
                currentSlotInventory.ItemSlotInteractible (false);
            }
            else
            {
                currentSlotInventory.ItemSlotInteractible (true);
            }

            //set each item's icon, description, and amount
            currentSlot.SetActive (true);
            currentSlot.GetComponent<Button>().interactable = true;

            // When the slot that now holds this item is the selected one, its tooltip is
            // refreshed, since the item in it may have changed.
            if (EventSystem.current.currentSelectedGameObject == currentSlot.GetComponent<Button>().gameObject)
            {
                currentSlotInventory.ShowTooltip ();
            }

            inventoryIndex += 1;

            //when we've reached the size of the displaySlotsList, let's break out of the loop -- we don't need the displaySlotsList to match the itemsToEquipList in number
            if (inventoryIndex >= maxLength)
            { break; } 
        }

        int indexForSelect = -1;

        //here, we want to fill the remainding display slots with blank sprites and blank text + deactivate the slots
        if (inventoryIndex < maxLength) //only go through the rest of the display slots if we haven't filled them all with items yet
        {
            for (; inventoryIndex < maxLength; inventoryIndex++)
            {
                GameObject currentSlot = currentDisplaySlots [inventoryIndex];

                // Remembers whether the selection sat on a slot that is about to be hidden.
                if (EventSystem.current.currentSelectedGameObject == currentSlot)
                {
                    indexForSelect = inventoryIndex;
                }

                currentSlot.transform.GetChild (0).gameObject.GetComponent<Image>().sprite = blankSprite;
                currentSlot.GetComponentInChildren<Text>().text = null;
                currentSlot.GetComponent<Button>().interactable = false;
                currentSlot.SetActive (false);

            }
        }
        //here, if the player is currently selecting on a slot that shouldn't be active (and can happen after switching) and there's items in the current display list/category
        if (indexForSelect != -1 && invList.Count > 0)
        {
            // Moves the selection to the last filled slot. For example, if slot 9 was selected and
            // only 6 items remain, slot 5 is selected and its tooltip is shown.
            int indexForList = invList.Count - 1;
            GameObject gameObjectToShow = currentDisplaySlots[indexForList];
            EventSystem.current.SetSelectedGameObject (gameObjectToShow);
            gameObjectToShow.GetComponent<SlotInventory>().ShowTooltip();
        }
    }
    #endregion

    #region Category Changing Methods
    /// <summary>
    /// Starts from the tab's full list and keeps items of the given sub category that pass the mode
    /// filter: in EquipmentSelect useables need usableEquip, and in AlchemySelect items must be
    /// alchemy ingredients. The result becomes currentlyUsedList. SwitchInventoryCategory has
    /// already paged the unfiltered tab once, so callers call RefreshInventory again to show the
    /// filtered list.
    /// </summary>
    private void ChangeItemCategorySpecific (ActiveInventoryCategory newCategory, SubItemCategory subItemCategory)
    {
        SwitchInventoryCategory (newCategory, false);

        foreach (ItemInstance itemInst in categoryItemList)
        {
            bool validItem = true;
            if (activeSelectionMode == SelectionMode.EquipmentSelect && itemInst.item.itemCategory == ItemCategory.USEABLE && !itemInst.item.usableEquip)
            {
                validItem = false;
            }

            if (activeSelectionMode == SelectionMode.AlchemySelect && !itemInst.item.isAlchemyIngredient)
            {
                validItem = false;
            }

            if (itemInst.item.subItemCategory == subItemCategory && validItem)
            {
                subCategoryItemList.Add (itemInst);
            }
        }

        currentlyUsedList = subCategoryItemList;
    }

    /// <summary>
    /// Drops inventory entries whose item is null, walking backwards so indices stay valid.
    /// </summary>
    private void RemoveNullItemsFromLists ()
    {
        bool removedItems = false;
        for (int i = inventoryData.inventoryDataList.Count - 1; i >= 0; i--)
        {
            if (inventoryData.inventoryDataList[i].item == null)
            {
                inventoryData.inventoryDataList.Remove (inventoryData.inventoryDataList[i]);
            }
            removedItems = true;
        }

        if (removedItems)
        { inventoryData.inventoryDataList.TrimExcess ();}
    }
    #endregion

    #region Public Category Methods
    /// <summary>
    /// Tab button handlers; each reopens its tab at row 1 in non-selling mode.
    /// </summary>
    public void SwitchToEquipment ()
    {
        SwitchInventoryCategory (ActiveInventoryCategory.equipment, false);
    }

    public void SwitchToAccessories ()
    {
        SwitchInventoryCategory (ActiveInventoryCategory.accessories, false);
    }

    public void SwitchToUseables ()
    {
        SwitchInventoryCategory (ActiveInventoryCategory.useables, false);
    }

    public void SwitchToSpells ()
    {
        SwitchInventoryCategory (ActiveInventoryCategory.spells, false);
    }

    public void SwitchToKeys()
    {
        SwitchInventoryCategory(ActiveInventoryCategory.key, false);
    }

    /// <summary>
    /// Shop tab switches; both reset to row 1.
    /// </summary>
    internal void SwitchToSell ()
    {
        SellDisplay ();
    }

    internal void SwitchToBuy ()
    {
        BuyDisplay ();
    }
    #endregion

    #region Calculating Scrollbars and Pages

    int CalculateTotalRows (List<ItemInstance> itemList)
    {
        return CalculateRows (itemList.Count);
    }

    int CalculateTotalQuestRows (List<Task> questList)
    {
        return CalculateRows (questList.Count);
    }

    /// <summary>
    /// Rounds up so that a partly filled row still counts: 10 items in 4 columns give 3 rows, and 3
    /// items in 1 column give 3. It uses the current inventoryColumns, so the grid must be set
    /// first.
    /// </summary>
    int CalculateRows (int listCount)
    {
        float rowsCalculate = 0;
        rowsCalculate = (float)listCount / (float)inventoryColumns;
        numberOfRows = Mathf.CeilToInt (rowsCalculate);
        return numberOfRows;
    }

    /// <summary>
    /// Blocks both scroll methods for 0.3 seconds of real time, unaffected by Time.timeScale; it
    /// runs only when started with StartCoroutine.
    /// </summary>
    public IEnumerator ScrollDelay ()
    {
        scrollDelay = true;
        yield return new WaitForSecondsRealtime (0.3f);
        scrollDelay = false;
    }

    /// <summary>
    /// Example with 3 visible rows and 13 items in 4 columns (4 rows): at top row 1 only down is
    /// possible, and at top row 2 the bottom row reaches row 4, so only up is possible. With fewer
    /// than 3 rows in total, both are off.
    /// </summary>
    private void CalculatePageScrollbar (List<ItemInstance> itemList)
    {
        //setting the inventory paging up or down, depending on the length of the item list
        if (CalculateTotalRows (itemList) < inventoryRows) //if the total amount of rows is less than the visible amount of rows, then there is no need for inventory paging
        {
            scrollUpPossible = false;
            scrollDownPossible = false;
        }
        else
        {
            scrollUpPossible = true;
            scrollDownPossible = true;
        }


        //now, we're accounting for when we're currently at the TOP of the inventory paging
        if (currentTopRow <= 1) { scrollUpPossible = false; }

        if ((currentTopRow + inventoryRows) - 1 >= CalculateTotalRows (itemList)) //accounting for if we're at the bottom of the menu
        { scrollDownPossible = false; }

        RefreshScrollButtons();
    }

    /// <summary>
    /// Pushes the flags to the buttons; the scroll methods also read the flags directly.
    /// </summary>
    public void RefreshScrollButtons()
    {
        scrollDown.interactable = scrollDownPossible;
        scrollUp.interactable = scrollUpPossible;
    }

    /// <summary>
    /// Shows the extra cancel button when the page is empty on any screen other than the main
    /// inventory, the alchemy root or the airship root, such as a picker with no candidates.
    /// </summary>
    public void CalculateExitButton()
    {
        if (listIsEmpty && activeSelectionMode != SelectionMode.defaultInventory && activeSelectionMode != SelectionMode.AlchemyRoot && activeSelectionMode != SelectionMode.AirshipRoot)
        { noItemCancelBtn.SetActive(true); }
        else { noItemCancelBtn.SetActive(false); }
    }
    #endregion

    #region Quests
    /// <summary>
    /// Quest tab handlers: store the chosen category, then open the quest screen.
    /// </summary>
    public void StartActiveQuests()
    {
        activeQuestCat = ActiveQuestCategory.active;
        QuestScreen();
    }

    public void StartCompletedQuests()
    {
        activeQuestCat = ActiveQuestCategory.completed;
        QuestScreen();
    }

    /// <summary>
    /// Quests share the small grid and the paging fields with the inventory; the mode is set to
    /// Quests first, so scroll input pages the task list.
    /// </summary>
    void QuestScreen()
    {
        activeSelectionMode = SelectionMode.Quests;

        invCategoryTabsParent.SetActive(true);
        coinsPanel.SetActive(false);
        currentTopRow = 1;
        EnableGrid(GridType.smallGrid);

        PopulateQuestList(activeQuestCat, DelusionTasks.Instance.playerTasks.taskDataList);
        EventSystem.current.SetSelectedGameObject(firstSelected);
    }

    public void SwitchQuestsToActive()
    {
        currentTopRow = 1;
        PopulateQuestList(ActiveQuestCategory.active, DelusionTasks.Instance.playerTasks.taskDataList);
    }

    public void SwitchQuestsToComplete()
    {
        currentTopRow = 1;
        PopulateQuestList(ActiveQuestCategory.completed, DelusionTasks.Instance.playerTasks.taskDataList);
    }

    /// <summary>
    /// Replaces currentTaskList with a new list of the player's incomplete or completed tasks, then
    /// shows it.
    /// </summary>
    void PopulateQuestList(ActiveQuestCategory questCat, List<Task> questList)
    {
        currentTaskList.Clear();

        switch (questCat)
        {
            case ActiveQuestCategory.active:
                currentTaskList = questList.FindAll (myQuestTask => myQuestTask.isComplete == false);
                break;

            case ActiveQuestCategory.completed:
                currentTaskList = questList.FindAll (myQuestTask => myQuestTask.isComplete == true);
                break;

            default:
                break;
        }
        RefreshQuests();
    }

    private void RefreshQuests()
    {
        CalculateQuestRange(currentTaskList);
        CalculateQuestScrollbar(currentTaskList);
    }

    /// <summary>
    /// Same slicing as CalculateCurrentRange, with one column: at top row 2 with 4 tasks, the start
    /// is 1 and 3 tasks are shown.
    /// </summary>
    private void CalculateQuestRange(List<Task> questList)
    {
        SmallGridCalculate();

        if (currentTopRow < 1)
        { currentTopRow = 1; }

        int length = inventoryRows * inventoryColumns;
        int startingPoint = (currentTopRow - 1) * inventoryColumns;
        int numOver = (questList.Count - startingPoint);

        if (numOver < length) //if the num over from the newly calculate range is less than the original "length," we'll re-calculate the length
        { length = numOver; }

        currentlyShownQuestsList = questList.GetRange(startingPoint, length);

        FillQuestDisplay(currentlyShownQuestsList);
    }

    /// <summary>
    /// Puts each task into a small-grid slot with SetQuest and hides the remaining slots.
    /// </summary>
    void FillQuestDisplay(List<Task> questList)
    {
        GameObject[] currentDisplaySlots;
        currentDisplaySlots = smallGridDisplaySlots;


        int inventoryIndex = 0;
        int maxLength = currentDisplaySlots.Length;

        for (int i = 0; i < questList.Count; i++)
        {
            GameObject currentSlot = currentDisplaySlots[inventoryIndex];

            SlotInventory currentSlotInventory;
            if (currentSlot.GetComponent<SlotInventory>() != null)
            { currentSlotInventory = currentSlot.GetComponent<SlotInventory>(); }
            else
            { Debug.LogError(currentDisplaySlots[inventoryIndex].name + " cannot find 'SlotInventory' or 'SlotShop' script."); break; }

            //set each item's icon, description, and amount
            currentSlotInventory.SetQuest(questList[i]);
            currentSlot.SetActive(true);
            currentSlot.GetComponent<Button>().interactable = true;

            inventoryIndex += 1;

            //when we've reached the size of the displaySlotsList, let's break out of the loop -- we don't need the displaySlotsList to match the itemsToEquipList in number
            if (inventoryIndex >= maxLength)
            { break; }
        }

        //here, we want to fill the remainding display slots with blank sprites and blank text + deactivate the slots
        if (inventoryIndex < maxLength) //only go through the rest of the display slots if we haven't filled them all with items yet
        {
            for (; inventoryIndex < maxLength; inventoryIndex++)
            {
                GameObject currentSlot = currentDisplaySlots[inventoryIndex];

                currentSlot.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = blankSprite;
                currentSlot.GetComponentInChildren<Text>().text = null;
                currentSlot.GetComponent<Button>().interactable = false;
                currentSlot.SetActive(false);

            }
        }
        // Clearing and then restoring the selection makes the EventSystem send the selected slot
        // deselect and select events again, now with its new task.
        GameObject selectedGameObj = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(selectedGameObj);
    }

    /// <summary>
    /// Same rules as CalculatePageScrollbar, counting one row per task because the column count is
    /// 1 here.
    /// </summary>
    private void CalculateQuestScrollbar(List<Task> questList)
    {
        //setting the inventory paging up or down, depending on the length of the item list
        if (CalculateTotalQuestRows(questList) < inventoryRows) //if the total amount of rows is less than the visible amount of rows, then there is no need for inventory paging
        {
            scrollUpPossible = false;
            scrollDownPossible = false;
        }
        else
        {
            scrollUpPossible = true;
            scrollDownPossible = true;
        }


        //now, we're accounting for when we're currently at the TOP of the inventory paging
        if (currentTopRow <= 1)
        { scrollUpPossible = false; }

        if ((currentTopRow + inventoryRows) - 1 >= CalculateTotalQuestRows(questList)) //accounting for if we're at the bottom of the menu
        { scrollDownPossible = false; }

        RefreshScrollButtons();
    }
    #endregion


    #region Buy & Sell Methods

    /// <summary>
    /// Stores the chosen amount and its total. FinishBuyItem(true), FinishSellItem(true) and
    /// CanAffordStackableAmount read these fields, so this must run before them. Example: a price
    /// of 12 and 3 items give 36.
    /// </summary>
    public int ReturnTotalStackablePrice (int multiple)
    {
        tradeAmount = multiple;
        multipleTradePrice = currentPrice * tradeAmount;
        return multipleTradePrice;
    }


    /// <summary>
    /// Checks coins against the last total computed by ReturnTotalStackablePrice.
    /// </summary>
    public bool CanAffordStackableAmount ()
    {
        if (DelusionStats.Instance.CheckEnoughCoin (multipleTradePrice))
        { return true; }
        else
        { return false; }
    }

    /// <summary>
    /// First step of a purchase: sets itemToTrade and the barter-adjusted price, then opens the
    /// single or the stackable confirm panel. It returns without opening a panel when lockpicks are
    /// full or when the coins do not cover one unit.
    /// </summary>
    public void StartBuyItem (ItemInstance itemToBuy)
    {
        isSellingStackables = false;
        itemToTrade = itemToBuy;
        currentPrice = DelusionStats.Instance.CalculateBuyPrice (itemToBuy.ReturnItemBuyValue(), itemToBuy.barterValue);

        if (itemToBuy.item.itemID == "lockpick" && DelusionStats.instance.CheckIfPicksAreFull (true)) { return; } //if we're going for teh lockpicks, and we already have full lockpicks, we'll just return now.

        if(DelusionStats.Instance.CheckEnoughCoin(currentPrice) == false)
        {
            DelusionNote.Instance.StartNewNote (DelusionItemDatabase.Instance.ReturnSprite ("EmblemCoins"), DelusionTextFiles.Instance.GetText ("NOTE_NO_COIN"), false);
            return;
        }

        if (itemToBuy.item.isStackable == false || itemToBuy.amount <= 1) //if it's not a stackable, or it is a stackable but its amount is 1 or less
        {
            DelusionMenu.Instance.ActivateConfirmScreen (new ConfirmPanel_Buy());
        }

        else //if it's a STACKABLE with more than one and we have enough to buy....
        {
            if (itemToBuy.item.itemID == "lockpick") //if it's a lockpick you're trying to buy
            {
                // Caps the amount that can be bought at the free pick slots; for example, a
                // maximum of 3, holding 1 and a shop stack of 5 give 2.
                int picksLeft = DelusionStats.instance.characterStats.maxPicks - DelusionStats.instance.characterStats.picks;
                int numberCanBuy = Mathf.Clamp (itemToBuy.amount, 1, picksLeft);
                maxStackableAmt = numberCanBuy;
            }
            else
            {
                maxStackableAmt = itemToBuy.amount;
            }
            DelusionMenu.Instance.ActivateConfirmScreen (new ConfirmPanel_BuyStackable(), true);
        }
    }

    /// <summary>
    /// This function is public because of OnEnable / OnClick of the Confim buttons in the ConfirmPanels
    /// </summary>
    public void FinishBuyItem (bool sellingMultiple)
    {
        // Coins are taken and shop stock reduced only when StoreItemFromShop succeeds; a refused
        // store leaves both unchanged. tradeAmount is 1 for single buys, and otherwise the value
        // left by ReturnTotalStackablePrice.
        if (itemToTrade == null) { Debug.LogError("Item to buy is NULL");  return; }
        if (sellingMultiple == false) { tradeAmount = 1; }

        if(StoreItemFromShop(itemToTrade, ItemPopupMode.ForceNote, tradeAmount))
        {
            int coinChange = 0;

            if (sellingMultiple)
            { coinChange = ReturnBargain(multipleTradePrice); } 
            else
            { coinChange = ReturnBargain(currentPrice); }

                // The bargain is applied to the price and the result is negated, because
                // ChangeCoin takes a signed change.
                coinChange = -coinChange;

            DelusionStats.Instance.ChangeCoin (coinChange, false);
            RemoveItemFromShop (itemToTrade, tradeAmount);
        }

        // Marks the shop's saved list as changed whether or not the purchase went through; the buy
        // list is then rebuilt at the current row.
        if (shopSaveItemList != null)
        {
           shopSaveItemList.listChanged = true;
        }

        RefreshBuy();
    }

    /// <summary>
    /// To give the player a 33% chance at a bargain. HERMES'S MASK ONLY
    /// Does nothing if the player doesn't have Hermes' Mask.
    /// </summary>
    int ReturnBargain (int basePrice)
    {
        // With the guildMask buff, a price of 2 or more has a 33% chance of losing 30%, truncated
        // and at least 1. Example: 10 becomes 7, while 2 gives 0.6, which truncates to 0 and is
        // raised to 1, so the price is 1. The result never drops below 1.
        if (!DelusionBuffs.Instance.CheckItemBuffs("guildMask")) { return basePrice;}

        if (basePrice < 2)
        {
            Debug.Log ("Can't get bargain; item only costs 1 coin.");
            return basePrice;
        }

        float discountRemoved = 0f;

        if (UnityEngine.Random.value < 0.33f) //to give the player a 33% chance to get a bargain
        {
            discountRemoved = (float)basePrice * 0.3f;
            Debug.Log ("discountRemoved = basePrice * 0.3f:" + discountRemoved);
            int discountInt = (int) discountRemoved;
            discountInt = Mathf.Clamp (discountInt, 1, 999);
            Debug.Log ("discountInt = " + discountInt);

            int newPrice = Mathf.Clamp (basePrice - discountInt, 1, 999);

            string noteString = discountInt.ToString() + " " + DelusionTextFiles.Instance.GetText ("NOTE_BARGAIN");
            Sprite noteSprite = DelusionItemDatabase.Instance.ReturnSprite ("IconCoins");

            DelusionNote.Instance.StartNewNote (noteSprite, noteString);
            return newPrice;
        }
        else
        {
            return basePrice;
        }
    }

    /// <summary>
    /// First step of a sale; the price comes from CalculateSellPrice with the barter value set when
    /// the sell list was built.
    /// </summary>
    public void StartSellItem (ItemInstance itemToSell)
    {
        isSellingStackables = true;
        itemToTrade = itemToSell;
        Debug.Log ("Selling item: ID:" + itemToTrade.item.itemID + " name: " + itemToTrade.ReturnItemName() + " rarity: " + itemToTrade.rarity);

        currentPrice = DelusionStats.Instance.CalculateSellPrice (itemToSell.ReturnItemBuyValue(), itemToSell.barterValue);

        if (itemToTrade.item.isStackable == false || itemToTrade.amount <= 1)
        {
            DelusionMenu.Instance.ActivateConfirmScreen (new ConfirmPanel_Sell());
        }
        else
        {
            maxStackableAmt = itemToTrade.amount;
            DelusionMenu.Instance.ActivateConfirmScreen (new ConfirmPanel_SellStackable(), true);
        }
    }

    /// <summary>
    /// Pays the player, adds the traded amount to the shop list, then takes it out of the
    /// inventory, so the shop entry is made before the inventory entry may be removed. Afterwards
    /// it holsters the player's weapon, flags the shop's saved list as changed, and rebuilds the
    /// sell list.
    /// </summary>
    public void FinishSellItem (bool sellingMultiple)
    {
        if (itemToTrade == null) { Debug.LogError("Item to sell is NULL"); return; }
        Debug.Log ("Finish Selling item: ID:" + itemToTrade.item.itemID + " name: " + itemToTrade.ReturnItemName() + " rarity: " + itemToTrade.rarity);

        if (sellingMultiple == false) { tradeAmount = 1; }

        if (sellingMultiple)
        {
            DelusionStats.Instance.ChangeCoin (multipleTradePrice, false);
        }
        else
        {
            DelusionStats.Instance.ChangeCoin (currentPrice, false);
        }

        StoreItemInShop (itemToTrade, tradeAmount);
        RemoveItem (itemToTrade, tradeAmount, false);

        DelusionPlayerWeapons.Instance.InstantHolster ();


        if (shopSaveItemList != null)
        {
            shopSaveItemList.listChanged = true;
        }
        RefreshSell();
    }

    /// <summary>
    /// Stores the current shop's barter lists and its save list; StartShop and the sell list read
    /// these, and each trade sets listChanged on the save list.
    /// </summary>
    public void SetBarterValues (List<ItemInstance> expensiveItems, List<ItemInstance> cheapItems, SaveItemList saveItemList)
    {
        expensiveGoods = expensiveItems;
        cheapGoods = cheapItems;
        shopSaveItemList = saveItemList;
    }

    /// <summary>
    /// Resets each item to Normal, marks expensive matches, then cheap ones; an item on both lists
    /// ends as Cheap because cheap is applied last.
    /// </summary>
    private void CaluclateBarterPrices (List<ItemInstance> itemList)
    {
        ResetBarterPrices (itemList);
        SortBarterPrices (expensiveGoods, itemList, ItemInstance.BarterValue.Expensive);
        SortBarterPrices (cheapGoods, itemList, ItemInstance.BarterValue.Cheap);
    }

    private void ResetBarterPrices (List<ItemInstance> itemList)
    {
        if (itemList == null) { return; }
        if (itemList.Count < 1) { return; }

        for (int i = 0; i<itemList.Count; i++)
        {
            itemList [i].barterValue = ItemInstance.BarterValue.Normal;
        }
    }

    /// <summary>
    /// For each item, looks for the first barter entry with the same ID and, when the barter item
    /// has rarity, the same rarity; a match sets the item's barter value. Barter entries are
    /// recalculated first so their item data is present.
    /// </summary>
    private void SortBarterPrices (List<ItemInstance> barterList, List<ItemInstance> itemList, ItemInstance.BarterValue barterValue)
    {
        if (barterList == null || itemList == null) { return; }
        if (barterList.Count < 1) { return; }

        for (int i = 0; i < barterList.Count; i++)
        {
            barterList[i].CalculateItemInstance();
        }

        bool idsMatch;

        for (int j = 0; j < itemList.Count; j++)
        {
            idsMatch = false;

            for (int barter = 0; barter < barterList.Count; barter++)
            {
                if (barterList[barter].item.itemID == itemList[j].item.itemID)
                {
                    if (barterList[barter].item.hasRarity)
                    {
                        Debug.Log ("barterList[barter].rarity: " + barterList[barter].rarity + "itemList[item].rarity: " + itemList[j].rarity);
                        if (barterList[barter].rarity == itemList[j].rarity)
                        { idsMatch = true; }
                    }
                    else
                    { idsMatch = true; }
                }
                else
                { idsMatch = false; }

                if (idsMatch)
                { break; }
            }

            if (idsMatch)
            {
                itemList[j].barterValue = barterValue;
                Debug.Log ("[Barter] Item: " + itemList[j].itemInstanceID + "MATCH: " + barterValue);
            }
        }
    }
    #endregion

    #region Item Handling Methods
    void AddItemToHotBar (InventoryEntry itemForHotBar)
    {
    }
    #endregion

    #region From Journal
    /// <summary>
    /// Text key for the confirm panel, set just before the panel opens.
    /// </summary>
    public string itemToUseFromJournalNote;
    ItemInstance itemToUseFromJournal;
    /// <summary>
    /// Chooses the confirm text by category: equipment, accessories and spells ask to equip, only
    /// useables of sub category Useable ask to use, and keys or anything else open nothing.
    /// ConfirmJournalItem then acts on the stored item.
    /// </summary>
    public void UseItemFromJournal (ItemInstance itemInst)
    {
        itemToUseFromJournal = itemInst;
        switch (itemInst.item.itemCategory)
        {
            case ItemCategory.EQUIPMENT:
                ActivateEquipItemConfirm();
                break;
            case ItemCategory.ACCESSORY:
                ActivateEquipItemConfirm();
                break;
            case ItemCategory.USEABLE:
                if (itemInst.item.subItemCategory == SubItemCategory.Useable)
                {
                    //this means we're dealing with actual consumables
                    ActivateUseItemConfirm();
                }
                break;
            case ItemCategory.SPELL:
                ActivateEquipItemConfirm();
                break;
            case ItemCategory.KEY:
                //we can't use keys
                break;
            default:
                break;
        }
    }

    void ActivateEquipItemConfirm()
    {
        itemToUseFromJournalNote = "CONFIRM_EQUIP_ITEM";
        DelusionMenu.Instance.ActivateConfirmScreen(new ConfirmPanel_UseItem());
    }

    void ActivateUseItemConfirm()
    {
        itemToUseFromJournalNote = "CONFIRM_USE_ITEM";
        DelusionMenu.Instance.ActivateConfirmScreen(new ConfirmPanel_UseItem());
    }

    /// <summary>
    /// Acts by sub category. Weapons holster the current weapon before equipping. Useables are used
    /// only when usableEquip is set, with the GUI closed first. Spells are equipped and the usables
    /// sub panel is opened. The other wearables are equipped and the equipment sub panel is opened.
    /// </summary>
    public void ConfirmJournalItem()
    {
        switch (itemToUseFromJournal.item.subItemCategory)
        {
            case SubItemCategory.Weapon:
                DelusionPlayerWeapons.Instance.InstantHolster();
                EquipItemFromJournal(true);
                break;
            case SubItemCategory.Head:
                EquipItemFromJournal(true);
                break;
            case SubItemCategory.Body:
                EquipItemFromJournal(true);
                break;
            case SubItemCategory.Useable:
                if (itemToUseFromJournal.item.usableEquip)
                {
                    DelusionGUI.Instance.DeactivateGUI();
                    DelusionPlayerActions.Instance.UseItemFromInv(itemToUseFromJournal);
                }
                break;
            case SubItemCategory.Spell:
                EquipItemFromJournal(false);
                DelusionCharPanels.Instance.ActivateUsablesSubCat();
                break;

            case SubItemCategory.Accessory:
                EquipItemFromJournal(true);
                break;
            case SubItemCategory.Ring:
                EquipItemFromJournal(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Lets DelusionEquipment choose the slot for the item, then equips it there.
    /// </summary>
    void EquipItemFromJournal(bool switchToEquipment)
    {
        EquippedSlot slot = DelusionEquipment.Instance.ReturnEmptyEquipSlot(itemToUseFromJournal);
        DelusionEquipment.Instance.EquipItem(itemToUseFromJournal, slot);
        if (switchToEquipment)
        { DelusionCharPanels.Instance.ActivateEquipmentSubCat(); }
    }
    #endregion
}

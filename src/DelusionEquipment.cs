/*
 * Tracks which inventory items occupy each equipment slot and keeps the equipment screen, quick
 * slots, ammo counter and crosshair in step with that. Each ItemInstance in the inventory list
 * carries isEquipped and equippedSlot. Equip and unequip calls change those two fields, and
 * RefreshEquipment then rebuilds the eqp arrays from the inventory instead of trusting their old
 * contents. After each rebuild it recomputes how many spell slots the casting stat allows, pushes
 * items into the UI buttons and asks the stats singleton to recalculate. Quick swapping cycles
 * item and spell indices 0 to 5 and toggles between two weapon slots, with the current choice
 * stored on the shared character stats.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads DelusionInventory's item list and DelusionStats' character stats directly, so both
/// singletons must exist before any of these methods run.
/// </summary>
public class DelusionEquipment : MonoSingleton<DelusionEquipment>
{
    [Header("Reset")]
    [SerializeField] bool resetOnAwake = false;

    [Header("Equipment GUI Buttons")]
    public GameObject weaponBtn1;
    public GameObject weaponBtn2;
    public GameObject headBtn;
    public GameObject bodyBtn;
    /// <summary>
    /// Index i of each button array pairs with index i of the matching eqp array, so sizes are
    /// meant to line up slot for slot.
    /// </summary>
    public GameObject[] accessoriesBtns = new GameObject[2];
    public GameObject[] ringsBtns = new GameObject[2];
    public GameObject[] useableBtns = new GameObject[6];
    public GameObject[] spellBtns = new GameObject[6];
    /// <summary>
    /// Faded twin of each spell button, shown in its place when the casting stat leaves that slot
    /// locked.
    /// </summary>
    public GameObject[] spellBtnsFaded = new GameObject[6];
    public GameObject ammoSlot;
    public Text ammoText;

    [Header("Equipment QuickSlot Buttons")]
    public GameObject[] quickWeapons = new GameObject[2];
    public GameObject[] quickItems = new GameObject[2];
    public GameObject[] quickSpells = new GameObject[2];

    [Header("Equipment Slots")]
    public ItemInstance[] eqpWeapons = new ItemInstance[2];
    public ItemInstance eqpHead;
    public ItemInstance eqpBody;
    public ItemInstance[] eqpAccessories = new ItemInstance[2];
    public ItemInstance[] eqpRings = new ItemInstance[2];
    public ItemInstance[] eqpUseables = new ItemInstance[6];
    public ItemInstance[] eqpSpells = new ItemInstance[6];

    /// <summary>
    /// Each method that scans the inventory reassigns this from the inventory singleton first, so
    /// it holds no state between calls.
    /// </summary>
    List<ItemInstance> invList;

    public override void Init()
    {
        base.Init();

    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    //============================================================================
    // Equip an item in specific slot
    public void EquipItem(ItemInstance itemInst, EquippedSlot equippedSlot)
    {
        //Check if item is already equipped in another slot
        if (itemInst.isEquipped)
        {
            // Frees the item's old slot first, so moving an item between slots leaves it recorded
            // only under the new one.
            UnequipSlot(itemInst.equippedSlot);
        }

        //Remove item that is currently equipped
        UnequipSlot(equippedSlot);

        //do 'isEquipped' stuff
        itemInst.OnEquip();

        //Default AFTER equip overrides
        itemInst.equippedSlot = equippedSlot;

        // RefreshEquipment places the item only if its isEquipped flag is set, which this method
        // leaves to OnEquip; the slot written just above decides which array entry it fills.
        RefreshEquipment();
    }

    //Unequip all items
    public void UnequipAllItems()
    {
        //Remove equipment stat mods
        MonoSingleton<DelusionStats>.Instance.RemoveEquipmentStatMods();

        // Each UnequipItem call below ends in a full RefreshEquipment, so unequipping n items
        // refreshes the UI, quick slots and stats n times.
        invList = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList;

        for (int i = 0; i < invList.Count; i++)
        {
            if (invList[i].isEquipped)
            {
                // Passing the slot rather than the item clears whatever sits in that slot, and
                // weapon slots holster the drawn weapon first.
                UnequipItem(invList[i].equippedSlot);
            }
        }
    }

    //ReEquip all items
    public void ReEquipAllItems()
    {
        //Remove equipment stat mods
        MonoSingleton<DelusionStats>.Instance.RemoveEquipmentStatMods();

        invList = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList;

        //create list of loaned out spell slots
        List<(EquippedSlot, ItemInstance)> slotsToRemove = new List<(EquippedSlot, ItemInstance)>();
        // Records the slot each spell held before re-equipping. Every EquipItem below ends in
        // RefreshEquipment, whose spell-slot check can unequip a spell and reset its equippedSlot
        // to None, so this list is the only place the old slot survives.
        for (int i = 0; i < eqpSpells.Length; i++)
        {
            if (eqpSpells[i] != null)
            {
                slotsToRemove.Add((eqpSpells[i].equippedSlot, eqpSpells[i]));
            }
        }

        //Re-Equip (Unequip first, then re-equip)
        for (int i = 0; i < invList.Count; i++)
        {
            if (invList[i].isEquipped)
            {
                // The item is already flagged equipped, so EquipItem unequips it from its own slot
                // and equips it back there, running OnUnequip and then OnEquip for it.
                EquipItem(invList[i], invList[i].equippedSlot);
            }
        }

        //Check if spell still isn't equipped
        foreach (var (eqpSlot, spellInst) in slotsToRemove)
        {
            // Puts back any spell that a refresh during the loop knocked out, into its recorded
            // slot; the refresh this triggers runs the spell-slot check again.
            if (spellInst.isEquipped == false)
            {
                EquipItem(spellInst, eqpSlot);
            }
        }
    }

    //Unequip an item
    public void UnequipItem(EquippedSlot equippedSlot)
    {
        // Only weapon slots need the holster step; every other slot goes straight to clearing.
        if (equippedSlot == EquippedSlot.Weapon1 || equippedSlot == EquippedSlot.Weapon2)
        {
            //Unequip and Holster weapon first if equipped
            if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeapon != null && MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeapon.equippedSlot == equippedSlot)
            {
                // Holstering happens before the slot is cleared, so the drawn weapon is put away
                // while its item is still in the slot.
                MonoSingleton<DelusionPlayerWeapons>.Instance.InstantHolster();
            }
        }

        // Unlike EquipItem's internal clear, this path also refreshes slots, UI and stats
        // afterwards.
        UnequipSlot(equippedSlot);

        RefreshEquipment();
    }

    /// <summary>
    /// OnUnequip runs while equippedSlot still names the old slot, and only then is the slot reset
    /// to None.
    /// </summary>
    void UnequipItemInstance(ItemInstance itemInst)
    {
        //Do 'isUnequipped' stuff
        itemInst.OnUnequip();

        //Default AFTER unequip overrides
        itemInst.equippedSlot = EquippedSlot.None;

    }

    //For replacing items, aka Unequip current item
    void UnequipSlot(EquippedSlot equippedSlot)
    {
        // Scans the whole inventory, so every equipped item that claims this slot is unequipped,
        // not only the first one found.
        invList = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList;

        for (int i = 0; i < invList.Count; i++)
        {
            if (invList[i].isEquipped && invList[i].equippedSlot == equippedSlot)
            {
                UnequipItemInstance(invList[i]);

                switch (invList[i].equippedSlot)
                {
                    case (EquippedSlot.Weapon1):
                        eqpWeapons[0] = null;
                        break;
                    case (EquippedSlot.Weapon2):
                        eqpWeapons[1] = null;
                        break;
                    case (EquippedSlot.Head):
                        eqpHead = null;
                        break;
                    case (EquippedSlot.Body):
                        eqpBody = null;
                        break;
                    case (EquippedSlot.Useable1):
                        eqpUseables[0] = null;
                        break;
                    case (EquippedSlot.Useable2):
                        eqpUseables[1] = null;
                        break;
                    case (EquippedSlot.Useable3):
                        eqpUseables[2] = null;
                        break;
                    case (EquippedSlot.Useable4):
                        eqpUseables[3] = null;
                        break;
                    case (EquippedSlot.Useable5):
                        eqpUseables[4] = null;
                        break;
                    case (EquippedSlot.Useable6):
                        eqpUseables[5] = null;
                        break;
                    case (EquippedSlot.Spell1):
                        eqpSpells[0] = null;
                        break;
                    case (EquippedSlot.Spell2):
                        eqpSpells[1] = null;
                        break;
                    case (EquippedSlot.Spell3):
                        eqpSpells[2] = null;
                        break;
                    case (EquippedSlot.Spell4):
                        eqpSpells[3] = null;
                        break;
                    case (EquippedSlot.Spell5):
                        eqpSpells[4] = null;
                        break;
                    case (EquippedSlot.Spell6):
                        eqpSpells[5] = null;
                        break;
                    case (EquippedSlot.Accessory1):
                        eqpAccessories[0] = null;
                        break;
                    case (EquippedSlot.Accessory2):
                        eqpAccessories[1] = null;
                        break;
                    case (EquippedSlot.Ring1):
                        eqpRings[0] = null;
                        break;
                    case (EquippedSlot.Ring2):
                        eqpRings[1] = null;
                        break;
                    default:
                        break;
                }
            }
        }

    }


    public void RefreshEquipment()
    {
        // Emptying every slot first means anything no longer flagged equipped drops out; only
        // items found in the loop below are put back.
        ClearSlots();

        invList = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList;
        Debug.Log("[Refresh Equipment]");

        // If two equipped items claim the same slot, the later one in the inventory list is the
        // one left in the array.
        for (int i = 0; i < invList.Count; i++)
        {
            if (invList[i].isEquipped)
            {
                switch (invList[i].equippedSlot)
                {
                    // An item flagged equipped but with no slot cannot be placed, so its flag is
                    // cleared to keep the two fields consistent.
                    case (EquippedSlot.None):
                        invList[i].isEquipped = false;
                        break;
                    case (EquippedSlot.Weapon1):
                        eqpWeapons[0] = invList[i];
                        break;
                    case (EquippedSlot.Weapon2):
                        eqpWeapons[1] = invList[i];
                        break;
                    case (EquippedSlot.Head):
                        eqpHead = invList[i];
                        break;
                    case (EquippedSlot.Body):
                        eqpBody = invList[i];
                        break;
                    case (EquippedSlot.Useable1):
                        eqpUseables[0] = invList[i];
                        break;
                    case (EquippedSlot.Useable2):
                        eqpUseables[1] = invList[i];
                        break;
                    case (EquippedSlot.Useable3):
                        eqpUseables[2] = invList[i];
                        break;
                    case (EquippedSlot.Useable4):
                        eqpUseables[3] = invList[i];
                        break;
                    case (EquippedSlot.Useable5):
                        eqpUseables[4] = invList[i];
                        break;
                    case (EquippedSlot.Useable6):
                        eqpUseables[5] = invList[i];
                        break;
                    case (EquippedSlot.Spell1):
                        eqpSpells[0] = invList[i];
                        break;
                    case (EquippedSlot.Spell2):
                        eqpSpells[1] = invList[i];
                        break;
                    case (EquippedSlot.Spell3):
                        eqpSpells[2] = invList[i];
                        break;
                    case (EquippedSlot.Spell4):
                        eqpSpells[3] = invList[i];
                        break;
                    case (EquippedSlot.Spell5):
                        eqpSpells[4] = invList[i];
                        break;
                    case (EquippedSlot.Spell6):
                        eqpSpells[5] = invList[i];
                        break;
                    case (EquippedSlot.Accessory1):
                        eqpAccessories[0] = invList[i];
                        break;
                    case (EquippedSlot.Accessory2):
                        eqpAccessories[1] = invList[i];
                        break;
                    case (EquippedSlot.Ring1):
                        eqpRings[0] = invList[i];
                        break;
                    case (EquippedSlot.Ring2):
                        eqpRings[1] = invList[i];
                        break;
                    default:
                        break;
                }
            }
        }

        // Runs after the arrays are filled because it reads eqpSpells to decide which spells to
        // drop, and it may itself call UnequipSlot and the quick-spell refresh.
        CalculateSpellSlots();

        EquipmentButtonRefresh();

        RefreshAmmo();

        RefreshQuickItems();

        RefreshQuickSpells();

        RefreshQuickWeapons();

        // Stats are recalculated last, after all slot and UI changes made by this refresh.
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
    }

    //UI: Refresh Equipment List buttons
    public void EquipmentButtonRefresh()
    {
        // Copies each slot entry onto its button; an empty slot passes null, which blanks the
        // button.
        AssignEquipmentButton(weaponBtn1, eqpWeapons[0]);

        AssignEquipmentButton(weaponBtn2, eqpWeapons[1]);

        AssignEquipmentButton(headBtn, eqpHead);

        AssignEquipmentButton(bodyBtn, eqpBody);

        AssignEquipmentButton(bodyBtn, eqpBody);

        for (int i = 0; i < accessoriesBtns.Length; i++)
        {
            AssignEquipmentButton(accessoriesBtns[i], eqpAccessories[i]);
        }

        for (int i = 0; i < accessoriesBtns.Length; i++)
        {
            AssignEquipmentButton(ringsBtns[i], eqpRings[i]);
        }

        for (int i = 0; i < useableBtns.Length; i++)
        {
            AssignEquipmentButton(useableBtns[i], eqpUseables[i]);
        }

        for (int i = 0; i < spellBtns.Length; i++)
        {
            AssignEquipmentButton(spellBtns[i], eqpSpells[i]);
        }
    }

    //Assigning to UI
    void AssignEquipmentButton(GameObject button, ItemInstance itemInst)
    {
        //Check for button component
        if (button.GetComponent<SlotEquipment>() == null)
        {
            // A button without a SlotEquipment component is left untouched.
            return;
        }

        // A null item clears the button, which is how empty slots and unused quick buttons are
        // blanked.
        if (itemInst == null)
        {
            button.GetComponent<SlotEquipment>().itemInst = null;
            return;
        }

        // An instance with no item data leaves the button's previous contents in place.
        if (itemInst.item != null)
        {
            button.GetComponent<SlotEquipment>().itemInst = itemInst;
        }
    }

    //Clear all equipment slots
    void ClearSlots()
    {
        // Only the slot references are cleared; the items' own isEquipped and equippedSlot stay as
        // they are, and RefreshEquipment relies on them to refill the slots.
        eqpWeapons[0] = null;
        eqpWeapons[1] = null;
        eqpHead = null;
        eqpBody = null;
        for (int i = 0; i < eqpAccessories.Length; i++)
        {
            eqpAccessories[i] = null;
        }
        for (int i = 0; i < eqpRings.Length; i++)
        {
            eqpRings[i] = null;
        }
        for (int i = 0; i < eqpUseables.Length; i++)
        {
            eqpUseables[i] = null;
        }
        for (int i = 0; i < eqpSpells.Length; i++)
        {
            eqpSpells[i] = null;
        }
    }

    //===========================================================================
    //===========================================================================
    // Quick Swap

    #region Quick Swap

    //Calculate which spell slots are usable
    public void CalculateSpellSlots()
    {
        // Casting unlocks slots in steps of ten starting at 20: below 20 gives 0, 20 to 29 gives
        // 1, and 60 or more gives 5. For casting 45 the count is 3, so buttons 1 to 3 stay active
        // and buttons 4 and 5 show faded.
        int casting = MonoSingleton<DelusionStats>.instance.characterStats.casting.GetValue();

        int casSlots = 0;

        //determine number of usable slots
        if (casting >= 60)
        {
            casSlots = 5;
        }
        else if (casting >= 50)
        {
            casSlots = 4;
        }
        else if (casting >= 40)
        {
            casSlots = 3;
        }
        else if (casting >= 30)
        {
            casSlots = 2;
        }
        else if (casting >= 20)
        {
            casSlots = 1;
        }

        // Keeps the count within 0 to 5. The toggles below cover buttons 1 through 5, and button 0
        // is not touched by this method.
        casSlots = Mathf.Clamp(casSlots, 0, 5);

        //Toggle UI buttons
        ToggleSpellButton(1, (casSlots > 0));
        ToggleSpellButton(2, (casSlots > 1));
        ToggleSpellButton(3, (casSlots > 2));
        ToggleSpellButton(4, (casSlots > 3));
        ToggleSpellButton(5, (casSlots > 4));

    }

    void ToggleSpellButton(int num, bool isActive)
    {
        // num indexes both button arrays directly, so it must be within their bounds.
        spellBtns[num].SetActive(isActive);
        spellBtnsFaded[num].SetActive(!isActive);

        //If spell is equipped and becomes inactive, unequip it
        if (isActive == false)
        {
            // Locking a slot also unequips any spell still sitting in it.
            TryUnequipSpellSlot(num);
        }
    }

    void TryUnequipSpellSlot(int num)
    {
        // The note and redraw happen only when a spell was actually removed, so locking an empty
        // slot stays silent.
        bool isUnequipped = false;
        switch (num)
        {
            // Indices 0 to 5 map to Spell1 to Spell6; any other index matches no case and does
            // nothing.
            case 0:
                if (eqpSpells[0] != null)
                {
                    UnequipSlot(EquippedSlot.Spell1);
                    isUnequipped = true;
                }
                break;
            case 1:
                if (eqpSpells[1] != null)
                {
                    UnequipSlot(EquippedSlot.Spell2);
                    isUnequipped = true;
                }
                break;
            case 2:
                if (eqpSpells[2] != null)
                {
                    UnequipSlot(EquippedSlot.Spell3);
                    isUnequipped = true;
                }
                break;
            case 3:
                if (eqpSpells[3] != null)
                {
                    UnequipSlot(EquippedSlot.Spell4);
                    isUnequipped = true;
                }
                break;
            case 4:
                if (eqpSpells[4] != null)
                {
                    UnequipSlot(EquippedSlot.Spell5);
                    isUnequipped = true;
                }
                break;
            case 5:
                if (eqpSpells[5] != null)
                {
                    UnequipSlot(EquippedSlot.Spell6);
                    isUnequipped = true;
                }
                break;
        }

        if (isUnequipped)
        {
            // Tells the player and redraws the quick-spell buttons from the updated slots.
            UnequipSpellMessage();
            RefreshQuickSpells();
        }
    }

    public void LockedSpellSlotMessage()
    {
        // Both notes use the IconSpells icon and differ only in the message key.
        MonoSingleton<DelusionNote>.instance.StartSimpleNote("IconSpells", "NOTE_SPELL_SLOT_LOCKED", false);
    }

    public void UnequipSpellMessage()
    {
        MonoSingleton<DelusionNote>.instance.StartSimpleNote("IconSpells", "NOTE_SPELL_UNEQUIPPED", false);
    }

    public void SwitchItem()
    {
        // Cycling needs at least two equipped useables; with one or none the stored quick slot is
        // left alone and no sound plays.
        if (CheckNumberOfEquippables(eqpUseables) < 2)
        {
            return;
        }

        int quickSlotNum = (int)MonoSingleton<DelusionStats>.Instance.characterStats.itemQuickSlot;

        // Advances one index and wraps 5 back to 0. The new index may point at an empty slot,
        // which RefreshQuickItems then resolves. For example, with useables in slots 0 and 3,
        // current 0 becomes 1. Slot 1 is empty, so the search from 1 finds 3 and stores 3. The
        // next switch gives 4, nothing is found from 4 to 5, and the search from 0 stores 0.
        quickSlotNum++;

        if (quickSlotNum > 5)
        {
            quickSlotNum = 0;
        }

        MonoSingleton<DelusionStats>.Instance.characterStats.itemQuickSlot = (QuickSlot)quickSlotNum;

        RefreshQuickItems();

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.itemSwitch);
    }

    public void SwitchSpell()
    {
        if (CheckNumberOfEquippables(eqpSpells) < 2)
        {
            return;
        }

        // Same wrap-around as SwitchItem, applied to spellQuickSlot over the six spell slots.
        int quickSlotNum = (int)MonoSingleton<DelusionStats>.Instance.characterStats.spellQuickSlot;

        quickSlotNum++;

        if (quickSlotNum > 5)
        {
            quickSlotNum = 0;
        }

        MonoSingleton<DelusionStats>.Instance.characterStats.spellQuickSlot = (QuickSlot)quickSlotNum;

        RefreshQuickSpells();

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.spellSwitch);
    }

    public void SwitchWeapon()
    {
        if (CheckNumberOfEquippables(eqpWeapons) < 2)
        {
            return;
        }

        // Flips between the two weapon slots; this is reached only when the count above finds at
        // least two equipped weapons.
        if (MonoSingleton<DelusionStats>.Instance.characterStats.weaponSlot == WeaponSlot.slot0)
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.weaponSlot = WeaponSlot.slot1;
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.weaponSlot = WeaponSlot.slot0;
        }

        RefreshQuickWeapons();

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSwitch);
    }

    public int CheckEquippedWeaponsNumber()
    {
        // Counts entries of eqpWeapons that are non-null and still flagged equipped.
        return CheckNumberOfEquippables(eqpWeapons);
    }

    public ItemInstance ReturnWeaponFromSlot(int slot0or1)
    {
        // Out-of-range indices are clamped, so 5 reads slot 1 and -1 reads slot 0. The result is
        // null when that slot is empty.
        slot0or1 = Mathf.Clamp(slot0or1, 0, 1);

        return eqpWeapons[slot0or1];
    }

    public void RefreshQuickWeapons()
    {
        // With no weapon equipped, both quick weapon buttons are blanked.
        if (CheckNumberOfEquippables(eqpWeapons) < 1)
        {
            AssignEquipmentButton(quickWeapons[0], null);
            AssignEquipmentButton(quickWeapons[1], null);
            return;
        }
        else if (CheckNumberOfEquippables(eqpWeapons) == 1)
        {
            // With one weapon, it goes in quick button 0 and is handed to the player's weapon
            // handler. weaponSlot is reset to slot0 whichever array entry holds the weapon, and
            // button 1 is blanked.
            ItemInstance itemInst = ReturnFirstItemFound(eqpWeapons);
            AssignEquipmentButton(quickWeapons[0], itemInst);

            //Call function to Unholster and Holster current weapon
            if (MonoSingleton<DelusionPlayerWeapons>.Instance != null)
            {
                MonoSingleton<DelusionPlayerWeapons>.Instance.UpdateCurrentWeapon(itemInst);
            }

            MonoSingleton<DelusionStats>.Instance.characterStats.weaponSlot = WeaponSlot.slot0;

            AssignEquipmentButton(quickWeapons[1], null);
            CrosshairCheck();
            return;
        }
        else
        {
            // With two weapons, the one in the current weaponSlot fills quick button 0 and is
            // handed to the weapon handler, and the other fills button 1.
            WeaponSlot currentWeapon = MonoSingleton<DelusionStats>.Instance.characterStats.weaponSlot;
            WeaponSlot alternateWeapon;
            
            if (currentWeapon == WeaponSlot.slot0)
            {
                alternateWeapon = WeaponSlot.slot1;
            }
            else
            {
                alternateWeapon = WeaponSlot.slot0;
            }

            //Check current weapon slot if equipment is still equipped
            if (eqpWeapons[(int)currentWeapon] != null && eqpWeapons[(int)currentWeapon].isEquipped)
            {
                AssignEquipmentButton(quickWeapons[0], eqpWeapons[(int)currentWeapon]);
                //Call function to Unholster and Holster current weapon
                if (MonoSingleton<DelusionPlayerWeapons>.Instance != null)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.UpdateCurrentWeapon(eqpWeapons[(int)currentWeapon]);
                }
            }
            else
            {
                AssignEquipmentButton(quickWeapons[(int)currentWeapon], null);
            }

            //Check alternate weapon slot if equipment is still equipped
            if (eqpWeapons[(int)alternateWeapon] != null && eqpWeapons[(int)alternateWeapon].isEquipped)
            {
                AssignEquipmentButton(quickWeapons[1], eqpWeapons[(int)alternateWeapon]);
            }
            else
            {
                AssignEquipmentButton(quickWeapons[(int)alternateWeapon], null);
            }

        }

        // Reached only when at least one weapon is equipped; the no-weapon early return above
        // skips the crosshair check.
        CrosshairCheck();
    }

    #endregion Quick Swap

    //===========================================================================
    //===========================================================================
    // Additional Equipment item refresh calls

    //Deplete equipped item usage
    public void DepleteEquippedStackableItem(int slot, int amount)
    {
        //Deplete Item
        if (eqpUseables[slot].item.isStackable)
        {
            //Get InventoryItem first

            ItemInstance temp = new ItemInstance();

            // slot must index a filled entry of eqpUseables, as its item is read before any check.
            // The inventory entry is matched by item ID and rarity, so the amount comes off the
            // first matching entry, which need not be the same instance as the equipped one.
            List<ItemInstance> rawInvList = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList;

            for (int i = 0; i < rawInvList.Count; i++)
            {
                if (rawInvList[i].item.itemID == eqpUseables[slot].item.itemID && rawInvList[i].rarity == eqpUseables[slot].rarity)
                {
                    temp = rawInvList[i];
                    break;
                }
            }

            //Reduce amount of item
            if (temp.ReduceAmount_TrueIfDepleted(amount))
            {
                // When the stack runs out, the list's spare capacity is trimmed. The refresh below
                // runs either way, so non-stackable items also trigger it.
                MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList.TrimExcess();
            }
        }

        RefreshEquipment();
    }

    //ARROW Counter
    public void RefreshAmmo()
    {
        //Get Arrow
        ItemInstance arrow = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("ammo");
        // The counter uses the inventory's ammo item of any rarity and reads 0 when there is none,
        // but it is shown only while an ammo weapon is equipped.
        bool isAmmoWeaponEquipped = MonoSingleton<DelusionPlayerWeapons>.Instance.AmmoWeaponEquipped();
        int ammoAmount = 0;
        if (arrow != null)
        {
            ammoAmount = arrow.amount;
        }

        //Check if ammo weapon is equipped
        if (isAmmoWeaponEquipped)
        {
            ammoSlot.SetActive(true);
            ammoText.text = ammoAmount.ToString();
            return;
        }

        // Hidden otherwise; the text keeps its last value until the slot is shown again.
        ammoSlot.SetActive(false);


    }


    //ITEM Button refresh
    public void RefreshQuickItems()
    {
        // Button 0 gets the equipped useable at or after the stored quick slot, wrapping to the
        // start, and that index is written back to the stats. Button 1 gets the next equipped
        // useable after it, again wrapping.
        int equipCount = CheckNumberOfEquippables(eqpUseables);

        //Check for no equipped items
        if (equipCount == 0)
        {
            AssignEquipmentButton(quickItems[0], null);
            AssignEquipmentButton(quickItems[1], null);
            CrosshairCheck();
            return;
        }

        QuickSlot currentSlot = MonoSingleton<DelusionStats>.Instance.characterStats.itemQuickSlot;
        bool isItemEquipped = false;

        //Show curent item first
        if (eqpUseables[(int)currentSlot] != null && eqpUseables[(int)currentSlot].isEquipped)
        {
            AssignEquipmentButton(quickItems[0], eqpUseables[(int)currentSlot]);
            isItemEquipped = true;
        }

        //If current item is not equipped, search current slot
        if (isItemEquipped == false)
        {
            // Scans from the stored slot to the end; the search from 0 below covers the
            // wrap-around.
            isItemEquipped = SearchForCurrentItem((int)currentSlot, (int)currentSlot);
        }

        //If current item is not equipped, search from first slot
        if (isItemEquipped == false)
        {
            isItemEquipped = SearchForCurrentItem(0, (int)currentSlot);
        }

        //Check if only 1 item is equipped
        if (equipCount == 1)
        {
            AssignEquipmentButton(quickItems[1], null);
            CrosshairCheck();
            return;
        }

        //Show next item
        currentSlot = MonoSingleton<DelusionStats>.Instance.characterStats.itemQuickSlot;
        // For example, with useables in slots 1 and 4 and current 4, the next search starts at 5
        // and finds nothing, so the search from 0 puts slot 1 in button 1.
        int nextSlotPlus1 = (int)currentSlot + 1;

        if (nextSlotPlus1 > 5)
        {
            nextSlotPlus1 = 0;
        }

        //Search next slots
        if (SearchForNextItem(nextSlotPlus1, nextSlotPlus1) == false)
        {
            SearchForNextItem(0, nextSlotPlus1);
        }


        //Check throwable display
        CrosshairCheck();
    }

    /// <summary>
    /// Shows the crosshair when the current quick item is one of three throwable IDs or the current
    /// weapon is a bow; either condition alone is enough.
    /// </summary>
    void CrosshairCheck()
    {
        bool showCrosshair = false;
        //CROSSHAIR Check throwables/arrows
        int currentItemInt = (int)MonoSingleton<DelusionStats>.Instance.characterStats.itemQuickSlot;
        // Both stored indices are used directly as array indices, so they must stay within the
        // arrays' bounds.
        ItemInstance currentItem = eqpUseables[currentItemInt];
        if (currentItem != null)
        {
            if (currentItem.isEquipped)
            {
                if (currentItem.item.itemID == "throwableKnife" || currentItem.item.itemID == "throwableStar" || currentItem.item.itemID == "throwableBomb")
                {
                    showCrosshair = true;
                }
            }
        }

        int weaponInt = (int)MonoSingleton<DelusionStats>.Instance.characterStats.weaponSlot;
        ItemInstance weaponItem = eqpWeapons[weaponInt];
        if (weaponItem != null && weaponItem.isEquipped)
        {
            if (weaponItem.item.itemID == "bow")
            {
                showCrosshair = true;
            }
        }

        //Toggle Crosshair
        MonoSingleton<DelusionPlayerWeapons>.instance.ToggleCrosshairUI(showCrosshair);
    }


    //============================================================================
    //============================================================================
    //Subfunctions


    //Show Spell Quickslots
    private void RefreshQuickSpells()
    {
        // Uses the same selection as RefreshQuickItems, applied to spells and writing
        // spellQuickSlot, but runs no crosshair check.
        int equipCount = CheckNumberOfEquippables(eqpSpells);

        //Check for no equipped items
        if (equipCount == 0)
        {
            AssignEquipmentButton(quickSpells[0], null);
            AssignEquipmentButton(quickSpells[1], null);
            return;
        }

        QuickSlot currentSlot = MonoSingleton<DelusionStats>.Instance.characterStats.spellQuickSlot;
        bool isSpellEquipped = false;

        //Show curent spell first
        if (eqpSpells[(int)currentSlot] != null && eqpSpells[(int)currentSlot].isEquipped)
        {
            AssignEquipmentButton(quickSpells[0], eqpSpells[(int)currentSlot]);
            isSpellEquipped = true;
        }

        //If current spell is not equipped, search current slot
        if (isSpellEquipped == false)
        {
            isSpellEquipped = SearchForCurrentSpell((int)currentSlot, (int)currentSlot);
        }

        //If current spell is not equipped, search from first slot
        if (isSpellEquipped == false)
        {
            isSpellEquipped = SearchForCurrentSpell(0, (int)currentSlot);
        }

        //Check if only 1 item is equipped
        if (equipCount == 1)
        {
            AssignEquipmentButton(quickSpells[1], null);
            return;
        }

        //Show next item
        currentSlot = MonoSingleton<DelusionStats>.Instance.characterStats.spellQuickSlot;
        // Read again because the searches above may have changed spellQuickSlot.
        int nextSlotPlus1 = (int)currentSlot + 1;

        if (nextSlotPlus1 > 5)
        {
            nextSlotPlus1 = 0;
        }

        //Search next slots
        if (SearchForNextSpell(nextSlotPlus1, nextSlotPlus1) == false)
        {
            SearchForNextSpell(0, nextSlotPlus1);
        }
    }


    //Count number of equipped items in an item array
    int CheckNumberOfEquippables(ItemInstance[] itemArray)
    {
        // Entries that are still referenced but flagged unequipped are not counted, so these
        // counts follow isEquipped and not only non-null slots.
        int numEquipItem = 0;
        for (int i = 0; i < itemArray.Length; i++)
        {
            if (itemArray[i] != null && itemArray[i].isEquipped)
            {
                numEquipItem++;
            }
        }

        return numEquipItem;
    }

    //Search through 0-5 slot numbers for first item found
    ItemInstance ReturnFirstItemFound(ItemInstance[] itemArray)
    {
        // Returns the lowest-index equipped entry, or null when none is equipped.
        for (int i = 0; i < itemArray.Length; i++)
        {
            if (itemArray[i] != null && itemArray[i].isEquipped)
            {
                return itemArray[i];
            }
        }

        return null;
    }

    //Return true if item found
    bool SearchForCurrentItem(int startSearchPos, int slotNum)
    {
        // Finding an item moves the stored quick slot to it, so the next switch continues from
        // there.
        for (int i = startSearchPos; i < eqpUseables.Length; i++)
        {
            if (eqpUseables[i] != null && eqpUseables[i].isEquipped)
            {
                //Current slot = new slot
                MonoSingleton<DelusionStats>.Instance.characterStats.itemQuickSlot = (QuickSlot)i;
                AssignEquipmentButton(quickItems[0], eqpUseables[i]);

                return true;
            }
        }

        return false;
    }
    bool SearchForNextItem(int startSearchPos, int slotNum)
    {
        // Unlike SearchForCurrentItem, this fills only quick button 1 and leaves the stored quick
        // slot unchanged.
        for (int i = startSearchPos; i < eqpUseables.Length; i++)
        {
            if (eqpUseables[i] != null && eqpUseables[i].isEquipped)
            {
                AssignEquipmentButton(quickItems[1], eqpUseables[i]);

                return true;
            }
        }

        return false;
    }

    bool SearchForCurrentSpell(int startSearchPos, int slotNum)
    {
        // Spell counterpart of SearchForCurrentItem: moves spellQuickSlot to the found index and
        // fills quick spell button 0.
        for (int i = startSearchPos; i < eqpSpells.Length; i++)
        {
            if (eqpSpells[i] != null && eqpSpells[i].isEquipped)
            {
                //Current slot = new slot
                MonoSingleton<DelusionStats>.Instance.characterStats.spellQuickSlot = (QuickSlot)i;
                AssignEquipmentButton(quickSpells[0], eqpSpells[i]);

                return true;
            }
        }

        return false;
    }
    bool SearchForNextSpell(int startSearchPos, int slotNum)
    {
        // Fills quick spell button 1 only; spellQuickSlot is unchanged.
        for (int i = startSearchPos; i < eqpSpells.Length; i++)
        {
            if (eqpSpells[i] != null && eqpSpells[i].isEquipped)
            {
                AssignEquipmentButton(quickSpells[1], eqpSpells[i]);

                return true;
            }
        }

        return false;
    }


    //Return first available equipment slot
    public EquippedSlot ReturnEmptyEquipSlot(ItemInstance itemInst)
    {
        // Picks the lowest empty slot of the item's category. When all are full it returns the
        // first slot, so EquipItem then replaces that occupant. For example, useables 0 to 2
        // filled and 3 empty gives Useable4. Head and Body have a single slot each and are
        // returned whether empty or not.
        switch (itemInst.item.subItemCategory)
        {
            case SubItemCategory.Weapon:
                if (eqpWeapons[0] == null)
                {
                    return EquippedSlot.Weapon1;
                }
                else if (eqpWeapons[1] == null)
                {
                    return EquippedSlot.Weapon2;
                }
                else
                {
                    return EquippedSlot.Weapon1;
                }
            case SubItemCategory.Head:
                return EquippedSlot.Head;
            case SubItemCategory.Body:
                return EquippedSlot.Body;
            case SubItemCategory.Useable:

                if (eqpUseables[0] == null)
                {
                    return EquippedSlot.Useable1;
                }
                else if (eqpUseables[1] == null)
                {
                    return EquippedSlot.Useable2;
                }
                else if (eqpUseables[2] == null)
                {
                    return EquippedSlot.Useable3;
                }
                else if (eqpUseables[3] == null)
                {
                    return EquippedSlot.Useable4;
                }
                else if (eqpUseables[4] == null)
                {
                    return EquippedSlot.Useable5;
                }
                else if (eqpUseables[5] == null)
                {
                    return EquippedSlot.Useable6;
                }
                else
                {
                    return EquippedSlot.Useable1;
                }
            case SubItemCategory.Spell:
                if (eqpSpells[0] == null)
                {
                    return EquippedSlot.Spell1;
                }
                else if (eqpSpells[1] == null)
                {
                    return EquippedSlot.Spell2;
                }
                else if (eqpSpells[2] == null)
                {
                    return EquippedSlot.Spell3;
                }
                else if (eqpSpells[3] == null)
                {
                    return EquippedSlot.Spell4;
                }
                else if (eqpSpells[4] == null)
                {
                    return EquippedSlot.Spell5;
                }
                else if (eqpSpells[5] == null)
                {
                    return EquippedSlot.Spell6;
                }
                else
                {
                    return EquippedSlot.Spell1;
                }
            case SubItemCategory.Accessory:
                if (eqpAccessories[0] == null)
                {
                    return EquippedSlot.Accessory1;
                }
                else if (eqpAccessories[1] == null)
                {
                    return EquippedSlot.Accessory2;
                }
                else
                {
                    return EquippedSlot.Accessory1;
                }
            case SubItemCategory.Ring:
                if (eqpRings[0] == null)
                {
                    return EquippedSlot.Ring1;
                }
                else if (eqpRings[1] == null)
                {
                    return EquippedSlot.Ring2;
                }
                else
                {
                    return EquippedSlot.Ring1;
                }
            default:
                // Categories without an equipment slot give None.
                return EquippedSlot.None;
        }
    }

}

/*
 * Stores the player's equipped items by slot, with fixed-size arrays for accessories, rings,
 * useables and spells. CombineEquipmentIntoList flattens the occupied slots into equipmentAsList.
 * FindSpecificItem maps an item instance back to its slot and writes the answer into the shared
 * specificItemToReturn object. ClearEquipment empties the slots but leaves equipmentAsList as it
 * was until the next combine.
 */
using System.Collections.Generic;
using UnityEngine;
using XNode;

[System.Serializable]
public class SpecificItemData
{
    public EquippedSlot slotToReturn;
    public ItemInstance itemInstToReturn;
}

[System.Serializable]
[CreateAssetMenu(fileName = "EquipmentData", menuName = "CharacterDataObjs/New EquipmentData", order = 2)]
public class EquipmentData : ScriptableObject {

    /// <summary>
    /// FindSpecificItem reuses this one object on every call. A result kept by a caller is
    /// overwritten by the next lookup.
    /// </summary>
    public SpecificItemData specificItemToReturn;


    [Header("Equipment Slots")]
    public ItemInstance eqpWeapon1;
    public ItemInstance eqpWeapon2;
    public ItemInstance eqpHead;
    public ItemInstance eqpBody;
    /// <summary>
    /// Array lengths set the slot counts: 2 accessories, 2 rings, 4 useables, 4 spells. The
    /// index-to-slot chains in FindSpecificItem map only these indices.
    /// </summary>
    public ItemInstance[] eqpAccessories = new ItemInstance[2];
    public ItemInstance[] eqpRings = new ItemInstance[2];
    public ItemInstance[] eqpUseables = new ItemInstance[4];
    public ItemInstance[] eqpSpells = new ItemInstance[4];

    public List<ItemInstance> equipmentAsList = new List<ItemInstance>();


    public void ClearEquipment()
    {
        Debug.LogWarning("Clearing Equipment");
        eqpWeapon1 = null;
        eqpWeapon2 = null;
        eqpHead = null;
        eqpBody = null;
        // Fresh arrays are assigned, so any reference held to the old arrays still sees the old
        // items.
        eqpAccessories = new ItemInstance[2];
        eqpRings = new ItemInstance[2];
        eqpUseables = new ItemInstance[4];
        eqpSpells = new ItemInstance[4];
    }

    public void CombineEquipmentIntoList()
    {
        // Clearing first lets repeated calls rebuild the list without duplicates. The order is
        // weapons, head, body, useables, spells, accessories, rings.
        equipmentAsList.Clear();

        AddIfItemNotNull(eqpWeapon1);
        AddIfItemNotNull(eqpWeapon2);
        AddIfItemNotNull(eqpHead);
        AddIfItemNotNull(eqpBody);
        foreach (ItemInstance useable in eqpUseables) { AddIfItemNotNull(useable); }
        foreach (ItemInstance spell in eqpSpells) { AddIfItemNotNull(spell); }
        foreach (ItemInstance accesory in eqpAccessories) { AddIfItemNotNull(accesory); }
        foreach (ItemInstance ring in eqpRings) { AddIfItemNotNull(ring); }
    }

    void AddIfItemNotNull(ItemInstance itemInst)
    {
        // Empty slots hold null. An instance whose item is null also counts as empty and is left
        // out.
        if (itemInst == null) { return; }

        if (itemInst.item !=null)
        {
            equipmentAsList.Add(itemInst);
        }
    }

    public SpecificItemData FindSpecificItem(ItemInstance itemToFind)
    {
        // The shared result is reset first, so a miss returns a null item with EquippedSlot.None
        // rather than the previous answer.
        specificItemToReturn.itemInstToReturn = null;
        specificItemToReturn.slotToReturn = EquippedSlot.None;

        // Slots are checked in a fixed order and the first match returns. If itemToFind is null,
        // it matches the first empty slot; for example, with no first weapon it returns Weapon1.
        if (eqpWeapon1 == itemToFind)
        { specificItemToReturn.itemInstToReturn = eqpWeapon1; specificItemToReturn.slotToReturn = EquippedSlot.Weapon1; return specificItemToReturn; }
        if (eqpWeapon2 == itemToFind)
        { specificItemToReturn.itemInstToReturn = eqpWeapon2; specificItemToReturn.slotToReturn = EquippedSlot.Weapon2; return specificItemToReturn; }
        if (eqpHead == itemToFind)
        { specificItemToReturn.itemInstToReturn = eqpHead; specificItemToReturn.slotToReturn = EquippedSlot.Head; return specificItemToReturn; }
        if (eqpBody == itemToFind)
        { specificItemToReturn.itemInstToReturn = eqpBody; specificItemToReturn.slotToReturn = EquippedSlot.Body; return specificItemToReturn; }

        // Each array is scanned from its last index down. If the same instance is in useables 1
        // and 3, the result is Useable4.
        for (int i = eqpUseables.Length - 1; i >= 0; i--)
        {
            if (eqpUseables[i] == itemToFind)
            {
                specificItemToReturn.itemInstToReturn = eqpUseables[i];
                if (i == 0) { specificItemToReturn.slotToReturn = EquippedSlot.Useable1; }
                else if (i == 1) { specificItemToReturn.slotToReturn = EquippedSlot.Useable2; }
                else if (i == 2) { specificItemToReturn.slotToReturn = EquippedSlot.Useable3; }
                else if (i == 3) { specificItemToReturn.slotToReturn = EquippedSlot.Useable4; }
                return specificItemToReturn;
            }
        }

        for (int i = eqpSpells.Length - 1; i >= 0; i--)
        {
            if (eqpSpells[i] == itemToFind)
            {
                specificItemToReturn.itemInstToReturn = eqpSpells[i];
                if (i == 0) { specificItemToReturn.slotToReturn = EquippedSlot.Spell1; }
                else if (i == 1) { specificItemToReturn.slotToReturn = EquippedSlot.Spell2; }
                else if (i == 2) { specificItemToReturn.slotToReturn = EquippedSlot.Spell3; }
                else if (i == 3) { specificItemToReturn.slotToReturn = EquippedSlot.Spell4; }
                return specificItemToReturn;
            }
        }

        for (int i = eqpAccessories.Length - 1; i >= 0; i--)
        {
            if (eqpAccessories[i] == itemToFind)
            {
                specificItemToReturn.itemInstToReturn = eqpAccessories[i];
                if (i == 0) { specificItemToReturn.slotToReturn = EquippedSlot.Accessory1; }
                else if (i == 1) { specificItemToReturn.slotToReturn = EquippedSlot.Accessory2; }
                return specificItemToReturn;
            }
        }
        for (int i = eqpRings.Length - 1; i >= 0; i--)
        {
            if (eqpRings[i] == itemToFind)
            {
                specificItemToReturn.itemInstToReturn = eqpRings[i];
                if (i == 0) { specificItemToReturn.slotToReturn = EquippedSlot.Ring1; }
                else if (i == 1) { specificItemToReturn.slotToReturn = EquippedSlot.Ring2; }
                return specificItemToReturn;
            }
        }

        // Reached only when no slot holds the item. The result is logged, then returned still
        // holding null and EquippedSlot.None.
        Debug.LogError(itemToFind.ReturnItemName() + " does not exist in inventory");
        return specificItemToReturn;
        
    }
}

/*
 * Works out which rarity upgrades one item can currently get, given what the player is carrying.
 * CalculatePossibleUpgrades first takes a snapshot of the inventory's USEABLE entries. It then
 * picks one of three ladders by craft type. Each ladder chooses the recipe or recipes for the
 * current rarity and tests them with CheckEnoughMaterials against that snapshot. UpgradesPossible
 * then folds the six per-target results into one flag. CheckEnoughMaterials reads only the shared
 * snapshot, so it means nothing until CalculatePossibleUpgrades has filled it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CraftingUpgrades
{
    /// <summary>
    /// The six per-target results start at NotEnoughMats, the enum's zero value. Only the targets
    /// reachable from the current rarity are ever assigned, so UpgradesPossible treats every other
    /// target as unavailable.
    /// </summary>
    public CraftPossible commonPossible;
    public CraftPossible finePossible;
    public CraftPossible shroomPossible;
    public CraftPossible clockPossible;
    public CraftPossible voidPossible;
    public CraftPossible emberianPossible;

    public CraftType craftType;
    public ItemRarity thisRarity;
    public string itemName;
    public bool upgradesPossible;
    
    /// <summary>
    /// Snapshot of USEABLE inventory entries, refilled on each CalculatePossibleUpgrades call.
    /// While it is empty, CheckEnoughMaterials finds nothing and returns NotEnoughMats.
    /// </summary>
    List<ItemInstance> inventoryUseables = new List<ItemInstance>();

    /// <summary>
    /// Only stores the inputs; no inventory check happens until CalculatePossibleUpgrades is
    /// called.
    /// </summary>
    public CraftingUpgrades(ItemRarity itemRarity, CraftType upgradeType, string itemName)
    {
        thisRarity = itemRarity;
        craftType = upgradeType;
        this.itemName = itemName;
    }

    public void CalculatePossibleUpgrades()
    {
        // get all useable type items
        inventoryUseables = DelusionInventory.Instance.inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.USEABLE);

        // Craft and None both take the default branch, so both are checked against the weapon
        // recipes.
        switch (craftType)
        {
            case CraftType.Weave :
                CaluclateWeave();
                break;

            case CraftType.CraftArmour:
                CalculateCraftArmour();
                break;
                
            default:
                CalculateCraft();
                break;
        }
        
        // Runs after the ladder so the flag reflects the results just computed. The result fields
        // are never reset, so on a reused object the values from an earlier call still count.
        UpgradesPossible();
    }

    /// <summary>
    /// The two Emberian armour pieces have a single step to Emberian, checked with armourEmberian
    /// unless they are already Emberian. Every other armour item can only go from Poor to common,
    /// using armourCommon.
    /// </summary>
    void CalculateCraftArmour()
    {
        if(itemName == "hatEmberian" || itemName == "clothesEmberian")
        {
            if(thisRarity != ItemRarity.Emberian)
            {
                emberianPossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.armourEmberian);
            }
        }
        else
        {
            switch (thisRarity)
            {
                case ItemRarity.Poor :
                    commonPossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.armourCommon);
                    break;
                    
                default :
                    // item has already reached max upgrade
                    break;
            }
        }
    }

    /// <summary>
    /// The flag is true when any target holds something other than NotEnoughMats, which with two
    /// enum members means Possible. Example: only finePossible is Possible, so the flag ends true.
    /// </summary>
    public void UpgradesPossible()
    {
        upgradesPossible = false;

        if(commonPossible != CraftPossible.NotEnoughMats)
        {
            upgradesPossible = true;
        }

        if(finePossible != CraftPossible.NotEnoughMats)
        {
            upgradesPossible = true;
        }
        
        if(shroomPossible != CraftPossible.NotEnoughMats)
        {
            upgradesPossible = true;
        }
        
        if(clockPossible != CraftPossible.NotEnoughMats)
        {
            upgradesPossible = true;
        }

        if(voidPossible != CraftPossible.NotEnoughMats)
        {
            upgradesPossible = true;
        }

        if(emberianPossible != CraftPossible.NotEnoughMats)
        {
            upgradesPossible = true;
        }
    }

    /// <summary>
    /// Clothing ladder: Poor is checked against clothingCommon and Common against clothingFine.
    /// Fine and higher rarities get no check, so they stay NotEnoughMats.
    /// </summary>
    void CaluclateWeave()
    {
        switch (thisRarity)
        {
            case ItemRarity.Poor :
                commonPossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.clothingCommon);
                break;

            case ItemRarity.Common :
                finePossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.clothingFine);
                break;

            default :
                // item has already reached max upgrade
                break;
        }
    }

    /// <summary>
    /// Weapon ladder: Poor goes to common, Common to fine, Fine to Emberian. Emberian branches into
    /// three alternatives checked independently, so more than one can be Possible at once. The
    /// three branch rarities have no further step.
    /// </summary>
    void CalculateCraft()
    {
        // beginner to fine
        switch (thisRarity)
        {
            case ItemRarity.Poor :
                commonPossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.weaponCommon);
                break;

            case ItemRarity.Common :
                finePossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.weaponFine);
                break;

            case ItemRarity.Fine :
                emberianPossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.weaponEmberian);
                break;

            case ItemRarity.Emberian :
                shroomPossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.weaponShroom);
                clockPossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.weaponClockwork);
                voidPossible = CheckEnoughMaterials(DelusionItemDatabase.Instance.itemUpgradeData.weaponVoid);
                break;

            case ItemRarity.Shroomweave :
            case ItemRarity.Clockwork :
            case ItemRarity.Void :
                break;
        }
    }

    /// <summary>
    /// A single inventory stack must match the recipe's id and rarity and hold at least the
    /// required amount. Separate stacks of the same material are not summed. Example: a recipe
    /// needs 3, and the player has two matching stacks of 2, so the result is NotEnoughMats.
    /// </summary>
    CraftPossible CheckEnoughMaterials(ItemUpgradeMats matsNeeded)
    {
        CraftPossible craftPossible = CraftPossible.NotEnoughMats;

        //find all the mats needeed in player inventory
        for (int i = 0; i < inventoryUseables.Count; i++)
        {
            if(inventoryUseables[i].item.itemID == matsNeeded.itemID &&
                inventoryUseables[i].rarity == matsNeeded.rarity && 
                inventoryUseables[i].amount >= matsNeeded.amount) 
            {
                // is there enough mats to craft?
                craftPossible = CraftPossible.Possible;
                break;
            }
        }

        return craftPossible;
    }
}

/// <summary>
/// NotEnoughMats is the zero value, which is what any unassigned result field holds.
/// </summary>
public enum CraftPossible
{
    NotEnoughMats,
    Possible
}

/// <summary>
/// ItemInstance.CalculateCraftType returns None for anything that is not a weapon or listed
/// clothing.
/// </summary>
public enum CraftType
{
    None,
    Craft,
    CraftArmour,
    Weave
}

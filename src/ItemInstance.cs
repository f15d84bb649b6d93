/*
 * A player-held stack of one Item at a given rarity, serialisable with the inventory. Most lookups
 * (sprite, name, buy value, description, stat) index the item's per-rarity arrays by the rarity's
 * integer value and fall back to index 0. It builds a CraftingUpgrades for itself and picks the
 * upgrade recipe to display. It reduces stack amounts while mirroring them into saved facts. On
 * equip and unequip it adds or removes stat modifiers whose source is this instance.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemInstance : IComparable<ItemInstance>
{
    /// <summary>
    /// Serves as the database key in CalculateItemInstance and as the fact key in
    /// ReduceAmount_TrueIfDepleted.
    /// </summary>
    public string itemInstanceID; // m_ d_ s_
    public Item item;
    public InstantUse instantUse;
    public ItemRarity rarity;
    public int amount;
    public bool isEquipped;
    public EquippedSlot equippedSlot;
    
    public bool notEnoughUpgradeMats = false;
    public bool soldToShop = false;
    public BarterValue barterValue;

    /// <summary>
    /// Created in OnEquip; CloneItem shares the same reference.
    /// </summary>
    StatModifier statModifier;
    public enum InstantUse
    {
        None,
        Coin,
        Delusion,
        Pick,
        QuestOnly
    }

    public enum BarterValue
    {
        Normal,
        Expensive,
        Cheap
    }
    public SkillType skillModifier => item.skillModifier;

    public int skillModAmount => item.skillModAmount;

    public float rarityMultiplier => item.skillModMultiplier;

    /// <summary>
    /// The item argument is not stored; only its ID is kept. CalculateItemInstance re-fetches the
    /// item from the database and may change the rarity, so the stored rarity can differ from
    /// quality.
    /// </summary>
    public ItemInstance(Item item, ItemRarity quality, int amount)
    {
        this.rarity = quality;
        this.amount = amount;
        itemInstanceID = item.itemID;
        CalculateItemInstance();
    }

    /// <summary>
    /// Used by serialisation and by the object initializer in CloneItem.
    /// </summary>
    public ItemInstance(){}

    /// <summary>
    /// Copies every field except the equip state, so a clone never counts as equipped. The item and
    /// statModifier references are shared with the original.
    /// </summary>
    public ItemInstance CloneItem()
    {
        return new ItemInstance { 
            itemInstanceID = itemInstanceID, 
            item = item, 
            instantUse = instantUse,
            rarity = rarity, 
            amount = amount,
            isEquipped = false,
            equippedSlot = EquippedSlot.None,
            statModifier = statModifier,
            notEnoughUpgradeMats = notEnoughUpgradeMats,
            barterValue = barterValue,
            soldToShop = soldToShop
        };
    }

    /// <summary>
    /// A greater rarity value sorts first. Example: this is rarity 2 and other is rarity 1; 2 &lt;=
    /// 1 is false, so the result is -1 and this comes first. Equal rarities give 0, and the earlier
    /// equality test makes &lt;= act as &lt;.
    /// </summary>
    public int CompareTo(ItemInstance other)
    {
        if(this.rarity == other.rarity)
        {
            return 0;
        }

        if(this.rarity <= other.rarity)
        {
            return 1;
        }
        
        return -1;
    }

    /// <summary>
    /// Uses the sprite ID for the current rarity when the array is long enough and the entry is
    /// non-empty, otherwise index 0. Example: rarity 3 with a two-entry array uses spriteIDs[0].
    /// </summary>
    public Sprite ReturnItemSprite()
    {
        if(item.spriteIDs.Length > (int)rarity && !string.IsNullOrEmpty(item.spriteIDs[(int)rarity]))
        {
            return DelusionItemDatabase.Instance.ReturnSprite(item.spriteIDs[(int)rarity]);
        }
        else if(!string.IsNullOrEmpty(item.spriteIDs[0]))
        {
            return DelusionItemDatabase.Instance.ReturnSprite(item.spriteIDs[0]);
        }
        else
        {
            Debug.LogWarning(item.itemID + " has no Sprite ID!");
            return null;
        }
    }

    public string ReturnItemName()
    {
        if(item.itemNames.Length > (int)rarity && !string.IsNullOrEmpty(item.itemNames[(int)rarity]))
        {
            return item.itemNames[(int)rarity];
        }
        else if(!string.IsNullOrEmpty(item.itemNames[0]))
        {
            return item.itemNames[0];
        }
        else
        {
            Debug.LogWarning(item.itemID + " has no name!");
            return "Null Item Name";
        }
    }

    /// <summary>
    /// An array too short for the rarity logs an error and falls back to the first value.
    /// </summary>
    public int ReturnItemBuyValue()
    {
        if(item.buyValues.Length > (int)rarity)
        {
            return item.buyValues[(int)rarity];
        }
        else
        {
            Debug.LogError("Item has wrong buy value array length.");
            return item.buyValues[0];
        }
    }

    public string ReturnItemDescription()
    {
        if(item.itemDescriptions.Length > (int)rarity && !string.IsNullOrEmpty(item.itemDescriptions[(int)rarity]))
        {
            return item.itemDescriptions[(int)rarity];
        }
        else if(!string.IsNullOrEmpty(item.itemDescriptions[0]))
        {
            return item.itemDescriptions[0];
        }
        else
        {
            Debug.LogError(item.itemID + " has no itemDescriptions!");
            return "Null Item Description";
        }
    }

    /// <summary>
    /// An array too short for the rarity falls back to the first value silently, unlike the buy
    /// value lookup.
    /// </summary>
    public int ReturnStatValue()
    {
        if(item.statValues.Length > (int)rarity)
        {
            return item.statValues[(int)rarity];
        }
        
        return item.statValues[0];
    }

    /// <summary>
    /// Mirrors the reduction into saved facts by default.
    /// </summary>
    public bool ReduceAmount_TrueIfDepleted(int amountToReduce)
    {
        return ReduceAmount_TrueIfDepleted(amountToReduce, true);
    }

    /// <summary>
    /// Only stackable items change. The saved fact is adjusted only if it already exists, and it is
    /// clamped at 0, while amount itself is not clamped. Example: amount 3, reduce 3, so amount
    /// becomes 0 and the method returns true. Non-stackable items log a warning, keep their amount
    /// and return false.
    /// </summary>
    public bool ReduceAmount_TrueIfDepleted(int amountToReduce, bool saveFact)
    {
        if(item.isStackable)
        {
            if(saveFact)
            {
                if(DelusionSave.Instance.Facts.GetFact(this.itemInstanceID, out int factAmount))
                {
                    factAmount -= amountToReduce;

                    if(factAmount < 0)
                    {
                        factAmount = 0;
                    }

                    DelusionSave.Instance.Facts.SetFact(this.itemInstanceID, factAmount);
                } 
            }

            Debug.Log("amountBeforeReduce: " + amount);
            amount -= amountToReduce;
            Debug.Log("amountAfterReduce: " + amount);

            if(amount < 1) // depleted
            {
                return true;
            }
        }
        else
        {
            Debug.LogWarning(item.itemID + " is having its amount reduced, but it's not stackable.");
        }
        
        return false;
    }

    /// <summary>
    /// Gives the same scaled value OnEquip applies, so the UI can show it without equipping.
    /// </summary>
    public int ReturnMajorStatMod()
    {
        return MultiplyModByRarity(item.skillModAmount);
    }

    /// <summary>
    /// Fetches the item by ID and then corrects rarity. Emberian ore becomes Fine, a Common
    /// hatEmberian becomes Emberian, and any item without rarity is forced to Poor. The Poor rule
    /// runs last, so it overrides the others. An empty or unknown ID logs an error, leaves item
    /// unchanged and returns false.
    /// </summary>
    public bool CalculateItemInstance()
    {
        if(!string.IsNullOrEmpty(this.itemInstanceID) && DelusionItemDatabase.Instance.GetItem(this.itemInstanceID) != null)
        {
            this.item = DelusionItemDatabase.Instance.GetItem(this.itemInstanceID);

            if(item.itemID == "ore" && this.rarity == ItemRarity.Emberian)
            {
                this.rarity = ItemRarity.Fine;
            }

            if(item.itemID == "hatEmberian" && this.rarity == ItemRarity.Common)
            {
                this.rarity = ItemRarity.Emberian;
            }

            if(!item.hasRarity) // if item doesn't have rarity, set it's rarity to poor
            {
                this.rarity = ItemRarity.Poor;
            }
            
            return true;
        }
        else
        {
            Debug.LogError(itemInstanceID + ": itemInstance could not retrieve item from database.");
            return false;
        }
    }

    /// <summary>
    /// This list includes the two Emberian pieces. Both CalculateCraftType and
    /// ReturnUpgradeMatsNeeded rely on it.
    /// </summary>
    bool CheckIfArmourClothing(string nameToCheck)
    {
        if(nameToCheck == "clothesEmberian" || nameToCheck == "hatEmberian" || nameToCheck == "clothesDef" || nameToCheck == "hatDef" || nameToCheck == "clothesMight" || nameToCheck == "hatMight")
        {
            return true;
        }

        return false;
    }

    bool CheckIfUpgradeableClothing(string nameToCheck)
    {
        if(nameToCheck == "clothesPersona" || nameToCheck == "hatPersona" || nameToCheck == "clothesWisdom" || nameToCheck == "hatWisdom" || nameToCheck == "clothesGuile" || nameToCheck == "hatGuile")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Weapons are Craft. Head and body items are checked against the armour list before the
    /// upgradeable list. Everything else, including unlisted clothing, is None.
    /// </summary>
    public CraftType CalculateCraftType()
    {
        if(item.subItemCategory == SubItemCategory.Weapon)
        {
            return CraftType.Craft;
        }
        
        if(item.subItemCategory == SubItemCategory.Body || item.subItemCategory == SubItemCategory.Head)
        {
            if(CheckIfArmourClothing(item.itemID))
            {
                return CraftType.CraftArmour;
            }

            if(CheckIfUpgradeableClothing(item.itemID))
            {
                return CraftType.Weave;
            }
        }

        return CraftType.None;
    }

    /// <summary>
    /// Builds a fresh CraftingUpgrades on each call, which takes a new inventory snapshot.
    /// </summary>
    public CraftingUpgrades CalculatePossibleUpgrades()
    {
        var craftingUpgrades = new CraftingUpgrades(rarity, CalculateCraftType(), item.itemID);
        craftingUpgrades.CalculatePossibleUpgrades();

        return craftingUpgrades;
    }

    public bool CheckIfAnyUpgradesPossible()
    {
        CraftingUpgrades craftingUpgrades = CalculatePossibleUpgrades();
        return craftingUpgrades.upgradesPossible;
    }

    // used to display what mats you need
    public ItemUpgradeMats ReturnUpgradeMatsNeeded()
    {
        //weapons
        if(item.subItemCategory == SubItemCategory.Weapon)
        {
            // Keyed by the current rarity, while CraftingUpgrades keys by the next step. Here
            // Common maps to weaponCommon, and Poor also reaches weaponCommon through default.
            switch (rarity)
            {
                case ItemRarity.Common :
                    return DelusionItemDatabase.Instance.itemUpgradeData.weaponCommon;
                    
                case ItemRarity.Fine :
                    return DelusionItemDatabase.Instance.itemUpgradeData.weaponFine;
                    
                case ItemRarity.Shroomweave :
                    return DelusionItemDatabase.Instance.itemUpgradeData.weaponShroom;
                    
                case ItemRarity.Clockwork :
                    return DelusionItemDatabase.Instance.itemUpgradeData.weaponClockwork;
                    
                case ItemRarity.Void :
                    return DelusionItemDatabase.Instance.itemUpgradeData.weaponVoid;

                case ItemRarity.Emberian :
                    return DelusionItemDatabase.Instance.itemUpgradeData.weaponEmberian;

                default :
                    return DelusionItemDatabase.Instance.itemUpgradeData.weaponCommon;
            }
        }
        // armour clothing
        else if(item.itemID == "hatEmberian" || item.itemID == "clothesEmberian")
        {
            // Emberian pieces show armourEmberian once they are Emberian and armourCommon
            // otherwise.
            if(rarity == ItemRarity.Emberian)
            {
                return DelusionItemDatabase.Instance.itemUpgradeData.armourEmberian;
            }

            return DelusionItemDatabase.Instance.itemUpgradeData.armourCommon;
        }
        //stats / skills
        else if(item.subItemCategory == SubItemCategory.Head || item.subItemCategory == SubItemCategory.Body)
        {
            bool isStats;
            // Any head or body item not in the armour list counts as a stats item, whether or not
            // it is in the upgradeable list.
            if(CheckIfArmourClothing(item.itemID))
            {
                isStats = false;
            }
            else
            {
                isStats = true;
            }

            // Only Common and Fine have recipes here; every other rarity gets itemNull.
            switch (rarity)
            {
                case ItemRarity.Common :

                    if(isStats)
                    {
                        if(item.subItemCategory == SubItemCategory.Head)
                        {
                            return DelusionItemDatabase.Instance.itemUpgradeData.hatsCommon;
                        }
                        else
                        {
                            return DelusionItemDatabase.Instance.itemUpgradeData.clothingCommon;
                        }
                    }

                    return DelusionItemDatabase.Instance.itemUpgradeData.armourCommon;
                    
                case ItemRarity.Fine :

                    Debug.Log("[FINE CLOTHES]");

                    if(isStats)
                    {
                        if(item.subItemCategory == SubItemCategory.Head)
                        {
                            return DelusionItemDatabase.Instance.itemUpgradeData.hatsFine;
                        }
                        else
                        {
                            return DelusionItemDatabase.Instance.itemUpgradeData.clothingFine;
                        }
                    }

                    return DelusionItemDatabase.Instance.itemUpgradeData.armourFine;
                    
                default :
                    return DelusionItemDatabase.Instance.itemUpgradeData.itemNull;
            }
        }

        // Items that are neither weapons nor head or body items have no recipe to show.
        return null;
    }

    #region Equipment
    /// <summary>
    /// Buffs are notified first. One StatModifier with this instance as its source is then added to
    /// one stat, or to several for Skills, Stats and Attributes, which share that same modifier
    /// object. Non-weapon equipment with a positive stat value also adds a separate armour
    /// modifier.
    /// </summary>
    public void OnEquip()
    {
        isEquipped = true;

        // Example: skillModAmount 4, skillModMultiplier 1.2, Fine rarity gives 4 × 1.8 = 7.2,
        // floored to 7.
        int mod = MultiplyModByRarity(item.skillModAmount);
        
        statModifier = new StatModifier(mod, StatModifier.StatModType.Equipment, this, StatModifier.StatModScaling.Constant);

        // set buffs for certain items
        DelusionBuffs.Instance.ItemEquippedOrRemoved(item.itemID, rarity, true);

        switch(item.skillModifier)
        {
            case SkillType.Health:
                DelusionStats.Instance.characterStats.maxHealth.AddModifier(statModifier);
                break;

            case SkillType.Mana :
                DelusionStats.Instance.characterStats.maxMana.AddModifier(statModifier);
                break;

            case SkillType.Stamina :
                DelusionStats.Instance.characterStats.maxStamina.AddModifier(statModifier);
                break;

            case SkillType.Agility:
                DelusionStats.Instance.characterStats.agility.AddModifier(statModifier);
                break;

            case SkillType.Regen :
                DelusionStats.Instance.characterStats.regen.AddModifier(statModifier);
                break;

            case SkillType.Casting :
                DelusionStats.Instance.characterStats.casting.AddModifier(statModifier);
                break;

            case SkillType.Damage :
                DelusionStats.Instance.characterStats.damage.AddModifier(statModifier);
                break;

            case SkillType.Lockpick :
                DelusionStats.Instance.characterStats.lockpick.AddModifier(statModifier);
                break;

            case SkillType.Charm :
                DelusionStats.Instance.characterStats.charm.AddModifier(statModifier);
                break;

            case SkillType.Lore :
                DelusionStats.Instance.characterStats.lore.AddModifier(statModifier);
                break;
            
            case SkillType.Defence :
                DelusionStats.Instance.characterStats.defence.AddModifier(statModifier);
                break;

            case SkillType.Barter:
                DelusionStats.Instance.characterStats.barter.AddModifier(statModifier);
                break;

            case SkillType.Skills:
                DelusionStats.Instance.characterStats.lockpick.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.lore.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.charm.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.damage.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.agility.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.barter.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.defence.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.casting.AddModifier(statModifier);
                break;
                
            case SkillType.Stats :
                DelusionStats.Instance.characterStats.maxHealth.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.maxStamina.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.maxMana.AddModifier(statModifier);
                break;

            case SkillType.Attributes:
                DelusionStats.Instance.characterStats.regen.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.agility.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.casting.AddModifier(statModifier);
                DelusionStats.Instance.characterStats.defence.AddModifier(statModifier);
                break;
                
            case SkillType.None :
                break;
        }
        
        //this is where i add armour

        //if the stats have armour, and if it's equip and not consume
        if(ReturnStatValue() > 0 && item.itemCategory == ItemCategory.EQUIPMENT && item.subItemCategory != SubItemCategory.Weapon)
        {
            // The armour modifier is not kept in a field, but it carries this instance as its
            // source, so OnUnequip still removes it.
            int mod2 = ReturnStatValue();
            StatModifier armourMod = new StatModifier(mod2, StatModifier.StatModType.Equipment, this, StatModifier.StatModScaling.Constant);
            DelusionStats.Instance.characterStats.armour.AddModifier(armourMod);

            Debug.Log(ReturnItemName() + " is adding armour value: " + mod2);
        }
    }

    /// <summary>
    /// Poor returns the amount unscaled and ignores skillModMultiplier. Other rarities scale
    /// skillModMultiplier by a fixed factor (1, 1.5, 2 or 2.5) and floor the product. A rarity not
    /// listed leaves the multiplier at 0, so the result is 0.
    /// </summary>
    int MultiplyModByRarity(int modifierAmt)
    {
        float rarityMultiplier = 0f;

        switch(rarity)
        {
            case ItemRarity.Poor :
                return modifierAmt;

            case ItemRarity.Common :
                rarityMultiplier = item.skillModMultiplier * 1f;
                break;

            case ItemRarity.Fine :
                rarityMultiplier = item.skillModMultiplier * 1.5f;
                break;

            case ItemRarity.Emberian :
                rarityMultiplier = item.skillModMultiplier * 2f;
                break;

            case ItemRarity.Shroomweave :
                rarityMultiplier = item.skillModMultiplier * 2.5f;
                break;

            case ItemRarity.Clockwork :
                rarityMultiplier = item.skillModMultiplier * 2.5f;
                break;

            case ItemRarity.Void :
                rarityMultiplier = item.skillModMultiplier * 2.5f;
                break;
        }

        modifierAmt = Mathf.FloorToInt(modifierAmt * rarityMultiplier);
        
        return modifierAmt;
    }

    /// <summary>
    /// Removes, from every stat in allStatsList, whatever modifiers came from this instance. That
    /// covers the skill modifiers and the armour modifier, so it must be called on the same
    /// instance that was equipped.
    /// </summary>
    public void OnUnequip()
    {
        isEquipped = false;

        CharacterStats playerStats = DelusionStats.Instance.characterStats;

        DelusionBuffs.Instance.ItemEquippedOrRemoved(item.itemID, rarity, false);

        foreach (Stat stat in playerStats.allStatsList)
        {
            stat.RemoveAllModifiersFromSource(this);
        }
    }
    #endregion
}

/*
 * Runs a two-ingredient crafting panel. Filling or clearing slot A or B calls RefreshAlchemy. It
 * looks the pair up in the database's master combo list to get a result, or a fallback item when
 * nothing matches, and CreateAlchemy then consumes both ingredients and stores that result.
 * SetAlchemySlot keeps the UI slots and the private item fields in step. The end slot shows the
 * real result only once the pair is in the character's own combo list, which CreateAlchemy extends
 * the first time a pair is crafted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One recipe: two ingredients, each an id and a rarity, and the item they yield;
/// CheckAlchemyComboMatch accepts the two ingredients in either order.
/// </summary>
[System.Serializable]
public class AlchemyCombo
{
    public string itemID_End;
    public ItemRarity itemRarity_End;

    public string itemID_A;
    public ItemRarity itemRarity_A;
    public bool itemA_AcceptsAnyRarity;

    public string itemID_B;
    public ItemRarity itemRarity_B;
    public bool itemB_AcceptsAnyRarity;

    public AlchemyCombo(string id_end, ItemRarity rarity_end, string id_A, ItemRarity rarity_A, bool a_AnyRarity,
        string id_B, ItemRarity rarity_B, bool b_AnyRarity)
    {
        this.itemID_End = id_end;
        this.itemRarity_End = rarity_end;

        this.itemID_A = id_A;
        this.itemRarity_A = rarity_A;
        this.itemA_AcceptsAnyRarity = a_AnyRarity;

        this.itemID_B = id_B;
        this.itemRarity_B = rarity_B;
        this.itemB_AcceptsAnyRarity = b_AnyRarity;
    }

    /// <summary>
    /// Builds a lookup key. The result fields stay at their defaults and both any-rarity flags stay
    /// false, so once this key is stored in a list it matches only these exact rarities.
    /// </summary>
    public AlchemyCombo(string id_A, ItemRarity rarity_A, string id_B, ItemRarity rarity_B)
    {
        this.itemID_A = id_A;
        this.itemRarity_A = rarity_A;

        this.itemID_B = id_B;
        this.itemRarity_B = rarity_B;
    }
}

public class DelusionAlchemy : MonoSingleton<DelusionAlchemy>
{
    [Header("Game Objects")]
    public SlotAlchemy slotItemA;
    public SlotAlchemy slotItemB;
    public SlotAlchemy slotItemEnd;
    
    [Header("Items")]
    [HideInInspector] private ItemInstance itemA;
    [HideInInspector] private ItemInstance itemB;
    [HideInInspector] private ItemInstance itemEnd;
    
    [Header("Alchemy Combos")]
    AlchemyCombo dummyCombo;
    AlchemyCombo endItemCombo;

    /// <summary>
    /// True only when the last refresh found both slots filled; CreateAlchemy and CalculateFailItem
    /// check it before doing anything.
    /// </summary>
    private bool ingredientsReady;

    public override void Init()
    {
        base.Init();
    }

    internal void StartAlchemy()
    {
        DelusionInventory.Instance.activeSelectionMode = DelusionInventory.SelectionMode.AlchemyRoot;
        RefreshAlchemy();
    }

    /// <summary>
    /// Only ItemA and ItemB are filled here; an EndItem request only triggers a refresh.
    /// </summary>
    public void SelectAlchemyItem(ItemInstance itemInst, AlchemySlot slotToFill)
    {
        switch (slotToFill)
        {
            case AlchemySlot.ItemA:
                SetAlchemySlot(itemInst, AlchemySlot.ItemA);
                break;
            case AlchemySlot.ItemB:
                SetAlchemySlot(itemInst, AlchemySlot.ItemB);
                break;
        }

        RefreshAlchemy();
    }
    
    private void SetAlchemySlot(ItemInstance newItem, AlchemySlot slotToChange)
    {
        switch (slotToChange)
        {
            case AlchemySlot.ItemA:
                slotItemA.itemInst = newItem;
                this.itemA = newItem;
                return;
            
            case AlchemySlot.ItemB:
                slotItemB.itemInst = newItem;
                this.itemB = newItem;
                return;
            
            case AlchemySlot.EndItem:
                slotItemEnd.itemInst = newItem;
                this.itemEnd = newItem;
                return;
        }
    }

    private void RefreshAlchemy()
    {
        DelusionInventory.Instance.CalculateExitButton();
        
        // The result is cleared first, so it stays empty whenever either ingredient is missing.
        this.itemEnd = null;
        slotItemEnd.itemInst = null;

        if (!ItemNull(itemA))
        {
            slotItemA.itemInst = this.itemA;
            if (this.itemA.amount <= 0)
            {
                SetAlchemySlot(null, AlchemySlot.ItemA);
            }
        }

        if (!ItemNull(itemB))
        {
            slotItemB.itemInst = itemB;
            if (this.itemB.amount <= 0)
            {
                SetAlchemySlot(null, AlchemySlot.ItemB);
            }

            // A and B with the same id and rarity need two units, so when B holds only one, B is
            // emptied.
            if (!ItemNull(itemA) && !ItemNull(itemB) && itemB.item.itemID == itemA.item.itemID && itemB.rarity == itemA.rarity && itemB.amount == 1)
            {
                SetAlchemySlot(null, AlchemySlot.ItemB);
            }
        }

        if (ItemNull(itemA) || ItemNull(itemB))
        {
            this.ingredientsReady = false;
            return;
        }
        
        this.ingredientsReady = true;
        dummyCombo = new AlchemyCombo(this.itemA.item.itemID, this.itemA.rarity, this.itemB.item.itemID, this.itemB.rarity);
        endItemCombo = CheckAlchemyComboMatch(dummyCombo, MonoSingleton<DelusionItemDatabase>.Instance.database.alchemyMasterComboList);

        // A master entry fixes the result's id and rarity; when nothing matches, the result comes
        // from CalculateFailItem.
        if (endItemCombo != null)
        {
            this.itemEnd = DelusionInventory.Instance.CreateItem(endItemCombo.itemID_End, endItemCombo.itemRarity_End);
        }
        else
        {
            this.itemEnd = CalculateFailItem();
        }

        // itemEnd holds the real result for crafting, but the slot shows a Poor "unknown" item
        // until this pair, at these rarities, is in the character's list.
        if (CheckAlchemyComboMatch(dummyCombo, DelusionStats.Instance.characterStats.alchemyIngredientComboList) == null)
        {
            this.slotItemEnd.itemInst = DelusionInventory.Instance.CreateItem("unknown", ItemRarity.Poor);
        }
        else
        {
            this.slotItemEnd.itemInst = itemEnd;
        }
    }
    
    private bool ItemNull(ItemInstance itemInst)
    {
        return DelusionInventory.instance.CheckItemNull(itemInst);
    }

    public void CreateAlchemy()
    {
        if (!ingredientsReady)
        {
            DelusionNote.Instance.StartSimpleNote("IconAlchemy", "NOTE_ALCHEMY");
            return;
        }

        DelusionInventory.Instance.RemoveItem(this.itemA);
        DelusionInventory.Instance.RemoveItem(this.itemB);

        DelusionInventory.Instance.StoreItem(this.itemEnd, ItemPopupMode.PopupIfNew);
            
        // A first craft records the pair, so the next refresh reveals its result.
        if (CheckAlchemyComboMatch(this.dummyCombo, DelusionStats.Instance.characterStats.alchemyIngredientComboList) == null)
        {
            DelusionStats.Instance.characterStats.alchemyIngredientComboList.Add(this.dummyCombo);
        }

        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.potionDrink);

        // Saved because RefreshAlchemy sets itemEnd to null.
        ItemInstance createdItem = this.itemEnd;

        // Drops ingredients whose amount reached zero and recomputes the result for whatever
        // remains.
        RefreshAlchemy();
        
        DelusionManager.Instance.TriggerSteamAchievement_AndFact("40_ALCHEMY_1", "AlchemyAchievement1");
        
        if (createdItem.item.itemID == "potionElixir" || createdItem.item.itemID == "potionLuck" || createdItem.item.itemID == "potionCast" || createdItem.item.itemID == "potionRegen")
        {
            DelusionManager.Instance.TriggerSteamAchievement_AndFact("40_ALCHEMY_2", "AlchemyAchievement2");
        }
    }

    /// <summary>
    /// Fallback for unmatched pairs: an "aqua" item at whichever ingredient rarity compares higher
    /// as an enum value. Returns null when the ingredients are not ready.
    /// </summary>
    public ItemInstance CalculateFailItem()
    {
        if (!ingredientsReady)
        {
            return null;
        }
        
        ItemRarity tempworstRarity = this.itemA.rarity;
        
        if (this.itemB.rarity > tempworstRarity)
        {
            tempworstRarity = this.itemB.rarity;
        }
        return DelusionInventory.Instance.CreateItem("aqua", tempworstRarity);
    }

    public void ClearSlot(AlchemySlot slotToClear)
    {
        SetAlchemySlot(null, slotToClear);
        RefreshAlchemy();
    }

    public void ClearAllSlots()
    {
        SetAlchemySlot(null, AlchemySlot.ItemA);
        SetAlchemySlot(null, AlchemySlot.ItemB);
        RefreshAlchemy();
    }

    /// <summary>
    /// True when the ids are equal and either the rarities are equal or the list entry waives
    /// rarity; the flag passed in always comes from the list entry, never from the key.
    /// </summary>
    bool CrossReferenceCombo(string comboID, ItemRarity comboRarity, string listID, ItemRarity listRarity, bool acceptsAnyRarity)
    {
        bool result = false;
        if (comboID == listID)
        {
            if (comboRarity == listRarity || acceptsAnyRarity)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first entry in list order whose ingredients match the key's in either order, or
    /// null if none does or the list is empty. Key A tries the entry's A first and takes it
    /// whenever it fits; key B may then use only the slot left free. Example: entry (herb Common,
    /// water any-rarity) and key (water Rare, herb Common). Water misses entry A but matches entry
    /// B through the flag, then herb matches entry A.
    /// </summary>
    public AlchemyCombo CheckAlchemyComboMatch(AlchemyCombo combotoCheck, List<AlchemyCombo> listToCheck)
    {
        bool tempCheckA = false;
        bool tempCheckB = false;

        bool tempCheckCrossA = false;
        bool tempCheckCrossB = false;
        
        AlchemyCombo returnCombo = null;
        
        for (int i = 0; i < listToCheck.Count; i++)
        {
            // Cross Reference 1: Check Combo's Check A againt Master List's Check A
            if (CrossReferenceCombo(combotoCheck.itemID_A, combotoCheck.itemRarity_A, listToCheck[i].itemID_A, listToCheck[i].itemRarity_A, listToCheck[i].itemA_AcceptsAnyRarity))
            {
                tempCheckA = true;
                tempCheckCrossA = true;
            }
            // Cross Reference 2: Check Alchemy's Check A against Master List's Compare B
            else if (CrossReferenceCombo(combotoCheck.itemID_A, combotoCheck.itemRarity_A, listToCheck[i].itemID_B, listToCheck[i].itemRarity_B, listToCheck[i].itemB_AcceptsAnyRarity))
            {
                tempCheckA = true;
                tempCheckCrossB = true;
            }
            
            // Cross Referece 1 and 2: Cross-Reference B Against Unused A and B
            if (!tempCheckCrossA && CrossReferenceCombo(combotoCheck.itemID_B, combotoCheck.itemRarity_B, listToCheck[i].itemID_A, listToCheck[i].itemRarity_A, listToCheck[i].itemA_AcceptsAnyRarity))
            {
                tempCheckB = true;
            }
            else if (!tempCheckCrossB && CrossReferenceCombo(combotoCheck.itemID_B, combotoCheck.itemRarity_B, listToCheck[i].itemID_B, listToCheck[i].itemRarity_B, listToCheck[i].itemB_AcceptsAnyRarity))
            {
                tempCheckB = true;
            }

            if (tempCheckA && tempCheckB)
            {
                returnCombo = listToCheck[i];
                break;
            }
            // Flags reset for each entry; a match breaks out of the loop before reaching this
            // reset.
            tempCheckA = false;
            tempCheckB = false;

            tempCheckCrossA = false;
            tempCheckCrossB = false;
        }
        return returnCombo;
    }
}

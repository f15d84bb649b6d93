/*
 * An inventory UI slot whose click is routed by the inventory's current selection mode. The same
 * click can use, equip, buy, sell, start an upgrade, pick an upgrade, or choose an alchemy or
 * airship part for the item held in the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotInventory : SlotBase
{
    public override void OnUse()
    {
        // A slot that cannot be clicked does not act, and outside the Quests mode it shows a "no
        // materials" note instead.
        if (canClick)
        {
            // Every branch passes the slot's own item; the inventory decides what happens to it.
            switch (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode)
            {
                case DelusionInventory.SelectionMode.defaultInventory:
                    MonoSingleton<DelusionInventory>.Instance.UseItemFromJournal(_itemInst);
                    break;
                case DelusionInventory.SelectionMode.EquipmentSelect:
                    MonoSingleton<DelusionInventory>.Instance.FinishEquipmentSelection(_itemInst);
                    break;
                case DelusionInventory.SelectionMode.Buy:
                    MonoSingleton<DelusionInventory>.Instance.StartBuyItem(_itemInst);
                    break;
                case DelusionInventory.SelectionMode.Sell:
                    MonoSingleton<DelusionInventory>.Instance.StartSellItem(_itemInst);
                    break;
                case DelusionInventory.SelectionMode.CraftingRoot:
                    MonoSingleton<DelusionInventory>.Instance.StartUpgradeSelection(_itemInst);
                    break;
                case DelusionInventory.SelectionMode.UpgradeSelect:
                    MonoSingleton<DelusionInventory>.Instance.UpgradeSelect(_itemInst);
                    break;
                case DelusionInventory.SelectionMode.AlchemySelect:
                    MonoSingleton<DelusionInventory>.Instance.FinishAlchemySelection(_itemInst);
                    break;
                case DelusionInventory.SelectionMode.AirshipEquipSelect:
                    MonoSingleton<DelusionInventory>.Instance.FinishAirshipPartSelection(_itemInst);
                    break;

            }
            // The select sound plays for every clickable slot, even when the mode matches none of
            // the cases.
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.itemSelect);
        }
        else
        {


            if (MonoSingleton<DelusionInventory>.instance.activeSelectionMode != DelusionInventory.SelectionMode.Quests)
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_NO_MATS");
            }
        }

    }
}

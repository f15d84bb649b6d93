/*
 * Alchemy panel slot: its background image shows only while the slot is empty, a use starts
 * alchemy selection for its slot, and a right-click clears that slot.
 */
using UnityEngine;

public class SlotAlchemy : SlotBase
{
        public AlchemySlot alchemySlot;
        public GameObject backgroundImage;

    public override void OnItemChange()
    {
        base.OnItemChange();
        if(itemInst != null && backgroundImage != null)
        {
            backgroundImage.SetActive(false);
        }
        else if(backgroundImage != null)
        {
            backgroundImage.SetActive(true);
        }
    }

    public override void OnUse()
    {
        // The end-item slot ignores use.
        if(alchemySlot != AlchemySlot.EndItem)
        {
            DelusionInventory.Instance.StartAlchemySelection(alchemySlot);
        }
    }


    public override void OnAlternate()
    {
        
            DelusionAlchemy.Instance.ClearSlot(alchemySlot);

    }
}

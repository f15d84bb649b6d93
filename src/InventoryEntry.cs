/*
 * Holds one inventory stack: the pickup, its count, a hotbar sprite, and inventory and hotbar slot
 * indices that the constructor sets to 0.
 */
using UnityEngine;

public class InventoryEntry
{
    public ItemPickup invEntry;
    public int stackSize;
    public int inventorySlot;
    public int hotBarSlot;
    public Sprite hbSprite;

    public InventoryEntry(int stackSize, ItemPickup invEntry, Sprite hbSprite)
    {
        this.invEntry = invEntry;
        this.stackSize = stackSize;
        this.hotBarSlot = 0;
        this.inventorySlot = 0;
        this.hbSprite = hbSprite;
    }
}

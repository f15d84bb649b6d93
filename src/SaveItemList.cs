/*
 * Serializable record of an item list, a changed flag, and day counters for restocking and wiping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SaveItemList
{
    public bool listChanged;
    public List<ItemInstance> itemList;
    public int lastDayRestocked;
    public int lastDayWipedItems;
    public int daysTillRestock;
}

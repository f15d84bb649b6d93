/*
 * Stores the player's inventory as a list of item instances, with no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "InventoryData", menuName = "CharacterDataObjs/New InventoryData", order = 1)]
public class InventoryData : ScriptableObject {
    public List<ItemInstance> inventoryDataList;
}

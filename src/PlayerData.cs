/*
 * Serializable save record pairing a save slot with freshly created stats and inventory
 * ScriptableObject instances.
 */
using UnityEngine;

[System.Serializable]
class PlayerData
{
    public SaveSlot dataSaveSlot; // The data save slot.
    public CharacterStats savedStats = ScriptableObject.CreateInstance<CharacterStats>();
    public InventoryData savedInventory = ScriptableObject.CreateInstance<InventoryData>();
}

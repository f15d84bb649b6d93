/*
 * Groups items by string key, the master alchemy combo list, house upgrade material data and a
 * plain item list.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ItemDatabaseData", menuName = "CharacterDataObjs/New ItemDatabase", order = 2)]
public class ItemDatabaseData : ScriptableObject {
    /// <summary>
    /// Unity does not serialize Dictionary fields, so this map is not stored with the asset and
    /// starts empty.
    /// </summary>
    public Dictionary<string, Item> itemDatabaseDictionary = new Dictionary<string, Item>();
    public List<AlchemyCombo> alchemyMasterComboList = new List<AlchemyCombo>();
    public List<PlayerHouseUpgradeMats> playerHouseUpgradeData = new List<PlayerHouseUpgradeMats>();
    public List<Item> itemDEBUG_List = new List<Item>();
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the enemy: when it is killed, its loot (and, with rareDropChance, the rare item) is dropped
/// where it stands, with the death effect.
/// </summary>
public class EnemyLootDrop : MonoBehaviour
{
    public GameObject[] itemDrops;
    public GameObject rareItemDrop;
    [Range(0f, 1f)]
    public float rareDropChance;
    [Tooltip("If set, the spawner sets rareDropChance from the enemy's level.")]
    public bool rareDropScalesWithLevel;

    public void SpawnItem()
    {
        List<GameObject> loot = new List<GameObject>(itemDrops);
        if (Random.value < rareDropChance)
        {
            loot.Add(rareItemDrop);
        }
        NPCItemDropManager.instance.TriggerDeath(transform.position, loot.ToArray());
    }
}

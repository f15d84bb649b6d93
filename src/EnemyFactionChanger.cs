using UnityEngine;

/// <summary>
/// Switches the listed characters to another faction, e.g. when dialogue wins them over.
/// </summary>
public class EnemyFactionChanger : MonoBehaviour
{
    public EnemyController[] enemiesToConvert;
    public Factions newFaction;

    public void ConvertEnemies()
    {
        foreach (EnemyController enemy in enemiesToConvert)
        {
            enemy.myFaction = newFaction;
        }
    }
}

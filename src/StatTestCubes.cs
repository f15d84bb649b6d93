/*
 * Debug object that, when used, changes one player stat by amount through DelusionStats; statType
 * chooses health, mana or stamina, and any other value does nothing.
 */
using UnityEngine;

public class StatTestCubes : MonoBehaviour
{
    public DebugStatType statType;

    public int amount;

    public enum DebugStatType
    {
        health,
        mana,
        stamina
    };

    public void PlayerUse()
    {
        switch(statType)
        {
            case DebugStatType.health:
               DelusionStats.Instance.ChangeHealth(amount, true);
                break;
            case DebugStatType.mana:
                DelusionStats.Instance.ChangeMana(amount);
                break;
            case DebugStatType.stamina:
                DelusionStats.Instance.ChangeStamina(amount, false, 1f);
                break;
            default:
                break;
        }
    }
}

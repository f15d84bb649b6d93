/*
 * Routes a hit to an enemy by applying status effects first and then passing the damage to its
 * stats component. Returns the damage only when the stats component accepts the hit, and returns 0
 * otherwise.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class EnemyDamageTrigger : MonoBehaviour
{
    public EnemyStats myStats;
    public EnemyCombat myCombat;
    public EnemyController myController;

    // Start is called before the first frame update
    void Start()
    {
        // Each reference left unassigned is filled in at Start from this object or its parents, so
        // ApplyDamage relies on Start having run first.
        if(myStats == null)
        {
            myStats = GetComponentInParent<EnemyStats>();
        }

        if(myCombat == null)
        {
            myCombat = GetComponentInParent<EnemyCombat>();
        }

        if(myController == null)
        {
            myController = GetComponentInParent<EnemyController>();
        }
    }

    public int ApplyDamage(int damage, float piercing, int poisonTimer, int burnTimer, int charmPower, float slowMultiplier, bool displayUI, bool isPlayer, EnemyController agressorController, int staggerLevel = 0)
    {
        // A player hit on an enemy that cannot fight returns 0 before any effect or damage is
        // applied.
        if (isPlayer && myController.IsHostileToPlayer() == EnemyController.HostileType.CannotFight)
        {
            return 0;
        }

        if (isPlayer)
        {
            Debug.Log("ENEMY: PlayerDamage");
        }
        else
        {
            Debug.Log("ENEMY: Applying Damage");
        }
        // Status effects are applied before the damage call, so they land even when
        // EnemyTakesDamage rejects the hit.
        if (poisonTimer > 0)
        {
            myStats.ApplyPoison(poisonTimer);
        }
        if (burnTimer > 0)
        {
            myStats.ApplyBurn(burnTimer);
        }
        if(charmPower > 0)
        {
            myStats.ApplyCharm(charmPower);
        }
        // Any nonzero multiplier is passed on, including a negative one.
        if (slowMultiplier != 0)
        {
            myStats.ApplySlow(slowMultiplier);
        }

        if (myStats.EnemyTakesDamage(damage, piercing, displayUI, isPlayer, agressorController, staggerLevel))
        {
            return damage;
        }

        return 0;
    }

    /// <summary>
    /// Overload with zero piercing; isPlayer defaults to false and the aggressor to null.
    /// </summary>
    public int ApplyDamage(int damage, int poisonTimer, int burnTimer, int charmPower, float slowMultiplier, bool displayUI, bool isPlayer = false, EnemyController aggressorController = null, int staggerLevel = 0)
    {
        return ApplyDamage(damage, 0, poisonTimer, burnTimer, charmPower, slowMultiplier, displayUI, isPlayer, aggressorController, staggerLevel);
    }
}

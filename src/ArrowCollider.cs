using UnityEngine;

/// <summary>
/// Hit collider of an arrow or magic missile. The first target or solid surface it meets ends the
/// flight through its Arrow or MagicMissile; a target is damaged first.
/// </summary>
public class ArrowCollider : WeaponColliderBase
{
    public EnemyController myController;

    void OnTriggerEnter(Collider other)
    {
        // Trigger messages also reach a disabled behaviour; a spent projectile is disabled.
        if (!enabled || objectsHit.Contains(other.gameObject) || IsFriendly(other.gameObject))
            return;

        if (other.CompareTag("Combatant"))
        {
            if (!EnemyHit(other))
                return;
        }
        else if (other.CompareTag("PlayerDamage"))
        {
            PlayerHit();
        }
        else if (other.CompareTag("CombatDummy"))
        {
            other.GetComponent<CombatDummy>().ApplyDamage(damage);
        }
        else if (other.isTrigger)
        {
            // Other trigger volumes (regions, detectors) are flown through.
            return;
        }
        objectsHit.Add(other.gameObject);
        Impact(other.gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!enabled || IsFriendly(collision.gameObject))
            return;
        Impact(collision.gameObject);
    }

    /// <summary>
    /// The shooter's own colliders, and the player when the shooter is not hostile to them.
    /// </summary>
    bool IsFriendly(GameObject other)
    {
        bool isPlayerObj = other.CompareTag("Player") || other.CompareTag("PlayerDamage");
        if (weaponOwner == WeaponOwner.Player)
            return isPlayerObj;
        if (myController == null)
            return false;
        if (isPlayerObj)
            return myController.IsHostileToPlayer() != EnemyController.HostileType.Aggressive;
        return other.GetComponentInParent<EnemyController>() == myController;
    }

    /// <summary>
    /// Returns false, and the projectile flies on, when the target is not an enemy of the shooter.
    /// </summary>
    bool EnemyHit(Collider other)
    {
        EnemyDamageTrigger targetTrigger = other.GetComponent<EnemyDamageTrigger>();
        if (myController != null && !myController.myDetector.CheckControllerIsEnemy(targetTrigger.myController))
            return false;

        if (!canSlow) slowMultiplier = 0f;
        bool isPlayer = weaponOwner == WeaponOwner.Player;
        targetTrigger.ApplyDamage(damage, poisonTimer, burnTimer, charmPower, slowMultiplier, isPlayer, isPlayer, myController, staggerLevel);
        return true;
    }

    void PlayerHit()
    {
        DelusionPlayerActions actions = MonoSingleton<DelusionPlayerActions>.Instance;
        if (actions.isDodging || actions.playerState == DelusionPlayerActions.PlayerState.Dying)
            return;

        DelusionPlayerWeapons weapons = MonoSingleton<DelusionPlayerWeapons>.Instance;
        if (weapons.CheckIsBlocking() && weapons.CheckEnemyInView(gameObject))
        {
            if (weapons.CheckCanParry())
            {
                if (weapons.TryBlockEnemy(true))
                {
                    actions.ParriedEnemy();
                    return;
                }
            }
            else if (weapons.TryBlockEnemy(false))
            {
                MonoSingleton<DelusionStats>.Instance.TakeDamage(weapons.ReduceBlockDamage(damage), true, true, false);
                return;
            }
        }
        else if (MonoSingleton<DelusionPlayerSpell>.Instance.spellShieldActive)
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.magicShieldBlock);
            return;
        }
        MonoSingleton<DelusionStats>.Instance.TakeDamage(damage, true, true, true);
    }

    void Impact(GameObject objectHit)
    {
        enabled = false;
        MagicMissile missile = GetComponentInParent<MagicMissile>();
        if (missile != null)
            missile.MissileImpact(objectHit);
        else
            GetComponentInParent<Arrow>().ArrowHit(objectHit);
    }
}

/*
 * Applies a weapon's or explosion's damage to whatever its trigger touches, routed by tag:
 * enemies, smashable props, combat dummies and, with friendly fire, the player. The inherited
 * objectsHit list ensures each object is struck once until ClearHitList empties it; MagicMissile
 * and ThrowableItem call ClearHitList to re-arm their explosion colliders. Player-owned hits also
 * apply the poison buff, play an impact sound by flesh type and trigger life or mana steal items.
 * Hits on the player pass through dodge, block, parry and spell shield checks before any damage.
 */
using UnityEngine;

public class WeaponCollider : WeaponColliderBase {

    void OnTriggerEnter(Collider other)
    {
        CompareTags(other);
    }

    /// <summary>
    /// Explosions also test objects that were already inside when the collider turned on, since
    /// those raise no enter event. objectsHit keeps repeated stay calls from dealing damage again.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (weaponOwner == WeaponOwner.Explosion) CompareTags(other);   
    }

    void CompareTags(Collider other)
    {
        // The tags are checked independently rather than as else-if, but each check is guarded by
        // objectsHit, so an object is handled at most once. It is recorded after all checks,
        // whether or not any matched.
        if (other.CompareTag("Combatant") && !objectsHit.Contains(other.gameObject))
        {
            EnemyHit(other);
        }
        if (other.CompareTag("Smashable") && !objectsHit.Contains(other.gameObject))
        {
            SmashHit(other);
        }
        if (other.CompareTag("CombatDummy") && !objectsHit.Contains(other.gameObject))
        {
            CombatDummy(other);
        }
        if (other.CompareTag("PlayerDamage") && !objectsHit.Contains(other.gameObject) && friendlyFire) {
            PlayerHit(other);
        }
        objectsHit.Add(other.gameObject);
    }

    void EnemyHit(Collider other) {
        bool isPlayer = false;
        if (weaponOwner == WeaponOwner.Player) isPlayer = true;

        EnemyDamageTrigger targetTrigger = other.gameObject.GetComponent<EnemyDamageTrigger>();
        if (targetTrigger == null)
        {
            Debug.LogError("Couldn't find enemy damage trigger.");
            return;
        }
        // Targets whose controller is marked CannotFight are ignored entirely.
        if (targetTrigger.myController.hostileType == EnemyController.HostileType.CannotFight) return;
        
        if (!canSlow) slowMultiplier = 0f;


        // For player-owned weapons, poisonTimer is overwritten on every hit with the Poisoned
        // Weapons buff value, or with 0 when the buff is absent, so any value set from outside is
        // replaced.
        if (weaponOwner == WeaponOwner.Player) {
            if (MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Poisoned Weapons")) {
                poisonTimer = MonoSingleton<DelusionBuffs>.Instance.checkBuffResult.buffValue;
            } else poisonTimer = 0;
        }
        int finalDamage = targetTrigger.ApplyDamage(
            damage,
            poisonTimer,
            burnTimer,
            charmPower,
            slowMultiplier,
            isPlayer,
            isPlayer,
            null,
            staggerLevel
        );
        // The impact sound depends on the target's flesh type and plays only when damage actually
        // landed.
        if (finalDamage > 0 && weaponOwner == WeaponOwner.Player) {
            if (targetTrigger.myCombat.enemyFleshType == EnemyCombat.EnemyFleshType.ethereal) {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.etherealHits);
            }
            else if (targetTrigger.myCombat.enemyFleshType == EnemyCombat.EnemyFleshType.armour) {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponClash);
            }
            else if (targetTrigger.myCombat.enemyFleshType == EnemyCombat.EnemyFleshType.bone) {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.boneCrunch);
            }
            else MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.swordFleshHits);
        }
        if (weaponOwner == WeaponOwner.Player && finalDamage > 0) {
            if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("vampiricAmulet")) {
                // Life steal is one fifth of the dealt damage by integer division, clamped to
                // 1..50. So 3 damage gives 0, raised to 1; 40 gives 8; 400 gives 80, capped at 50.
                int healthToAdd = finalDamage / 5;
                healthToAdd = Mathf.Clamp(healthToAdd, 1, 50);
                MonoSingleton<DelusionStats>.Instance.ChangeHealth(healthToAdd, false);
                Debug.Log("Vampire damage stolen: " + healthToAdd);
            }
            if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("manaSyphon")) {
                // Mana steal is one tenth of the dealt damage with the same clamp, so 25 damage
                // gives 2.
                int manaToAdd = finalDamage / 10;
                manaToAdd = Mathf.Clamp(manaToAdd, 1, 50);
                MonoSingleton<DelusionStats>.Instance.ChangeMana(manaToAdd);
                Debug.Log("Mana draculafied: " + manaToAdd);
            }
        }
    }

    void SmashHit(Collider other) {
        // Only player-owned weapons smash props. For other owners, CompareTags still records the
        // object.
        if (weaponOwner == WeaponOwner.Player) {
            Debug.Log("SmashHit");
            objectsHit.Add(other.gameObject);
            other.transform.SendMessage("Smash");
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponClash);
        }
    }

    void CombatDummy(Collider other) {
        CombatDummy targetDummy = other.gameObject.GetComponent<CombatDummy>();
        if (targetDummy != null) {
            targetDummy.ApplyDamage(damage);
            if (weaponOwner == WeaponOwner.Player) {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponClash);
            }
        }
    }

    /// <summary>
    /// Recorded at once so that even an early return below counts as the one hit. Dodging or dying
    /// skips damage. Blocking with this collider in view hands off to TryPlayerBlock, and an active
    /// spell shield only plays a sound.
    /// </summary>
    void PlayerHit(Collider other) {
        objectsHit.Add(other.gameObject);
        // If player is dodging, skip damage.
        if (!MonoSingleton<DelusionPlayerActions>.Instance.isDodging && MonoSingleton<DelusionPlayerActions>.Instance.playerState != DelusionPlayerActions.PlayerState.Dying) {
            // If blocking / parrying & player look in direction then...
            if (
                MonoSingleton<DelusionPlayerWeapons>.Instance.CheckIsBlocking()
                && MonoSingleton<DelusionPlayerWeapons>.Instance.CheckEnemyInView(gameObject)
            ) {
                TryPlayerBlock();
                return;
            }
            // If spell shield active...
            if (MonoSingleton<DelusionPlayerSpell>.Instance.spellShieldActive) {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.magicShieldBlock);
            }
            else DamagePlayer(damage, false);
        }
    }

    /// <summary>
    /// When a parry is possible, the block path is never tried, and a failed parry falls through to
    /// full unblocked damage. Otherwise a successful block deals the damage reduced by
    /// ReduceBlockDamage and marks it as blocked.
    /// </summary>
    void TryPlayerBlock() {
        if (MonoSingleton<DelusionPlayerWeapons>.Instance.CheckCanParry()) {
            if (MonoSingleton<DelusionPlayerWeapons>.Instance.TryBlockEnemy(true)) {
                MonoSingleton<DelusionNote>.Instance.ConsoleLine("[PARRY] Success");
                MonoSingleton<DelusionPlayerActions>.Instance.ParriedEnemy();
                return;
            }
        }
        else if (MonoSingleton<DelusionPlayerWeapons>.Instance.TryBlockEnemy(false))
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("[BLOCK] Success");
            int newDamage = MonoSingleton<DelusionPlayerWeapons>.Instance.ReduceBlockDamage(damage);
            DamagePlayer(
                newDamage,
                true
            );
            return;
        }

        // If (parry / block fails)
        DamagePlayer(
            damage,
            false
        );
    }

    /// <summary>
    /// The fourth TakeDamage argument is the inverse of isBlocked. The clash sound plays for
    /// blocked and unblocked hits alike.
    /// </summary>
    void DamagePlayer(int newDamage, bool isBlocked) {
        MonoSingleton<DelusionStats>.Instance.TakeDamage(
            newDamage,
            true,
            true,
            !isBlocked
        );
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponClash);
    }
    
}

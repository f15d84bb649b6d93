/*
 * Weapon hitbox for one enemy attack. Once enabled it disables itself after disableTimer, and each
 * object it touches is resolved at most once through objectsHit until ClearHitList is called. A
 * capsule check every physics step from handCheckTransform marks the swing as obstructed by
 * Default or Terrain geometry, and no new hits land while it is. Player contacts go through
 * hostility, dodge, block, parry and spell shield checks before DamagePlayer applies damage, sound
 * and possible poison; combatant contacts go to the target's EnemyDamageTrigger with a rolled
 * poison timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyWpnCollider : MonoBehaviour
{
    public EnemyController myController; // the script where the damage is being taken from
    /// <summary>
    /// Shared by every instance; -1 means the first Start has not built the mask yet.
    /// </summary>
    private static int handCheckMask = -1;

    MeshCollider col;
    /// <summary>
    /// OnEnable does not empty this list; only ClearHitList does, so objects hit on one swing stay
    /// immune until it is called.
    /// </summary>
    public List<GameObject> objectsHit = new List<GameObject>();

    public int damage = 1;
    public int staggerLevel = 0;
    public float disableTimer = 0.4f;
    public int poisonTimer = 10;
    public float chanceOfPoisonDecimal;
    public Transform handCheckTransform;
    public weaponSoundEffect wpnSFX;

    
    private bool isObstructed;

    public enum weaponSoundEffect { Blunt, Sword }

    void Start()
    {
        if (handCheckMask == -1)
        {
            handCheckMask = LayerMask.GetMask(new string[] { "Default", "Terrain" });
        }
        
        col = GetComponent<MeshCollider>();

        if (myController == null)
        {
            myController = GetComponentInParent<EnemyController>();
        }
    }

    private void OnEnable()
    {
        // Each enable restarts the self-disable timer from zero.
        StopAllCoroutines();
        StartCoroutine(DisableAfterTime());
    }

    public void ClearHitList()
    {
        objectsHit.Clear();
    }

    private IEnumerator DisableAfterTime()
    {
        yield return new WaitForSeconds(disableTimer);
        gameObject.SetActive(false);
    }

    public bool RandomPoisonChance()
    {
        // Random.value is compared against the chance, so 0.3 succeeds about 30% of the time and 0
        // never does.
        if (UnityEngine.Random.value < chanceOfPoisonDecimal)
        {
            return true;
        }

        return false;
    }

    private void OnCollisionEnter(Collision collision)
    {
    }

    private void FixedUpdate()
    {
        if (handCheckTransform != null)
        {
            // Capsule 0.75 long with radius 0.4 in front of the hand, ignoring triggers;
            // OnDrawGizmos draws the same two end spheres.
            isObstructed = Physics.CheckCapsule(
                handCheckTransform.position,
                handCheckTransform.position + handCheckTransform.forward.normalized * 0.75f,
                0.4f,
                handCheckMask,
                QueryTriggerInteraction.Ignore
            );
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Obstructed contacts are not recorded, so OnTriggerStay can still land the hit later in
        // the swing once the path clears.
        if (!objectsHit.Contains(other.gameObject))
        {
            if (isObstructed)
            {
                Debug.Log(string.Format("attack by {0} was obstructed", myController));
                return;
            }

            CalculateHit(other);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!objectsHit.Contains(other.gameObject))
        {
            if (isObstructed)
            {
                Debug.Log(string.Format("attack by {0} was obstructed", myController));
                return;
            }

            CalculateHit(other); 
        }
    }

    /// <summary>
    /// Any object is recorded even when it has neither tag, so it is ignored for the rest of the
    /// swing.
    /// </summary>
    void CalculateHit(Collider other)
    {
        if (other.CompareTag("PlayerDamage") && !objectsHit.Contains(other.gameObject))
        {
            PlayerHit(other);
        }

        if (other.CompareTag("Combatant") && !objectsHit.Contains(other.gameObject))
        {
            EnemyHit(other);
        }

        if (!objectsHit.Contains(other.gameObject))
        {
            objectsHit.Add(other.gameObject);
        }
    }  

    void PlayerHit(Collider other)
    {
        objectsHit.Add(other.gameObject);

        if(this.myController != null)
        {
            // Returns early when the controller is not aggressive to the player and the player is not
            // disguised as its faction.
            if (myController.IsHostileToPlayer() != EnemyController.HostileType.Aggressive
                && !MonoSingleton<DelusionRegions>.Instance.PlayerIsDisguisedAsFaction(myController.myFaction))
            {
                return;
            }
        }
        else
        {
            Debug.LogWarning("[WARNING - missing reference] Enemy Weapon Collider named " + name +
                " does not have its 'Enemy Controller' component assigned in the inspector. " +
                "While this does not break the weapon collider, it may cause minor bugs in AI's behavior");
        }

        // A dodging or dying player takes nothing, but stays in objectsHit for this swing.
        if (MonoSingleton<DelusionPlayerActions>.Instance.isDodging == false &&
            MonoSingleton<DelusionPlayerActions>.Instance.playerState != DelusionPlayerActions.PlayerState.Dying)
        {
            // CHECK FOR BLOCK / SHIELD HERE
            if (MonoSingleton<DelusionPlayerWeapons>.Instance.CheckIsBlocking() && myController != null
                && MonoSingleton<DelusionPlayerWeapons>.Instance.CheckEnemyInView(myController.gameObject))
            {
                TryPlayerBlock();
                
            }

            else if (MonoSingleton<DelusionPlayerSpell>.Instance.spellShieldActive)
            {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.magicShieldBlock);
            }

            else
            {
                DamagePlayer(damage, false);
            }           
        }
    }

    /// <summary>
    /// Inside the parry window a failed parry takes full damage without trying a normal block;
    /// outside it a successful block reduces the damage and any other case takes full damage.
    /// </summary>
    void TryPlayerBlock()
    {
        if (MonoSingleton<DelusionPlayerWeapons>.Instance.CheckCanParry())
        {
            if (MonoSingleton<DelusionPlayerWeapons>.Instance.TryBlockEnemy(true))
            {
                MonoSingleton<DelusionNote>.Instance.ConsoleLine("[PARRY] Success");

                myController.AttackParried();
                MonoSingleton<DelusionPlayerActions>.Instance.ParriedEnemy();
                return;
            }
        }

        else if (MonoSingleton<DelusionPlayerWeapons>.Instance.TryBlockEnemy(false))
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("[BLOCK] Success");
            int newDamage = MonoSingleton<DelusionPlayerWeapons>.Instance.ReduceBlockDamage(damage);
            DamagePlayer(newDamage, true);
            return;
        }

        DamagePlayer(damage, false);
    }

    void DamagePlayer(int newDamage, bool isBlocked)
    {
        // The last argument is true only for unblocked hits.
        MonoSingleton<DelusionStats>.Instance.TakeDamage(newDamage, true, true, !isBlocked);

        if (this.wpnSFX == weaponSoundEffect.Sword)
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.swordFleshHits);
        else
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.bluntFleshHits);

        // Poison is rolled only on damaging hits and applies only when the hit was not blocked and
        // the player lacks the poison-resist ring.
        if (chanceOfPoisonDecimal > 0)
        {
            if (RandomPoisonChance())
            {
                if (!isBlocked)
                {
                    if (!MonoSingleton<DelusionBuffs>.instance.CheckItemBuffs("ringPoisonResist"))
                    {
                        MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyPoison(1, poisonTimer, false);
                    }
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        if (handCheckTransform != null)
        {
            Gizmos.color = isObstructed ? Color.red : Color.blue;
            Gizmos.DrawWireSphere(handCheckTransform.position, 0.4f);
            Gizmos.DrawWireSphere(handCheckTransform.position + handCheckTransform.forward.normalized * 0.75f, 0.4f);
        }
    }

    /// <summary>
    /// Stops on a target this attacker does not see as an enemy unless the attacker is charmed, and
    /// always on the attacker itself. Poison is rolled once per hit, and a Player-faction attacker
    /// passes true for the sixth argument.
    /// </summary>
    void EnemyHit(Collider other)
    {
        objectsHit.Add(other.gameObject);

        EnemyDamageTrigger enemy = other.gameObject.GetComponent<EnemyDamageTrigger>();

        if (enemy == null)
        {
            Debug.LogError("[ERROR - missing component] EnemyWpnCollider '"
                + this.name + "' hit the object '" + other.name +"', which has the 'combatant' tag but doesn't have the required EnemyDamageTrigger component attached.");
            return;
        }

        if (enemy.myController != null)
        {
            if (!myController.myDetector.CheckControllerIsEnemy(enemy.myController) && !myController.IsCharmed() || enemy.myController == myController)
            {
                return;
            }
        }


        int poison = 0;
        if (chanceOfPoisonDecimal > 0)
            if (RandomPoisonChance())
                poison = poisonTimer;

        enemy.ApplyDamage(damage, poison, 0, 0, 0, myController.myFaction == Factions.Player, aggressorController: myController);
    }
}

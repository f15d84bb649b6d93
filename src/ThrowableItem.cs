/*
 * Runs a thrown projectile whose launch force and damage grow with the character's guile, might
 * and barter stats. Start launches it once with an impulse and schedules its destruction after 30
 * seconds. On a physics collision it freezes, then either explodes, when an explosion collider is
 * set, or becomes a pickup after timeToPickup. Trigger contacts are sorted by tag into enemy,
 * smashable, combat dummy and player-damage handling. The inherited objectsHit list makes each
 * trigger contact count once per object.
 */
using System.Collections;
using UnityEngine;

public class ThrowableItem : WeaponColliderBase {

    public Rigidbody thisRigidBody;
    public AudioSource arrowSFX;

    public AudioClip explosionSfx;
    public GameObject explosionGfx;
    public WeaponCollider explosionCollider;
    public GameObject arrowGfx;

    /// <summary>
    /// Seconds after a non-exploding impact before the item turns into a pickup.
    /// </summary>
    public float timeToPickup = 6f;
    public float force;
    /// <summary>
    /// Force and damage per stat point. Start and Damage feed guile into the Agi factors, might
    /// into the Str factors and barter into the Cha factors.
    /// </summary>
    public float forcePerAgi = 0.8f;
    public float forcePerStr;
    public float forcePerCha = 0.1f;
    public float damagePerAgi;
    public float damagePerStr = 0.3f;
    public float damagePerCha = 0.5f;
    /// <summary>
    /// The owning enemy. It is used to skip allied targets, and PlayerDamage needs it to check
    /// hostility and whether the enemy is in view for a parry.
    /// </summary>
    public EnemyController myController;

    private void Start()
    {
        if (thisRigidBody == null) thisRigidBody = gameObject.GetComponent<Rigidbody>();
        EnablePhysics(true);
        float finalForce = force;
        // Example: with force 10, guile 5, might 4, barter 10 and the default factors, the impulse
        // is 10 + 4 + 0 + 1 = 15 along the item's forward axis.
        finalForce += MonoSingleton<DelusionStats>.Instance.characterStats.guile.GetValue(true) * forcePerAgi;
        finalForce += MonoSingleton<DelusionStats>.Instance.characterStats.might.GetValue(true) * forcePerStr;
        finalForce += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() * forcePerCha;
        thisRigidBody.AddForce(transform.forward * finalForce, ForceMode.Impulse);
        // The object is destroyed after 30 seconds whatever happens, and a pickup child goes with
        // it.
        StartCoroutine(Die());
    }

    public void EnablePhysics(bool isEnabled) {
        // Continuous dynamic detection while flying helps the fast body register hits. Once the
        // item is frozen, its motion is zeroed and detection drops to speculative so it stays
        // where it landed.
        if (isEnabled == true) {
            thisRigidBody.isKinematic = false;
            thisRigidBody.detectCollisions = true;
            thisRigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }
        else {
            thisRigidBody.velocity = Vector3.zero;
            thisRigidBody.angularVelocity = Vector3.zero;
            thisRigidBody.isKinematic = true;
            thisRigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        }
    }

    IEnumerator Pickup() {
        yield return new WaitForSeconds(timeToPickup);
        // Relies on child 0 being the pickup and child 1 the visible item. The box collider is
        // turned off so the item no longer collides once it has landed.
        GameObject arrowPickupObj = transform.GetChild(0).gameObject;
        arrowPickupObj.SetActive(true);
        // The pickup is reset to hold a single item.
        arrowPickupObj.GetComponent<ItemPickup>().itemInstance.amount = 1;
        transform.GetChild(1).gameObject.SetActive(false);
        GetComponent<BoxCollider>().enabled = false;
    }

    IEnumerator Die() {
        yield return new WaitForSeconds(30f);
        Destroy(gameObject);
    }

    /// <summary>
    /// Freezes first so the item stays at the impact point. It then explodes if it has an explosion
    /// collider; otherwise it schedules the pickup.
    /// </summary>
    public void ArrowHit(GameObject objectHit) {
        Debug.Log("ArrowHit: " + objectHit.name);
        EnablePhysics(false);
        arrowSFX.Play();
        if (explosionCollider != null) Explode();
        else StartCoroutine(Pickup());
    }

    void OnCollisionEnter(Collision collision) {
        // OnCollisionEnter never adds to objectsHit, so it only filters out objects already
        // recorded by trigger contacts.
        if (objectsHit.Contains(collision.gameObject)) return;
        else Debug.Log(gameObject.name + ": CollisionHit: " + collision.gameObject.name + " layer: " + collision.gameObject.layer + " tag: "  + collision.gameObject.tag + " is trigger: " + collision.collider.isTrigger);
        collision.gameObject.GetComponent<Collider>();
        ArrowHit(collision.gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        if (objectsHit.Contains(other.gameObject)) return;
        else Debug.Log(gameObject.name + ": ArrowTriggerHit: " + other.gameObject.name + " layer: " + other.gameObject.layer + " tag: "  + other.gameObject.tag + " is trigger: " + other.isTrigger);

        // Combatant and Smashable form one if/else chain, and CombatDummy and PlayerDamage form a
        // second chain checked after it. Items owned by the player never take the PlayerDamage
        // branch.
        if (other.CompareTag("Combatant")) {
            EnemyHit(other);
            // Explode only has an effect when both explosionCollider and explosionGfx are set.
            Explode();
        }
        else if (other.CompareTag("Smashable") && !objectsHit.Contains(other.gameObject)) {
            SmashableHit(other);
            Explode();
        }
        if (other.CompareTag("CombatDummy") && !objectsHit.Contains(other.gameObject)) {
            CombatDummy(other);
            Explode();
        }
        else if (weaponOwner != WeaponOwner.Player && other.CompareTag("PlayerDamage") && !objectsHit.Contains(other.gameObject))
        {
            PlayerDamage(other);
            Explode();
        }
        else if (other.CompareTag("CombatDummy"))
        {
            HitCombatDummy(other);
            Explode();
        }
        // Every contact is recorded, matched or not, so the early return at the top skips the
        // object on later entries.
        objectsHit.Add(other.gameObject);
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
    /// Swaps the item's graphics for the explosion and arms the blast collider with a fresh hit
    /// list. The blast gets the stat-scaled damage rounded up, so 7.3 becomes 8.
    /// </summary>
    private void Explode()
    {
        if (explosionCollider != null && explosionGfx != null) {
            arrowGfx.SetActive(false);
            explosionGfx.SetActive(true);
            explosionGfx.GetComponent<Animator>().Play("spell_explosions");
            if (explosionSfx != null) arrowSFX.PlayOneShot(explosionSfx);
            explosionCollider.gameObject.SetActive(true);
            explosionCollider.enabled = true;
            explosionCollider.ClearHitList();
            explosionCollider.damage = Mathf.CeilToInt(Damage());
        }
    }

    /// <summary>
    /// Animation event. It destroys the item at once, or after the explosion clip's length if a
    /// sound is still playing.
    /// </summary>
    public void ExplosionAnimComplete() {
        Debug.Log("ExplosionAnimComplete");
        explosionGfx.SetActive(false);
        if (arrowSFX.isPlaying) StartCoroutine(WaitForAudio());
        else Destroy(gameObject);
    }
    IEnumerator WaitForAudio() {
        yield return new WaitForSeconds(explosionSfx.length);
        explosionGfx.SetActive(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// For owners other than the player, the damage trigger must sit on the contacted object
    /// itself, and the owner's controller must judge the target an enemy, or the hit returns
    /// without damage. Player-owned items look the trigger up with GetComponentInChildren, which
    /// also checks the object itself.
    /// </summary>
    void EnemyHit(Collider other)
    {
        Debug.Log("ENEMY_HIT_LOGIC: " + other.gameObject.name);
        EnemyDamageTrigger targetTrigger = null;

        if (weaponOwner != WeaponOwner.Player)
        {
            targetTrigger = other.gameObject.GetComponent<EnemyDamageTrigger>();
            if (targetTrigger == null)
            {
                Debug.LogError("Couldn't find enemy damage trigger.");
                return;
            }
            else if (myController != null) {
                if (myController.myDetector.CheckControllerIsEnemy(targetTrigger.myController) == false) {
                    Debug.Log("isAllied.");
                    return;
                }
            }
            else Debug.Log("Arrow / missile has missing enemy controller script (on self).");
            
        }
        // Is true if we haven't found a hit by looking at the parent.
        if (targetTrigger == null) targetTrigger = other.gameObject.GetComponentInChildren<EnemyDamageTrigger>();
        if (targetTrigger == null) {
            Debug.LogError("Missile / arrow could not find damage trig");
            return;
        }
        // No slow in a potion.
        if (!canSlow) slowMultiplier = 0f;
        
        float finalDamage = Damage();

        bool isPlayer = false;
        if (weaponOwner == WeaponOwner.Player) isPlayer = true;

        // Only items without an explosion deal direct damage; exploding items leave the damage to
        // the blast collider. Destroy takes effect at the end of the frame, so the ApplyDamage
        // call after it still runs.
        if (explosionCollider == null) {
            Destroy(gameObject);
            targetTrigger.ApplyDamage(Mathf.CeilToInt(finalDamage), poisonTimer, burnTimer, charmPower, slowMultiplier, isPlayer, isPlayer, myController, 0);
        }

    }

    /// <summary>
    /// Base damage plus stat terms. For example, damage 10, guile 5, might 4 and barter 10 with the
    /// default factors give 10 + 0 + 1.2 + 5 = 16.2.
    /// </summary>
    float Damage() {
        float finalDamage = (
            damage
            + (MonoSingleton<DelusionStats>.Instance.characterStats.guile.GetValue(true) * damagePerAgi)
            + (MonoSingleton<DelusionStats>.Instance.characterStats.might.GetValue(true) * damagePerStr)
            + (MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() * damagePerCha)
        );
        return finalDamage;
    }

    void SmashableHit(Collider other) {
        // SendMessage calls a Smash method on the target's components and logs an error if none of
        // them has one.
        other.transform.SendMessage("Smash");
        Destroy(gameObject);
    }

    void PlayerDamage(Collider other) {
        // Returns early when IsHostileToPlayer() is Aggressive, so no damage is dealt and the object is
        // not destroyed by this method.
        if (myController.IsHostileToPlayer() == EnemyController.HostileType.Aggressive) return;
        // If player is dodging, skip damage.
        if (!MonoSingleton<DelusionPlayerActions>.Instance.isDodging && MonoSingleton<DelusionPlayerActions>.Instance.playerState != DelusionPlayerActions.PlayerState.Dying) {
            // If looking at enemy, can parry.
            if (
                MonoSingleton<DelusionPlayerWeapons>.Instance.CheckCanParry()
                && MonoSingleton<DelusionPlayerWeapons>.Instance.CheckEnemyInView(myController.gameObject)
            ) {
                TryParry();
            }
            // ... else if not looking...
            else {
                // Don't check block, just take a damage hit.
                MonoSingleton<DelusionStats>.Instance.TakeDamage(
                        damage,
                        true,
                        true,
                        true
                );
            }
        }
        // Every path past the hostility check ends here, including dodges and parry attempts.
        Destroy(gameObject);
    }

    /// <summary>
    /// A successful parry is only reported, and the caller still destroys the item. A failed parry
    /// deals the item's base damage without stat bonuses.
    /// </summary>
    void TryParry() {
        if (MonoSingleton<DelusionPlayerWeapons>.Instance.TryBlockEnemy(true)) {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("[PARRY] Success");
            MonoSingleton<DelusionPlayerActions>.Instance.ParriedEnemy();
        }
        else // If (parry fails)
        {
            MonoSingleton<DelusionStats>.Instance.TakeDamage(
                damage,
                true,
                true,
                true
            );
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Applies the stat-scaled damage rounded up, whereas CombatDummy applies the plain base
    /// damage.
    /// </summary>
    void HitCombatDummy(Collider other) {
        CombatDummy targetDummy = other.gameObject.GetComponent<CombatDummy>();
        if (targetDummy != null) {
            targetDummy.ApplyDamage(Mathf.CeilToInt(Damage()));
        }
    }

}

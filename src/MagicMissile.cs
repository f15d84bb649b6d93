/*
 * Drives one pooled spell projectile from launch to explosion and deactivation. ShootMissile
 * resets damage, lifetime, speed and graphics, and hands the spell values to the missile's
 * ArrowCollider. While isStopped is false, Update moves the missile each frame along its forward
 * axis, optionally accelerating it and turning it toward a homing target. A call to MissileImpact,
 * or the lifetime running out with autoExplode set, stops the body and arms the explosion's
 * WeaponCollider. The explosion animation's event then deactivates the object so the pool can
 * reuse it, waiting for the sound first if it is still playing.
 */
using System.Collections;
using UnityEngine;

public class MagicMissile : MonoBehaviour {

    [Header("Scripts")]
    public ArrowCollider missileCollider;
    public WeaponCollider explosionCollider;
    public Rigidbody thisRigidBody;
    
    [Header("Stats")]
    public AudioSource missileSFX;
    



    public AudioClip exposionSFX;
    public float missileSpeed = 15f;
    /// <summary>
    /// Working speed that acceleration changes during a shot. Start seeds it from missileSpeed, and
    /// ShootMissile resets it from missileSpeed for every shot.
    /// </summary>
    private float missleDynamicSpeed = 15f;
    public float missileTurnSpeed = 80f;
    public float missileHomingLimit = 135f;
    /// <summary>
    /// -1 is a sentinel meaning no acceleration. Any other value, including other negatives, is
    /// added to the working speed each second. With speed 15 and speedup 2, the missile flies at
    /// about 17 after one second.
    /// </summary>
    public float missileSpeedup = -1f;
    public float finalSpeed;
    /// <summary>
    /// While true, Update skips movement, homing and the lifetime countdown. StartRespawn and
    /// DisableMissile set it, and ShootMissile clears it.
    /// </summary>
    public bool isStopped;
    public int missileDamage;
    public int explosionDamage;
    public bool autoExplode;
    /// <summary>
    /// Seconds of flight before the missile shuts itself down; ShootMissile copies it into
    /// missileLifetime for each shot.
    /// </summary>
    public float selfDestructTime = 2f;
    public GameObject homingTarget;
    
    [Header("deBuffs")]
    public int burnTimer;
    public int poisonTimer;
    public int charmPower;

    [Header("Graphics")]
    public GameObject missileGfx;
    public GameObject explosionGfx;
    public Animator explosionAnim;

    /// <summary>
    /// Countdown for the current shot. It starts at zero, so a frame run with isStopped false
    /// before ShootMissile sets it disables the missile at once.
    /// </summary>
    private float missileLifetime;
    
    //============================================================= Lifetime functions

    void Start() {
        missleDynamicSpeed = missileSpeed;
        // Falls back to the Rigidbody on the same GameObject when none is assigned.
        if (thisRigidBody == null) thisRigidBody = gameObject.GetComponent<Rigidbody>();
    }

    void Update() {
        if (!isStopped) {
            ConstantMove();
        }
    }
    
    void ConstantMove() {

        // Constant
        if (missileSpeedup != -1f) {
            // Acceleration uses the smoothed frame time, while turning and the lifetime countdown
            // use the raw frame time.
            missleDynamicSpeed += missileSpeedup * Time.smoothDeltaTime;
        }
        // Velocity is set outright each frame rather than built up by force. The missile therefore
        // always flies straight along its current facing, and the homing rotation below only
        // changes its path from the next frame.
        thisRigidBody.velocity = transform.forward * missleDynamicSpeed;

        // Homing
        if (
            homingTarget != null &&
            homingTarget.activeInHierarchy
        ) {
            Vector3 targetDir = homingTarget.transform.position - transform.position;
            // Homing steers only when the target lies within missileHomingLimit degrees of the
            // nose. At the default of 135, a target directly behind (180 degrees) is ignored and
            // the missile keeps flying straight.
            if (Vector3.Angle(targetDir, transform.forward) < missileHomingLimit) {
                Quaternion targetRotation = Quaternion.LookRotation(targetDir, Vector3.up);
                // RotateTowards caps the turn at missileTurnSpeed degrees per second; at 80 and 50
                // fps, that is 1.6 degrees per frame.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, missileTurnSpeed * Time.deltaTime);
            }
        }

        // Self Destruct
        missileLifetime -= Time.deltaTime;
        if (missileLifetime < 0f) {
            // Disabling comes first so the body is frozen before any explosion starts. Without
            // autoExplode, only the graphics, body and collider are shut off.
            DisableMissile();
            if (autoExplode) {
                TriggerExplosion();
            }
        }

    }

    /// <summary>
    /// Freezes the missile in place but leaves it able to collide, so MissilePool can move it to
    /// the launch point without physics pushing it. ShootMissile must follow to make the body
    /// dynamic and moving again.
    /// </summary>
    public void StartRespawn() {
        isStopped = true;
        thisRigidBody.isKinematic = true;
        thisRigidBody.detectCollisions = true;
        thisRigidBody.velocity = Vector3.zero;
        Collider thisCollider = GetComponent<Collider>();
        if (thisCollider) thisCollider.enabled = true;
    }

    /// <summary>
    /// Arms the missile for a new flight. Unparenting lets it move in world space, and hiding
    /// explosionGfx clears any explosion left from the object's previous use. Clearing the
    /// collider's hit list lets it strike targets that an earlier shot already hit.
    /// </summary>
    public void ShootMissile(
        int missileDmg,
        int explosionDmg,
        int m_burnTimer,
        int m_poisonTimer,
        int charmPower,
        GameObject target
    ) {
        
        // ========================================= Respawn
        missileDamage = missileDmg;
        explosionDamage = explosionDmg;
        missileLifetime = selfDestructTime;
        missleDynamicSpeed = missileSpeed;
        gameObject.transform.parent = null;
        explosionGfx.SetActive(false);
        missileGfx.SetActive(true);
        thisRigidBody.isKinematic = false;
        isStopped = false;
        // ========================================= Spells
        missileCollider.burnTimer = m_burnTimer;
        missileCollider.poisonTimer = m_poisonTimer;
        missileCollider.charmPower = charmPower;
        // Also kept on the missile, because TriggerExplosion passes it on to the explosion
        // collider.
        this.charmPower = charmPower;
        missileCollider.enabled = true;
        missileCollider.ClearHitList();
        missileCollider.damage = missileDamage;
        // A null target, which MissilePool always passes, turns homing off for this shot.
        homingTarget = target;
    }
    
    //============================================================= Collision functions
    
    public void MissileImpact(GameObject objectHit) {
        // Stops and explodes on any reported hit without checking what was hit; the log only names
        // the object and its layer.
        Debug.Log("MAGIC_MISSILE: Collider Hit." + objectHit.name + " layer: " + objectHit.layer );
        DisableMissile();
        TriggerExplosion();
    }

    /// <summary>
    /// A kinematic body with zero velocity holds the missile where it stopped, so the explosion
    /// plays at that spot. Turning the collider off prevents further impacts while the explosion
    /// runs.
    /// </summary>
    void DisableMissile() {
        Debug.Log("MAGIC_MISSILE: Disabling GFX");
        missileGfx.SetActive(false);
        isStopped = true;
        thisRigidBody.isKinematic = true;
        thisRigidBody.velocity = Vector3.zero;
        Collider thisCollider = GetComponent<Collider>();
        if (thisCollider) thisCollider.enabled = false;
    }
    
    void TriggerExplosion() {
        Debug.Log("MAGIC_MISSILE: Trigger Explosion");
        
        explosionGfx.SetActive(true);
        explosionAnim.Play("spell_explosions");

        if (exposionSFX !=  null) {
            missileSFX.PlayOneShot(exposionSFX);
        }

        explosionCollider.gameObject.SetActive(true);
        explosionCollider.enabled = true;
        
        explosionCollider.ClearHitList();
        // An explosionDamage of 0 falls back to the missile damage. For 12 and 0 the blast deals
        // 12; for 12 and 20 it deals 20. Only charm is passed to the blast, not burn or poison.
        explosionCollider.damage = explosionDamage == 0 ? missileDamage : explosionDamage;
        explosionCollider.charmPower = charmPower;
    }
    
    // Animation event
    public void ExplosionAnimComplete() {
        // Runs from an animation event. If the sound is still playing, deactivation waits so that
        // disabling the GameObject does not cut the AudioSource off.
        Debug.Log("ExplosionAnimComplete");
        if (missileSFX.isPlaying) {
            StartCoroutine(WaitForAudio());
        } else {
            gameObject.SetActive(false);
        }
    }
    IEnumerator WaitForAudio() {
        // Waits the full length of the source's assigned clip, not the time left, and reads
        // missileSFX.clip rather than the one-shot explosion clip.
        yield return new WaitForSeconds(missileSFX.clip.length);
        gameObject.SetActive(false);
    }

}

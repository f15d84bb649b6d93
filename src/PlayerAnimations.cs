/*
 * Drives the player's first-person view model: weapon, spellbook, potion and equipment objects,
 * their animators and particles, the missile, arrow and throwable pools, and impact feedback.
 * Start hides every item, spell, weapon and spell effect, and callers then turn pieces on as they
 * are used. CalculateActiveWeapon records the equipped weapon type and rarity. That choice routes
 * the attack calls (EnableWeaponEffects, EnableClockworkTransformEffects) and the SetWeapon
 * helpers to one of four PlayerWpn objects. Each helper refreshes currentActiveAnimator, which
 * Update uses every frame to set the charge and inactive flags and to smooth the weapon's rotation
 * toward the item camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAnimations : MonoBehaviour
{
    /// <summary>
    /// Stagger levels given to a weapon collider on normal hits; all four are 0, so through
    /// EnableWeaponEffects only power hits carry any stagger.
    /// </summary>
    public const int STAGGER_LEVEL_SWORD = 0;
    public const int STAGGER_LEVEL_DAGGER = 0;
    public const int STAGGER_LEVEL_GREATSWORD = 0;
    public const int STAGGER_LEVEL_BOW = 0;

    /// <summary>
    /// Used when isPower is true; the sword value is also reused for both clockwork power hits,
    /// including the bow's.
    /// </summary>
    public const int STAGGER_LEVEL_SWORD_POWER = 150;
    public const int STAGGER_LEVEL_DAGGER_POWER = 120;
    public const int STAGGER_LEVEL_GREATSWORD_POWER = 220;

    public enum ActiveWeaponType
    {
        Sword,
        Dagger,
        Greatsword,
        Bow
    };

    public enum ActiveSpellType
    {
        Fireball,
        Lightning,
        Flechette,
        PoisonFlechette,
        Ultima,
        Charm
    };

    /// <summary>
    /// Set by CalculateActiveWeapon; it selects the branch taken by the effect methods and the
    /// animator that ReturnParentAnimator returns.
    /// </summary>
    public ActiveWeaponType activeWeaponType;
    /// <summary>
    /// Set by CalculateActiveWeapon even when the item ID matches no weapon. Void and Shroomweave
    /// switch the sword to its blue particles, and the arrow and bullet pools receive it with each
    /// shot.
    /// </summary>
    public ItemRarity activeWeaponRarity;
    public ActiveSpellType activeSpellType;

    [Header("Item Camera")]
    public Camera itemCamera;

    [Header("Camera Shake")]
    public CameraShake camShakeScript;

    [Header("Equipment Gameobjects")]
    public GameObject compass;
    public GameObject scope;
    public GameObject map;

    [Header("Spell GameObjects")]
    public GameObject spellBook;
    /// <summary>
    /// Fetched from spellBook in Start; the cast methods use it without a null check.
    /// </summary>
    Animator spellAnims;
    public SpriteRenderer spellSprite;

    /// <summary>
    /// One pool per ActiveSpellType; FireSpellMissile picks among them.
    /// </summary>
    public MissilePool fireballPool;
        public MissilePool lightningPool;
        public MissilePool flechettePool;
        public MissilePool poisonFlechettePool;
        public MissilePool ultimaPool;
        public MissilePool charmPool;

    /// <summary>
    /// Used only by FireSlowExplosion.
    /// </summary>
    public ExplosionPool slowExplosionPool;

    public SpellEffect blockSpellEffect;

    [Header("Potion GameObjects")]
    public GameObject rootPotionObj;

    /// <summary>
    /// Each array holds the objects that together show one consumable. DisableAllItems hides them
    /// all, and EnablePotionGraphics or TriggerPotionAnimation shows one array.
    /// </summary>
    public GameObject[] potionHealth;
        public GameObject[] potionMana;
        public GameObject[] potionStamina;
        public GameObject[] potionPoison;
        public GameObject[] potionTruth;
        public GameObject[] potionDef;

        public GameObject[] potionElixirPurple;
        public GameObject[] potionElixirOrange;
        public GameObject[] potionElixirTurq;
        public GameObject[] potionElixirRed;
        public GameObject[] potionBottle;
        public GameObject[] potionBeer;

    public GameObject[] teaCwk;
    public GameObject[] teaPwyll;

        public GameObject[] visionBottle;

    public GameObject[] syringeGun;


    [Header("Item GameObjects")]
    public GameObject throwable;

    [Header("Effect GameObjects")]
    public GameObject effectParent;

    public ParticleSystem[] spellCast;
        public ParticleSystem[] spellFire;
        public ParticleSystem[] speedStars;
        public ParticleSystem[] damageBlood;
        public ParticleSystem smokePuffEffect;
        public GameObject spellVignette;
        public GameObject spellWall;
        public GameObject spellSpiral;
        public GameObject spellSpiralGlyphs;
        public GameObject spellWallGlyphs;

    [Header("Sword  GameObjects")]
    public PlayerWpn swordWeapon;
    public GameObject swordCLIP;
    public GameObject swordCwkCLIP;
    public ParticleSystem swordParticles;
    public ParticleSystem cwkDualBladeParticles;
    public ParticleSystem swordParticlesBlue;

    [Header("Bow  GameObjects")]
    public PlayerWpn bowWeapon;
    public GameObject bowCwkCLIP;
    public ParticleSystem bowCwkParticles;
    public ArrowPool arrowPool;

    public ArrowPool bulletPool;

    public ThrowablePool thowablePool;

    [Header("Dagger  GameObjects")]
    public PlayerWpn daggerWeapon;
    public GameObject daggerCLIP;
    public ParticleSystem daggerParticles;
    public ParticleSystem[] daggerCwkParticles;

    [Header("Greatsword  GameObjects")]
    public PlayerWpn gswordWeapon;
    public GameObject gswordCLIP;
    public ParticleSystem gswordParticles;
    public ParticleSystem[] gswordCwkParticles;

    public GameObject[] ImpactParticles;

    float weaponLayerTimer;

    /// <summary>
    /// Cached by ReturnParentAnimator. It stays null until a SetWeapon helper or
    /// GetWeaponAnimationClipName runs, and while it is null the per-frame charge and movement
    /// updates do nothing.
    /// </summary>
    Animator currentActiveAnimator;

    /// <summary>
    /// Smoothed rotation carried from frame to frame by WeaponMovement.
    /// </summary>
    Quaternion OLD_ROT;

    // Start is called before the first frame update
    void Start()
    {
        // The parent is activated so that its children can be switched individually;
        // DisableAllSpellEffects then turns each effect off.
        effectParent.SetActive(true);

        spellAnims = spellBook.GetComponent<Animator>();

        if (spellAnims == null)
        {
            Debug.LogError("Can't find animator on spellbook.");
        }

        // Everything starts hidden until a later call enables it.
        DisableAllItems();
        DisableAllSpells();

        DisableAllWeapons();
        DisableAllSpellEffects();
    }

    // Update is called once per frame
    void Update()
    {
        WeaponAttackCharge();
        WeaponMovement();
    }

    /// <summary>
    /// Starts a shake only when the current one has 0.1 seconds or less left, so a longer shake
    /// already running is not cut short. Example: with 0.3 seconds remaining, ScreenShake(0.25f)
    /// returns false and changes nothing; with 0.05 remaining it sets 0.25 and returns true.
    /// </summary>
    public bool ScreenShake(float time)
    {
        if (camShakeScript.shakeDuration <= 0.1)
        {
            camShakeScript.shakeDuration = time;
            return true;
        }
        return false;
    }

    public void EnableItemCamera(bool isActive)
    {
        // Sets or clears only the ItemCamera layer bit in the culling mask and leaves every other
        // layer as it is.
        if (isActive)
        {
            itemCamera.cullingMask |= 1 << LayerMask.NameToLayer("ItemCamera");
        }
        else
        {
            itemCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("ItemCamera"));
        }
    }

    /// <summary>
    /// Re-evaluated every frame. attackCharge is true while attack is held and an attack type is
    /// selected, and false in every other case.
    /// </summary>
    void WeaponAttackCharge()
    {
        if (!MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerActive())
        {
            return;
        }

        if (currentActiveAnimator == null)
            return;

        if (MonoSingleton<DelusionInput>.Instance.isPressingAttack && MonoSingleton<DelusionPlayerWeapons>.Instance.currentAttack != DelusionPlayerWeapons.AttackType.None)
        {
            currentActiveAnimator.SetBool("attackCharge", true);
            return;
        }
        currentActiveAnimator.SetBool("attackCharge", false);
    }

    void WeaponMovement()
    {
        if (!MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerActive())
        {
            return;
        }

        if (currentActiveAnimator == null)
            return;

        // While the player is casting or using an item the weapon animator gets inactive = true.
        // In other states the flag is cleared only if the animator has a controller assigned.
        if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.CastingSpell
            || MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.UsingItem)
        {
            currentActiveAnimator.SetBool("inactive", true);
        }
        else if (currentActiveAnimator != null && currentActiveAnimator.runtimeAnimatorController != null)
        {
            currentActiveAnimator.SetBool("inactive", false);
        }
        // Each frame the rotation moves a fraction smoothDeltaTime * 10 of the way toward the item
        // camera. At about 60 frames per second that is roughly 0.17, so the weapon trails camera
        // turns and catches up over a few frames.
        OLD_ROT = Quaternion.Slerp(OLD_ROT, itemCamera.transform.rotation, Time.smoothDeltaTime * 10);
        currentActiveAnimator.transform.rotation = OLD_ROT;
    }

    /// <summary>
    /// Fires the potion root's "use" trigger, then enables the objects of the chosen potion.
    /// </summary>
    public void TriggerPotionAnimation(GameObject[] potionArray)
    {
        TriggerUseAnimation(rootPotionObj, null);
        MonoSingleton<DelusionManager>.instance.ToggleObjectArray(potionArray, true);
    }

    /// <summary>
    /// The object is activated before its Animator is looked up, so it stays active even when no
    /// Animator is found and the method returns early. A null triggerOverride fires the default
    /// "use" trigger.
    /// </summary>
    public void TriggerUseAnimation(GameObject gameObj, string triggerOverride)
    {
        gameObj.SetActive(true);
        var anim = gameObj.GetComponent<Animator>();
        if (anim == null)
        {
            Debug.LogWarning(gameObj.name + " has no animation.");
            return;
        }

        if (triggerOverride == null)
            anim.SetTrigger("use");
        else
            anim.SetTrigger(triggerOverride);
    }

    /// <summary>
    /// Activates and plays each system in order; a null entry ends the loop, so entries after it
    /// are left untouched.
    /// </summary>
    public void StartParticles(ParticleSystem[] particles)
    {
        if (particles == null)
            return;

        foreach (ParticleSystem particle in particles)
        {
            if (particle == null)
                break;

            particle.gameObject.SetActive(true);
            particle.Play();
        }
    }
    /// <summary>
    /// Stops each system but leaves its GameObject active.
    /// </summary>
    public void StopParticles(ParticleSystem[] particles)
    {
        if (particles == null)
            return;

        foreach (ParticleSystem particle in particles)
        {
            particle.Stop();
        }
    }

    /// <summary>
    /// Logs every call, including those with a null effect, before toggling.
    /// </summary>
    public void ToggleEffect(GameObject effect, bool isActive)
    {
        Debug.Log("TOGGLE EFFECT: " + (effect != null ? effect.name : "null") + " isActive: " + isActive);
        if (effect != null)
            effect.SetActive(isActive);
    }

    /// <summary>
    /// When activating, the object is enabled before StartEffect is called. When deactivating, it
    /// is disabled first and AnimComplete is called afterwards.
    /// </summary>
    public void ToggleSpellEffect(SpellEffect spellEffect, bool isActive)
    {
        spellEffect.gameObject.SetActive(isActive);
        if (isActive)
        {
            spellEffect.StartEffect();
        }
        else
        {
            spellEffect.AnimComplete();
        }
    }

    /// <summary>
    /// Plays the BlockSpell_Deactivate animation whatever isActive is, then passes the flag on to
    /// the effect.
    /// </summary>
    public void ToggleSpellBool(SpellEffect spellEffect, bool isActive)
    {
        spellEffect.PlayAnim("BlockSpell_Deactivate");
        spellEffect.ToggleBool(isActive);
    }
    public void ChangeSpellSprite(string spriteName)
    {
        spellSprite.sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteName);
    }

    /// <summary>
    /// Same as TriggerPotionAnimation but fires no animator trigger.
    /// </summary>
    public void EnablePotionGraphics(GameObject[] potionArray)
    {
        rootPotionObj.SetActive(true);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionArray, true);
    }

    /// <summary>
    /// Hides the potion root, every consumable array, the throwable, and the compass, scope and
    /// map.
    /// </summary>
    public void DisableAllItems()
    {
        rootPotionObj.SetActive(false);

        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionHealth, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionMana, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionStamina, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionPoison, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionTruth, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionDef, false);

        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionElixirPurple, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionElixirOrange, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionElixirTurq, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionElixirRed, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionBottle, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(potionBeer, false);

        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(teaCwk, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(teaPwyll, false);

        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(visionBottle, false);

        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(syringeGun, false);

        throwable.SetActive(false);

        compass.SetActive(false);
        scope.SetActive(false);
        map.SetActive(false);

    }
    /// <summary>
    /// Hides the spellbook and the block-spell effect.
    /// </summary>
    public void DisableAllSpells()
    {
        spellBook.SetActive(false);
        blockSpellEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Activates the shared parent of the spell vignette first so each effect can later be turned
    /// on by itself, then hides each one.
    /// </summary>
    public void DisableAllSpellEffects()
    {
        spellVignette.transform.parent.gameObject.SetActive(true);

        spellVignette.SetActive(false);
        spellWall.SetActive(false);
        spellSpiral.SetActive(false);
        spellSpiralGlyphs.SetActive(false);
        spellWallGlyphs.SetActive(false);

    }

    /// <summary>
    /// Sword and bow must be assigned; dagger and greatsword are skipped when unassigned.
    /// </summary>
    public void DisableAllWeapons()
    {
        swordWeapon.DisableAllWeapons();
        swordWeapon.gameObject.SetActive(false);

        bowWeapon.DisableAllWeapons();
        bowWeapon.gameObject.SetActive(false);

        if (daggerWeapon != null)
        {
            daggerWeapon.DisableAllWeapons();
        }

        if (daggerWeapon != null)
        {
            daggerWeapon.gameObject.SetActive(false);
        }

        if (gswordWeapon != null)
        {
            gswordWeapon.DisableAllWeapons();
        }
        if (gswordWeapon != null)
        {
            gswordWeapon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Restarts the book's "open" state from time 0 and sets casting to true; CancelCastAnim or
    /// CastFireAnim clears it later.
    /// </summary>
    public void StartCastAnim()
    {
        spellBook.SetActive(true);
        spellAnims.Play("open", 0, 0);
        spellAnims.SetBool("casting", true);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.pageTurn);

        StartParticles(spellCast);

        MonoSingleton<DelusionAudio>.Instance.SpellCasting(true);
    }

    /// <summary>
    /// Clears casting, plays the page-back sound and stops the cast particles without firing the
    /// "cast" trigger.
    /// </summary>
    public void CancelCastAnim()
    {
        spellBook.SetActive(true);
        spellAnims.SetBool("casting", false);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.pageBack);

        StopParticles(spellCast);

        MonoSingleton<DelusionAudio>.Instance.SpellCasting(false);
    }
    /// <summary>
    /// The "cast" trigger fires in this frame while casting is still true, and CastingBoolFalse
    /// clears casting 0.1 seconds later.
    /// </summary>
    public void CastFireAnim()
    {
        spellBook.SetActive(true);
        StartCoroutine(CastingBoolFalse());
        spellAnims.SetTrigger("cast");

        StartParticles(spellFire);

        //Play casting sound
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.spellFire);

        StopParticles(spellCast);

        MonoSingleton<DelusionAudio>.Instance.SpellCasting(false);
    }
   
    /// <summary>
    /// Passes every value unchanged to the pool of the chosen spell; a value outside the listed
    /// cases fires nothing.
    /// </summary>
    public void FireSpellMissile(ActiveSpellType activeSpell, int missileDamage, int explosionDamage, int m_burnTimer, int m_poisonTimer, int charmPower)
    {

        switch (activeSpell)
        {
            case ActiveSpellType.Fireball:
                fireballPool.SelectNextMissile(missileDamage, explosionDamage, m_burnTimer, m_poisonTimer, charmPower);
                break;
            case ActiveSpellType.Lightning:
                lightningPool.SelectNextMissile(missileDamage, explosionDamage, m_burnTimer, m_poisonTimer, charmPower);
                break;
            case ActiveSpellType.Flechette:
                flechettePool.SelectNextMissile(missileDamage, explosionDamage, m_burnTimer, m_poisonTimer, charmPower);
                break;
            case ActiveSpellType.PoisonFlechette:
                poisonFlechettePool.SelectNextMissile(missileDamage, explosionDamage, m_burnTimer, m_poisonTimer, charmPower);
                break;
            case ActiveSpellType.Ultima:
                ultimaPool.SelectNextMissile(missileDamage, explosionDamage, m_burnTimer, m_poisonTimer, charmPower);
                break;
            case ActiveSpellType.Charm:
                charmPool.SelectNextMissile(missileDamage, explosionDamage, m_burnTimer, m_poisonTimer, charmPower);
                break;
            default:
                break;
        }

    }
    public void FireSlowExplosion(int explosionDamage, float slowAmount)
    {
        slowExplosionPool.SelectNextExplosion(explosionDamage, slowAmount);
    }

    IEnumerator CastingBoolFalse()
    {
        yield return new WaitForSeconds(0.1f);

        spellAnims.SetBool("casting", false);
    }

    /// <summary>
    /// Arms a weapon's hit collider for one swing: it activates the collider, writes damage and
    /// stagger, calls ClearHitList, then runs ImpactEffects along the camera's forward direction.
    /// Depleted stamina forces stagger to 0.
    /// </summary>
    void TriggerWeaponDamage(GameObject weaponClip, int damage, int staggerLevel, bool staminaDepleted = false)
    {
        WeaponCollider wC = weaponClip.GetComponent<WeaponCollider>();
        if (staminaDepleted)
        {
            staggerLevel = 0;
        }

        weaponClip.SetActive(true);

        wC.damage = damage;
        wC.staggerLevel = staggerLevel;
        wC.ClearHitList();

        ImpactEffects(false);
    }

    /// <summary>
    /// Casts a thin sphere from the main camera, forward up to 3.5 units for a swing or straight
    /// down up to 5 units when Jumped. The struck renderer is mapped to an index into
    /// ImpactParticles by PlayerFootsteps.returnImpact, so that component must sit on the same
    /// GameObject.
    /// </summary>
    public void ImpactEffects(bool Jumped)
    {
        RaycastHit hit;

        LayerMask lM = LayerMask.GetMask("Default", "Water", "Terrain", "RaycastLayer", "NPC");

        Vector3 DIR = Camera.main.transform.forward;

        float checkDistance = 3.5f;

        if (Jumped)
        {
            DIR = Vector3.down;
            checkDistance = 5f;
        }

        if (Physics.SphereCast(Camera.main.transform.position, 0.01f, DIR, out hit, checkDistance, lM))
        {
            MeshRenderer targHit = hit.transform.GetComponent<MeshRenderer>();
            int determinedFootType = -1;

            determinedFootType = GetComponent<PlayerFootsteps>().returnImpact(targHit);

            // For a swing, an index of -1 falls back to 0, the camera shakes, and the effect is
            // placed hit.distance along its local forward axis. For a jump, -1 plays nothing, and
            // otherwise the effect moves to the world hit point.
            if (!Jumped)
            {
                if (determinedFootType == -1)
                {
                    determinedFootType = 0;
                }
                camShakeScript.shakeAmount = 0.1f;
                ScreenShake(0.25f);
                ImpactParticles[determinedFootType].transform.localPosition = Vector3.forward * hit.distance;
            }
            else
            {
                if (determinedFootType == -1)
                {
                    return;
                }
                ImpactParticles[determinedFootType].transform.position = hit.point;
            }

            // Both the particle system and the audio source on the chosen entry are played.
            ImpactParticles[determinedFootType].transform.rotation = Quaternion.Euler(hit.normal);
            ImpactParticles[determinedFootType].GetComponent<ParticleSystem>().Play();
            ImpactParticles[determinedFootType].GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Melee types arm their clip with the power or normal stagger level and play particles. The
    /// bow instead fires from arrowPool with rarity and damage and ignores isPower and
    /// staminaDepleted. Example: a power sword swing gets stagger 150, or 0 if stamina is depleted.
    /// </summary>
    public void EnableWeaponEffects(int damage, bool isPower, bool staminaDepleted = false)
    {
        switch (activeWeaponType)
        {
            case ActiveWeaponType.Sword:
                TriggerWeaponDamage(swordCLIP, damage, isPower ? STAGGER_LEVEL_SWORD_POWER : STAGGER_LEVEL_SWORD, staminaDepleted);
                if (activeWeaponRarity == ItemRarity.Void || activeWeaponRarity == ItemRarity.Shroomweave)
                {
                    swordParticlesBlue.Play();
                }
                else
                {
                    swordParticles.Play();
                }
                break;
            case ActiveWeaponType.Dagger:
                TriggerWeaponDamage(daggerCLIP, damage, isPower ? STAGGER_LEVEL_DAGGER_POWER : STAGGER_LEVEL_DAGGER, staminaDepleted);
                daggerParticles.Play();
                break;
            case ActiveWeaponType.Greatsword:
                TriggerWeaponDamage(gswordCLIP, damage, isPower ? STAGGER_LEVEL_GREATSWORD_POWER : STAGGER_LEVEL_GREATSWORD, staminaDepleted);
                gswordParticles.Play();
                break;
            case ActiveWeaponType.Bow:
                arrowPool.SelectNextArrow(activeWeaponRarity, damage);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The pool's launch rotation is set before throwing, so the throw uses ROT.
    /// </summary>
    public void Throw(int which, Quaternion ROT)
    {
        thowablePool.defaultPosition.rotation = ROT;
        thowablePool.Throw(which);
    }

    /// <summary>
    /// The roles here differ from EnableWeaponEffects. Sword and bow arm a melee clip, with stagger
    /// 50 on normal hits and the sword power value of 150 on power hits. Dagger and greatsword fire
    /// from bulletPool. No staminaDepleted is passed, so stagger is never zeroed here.
    /// </summary>
    public void EnableClockworkTransformEffects(int damage, bool isPower)
    {
        switch (activeWeaponType)
        {
            case ActiveWeaponType.Sword:
                TriggerWeaponDamage(swordCwkCLIP, damage, isPower ? STAGGER_LEVEL_SWORD_POWER : 50);
                swordParticles.Play();
                cwkDualBladeParticles.Play();
                break;
            case ActiveWeaponType.Dagger:
                bulletPool.SelectNextArrow(activeWeaponRarity, damage);
                foreach (ParticleSystem part in daggerCwkParticles)
                {
                    part.Play();
                }
                break;
            case ActiveWeaponType.Greatsword:
                bulletPool.SelectNextArrow(activeWeaponRarity, damage);
                foreach (ParticleSystem part in gswordCwkParticles)
                {
                    part.Play();
                }
                break;
            case ActiveWeaponType.Bow:
                TriggerWeaponDamage(bowCwkCLIP, damage, isPower ? STAGGER_LEVEL_SWORD_POWER : 50);
                bowCwkParticles.Play();
                break;
            default:
                break;
        }
    }

    public void DisableAllWeaponClips()
    {
        swordCLIP.SetActive(false);
    }

    /// <summary>
    /// Takes the animator from the PlayerWpn of the active type and caches it in
    /// currentActiveAnimator for the per-frame updates. It returns null, with a warning, when that
    /// object has no Animator.
    /// </summary>
    public Animator ReturnParentAnimator()
    {
        switch (activeWeaponType)
        {
            case ActiveWeaponType.Sword:
                currentActiveAnimator = swordWeapon.gameObject.GetComponent<Animator>();
                break;
            case ActiveWeaponType.Dagger:
                currentActiveAnimator = daggerWeapon.gameObject.GetComponent<Animator>();
                break;
            case ActiveWeaponType.Greatsword:
                currentActiveAnimator = gswordWeapon.gameObject.GetComponent<Animator>();
                break;
            case ActiveWeaponType.Bow:
                currentActiveAnimator = bowWeapon.gameObject.GetComponent<Animator>();
                break;
        }

        if (currentActiveAnimator == null)
        {
            Debug.LogWarning("No animation.");
        }

        return currentActiveAnimator;
    }

    /// <summary>
    /// Each helper from here on fetches the animator again and does nothing when none is found.
    /// </summary>
    public void SetWeaponBool(string boolName, bool isTrue)
    {
        Animator currentAnimator = ReturnParentAnimator();
        if (currentAnimator == null)
        {
            return;
        }
        currentAnimator.SetBool(boolName, isTrue);
    }
    public void SetWeaponFloat(string floatName, float f)
    {
        Animator currentAnimator = ReturnParentAnimator();
        if (currentAnimator == null)
        {
            return;
        }
        currentAnimator.SetFloat(floatName, f);
    }
    public void SetWeaponTrigger(string triggerName)
    {
        Animator currentAnimator = ReturnParentAnimator();
        if (currentAnimator == null)
        {
            return;
        }
        currentAnimator.SetTrigger(triggerName);
    }
    public void SetWeaponAnimation(string animName)
    {
        Animator currentAnimator = ReturnParentAnimator();
        if (currentAnimator == null)
        {
            return;
        }
        // Restarts the named state from time 0 on layer 0.
        currentAnimator.Play(animName, 0, 0);
    }

    public void SetWeaponLayer(int layerNum, float value)
    {
        Animator currentAnimator = ReturnParentAnimator();
        if (currentAnimator == null)
        {
            return;
        }
        currentAnimator.SetLayerWeight(layerNum, value);
    }

    /// <summary>
    /// Returns null when there is no animator and "NULL_ANIM" when layer 0 reports no clip;
    /// otherwise it returns the name of the first clip.
    /// </summary>
    public string GetWeaponAnimationClipName()
    {
        Animator currentAnimator = ReturnParentAnimator();
        if (currentAnimator == null)
        {
            return null;
        }

        AnimatorClipInfo[] m_CurrentClipInfo = currentAnimator.GetCurrentAnimatorClipInfo(0);

        if (m_CurrentClipInfo != null && m_CurrentClipInfo.Length > 0)
        {
            return m_CurrentClipInfo[0].clip.name;
        }

        return "NULL_ANIM";
    }
    /// <summary>
    /// Maps the item ID to one of four weapons and enables that weapon with the item's rarity. When
    /// the ID matches none, the rarity is still stored and activeWeaponType keeps its old value.
    /// </summary>
    public void CalculateActiveWeapon(ItemInstance equippedWeapon)
    {
        if (equippedWeapon == null)
        {
            Debug.LogError("Calculating weapon but ItemInstance is null");
            return;
        }

        string itemID = equippedWeapon.item.itemID;

        activeWeaponRarity = equippedWeapon.rarity;

        if (itemID == "sword")
        {
            swordWeapon.EnableWeapon(activeWeaponRarity);
            activeWeaponType = ActiveWeaponType.Sword;
        }
        else if (itemID == "dagger")
        {
            daggerWeapon.EnableWeapon(activeWeaponRarity);
            activeWeaponType = ActiveWeaponType.Dagger;
        }
        else if (itemID == "greatsword")
        {
            gswordWeapon.EnableWeapon(activeWeaponRarity);
            activeWeaponType = ActiveWeaponType.Greatsword;
        }
        else if (itemID == "bow")
        {
            bowWeapon.EnableWeapon(activeWeaponRarity);
            activeWeaponType = ActiveWeaponType.Bow;
        }
        else
        {
            Debug.LogError("Calculating weapon but " + itemID + " is wrong itemID for this weapon.");
        }
    }
}

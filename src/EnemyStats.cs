/*
 * Holds one enemy's combat numbers and applies every change to them: level and hard-mode scaling
 * at Start, stamina regeneration on each unpaused frame, a once-per-second tick that counts down
 * poison, burn, slow, charm and buff timers, and hits from the player or other combatants.
 * EnemyTakesDamage passes damage through defense, blocking and an out-of-combat multiplier,
 * triggers stagger and aggro, and calls Die once health drops to zero or below. Die only flags the
 * enemy and adjusts faction standing; StartDeath then fades the skinned meshes and reports the
 * death to the controller. Start must fetch the sibling EnemyController and EnemyAnimator before
 * anything else can run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyStats : MonoBehaviour
{
    [Header("Health. Most stats: Lvl2 112%, lvl3 120%")]
    public int maxHealth = 100;

    [Header("Damage")]
    public int enemyDamage = 8;

    [Header("Defense")]
    public int enemyDefense = 8;

    [Header("Stamina")]
    public int maxStamina = 100;
    public float stamRegenPerSec = 20;
    public float attackStaminaCost = 30;
    public float staminaDamageOnBlock = 20;
    public float damageReductionOnBlock = 0.9f;
    public float stamRegenBlockMultiplier = 0.2f;
    public float blockingAngle = 120;

    [Header("Poison (0.3 = 30% chance of poison")]
    public float chanceOfPoisonDecimal;
    public int poisonDuration = 10;

    [Header("Charm")]
    public int charmPowerRequired = 100;

    /// <summary>
    /// Set from maxHealth in CalculateLevelledStats and ResetStatsOnSpawn; other classes can read
    /// it but only this class writes it.
    /// </summary>
    public int currentHealth { get; private set; }
    [Header("Debuffs")]
    public int isPoisoned;
    public int isSlowed;
    [HideInInspector]
    public float speedMultiplier = 0.6f;
    public int isBurned;
    public int isBuffed;
    public int isCharmed;
    [HideInInspector] public bool relativeArmourHigh;
    [HideInInspector] public int poisonPerSec;
    [HideInInspector] public int burnPerSec;
    /// <summary>
    /// Baselines captured after all scaling in CalculateLevelledStats; BuffCombatantStats
    /// multiplies from these, so a buff reapplied every second never compounds.
    /// </summary>
    private int defaultMaxHealth, defaultDamage, defaultDefense;
    /// <summary>
    /// Set after BuffCombatantStats applies a change and cleared after every buffed tick, so buffed
    /// values are recomputed each second while the unbuffed reset runs only on the first tick after
    /// the buff ends.
    /// </summary>
    private bool buffJustChanged;

    [Header("Potions")]
    public int maxPotions;
    public int currentPotions;

    [Header("Other")]
    public float healMultiplier = 1;
    public float baseHyperArmor;
    public float currentStamina;
    public float hyperArmorMultiplier = 1;
    
    public GameObject particleBlood;

    private int statInt;
    private const float deathDur = 0.25f;

    public bool enemyIsDying;
    /// <summary>
    /// Recorded by Die and passed to controller.OnDeath once the death delay or fade finishes.
    /// </summary>
    private bool wasKilledByPlayer;

    private EnemyController controller;
    private EnemyAnimator animator;
    private string noteText;
    private Sprite noteSprite;

    private void Awake()
    {

    }

    private void Start()
    {
        // Both references must be set before CalculateLevelledStats, because LevelMultiplier reads
        // the spawner through controller.
        controller = GetComponent<EnemyController>();
        animator = GetComponent<EnemyAnimator>();

        CalculateLevelledStats();
    }

    void Update()
    {
        // While the game is paused no stamina is regained.
        if (Time.timeScale == 0)
            return;

        CalculateStaminaRegen();
    }

    

    private void OnEnable() 
    {  
        // Stops a fade left over from a previous life, then fades alpha back to 1 over one second
        // so a reused enemy becomes visible again.
        StopAllCoroutines();
        StartCoroutine(FadeMaterialAlpha(1, 1));

        // Started by method name, so the string must match the method name exactly; OnDisable
        // cancels it so re-enabling does not stack a second tick.
        InvokeRepeating("CaluclateBuffs", 1, 1);
    }

    private void OnDisable() 
    {
        CancelInvoke("CaluclateBuffs");
    }

    /// <summary>
    /// Refills current values from the max values already scaled at Start, so reuse does not apply
    /// level scaling a second time.
    /// </summary>
    public void ResetStatsOnSpawn()
    {
        enemyIsDying = false;

        currentHealth = maxHealth;
        currentStamina = maxStamina;
        currentPotions = maxPotions;
        isPoisoned = 0;
        isSlowed = 0;
        isBurned = 0;
        isBuffed = 0;
        isCharmed = 0;
        
        buffJustChanged = false;
        wasKilledByPlayer = false;
    }

    /// <summary>
    /// Example: maxHealth 100 at level 3 becomes RoundToInt(120) = 120, and hard mode makes it
    /// CeilToInt(180) = 180; enemyDamage 8 at level 2 becomes 9 (8.96 rounded), then 14 in hard
    /// mode (13.5 rounded up).
    /// </summary>
    private void CalculateLevelledStats()
    {
        maxHealth = LevelMultiplier(maxHealth, 1.12f, 1.2f);
        enemyDamage = LevelMultiplier(enemyDamage, 1.12f, 1.2f);
        enemyDefense = LevelMultiplier(enemyDefense, 1.12f, 1.2f);
        stamRegenPerSec = LevelMultiplier(stamRegenPerSec, 1.2f, 1.4f);
        
        maxStamina = LevelMultiplier(maxStamina, 1.2f, 1.4f);
        charmPowerRequired = LevelMultiplier(charmPowerRequired, 1.2f, 1.4f);


        // Hard mode multiplies values that are already level-scaled, so both multipliers stack.
        if (DelusionManager.Instance.CheckHardMode() && !controller.excludeFromHardMode)
        {
            this.maxHealth = Mathf.CeilToInt(maxHealth * 1.5f);
            this.enemyDamage = Mathf.CeilToInt(enemyDamage * 1.5f);
        }

        currentHealth = maxHealth;
        currentStamina = maxStamina;

        currentPotions = maxPotions;

        // Captured after every multiplier so buffs scale from the final values.
        defaultDamage = enemyDamage;
        defaultDefense = enemyDefense;

        defaultMaxHealth = maxHealth;     
    }

    /// <summary>
    /// Float overload leaves the result unrounded; any level other than 2 or 3 returns num
    /// unchanged. Example: stamRegenPerSec 20 at level 2 gives 24.
    /// </summary>
    public float LevelMultiplier(float num, float mult2, float mult3)
    {
        switch (controller.mySpawner.EffectiveLevel())
        {
            case EnemyController.CombatantLevel.Level_2: 
                num = num * mult2;
                break;
            case EnemyController.CombatantLevel.Level_3:
                num = num * mult3;
                break;
        }

        return num;
    }

    /// <summary>
    /// Int overload rounds to the nearest whole number with Mathf.RoundToInt, e.g. maxStamina 100
    /// at level 3 gives 140.
    /// </summary>
    public int LevelMultiplier(int num, float mult2, float mult3)
    {
        float newNum = num;

        switch (controller.mySpawner.EffectiveLevel())
        {
            case EnemyController.CombatantLevel.Level_2: 
                newNum = newNum * mult2;
                break;
            case EnemyController.CombatantLevel.Level_3:
                newNum = newNum * mult3;
                break;
        }

        return Mathf.RoundToInt(newNum);
    }

    /// <summary>
    /// Example: 20 per second while blocking with multiplier 0.2 regains 4 per second, about 0.067
    /// per frame at 60 fps.
    /// </summary>
    private void CalculateStaminaRegen()
    {
        if (currentStamina >= maxStamina)
        {
            return;
        }

        float staminaGain = Time.deltaTime * stamRegenPerSec;

        if (controller.combat.isBlocking)
        {
            staminaGain *= stamRegenBlockMultiplier;
        }

        currentStamina = Mathf.Clamp(currentStamina += staminaGain, 0, (float)maxStamina);
    }    
    /// <summary>
    /// Poison per tick is 2% of max health rounded up, e.g. 120 health gives CeilToInt(2.4) = 3.
    /// </summary>
    private void CalculatePoisonPerSec(int timer)
    {
        poisonPerSec = Mathf.CeilToInt(maxHealth / 50f);
    }    
    /// <summary>
    /// Burn per tick is one thirtieth of max health rounded up, e.g. 120 health gives 4.
    /// </summary>
    private void CalculateBurnPerSec()
    {
        burnPerSec = Mathf.CeilToInt(maxHealth / 30f);
    }

    /// <summary>
    /// Runs once per second. Poison and burn deal their damage before the countdown drops, so
    /// ApplyPoison(10) gives ten damage ticks. After each decrement the clamp caps poison, burn and
    /// slow at 50 and charm and buff at 120, so a larger timer is cut on its first tick.
    /// </summary>
    private void CaluclateBuffs()
    {
        if (isPoisoned > 0)
        {
            EnemyTakesBuffDamage(poisonPerSec);
            isPoisoned -= 1;
            isPoisoned = Mathf.Clamp(isPoisoned, 0, 50);

            if (isPoisoned <= 0)
            {
                DelusionGUI.instance.DisplayEnemyHealth_BuffRecover(this);
            }
        }

        if (isBurned > 0)
        {
            EnemyTakesBuffDamage(burnPerSec);
            isBurned -= 1;
            isBurned = Mathf.Clamp(isBurned, 0, 50);

            if (isBurned <= 0)
            {
                DelusionGUI.instance.DisplayEnemyHealth_BuffRecover(this);
            }

        }

        if (isSlowed > 0)
        {
            isSlowed -= 1;
            isSlowed = Mathf.Clamp(isSlowed, 0, 50);

            if (isSlowed <= 0)
            {
                DelusionGUI.instance.DisplayEnemyHealth_BuffRecover(this);
            }
        }

        if (isCharmed > 0)
        {
            isCharmed -= 1;
            isCharmed = Mathf.Clamp(isCharmed, 0, 120);

            if (isCharmed <= 0)
            {
                DelusionGUI.instance.DisplayEnemyHealth_BuffRecover(this);
                // Charm expiry also removes the SummonMonitor added in GetCharmed.
                RecoverCharmed();
            }
        }

        if (isBuffed > 0)
        {
            isBuffed -= 1;
            isBuffed = UnityEngine.Mathf.Clamp(isBuffed, 0, 120);
            BuffCombatantStats(true);

            buffJustChanged = false;
        }
        else
        {
            BuffCombatantStats(false);
        }
    }

    /// <summary>
    /// Example: defaultDefense 10 becomes 13 and defaultDamage 9 becomes 13, since 13.5 is
    /// truncated by the int cast.
    /// </summary>
    private void BuffCombatantStats(bool isActive)
    {
        if (buffJustChanged)
        {
            return;
        }

        if (isActive)
        {
            float buffedDefense = this.defaultDefense * 1.3f;
            this.enemyDefense = (int)buffedDefense;
            float buffedDamage = this.defaultDamage * 1.5f;
            this.enemyDamage = (int)buffedDamage;
            animator.ActivateBuffFX(true);
        }

        else
        {
            enemyDefense = defaultDefense;
            enemyDamage = defaultDamage;
            animator.ActivateBuffFX(false);
        }

        buffJustChanged = true;
    }

    /// <summary>
    /// maxStamina is an int, so this is integer division: 125 gives 62, not 62.5.
    /// </summary>
    public float ReturnHalfStamina()
    {
        return maxStamina / 2;
    }

    public float ReturnMostOfStamina()
    {
        return maxStamina * 0.75f;
    }    

    /// <summary>
    /// The comparison is strict: with 30 stamina a cost of 30 fails.
    /// </summary>
    public bool CheckEnoughStamina(float staminaCost)
    {
        if (currentStamina > staminaCost)
            return true;
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Spends stamina only when CheckEnoughStamina passes; otherwise stamina is left untouched and
    /// false is returned.
    /// </summary>
    public bool TryReduceStamina(float staminaCost)
    {
        if (CheckEnoughStamina(staminaCost)) 
        {
            ReduceStamina(staminaCost);
            return true;
        }

        return false;
    }

    private void ReduceStamina(float amount)
    {
        currentStamina = Mathf.Clamp(currentStamina -= amount, 0, (float)maxStamina);
    }

    public void IncreaseStamina(float amount)
    {
        currentStamina = Mathf.Clamp(currentStamina += amount, 0, (float)maxStamina);
    }



    /// <summary>
    /// Gates damage, poison, slow and burn; ApplyHeal, ApplyBuff and ApplyCharm do not consult it.
    /// </summary>
    public bool CanTakeDamage()
    {
        if (controller.hostileType == EnemyController.HostileType.CannotFight)
        {
            return false;
        }

        else if (enemyIsDying)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// An active poison is neither refreshed nor extended; a new one starts only after the old one
    /// has run out.
    /// </summary>
    public void ApplyPoison(int timer)
    {
        if (!CanTakeDamage()) return;

        if (isPoisoned <= 0)
        {
            Debug.Log("ENEMY DEBUFF: POISON. Timer value:" + timer);
            CalculatePoisonPerSec(timer);
            isPoisoned = timer;
            DelusionGUI.instance.DisplayEnemyHealth(this);
        }
    }

    /// <summary>
    /// Three outcomes by power against charmPowerRequired: a guaranteed charm, a random charm
    /// within 25 below, or a failure note.
    /// </summary>
    public void ApplyCharm(int power)
    {
        DelusionNote.instance.SetCharmInt(charmPowerRequired - 1);
        
        // powerful enough to entice
        if (power >= charmPowerRequired)
        {
            // Example: with 100 required, power 120 charms for CeilToInt(0.2 * 20 + 15) = 19
            // ticks.
            GetCharmed(Mathf.CeilToInt(0.2f * (power - charmPowerRequired) + 15), false);
        }
        
        // almost strong enough
        else if (power >= charmPowerRequired - 25)
        {
            // Chance rises linearly from 30% at 25 below the requirement toward 100% at it; with
            // 100 required, power 85 gives t = 0.4 and a chance of 0.58.
            float chance = Mathf.Lerp(0.3f, 1f, (power - (charmPowerRequired - 25)) / 25f);

            if (Random.value < chance)
            {
                GetCharmed(15, true);
                
            }
            else
            {
                DelusionNote.instance.StartEnticeNote(false, false);
            }
        }
        
        // not even close
        else
        {
            DelusionNote.instance.StartEnticeNote(false, true);
        }
        
        DelusionGUI.instance.DisplayEnemyHealth(this);
    }

    /// <summary>
    /// The brooch doubles the timer before everything else uses it, so with enticeAmp the buff gets
    /// the doubled length too. A monitor is added and initialized only when none exists; an
    /// existing one keeps its earlier charmMax.
    /// </summary>
    private void GetCharmed(int timer, bool lucky)
    {
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("hypnoticBrooch"))
        {
            timer *= 2;
        }

        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("enticeAmp"))
        {
            ApplyBuff(timer);
        }

        isCharmed = timer;
        DelusionPlayerSpell.instance.CharmEnemy(controller);

        DelusionNote.instance.StartEnticeNote(true, true);

        // Give a summon monitor
        SummonMonitor monitor = gameObject.GetComponent<SummonMonitor>();
        
        if (monitor == null)
        {
            monitor = gameObject.AddComponent<SummonMonitor>();
            monitor.summonName = "Enticed";
            monitor.idPrefix = "entice";
            monitor.isCharm = true;
            monitor.charmMax = timer;
            monitor.Initialize();
        }
    }
    public void RecoverCharmed()
    {
        Destroy(this.GetComponent<SummonMonitor>());
    }

    /// <summary>
    /// Slow always lasts six ticks and is not refreshed while active; the multiplier is clamped, so
    /// 0.2 becomes 0.3 and 0.9 becomes 0.6.
    /// </summary>
    public void ApplySlow(float multiplier)
    {
        if (!CanTakeDamage()) return;
        
        if (isSlowed <= 0)
        {
            isSlowed = 6;
            multiplier = Mathf.Clamp(multiplier, 0.3f, 0.6f);
            speedMultiplier = multiplier;
            DelusionGUI.instance.DisplayEnemyHealth(this);
        }
    }

    public void ApplyBurn(int timer)
    {
        if (!CanTakeDamage()) return;

        if (isBurned <= 0)
        {
            CalculateBurnPerSec();
            isBurned = timer;
            DelusionGUI.instance.DisplayEnemyHealth(this);
        }

    }

    public void ApplyBuff(int timer)
    {
        
        if (isBuffed <= 0)
        {
            Debug.Log("ENEMY BUFF");
            isBuffed = timer;
        }
    }

    /// <summary>
    /// The lower clamp of 1 means a heal never leaves the enemy at zero health, even for a negative
    /// amount.
    /// </summary>
    public void ApplyHeal(int amount)
    {
        currentHealth += amount;
        currentHealth = Mathf.Clamp(currentHealth, 1, maxHealth);
        DelusionGUI.instance.DisplayEnemyHealth_BuffDamage(this);
        Debug.Log(transform.name + " takes " + amount + " HEALING");
    }

    /// <summary>
    /// Damage over time skips defense, blocking and stagger, and reports the death with a null
    /// aggressor and true as the second argument.
    /// </summary>
    public void EnemyTakesBuffDamage(int damage)
    {
        if (!CanTakeDamage()) return;

        Debug.Log("enemy takes buff damage");
        currentHealth -= damage;
        Debug.Log(transform.name + " takes " + damage + " BUFF damage.");
        DelusionGUI.Instance.DisplayEnemyHealth_BuffDamage(this);

        if (currentHealth <= 0)
        {
            Die(false); // not from the player
            controller.onDeath?.Invoke(null, true);
        }
    }

    /// <summary>
    /// Casting to float avoids integer division; e.g. 20 raw damage reduced to 10 gives 0.5, which
    /// counts as high armour.
    /// </summary>
    void CheckHighArmour(int damage, int modifiedDamage)
    {
        float numCompare = (float)modifiedDamage / damage;

        if (numCompare < 0.6)
        {
            relativeArmourHigh = true;
        }
        else
        {
            relativeArmourHigh = false;
        }
    }

    /// <summary>
    /// Vector3.Angle returns 0 to 180 degrees, so with blockingAngle 120 only attacks more than 120
    /// degrees off the facing direction get through. Without the player flag or an aggressor,
    /// nothing counts as blocked.
    /// </summary>
    bool CheckAttackBlocked(bool isPlayer, EnemyController aggressor)
    {
        Vector3 angleVector;
        
        if (isPlayer)
        {
            angleVector = MonoSingleton<DelusionManager>.Instance.GetPlayer(true).transform.position - transform.position;
        }
        else if (aggressor != null)
        {
            angleVector = aggressor.transform.position - transform.position;
        }
        else
        {
            return false;
        }

        return Vector3.Angle(angleVector, transform.forward) < blockingAngle; 
    }

    /// <summary>
    /// Returns false only when CanTakeDamage refuses; otherwise the hit is processed and true is
    /// returned even if no damage lands.
    /// </summary>
    public bool EnemyTakesDamage(int damage, float piercing, bool displayUI, bool isPlayer, EnemyController agressorController, int staggerLevel = 0)
    {
        if (!CanTakeDamage()) return false;

        if (isPlayer)
        {
            Debug.Log("[PLAYER HIT] - Enemy has been hit by the player:" + gameObject.transform.parent.gameObject.name);

            // Each damaging player hit on a charmed enemy takes 30 ticks off the charm.
            if (damage > 0 && isCharmed > 0)
            {
                isCharmed -= 30;
                if (isCharmed <= 0) RecoverCharmed();
            }

            

            damage = MonoSingleton<DelusionStats>.Instance.SyphonRingDamageMod(damage);
        }

        if (damage > 0)
        {
            Instantiate(particleBlood, transform.position, Quaternion.identity);
        }
        

        // Zero or negative damage skips the defense calculation and is subtracted as it is.
        int newDamage = damage > 0 ? DelusionStats.CalculateDefReduction(damage, enemyDefense, piercing) : damage;
        if (damage > 0) CheckHighArmour(damage, newDamage);
        // The animator's hyper armor replaces the base value whenever it is nonzero; either is
        // then scaled by hyperArmorMultiplier.
        float totalArmor = (float)(animator.hyperArmor == 0 ? this.baseHyperArmor : animator.hyperArmor) * this.hyperArmorMultiplier;

        Debug.Log($"hyper armor: {totalArmor} vs {staggerLevel}");
        
        if (this.controller.combat.isBlocking && CheckAttackBlocked(isPlayer, agressorController))
        {
            Debug.Log("blocked");
            // The block reduction is computed from the raw damage, not the defense-reduced value.
            // Stamina cost scales with stagger: 20 * (10 * 0.015) is about 3 stamina for stagger
            // level 10, and stagger 0 costs nothing.
            newDamage = Mathf.CeilToInt(damage * (1 - damageReductionOnBlock));
            ReduceStamina(staminaDamageOnBlock * (staggerLevel * 0.015f));

            // Running out of stamina while blocking ends the block and the current action and
            // stops the controller.
            if (currentStamina <= 0)
            {
                this.animator.GuardBreak();
                this.controller.combat.isPerformingAction = false;
                this.controller.combat.isBlocking = false;
                this.controller.Stop();
            }
        }
        else if (staggerLevel > totalArmor)
        {
            this.animator.Stagger();
        }


        // CALCULATE DAMAGE
        if (controller.ReturnInCombat() != EnemyController.CombatModes.InCombat)
        {
            if (DelusionPlayerWeapons.Instance != null)
            {
                if (DelusionPlayerWeapons.Instance.CheckDaggerEquipped() && isPlayer)
                {
                    newDamage *= 4;
                }

                else
                {
                    newDamage *= 2;
                }
            }
        }


        currentHealth -= newDamage;

        if (isPlayer)
        {
            DelusionNote.Instance.ConsoleLine("[PLAYER ATTACK:] " + newDamage);
        }


        // enemy aggro on attack
        if (damage > 0)
        {
            if (isPlayer)
            {
                controller.myDetector.ForceHostileToPlayer();
                controller.NotifyAgent(MonoSingleton<DelusionManager>.Instance.GetPlayer().GetComponent<PlayerAgent>());
            }
            else if (agressorController != null)
            {
                controller.myDetector.ForceHostileToAggressor(agressorController);
                controller.NotifyAgent(agressorController);
                controller.NotifyMessage(Message.Type.Attack, new TransitionData()
                {
                    target = agressorController.gameObject,
                });
            }
        }



        // A passive enemy turns aggressive on any accepted hit, even one that deals zero damage.
        if (controller.hostileType == EnemyController.HostileType.Passive)
        {
            this.controller.myAudio.EnemyAudioAlert();
            this.controller.CombatMode(EnemyController.CombatModes.InCombat);
            this.controller.ChangeHostileType(EnemyController.HostileType.Aggressive);
        }

        if (currentHealth <= 0)
        {
            Die(isPlayer);
            
            // events
            controller.onDeath?.Invoke(agressorController, false);
            if (agressorController != null) agressorController.onKill?.Invoke();
        }

        else if (newDamage != 0)
        {
            this.animator.OnDamage();
        }
        
        if (displayUI)
        {
            MonoSingleton<DelusionGUI>.Instance.DisplayEnemyHealth(this);
        }

        return true;
    }

    /// <summary>
    /// enemyIsDying is checked first so a second call does nothing. Dying to the player costs one
    /// allegiance point with this enemy's faction and gains one with each faction listed as its
    /// enemy. The fade and the report to the controller start only in StartDeath.
    /// </summary>
    public virtual void Die(bool killedByPlayer)
    {
        #region checks
        if (enemyIsDying) return;

        animator.OnDeath();
        this.controller.myAudio.EnemyAudioDie();

        Debug.Log(transform.name + "died. Killed by player: " + killedByPlayer.ToString());
        if (DelusionNote.Instance != null)
        {
            DelusionNote.Instance.ConsoleLine	(transform.name + "died. Killed by player: " + killedByPlayer.ToString());
        }
        #endregion

        enemyIsDying = true;
        
        if (killedByPlayer) wasKilledByPlayer = true;
        
        if (killedByPlayer && controller.deathGivesReputation)
        {
            MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(controller.myFaction, -1);

            if (controller.enemyFactions != null)
            {
                foreach (Factions fac in controller.enemyFactions)
                {
                    
                    MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(fac, 1);
                }
            }
        }
    }

    public void StartDeath()
    {
        StartCoroutine(FadeMaterialAlpha(0, deathDur));
        StartCoroutine(DeathTimer());
    }

    /// <summary>
    /// Waits 5/60 of a second, about five frames at 60 fps, then reports the death if the enemy is
    /// still flagged as dying.
    /// </summary>
    private IEnumerator DeathTimer()
    {
        float dur = 5f / 60f;
        yield return new WaitForSeconds(dur);

        if (enemyIsDying)
        {
            controller.OnDeath(wasKilledByPlayer);
        }
    }

    /// <summary>
    /// t climbs from 0 to 1 over aTime seconds, and each frame lerps from the current alpha, so the
    /// fade eases out. RGB is set to white. Reading r.material gives each renderer its own material
    /// instance.
    /// </summary>
    IEnumerator FadeMaterialAlpha(float aValue, float aTime)
    {
        var renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        
        float t = 0.0f;
        while (t < 1.0f)
        {
            foreach (Renderer r in renderers)
            {
                float thisVal = r.material.color.a;
                Color newColor = new Color (1, 1, 1, Mathf.Lerp(thisVal, aValue, t));
                r.material.color = newColor;
            }

            yield return null;
            t += Time.deltaTime / aTime;
        }

        // The fade-in started from OnEnable ends with enemyIsDying false, so only the death fade
        // reports here.
        if (enemyIsDying)
        {
            this.controller.OnDeath(wasKilledByPlayer);
        }
    }
}

/*
 * Runs the player's spellcasting as a per-frame state machine: a cast starts charging, fires or
 * finishes, then is cancelled or returned to idle, while a UI bar shows the charge. Firing turns
 * the cast item's ID into an effect (buffs, teleports, missiles, summons) and then deducts mana,
 * with amounts scaled by the casting or charm stat. Lore and charm interactions reuse the charging
 * path but finish through trigger scripts instead of spells. Summons live in a list of spawner
 * slots capped by a stat-based limit. The player reference, animations and all coroutines are
 * reset when the scene switches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Singleton that owns the current cast. The spell state, the player's PlayerState and the cast bar
/// must be changed together, because Update, the cancel paths and ReturnToIdle each read them.
/// </summary>
public class DelusionPlayerSpell : MonoSingleton<DelusionPlayerSpell>
{
    [Header("Assignments")]
    public GameObject castBarParent;
    /// <summary>
    /// Image on castBarParent; Update writes its fillAmount every frame in which a spell state is
    /// active.
    /// </summary>
    Image castBar;

    /// <summary>
    /// Item being cast. It is cleared on fire, cancel and finish, so DepleteSpellCost only charges
    /// mana while it is still set.
    /// </summary>
    ItemInstance currentSpell;
    public SpellState currentSpellState => _currentSpellState;
    [SerializeField]
    SpellState _currentSpellState;

    float castCharge; //0..100
    /// <summary>
    /// Charge points added per second. For spells it is castTime * 50, so castTime 2 gives 100 per
    /// second and fires after about 0.99 s.
    /// </summary>
    float chargeOverTime;

    [HideInInspector]
    public PlayerAnimations playerAnims;
    GameObject player;
    public SpellEffectActivator spellEffects;

    public SpellEffect summonEffect;

    //Lore
    private int loreManaCost;
    /// <summary>
    /// The active trigger for a lore or charm cast; FinishLore uses loreNotCharm to pick which one
    /// to activate.
    /// </summary>
    private LoreTrigger loreTriggerScript;
    private CharmTrigger charmTriggerScript;
    /// <summary>
    /// True for lore (which costs loreManaCost mana), false for charm (which costs nothing).
    /// </summary>
    private bool loreNotCharm;

    //Teleport
    public bool teleportEquipped;
    public bool canTeleport;
    public bool teleportBlocked;
    public bool spellShieldActive;
    /// <summary>
    /// Destination passed to PlayerTransitTeleport by the teleport spell.
    /// </summary>
    public Transform teleportTransform;

    //Cancel
    float cancelTimer;

    //Summoning
    [Header("Values")]
    public float cancelTime = 0.3f;
    /// <summary>
    /// Seconds between showing summonEffect and respawning the summon in DelayedSummon.
    /// </summary>
    public float summonDelay = 0.5f;

    public SummonReferences[] summonReferences;
    /// <summary>
    /// Lookup built in Init from summonReferences. A duplicate type keeps the last entry, and a
    /// type with no entry throws when it is summoned.
    /// </summary>
    private Dictionary<SummonType, SummonReferences> summons;
    public enum SummonType
    {
        Skeleton,
        Archer,
        Shield,
        Caster,
        Spider
    }


    /// <summary>
    /// Summon slots. SpellSummon reuses an index whose enemy is inactive, so an index stays tied to
    /// one slot for its DelayedSummon.
    /// </summary>
    private List<EnemySpawner> summonSpawners = new List<EnemySpawner>();
    /// <summary>
    /// Enemy currently charmed; CharmEnemy resets the previous one through EndCharm before
    /// replacing it.
    /// </summary>
    private EnemyController charmed;

    [System.Serializable]
    public class SummonReferences
    {
        public SummonType type;
        public GameObject summonPrefab;
        public int namePoolSize = 4;
        public string namePoolPrefix = "SUMMON_SKELETON";
        [System.NonSerialized]
        public int namePoolIndex;

        /// <summary>
        /// Reads localized text keyed prefix_index and advances the index cyclically. For example,
        /// with prefix SUMMON_SKELETON, size 4 and index 3, the key is SUMMON_SKELETON_3 and the
        /// next index is 0. A pool size of 0 returns empty and leaves the index alone.
        /// </summary>
        public string GetNewSummonName()
        {
            if (namePoolSize == 0)
                return string.Empty;

            var result = MonoSingleton<DelusionTextFiles>.Instance.GetText($"{namePoolPrefix}_{namePoolIndex}");
            namePoolIndex = (namePoolIndex + 1) % namePoolSize;
            return result;
        }
    }

    public enum SpellState
    {
        None,
        Charging,
        Cancelling,
        Firing,
        Lore,
        SpellShield
    }

    /// <summary>
    /// Builds the summon lookup and seeds each name pool at a random start so names don't always
    /// begin at index 0. It also hides the cast bar and hooks player death to KillAllSummons and
    /// scene switches to RestartStates.
    /// </summary>
    public override void Init()
    {
        base.Init();
        summons = new Dictionary<SummonType, SummonReferences>();
        charmed = null;
        foreach (SummonReferences summonReference in summonReferences)
        {
            summons[summonReference.type] = summonReference;
            // The integer Random.Range excludes the upper bound, so the start index is 0 to
            // namePoolSize - 1.
            summonReference.namePoolIndex = Random.Range(0, summonReference.namePoolSize);
        }

        if (castBarParent != null)
        {
            castBar = castBarParent.GetComponent<Image>();
        }
        castBarParent.SetActive(false);

        MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath += KillAllSummons;

        if (MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch != null)
        {
            MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch.AddListener(RestartStates);
        }
        else
        {
            Debug.LogError("PlayerActions cannot find the SceneControl OnSceneSwitch Unity Event.");
        }
    }

    /// <summary>
    /// Unsubscribes from player death only if that singleton still exists, since teardown order
    /// between singletons can vary.
    /// </summary>
    public override void OnDestroy()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath -= KillAllSummons;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Clears the spell state and stops every coroutine this component started, including pending
    /// summons, shield delays and book timers. On the menu scene it stops there; otherwise it
    /// fetches the new player and its animations.
    /// </summary>
    public void RestartStates(string sceneName)
    {
        _currentSpellState = SpellState.None;
        StopAllCoroutines();
        if (sceneName == "DelusionMenu")
        {
            return;
        }

        player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
        if (player != null)
        {
            playerAnims = player.GetComponent<PlayerAnimations>();
        }
    }

    /// <summary>
    /// Dispatches to the handler for the current state, then maps castCharge (0 to 100) to the
    /// bar's 0 to 1 fill.
    /// </summary>
    void Update()
    {
        if (_currentSpellState == SpellState.None) return;

        switch (_currentSpellState)
        {
            case SpellState.Charging:
                UpdateCharging();
                break;
            case SpellState.Cancelling:
                UpdateCancelling();
                break;
            case SpellState.Firing:
                UpdateFiring();
                break;
            case SpellState.Lore:
                UpdateLore();
                break;
            case SpellState.SpellShield:
                UpdateSpellShield();
                break;
            default:
                castCharge = 0;
                break;
        }

        Mathf.Clamp(castCharge, 0f, 100f);

        // Example: a charge of 49.5 gives a fill of 0.495. Values above 100 are clamped to a full
        // bar.
        float fillAmount = castCharge / 100;
        fillAmount = Mathf.Clamp(fillAmount, 0f, 1f);
        castBar.fillAmount = fillAmount;
    }

    /// <summary>
    /// Adds charge each frame and fires once it passes 99. If the player is dying, the cast is
    /// cancelled first.
    /// </summary>
    private void UpdateCharging()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.Dying)
        {
            CancelCharging();
        }
        castCharge += Time.deltaTime * chargeOverTime;

        if (castCharge > 99) FireSpell();
    }

    /// <summary>
    /// The shield has no charge bar. It enters SpellShield at once and restarts the delay by name
    /// so that only one timer runs.
    /// </summary>
    private void StartSpellShield()
    {
        _currentSpellState = SpellState.SpellShield;
        playerAnims.ToggleSpellEffect(playerAnims.blockSpellEffect, true);
        StopCoroutine("DelayedSpellShield");
        StartCoroutine("DelayedSpellShield");
    }

    /// <summary>
    /// The shield only counts as active 0.5 s after it starts. CancelCharging clears the flag if
    /// the cast stops sooner.
    /// </summary>
    private IEnumerator DelayedSpellShield()
    {
        yield return new WaitForSeconds(0.5f);
        spellShieldActive = true;
    }

    /// <summary>
    /// Keeps the shield up while the player is alive and current mana is at least the shield item's
    /// stat value; otherwise cancels it.
    /// </summary>
    private void UpdateSpellShield()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.Dying)
        {
            CancelCharging();
            return;
        }

        if (MonoSingleton<DelusionStats>.Instance.characterStats.currentMana < currentSpell.ReturnStatValue())
        {
            CancelCharging();
        }
    }

    private void CancelSpellShield()
    {
        playerAnims.ToggleSpellBool(playerAnims.blockSpellEffect, false);
    }

    /// <summary>
    /// Same charge loop as spells, but ends in FinishLore. With chargeOverTime at 99, the charge
    /// passes 99 after a little over one second.
    /// </summary>
    private void UpdateLore()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.Dying)
        {
            CancelCharging();
        }
        castCharge += Time.deltaTime * chargeOverTime;

        if (castCharge > 99) FinishLore();
    }

    /// <summary>
    /// Counts down the cancelTimer set in CancelCharging (2 s), then returns to idle.
    /// </summary>
    private void UpdateCancelling()
    {
        cancelTimer -= Time.deltaTime;
        if (cancelTimer < 0)
        {
            ReturnToIdle();
        }
    }

    private void UpdateFiring()
    {
    }


    /// <summary>
    /// Entry point for a spell cast: records the item, starts the cast animation, marks the player
    /// as CastingSpell and sets the hand sprite. The shield branches off; every other spell resets
    /// the charge and shows the bar.
    /// </summary>
    public void StartCharging(ItemInstance spellToUse)
    {
        Debug.Log("[START CAST] spellState:" + _currentSpellState.ToString() + " /Player state: " + MonoSingleton<DelusionPlayerActions>.Instance.playerState.ToString());
        currentSpell = spellToUse;
        playerAnims.StartCastAnim();
        MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.CastingSpell;
        SpellSprite(spellToUse);

        if (spellToUse.item.itemID == "spellShield")
        {
            StartSpellShield();
        }
        else
        {
            _currentSpellState = SpellState.Charging;
            castCharge = 0;
            // A Shroomweave-rarity weapon multiplies the rate by 1.5. For example, castTime 2
            // becomes 150 per second, firing after about 0.66 s.
            chargeOverTime = currentSpell.item.castTime * 50;
            if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponRarity == ItemRarity.Shroomweave)
            {
                chargeOverTime *= 1.5f;
            }

            castBarParent.SetActive(true);
        }
    }

    /// <summary>
    /// Charge rate variant: castTime * 80 with a Shroomweave weapon, castTime * 50 otherwise.
    /// </summary>
    private float CastTime()
    {
        if (MonoSingleton<DelusionPlayerWeapons>.Instance.CheckShroomweaveWeapon())
        {
            return currentSpell.item.castTime * 80;
        }
        return currentSpell.item.castTime * 50;
    }

    //Lore
    public void StartChargingLore(int manaCost, LoreTrigger newTriggerScript)
    {
        loreNotCharm = true;
        loreManaCost = manaCost;

        loreTriggerScript = newTriggerScript;
        _currentSpellState = SpellState.Lore;
        MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.CastingSpell;
        currentSpell = null;
        castCharge = 0;
        chargeOverTime = 99; //So it is basically instant.
        castBarParent.SetActive(true);
    }

    /// <summary>
    /// Same as lore but with no mana cost; completion activates the charm trigger.
    /// </summary>
    public void StartChargingCharm(CharmTrigger newTriggerScript)
    {
        loreNotCharm = false;
        loreManaCost = 0;
        charmTriggerScript = newTriggerScript;
        _currentSpellState = SpellState.Lore;
        MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.CastingSpell;
        currentSpell = null;
        castCharge = 0;
        chargeOverTime = 99; //So it is basically instant.
        castBarParent.SetActive(true);
    }

    /// <summary>
    /// Stops any cast. Lore and charm go straight to idle, while spells enter a 2 s Cancelling
    /// state so the cancel animation can play. In both cases the shield flag, the current spell and
    /// the bar are cleared.
    /// </summary>
    public void CancelCharging()
    {
        if (_currentSpellState == SpellState.SpellShield)
        {
            CancelSpellShield();
        }

        if (_currentSpellState == SpellState.Lore)
        {
            ReturnToIdleFromLore(); //We add this so MC has more control clicking around
        }
        else
        {
            playerAnims.CancelCastAnim(); //If SpellState is Lore, it will trigger cast anim which is not wanted
            _currentSpellState = SpellState.Cancelling;
            cancelTimer = 2.0f;
        }

        spellShieldActive = false;
        currentSpell = null;
        castBarParent.SetActive(false);

        Debug.Log("[CANCEL SPELL CHARGE]");
    }

    /// <summary>
    /// SpellDivert must run before currentSpell is nulled, because DepleteSpellCost reads
    /// currentSpell to charge mana. Firing then stays in place until SpellBookClosing schedules the
    /// return to idle.
    /// </summary>
    private void FireSpell()
    {
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("[SPELL] - Spell is Firing.");
        Debug.Log("Firing Spell");
        _currentSpellState = SpellState.Firing;

        SpellDivert(currentSpell);

        playerAnims.CastFireAnim();

        currentSpell = null;
        castBarParent.SetActive(false);
    }

    /// <summary>
    /// Lore subtracts its mana cost before activating its trigger; charm only activates. Both then
    /// return to idle.
    /// </summary>
    private void FinishLore()
    {
        if (loreNotCharm)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeMana(-loreManaCost);
            loreTriggerScript.ActivateObject();
        }
        else
        {
            charmTriggerScript.ActivateObject();
        }
        currentSpell = null;
        castBarParent.SetActive(false);
        ReturnToIdleFromLore();
    }

    /// <summary>
    /// Also releases the forced camera look from the interaction. The player is set back to Idle
    /// only if still CastingSpell, so another state set meanwhile, such as Dying, is kept.
    /// </summary>
    private void ReturnToIdleFromLore()
    {
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        if (_currentSpellState != SpellState.None)
        {
            if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.CastingSpell)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Idle;
            }
        }
        _currentSpellState = SpellState.None;
        loreTriggerScript = null;
    }

    /// <summary>
    /// Waits cancelTime after the book closes, returns to idle, then restarts the one-second
    /// TurnOffBook check.
    /// </summary>
    private IEnumerator DelayedReturnToIdle()
    {
        yield return new WaitForSeconds(cancelTime);
        ReturnToIdle();
        this.StopCoroutine("TurnOffBook");
        this.StartCoroutine("TurnOffBook");
    }

    /// <summary>
    /// Only a player still in CastingSpell is put back to Idle; the spell state always becomes
    /// None.
    /// </summary>
    private void ReturnToIdle()
    {
        if (_currentSpellState != SpellState.None)
        {
            if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.CastingSpell)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Idle;
            }
        }
        _currentSpellState = SpellState.None;
    }

    /// <summary>
    /// Disables the spell visuals only if no new cast began during the second, so a quick recast
    /// keeps them.
    /// </summary>
    IEnumerator TurnOffBook()
    {
        yield return new WaitForSeconds(1f);
        if (_currentSpellState == SpellState.None)
        {
            playerAnims.DisableAllSpells();
        }
    }

    /// <summary>
    /// This is invoked externally when the book has fully closed.
    /// </summary>
    internal void SpellBookClosing()
    {
        if (_currentSpellState == SpellState.Cancelling || _currentSpellState == SpellState.Firing)
        {
            StopCoroutine("DelayedReturnToIdle");
            StartCoroutine("DelayedReturnToIdle");
        }
    }

    /// <summary>
    /// Runs the effect matching the item ID. Mana is deducted afterwards unless a summon reports
    /// failure; every other branch leaves spellEffectActivated true.
    /// </summary>
    private void SpellDivert(ItemInstance spell)
    {
        if (currentSpell == null)
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("[SPELL] - Current spell is null.");
        }
        bool spellEffectActivated = true;


        switch (spell.item.itemID)
        {
            case "spellSpeed":
                SpellSpeed();
                break;
            case "spellHome":
                SpellHome();
                break;
            case "spellAirship":
                SpellAirshipReturn();
                break;
            case "spellTime":
                SpellPassTime();
                break;
            case "spellSlow":
                SpellSlow();
                break;
            case "spellTeleport":
                SpellTeleport();
                break;
            case "spellDispel":
                SpellDispel();
                break;
            case "spellFade":
                SpellFade();
                break;
            case "spellSummon":
                spellEffectActivated = SpellSummon(SummonType.Skeleton);
                break;
            case "spellSummonRanged":
                spellEffectActivated = SpellSummon(SummonType.Archer);
                break;
            case "spellSummonCaster":
                spellEffectActivated = SpellSummon(SummonType.Caster);
                break;
            case "spellSummonShield":
                spellEffectActivated = SpellSummon(SummonType.Shield);
                break;
            case "spellBurn":
                SpellBurn();
                break;
            case "spellMissile":
                SpellMissile();
                break;
            case "spellFlechette":
                SpellFlechette();
                break;
            case "spellPoisonFlech":
                SpellPoisonFlechette();
                break;
            case "spellHeal":
                SpellRegen();
                break;
            case "spellCharm":
                SpellCharm();
                break;
            case "spellUltima":
                SpellUltima();
                break;
            default:
                MonoSingleton<DelusionNote>.Instance.ConsoleLine("[SPELL] - Wrong spell ID.");
                break;
        }

        if (spellEffectActivated)
        {
            DepleteSpellCost();
        }
    }

    /// <summary>
    /// Charges the adjusted cost from GetSpellCost, and only while a spell is being cast.
    /// </summary>
    public void DepleteSpellCost()
    {
        if (currentSpell != null)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeMana(-GetSpellCost(currentSpell));
        }
    }

    /// <summary>
    /// Base cost from the item's stat value, raised 10% (rounded up) in hard mode, then cut 30%
    /// (truncated) with a Shroomweave weapon. For example, 25 becomes 28 in hard mode, then
    /// (int)19.6 = 19.
    /// </summary>
    public static int GetSpellCost(ItemInstance spell)
    {
        int result = spell.ReturnStatValue();

        //Apply a 10% increase for hard mode at the time of resolving spell cost
        if (MonoSingleton<DelusionManager>.Instance.CheckHardMode())
        {
            result = Mathf.CeilToInt(result * 1.1f);
        }

        if (MonoSingleton<DelusionPlayerWeapons>.Instance.CheckShroomweaveWeapon())
        {
            //30% discount on spell cost
            return (int)(result * 0.7f);
        }
        return result;
    }

    /// <summary>
    /// Returns base + ceil(stat * dmgPerStat), where the stat is charm or casting and a critical
    /// roll may multiply it. For example, missile damage with casting 30 is 2 + ceil(7.5) = 10, or
    /// 2 + ceil(9.75) = 12 on a critical.
    /// </summary>
    public int CalculateSpellValue(int baseValue, float dmgPerStat, bool usesCritical, bool usesCharm = false)
    {
        float statValue = usesCharm ? MonoSingleton<DelusionStats>.Instance.characterStats.charm.GetValue() * dmgPerStat : MonoSingleton<DelusionStats>.Instance.characterStats.casting.GetValue() * dmgPerStat;

        if (usesCritical)
        {
            statValue *= SpellCritical();
        }
        return baseValue + Mathf.CeilToInt(statValue);

    }

    /// <summary>
    /// Rolls a 25% chance for a 1.3x multiplier, but only with the ringSpellcraft buff. Each
    /// CalculateSpellValue call with usesCritical rolls separately.
    /// </summary>
    private float SpellCritical()
    {
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringSpellcraft") && Random.value < .25f)
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.spellCrit);
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconCasting", "NOTE_CRITICAL_CAST");
            return 1.3f;
        }
        return 1f;
    }

    /// <summary>
    /// Duration and speed amount are computed and can each roll a critical independently. The
    /// amount is also stored on DelusionStats.
    /// </summary>
    private void SpellSpeed()
    {
        float dur = CalculateSpellValue(10, 0.16666667f, true);
        int bufAmount = CalculateSpellValue(30, 1F, true);

        MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyAgility_SpeedOnly(bufAmount, dur);

        // Writes through the lowercase instance member rather than Instance.
        MonoSingleton<DelusionStats>.instance.agilityBuffAmount = bufAmount;

        MonoSingleton<DelusionNote>.Instance.ConsoleLine("[SPEED SPELL], casting value: " + (bufAmount / 100f));

        spellEffects.ActivateSpeedStars(dur);
    }

    /// <summary>
    /// Respawns the player by magic with false, where the airship spell passes true. Both are
    /// refused under the same CheckCanTeleport rules.
    /// </summary>
    private void SpellHome()
    {
        if (!CheckCanTeleport())
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_CANNOT_CAST");
            return;
        }

        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell [1]");

        MonoSingleton<DelusionPlayerActions>.Instance.PlayerMagicRespawn(false);
    }

    private void SpellAirshipReturn()
    {
        if (!CheckCanTeleport())
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_CANNOT_CAST");
            return;
        }

        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Airship Return Spell");

        MonoSingleton<DelusionPlayerActions>.Instance.PlayerMagicRespawn(true);
    }

    /// <summary>
    /// Teleport-style spells are refused in the Underlands region, while teleportBlocked is set, or
    /// while mainQuest's active stage has ID 30.
    /// </summary>
    private bool CheckCanTeleport()
    {
        if (MonoSingleton<DelusionRegions>.Instance.currentMasterRegion == DreadMasterRegions.Underlands)
        {
            return false;
        }
        if (teleportBlocked)
        {
            return false;
        }
        if (MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest") != null && MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest").activeStage.stageID == 30)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Heal per tick and duration both scale with casting and can each crit.
    /// </summary>
    private void SpellRegen()
    {
        int healAmount = CalculateSpellValue(10, 0.033333335f, true);
        int duration = CalculateSpellValue(5, 0.13333334f, true);

        MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyRegenHeal(healAmount, duration);
        spellEffects.ActivateSpiral(duration);
    }

    private void SpellTeleport()
    {
        MonoSingleton<DelusionPlayerActions>.Instance.PlayerTransitTeleport(teleportTransform, false);
    }

    /// <summary>
    /// If time can't be passed, the item's base stat value is added back as mana. SpellDivert still
    /// subtracts GetSpellCost afterwards, so the net change is that base value minus the adjusted
    /// cost.
    /// </summary>
    private void SpellPassTime()
    {
        if (!MonoSingleton<DelusionDayNight>.Instance.RootPassTime(false, false))
        {
            MonoSingleton<DelusionStats>.Instance.ChangeMana(currentSpell.ReturnStatValue());
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconCasting", "NOTE_CANT_PASS_TIME", true);
        }
    }

    /// <summary>
    /// Slow factor is 0.7 - casting / 30, clamped to 0.3 to 0.7. For example, casting 6 gives 0.5,
    /// and casting 12 or more reaches 0.3.
    /// </summary>
    private void SpellSlow()
    {
        float baseVal = 0.7f;
        float castMod = MonoSingleton<DelusionStats>.Instance.characterStats.casting.GetValue() / 10f; //10 casting is 1, 50 casting is 5
        castMod /= 3;

        float slowVal = baseVal - castMod;
        slowVal = Mathf.Clamp(slowVal, 0.3f, 0.7f);
        Debug.Log("Calculating slow %: " + slowVal);
        int slowRange = 0;
        playerAnims.FireSlowExplosion(slowRange, slowVal);
    }

    /// <summary>
    /// Clears buffs and kills every active summon, giving 40 mana per summon killed. For example,
    /// two active summons return 80.
    /// </summary>
    private void SpellDispel()
    {
        MonoSingleton<DelusionBuffs>.Instance.DispellAllBuffs();

        int mnaGive = 0;
        for (int i = 0; i < summonSpawners.Count; i++)
        {
            if (summonSpawners[i].enemyObject.activeInHierarchy)
            {
                mnaGive++;
                summonSpawners[i].enemyObject.GetComponent<EnemyStats>().Die(false);
            }
        }
        MonoSingleton<DelusionStats>.Instance.ChangeMana(mnaGive * 40);
        spellEffects.ActivateGlyphs(1f);
    }

    /// <summary>
    /// The same computed value sets both the fade buff and the vignette duration.
    /// </summary>
    private void SpellFade()
    {
        float vig = CalculateSpellValue(6, 0.13333334f, true);
        MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyFade(vig);
        spellEffects.ActivateVignette(vig);
    }

    /// <summary>
    /// Main hit can crit; burn and splash damage scale with casting but never crit.
    /// </summary>
    private void SpellBurn()
    {
        int dmgMain = CalculateSpellValue(4, 0.3f, true);
        int dmgBurn = CalculateSpellValue(2, 0.4f, false);
        int dmgSplash = CalculateSpellValue(1, 0.075f, false);

        playerAnims.FireSpellMissile(PlayerAnimations.ActiveSpellType.Fireball, dmgMain, dmgBurn, dmgSplash, 0, 0);
    }

    /// <summary>
    /// Splash is floored at 2. For example, casting 0 gives 1 + 0 = 1, which is raised to 2.
    /// </summary>
    private void SpellMissile()
    {
        int dmgMain = CalculateSpellValue(2, 0.25f, true);
        int dmgSplash = Mathf.Max(2, CalculateSpellValue(1, 0.25f, false));

        playerAnims.FireSpellMissile(PlayerAnimations.ActiveSpellType.Lightning, dmgMain, dmgSplash, 0, 0, 0);
    }

    /// <summary>
    /// Negative bases mean low casting yields little, so both values are floored at 2.
    /// </summary>
    private void SpellFlechette()
    {
        int dmgMain = Mathf.Max(2, CalculateSpellValue(-1, 0.3f, true));
        int dmgSplash = Mathf.Max(2, CalculateSpellValue(-1, 0.1f, false));

        playerAnims.FireSpellMissile(PlayerAnimations.ActiveSpellType.Flechette, dmgMain, dmgSplash, 0, 0, 0);
    }

    /// <summary>
    /// Like the flechette, plus a poison damage-over-time value passed in the fourth damage slot.
    /// </summary>
    private void SpellPoisonFlechette()
    {
        int dmgMain = Mathf.Max(2, CalculateSpellValue(-1, 0.3f, true));
        int dmgSplash = Mathf.Max(2, CalculateSpellValue(-1, 0.1f, false));
        int dot = CalculateSpellValue(3, 0.1f, false);

        playerAnims.FireSpellMissile(PlayerAnimations.ActiveSpellType.PoisonFlechette, dmgMain, dmgSplash, 0, dot, 0);
    }

    /// <summary>
    /// All damage goes to the explosion slot, scaling at 1.5 per casting point.
    /// </summary>
    private void SpellUltima()
    {
        int dmgMain = 0;
        int dmgExplosion = CalculateSpellValue(10, 1.5F, true);

        playerAnims.FireSpellMissile(PlayerAnimations.ActiveSpellType.Ultima, dmgMain, dmgExplosion, 0, 0, 0);
    }

    /// <summary>
    /// Charm deals no damage; only the entice power is passed in the last slot.
    /// </summary>
    private void SpellCharm()
    {
        playerAnims.FireSpellMissile(PlayerAnimations.ActiveSpellType.Charm, 0, 0, 0, 0, EnticePower());
    }

    /// <summary>
    /// Charm stat plus item bonuses. Only the first matching clothes tier counts (10, 20 or 30);
    /// the ring adds 20 and the brooch 10. For example, charm 15 with common clothes and the ring
    /// gives 15 + 20 + 20 = 55.
    /// </summary>
    public int EnticePower()
    {
        int result = CalculateSpellValue(0, 1f, false, true);
        //Stat calculations
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("clothesEnticePoor"))
        {
            result += 10;
        }
        else if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("clothesEnticeCommon"))
        {
            result += 20;
        }
        else if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("clothesEnticeFine"))
        {
            result += 30;
        }

        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("enticeRing"))
        {
            result += 20;
        }

        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("hypnoticBrooch"))
        {
            result += 10;
        }
        return result;
    }

    /// <summary>
    /// Recharming the same enemy does nothing; a different enemy releases the previous one first.
    /// </summary>
    public void CharmEnemy(EnemyController e)
    {
        if (e != charmed)
        {
            EndCharm();
            charmed = e;
        }
    }

    /// <summary>
    /// One summon plus one per full 40 points of the stat, plus one each for the accessory and ring
    /// buffs. For example, casting 85 with the ring gives 1 + 2 + 1 = 4.
    /// </summary>
    private int SummonLimit(bool useCharm = false)
    {
        int limit = 1;
        //Calculate summon limit from casting. +1 per 40 casting
        float stat = useCharm ? MonoSingleton<DelusionStats>.Instance.characterStats.charm.GetValue() : MonoSingleton<DelusionStats>.Instance.characterStats.casting.GetValue();
        limit += ((int)stat / 40);
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("summonAccessory"))
        {
            limit += 1;
        }
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("summonRing"))
        {
            limit += 1;
        }

        return limit;
    }

    /// <summary>
    /// Returns true once a summon is scheduled. On false, SpellDivert skips the mana cost.
    /// </summary>
    public bool SpellSummon(SummonType type, bool useCharm = false)
    {
        float stat = useCharm ? MonoSingleton<DelusionStats>.Instance.characterStats.charm.GetValue() : MonoSingleton<DelusionStats>.Instance.characterStats.casting.GetValue();

        int limit = SummonLimit(useCharm);

        int index = -1;

        // At or over the limit, only the first limit slots are searched for an inactive summon.
        // Its spawner is destroyed and replaced with a fresh one from the prefab of the requested
        // type.
        if (summonSpawners.Count >= limit)
        {
            for (int i = 0; i < summonSpawners.Count && i < limit; ++i)
            {
                if (!summonSpawners[i].enemyObject.activeInHierarchy)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_CANNOT_SUMMON");
                return false;
            }

            Destroy(summonSpawners[index].gameObject);
            // The new spawner is placed in its slot before the NavMesh check below, so it stays in
            // summonSpawners even if that check fails.
            EnemySpawner newSpawner = Instantiate(summons[type].summonPrefab, player.transform.position, Quaternion.identity).GetComponent<EnemySpawner>();
            summonSpawners[index] = newSpawner;
        }
        else
        {
            EnemySpawner newSpawner = Instantiate(summons[type].summonPrefab, player.transform.position, Quaternion.identity).GetComponent<EnemySpawner>();
            summonSpawners.Add(newSpawner);
            index = summonSpawners.Count - 1;
        }

        UnityEngine.AI.NavMeshHit hit;
        // Looks for NavMesh within 4 units of a point 4 units ahead of the player, on all areas
        // (-1). The summon appears there.
        if (!UnityEngine.AI.NavMesh.SamplePosition(player.transform.position + (player.transform.forward * 4), out hit, 4, -1))
        {
            Debug.Log("failed to summon -- no navmesh hit");
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_CANNOT_SUMMON");
            return false;
        }

        // Level comes from the same stat. For example, 60 gives Level_2, and exactly 80 is still
        // Level_2.
        if (stat > 80)
        {
            summonSpawners[index].myLevel = EnemyController.CombatantLevel.Level_3;
        }
        else if (stat > 50)
        {
            summonSpawners[index].myLevel = EnemyController.CombatantLevel.Level_2;
        }
        else
        {
            summonSpawners[index].myLevel = EnemyController.CombatantLevel.Level_1;
        }

        // A fresh spawner's enemy should be inactive; an active one means the slot is occupied.
        if (summonSpawners[index].enemyObject.activeInHierarchy)
        {
            Debug.Log("failed to summon -- skeleton already exists");
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_CANNOT_SUMMON");
            return false;
        }

        StartCoroutine(DelayedSummon(summonDelay, index, hit.position, useCharm, type));

        MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("47_SUMMON", "NoRoomInHell");

        return true;
    }

    delegate void Callback();
    /// <summary>
    /// Shows the summon effect at the target point, waits, then moves the spawner there, names the
    /// summon and respawns it. It works on whatever spawner sits at spawnerIndex when the wait
    /// ends.
    /// </summary>
    private IEnumerator DelayedSummon(float delay, int spawnerIndex, Vector3 position, bool useCharm, SummonType type)
    {
        summonEffect.transform.position = position;
        summonEffect.gameObject.SetActive(true);
        summonEffect.StartEffect();

        yield return new WaitForSeconds(delay);
        //Summon starts here
        summonSpawners[spawnerIndex].transform.position = position;

        SummonMonitor monitor = summonSpawners[spawnerIndex].enemyObject.GetComponent<SummonMonitor>();
        monitor.summonName = summons[type].GetNewSummonName();
        monitor.Initialize();

        // Runs after the respawn: ties the summon to the player's agent, scans its detector
        // collider and plays the summon sound.
        summonSpawners[spawnerIndex].RespawnEnemy(true, () =>
        {
            summonSpawners[spawnerIndex].enemyObject.GetComponent<EnemyController>().NotifyAgent(player.GetComponent<PlayerAgent>(), 0, 0);
            summonSpawners[spawnerIndex].enemyObject.GetComponentInChildren<EnemyDetector>().GetItemsInsideCollider();
            summonSpawners[spawnerIndex].enemyObject.GetComponentInChildren<EnemyAudio>().EnemyAudioSummon();
        });

        // Only summons with SummonSelfDamage receive the charm flag.
        SummonSelfDamage attackScript = summonSpawners[spawnerIndex].enemyObject.GetComponent<SummonSelfDamage>();
        if (attackScript != null)
        {
            attackScript.useCharm = useCharm;
        }
    }

    /// <summary>
    /// Hooked to player death. It kills active summons but keeps their spawners in the list, so the
    /// slots are reused on later casts.
    /// </summary>
    private void KillAllSummons()
    {
        for (int i = 0; i < summonSpawners.Count; i++)
        {
            if (summonSpawners[i].enemyObject.activeInHierarchy)
            {
                summonSpawners[i].enemyObject.GetComponent<EnemyStats>().Die(false);
            }
        }
    }

    /// <summary>
    /// Clears the charmed flag and lets the enemy recover. The charmed field itself is left for
    /// CharmEnemy to overwrite.
    /// </summary>
    private void EndCharm()
    {
        if (charmed != null)
        {
            charmed.myStats.isCharmed = 0;
            charmed.myStats.RecoverCharmed();
        }
    }

    /// <summary>
    /// Maps the item ID to the small sprite shown during the cast; an unknown ID leaves the current
    /// sprite unchanged.
    /// </summary>
    private void SpellSprite(ItemInstance spell)
    {
        string playerSpellSprite;
        switch (spell.item.itemID)
        {
            case "spellHeal":
                playerSpellSprite = "smallHeal";
                break;
            case "spellSpeed":
                playerSpellSprite = "smallSpeed";
                break;
            case "spellHome":
                playerSpellSprite = "smallHome";
                break;
            case "spellTime":
                playerSpellSprite = "smallTime";
                break;
            case "spellSlow":
                playerSpellSprite = "smallSlow";
                break;
            case "spellTeleport":
                playerSpellSprite = "smallTeleport";
                break;
            case "spellDispel":
                playerSpellSprite = "smallDispel";
                break;
            case "spellFade":
                playerSpellSprite = "smallFade";
                break;
            case "spellSummon":
                playerSpellSprite = "smallSummon";
                break;
            case "spellSummonRanged":
                playerSpellSprite = "smallSummonRanged";
                break;
            case "spellSummonCaster":
                playerSpellSprite = "smallSummonCaster";
                break;
            case "spellSummonShield":
                playerSpellSprite = "smallSummonShield";
                break;
            case "spellBurn":
                playerSpellSprite = "smallBurn";
                break;
            case "spellMissile":
                playerSpellSprite = "smallMissile";
                break;
            case "spellFlechette":
                playerSpellSprite = "smallFlechette";
                break;
            case "spellPoisonFlech":
                playerSpellSprite = "smallPoisonFlechette";
                break;
            case "spellCharm":
                playerSpellSprite = "smallEntice";
                break;
            case "spellUltima":
                playerSpellSprite = "smallUltima";
                break;
            case "spellShield":
                playerSpellSprite = "smallShield";
                break;
            case "spellAirship":
                playerSpellSprite = "smallAirship";
                break;
            default:
                return;
        }
        playerAnims.ChangeSpellSprite(playerSpellSprite);
    }
}

/*
 * Tracks the player character's stats for a Unity game through one shared singleton, reading and
 * writing a CharacterStats asset and mirroring it onto UI bars, texts, sliders and buttons.
 * Health, mana, stamina, coin and picks are changed through methods that adjust the value, clamp
 * it and then redraw the GUI. RefreshStats also copies picks and coin into save facts and raises
 * OnStatsRefreshed. Timers started in OnEnable run buff effects every second, clear the stamina
 * warning cooldown and remind about unspent delusions, while CalulateRegen scales by
 * Time.deltaTime, so its caller must run it once per frame for the rates to be per second.
 * Glimmers convert into delusions, which are spent to raise four core stats up to 10, and further
 * helpers work out damage, prices, skill checks and faction reputation from the asset's stat
 * modifiers.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;



/// <summary>
/// Other code reaches this component through MonoSingleton&lt;DelusionStats&gt;.Instance, and so
/// does this class when it calls its sibling singletons.
/// </summary>
public class DelusionStats : MonoSingleton<DelusionStats>
{
    [Header("Reset")]
    [SerializeField] private bool resetOnAwake = false;
    /// <summary>
    /// Indexed in CoreStats order (Might, Guile, Wisdom, Persona). RefreshStats sets each slider to
    /// the GetValue(false) reading divided by 10, so a stat of 7 shows 0.7.
    /// </summary>
    [SerializeField] private Slider[] coreStatSliders = new Slider[4];
    [Header("Character Stats SO")]
    public CharacterStats characterStats;
    [Header("Character Stats GUI Objects")]
    [SerializeField] private GameObject healthBar;
    [SerializeField] private GameObject manaBar;
    [SerializeField] private GameObject staminaBar;
    /// <summary>
    /// Sized the same as staminaBar and filled with staminaThreshold divided by max stamina, so it
    /// marks how high stamina may currently regenerate.
    /// </summary>
    [SerializeField] private GameObject stamThresholdBar;
    [SerializeField] private Text healthText;
    [SerializeField] private Text manaText;
    [SerializeField] private Text stamText;
    /// <summary>
    /// LowStaminaWarning turns on its flashes.
    /// </summary>
    [SerializeField] private StaminaUI_FlashRed staminaFlashScript;
    public SummonUIParent summonUIParent;
    [SerializeField] private Text coinsAmt;
    [SerializeField] private Text delusionAmt;
    [SerializeField] private Text glimmersNeeded;
    [SerializeField] private Text lockpicksAmt;
    [SerializeField] private Slider glimmersBar;
    /// <summary>
    /// Same index order as coreStatSliders. These texts show the GetValue(true) readings and are
    /// tinted by BuffColouredText.
    /// </summary>
    [SerializeField] private Text[] coreStatNums;
    /// <summary>
    /// Four buttons in CoreStats order. RefreshStats enables or disables all of them by delusion
    /// count, and CheckStatsFull then disables any whose stat is at 10.
    /// </summary>
    [SerializeField] private Button[] coreStatLvlUpBtns;
    [Header("Stats Variables")]
    [SerializeField] private int baseGlimmersNeeded = 1;
    /// <summary>
    /// Needs at least four entries in ascending order, because CaluclateGlimmersNeeded reads
    /// indexes 0 to 3 and tests them from the highest down.
    /// </summary>
    [SerializeField] private int[] delusionThresholds;
    /// <summary>
    /// Seconds that stamina regen pauses after stamina is spent. ChangeStamina scales this by its
    /// multiplier and DelayStaminaRegen uses it as is.
    /// </summary>
    [SerializeField] private float staminaDelayTime = 0.7f;
    /// <summary>
    /// Counts down in CalculateStaminaRegen, and no stamina regenerates while it is above zero.
    /// </summary>
    private float staminaRegenDelayCounter = 0.0f;
    /// <summary>
    /// Written only by CaluclateGlimmersNeeded, so it is current only after that method has run.
    /// UpdateCharacterGUI calls it just before reading this value.
    /// </summary>
    private float glimmersAsPercentage;
    /// <summary>
    /// Cached per-delusion glimmer cost, also written by CaluclateGlimmersNeeded. IncreaseGlimmers
    /// calls that method first and then divides by this value.
    /// </summary>
    private int totalGlimmersNeeded;
    [Header("Buff Variables")]
    [HideInInspector] public int playerIsPoisoned = 0;
    /// <summary>
    /// Health restored each second by SlowUpdate. It has no effect when health is already full,
    /// because ChangeHealth refuses heals at max.
    /// </summary>
    [HideInInspector] public int playerIsRegen = 0;
    /// <summary>
    /// Multiplies the per-second rate in CalculateHealthRegen only; mana regen ignores it.
    /// </summary>
    [HideInInspector] public float healthRegenFactor = 1f;
    /// <summary>
    /// Either this or regenPotion makes CalulateRegen run CalculateHealthRegen.
    /// </summary>
    [HideInInspector] public bool healthRegenerates = false;
    [HideInInspector] public bool regenPotion = false;
    [HideInInspector] public bool manaRegenerates = false;
    [HideInInspector] public bool playerIsFatigued = false;
    [HideInInspector] public bool playerIsCursed = false;
    [HideInInspector] public bool playerIsAgility = false;
    [HideInInspector] public float agilityBuffAmount = 1f;
    /// <summary>
    /// Each mana drain flag costs 1 mana per second in SlowUpdate. The stamina one also raises
    /// stamina regen by 1.3x while any mana remains.
    /// </summary>
    [HideInInspector] public bool playerManaDrain_Truth = false;
    [HideInInspector] public bool playerManaDrain_Stamina = false;
    public bool playerIsLucky = false;
    /// <summary>
    /// When set, ChangeStaminaThreshold halves every threshold loss.
    /// </summary>
    [HideInInspector] public bool stamThresholdBuff = false;
    /// <summary>
    /// Weight given to defence at full piercing: piercing 1 counts defence at half, and piercing 0
    /// counts it fully.
    /// </summary>
    public const float maxPierceMulti = 0.5f;
    /// <summary>
    /// Set by LowStaminaWarning to block repeat warnings. The 2-second StaminaWarningDelay timer
    /// clears it, so the gap before the next warning can be anything up to 2 seconds.
    /// </summary>
    private bool staminaWarningDelay = false;
    /// <summary>
    /// Last picks and coin values written to the save facts. RefreshStats writes a fact only when
    /// the live value differs from these.
    /// </summary>
    private int oldPicks = 0;
    private int oldCoins = 0;
    private CoreStats coreStat;
    [Header("GUI Bar Sizes")]
    private float defaultHeight = 38f;
    private float statBarSize = 1.5f;
    

    //EVENTS *****************************************************************************************************
    //*************************************************************************************************************
    public event Action OnSavePointChanged;
    public event Action OnCharWorldStateChanged;
    /// <summary>
    /// Raised at the very end of RefreshStats, after all texts, buttons and bars are updated.
    /// </summary>
    public event Action OnStatsRefreshed;



    //AWAKE/START ************************************************************************************************
    //*************************************************************************************************************
    public enum CoreStats { Might, Guile, Wisdom, Persona }; 

    /// <summary>
    /// Runs the base singleton setup and then resets the stats asset through ResetStats.
    /// </summary>
    public override void Init()
    {
        base.Init();

        characterStats.ResetStats();
    }

    
    public override void OnDestroy()
	{
        base.OnDestroy();
	}

    /// <summary>
    /// The timers are bound by method name string, so renaming SlowUpdate, StaminaWarningDelay or
    /// CheckSpareDelusions stops them without any compile error. Their first calls come after 1, 2
    /// and 300 seconds.
    /// </summary>
    private void OnEnable()
    {
        InvokeRepeating("SlowUpdate", 1f, 1f);
        InvokeRepeating("StaminaWarningDelay", 2f, 2f);
        InvokeRepeating("CheckSpareDelusions", 300f, 300f);
    }

    private void OnDisable()
    {
        // Cancelling by name here keeps a later OnEnable from stacking a second set of repeating
        // timers.
        CancelInvoke("SlowUpdate");
        CancelInvoke("StaminaWarningDelay");
        CancelInvoke("CheckSpareDelusions");
    }



    //UPDATES ****************************************************************************************************
    //*************************************************************************************************************

    //called every second
    private void SlowUpdate()
    {
        //UPDATE FROM BUFFS AND TAKING DAMAGE
        if (playerIsPoisoned > 0)
        {
            // Integer division: 150 max health gives 3 per stack, so 2 stacks deal 6. Any max
            // health under 50 deals 0.
            int dmg = characterStats.maxHealth.GetValue() / 50;
            dmg *= playerIsPoisoned;
            // canDie is true, so poison alone can start the player's death.
            TakeBuffDamage(dmg, true);
        }

        if(playerIsRegen > 0)
        {
            Debug.Log("playerRegen: " + playerIsRegen);
            // canDie is false, although a positive amount never lowers health anyway.
            ChangeHealth(playerIsRegen, false);
                
        }

        if (playerManaDrain_Truth)
        {
            // When both drain flags are set they stack to 2 mana per second. In god mode
            // ChangeMana ignores the loss.
            ChangeMana(-1);

        }

        if (playerManaDrain_Stamina)
        {
            ChangeMana(-1);
        }

        //SPELLCASTING
        if(MonoSingleton<DelusionPlayerSpell>.Instance.spellShieldActive == true)
        {
            // The shield's upkeep is charged once per SlowUpdate tick, i.e. once a second for as
            // long as the shield is active.
            MonoSingleton<DelusionPlayerSpell>.Instance.DepleteSpellCost();
        }



    }

    private void StaminaWarningDelay()
    {
        // Target of the 2-second timer. It ends the cooldown set by LowStaminaWarning.
        staminaWarningDelay = false;
    }





    //CHARACTER STATS GUI ****************************************************************************************
    //*************************************************************************************************************

    // changes colour of attribute text if player gear adjusts it
    private void BuffColouredText(StatCore stat, Text text)
    {

        // Red when GetValue(true) is below GetValue(false), yellow when it is above, and white
        // when they are equal. The number shown beside it is the GetValue(true) reading.
        if (stat.GetValue(true) < stat.GetValue(false))
        {
            text.color = Color.red;
        }
        else if (stat.GetValue(true) > stat.GetValue(false))
        {
            text.color = Color.yellow;
        }
        else
        {
            text.color = Color.white;
        }
    }

    /// <summary>
    /// Resets the asset and then clears the buff flags. healthRegenFactor, regenPotion and
    /// agilityBuffAmount keep their current values.
    /// </summary>
    public void ResetAllStats()
    {
        characterStats.ResetStats();

        playerIsPoisoned = 0;
        playerIsRegen = 0;
        healthRegenerates = false;
        manaRegenerates = false;
        playerIsFatigued = false;
        playerIsCursed = false;
        playerIsLucky = false;
        playerIsAgility = false;
        stamThresholdBuff = false;
        playerManaDrain_Truth = false;
        playerManaDrain_Stamina = false;
    }

    public void RefreshStats()
    {
        // Boost items and the curse are re-checked first, so any modifiers they change are in
        // place before the values below are read.
        MonoSingleton<DelusionBuffs>.Instance.CheckAllBoostItems();
        CheckCursed();

        // CheckIfPicksAreFull also writes PicksFull itself. It compares against maxPicks as
        // computed by the previous GUI update, because CalculateMaxPicks runs only later, inside
        // UpdateCharacterGUI.
        if(oldPicks != characterStats.picks)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("playerPicks", characterStats.picks);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PicksFull", CheckIfPicksAreFull(false) );
        }

        if(oldCoins != characterStats.coin)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("playerCoin", characterStats.coin);
        }

        // Stored only after the comparisons above, so the next call detects any change made
        // between refreshes.
        oldPicks = characterStats.picks;
        oldCoins = characterStats.coin;


        coreStatNums[0].text = characterStats.might.GetValue(true).ToString();
        coreStatNums[1].text = characterStats.guile.GetValue(true).ToString();
        coreStatNums[2].text = characterStats.wisdom.GetValue(true).ToString();
        coreStatNums[3].text = characterStats.persona.GetValue(true).ToString();

        //buffed text color
        BuffColouredText(characterStats.might, coreStatNums[0]);
        BuffColouredText(characterStats.guile, coreStatNums[1]);
        BuffColouredText(characterStats.wisdom, coreStatNums[2]);
        BuffColouredText(characterStats.persona, coreStatNums[3]);

        //hide/show lvl up btns if player has delusions
        if(characterStats.delusions < 1)
        {
            for (int i = 0; i < coreStatLvlUpBtns.Length; i++)
            {
                coreStatLvlUpBtns[i].interactable = false;
            }
        }
        else
        {
            for (int i = 0; i < coreStatLvlUpBtns.Length; i++)
            {
                coreStatLvlUpBtns[i].interactable = true;
            }
        }

        // The float cast keeps the fraction: a stat of 7 gives 0.7 rather than 0.
        coreStatSliders[0].value = (float)characterStats.might.GetValue(false) / 10f;
        coreStatSliders[1].value = (float)characterStats.guile.GetValue(false) / 10f;
        coreStatSliders[2].value = (float)characterStats.wisdom.GetValue(false) / 10f;
        coreStatSliders[3].value = (float)characterStats.persona.GetValue(false) / 10f;


        UpdateCharacterGUI();
        CheckStatsFull();

        // The null check skips raising the event when nothing is subscribed.
        if(OnStatsRefreshed != null)
        {
            OnStatsRefreshed();
        }
    }

    /// <summary>
    /// Can only disable buttons, never enable them, so it depends on RefreshStats having enabled
    /// them first. A stat at 10 or more disables the button at its index.
    /// </summary>
    private void CheckStatsFull()
    {
        

        if(characterStats.might.GetValue(false) >= 10)
        {
            coreStatLvlUpBtns[0].interactable = false;
        }

        if (characterStats.guile.GetValue(false) >= 10)
        {
            coreStatLvlUpBtns[1].interactable = false;
        }

        if (characterStats.wisdom.GetValue(false) >= 10)
        {
            coreStatLvlUpBtns[2].interactable = false;
        }

        if (characterStats.persona.GetValue(false) >= 10)
        {
            coreStatLvlUpBtns[3].interactable = false;
        }
    }


    public void RemoveEquipmentStatMods()
    {
        // Removes modifiers tagged as equipment from the fifteen stats listed in
        // RemoveAllModsOfType.
        RemoveAllModsOfType(StatModifier.StatModType.Equipment);
    }

    public void RemoveItemBoostStatMods()
    {
        // Removes modifiers tagged as item boosts, in the same way.
        RemoveAllModsOfType(StatModifier.StatModType.ItemBoost);
    }

    public void RemoveAllModsOfType(StatModifier.StatModType modType)
    {
        // Covers the pools, regen, eight skill stats, armour and both weapon damages, fifteen
        // stats in all. The four core stats are not touched here.
        characterStats.maxHealth.RemoveAllModsOfType(modType);
        characterStats.maxMana.RemoveAllModsOfType(modType);
        characterStats.maxStamina.RemoveAllModsOfType(modType);
        characterStats.regen.RemoveAllModsOfType(modType);

        characterStats.damage.RemoveAllModsOfType(modType);
        characterStats.lockpick.RemoveAllModsOfType(modType);
        characterStats.lore.RemoveAllModsOfType(modType);
        characterStats.charm.RemoveAllModsOfType(modType);
        characterStats.agility.RemoveAllModsOfType(modType);
        characterStats.casting.RemoveAllModsOfType(modType);
        characterStats.defence.RemoveAllModsOfType(modType);
        characterStats.barter.RemoveAllModsOfType(modType);

        characterStats.armour.RemoveAllModsOfType(modType);

        characterStats.weapon1Damage.RemoveAllModsOfType(modType);
        characterStats.weapon2Damage.RemoveAllModsOfType(modType);
    }


    public void RefreshStoryModifiers()
    {
        //REMOVE ALL CHAR CREATION MODIFIERS FIRST
        characterStats.damage.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        // Removing first keeps repeated calls from stacking, since each call adds the career and
        // downfall bonuses again below.
        characterStats.lockpick.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.lore.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.charm.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.agility.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.casting.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.defence.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.barter.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);

        // Two separate +20 constant modifiers, one per backstory slot. If career and downfall
        // share a stat choice, they still land on different stats.
        StatModifier careerMod = new StatModifier(20, StatModifier.StatModType.CharacterCreation, this, StatModifier.StatModScaling.Constant);
        StatModifier downfallMod = new StatModifier(20, StatModifier.StatModType.CharacterCreation, this, StatModifier.StatModScaling.Constant);

        //SWITCH CHAR CREATION STATS
        switch (characterStats.charStoryCareer)
        {
            // Career maps Might, Guile, Wisdom and Persona to damage, lockpick, lore and charm.
            case CharBackstoryStat.Might:
                characterStats.damage.AddModifier(careerMod);
                break;
            case CharBackstoryStat.Guile:
                characterStats.lockpick.AddModifier(careerMod);
                break;
            case CharBackstoryStat.Wisdom:
                characterStats.lore.AddModifier(careerMod);
                break;
            case CharBackstoryStat.Persona:
                characterStats.charm.AddModifier(careerMod);
                break;
            // Any other backstory value adds no career bonus.
            default:
                break;
        }
        
        switch (characterStats.charStoryDownfall)
        {
            // Downfall maps Might, Guile, Wisdom and Persona to defence, agility, casting and
            // barter. For example, Guile in both slots gives lockpick +20 and agility +20.
            case CharBackstoryStat.Might:
                characterStats.defence.AddModifier(downfallMod);
                break;
            case CharBackstoryStat.Guile:
                characterStats.agility.AddModifier(downfallMod);
                break;
            case CharBackstoryStat.Wisdom:
                characterStats.casting.AddModifier(downfallMod);
                break;
            case CharBackstoryStat.Persona:
                characterStats.barter.AddModifier(downfallMod);
                break;
            default:
                break;
        }

    }


    //CHARACTER STATS GUI - SETUP/HELPERS ************************************************************************
    //*************************************************************************************************************

    public void ResetDelusions()
    {
        // Logs and writes a console line, then resets the four core stats. The delusions counter
        // is left as it is.
        Debug.LogWarning("WARNING: Resetting player delusions.");
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Resetting player delusions.");

        //RESET CORE STATS
        characterStats.might.ResetStat();
        characterStats.guile.ResetStat();
        characterStats.wisdom.ResetStat();
        characterStats.persona.ResetStat();
    }

    public void ApplyCharCreationDelusions()
    {
        // The youth choice raises its core stat twice through IncreaseCoreStat. Any other value
        // only logs.
        switch (characterStats.charStoryYouth)
        {
            case CharBackstoryStat.Might:
                characterStats.might.IncreaseCoreStat();
                characterStats.might.IncreaseCoreStat();
                break;
            case CharBackstoryStat.Guile:
                characterStats.guile.IncreaseCoreStat();
                characterStats.guile.IncreaseCoreStat();
                break;
            case CharBackstoryStat.Wisdom:
                characterStats.wisdom.IncreaseCoreStat();
                characterStats.wisdom.IncreaseCoreStat();
                break;
            case CharBackstoryStat.Persona:
                characterStats.persona.IncreaseCoreStat();
                characterStats.persona.IncreaseCoreStat();
                break;
            default:
                Debug.Log("No Char Creation delusion points to apply.");
                break;
        }
    }

    private void UpdateHealthGUI()
    {
        // Fill is current over max: 80 of 120 gives 0.667 and a bar 180 wide. currentHealth is
        // printed as it stands, while UpdateStaminaGUI truncates stamina first.
        int newMaxBar = characterStats.maxHealth.GetValue();
        float newValue = ((float)characterStats.currentHealth / newMaxBar);
        float barSize = newMaxBar * statBarSize;

        healthBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barSize, defaultHeight);
        healthBar.GetComponent<Slider>().value = newValue;
        healthText.text = characterStats.currentHealth.ToString() + " / " + newMaxBar.ToString();
        
    }

    private void UpdateManaGUI()
    {
        // Same sizing and fill as the health bar, using maxMana and currentMana.
        int newMaxBar = characterStats.maxMana.GetValue();
        float newValue = ((float)characterStats.currentMana / newMaxBar);
        float barSize = newMaxBar * statBarSize;

        manaBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barSize, defaultHeight);
        manaBar.GetComponent<Slider>().value = newValue;
        manaText.text = characterStats.currentMana.ToString() + " / " + newMaxBar.ToString();
    }

    private void UpdateCharacterGUI()
    {
        UpdateHealthGUI();
        UpdateManaGUI();
        UpdateStaminaGUI();
        // Runs before the picks text is built, so the label shows a maxPicks derived from the
        // current lockpick skill.
        CalculateMaxPicks();

        lockpicksAmt.text = characterStats.picks.ToString() + "/" + characterStats.maxPicks.ToString();
        coinsAmt.text = characterStats.coin.ToString();
        delusionAmt.text = characterStats.delusions.ToString();

        // This call must come first, because it also sets the glimmersAsPercentage that the bar
        // reads on the next line.
        glimmersNeeded.text = CaluclateGlimmersNeeded().ToString();
        glimmersBar.value = glimmersAsPercentage;
    }

    private void UpdateStaminaGUI()
    {
        int newMaxBar = characterStats.maxStamina.GetValue();
        float newValue = ((float)characterStats.currentStamina / newMaxBar);
        // The threshold bar has the same width as the stamina bar. Its fill is staminaThreshold
        // over max, e.g. 75 of 100 gives 0.75.
        float stamThreshValue = ((float)characterStats.staminaThreshold / newMaxBar);
        float barSize = newMaxBar * statBarSize;

        staminaBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barSize, defaultHeight);
        staminaBar.GetComponent<Slider>().value = newValue;

        stamThresholdBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barSize, defaultHeight);
        stamThresholdBar.GetComponent<Slider>().value = stamThreshValue;

        // Truncates for display, so 12.9 stamina shows as 12.
        int intValue = (int)characterStats.currentStamina;
        stamText.text = intValue.ToString() + " / " + newMaxBar.ToString();
    }


    public CharWorldState GetWorldState()
    {
        return characterStats.charWorldState;
    }

    public void ChangeCharWorldState(CharWorldState newState)
    {
        Debug.Log("CharWorldState - trying to switch to: " + newState + " (" + (int)newState + ") from " + characterStats.charWorldState + " (" + (int)characterStats.charWorldState + ")");
        // The world state only moves forward by enum number: from value 2, a request for 1 or 2 is
        // ignored, while 3 is accepted.
        if ((int)newState > (int)characterStats.charWorldState)
        {
            characterStats.charWorldState = newState;
            Debug.Log("CharWorldState - switch successful.");
        }

        //regardless of whether value has changed (for use on respawning)
        if (OnCharWorldStateChanged != null)
        {
            OnCharWorldStateChanged();
        }

    }


    public int CheckDaysPassed()
    {
        return characterStats.daysPlayed;
    }

    private void CalculateMaxPicks()
    {
        // Integer division: lockpick 23 gives 4, plus 10, for 14 max picks.
        characterStats.maxPicks = (characterStats.lockpick.GetValue() / 5);
        characterStats.maxPicks += 10;
    }




    //DAMAGE CALULATIONS *****************************************************************************************
    //*************************************************************************************************************

    public static  int CalculateDefReduction(int atk, int def, float piercing)
    {
        // Attack and defence are both floored at 1. The result never falls below 30% of the
        // attack, with that minimum truncated to an int, and never rises above the attack.
        if(def <= 0)
        {
            def = 1;
        }
        if(atk <= 0)
        {
            atk = 1;
        }

        float minimumAtkFloat = atk * 0.3f;
        // Lerp clamps piercing to 0..1, so the defence weight runs from 1.0 (no piercing) to
        // maxPierceMulti (full piercing).
        float piercingMod = Mathf.Lerp(1.0f, maxPierceMulti, piercing);

        float defAsPercent = def * piercingMod / 100f ;

        // Each effective defence point removes 0.75% of the attack. With atk 40 and def 30: 0.3 ×
        // 40 × 0.75 = 9, leaving 31. With def 200 the result would be -20, which the floor of 12
        // replaces.
        float reduce = atk * defAsPercent * 0.75f;
        float dmg = atk - reduce;
        // The minimum is truncated before use, so atk 5 floors at 1 rather than 1.5.
        dmg = Mathf.Max(dmg, (int)minimumAtkFloat);
        dmg = Mathf.Clamp(dmg, (int)minimumAtkFloat, atk);
        Debug.Log("[TAKES DMG] atk: [" + atk + "] Def: [" + def + "] minAtkFloat: [" + (int)minimumAtkFloat + "] fDmg: [" + dmg);
        return Mathf.RoundToInt(dmg);
    }


    public int CalculateFullWeaponDamage(int weaponDamage)
    {
        // The weapon's stat modifiers are read as a percentage, and the next line adds 1 to make a
        // multiplier. A 25 bonus on 20 damage gives 1.25 and 25 damage.
        float bonus = MonoSingleton<DelusionPlayerWeapons>.Instance.GetCurrentWeaponStatModifiers() / 100f;
        bonus = bonus += 1;
        // Rounds up and clamps, so every weapon hit is at least 5 and at most 999.
        return Mathf.Clamp( Mathf.CeilToInt(weaponDamage * bonus), 5, 999 );
    }

    public int SyphonRingDamageMod(int origValue)
    {
        // Adds 20% truncated: 17 becomes 17 + 3 = 20.
        float multi = origValue * 0.2f;
        int newValue = origValue + (int)multi;

        // The blood ring is checked first, so with both rings only health is paid. Each ring needs
        // more than 1 of its resource; without a ring that can pay, the original value is
        // returned.
        if(MonoSingleton<DelusionBuffs>.instance.CheckItemBuffs("ringBloodSyphon") == true && characterStats.currentHealth > 1)
        {
            // canDie is false and ChangeHealth floors health at 1, so this cost can never kill.
            ChangeHealth(-4, false);
            return newValue;
        }else if (MonoSingleton<DelusionBuffs>.instance.CheckItemBuffs("ringMindSyphon") == true && characterStats.currentMana > 1)
        {
            ChangeMana(-6);
            return newValue;
        }

        return origValue;
        

    }

    public int CalculateStamReducedWpnDamage(int weaponDamage)
    {
        int fullDmg = CalculateFullWeaponDamage(weaponDamage);
        // fullDmg is an int, so this is integer division: 15 gives 7.
        float minDamageForHalfSwing = fullDmg / 2;
        //drop damage used based on stamina
        float stamDiv = characterStats.currentStamina / characterStats.maxStamina.GetValue();

        if(MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("gemGlove") == true)
        {
            stamDiv += 0.75f;
        }
        else
        {
            stamDiv += 0.5f;
        }
        

        stamDiv = Mathf.Clamp(stamDiv, 0.5f, 1f);
        

        // Example: full damage 30 and stamina 20 of 100 give 0.7, so 21 damage. The result never
        // goes below half damage.
        int stamWeapDamage = Mathf.CeilToInt(
            Mathf.Clamp(
                fullDmg * stamDiv,
                minDamageForHalfSwing,
                fullDmg
                ) //clamp
            ); //ceiltoint
        return stamWeapDamage;
    }

    public int CalculateDefencePlusArmour()
    {
        int armour = characterStats.armour.GetValue();
        int defence = characterStats.defence.GetValue();

        // Each half is truncated separately: armour 7 and defence 9 give 3 + 4 = 7.
        int armourValue = armour / 2;
        defence = defence / 2;

        return armourValue + defence;
    }

    public void CheckCursed()
    {
        // A gas mask clears any curse and returns early. Without one, the curse is applied only in
        // the Underlands and only when no Curse buff is present. Nothing here removes the curse
        // after leaving the Underlands.
        bool hasGasMask = MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("gasMask");

        if(hasGasMask == true)
        {
            playerIsCursed = false;
            MonoSingleton<DelusionBuffs>.Instance.buffData.RemoveCurse();
            return;
        }


        if ( MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Curse") == false && 
            MonoSingleton<DelusionRegions>.Instance.currentMasterRegion == DreadMasterRegions.Underlands &&
            hasGasMask == false

            )
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyCurse(0f, true);
            playerIsCursed = true;
        }
         

       

        
    }


    public void ToggleHealthRegen()
    {

    }

    //REGEN
    //*************************************************************************************************************
    public void CalulateRegen()
    {
        //prevent title screen null reference
        if (characterStats == null) { return; }


        // Stamina regen is checked every call. Health regen runs only with healthRegenerates or
        // regenPotion, and mana regen only with manaRegenerates.
        CalculateStaminaRegen();

        if(healthRegenerates == true || regenPotion == true)
        {
            CalculateHealthRegen();
        }
        

        if(manaRegenerates == true)
        {
            CalculateManaRegen();
        }
    }

    private void CalculateHealthRegen()
    {
        // Per-second rate: regen 50 gives 0.5 + 0.5 = 1.0, then times healthRegenFactor, then
        // times the frame time.
        float regenBase = 0.5f + (characterStats.regen.GetValue() * 0.01f ); 
        regenBase *= healthRegenFactor;

        float regen = Time.deltaTime * regenBase;
        // The += writes currentHealth before the clamp, and the clamp then writes it back. The
        // floor here is 0, unlike the floor of 1 in ChangeHealth.
        float newHealth = characterStats.currentHealth += regen;
        newHealth = Mathf.Clamp(newHealth, 0f, characterStats.maxHealth.GetValue());
        characterStats.currentHealth = newHealth;
        UpdateHealthGUI();
    }

    private void CalculateManaRegen()
    {
        // Same rate formula as health, but without healthRegenFactor.
        float regenBase = 0.5f + (characterStats.regen.GetValue() * 0.01f);
        float regen = Time.deltaTime * regenBase;
        float newMana = characterStats.currentMana += regen;
        newMana = Mathf.Clamp(newMana, 0f, characterStats.maxMana.GetValue());
        characterStats.currentMana = newMana;
        UpdateManaGUI();
    }

    private void CalculateStaminaRegen()
    {
        // While a delay is pending, the whole frame is spent counting down and no regen happens.
        if (staminaRegenDelayCounter > 0f)
        {
            staminaRegenDelayCounter -= Time.deltaTime;
            return;
        }

        // Example: regen 10 gives 16 + 3 = 19. With a stamina mana drain and mana left that
        // becomes 24.7; otherwise it doubles to 38 per second, and hard mode cuts that to 30.4.
        float regenBonus = characterStats.regen.GetValue() * 0.3f;
        float regenMaxBase = 16f + regenBonus;

        if( playerManaDrain_Stamina == true && characterStats.currentMana > 0f)
        {
            regenMaxBase *= 1.3f;
        }

        regenMaxBase *= 2f;

        if(MonoSingleton<DelusionManager>.Instance.CheckHardMode() == true)
        {
            regenMaxBase *= 0.8f;                //slower stamina regen
        }

        //prevent sprint/shield regen
        float regen = 0;
        // Blocking or sprinting sets regen to 0, but the clamp and GUI update below still run.
        if(CheckCanRegenStamina() == true)
        {
            regen = Time.deltaTime * regenMaxBase;
        }
        
        
        float newStamina = characterStats.currentStamina += regen;
        // The cap is staminaThreshold, not max stamina, so stamina cannot regenerate past a
        // lowered threshold.
        characterStats.currentStamina = Mathf.Clamp(newStamina, 0f, characterStats.staminaThreshold);
        UpdateStaminaGUI();
        
    }

    private bool CheckCanRegenStamina()
    {
        // Returns false while blocking or sprinting.
        if(MonoSingleton<DelusionPlayerWeapons>.Instance.CheckIsBlocking() == true)
        {
            return false;
        }

        if( MonoSingleton<DelusionPlayerActions>.Instance.isSprinting == true)
        {
            return false;
        }

        return true;
    }


    //TAKE DAMAGE/DIE/HEALTH *************************************************************************************
    //*************************************************************************************************************

    //TAKE BUFF DMG
    public void TakeBuffDamage(int amount, bool canDie)
    {
        // Damage is always applied as a negative change. A negative amount passes through
        // unchanged, and 0 still calls ChangeHealth, which then redraws.
        if(amount > 0)
        {
            amount = -amount;
        }

        ChangeHealth(amount, canDie);
    }

    //TAKE ENEMY DMG
    public void TakeDamage(int amount, bool canDie, bool modByDefence, bool flashRed)
    {
        // Same as the full overload, with no piercing.
        TakeDamage(amount, 0f, canDie, modByDefence, flashRed);
    }

    public void TakeDamage(int amount, float pierce, bool canDie, bool modByDefence, bool flashRed)
    {

        // Defence is applied while the amount is still positive; a negative input would be floored
        // to 1 by CalculateDefReduction.
        if (modByDefence == true)
        {
            amount = CalculateDefReduction(amount, CalculateDefencePlusArmour(), pierce);
        }


        if (amount > 0)
        {
            amount = -amount;
        }


        // Hit reactions run only when ChangeHealth reports a change, so god mode skips the
        // animation and the spell cancel. The console line shows the negative amount.
        if(ChangeHealth(amount, canDie) == true)
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("[ENEMY DMG]: " + amount);

            MonoSingleton<DelusionPlayerActions>.Instance.PlayerDamagedAnims(flashRed);

            // Taking a hit cancels spell charging only while the spell state is Lore.
            if (MonoSingleton<DelusionPlayerSpell>.Instance.currentSpellState == DelusionPlayerSpell.SpellState.Lore)
            {
                MonoSingleton<DelusionPlayerSpell>.Instance.CancelCharging();
            }

            MonoSingleton<DelusionPlayerActions>.Instance.CheckIfUsingEquipmentOrItem(true);
        }
        
    }

    public void RestoreAllStats()
    {
        //remove fatigue if there
        MonoSingleton<DelusionBuffs>.Instance.buffData.RemoveFatigue();
        MonoSingleton<DelusionBuffs>.Instance.buffData.RemoveCurse();

        playerIsCursed = false;
        playerIsFatigued = false;
        characterStats.currentHealth = characterStats.maxHealth.GetValue();
        characterStats.currentMana = characterStats.maxMana.GetValue();
        // The threshold is raised before stamina, because elsewhere stamina is capped by the
        // threshold.
        characterStats.staminaThreshold = characterStats.maxStamina.GetValue();
        characterStats.currentStamina = characterStats.maxStamina.GetValue();

        UpdateCharacterGUI();
    }

    /// <summary>
    /// Clears fatigue but leaves any curse, unlike RestoreAllStats.
    /// </summary>
    public void RestoreHalfStats()
    {
        //remove fatigue if there
        MonoSingleton<DelusionBuffs>.Instance.buffData.RemoveFatigue();

        playerIsFatigued = false;
        // Integer halves: 75 max health restores 37. Stamina and its threshold are set to 75% of
        // max.
        characterStats.currentHealth = characterStats.maxHealth.GetValue() / 2;
        characterStats.currentMana = characterStats.maxMana.GetValue() / 2;
        characterStats.staminaThreshold = characterStats.maxStamina.GetValue() * 0.75f;
        characterStats.currentStamina = characterStats.maxStamina.GetValue() * 0.75f;

        UpdateCharacterGUI();
    }

    public int CheckDeaths()
    {
        return characterStats.timesDied;
    }

    public void IncreaseDeathCount()
    {
        characterStats.timesDied++;
    }

    //HP and GUI changes
    public bool ChangeHealth(int amount, bool canDie)
    {
        // Returns false without changing anything when healing at full health or taking damage in
        // god mode. Otherwise it returns true, even when the clamp changes the result.
        if (amount > 0)
        {
            if(characterStats.currentHealth >= characterStats.maxHealth.GetValue())
            {
                return false;
            }
        }

        if (amount < 0)
        {
            if (MonoSingleton<DelusionManager>.Instance.godMode == true)
            {
                return false;
            }
        }

        characterStats.currentHealth += amount;
        // When canDie is set and health drops below 1, death starts; if StartPlayerDeath returns
        // false, health is held at 1.
        if(characterStats.currentHealth < 1f & canDie == true)
        {
            if(MonoSingleton<DelusionPlayerActions>.Instance.StartPlayerDeath() == false)
            {
                characterStats.currentHealth = 1;
            }
        }
        // The floor of 1 applies on every path, so after any call health is at least 1, even when
        // death has started.
        characterStats.currentHealth = Mathf.Clamp(characterStats.currentHealth, 1f, characterStats.maxHealth.GetValue());
        UpdateCharacterGUI();
        return true;
    }

    public void ResetHealthOnDeath()
    {
        IncreaseDeathCount();
        // Sets 40% of max health, truncated: 125 gives 50.
        double newValue = (characterStats.maxHealth.GetValue() * 0.4);
        characterStats.currentHealth = (int)newValue;
        characterStats.currentHealth = Mathf.Clamp(characterStats.currentHealth, 1f, characterStats.maxHealth.GetValue());
        UpdateCharacterGUI();
    }

    /// <summary>
    /// Same early exits as ChangeHealth, with no result returned. Mana floors at 0 rather than 1.
    /// </summary>
    public void ChangeMana(int amount)
    {
        if (amount > 0)
        {
            if (characterStats.currentMana >= characterStats.maxMana.GetValue())
            {
                return;
            }
        }

        if (amount < 0)
        {
            if (MonoSingleton<DelusionManager>.Instance.godMode == true)
            {
                return;
            }
        }

        characterStats.currentMana += amount;
        characterStats.currentMana = Mathf.Clamp(characterStats.currentMana, 0f, characterStats.maxMana.GetValue());
        UpdateCharacterGUI();
    }

    //STAMINA
    //*************************************************************************************************************
    public bool CheckStamina(int amount)
    {
        // True when the stamina change leaves the value at 0 or more: 5 stamina with cost -8
        // fails, and any gain passes.
        if (characterStats.currentStamina + amount < 0)
        {
            return false;
        }

        return true;
    }

    private void StaminaThresholdMaxed(bool isMaxed)
    {
        // Applies fatigue only when playerIsFatigued is false, but this method never sets that
        // flag itself. Any call with false removes fatigue.
        if(isMaxed == true)
        {
            if(playerIsFatigued == false)
            {
                MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyFatigue();
            }
        }
        else
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.RemoveFatigue();
        }
    }

    public void SetThresholdToHalfStam()
    {
        // Sets the threshold directly, without the clamp, fatigue check or GUI update done by
        // ChangeStaminaThreshold.
        float newValue = characterStats.maxStamina.GetValue() * 0.5f;
        characterStats.staminaThreshold = newValue;
    }

    public void SetStamThresholdByPercentage(float percentOutOf1)
    {
        // The result is passed as a change, not a new total: 0.25 with 100 max stamina adds 25 to
        // the threshold.
        percentOutOf1 = Mathf.Clamp(percentOutOf1, 0f, 1f);

        int newStamAmount = Mathf.CeilToInt(characterStats.maxStamina.GetValue() * percentOutOf1);
        ChangeStaminaThreshold(newStamAmount);
    }

    public void ChangeStaminaThreshold(int amount)
    {
        //slower decline in stamina threshold with the threshold buff
        if(amount < 0 && stamThresholdBuff == true)
        {
            // Casting truncates toward zero, so -5 becomes -2 with the buff.
            amount = (int)(amount * 0.5f);
        }

        if(amount < 0 && MonoSingleton<DelusionManager>.Instance.CheckHardMode() == true)
        {
            // Applied after the buff. CeilToInt on a negative rounds toward zero, so -5 becomes -6
            // rather than -7.
            amount = Mathf.CeilToInt(amount * 1.25f);
        }

        characterStats.staminaThreshold += amount;
        float sth50 = characterStats.maxStamina.GetValue() * 0.5f;
        // The threshold stays between half of max and max. Reaching the lower bound applies
        // fatigue; any other value removes it.
        characterStats.staminaThreshold = Mathf.Clamp(characterStats.staminaThreshold, sth50, characterStats.maxStamina.GetValue());

        if(characterStats.staminaThreshold <= sth50)
        {
            StaminaThresholdMaxed(true);
        }
        else
        {
            StaminaThresholdMaxed(false);
        }
        UpdateCharacterGUI();

        Debug.Log("StaminaThreshold: " + characterStats.staminaThreshold + " & maxStam: " + characterStats.maxStamina.GetValue());
    }

    public void DelayStaminaRegen()
    {
        // Overwrites any pending delay, even a longer one.
        staminaRegenDelayCounter = staminaDelayTime;
    }

    public bool ChangeStamina(int amount, bool canFail, float staminaDelayMultiplier = 1f)
    {

        // A gain at or above the threshold returns true without changing anything. Smaller gains
        // are clamped to the threshold below.
        if (amount > 0)
        {
            if (characterStats.currentStamina >= characterStats.staminaThreshold)
            {
                return true;
            }
        }

        //will return false unless can take stam loss
        if (amount < 0 & canFail == true && CheckStamina(amount) == false)
        {
            LowStaminaWarning();
            return false;
        }

        if (amount < 0)
        {
            //set delay for taking damage anytime
            if(CheckStamina(amount) == false)
            {
                LowStaminaWarning();
            }

            //prevents overwrite of the greater delay with a lesser one
            if (staminaRegenDelayCounter < staminaDelayTime * staminaDelayMultiplier)
            {
                staminaRegenDelayCounter = staminaDelayTime * staminaDelayMultiplier;
            }
        }

        characterStats.currentStamina += amount;
        characterStats.currentStamina = Mathf.Clamp(characterStats.currentStamina, 0f, characterStats.staminaThreshold);

        UpdateCharacterGUI();

        
        return true;

    }

    public void LowStaminaWarning()
    {
        // The cooldown flag is cleared only by the 2-second timer.
        if(staminaWarningDelay == true)
        {
            return;
        }

        // Plays the out-of-breath sound and flashes the stamina bar, then sets the cooldown.
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.outOfBreath);
        staminaFlashScript.EnableFlashes();

        staminaWarningDelay = true;
    }



    //LOCKPICKS ******************************************************************************************
    //****************************************************************************************************
    public void ChangePicks(int amount)
    {
        characterStats.picks += amount;
        // Clamped to the maxPicks from the last GUI update. Unlike IncreaseLockpics, this does not
        // call RefreshStats, so the save facts wait for the next refresh.
        characterStats.picks = Mathf.Clamp(characterStats.picks, 0, characterStats.maxPicks);
        LockpickCounterDisplay.instance.RevealPickDisplay(3f);
        UpdateCharacterGUI();
    }



    //SAVE POINTS ***************************************************************************************
    //**************************************************************************************************
    public void ChangeSavePoint(string savePointID)
    {
        // The event is raised before lastSavePoint changes.
        Debug.Log("OnSavePointChanged");
        if (OnSavePointChanged != null)
        {
            OnSavePointChanged();
        }
        
        characterStats.lastSavePoint = savePointID;
    }



    //COINS *******************************************************************************************
    //*************************************************************************************************
    public void ReduceCoin(int amount, bool hasPopup = true)
    {
        // Always subtracts, never plays audio, and shows the loss popup when hasPopup is set.
        if(amount > 0)
        {
            amount = -amount;
        }

        ChangeCoin(amount, hasPopup, false);
    }

    public void ChangeCoin(int amount, bool hasPopup = true, bool hasAudio = true)
    {
        // Coin stays between 0 and 9999. RefreshStats then writes the playerCoin fact.
        characterStats.coin += amount;
        characterStats.coin = Mathf.Clamp(characterStats.coin, 0, 9999);

        RefreshStats();

        // Positive amounts show the pilfered note. Zero and negative amounts show the lost note
        // with the absolute value.
        if (hasPopup == true && amount > 0)
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemCoins"), MonoSingleton<DelusionTextFiles>.Instance.GenerateStringForStackables("NOTE_PILFERED", amount, "NOTE_COIN", "NOTE_COINS"), true);
        }
        else if(hasPopup == true)
        {
            int actual = Mathf.Abs(amount);
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemCoins"), MonoSingleton<DelusionTextFiles>.Instance.GenerateStringForStackables("NOTE_LOST", actual, "NOTE_COIN", "NOTE_COINS"), true);
        }

        // The jingle plays only for a nonzero change.
        if(hasAudio == true && amount != 0)
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.coinJingle);
        }
        

    }

    public bool CheckEnoughCoin(int amount)
    {
        // True when coin covers the amount; any amount of 0 or less is always affordable.
        if (amount > characterStats.coin)
        {
            return false;
        }
        else
        {
            return true;
        }
    }


    public bool CheckIfPicksAreFull(bool popupIfFull)
    {
        // Writes the PicksFull fact on every call, true or false, whatever popupIfFull is.
        if(characterStats.picks >= characterStats.maxPicks)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PicksFull", true);

            if(popupIfFull == true)
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemLockpicks", "NOTE_PICKS_FULL", false);
            }
            
            return true;
        }
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PicksFull", false);
        return false;
    }

    public void IncreaseLockpics(int amount, bool hasPopup)
    {
        // Same clamp as ChangePicks, but it also refreshes stats. The popup reports the amount as
        // passed in.
        characterStats.picks += amount;
        characterStats.picks = Mathf.Clamp(characterStats.picks, 0, characterStats.maxPicks);

        LockpickCounterDisplay.instance.RevealPickDisplay(2.5f);
        RefreshStats();

        if (hasPopup == true)
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemLockpicks"), MonoSingleton<DelusionTextFiles>.Instance.GenerateStringForStackables("NOTE_PILFERED", amount, "NOTE_PICK", "NOTE_PICKS"), true);
        }

    }



    

    

    //MAP PINS ********************************************************************************************
    //*****************************************************************************************************
    
    public void AddToMapList(string stringToAdd)
    {
        // Duplicates are stored again. CheckMapCount counts every entry, duplicates included.
        characterStats.mapMarkersList.Add(stringToAdd);
    }

    public bool CheckMapList(string stringToCheck)
    {
        bool isInMap = false;
        if(characterStats.mapMarkersList.Contains(stringToCheck))
        {
            isInMap = true;
        }

        return isInMap;
    }

    public int CheckMapCount()
    {
        return characterStats.mapMarkersList.Count;
    }

    //BOOK LIST ****************************************************************************************
    //***************************************************************************************************
    public void AddToBookList(string stringToAdd)
    {
        // Duplicates are kept, as with the map list.
        characterStats.booksReadList.Add(stringToAdd);
    }

    public bool CheckBookList(string stringToCheck)
    {
       if(characterStats.booksReadList.Contains(stringToCheck))
        {
            return true;
        }
        else
        {
            return false;
        }
    }




    //FACTIONS *****************************************************************************************
    //***************************************************************************************************
    public void ChangeFactionAllegiance(Factions factionToChange, int changeAmount)
    {
        // Factions.None is ignored so it never gets an entry in the list.
        if(factionToChange == Factions.None)
        {
            // Factions.None never changes and never gets an entry.
            return;
        }
        // Reputation is stored as "Name,value" strings keyed by the enum name. A missing entry
        // counts as 0, so +5 on an untouched faction gives 5 before ClampReputation.
        string factionAsString = factionToChange.ToString();
        int oldRep = 0;
        int newRep = 0;
        oldRep = GetFactionValue(factionAsString);

        newRep = oldRep + changeAmount;
        newRep = MonoSingleton<DelusionRegions>.Instance.ClampReputation(newRep);
        Debug.Log("[FACTION] " + factionAsString + " new value: " + newRep);
        UpdateFactionInList(factionAsString, newRep);

        // Listeners receive both values only after the list has been updated.
        MonoSingleton<DelusionRegions>.Instance.OnFactionChanged(factionToChange, oldRep, newRep);

    }

    private int GetFactionValue(string factionAsString)
    {
        int value = 0;

        // Returns the first matching entry. Every entry must contain a comma, or reading bits[1]
        // throws.
        for (int i = 0; i < characterStats.factionList.Count; i++)
        {
            string[] bits = characterStats.factionList[i].Split(',');
            string enumString = bits[0].Trim();
            string valueString = bits[1].Trim();

            if (enumString == factionAsString && int.TryParse(valueString, out value))
            {
                //note: if the parsing fails, "TryParse" sets the value to 0.

                return value;
            }
        }
        // Reached when no entry matches, and then returns 0.
        return value;
    }

    public bool CheckFactionAltered(string factionAsString)
    {
        // True as soon as an entry exists, even with value 0. This tells an untouched faction
        // apart from one changed back to zero.
        for (int i = 0; i < characterStats.factionList.Count; i++)
        {
            string[] bits = characterStats.factionList[i].Split(',');
            string enumString = bits[0].Trim();
            string valueString = bits[1].Trim();

            if (enumString == factionAsString)
            {
                return true;
            }
        }

        return false;
    }

    private void UpdateFactionInList(string newFactionAsString, int newValue)
    {
        string newValueAsString = newValue.ToString();
        string updatedString = (newFactionAsString + "," + newValueAsString);

        bool foundItem = false;

        // Rewrites every matching entry, and appends a new one only when none match.
        for (int i = 0; i < characterStats.factionList.Count; i++)
        {
            string[] bits = characterStats.factionList[i].Split(',');
            string enumString = bits[0].Trim();
            string valueString = bits[1].Trim();

            if (enumString == newFactionAsString)
            {
                characterStats.factionList[i] = updatedString;
                foundItem = true;
            }

        }

        if(foundItem == false)
        {
            characterStats.factionList.Add(updatedString);
        }
    }


    public int CheckFactionRepAsInt(Factions factionToCheck)
    {
        string factionAsString = factionToCheck.ToString();

        return GetFactionValue(factionAsString);
    }



    //SKILL CHECK **************************************************************************************
    //***************************************************************************************************
    public int GetCharmSkill()
    {
        return characterStats.charm.GetValue();
    }

    public bool CheckLoreSkill(SkillDifficulty diff)
    {
        // Lore needed is 5, 15, 30, 50 or 70 by difficulty. Any other difficulty needs 0 and
        // always passes.
        int loreNeeded = 0;
        switch (diff)
        {
            case SkillDifficulty.veryEasy:
                loreNeeded = 5;
                break;
            case SkillDifficulty.easy:
                loreNeeded = 15;
                break;
            case SkillDifficulty.medium:
                loreNeeded = 30;
                break;
            case SkillDifficulty.hard:
                loreNeeded = 50;
                break;
            case SkillDifficulty.brutal:
                loreNeeded = 70;
                break;
        }

        if (characterStats.lore.GetValue() >= loreNeeded)
        {
            return true;
        }
        return false;

    }

    public int CheckLoreManaNeeded(SkillDifficulty diff)
    {
        // Mana cost is 10, 10, 15, 20 or 25 by difficulty, and 10 for any other value.
        int manaNeeded = 10;

        switch (diff)
        {
            case SkillDifficulty.veryEasy:
                manaNeeded = 10;
                break;
            case SkillDifficulty.easy:
                manaNeeded = 10;
                break;
            case SkillDifficulty.medium:
                manaNeeded = 15;
                break;
            case SkillDifficulty.hard:
                manaNeeded = 20;
                break;
            case SkillDifficulty.brutal:
                manaNeeded = 25;
                break;
        }

        return manaNeeded;
    }


    //BARTER SCALING
    //*************************************************************************************************
    public int CalculateBuyPrice(int buyValue, ItemInstance.BarterValue barterValue)
    {
        // Example: buyValue 40, Expensive, barter 10 gives 80 × 1.5 = 120, minus 10% of 40 = 116.
        // The discount is taken from the unscaled buyValue.
        float calculatedPrice = buyValue * 2; //instance item's cost is its cost to sell
        calculatedPrice = MultiplyByBarter(calculatedPrice, barterValue);

        float barterBonus = characterStats.barter.GetValue() / 100f;
        float priceAsPercent = buyValue * barterBonus;

        calculatedPrice -= priceAsPercent;

        //Maxes and mins for buying prices
        calculatedPrice = Mathf.Clamp(calculatedPrice, 1, 999);

        // Clamped to 1..999 and then rounded up.
        return Mathf.CeilToInt(calculatedPrice);

    }

    public int CalculateSellPrice(int buyValue, ItemInstance.BarterValue barterValue)
    {
        // Example: buyValue 40, normal barter value, barter 20 gives 20 × 1.2 = 24. The cap is
        // twice buyValue.
        float calculatedPrice = buyValue / 2f; //instance item's cost is its cost to sell
        calculatedPrice = MultiplyByBarter(calculatedPrice, barterValue);

        float barterBonus = characterStats.barter.GetValue() / 100f;
        barterBonus++; //always starts with a minimum barter - defined elsewhere

        calculatedPrice *= barterBonus;

        //Maxes and mins for selling prices
        int maxSellPrice = buyValue * 2;
        calculatedPrice = Mathf.Clamp(calculatedPrice, 1, maxSellPrice);

        return Mathf.CeilToInt(calculatedPrice);
    }

    public float MultiplyByBarter(float value, ItemInstance.BarterValue barterValue)
    {
        // Cheap multiplies by 0.75, Expensive by 1.5, and any other value is returned unchanged.
        if (barterValue == ItemInstance.BarterValue.Cheap)
        {
            value *= 0.75f;
        }
        else if (barterValue == ItemInstance.BarterValue.Expensive)
        {
            value *= 1.5f;
        }

        return value;
    }



    //DELUSIONS & GLIMMERS ****************************************************************************
   //**************************************************************************************************
    public void IncreaseGlimmers(int newGlimmers, bool popupStacks = true, bool hasAudio = true)
    {
        // Returns the glimmers still missing for the next delusion and refreshes the
        // totalGlimmersNeeded cache. It runs before the lifetime total grows, so the cost tier
        // comes from the earlier total.
        int fromGlimAsDelusion = CaluclateGlimmersNeeded();
        characterStats.totalGlimmersGained += newGlimmers;

        if(fromGlimAsDelusion < 1)
        {
            Debug.LogError("Glimmers Needed should always be 1 or more, but is " + fromGlimAsDelusion);
        }

        //HANDLE NO DELUSIONS GAINED
        if( newGlimmers < (fromGlimAsDelusion)) 
        {
            // A gain smaller than the remaining need is only added to the glimmer count, without
            // RefreshStats.
            characterStats.glimmers += newGlimmers;

            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemGlimmer", "NOTE_GLIMMER", popupStacks);

            if(hasAudio == true)
            {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.glimmerGet);
            }
            

            MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[GLIMMERS GAINED]: " + newGlimmers + " [CURRENT]: " + characterStats.glimmers + " [TOTAL]: " + characterStats.totalGlimmersGained + " [NEXT DEL]: " + fromGlimAsDelusion);
            return;
        }

        //HANDLE SPARE GLIMMERS RETURNED AS DELUSIONS
        int tempGlimmersTotal = characterStats.glimmers + newGlimmers;

        //SEE IF ANY DELUSION(S) ARE GAINED
        int newDelusions = Mathf.FloorToInt(tempGlimmersTotal / totalGlimmersNeeded);

        //ADD ANY NEW DELUSIONS
        characterStats.delusions += newDelusions;
        characterStats.totalDelusions += newDelusions;

        //ADD REMAINDER BACK TO GLIMMERS
        int glimmersLeft = tempGlimmersTotal - Mathf.FloorToInt(newDelusions * totalGlimmersNeeded);
        characterStats.glimmers = glimmersLeft;



        // Refreshes so the level-up buttons unlock; this also recomputes the cost cache with the
        // new lifetime total.
        RefreshStats();



        if (newDelusions > 0)
        {
            //IF ANY NEW DELUSIONS, FLASH WHITE SCREEN
            MonoSingleton<DelusionGUI>.Instance.FlashWhiteScreen();

            Sprite emblem = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemDelusion");
            string description = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_LEVEL_UP");

            if (hasAudio == true)
            {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.delusionGet);
            }
            
            MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[GLIMMERS GAINED]: " + newGlimmers + " [CURRENT]: " + characterStats.glimmers + " [TOTAL]: " + characterStats.totalGlimmersGained + " [NEXT DEL]: " + fromGlimAsDelusion);
            MonoSingleton<DelusionNote>.Instance.StartNewNote(emblem, description, popupStacks);
        }
        else
        {
            //ELSE JUST SHOW AS NORMAL NOTIFICATION
            Sprite emblem = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemGlimmer");
            string description = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_GLIMMER");

            if (hasAudio == true)
            {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.glimmerGet);
            }
            
            MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[GLIMMERS GAINED]: " + newGlimmers + " [CURRENT]: " + characterStats.glimmers + " [TOTAL]: " + characterStats.totalGlimmersGained + " [NEXT DEL]: " + fromGlimAsDelusion);
            MonoSingleton<DelusionNote>.Instance.StartNewNote(emblem, description, popupStacks);
        }
    }


    public int CaluclateGlimmersNeeded()
    {
        // Cost is the base plus 1 to 4, with each threshold passed only when the total is strictly
        // greater. With base 1, thresholds 10, 25, 50, 100 and a total of 30, the cost is 3;
        // holding 1 returns 2 and fills the bar to 0.333.
        totalGlimmersNeeded = baseGlimmersNeeded;

        int timer1 = delusionThresholds[0];
        int timer2 = delusionThresholds[1];
        int timer3 = delusionThresholds[2];
        int timer4 = delusionThresholds[3];

        if (characterStats.totalGlimmersGained > timer4)
        {
            totalGlimmersNeeded += 4;
        }
        else if (characterStats.totalGlimmersGained > timer3)
        {
            totalGlimmersNeeded += 3;
        }
        else if (characterStats.totalGlimmersGained > timer2)
        {
            totalGlimmersNeeded += 2;
        }
        else if (characterStats.totalGlimmersGained > timer1)
        {
            totalGlimmersNeeded++;
        }

        glimmersAsPercentage = (float)characterStats.glimmers / (float)totalGlimmersNeeded;

        int actualGlimmersNeeded = totalGlimmersNeeded - characterStats.glimmers;

        if(actualGlimmersNeeded < 0)
        {
            Debug.LogError("actualGlimmersNeeded is equal to " + actualGlimmersNeeded);
        }
        return actualGlimmersNeeded;
    }

    private void CheckSpareDelusions()
    {
        // Every 300 seconds, this reminds only while the game is RUNNING, delusions are above 0
        // and at least one core stat is below 10.
        if(MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING)
        {
            return;
        }

        if(characterStats.delusions <= 0)
        {
            return;
        }

        //DON'T NOTIFY IF MAXED OUT
       if(characterStats.might.GetValue(false) == 10 && characterStats.guile.GetValue(false) == 10 && 
            characterStats.wisdom.GetValue(false) == 10 && characterStats.persona.GetValue(false) == 10)
        {
            return;
        }

        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemDelusion", "NOTE_DELUSION_WAITING", false);
    }

    //OPTIONS
    public void RespecGlimmers()
    {
        characterStats.glimmers = characterStats.totalGlimmersGained;
        characterStats.glimmers = 0;
        characterStats.delusions = 0;

        // The lifetime counters are saved here because the replay below adds to them again.
        int totalGlimmers = characterStats.totalGlimmersGained, totalDelusions = characterStats.totalDelusions;
        // Replays all lifetime glimmers silently at the cost tier for that lifetime total: 30
        // glimmers at cost 3 give 10 delusions. The RefreshStats inside runs before the lines
        // below restore the counters and reset the core stats.
        IncreaseGlimmers(characterStats.totalGlimmersGained, false, false);
        characterStats.totalGlimmersGained = totalGlimmers;
        characterStats.totalDelusions = totalDelusions;
        characterStats.might.ResetStat();
        characterStats.guile.ResetStat();
        characterStats.wisdom.ResetStat();
        characterStats.persona.ResetStat();





    }

    //CHAR SHEET
    public void LevelUpMight()
    {
        LevelUpCoreStat(CoreStats.Might);
    }

    public void LevelUpGuile()
    {
        LevelUpCoreStat(CoreStats.Guile);
    }

    public void LevelUpWisdom()
    {
        LevelUpCoreStat(CoreStats.Wisdom);
    }

    public void LevelUpPersona()
    {
        LevelUpCoreStat(CoreStats.Persona);
    }


    private void LevelUpCoreStat(CoreStats statToIncrease)
    {
        
        // Refuses without a delusion. A stat already at 10 logs an error and keeps the delusion.
        if(characterStats.delusions < 1)
        {
            Debug.LogError("Trying to level up but Delusions are " + characterStats.delusions);
            return;
        }

        bool successfulLvlUp = false;

        switch (statToIncrease)
        {
            case CoreStats.Might:
                if(characterStats.might.GetValue(false) < 10)
                {
                    characterStats.might.IncreaseCoreStat();
                    successfulLvlUp = true;
                }
       
                break;
            case CoreStats.Guile:
                if (characterStats.guile.GetValue(false) < 10)
                {
                    characterStats.guile.IncreaseCoreStat();
                    successfulLvlUp = true;
                }

                break;
            case CoreStats.Wisdom:
                if (characterStats.wisdom.GetValue(false) < 10)
                {
                    characterStats.wisdom.IncreaseCoreStat();
                    successfulLvlUp = true;
                }

                break;
            case CoreStats.Persona:
                if (characterStats.persona.GetValue(false) < 10)
                {
                    characterStats.persona.IncreaseCoreStat();
                    successfulLvlUp = true;
                }

                break;
            default:
                successfulLvlUp = false;
                break;
        }

        if(successfulLvlUp == true)
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("Stat levelled up: " + statToIncrease.ToString());

            // One delusion is spent per successful level.
            characterStats.delusions--;
            
            if(MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Fatigue") == true)
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("debuffFatigue", "NOTE_FATIGUE_LEVEL", false);
            }

            characterStats.totalAttributePoints++;

            // The first achievement fires on every level-up, and the second from the 20th
            // attribute point onward.
            MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("31_DELUSION_1", "DelusionAchievement1");

            if (characterStats.totalAttributePoints > 19)
            {
                MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("32_DELUSION_2", "DelusionAchievement2");
            }
            

            RefreshStats();
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.delusionGet);
        }
        else
        {
            Debug.LogError("Failed to level up " + statToIncrease);
        }

    }






}

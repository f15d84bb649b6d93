using System.Collections.Generic;
using UnityEngine;
using XNode;

/// <summary>
/// ScriptableObject asset holding one character's persistent data; ResetStats puts every field back
/// to new-game values.
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "CharacterStats", menuName = "CharacterDataObjs/New CharacterStats", order = 3)]
public class CharacterStats : ScriptableObject {
    public CharBackstoryStat charStoryYouth;
    public CharBackstoryStat charStoryCareer;
    public CharBackstoryStat charStoryDownfall;
    [Header("World State")]
    public CharWorldState charWorldState;
    [Header("Days Played")]
    public int daysPlayed;
    [Header("Difficulty Mode")]
    public bool charHardMode;
    [Header("Alchemy Combos")]
    public List<AlchemyCombo> alchemyIngredientComboList;
    [Header("Important Lists")]
    public List<string> booksReadList;
    public List<string> mapMarkersList;
    public List<string> factionList;
    public List<string> otherStatsList;
    public string lastSavePoint;

    [Header("Player Status")]
    public float currentHealth; //note this is a "live" value and should NOT be referenced elsewhere.  Instead, grab updated stat.
    public float currentMana; //note this is a "live" value and should NOT be referenced elsewhere.  Instead, grab updated stat.
    public float currentStamina; //note this is a "live" value and should NOT be referenced elsewhere.  Instead, grab updated stat.
    public float staminaThreshold;
    /// <summary>
    /// Buffs in this list are kept with the asset; ClearBuffs moves them all into buffsToReload
    /// rather than discarding them.
    /// </summary>
    public List<Buff> allBuffs; //this allows us to save our player level/stats to disk
    public List<Buff> buffsToReload; //this is used to store buffs removed on scene reload.
    public List<string> simpleBuffs;

    [Header("Core Stats")]
    public int coin;
    public int picks;
    public int maxPicks;
    public int glimmers;
    public int delusions;
    public int totalDelusions;
    public int totalGlimmersGained;
    public int totalAttributePoints;
    public StatCore might; //this sets our default value
    public StatCore guile; //this sets our default value
    public StatCore wisdom; //this sets our default value
    public StatCore persona; //this sets our default value
    public Stat armour; //this sets our default value
    public Stat weapon1Damage; //this sets our default value
    public Stat weapon2Damage; //this sets our default value
    public QuickSlot itemQuickSlot;
    public QuickSlot spellQuickSlot;
    public WeaponSlot weaponSlot;

    [Header("Stats")]
    public Stat maxHealth; //this sets our default value
    public Stat maxMana; //this sets our default value
    public Stat maxStamina; //this sets our default value
    public Stat regen; //this sets our default value

    [Header("Active Stats")]
    public Stat damage; //this sets our default value
    public Stat lockpick; //this sets our default value
    public Stat charm; //this sets our default value
    public Stat lore; //this sets our default value

    [Header("Passive Stats")]
    public Stat defence; //this sets our default value
    public Stat agility; //this sets our default value
    public Stat casting; //this sets our default value
    public Stat barter; //this sets our default value

    /// <summary>
    /// Rebuilt by ResetStats from the stat fields it creates; the four StatCore values are not in
    /// it.
    /// </summary>
    public List<Stat> allStatsList;

    [Header("Other Checks")]
    public bool playerHasInvJournal;
    public int timesDied;

    /// <summary>
    /// Points allStatsList at the current stat fields again; after a load the list holds copies.
    /// </summary>
    public void RebuildStatList()
    {
        allStatsList = new List<Stat> { armour, weapon1Damage, weapon2Damage, maxHealth, maxMana, maxStamina, agility, regen, casting, damage, defence, lockpick, charm, lore, barter };
    }

    /// <summary>
    /// Appends to buffsToReload without clearing it first, so calling this twice in a row
    /// duplicates nothing only because allBuffs is already empty the second time.
    /// </summary>
    public void ClearBuffs()
    {
        buffsToReload.AddRange(allBuffs);
        allBuffs.Clear();
    }

    //reset stats to base level, used for new games
    public void ResetStats()
    {
        Debug.LogWarning("Resetting Stats");
        charStoryYouth = CharBackstoryStat.None;
        charStoryCareer = CharBackstoryStat.None;
        charStoryDownfall = CharBackstoryStat.None;

        charWorldState = CharWorldState.NewGame;
        charHardMode = false;

        daysPlayed = 0;

        alchemyIngredientComboList.Clear();
        allBuffs.Clear();
        buffsToReload.Clear();
        simpleBuffs.Clear();
        booksReadList.Clear();
        mapMarkersList.Clear();
        factionList.Clear();
        otherStatsList.Clear();
        lastSavePoint = "";

        coin = 0;
        maxPicks = 0;
        totalAttributePoints = 0;
        glimmers = 0;
        delusions = 0;
        picks = 0;
        totalDelusions = 0;
        totalGlimmersGained = 0;
        playerHasInvJournal = false;
        timesDied = 0;

        // Core stats start at 1 for a new game.
        might = new StatCore(1);
        guile = new StatCore(1);
        wisdom = new StatCore(1);
        persona = new StatCore(1);

        // Gear stats start at zero and get their value from equipped items.
        armour = new Stat(0, Stat.ParentCoreStat.Strength, 0);
        weapon1Damage = new Stat(0, Stat.ParentCoreStat.Strength, 0);
        weapon2Damage = new Stat(0, Stat.ParentCoreStat.Strength, 0);

        // Max pools start at base 90 with the third argument 11 and the regen and skill stats at
        // base 0 with 5, each tied to the named core stat.
        maxHealth = new Stat(90, Stat.ParentCoreStat.Strength, 11);
        maxMana = new Stat(90, Stat.ParentCoreStat.Wisdom, 11);
        maxStamina = new Stat(90, Stat.ParentCoreStat.Guile, 11);
        regen = new Stat(0, Stat.ParentCoreStat.Persona, 5);
        agility = new Stat(0, Stat.ParentCoreStat.Guile, 5);
        casting = new Stat(0, Stat.ParentCoreStat.Wisdom, 5);
        barter = new Stat(0, Stat.ParentCoreStat.Persona, 5);
        defence = new Stat(0, Stat.ParentCoreStat.Strength, 5);
        damage = new Stat(0, Stat.ParentCoreStat.Strength, 5);
        lockpick = new Stat(0, Stat.ParentCoreStat.Guile, 5);
        charm = new Stat(0, Stat.ParentCoreStat.Persona, 5);
        lore = new Stat(0, Stat.ParentCoreStat.Wisdom, 5);


        // Current pools and the stamina threshold are filled from the freshly built max stats, so
        // this must come after those are created.
        currentHealth = maxHealth.GetValue();
        currentMana = maxMana.GetValue();
        currentStamina = maxStamina.GetValue();
        staminaThreshold = maxStamina.GetValue();
        // Recreated rather than cleared because the stats above are new objects; the old list
        // would still hold the replaced ones.
        allStatsList = new List<Stat> { armour, weapon1Damage, weapon2Damage, maxHealth, maxMana, maxStamina, agility, regen, casting, damage, defence, lockpick, charm, lore, barter };
    }
}

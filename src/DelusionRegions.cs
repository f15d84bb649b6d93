/*
 * Tracks which master region and sub-region the player is in, handles map landmark flags, and
 * answers faction reputation questions. Region triggers push and pop entries on two lists, and
 * Update resolves them every frame: the most recently added entry wins, an empty master list means
 * None, and an empty sub list means defaultSubRegion. Each accepted change turns the old region's
 * DeathRespawnPoint arrays off and the new ones on, then raises events, stores a fact and saves.
 * Init must run before FillSpawnInfo or any region change, because it allocates the per-region
 * spawn arrays. Faction values live in DelusionStats and save facts; here they are mapped to seven
 * reputation tiers, text keys and hostility checks.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;

using XNode;

public class DelusionRegions : MonoSingleton<DelusionRegions>
{
    [Header("Current Regions")]
    public DreadMasterRegions currentMasterRegion;
    public DreadSubRegions currentSubRegion;

    [Header("Default Regions")]
    public DreadMasterRegions defaultMasterRegion;
    public DreadSubRegions defaultSubRegion;
    /// <summary>
    /// These act as stacks: duplicates are allowed, and the last element is the one UpdateRegions
    /// applies. Overlapping triggers therefore resolve to whichever was entered most recently.
    /// </summary>
    List<DreadMasterRegions> currentlyActiveMasterRegions = new List<DreadMasterRegions>();
    List<DreadSubRegions> currentlyActiveSubRegions = new List<DreadSubRegions>();
    /// <summary>
    /// Set by ResetRegions so the next master change is accepted even if it names the current
    /// region. AnyRegionChange clears it.
    /// </summary>
    bool gameJustLoaded = false;
    public bool playerInSubRegion = false;
    [Header("Maps")]
    public bool playerNearMapLandmark = false;
    public bool mapIsLandmark = false;
    public string currentMapLandmark;
    public DreadMasterRegions lastRegionSteppedOn;
    public event Action OnAnyRegionChange;
    public event Action JustBeforeMstrRegionChange;
    public event Action OnMasterRegionChange;
    public event Action OnSubRegionChange;
    [Header("Factions")]
    public int maxReputation = 20;
    /// <summary>
    /// Both arrays are sized by how many values the enum has, and indexed by casting a region to
    /// int. This only lines up if the enum values run 0..n-1.
    /// </summary>
    DeathRespawnPoint[][] regionSpawns; // All regions' respawn points.
    DeathRespawnPoint[][] subRegionSpawns; // All sub regions' respawn points.
    public override void Init()
    {
        base.Init();
        regionSpawns = new DeathRespawnPoint[Enum.GetValues(typeof(DreadMasterRegions)).Length][];
        subRegionSpawns = new DeathRespawnPoint[Enum.GetValues(typeof(DreadSubRegions)).Length][];
        // Every slot gets an empty array, so SetSpawnPoints can loop over a region that never
        // received FillSpawnInfo without hitting null.
        InitSpawnArray(regionSpawns);
        InitSpawnArray(subRegionSpawns);
    }
    /// <summary>
    /// Clears the current regions and the stacks, but leaves spawn points as they are. Because
    /// gameJustLoaded is set, the next Update applies whatever is registered, even a region equal
    /// to the current one.
    /// </summary>
    public void ResetRegions()
    {
        gameJustLoaded = true;
        currentMasterRegion = DreadMasterRegions.None;
        currentSubRegion = DreadSubRegions.None;
        lastRegionSteppedOn = DreadMasterRegions.None;
        currentlyActiveMasterRegions.Clear();
        currentlyActiveSubRegions.Clear();
        currentMapLandmark = "";
    }
    internal void OnTeleport()
    {

    }
    public void Update()
    {
        UpdateRegions();
    }
    /// <summary>
    /// When true, region changes skip the Save and Load calls. The LastSavedMasterRegion fact is
    /// still written.
    /// </summary>
    bool disableSaving = false;
    public void DisableSaving(bool value)
    {
        disableSaving = value;
    }
    /// <summary>
    /// Replaces the whole array for that region index; myIndex must be within the matching enum's
    /// range. Points of the region the player is in now (the master region with no sub-region, or
    /// the sub-region) come on at once.
    /// </summary>
    public void FillSpawnInfo(DeathRespawnPoint[] pts, bool isMaster, int myIndex)
    {
        if (isMaster)
        {
            regionSpawns[myIndex] = pts;
        }
        else
        {
            subRegionSpawns[myIndex] = pts;
        }
        // For example, with master 3 and sub None, filling master 3 turns its points on at once.
        // With sub 2 active, filling master 3 does not, but filling sub 2 does.
        if (isMaster ? myIndex == (int)currentMasterRegion && currentSubRegion == DreadSubRegions.None : myIndex == (int)currentSubRegion)
        {
            SetSpawnPoints(pts, true);
        }
    }
    /// <summary>
    /// Returns true when the region differs, or when the same region arrives just after
    /// ResetRegions.
    /// </summary>
    public bool CheckMasterRegion(DreadMasterRegions newRegion)
    {
        if (newRegion == currentMasterRegion && !gameJustLoaded)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Does not check for duplicates and always returns true. The change itself happens on the next
    /// Update.
    /// </summary>
    public bool RegisterMasterRegion(DreadMasterRegions newRegion)
    {
        currentlyActiveMasterRegions.Add(newRegion);
        return true;
    }
    /// <summary>
    /// List.Remove takes out only the first matching entry, so a region registered twice stays
    /// active until it is unregistered twice.
    /// </summary>
    public void UnregisterMasterRegion(DreadMasterRegions newRegion)
    {
        if (currentlyActiveMasterRegions.Contains(newRegion))
        {
            currentlyActiveMasterRegions.Remove(newRegion);
        }
    }
    /// <summary>
    /// Example: with master stack [A, B], B becomes current. Once both are unregistered, the region
    /// falls back to None, and only when it is not already None.
    /// </summary>
    void UpdateRegions()
    {
        if (currentlyActiveMasterRegions.Count > 0)
        {
            DefineMasterRegionFromList();
        }
        else if (currentMasterRegion != DreadMasterRegions.None)
        {
            ChangeMasterRegionLogic(DreadMasterRegions.None);
        }
        // Unlike the master region, an empty sub stack falls back to defaultSubRegion rather than
        // None.
        int currentSubRegions = currentlyActiveSubRegions.Count;
        if (currentSubRegions < 1)
        {
            SetSubRegion(defaultSubRegion);
        }
        else
        {
            SetSubRegion(currentlyActiveSubRegions[currentSubRegions - 1]);
        }
    }
    /// <summary>
    /// Repeats the caller's count check, so it is also harmless when called with an empty stack.
    /// </summary>
    void DefineMasterRegionFromList()
    {
        int currentMstr = currentlyActiveMasterRegions.Count;
        if (currentMstr < 1)
        {
            return;
        }
        ChangeMasterRegionLogic(currentlyActiveMasterRegions[currentMstr - 1]);
    }
    void ChangeMasterRegionLogic(DreadMasterRegions newRegion)
    {
        if (!CheckMasterRegion(newRegion))
        {
            return;
        }
        // log
        DelusionNote.Instance.DebugAndConsole($"Changing Master Region: ({currentlyActiveMasterRegions.Count}) {string.Join(", ", currentlyActiveMasterRegions)} | {currentMasterRegion} -> {newRegion}");
        // change data
        SetSpawnPoints(regionSpawns[(int)currentMasterRegion], false);
        SetSpawnPoints(regionSpawns[(int)newRegion], true);
        currentMasterRegion = newRegion;
        // set last region
        if(newRegion != DreadMasterRegions.None)
        {
            lastRegionSteppedOn = newRegion;
        }

        // trigger event
        MasterRegionChange();
        // trigger any event
        AnyRegionChange();
    }
    /// <summary>
    /// Removes one occurrence; a region that is not in the list is ignored. The switch back takes
    /// effect on the next Update.
    /// </summary>
    public void LeaveSubRegion(DreadSubRegions oldRegion)
    {
        currentlyActiveSubRegions.Remove(oldRegion);
    }
    /// <summary>
    /// Only pushes the region; SetSubRegion applies it during the next UpdateRegions.
    /// </summary>
    public void ChangeSubRegion(DreadSubRegions newRegion)
    {
        currentlyActiveSubRegions.Add(newRegion);
    }
    /// <summary>
    /// Example: leaving sub A for None turns A's points off and the current master's points back
    /// on. Entering sub A from None turns off only the points stored at the None index, so the
    /// master's points stay on.
    /// </summary>
    void SetSubRegion(DreadSubRegions newRegion)
    {
        if (currentSubRegion == newRegion)
        {
            return;
        }
        // log
        DelusionNote.Instance.DebugAndConsole($"Changing Subregion: ({currentlyActiveSubRegions.Count}) {string.Join(", ", currentlyActiveSubRegions)} | {currentSubRegion} -> {newRegion}");
        // change data
        SetSpawnPoints(subRegionSpawns[(int)currentSubRegion], false);
        if (newRegion == DreadSubRegions.None)
        {
            SetSpawnPoints(regionSpawns[(int)currentMasterRegion], true);
        }
        else
        {
            SetSpawnPoints(subRegionSpawns[(int)newRegion], true);
        }
        currentSubRegion = newRegion;

        // trigger event
        SubRegionChange();
        // trigger any event
        AnyRegionChange();
    }
    /// <summary>
    /// Both change paths end here, which is what clears the just-loaded state after the first
    /// applied change.
    /// </summary>
    void AnyRegionChange()
    {
        gameJustLoaded = false;
        if (OnAnyRegionChange != null)
        {
            OnAnyRegionChange();
        }
    }
    /// <summary>
    /// Lets outside code notify listeners without changing any region or clearing gameJustLoaded.
    /// </summary>
    public void TriggerRegionEvent()
    {
        if (OnAnyRegionChange != null)
        {
            OnAnyRegionChange();
        }
    }
    /// <summary>
    /// Order: the pre-change event runs first, then the fact stores currentMasterRegion, which is
    /// already the new region. The save follows, and OnMasterRegionChange runs last.
    /// </summary>
    void MasterRegionChange()
    {
        if (JustBeforeMstrRegionChange != null)
        {
            JustBeforeMstrRegionChange();
        }
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("LastSavedMasterRegion", (int)MonoSingleton<DelusionRegions>.Instance.currentMasterRegion);
        if (!disableSaving)
        {
            MonoSingleton<DelusionSave>.Instance.Save();
        }
        if (OnMasterRegionChange != null)
        {
            OnMasterRegionChange();
        }
    }
    /// <summary>
    /// Listeners run between Save and Load. Anything they change before the Load call is covered by
    /// the preceding Save.
    /// </summary>
    void SubRegionChange()
    {
        if (currentSubRegion != DreadSubRegions.None)
        {
            playerInSubRegion = true;
        }
        else
        {
            playerInSubRegion = false;
        }
        if (!disableSaving)
        {
            MonoSingleton<DelusionSave>.Instance.Save();
        }
        if (OnSubRegionChange != null)
        {
            OnSubRegionChange();
        }
        if (!disableSaving)
        {
            MonoSingleton<DelusionSave>.Instance.Load();
        }
    }
    /// <summary>
    /// Throws if the array is null, so FillSpawnInfo must never be given null.
    /// </summary>
    void SetSpawnPoints(DeathRespawnPoint[] deathSpawnPoints, bool isActive)
    {
        foreach (DeathRespawnPoint pt in deathSpawnPoints)
        {
            pt.ActivatePoint(isActive);
        }
    }
    void InitSpawnArray(DeathRespawnPoint[][] d)
    {
        for (int i = 0; i < d.Length; i++)
        {
            d[i] = new DeathRespawnPoint[0];
        }
    }
    /// <summary>
    /// Overwrites any landmark already entered; there is no nesting.
    /// </summary>
    public void EnterMapLandmark(string landmarkName, bool isLandmark)
    {
        Debug.Log("Entering Landmark.");
        playerNearMapLandmark = true;
        currentMapLandmark = landmarkName;
        mapIsLandmark = isLandmark;
    }
    /// <summary>
    /// The flags are cleared even when the name does not match; only the stored name is kept in
    /// that case.
    /// </summary>
    public void ExitMapLandmark(string landmarkName)
    {

        if (currentMapLandmark == landmarkName)
        {
            currentMapLandmark = "";
        }
        else
        {
            Debug.LogError("Exiting landmark but does not match current landmark.");
        }
        playerNearMapLandmark = false;
        mapIsLandmark = false;
    }

    public void ChangeFactionAllegiance(Factions factionToChange, int changeAmount)
    {
        Debug.Log($"[FACTION] {factionToChange} by {changeAmount}");
        MonoSingleton<DelusionStats>.Instance.ChangeFactionAllegiance(factionToChange, changeAmount);
    }
    public FactionReputations CheckFactionReputation(Factions faction)
    {
        int repAmt = MonoSingleton<DelusionStats>.Instance.CheckFactionRepAsInt(faction);
        return CheckReputationAmt(repAmt);
    }
    /// <summary>
    /// Looks the faction up by its enum name. The result comes from DelusionStats' altered check,
    /// not from the Factions enum.
    /// </summary>
    public bool CheckFactionExists(Factions faction)
    {
        string getFaction = faction.ToString();
        return MonoSingleton<DelusionStats>.Instance.CheckFactionAltered(getFaction);
    }
    public string GetFactionRepAsString(Factions faction)
    {
        FactionReputations rept = CheckFactionReputation(faction);
        return GetReputationString(rept);
    }
    public string GetFactionNameAsString(Factions faction)
    {
        return MonoSingleton<DelusionTextFiles>.Instance.GetText(GetFactionString(faction, false, false));
    }
    /// <summary>
    /// The fact key is "Faction" followed by the enum name; GetFactionFact reads the same key.
    /// </summary>
    public void SetFactionFact(Factions faction, int value)
    {
        string factionName = "Faction" + faction.ToString();
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factionName, value);
    }
    public int GetFactionFact(Factions faction)
    {
        string factionName = "Faction" + faction.ToString();
        // Returns whatever GetFact writes to the out value; any success result it has is ignored.
        int gotten;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factionName, out gotten);
        return gotten;
    }

    /// <summary>
    /// With maxReputation 20, an input of 35 becomes 20 and -50 becomes -20.
    /// </summary>
    public int ClampReputation(int amount)
    {
        amount = Mathf.Clamp(amount, -maxReputation, maxReputation);
        return amount;
    }
    /// <summary>
    /// Cut points use integer division. With maxReputation 20 they are 5, 10 and 15: 15+ Loved,
    /// 10..14 Friendly, 5..9 Accepted, -4..4 Neutral, -9..-5 Disliked, -14..-10 Enemy, -15 or less
    /// Hated. Positive bounds are inclusive, negative ones exclusive.
    /// </summary>
    FactionReputations CheckReputationAmt(int amount)
    {
        FactionReputations rt = FactionReputations.Neutral;
        int quarter = maxReputation / 4;
        int lowAccDivide = quarter;
        int midAccDivide = (maxReputation / 2);
        int hiAccDivide = maxReputation - quarter;
        if (amount >= hiAccDivide)
        {
            rt = FactionReputations.Loved;
        }
        else if (amount >= midAccDivide)
        {
            rt = FactionReputations.Friendly;
        }
        else if (amount >= lowAccDivide)
        {
            rt = FactionReputations.Accepted;
        }
        else if (amount > -lowAccDivide)
        {
            rt = FactionReputations.Neutral;
        }
        else if (amount > -midAccDivide)
        {
            rt = FactionReputations.Disliked;
        }
        else if (amount > -hiAccDivide)
        {
            rt = FactionReputations.Enemy;
        }
        else
        {
            rt = FactionReputations.Hated;
        }
        return rt;
    }
    /// <summary>
    /// Returns true whenever the tier changes. Only a rise, such as 9 to 10 (Accepted to Friendly),
    /// shows a note with the faction name, a text line and the new tier. A fall returns before any
    /// note is built.
    /// </summary>
    bool CheckIfReputationChanged(Factions faction, int oldAmount, int newAmount)
    {
        FactionReputations oldRep = CheckReputationAmt(oldAmount);
        FactionReputations newRep = CheckReputationAmt(newAmount);
        Debug.Log($"[FACTION-REP] - old amt: {oldAmount} new amt: {newAmount}");
        if (oldRep == newRep)
        {
            return false;
        }
        else if(oldAmount > newAmount)
        {
            Debug.Log($"[FACTION-REP] - negative change");
            return true;
        }
        else
        {
            Debug.Log($"[FACTION-REP] - positive change");
        }
        string withFactionName = MonoSingleton<DelusionTextFiles>.Instance.GetText(GetFactionString(faction, false, false));
        string andWithin = $" {MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_FACTION_CHANGE1")} ";
        string newGetRep = GetReputationString(newRep);
        string createFullMessage = withFactionName + andWithin + newGetRep;

        Sprite imageMessage = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(GetFactionString(faction, true, false));
        MonoSingleton<DelusionNote>.Instance.StartNewNote(imageMessage, createFullMessage, true);
        return true;
    }
    /// <summary>
    /// The new amount is stored as a fact whether or not the tier changed.
    /// </summary>
    public void OnFactionChanged(Factions faction, int oldAmount, int newAmount)
    {
        CheckIfReputationChanged(faction, oldAmount, newAmount);
        SetFactionFact(faction, newAmount);
        MonoSingleton<DelusionNote>.Instance.ConsoleLine(faction.ToString() + " has changed rep to: " + newAmount);
    }
    /// <summary>
    /// isSprite takes precedence over isContextInfo. Unlisted factions, such as Player, get all
    /// three defaults. Emberian and DeathGod keep the default sprite key.
    /// </summary>
    public string GetFactionString(Factions faction, bool isSprite, bool isContextInfo = false)
    {
        // default compare case per faction
        string defaultComparison = "FactionCup";
        string getFullName = "FACTION_NAME_GOBLINS";
        string getContextInfo = "FACTION_INFO_UNION";

        switch (faction)
        {
            case Factions.Union: defaultComparison = "FactionUnion"; getFullName = "FACTION_NAME_UNION"; getContextInfo = "FACTION_INFO_UNION"; break;
            case Factions.Outlaw: defaultComparison = "FactionHallow"; getFullName = "FACTION_NAME_OUTLAW"; getContextInfo = "FACTION_INFO_OUTLAW"; break;
            case Factions.Wikkan: defaultComparison = "FactionCult"; getFullName = "FACTION_NAME_WIKKAN"; getContextInfo = "FACTION_INFO_WIKKAN"; break;
            case Factions.DarkStar: defaultComparison = "FactionDarkStar"; getFullName = "FACTION_NAME_DARKSTAR"; getContextInfo = "FACTION_INFO_DARKSTAR"; break;
            case Factions.EndlessRoyal: defaultComparison = "FactionEndless"; getFullName = "FACTION_NAME_ENDLESS1"; getContextInfo = "FACTION_INFO_ENDLESS1"; break;
            case Factions.EndlessCadaver: defaultComparison = "FactionEndless"; getFullName = "FACTION_NAME_ENDLESS2"; getContextInfo = "FACTION_INFO_ENDLESS2"; break;
            case Factions.ClockworkLoyal: defaultComparison = "FactionClockwork"; getFullName = "FACTION_NAME_CWK1"; getContextInfo = "FACTION_INFO_CWK1"; break;
            case Factions.ClockworkRebel: defaultComparison = "FactionClockwork"; getFullName = "FACTION_NAME_CWK2"; getContextInfo = "FACTION_INFO_CWK2"; break;
            case Factions.Emberian: getFullName = "FACTION_NAME_EMBERIAN"; getContextInfo = "FACTION_INFO_EMBERIAN"; break;
            case Factions.DeathGod: getFullName = "FACTION_NAME_DEATHGOD"; getContextInfo = "FACTION_INFO_DEATHGOD"; break;
            case Factions.Goblin: defaultComparison = "FactionMushroom"; getFullName = "FACTION_NAME_GOBLINS"; getContextInfo = "FACTION_INFO_GOBLINS"; break;
            case Factions.Undead: defaultComparison = "FactionEndless"; getFullName = "FACTION_NAME_UNDEAD"; getContextInfo = "FACTION_INFO_UNDEAD"; break;
            case Factions.Machine: defaultComparison = "FactionClockwork"; getFullName = "FACTION_NAME_MACHINES"; getContextInfo = "FACTION_INFO_MACHINES"; break;
            case Factions.Crystal: defaultComparison = "FactionEndless"; getFullName = "FACTION_NAME_CRYSTAL"; getContextInfo = "FACTION_INFO_CRYSTAL"; break;
            case Factions.RottenOnions: defaultComparison = "FactionHallow"; getFullName = "FACTION_NAME_ONIONS"; getContextInfo = "FACTION_INFO_ONIONS"; break;
        }

        if (isSprite)
        {
            return defaultComparison;
        }
        if (isContextInfo)
        {
            return getContextInfo;
        }
        return getFullName;
    }
    /// <summary>
    /// Any unlisted value falls back to the neutral key before lookup. The key is translated
    /// through DelusionTextFiles.
    /// </summary>
    public string GetReputationString(FactionReputations rep)
    {
        string str = "FACTON_NEUTRAL";
        switch (rep)
        {
            case FactionReputations.Neutral: str = "FACTON_NEUTRAL"; break;
            case FactionReputations.Hated: str = "FACTION_HATED"; break;
            case FactionReputations.Enemy: str = "FACTION_ENEMY"; break;
            case FactionReputations.Disliked: str = "FACTON_DISLIKED"; break;
            case FactionReputations.Accepted: str = "FACTON_ACCEPTED"; break;
            case FactionReputations.Friendly: str = "FACTON_FRIENDLY"; break;
            case FactionReputations.Loved: str = "FACTON_LOVED"; break;
        }
        str = MonoSingleton<DelusionTextFiles>.Instance.GetText(str);
        return str;
    }
    /// <summary>
    /// Checks run in priority order: disguise, then friendly tier, then enemy tier, then default.
    /// For example, a Goblin at Neutral rep with no mask buff falls through to the default and is
    /// hostile.
    /// </summary>
    public bool CheckHostileToPlayer(Factions faction)
    {
        if (PlayerIsDisguisedAsFaction(faction))
        {
            return false;
        }
        else if (CheckPlayerIsFriend(faction))
        {
            return false;
        }
        else if (CheckPlayerIsEnemy(faction))
        {
            return true;
        }
        else if (isHostileToPlayerByDefault(faction))
        {
            return true;
        }
        return false;
    }
    public bool CheckPlayerIsEnemy(Factions faction)
    {
        FactionReputations rept = CheckFactionReputation(faction);
        if (rept == FactionReputations.Hated || rept == FactionReputations.Enemy)
        {
            return true;
        }
        return false;
    }
    public bool CheckPlayerIsFriend(Factions faction)
    {
        FactionReputations rept = CheckFactionReputation(faction);
        if (rept == FactionReputations.Friendly || rept == FactionReputations.Loved)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// All factions start hostile except the four listed here.
    /// </summary>
    public bool isHostileToPlayerByDefault(Factions faction)
    {
        bool setBool = true;
        switch (faction)
        {
            case Factions.Player: setBool = false; break;
            case Factions.Union: setBool = false; break;
            case Factions.EndlessRoyal: setBool = false; break;
            case Factions.ClockworkLoyal: setBool = false; break;
        }
        return setBool;
    }
    /// <summary>
    /// Only Wikkan, Goblin and Undead can be disguised against, each by one item buff; every other
    /// faction returns false.
    /// </summary>
    public bool PlayerIsDisguisedAsFaction(Factions faction)
    {
        bool setBool = false;
        switch (faction)
        {
            case Factions.Wikkan: return ItemBuffCheck("cultistHood");
            case Factions.Goblin: return ItemBuffCheck("goblinMask");
            case Factions.Undead: return ItemBuffCheck("crusadeHelm");
        }
        return setBool;
    }
    bool ItemBuffCheck(string itemToCheck)
    {
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs(itemToCheck))
        {
            return true;
        }
        return false;
    }
}

/*
 * Keeps one house's persistent state in a PlayerHouseData record and pushes it out to up to four
 * PlayerHouseSection objects, one per room. Buying, owning the deed item, room state changes and
 * theme changes write to houseSaveData and set isChangedFromDefault. A room advances from unbuilt
 * to constructing to unfurnished to furnished through UpgradeHouseSection. ChangeHouseState stores
 * the new state and reapplies every room's visuals. RefreshHouseObjects and
 * ChangeHouseFurnishState raise PlayerHouseChange so that sections redraw. Through ISaveable the
 * record is saved only once it differs from default, and restoring a changed record reapplies the
 * rooms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[RequireComponent(typeof(SaveableObject))]
public class PlayerHouse : MonoBehaviour, ISaveable
{
    /// <summary>
    /// The whole house's persistent record; every section takes its state from here, and
    /// RestoreState can replace this instance outright.
    /// </summary>
    public PlayerHouseData houseSaveData;
    public string houseID;
    public string houseTitleRef;
    public string houseDeedID;

    public int refurbishCost = 30;
    /// <summary>
    /// Deducted by BuyHouse when the player has enough coin.
    /// </summary>
    public int buyCost = 500;

    public bool canBeFurnished = true;

    [Header("Upgrade Costs")]
    public List<PlayerHouseUpgradeMats> upgradeData;

    public PlayerHouseSection main;
    public PlayerHouseSection library;
    public PlayerHouseSection workshop;
    public PlayerHouseSection garden;
    public bool currentlyRefurnishing;
    public bool bypassFurnitureUnlockFacts;

    /// <summary>
    /// Raised after the sections are reapplied or the theme changes; PlayerHouseSection instances
    /// subscribe so they can redraw themselves.
    /// </summary>
    public event Action PlayerHouseChange;

    void Start()
    {
        if (string.IsNullOrEmpty(houseID))
        {
            Debug.LogError("PlayerHouse is missing its houseID!");
        }
        else
        {
            // The database lookup is keyed by houseID, so it is skipped when houseID is missing.
            RefreshUpgradeData(true);
        }
        if (string.IsNullOrEmpty(houseTitleRef))
        {
            Debug.LogError("PlayerHouse is missing its houseTitleRef!");
        }
    }
    void OnEnable()
    {
        // Reapplies the stored states on every enable with isChanged false, so a plain redraw does
        // not mark the record for saving; afterwards region changes trigger the same redraw.
        RefreshHouseObjects(false);
        MonoSingleton<DelusionRegions>.instance.OnAnyRegionChange += RefreshHouseFromRegion;
    }

    void OnDisable()
    {
        // The region singleton can already be gone when this component is disabled during
        // teardown, so unsubscribing is guarded.
        if (MonoSingleton<DelusionRegions>.instance != null)
        {
            MonoSingleton<DelusionRegions>.instance.OnAnyRegionChange -= RefreshHouseFromRegion;
        }
    }

    /// <summary>
    /// With alwaysRefresh true the list is always reloaded; otherwise it is reloaded only when it
    /// is null or empty, so a populated list is kept as it is.
    /// </summary>
    public void RefreshUpgradeData(bool alwaysRefresh)
    {
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("TrohpyTest1", true);

        if (alwaysRefresh)
        {
            upgradeData = MonoSingleton<DelusionItemDatabase>.Instance.GetPlayerHouseUpgrades(houseID);
            return;
        }

        if (upgradeData == null)
        {
            upgradeData = MonoSingleton<DelusionItemDatabase>.Instance.GetPlayerHouseUpgrades(houseID);
            return;
        }
        if (upgradeData.Count < 1)
        {
            upgradeData = MonoSingleton<DelusionItemDatabase>.Instance.GetPlayerHouseUpgrades(houseID);
        }
    }

    public bool CheckEnoughToBuy()
    {
        return MonoSingleton<DelusionStats>.Instance.CheckEnoughCoin(buyCost);
    }

    /// <summary>
    /// Does nothing when the house is already bought or coin is short, and reports no error in
    /// either case. On success it deducts buyCost and flags the record for saving, but it does not
    /// raise PlayerHouseChange.
    /// </summary>
    public void BuyHouse()
    {
        if (houseSaveData.isBought)
        {
            return;
        }

        if (CheckEnoughToBuy())
        {
            MonoSingleton<DelusionStats>.Instance.ReduceCoin(buyCost, true);
            houseSaveData.isBought = true;
            houseSaveData.isChangedFromDefault = true;
        }
    }

    /// <summary>
    /// Holding the deed item in any rarity counts as ownership and is written into the record, so
    /// later calls return true even after the deed leaves the inventory.
    /// </summary>
    public bool CheckHouseOwned()
    {
        if (houseSaveData.isBought)
        {
            return true;
        }

        if (MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(houseDeedID) != null)
        {
            houseSaveData.isBought = true;
            houseSaveData.isChangedFromDefault = true;
            return true;
        }
        
        return false;
    }

    public void ActivateHouseUI()
    {
        MonoSingleton<DelusionGUI>.Instance.ActivatePlayerHousePanel(this);
    }

    /// <summary>
    /// Only charges the next upgrade's costs; the state change is a separate UpgradeHouseSection
    /// call.
    /// </summary>
    public void PayForUpgrade(PlayerHouseSection sectionToUpgrade)
    {
        sectionToUpgrade.PayForNextUpgrade();
    }

    /// <summary>
    /// Moves a section one step along unbuilt, constructing, unfurnished, furnished; a section that
    /// is furnished, or in any other state, falls to default and is left unchanged.
    /// </summary>
    public void UpgradeHouseSection(PlayerHouseSection sectionToUpgrade)
    {
        switch (sectionToUpgrade.sectionState)
        {
            default:
                return;

            case PlayerHouseState.unbuilt:
                ChangeHouseState(sectionToUpgrade.sectionType, PlayerHouseState.constructing);
                break;

            case PlayerHouseState.constructing:
                ChangeHouseState(sectionToUpgrade.sectionType, PlayerHouseState.unfurnished);
                break;

            case PlayerHouseState.unfurnished:
                ChangeHouseState(sectionToUpgrade.sectionType, PlayerHouseState.furnished);
                break;
        }
    }


    /// <summary>
    /// Stores newState in the record field for that room and then reapplies all rooms with
    /// isChanged true, which makes the record saveable. If that room's section reference is
    /// unassigned, it logs an error and leaves the data untouched.
    /// </summary>
    public void ChangeHouseState(PlayerHouseRoom roomToChange, PlayerHouseState newState)
    {
        bool activated = false;

        switch (roomToChange)
        {
            case PlayerHouseRoom.main:

                if (main == null)
                {
                    Debug.LogError("Trying to change house data, but section is missing.");
                    return;
                }

                houseSaveData.main = newState;
                Debug.Log("[PLAYER HOUSE - MAIN]: " + houseSaveData.main);
                activated = true;
                break;

            case PlayerHouseRoom.library:

                if (library == null)
                {
                    Debug.LogError("Trying to change house data, but section is missing.");
                    return;
                }

                houseSaveData.library = newState;
                activated = true;
                break;

            case PlayerHouseRoom.workshop:

                if (workshop == null)
                {
                    Debug.LogError("Trying to change house data, but section is missing.");
                    return;
                }

                houseSaveData.workshop = newState;
                activated = true;
                break;

            case PlayerHouseRoom.garden:

                if (garden == null)
                {
                    Debug.LogError("Trying to change house data, but section is missing.");
                    return;
                }

                houseSaveData.garden = newState;
                activated = true;
                break;
        }

        // activated stays false for a room value outside the four cases, so nothing is stored or
        // refreshed.
        if (activated)
        {
            RefreshHouseObjects(activated);
        }
    }

    void RefreshHouseFromRegion()
    {
        RefreshHouseObjects(false);
    }

    /// <summary>
    /// Sends each stored room state to its assigned section and skips unassigned ones, then raises
    /// PlayerHouseChange. With isChanged true the record is flagged as modified; false is used for
    /// enable-time and region-driven redraws.
    /// </summary>
    void RefreshHouseObjects(bool isChanged)
    {
       
        if(main == null)
        {
            Debug.LogError("MAIN IS NULL");
        }

        if (isChanged)
        {
            houseSaveData.isChangedFromDefault = true;
        }

        if (main != null)
        {
            main.ChangeSectionState(houseSaveData.main);
        }

        if (library != null)
        {
            library.ChangeSectionState(houseSaveData.library);
        }

        if (workshop != null)
        {
            workshop.ChangeSectionState(houseSaveData.workshop);
        }

        if (garden != null)
        {
            garden.ChangeSectionState(houseSaveData.garden);
        }

        if (PlayerHouseChange != null)
        {
            PlayerHouseChange();
        }
    }

    /// <summary>
    /// Sets the theme for the whole house; sections apply it when PlayerHouseChange makes them
    /// redraw, and PlayerHouseFurnishings.RefreshFurnishOverride combines it with each room's
    /// state.
    /// </summary>
    public void ChangeHouseFurnishState(FurnishState newFurnishings)
    {
        houseSaveData.isChangedFromDefault = true;
        houseSaveData.masterFurnishState = newFurnishings;
        if (PlayerHouseChange != null)
        {
            PlayerHouseChange();
        }
    }

    /// <summary>
    /// Returns null for a room value outside the four cases, or when that room's section is
    /// unassigned.
    /// </summary>
    public PlayerHouseSection GetHouseSectionScript(PlayerHouseRoom roomToChange)
    {
        switch (roomToChange)
        {
            case PlayerHouseRoom.main:
                return main;

            case PlayerHouseRoom.library:
                return library;

            case PlayerHouseRoom.workshop:
                return workshop;

            case PlayerHouseRoom.garden:
                return garden;

            default:
                return null;
        }
    }

    #region Saving & Loading
    /// <summary>
    /// Returns null for a missing record or an untouched house, so only a modified house supplies
    /// save data.
    /// </summary>
    object ISaveable.CaptureState()
    {
        if (houseSaveData == null)
        {
            return null;
        }

        if (!houseSaveData.isChangedFromDefault)
        {
            return null;
        }

        return houseSaveData;
    }

    /// <summary>
    /// A state of any other type is ignored and the current record is kept; a record flagged as
    /// changed then reapplies all rooms.
    /// </summary>
    void ISaveable.RestoreState(object state)
    {

        if (state is PlayerHouseData)
        {
            houseSaveData = (PlayerHouseData)state;
        }

        if (houseSaveData.isChangedFromDefault)
        {
            RefreshHouseObjects(true);
        }
    }
    #endregion
}
/// <summary>
/// Cost of one upgrade step, coins plus items, keyed by house, section and upgradeLevel;
/// PlayerHouseSection looks up level 0 for building and level 1 for furnishing.
/// </summary>
[System.Serializable]
public class PlayerHouseUpgradeMats
{
    public string houseID;
    public string sectionID;
    public int upgradeLevel;
    public int coinsNeeded;
    public ItemUpgradeMats[] itemsNeeded;

    public PlayerHouseUpgradeMats(string hseID, string secID, int lvl, int coin, ItemUpgradeMats[] items)
    {
        houseID = hseID;
        sectionID = secID;
        upgradeLevel = lvl;
        coinsNeeded = coin;
        itemsNeeded = items;
    }
}

/// <summary>
/// The serialized house record: one PlayerHouseState per room plus the house-wide theme.
/// isChangedFromDefault decides whether CaptureState saves it.
/// </summary>
[System.Serializable]
public class PlayerHouseData
{
    public bool isChangedFromDefault;
    public bool isBought;
    public FurnishState masterFurnishState;

    public PlayerHouseState main;
    public PlayerHouseState library;
    public PlayerHouseState workshop;
    public PlayerHouseState garden;
}

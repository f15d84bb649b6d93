/*
 * Runs one room of a PlayerHouse. It shows the unbuilt, construction or built object sets for
 * sectionState, hands furnishing to its PlayerHouseFurnishings, and works out and charges its
 * upgrade costs. The house sets the state through ChangeSectionState, and the section also redraws
 * whenever the house raises PlayerHouseChange. A constructing section asks the house to advance it
 * each time the player rests, and also one frame after each enable. Upgrade steps come from the
 * house's upgradeData, filtered by sectionID and cached in sectionUpgrades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerHouseSection : MonoBehaviour
{
    [Header("Essential Info")]
    public PlayerHouse masterHouse;
    /// <summary>
    /// Matched against PlayerHouseUpgradeMats.sectionID to pick out this room's costs.
    /// </summary>
    public string sectionID;
    public PlayerHouseRoom sectionType;

    [Header("UI Info")]
    public Sprite imageUI;
    public string HeaderRef;

    /// <summary>
    /// A local copy of the room state, set by PlayerHouse through ChangeSectionState;
    /// GetNextUpgrade and OnPlayerRest branch on it.
    /// </summary>
    public PlayerHouseState sectionState;

    public GameObject[] unbuiltObjects;
    public GameObject[] constructionObjects;
    public GameObject[] builtObjects;

    [Header("Section Furnishings")]
    public PlayerHouseFurnishings furnishings;

    [Header("Upgrade Data")]
    public List<PlayerHouseUpgradeMats> sectionUpgrades;

    bool isInitiated = false;

    // Start is called before the first frame update
    void Start()
    {
        // These subscriptions are made in Start and removed in OnDestroy, so they stay in place
        // while the object is disabled.
        MonoSingleton<DelusionDayNight>.Instance.OnRest += OnPlayerRest;
        if (masterHouse != null)
        {
            masterHouse.PlayerHouseChange += OnHouseRefreshed;
            
        }
        else
        {
            isInitiated = true;
        }
    }

    public void OnEnable()
    {
        // Each enable schedules a rest check one frame later, so a room left mid-construction
        // finishes once the section becomes active again.
        StartCoroutine(DelayedRestCheck());
    }

    IEnumerator DelayedRestCheck()
    {
        yield return 1;
        OnPlayerRest();
    }

    void OnDestroy()
    {
        if (masterHouse != null)
        {
            masterHouse.PlayerHouseChange -= OnHouseRefreshed;
        }

        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= OnPlayerRest;
        }
    }

    /// <summary>
    /// Only a constructing room advances here, so one rest moves it to unfurnished; every other
    /// state is left alone.
    /// </summary>
    void OnPlayerRest()
    {
        if (sectionState == PlayerHouseState.constructing)
        {
            masterHouse.UpgradeHouseSection(this);
        }
    }

    /// <summary>
    /// Updates only this local copy and redraws; the house's saved record is not written here.
    /// </summary>
    public void ChangeSectionState(PlayerHouseState newState)
    {
        sectionState = newState;
        OnHouseRefreshed();
    }

    /// <summary>
    /// Hiding all three build sets first keeps the previous state's objects from staying visible
    /// after a change.
    /// </summary>
    void OnHouseRefreshed()
    {
        DisableAllObjects();
        OnHouseRefresh_Activate();
    }

    IEnumerator DelayedObjectActivate()
    {
        yield return 1;
        OnHouseRefresh_Activate();
    }

    void OnHouseRefresh_Activate()
    {

        switch (sectionState)
        {
            case PlayerHouseState.unbuilt:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(unbuiltObjects, true);
                break;
            // Construction objects are shown on top of the unbuilt ones, not in their place.
            case PlayerHouseState.constructing:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(unbuiltObjects, true);
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(constructionObjects, true);
                break;
            case PlayerHouseState.unfurnished:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(builtObjects, true);
                break;
            case PlayerHouseState.furnished:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(builtObjects, true);
                break;
        }

        // Furnishing follows the house-wide theme in the master record.
        CalculateFurnishings(sectionState, masterHouse.houseSaveData.masterFurnishState);
    }

    /// <summary>
    /// Unbuilt and constructing rooms hide every furnishing, trophies included; unfurnished and
    /// furnished rooms let PlayerHouseFurnishings resolve the theme. Nothing happens when no
    /// furnishings component is assigned.
    /// </summary>
    void CalculateFurnishings(PlayerHouseState sectionState, FurnishState masterFurnishState)
    {

        bool unfurnish = false;

        if (sectionState == PlayerHouseState.constructing || sectionState == PlayerHouseState.unbuilt)
        {
            unfurnish = true;
        }

        if (furnishings != null)
        {
            if (unfurnish)
            {
                furnishings.DisableFurnishings();
            }
            else
            {
                furnishings.RefreshFurnishOverride(sectionState, masterFurnishState);
            }
        }
    }

    private void DisableAllObjects()
    {
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(unbuiltObjects, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(constructionObjects, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(builtObjects, false);
    }

    /// <summary>
    /// Has the house load its list only when that list is null or empty, then collects the entries
    /// whose sectionID matches. When none match it returns null, so the cache ends up null and the
    /// next GetNextUpgrade call searches again.
    /// </summary>
    List<PlayerHouseUpgradeMats> GetAllUpgradeData()
    {

        sectionUpgrades = new List<PlayerHouseUpgradeMats>();
        masterHouse.RefreshUpgradeData(false);

        for (int i = 0; i < masterHouse.upgradeData.Count; i++)
        {
            if (masterHouse.upgradeData[i].sectionID == sectionID)
            {
                sectionUpgrades.Add(masterHouse.upgradeData[i]);
            }
        }

        if (sectionUpgrades.Count > 0)
        {
            return sectionUpgrades;
        }
        return null;
    }

    /// <summary>
    /// Level 0 is the cost of building from unbuilt and level 1 the cost of furnishing from
    /// unfurnished; constructing and furnished rooms get null. Example: an unfurnished room with
    /// entries at levels 0 and 1 returns the level 1 entry.
    /// </summary>
    public PlayerHouseUpgradeMats GetNextUpgrade()
    {
        if (sectionUpgrades == null)
        {
            sectionUpgrades = GetAllUpgradeData();
        }
        else if (sectionUpgrades.Count < 1)
        {
            sectionUpgrades = GetAllUpgradeData();
        }

        switch (sectionState)
        {
            case PlayerHouseState.unbuilt:
                return GetLevel(0);

            case PlayerHouseState.unfurnished:
                return GetLevel(1);

            default:
                return null;
        }
    }

    #region Upgrade Calculations

    /// <summary>
    /// Expects a next upgrade to exist, which means the room is unbuilt or unfurnished and has a
    /// matching entry.
    /// </summary>
    public bool CheckUpgradeRequirementsMet()
    {
        PlayerHouseUpgradeMats upgradeData = GetNextUpgrade();

        //Check for enough resources, if there are any.
        if (upgradeData.itemsNeeded != null)
        {

            for (int i = 0; i < upgradeData.itemsNeeded.Length; i++)
            {
                // The item list ends at the first entry flagged noItem or with an empty itemID,
                // and later entries are not checked. Example: for [ore, noItem, gem], only ore is
                // checked.
                if (upgradeData.itemsNeeded[i].noItem || string.IsNullOrEmpty(upgradeData.itemsNeeded[i].itemID))
                {
                    break;
                }
                else if (!CheckItemGot(upgradeData.itemsNeeded[i]))
                {
                    return false;
                }
            }
        }

        //Check for enough coins, if there are any needed.
        if (upgradeData.coinsNeeded > 0)
        {
            if (!MonoSingleton<DelusionStats>.Instance.CheckEnoughCoin(upgradeData.coinsNeeded))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Deducts items and then coins without checking again; CheckUpgradeRequirementsMet is the
    /// check. Item entries stop at the same end marker as in that method.
    /// </summary>
    public void PayForNextUpgrade()
    {
        PlayerHouseUpgradeMats upgradeData = GetNextUpgrade();

        if (upgradeData.itemsNeeded != null)
        {
            for (int i = 0; i < upgradeData.itemsNeeded.Length; i++)
            {
                if (upgradeData.itemsNeeded[i].noItem || string.IsNullOrEmpty(upgradeData.itemsNeeded[i].itemID))
                {
                    break;
                }
                else
                {
                    DepleteItem(upgradeData.itemsNeeded[i]);
                }
            }
        }

        //Minus coins, if there are any needed.
        if (upgradeData.coinsNeeded > 0)
        {
            MonoSingleton<DelusionStats>.Instance.ReduceCoin(upgradeData.coinsNeeded, true);
        }

    }

    /// <summary>
    /// The created ItemInstance only carries the id, rarity and amount into CheckItemInInv.
    /// </summary>
    bool CheckItemGot(ItemUpgradeMats itemUpgradeMats)
    {
        ItemInstance itemSpecs = MonoSingleton<DelusionInventory>.Instance.CreateItem(itemUpgradeMats.itemID, itemUpgradeMats.rarity, itemUpgradeMats.amount);
        return CheckItemInInv(itemSpecs);
    }

    void DepleteItem(ItemUpgradeMats itemUpgradeMats)
    {
        MonoSingleton<DelusionInventory>.Instance.RemoveItemByID(itemUpgradeMats.itemID, itemUpgradeMats.rarity, true, itemUpgradeMats.amount, true);
    }

    /// <summary>
    /// Compares the amount in one inventory entry of the same id and rarity; stacks of other
    /// rarities don't count. Example: needing 3 while holding 2 returns false.
    /// </summary>
    bool CheckItemInInv(ItemInstance itemToFind)
    {
        bool hasItem = false;

        ItemInstance itemInInv = MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(itemToFind.item.itemID, itemToFind.rarity);

        if (itemInInv == null)
        {
            return false;
        }

        if (itemInInv.amount >= itemToFind.amount)
        {
            hasItem = true;
        }

        return hasItem;
    }

    #endregion

    /// <summary>
    /// Returns the first cached entry with a matching upgradeLevel, or null when there is no cache
    /// or no match.
    /// </summary>
    PlayerHouseUpgradeMats GetLevel(int level)
    {
        if (sectionUpgrades == null)
        {
            return null;
        }

        for (int i = 0; i < sectionUpgrades.Count; i++)
        {
            if (sectionUpgrades[i].upgradeLevel == level)
            {
                return sectionUpgrades[i];
            }
        }
        return null;
    }
}

/*
 * Drives the player-house panel. CalculateHousePanel fills four section buttons (main, library,
 * workshop and garden at array indexes 0 to 3), the furnishing-style buttons and the coin display
 * from a PlayerHouse. Button handlers validate a request, store it in pendingFurnishUpgrade or
 * pendingSectionUpgrade and open a confirm dialog. UpgradeHouseSection and UpgradeFurniture then
 * act on those pending values, spend the cost, apply the change and recalculate the panel. While
 * the house is refurnishing, the style buttons give way to a single redecorate button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHousePanel : MonoBehaviour
{
    public PlayerHouse currentPlayerHouse;
    public ButtonPlayerHouse[] playerHouseButtons;
    public GameObject furnitureParentObj;
    public GameObject furnitureUnionBtn, furnitureUnionBtn_selected;
    public GameObject furnitureOutlawBtn, furnitureOutlawBtn_selected;
    public GameObject furnitureEndlessBtn, furnitureEndlessBtn_selected;
    public GameObject furnitureCwkBtn, furnitureCwkBtn_selected;
    public GameObject furnitureDisabledBtn, furnitureRedecorateBtn;
    public GameObject refurbishCostMet;
    public Text refurbishCost;

    // upgrade stuff
    public FurnishState pendingFurnishUpgrade;
    public string pendingSectionUpgradeText; //used so note can have the generic text for each upgrade type (floor, furniture, room)
    /// <summary>
    /// Written by ConfirmUpgrade and consumed by UpgradeHouseSection.
    /// </summary>
    public PlayerHouseSection pendingSectionUpgrade;


    // -------------------------- CALCULATE ----------------------

    public void CalculateHousePanel(PlayerHouse currentHouse)
    {
        // Stored first because every helper below reads currentPlayerHouse rather than the
        // parameter.
        currentPlayerHouse = currentHouse;

        // Upgrades
        ToggleUpgradeButton(currentHouse.main, 0);
        ToggleUpgradeButton(currentHouse.library, 1);
        ToggleUpgradeButton(currentHouse.workshop, 2);
        ToggleUpgradeButton(currentHouse.garden, 3);

        // Furnishings
        CalculateFurnishings();

        // Coin count
        MonoSingleton<DelusionCharPanels>.instance.UpdateCoinDisplay();
    }

    void CalculateFurnishings()
    {
        // first, check if furnishings are locked (check if main is built.)
        if (!currentPlayerHouse.canBeFurnished)
        {
            furnitureParentObj.SetActive(false);
        }
        else
        {
            furnitureParentObj.SetActive(true);
        }

        // Does the player have enough money for refurb?
        refurbishCost.text = currentPlayerHouse.refurbishCost.ToString();
        if (MonoSingleton<DelusionStats>.Instance.CheckEnoughCoin(currentPlayerHouse.refurbishCost))
        {
            refurbishCostMet.SetActive(true);
        }
        else
        {
            refurbishCostMet.SetActive(false);
        }

        // currently refurbishing or not?
        if (!currentPlayerHouse.currentlyRefurnishing)
        {
            furnitureRedecorateBtn.SetActive(false);
        }
        else
        {
            CurrentlyRefurbishing();
            return;
        }
       
        // The disabled button appears only when none of the four styles is unlocked. For example,
        // if only outlaw is unlocked, this becomes true and the disabled button is hidden.
        bool somethingUnlocked = false;

        if (CheckFurnishingButton(furnitureUnionBtn, furnitureUnionBtn_selected, "Furniture_UnlockedUnion", "furnishUnion", FurnishState.union))
        {
            somethingUnlocked = true;
        }
        if (CheckFurnishingButton(furnitureOutlawBtn, furnitureOutlawBtn_selected, "Furniture_UnlockedOutlaw", "furnishOutlaw", FurnishState.outlaw))
        {
            somethingUnlocked = true;
        }
        if (CheckFurnishingButton(furnitureEndlessBtn, furnitureEndlessBtn_selected, "Furniture_UnlockedEndless", "furnishEndless", FurnishState.endless))
        {
            somethingUnlocked = true;
        }
        if (CheckFurnishingButton(furnitureCwkBtn, furnitureCwkBtn_selected, "Furniture_UnlockedClockwork", "furnishClockwork", FurnishState.clockwork))
        {
            somethingUnlocked = true;
        }

        if (somethingUnlocked)
        {
            furnitureDisabledBtn.SetActive(false);
        }
        else
        {
            furnitureDisabledBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Marks the button as selected when its style is the current master furnish state. The style
    /// counts as unlocked when the fact is true, when the inventory holds the item at any rarity,
    /// or when the house bypasses unlock facts. Returns whether the button was shown.
    /// </summary>
    bool CheckFurnishingButton(GameObject buttonObj, GameObject selectedObj, string factToCheck, string itemIDtoCheck, FurnishState thisState)
    {
        // currently at or just paid?
        if (currentPlayerHouse.houseSaveData.masterFurnishState == thisState)
        {
            selectedObj.SetActive(true);
        }
        else
        {
            selectedObj.SetActive(false);
        }

        // check if locked or unlocked
        bool isUnlocked;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factToCheck, out isUnlocked);

        // check for unlock item
        if (!string.IsNullOrEmpty(itemIDtoCheck))
        {
            if (MonoSingleton<DelusionInventory>.instance.GetItemFromInvAnyRarity(itemIDtoCheck) != null)
            {
                isUnlocked = true;
            }
        }
        // bypass stops it from showing for outlaw-only, optional rooms.
        if (isUnlocked || currentPlayerHouse.bypassFurnitureUnlockFacts)
        {
            buttonObj.SetActive(true);
            isUnlocked = true;
        }
        else
        {
            buttonObj.SetActive(false);
        }

        return isUnlocked;
    }

    void CurrentlyRefurbishing()
    {
        furnitureUnionBtn.SetActive(false);
        furnitureOutlawBtn.SetActive(false);
        furnitureEndlessBtn.SetActive(false);
        furnitureCwkBtn.SetActive(false);
        furnitureDisabledBtn.SetActive(false);
        furnitureRedecorateBtn.SetActive(true);
    }

    /// <summary>
    /// Shows or hides the button at arrayNum and then fills it in. The bounds check runs first, so
    /// a short button array never throws here.
    /// </summary>
    void ToggleUpgradeButton (PlayerHouseSection houseSection, int arrayNum)
    {
        // check if correct button array
        if (playerHouseButtons.Length <= arrayNum)
        {
            Debug.LogError("trying to assign PlayerHouseButton but given wrong value.");
            return;
        }

        if (houseSection == null)
        {
            playerHouseButtons[arrayNum].gameObject.SetActive(false);
            return;
        }
        else
        {
            playerHouseButtons[arrayNum].gameObject.SetActive(true);
        }

        CalculateUpgradeButton(houseSection, playerHouseButtons[arrayNum]);
    }

    /// <summary>
    /// Converts the section's state into text keys for the button. An unbuilt section keeps both
    /// defaults; constructing changes only the status; unfurnished is built but unfurnished;
    /// furnished is built and furnished.
    /// </summary>
    void CalculateUpgradeButton (PlayerHouseSection houseSection, ButtonPlayerHouse houseButton)
    {
        // set static details
        Sprite bigSprite = houseSection.imageUI;
        string sectionHeading = houseSection.HeaderRef;

        string sectionStatus = "HOUSE_UNBUILT";
        string sectionCondition = "HOUSE_UNFURNISHED";

        switch (houseSection.sectionState)
        {
            case PlayerHouseState.constructing:
                sectionStatus = "HOUSE_CONTRUCTING";
                break;
            case PlayerHouseState.unfurnished:
                sectionStatus = "HOUSE_BUILT";
                break;
            case PlayerHouseState.furnished:
                sectionStatus = "HOUSE_BUILT";
                sectionCondition = "HOUSE_FURNISHED";
                break;
        }

        houseButton.DisplayKeyInfo(bigSprite, sectionHeading, sectionStatus, sectionCondition);

        // set dynamic details
        PlayerHouseUpgradeMats nextMats = houseSection.GetNextUpgrade();

        switch (houseSection.sectionState)
        {
            case PlayerHouseState.unbuilt:
                houseButton.DisplayButtonResources(nextMats);
                break;
            case PlayerHouseState.constructing:
                houseButton.DisplayButtonConstruction();
                break;
            case PlayerHouseState.unfurnished:
                // A false result from DisplayButtonResources falls back to the complete display
                // instead of showing resources.
                if (!houseButton.DisplayButtonResources(nextMats))
                {
                    houseButton.DisplayButtonComplete();
                    return;
                }
                break;
            // Covers furnished and any other state not listed, all of which show the button as
            // complete.
            default:
                houseButton.DisplayButtonComplete();
                break;
        }
    }
    // -------------------------------- BUTTON METHODS ------------------

    bool CheckFurnishCostMet()
    {
        // can the player afford this upgrade?
        if (!MonoSingleton<DelusionStats>.Instance.CheckEnoughCoin(currentPlayerHouse.refurbishCost))
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "HOUSE_FURNISH_NOTENOUGH", false);
            return false;
        }

        return true;
    }

    void ConfirmFurnish (FurnishState newFurnish)
    {
        pendingFurnishUpgrade = newFurnish;
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirm_NewFurnishings();
    }

    /// <summary>
    /// Checks run in a fixed order: constructing, then already furnished, then materials and money.
    /// Only the first failing check shows its note.
    /// </summary>
    bool CheckUpgradePossible (PlayerHouseSection sectionToUpgrade)
    {
        // first, check if upgrading or already upgraded
        if (sectionToUpgrade.sectionState == PlayerHouseState.constructing)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconCraft", "HOUSE_NOTE_CONSTRUCT", false);
            return false;
        }

        else if (sectionToUpgrade.sectionState == PlayerHouseState.furnished)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemTick", "HOUSE_NOTE_COMPLETE", false);
            return false;
        }

        // check if mats and money are avaialble
        else if (!sectionToUpgrade.CheckUpgradeRequirementsMet())
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "HOUSE_BUILD_NOTENOUGH", false);
            return false;
        }        

        return true;
    }

    void ConfirmUpgrade(PlayerHouseSection sectionToUpgrade)
    {
        // Used when sectionID matches none of the four known identifiers.
        string confirmText = "HOUSE_CONFIRM_BUILD";

        // add text to the UI confirm screen depending on the house
        switch (sectionToUpgrade.sectionID)
        {
            case "main":
                confirmText = "HOUSE_CONFIRM_MAIN";
                break;
            case "library":
                confirmText = "HOUSE_CONFIRM_LIBRARY";
                break;
            case "workshop":
                confirmText = "HOUSE_CONFIRM_WORKSHOP";
                break;
            case "garden":
                confirmText = "HOUSE_CONFIRM_GARDEN";
                break;
        }


        pendingSectionUpgradeText = confirmText;
        pendingSectionUpgrade = sectionToUpgrade;
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirm_NewHouseUpgrade();
    }

    /// <summary>
    /// Pays before upgrading, then recalculates so the button for the section shows its new state.
    /// </summary>
    public void UpgradeHouseSection()
    {
        Debug.Log("[PLAYER HOUSE] Upgrading Section!");

        // pay the dues first
        currentPlayerHouse.PayForUpgrade(pendingSectionUpgrade);

        // then give actual upgrade
        currentPlayerHouse.UpgradeHouseSection(pendingSectionUpgrade);

        CalculateHousePanel(currentPlayerHouse);
    }

    public void UpgradeFurniture()
    {
        Debug.Log("[PLAYER HOUSE] Upgrading Furniture...");

        // Charges refurbishCost without rechecking coin here; the check happened in
        // CheckFurnishCostMet before the confirm dialog opened.
        MonoSingleton<DelusionStats>.Instance.ReduceCoin(currentPlayerHouse.refurbishCost, true);
        
        currentPlayerHouse.ChangeHouseFurnishState(pendingFurnishUpgrade);

        CalculateHousePanel(currentPlayerHouse);
        // CalculateHousePanel can redraw the style buttons, so the coroutine forces the redecorate
        // layout again afterwards.
        StartCoroutine(DelayedRefurbish());
    }

    IEnumerator DelayedRefurbish()
    {
        // Yielding a plain value waits one frame before CurrentlyRefurbishing runs.
        yield return 1;
        CurrentlyRefurbishing();
    }

    // BUTTON METHODS --------------

    public void UpgrateBtn_Main()
    {
        // Each upgrade button validates its own section and opens the confirm dialog only when
        // CheckUpgradePossible passes.
        if (CheckUpgradePossible(currentPlayerHouse.main))
        {
            ConfirmUpgrade(currentPlayerHouse.main);
        }
    }
    public void UpgrateBtn_Library()
    {
        if (CheckUpgradePossible(currentPlayerHouse.library))
        {
            ConfirmUpgrade(currentPlayerHouse.library);
        }
    }
    public void UpgrateBtn_Workshop()
    {
        if (CheckUpgradePossible(currentPlayerHouse.workshop))
        {
            ConfirmUpgrade(currentPlayerHouse.workshop);
        }
    }
    public void UpgrateBtn_Garden()
    {
        if (CheckUpgradePossible(currentPlayerHouse.garden))
        {
            ConfirmUpgrade(currentPlayerHouse.garden);
        }
    }

    public void FurnitureBtn_Info()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("FactionQuill", "HOUSE_NOTE_FURNISH", false);
    }
    public void FurnitureBtn_Construction()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("FactionQuill", "HOUSE_NOTE_REDECORATING", false);
    }
    public void FurnitureBtn_Disabled()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("FactionQuill", "HOUSE_NOTE_NOSTYLES", false);
    }
    public void FurnitureBtn_Union()
    {
        // Choosing the style already in place shows a note and returns before any cost check;
        // otherwise the cost is checked before confirming.
        if (currentPlayerHouse.houseSaveData.masterFurnishState == FurnishState.union)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("FactionUnion", "HOUSE_FURNISH_GOTALREADY", false);
            return;
        }

        if (CheckFurnishCostMet())
        {
            ConfirmFurnish(FurnishState.union);
        }
    }
    public void FurnitureBtn_Outlaw()
    {
        if (currentPlayerHouse.houseSaveData.masterFurnishState == FurnishState.outlaw)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("FactionHallow", "HOUSE_FURNISH_GOTALREADY", false);
            return;
        }

        if (CheckFurnishCostMet())
        {
            ConfirmFurnish(FurnishState.outlaw);
        }
    }
    public void FurnitureBtn_Endless()
    {
        if (currentPlayerHouse.houseSaveData.masterFurnishState == FurnishState.endless)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("FactionEndless", "HOUSE_FURNISH_GOTALREADY", false);
            return;
        }

        if (CheckFurnishCostMet())
        {
            ConfirmFurnish(FurnishState.endless);
        }
    }
    public void FurnitureBtn_Clockwork()
    {
        if (currentPlayerHouse.houseSaveData.masterFurnishState == FurnishState.clockwork)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("FactionClockwork", "HOUSE_FURNISH_GOTALREADY", false);
            return;
        }

        if (CheckFurnishCostMet())
        {
            ConfirmFurnish(FurnishState.clockwork);
        }
    }
   
    public void Btn_Exit()
    {
        // Closes the whole GUI rather than only this panel.
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }
}

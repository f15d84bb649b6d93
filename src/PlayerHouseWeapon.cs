/*
 * A house wall mount that displays one trophy weapon. Using an empty mount takes the player's
 * current weapon, removes it from the inventory and holsters the player's hands. Using a filled
 * mount stores the weapon back in the inventory. After either change, and on every enable,
 * CalculateWeaponMount hides all four weapon display sets and shows the model matching the mounted
 * item's id and rarity. The mounted item lives in saveData, which ISaveable captures and restores.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerHouseWeapon : UsableBase, ISaveable
{
    [HideInInspector]
    public PlayerHouseWeapon.SaveData saveData = new PlayerHouseWeapon.SaveData();

    public PlayerWpn swords;
    public PlayerWpn daggers;
    public PlayerWpn gSwords;
    public PlayerWpn bows;

    [System.Serializable]
    public class SaveData
    {
        /// <summary>
        /// Null means the mount is empty; any id other than the four accepted weapon ids is cleared
        /// on the next check.
        /// </summary>
        public ItemInstance trophyWeapon = null;
    }

    #region Start
    public override void OnStart()
    {
        base.OnStart();
    }

    private void OnEnable()
    {
        // Redraws on every enable so the shown model matches saveData.
        CalculateWeaponMount();
    }
    #endregion

    #region Player Use
    public override void PlayerUse()
    {
        base.PlayerUse();
        ActivateObject();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        UseWeaponMount();
    }
    #endregion

    #region Mounting Weapon
    void CalculateWeaponMount()
    {
        DisableAllWeapons();
        // The result is ignored; it is called for its side effect of clearing a non-weapon item
        // before drawing.
        CheckItemIsWeapon();

        if (saveData.trophyWeapon != null)
        {
            EnableWeapon(saveData.trophyWeapon);
        }
    }

    /// <summary>
    /// Returns true for sword, dagger, bow or greatsword; any other id empties the mount and
    /// returns false.
    /// </summary>
    bool CheckItemIsWeapon()
    {
        if (saveData.trophyWeapon == null)
        {
            return false;
        }

        switch (saveData.trophyWeapon.item.itemID)
        {
            // is weapon.
            case "sword":
                return true;
            case "dagger":
                return true;
            case "bow":
                return true;
            case "greatsword":
                return true;
            default:
                saveData.trophyWeapon = null;
                return false;
        }
    }

    void UseWeaponMount()
    {
        CheckItemIsWeapon();

        // mount weapon logic
        if (saveData.trophyWeapon == null)
        {
            // Mounting requires at least one equipped weapon and a current weapon; otherwise a
            // note is shown and nothing changes.
            if (DelusionEquipment.Instance.CheckEquippedWeaponsNumber() < 1)
            {
                CantMountWpnNote();
                return;
            }

            if (DelusionPlayerWeapons.Instance.currentWeapon == null)
            {
                CantMountWpnNote();
                return;
            }

            saveData.trophyWeapon = DelusionPlayerWeapons.Instance.currentWeapon;
            // The same ItemInstance reference is kept in saveData, marked unequipped, and one copy
            // is removed from the inventory.
            saveData.trophyWeapon.isEquipped = false;
            DelusionInventory.Instance.RemoveItem(saveData.trophyWeapon, 1, true);
            DelusionPlayerWeapons.Instance.InstantHolster();
        }
        // take the mounted weapon back
        else if (saveData.trophyWeapon != null)
        {
            Debug.Log("[WEAPON MOUNT] storing weapon: " + saveData.trophyWeapon.item.itemID + " rarity: " + saveData.trophyWeapon.rarity);
            // Puts the mounted instance back into the inventory, with a popup if it is new, and
            // then empties the mount.
            DelusionInventory.Instance.StoreItem(saveData.trophyWeapon, ItemPopupMode.PopupIfNew, 0, true);
            saveData.trophyWeapon = null;
        }

        // Both branches end with a redraw, so the display follows the new saveData.
        CalculateWeaponMount();
    }

    private void CantMountWpnNote()
    {
        DelusionNote.Instance.StartSimpleNote("EmblemCross", "TROPHY_NO_WEAPON", false);
    }
    #endregion

    // mounted weapon
    void DisableAllWeapons()
    {
        swords.DisableAllWeapons();
        bows.DisableAllWeapons();
        daggers.DisableAllWeapons();
        gSwords.DisableAllWeapons();
    }

    void EnableWeapon(ItemInstance playerWpn)
    {
        // The ids match those CheckItemIsWeapon accepts, and rarity selects the model within the
        // chosen set.
        switch (playerWpn.item.itemID)
        {
            case "sword":
                swords.EnableWeapon(playerWpn.rarity);
                break;
            case "dagger":
                daggers.EnableWeapon(playerWpn.rarity);
                break;
            case "bow":
                bows.EnableWeapon(playerWpn.rarity);
                break;
            case "greatsword":
                gSwords.EnableWeapon(playerWpn.rarity);
                break;
            default:
                Debug.LogError("[TROPHY WEAPON] Wrong item id, this is not a weapon: " + playerWpn.item.itemID);
                break;
        }
    }

    // saveable
    object ISaveable.CaptureState()
    {
        // Returns no state when saveData is null.
        if (this.saveData == null)
        {
            Debug.Log("[Saving] " + this.gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return this.saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        // State of any other type is ignored and the current data is kept.
        if (state is PlayerHouseWeapon.SaveData)
        {
            this.saveData = (PlayerHouseWeapon.SaveData)state;
        }

        // Redraws only when a weapon is mounted.
        if (saveData.trophyWeapon != null)
        {
            CalculateWeaponMount();
        }
    }
}

/*
 * Switches which player weapon models are shown, by item rarity. Each rarity has its own array of
 * objects. EnableWeapon shows the parent objects, hides every rarity set, then shows only the set
 * matching the rarity. ToggleArrows and ToggleSingleArrow show or hide just element 1 of a set,
 * which the header says must be the arrow.
 */
using UnityEngine;

public class PlayerWpn : MonoBehaviour {

    [Header("Weapons - Arrows MUST be #2.")]
    public GameObject[] weaponParent;
    public GameObject[] rusty;
    public GameObject[] steel;
    public GameObject[] fine;
    public GameObject[] emberian;
    public GameObject[] clockwork;
    public GameObject[] voidsteel;
    public GameObject[] shroom;

    /// <summary>
    /// Int value of the last rarity passed to EnableWeapon; -1 until the first call.
    /// </summary>
    private int currentRarity = -1;
    
    /// <summary>
    /// Skips null arrays and null entries, so unassigned sets and empty slots are ignored.
    /// </summary>
    private void SetActiveWpn(GameObject[] objArray, bool isActive) {
        if (objArray != null) {
            foreach (GameObject thisWpn in objArray) {
                if (thisWpn != null) thisWpn.SetActive(isActive);
            }
        }
    }

    public void ToggleWeaponParent(bool isActive) {
        SetActiveWpn(weaponParent, isActive);
    }
    
    public void DisableAllWeapons() {
        SetActiveWpn(rusty, false);
        SetActiveWpn(steel, false);
        SetActiveWpn(fine, false);
        SetActiveWpn(clockwork, false);
        SetActiveWpn(voidsteel, false);
        SetActiveWpn(shroom, false);
        SetActiveWpn(emberian, false);
    }

    public void EnableWeapon(ItemRarity rarity) {
        ToggleWeaponParent(true);
        currentRarity = (int)rarity;
        // Hiding every set before showing one keeps a single rarity visible. A rarity with no case
        // below leaves all sets hidden while the parent objects are shown.
        DisableAllWeapons();
        switch (rarity) {
            case ItemRarity.Poor: 
                SetActiveWpn(rusty, true);
                break;
            case ItemRarity.Common: 
                SetActiveWpn(steel, true);
                break;
            case ItemRarity.Fine: 
                SetActiveWpn(fine, true);
                break;
            case ItemRarity.Shroomweave: 
                SetActiveWpn(shroom, true);
                break;
            case ItemRarity.Clockwork: 
                SetActiveWpn(clockwork, true);
                break;
            case ItemRarity.Void: 
                SetActiveWpn(voidsteel, true);
                break; 
            case ItemRarity.Emberian: 
                SetActiveWpn(emberian, true);
                break;
        }
    }

    /// <summary>
    /// Touches all seven sets, so each one must meet ToggleSecondObj's rule that element 1 exists.
    /// </summary>
    public void ToggleArrows(bool isActive) {
        ToggleSecondObj(rusty, isActive);
        ToggleSecondObj(steel, isActive);
        ToggleSecondObj(fine, isActive);
        ToggleSecondObj(shroom, isActive);
        ToggleSecondObj(clockwork, isActive);
        ToggleSecondObj(voidsteel, isActive);
        ToggleSecondObj(emberian, isActive);
    }

    public void ToggleSingleArrow(ItemRarity rarity, bool isActive) {
        switch (rarity) {
            case ItemRarity.Poor: 
                ToggleSecondObj(rusty, isActive);
                break;
            case ItemRarity.Common: 
                ToggleSecondObj(steel, isActive);
                break;
            case ItemRarity.Fine: 
                ToggleSecondObj(fine, isActive);
                break;
            case ItemRarity.Shroomweave: 
                ToggleSecondObj(shroom, isActive);
                break;
            case ItemRarity.Clockwork: 
                ToggleSecondObj(clockwork, isActive);
                break;
            case ItemRarity.Void: 
                ToggleSecondObj(voidsteel, isActive);
                break; 
            case ItemRarity.Emberian: 
                ToggleSecondObj(emberian, isActive);
                break; 
        }
    }
    /// <summary>
    /// Unlike SetActiveWpn, this indexes directly. The array must be assigned and hold a non-null
    /// element 1, or the call throws.
    /// </summary>
    void ToggleSecondObj(GameObject[] objArray, bool isActive) {
        objArray[1].SetActive(isActive);
    }

}

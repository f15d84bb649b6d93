/*
 * Shows or hides two object sets depending on whether the player holds an item. This is checked on
 * enable and, if checkOnFactChange is set, again on every fact change. The check either tests for
 * presence, optionally matching rarity, or requires a stack of at least minimumAmount.
 */
using UnityEngine;

public class TriggerWithItem : MonoBehaviour {
    public string itemID;
    public ItemRarity itemRarity;
    public bool rarityMatters;
    public bool needsAmount;
    public int minimumAmount;
    public bool checkOnFactChange;
    public GameObject[] turnOn;
    public GameObject[] turnOff;


    private void OnEnable() {
        if(checkOnFactChange)
            DelusionSave.Instance.OnFactChange += OnFactChange;
        if(needsAmount)
            CheckItemAmount();
        else
            CheckItem();
    }
    private void OnDisable() {
        // Application.isPlaying and the null check keep teardown at quit, or outside play mode,
        // from touching a missing singleton.
        if(checkOnFactChange && Application.isPlaying && DelusionSave.Instance != null) {
            DelusionSave.Instance.OnFactChange -= OnFactChange;
        }
    }

    void OnFactChange() {
        if(needsAmount)
            CheckItemAmount();
        else
            CheckItem();
    }

    public void CheckItem() {
        if(DelusionInventory.Instance.CheckItemInInventory(itemID, itemRarity, rarityMatters))
            Activate();
        else
            Deactivate();
    }

    public void CheckItemAmount() {
        ItemInstance item = null;
        if(rarityMatters) {
            item = DelusionInventory.Instance.GetItemFromInventory(itemID, itemRarity);
        }
        else 
            item = DelusionInventory.Instance.GetItemFromInvAnyRarity(itemID);
        if(item == null) {
            Deactivate();
            return;
        }
        // Example: with minimumAmount 3, a stack of 3 activates and a stack of 2 deactivates; a
        // missing item also deactivates.
        if(item.amount >= minimumAmount) {
            Activate();
            return;
        }
        Deactivate();
    }

    void Activate() {
        DelusionManager.Instance.ToggleObjectArray(turnOn, true);
        DelusionManager.Instance.ToggleObjectArray(turnOff, false);
    }
    void Deactivate() {
        // Deactivate mirrors Activate exactly, so the object sets always reflect the latest check.
        DelusionManager.Instance.ToggleObjectArray(turnOn, false);
        DelusionManager.Instance.ToggleObjectArray(turnOff, true);
    }
}

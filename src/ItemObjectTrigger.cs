/*
 * Scene object that either gives its itemInstance to the player or takes a matching item from the
 * inventory, depending on itemPickupType. On success, NullifyItem marks the SaveData active,
 * switches the linked objects and untags the object. Once the state is active, later uses do
 * nothing. RestoreState reapplies NullifyItem after loading, so the linked objects return to their
 * post-use state.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ItemObjectTrigger : UsableBase, ISaveable
{
    [Header("Trigger Type")]
    public ItemPickupType itemPickupType;

    [Header("Popup Type")]
    public ItemPopupMode itemPopupMode = ItemPopupMode.PopupIfNew;
    
    [Header("Variables")]
    public AudioSource itemPickupSound;
    public ItemInstance itemInstance;
    public bool destroyItemOnUse = true;
    public bool mustMatchRarity;
    public GameObject[] objsToActivate;
    public GameObject[] objsToDeactivate;

    /// <summary>
    /// Set during StoreItem so a re-entrant call cannot store the item twice.
    /// </summary>
    bool isAdding = false;

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        // An already used trigger ignores further use.
        if(saveData.IsActive())
        {
            return;
        }

        if(itemPickupType == ItemPickupType.GiveToPlayer)
        {
            GiveToPlayer();
        }
        else
        {
            RemoveFromPlayer();
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
    }

    public enum ItemPickupType
    {
        GiveToPlayer,
        RemoveFromPlayer
    }

    /// <summary>
    /// ActivateObject runs whether or not the store succeeded. Only the nullified and saved state
    /// depends on success.
    /// </summary>
    void GiveToPlayer()
    {
        StoreItem();
        ActivateObject();
    }

    void RemoveFromPlayer()
    {
        ItemInstance item;

        // With mustMatchRarity, only a stack of the configured rarity counts. Otherwise any rarity
        // of the same ID is accepted.
        if(mustMatchRarity)
        {
            item = DelusionInventory.Instance.GetItemFromInventory(itemInstance.itemInstanceID, itemInstance.rarity); // to take out of inventory
        }
        else
        {
            item = DelusionInventory.Instance.GetItemFromInvAnyRarity(itemInstance.itemInstanceID); // to take out of inventory
        }
        

        // Without the item, nothing is activated or saved, so the player can come back later.
        if(item == null)
        {
            Debug.Log("PLAYER DOES NOT HAVE ITEM.");
            return;
        }
        
        Debug.Log("unlocked with item: " + item.ReturnItemName());

        // When destroyItemOnUse is false the player keeps the item, but the trigger still
        // completes and is saved as used.
        if(destroyItemOnUse)
        {
            DelusionInventory.Instance.RemoveItem(item, 1);
        }

        NullifyItem();
        ActivateObject();
    }

    void StoreItem()
    {
        if(!isAdding)
        {
            isAdding = true;

            // itemPopupMode decides whether the inventory shows a popup. The default, PopupIfNew,
            // suggests a popup only for new items.
            if(DelusionInventory.Instance.StoreItem(itemInstance, itemPopupMode))
            {
                NullifyItem();
                // The pickup sound plays only after a successful store.
                itemPickupSound.Play();
            }

            isAdding = false;
        }
    }

    /// <summary>
    /// Runs on restore as well as on use. The null checks let either object array be left
    /// unassigned.
    /// </summary>
    void NullifyItem()
    {
        saveData.ToggleActivate(true);

        if(objsToActivate != null)
        {
            foreach(GameObject obj in objsToActivate)
            {
                obj.SetActive(true);
            }
        }

        if(objsToDeactivate != null)
        {
            foreach(GameObject obj in objsToDeactivate)
            {
                obj.SetActive(false);
            }
        }
        
        this.tag = "Untagged";
    }

    #region Save/Restore
    [HideInInspector]
    public SaveData saveData = new SaveData();

    /// <summary>
    /// Untouched triggers return null, so they are not written to the save. The log appears only in
    /// debug mode.
    /// </summary>
    object ISaveable.CaptureState()
    {
        if(saveData == null)
        {
            return null;
        }

        if(!saveData.CheckDefaultChanged())
        {
            if(DelusionManager.Instance.debugMode)
            {
                Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            }
            
            return null;
        }

        return (saveData);
    }

    /// <summary>
    /// A state that is not SaveData keeps the current saveData; the active check then decides
    /// whether to reapply the used state.
    /// </summary>
    void ISaveable.RestoreState(object state)
    {
        if(state is SaveData)
        {
            saveData = (SaveData)state;
        }

        if(saveData.IsActive())
        {
            NullifyItem();
        }
    }
    #endregion
}

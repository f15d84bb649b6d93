using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
[RequireComponent(typeof(SaveableObject))]
public class ShopSpeaker : MonoBehaviour, ISaveable
{
    [Header("REMEMBER: Needs Saveable Object Script")]
    public List<ItemInstance> shopRestock;
    public List<ItemInstance> shopInventory;
    public SaveItemList savedShop = new SaveItemList();

    [Header("Sell Categories")]
    public SellCategory[] sellCategories;

    [Header("Unique Sell / Buy Prices.")]
    public List<ItemInstance> expensiveGoods;
    public List<ItemInstance> cheapGoods;

    private bool hasBeenInitialized = false;
    private bool shopLoaded = false;

    public void Awake()
    {
    }

    // This may be called by player interact, or by dialogue system, or whatever else	
    public void Activate(){
        // Tell the shop UI handler to set bounties for expensive and cheap items
        MonoSingleton<DelusionInventory>.Instance.SetBarterValues(expensiveGoods, cheapGoods, savedShop);
        // Show the shop UI to the player with the shop's inventory
        MonoSingleton<DelusionGUI>.Instance.ActivateShopCanvas(shopInventory, sellCategories);
    }

    /// <summary>
    /// Start subscribes once; OnEnable only resubscribes after Start has run, so the first enable
    /// does not add the handler twice.
    /// </summary>
    private void Start()
    {
        MonoSingleton<DelusionDayNight>.Instance.DayPassed += CheckIfShouldRestock;
        hasBeenInitialized = true;
    }

    private void OnEnable()
    {
        if (hasBeenInitialized)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed += CheckIfShouldRestock;
        }

        //Restock on enable if not loading from file. Otherwise check to see if should restock
        if (!savedShop.listChanged && !shopLoaded)
        {
            RestockShop();
            shopLoaded = true;
        }
        else
        {
            CheckIfShouldRestock();
        }

    }

    /// <summary>
    /// Unsubscribing mirrors the OnEnable subscription so a disabled shop never reacts to
    /// DayPassed.
    /// </summary>
    private void OnDisable()
    {
        // avoid event procs occuring on unloaded scene
        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed -= CheckIfShouldRestock;
        }
    }

    /// <summary>
    /// Restock runs when the day count moved past the last restock day; sold items are wiped once
    /// five days have passed since the last wipe, e.g. wiped on day 3 means removal on day 8 or
    /// later.
    /// </summary>
    private void CheckIfShouldRestock()
    {
        int daysPassed = MonoSingleton<DelusionStats>.Instance.CheckDaysPassed();
        int removeDay = savedShop.lastDayWipedItems + 5;

        if (savedShop.lastDayRestocked < daysPassed)
        {
            RestockShop();
        }

        if (removeDay <= daysPassed)
        {
            RemovePlayerItems();
        }
    }

    private void RemovePlayerItems()
    {
        // The wipe day is recorded before removal so the five-day countdown restarts even when
        // nothing was sold to the shop.
        savedShop.lastDayWipedItems = MonoSingleton<DelusionStats>.Instance.CheckDaysPassed();

        //find items that need removal - Iterate backwards
        for (int i = shopInventory.Count - 1; i >= 0; i--)
        {
            if (shopInventory[i].soldToShop)
            {
                shopInventory.Remove(shopInventory[i]);
            }
        }
    }
    /// <summary>
    /// Restock tops each restock entry back up to its template amount; it never lowers a larger
    /// stack, and adds a clone when no matching entry exists.
    /// </summary>
    private void RestockShop()
    {
        savedShop.lastDayRestocked = MonoSingleton<DelusionStats>.Instance.CheckDaysPassed();

        //ADD Restock items
        for (int i = 0; i < shopRestock.Count; i++)
        {
            // The template is recalculated before matching, so the rarity compared below is the
            // freshly calculated one.
            shopRestock[i].CalculateItemInstance();
            ItemInstance targetItem = shopRestock[i];
            ItemInstance samePotion = null;

            //find same item in current shopinventory (==null if item not found)
            if (targetItem.item.isStackable)
            {
                if (targetItem.item.hasRarity)
                {
                    // Find item of same rarity
                    for (int j = 0; j < shopInventory.Count; j++)
                    {
                        if (shopInventory[j].itemInstanceID == targetItem.item.itemID && shopInventory[j].rarity == targetItem.rarity)
                        {
                            samePotion = shopInventory[j];
                        }
                    }
                }
                else
                {
                    //find any stackable item in shop of same id
                    for (int j = 0; j < shopInventory.Count; j++)
                    {
                        if (shopInventory[j].itemInstanceID == targetItem.item.itemID)
                        {
                            samePotion = shopInventory[j];
                        }
                    }
                }

            }
            else
            {
                //non stackable item, must match on ID and rarity
                for (int j = 0; j < shopInventory.Count; j++)
                {
                    if (shopInventory[j].item.itemID == targetItem.item.itemID && shopInventory[j].rarity == targetItem.rarity)
                    {
                        samePotion = shopInventory[j];
                    }
                }
            }


            //same item not found in shop, so add it to the list
            if (samePotion == null)
            {
                // A clone is added so later amount changes in the shop never alter the restock
                // template.
                shopInventory.Add(targetItem.CloneItem());
            }
            // if stackable and not full, replenish. If not stackable, do nothing
            else if (targetItem.item.isStackable && samePotion.amount < targetItem.amount)
            {
                samePotion.amount = targetItem.amount;
            }


        }
    }

    object ISaveable.CaptureState()
    {
        Debug.Log($"[SHOP RESTOCK] - capturing shop data - {(gameObject.transform.parent != null ? gameObject.transform.parent.name : gameObject.name)}");
        // Write current shop state to savedShop before exporting it.
        savedShop.itemList = new List<ItemInstance>(shopInventory);

        return savedShop;
    }

    void ISaveable.RestoreState(object state)
    {
        //Backwards compatability with my older save format before struct
        if (state.GetType() == typeof(List<ItemInstance>))
        {
            shopInventory = (List<ItemInstance>)state;
        }
        else
        {
            //transform save object into list
            savedShop = (SaveItemList)state;

            // Loaded data is used only once per lifetime; otherwise the shop restocks from its
            // template instead.
            if (savedShop.listChanged && !shopLoaded)
            {
                shopInventory.Clear();
                shopInventory = new List<ItemInstance>(savedShop.itemList);
                shopLoaded = true;
                CheckIfShouldRestock();
            }
            else
            {
                RestockShop();
                shopLoaded = true;
            }
        }
    }
}

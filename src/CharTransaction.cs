/*
 * Runs a buy-style exchange: Transaction checks the requirements, takes the cost, then grants the
 * single reward chosen by transactionReward. The requirement check also writes save facts
 * ("TransactionReq", and for beds and gatebridges "InnBedBought" or "GatebridgeOpen") that other
 * code can read. CheckItemCost stores the found inventory item in itemCostInstance, and
 * DepleteCost later removes units from that cached item, so the check must run before depletion;
 * Transaction keeps that order. For faction rewards, the count returned by DepleteCost scales both
 * the reputation and the coin paid out.
 */
using UnityEngine;

public class CharTransaction : MonoBehaviour
{
    [Header("Transaction cost / reward")]
    public TransactionCost transactionCost;
    public TransactionReward transactionReward;
    [Header("Transaction cost details")]
    public int coinCost = 1;
    public int itemCostAmount = 1;

    [Tooltip("This will mean the cost won't be depleted. E.g. if you want to check the player has an item, but you don't want to REMOVE that item.")]
    public bool dontDepleteCost;

    public string itemCostID;
    public bool usesRarity;
    public ItemRarity itemCostRarity;
    /// <summary>
    /// Set by CheckItemCost and read by DepleteCost; it is reset to null at the start of every item
    /// check.
    /// </summary>
    ItemInstance itemCostInstance;

    [Header("Transaction reward details")]
    public int buyAmount = 1;
    public string itemRewardID;
    public ItemRarity itemRewardRarity; 


    /// <summary>
    /// Each listed faction gains repSet in FactionReward, and each faction in negativeRep loses the
    /// same amount.
    /// </summary>
    public Factions[] positiveRep;
    public Factions[] negativeRep;
    [Header("Faction Reputation")]
    public int repAmount = 1;
    /// <summary>
    /// Coin paid per unit depleted in a faction reward; it is not clamped.
    /// </summary>
    public int factionCoin = 2;

    [Header("Restable Bed:")]
    public RestableBed restableBedScript;

    [Header("Gatebridge:")]
    public Gatebridge gatebridgeScript;

    public enum TransactionCost
    {
        coin,
        item,
        variableItem,
        free
    }

    public enum TransactionReward
    {
        bed,
        lockpicks,
        item,
        gatebridge,
        FactionRep
    }

    // If all requirements are met, this is set to true,
    // otherwise it is set to false to check the
    // fact and trigger some UI things.
    public bool CheckTransactionReqsMet()
    {
        // The fact is written on both branches, so it never keeps the result of an earlier
        // transaction.
        if(CheckTransactionReqsLogic())
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("TransactionReq", true);
            return true;
        } else
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("TransactionReq", false);
            return false;
        }
    }

    bool CheckTransactionReqsLogic()
    {
        // These reward-specific facts are refreshed before the cost is checked and do not affect
        // the return value.
        if(transactionReward == TransactionReward.bed)
        {
            Debug.Log("Checking whether bed is restable...");
            if(BedAlreadyRestable())
            {
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact("InnBedBought", true);
            } else
            {
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact("InnBedBought", false);
            }
        }

        if (transactionReward == TransactionReward.lockpicks)
        {
            MonoSingleton<DelusionStats>.Instance.CheckIfPicksAreFull(false);
        }

        // With no gatebridge assigned, "GatebridgeOpen" is left as it was.
        if(transactionReward == TransactionReward.gatebridge && gatebridgeScript != null)
        {
            if(gatebridgeScript.saveData.IsActive())
            {
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact("GatebridgeOpen", true);
            } else
            {
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact("GatebridgeOpen", false);
            }
        }
        
        switch (transactionCost)
        {
            case TransactionCost.coin:
                return CheckCoinCost();
            case TransactionCost.item:
                return CheckItemCost();
            case TransactionCost.variableItem:
                return CheckItemCost();
            case TransactionCost.free:
                return true;
        }
        // Reached only for a cost value outside the four declared members.
        return false;
    }

    bool CheckCoinCost()
    {
        if(MonoSingleton<DelusionStats>.Instance.CheckEnoughCoin(coinCost))
        {
            return true;
        } else
        {
            return false;
        }
    }


    bool CheckItemCost()
    {
        // Cleared first so a failed lookup cannot leave an item from an earlier check for
        // DepleteCost to remove from.
        itemCostInstance = null;

        // usesRarity requires an exact rarity match; otherwise a stack of any rarity with this ID
        // counts.
        if (usesRarity)
        {
            
            if (MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(itemCostID, itemCostRarity) != null)
            {
                itemCostInstance = MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(itemCostID, itemCostRarity);
            }
        } else
        {
            Debug.Log("looking for itemID: " + itemCostID);
            if (MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(itemCostID) != null)
            {
                itemCostInstance = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(itemCostID);
            }
        }


        if (itemCostInstance == null)
        {
            Debug.Log("itemCostInstance is false. returning from func.");
            return false;
        }

        // A variableItem cost only needs one unit here, because the amount actually taken comes
        // later from Transaction's argument. With itemCostAmount 0 or 1, having the item at all is
        // enough. With itemCostAmount 3 and a stack of 2, the check fails.
        if (transactionCost == TransactionCost.variableItem && itemCostInstance.amount > 0)
        {
            return true;
        }
        else if(itemCostAmount < 2)
        {
            return true;
        }
        else
        {
            if (itemCostInstance.amount >= itemCostAmount)
            {
                return true;
            } else
            {
                Debug.Log("itemCostInstance: NOT ENOUGH");
                return false;
            }
        }
    }


    /// <summary>
    /// Takes the cost and returns the number of units taken, which FactionReward uses as a
    /// multiplier. With dontDepleteCost it returns 1 and touches neither coin nor inventory. Coin
    /// and free costs return itemCostAmount. Example: an item cost with itemCostAmount 3 and
    /// depleteAll against a stack of 5 removes 5 and returns 5.
    /// </summary>
    int DepleteCost(int depleteAmt, bool depleteAllItems)
    {
        if(dontDepleteCost)
        {
            return 1;
        }

        int returnInt = itemCostAmount;

        switch (transactionCost)
        {
            case TransactionCost.coin:
                MonoSingleton<DelusionStats>.Instance.ReduceCoin(coinCost);
                break;
            case TransactionCost.item:
                
                if (itemCostInstance != null)
                {
                    if (depleteAllItems) { returnInt = itemCostInstance.amount; }
                    MonoSingleton<DelusionInventory>.Instance.RemoveItem(itemCostInstance, returnInt);
                }
                break;
            case TransactionCost.variableItem:
                // Takes the caller's depleteAmt, or the whole stack when depleteAllItems is set;
                // CheckItemCost only made sure that at least one unit exists.
                if (itemCostInstance != null)
                {
                    if (depleteAllItems) { depleteAmt = itemCostInstance.amount; }
                    returnInt = depleteAmt;
                    MonoSingleton<DelusionInventory>.Instance.RemoveItem(itemCostInstance, returnInt);
                }
                break;
        }
        return returnInt;
    }

    /// <summary>
    /// Returns false without taking anything when the requirements fail; otherwise it takes the
    /// cost, grants the reward and returns true. variableItemAmt is only used by variableItem
    /// costs, and depleteAll empties the matched stack for item-based costs.
    /// </summary>
    public bool Transaction(int variableItemAmt, bool depleteAll = false)
    {
        if(!CheckTransactionReqsMet())
        {
            return false;
        }

        int itemsDepletedAmt = DepleteCost(variableItemAmt, depleteAll);

        switch (transactionReward)
        {
            case TransactionReward.bed:
                BuyBed();
                break;
            case TransactionReward.lockpicks:
                BuyPicks();
                break;
            case TransactionReward.item:
                BuyItem();
                break;
            case TransactionReward.gatebridge:
                BuyBridge();
                break;
            case TransactionReward.FactionRep:
                FactionReward(itemsDepletedAmt);
                break;
        }
        return true;
    }

    /// <summary>
    /// Returns false when no bed is assigned; otherwise the bed counts as bought if it is free to
    /// use or its save data is active.
    /// </summary>
    bool BedAlreadyRestable()
    {
        if(restableBedScript == null)
        {
            return false;
        } else
        {
            // A freeToUse bed counts as already bought whatever its save data says.
            if (restableBedScript.bedRestType == RestableBed.BedRestType.freeToUse)
            {
                
                return true;
            } else
            {
                if (restableBedScript.saveData.IsActive())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when no bed is assigned.
    /// </summary>
    void BuyBed()
    {
        if(restableBedScript == null)
        {
            return;
        } else
        {
            
            restableBedScript.EnableResting();
        }
    }

    void BuyPicks()
    {
        // Adds buyAmount lockpicks to the player's stats.
        MonoSingleton<DelusionStats>.Instance.ChangePicks(buyAmount);
    }

    void BuyItem()
    {
        // buyAmount is passed both when the item is created and when it is stored.
        ItemInstance item = MonoSingleton<DelusionInventory>.Instance.CreateItem(itemRewardID, itemRewardRarity, buyAmount);
        MonoSingleton<DelusionInventory>.Instance.StoreItem(item, ItemPopupMode.ForceNote, buyAmount);

    }

    void BuyBridge()
    {
        if(gatebridgeScript != null)
        {
            gatebridgeScript.UnlockBridge();
        }
    }

    void FactionReward(int numberGiven)
    {
        // Example: repAmount 0 is clamped to 1, and with numberGiven 3 each faction in positiveRep
        // gets +3 and each faction in negativeRep gets -3; factionCoin 2 pays 6 coin.
        int repSet = Mathf.Clamp(repAmount, 1, 99);
        repSet *= numberGiven;
        int factionCoinSet = factionCoin * numberGiven;
        // The coin is paid even when both faction arrays are null or empty.
        MonoSingleton<DelusionStats>.Instance.ChangeCoin(factionCoinSet, true, true);
        if (positiveRep != null)
        {
            if (positiveRep.Length > 0)
            {
                for (int i = 0; i < positiveRep.Length; i++)
                {
                    MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(positiveRep[i], repSet);
                }
            }
        }
        if (negativeRep != null)
        {
            if (negativeRep.Length > 0)
            {
                for (int i = 0; i < negativeRep.Length; i++)
                {
                    MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(negativeRep[i], -repSet);
                }
            }
        }
    }
}

/*
 * Drives one upgrade button in the player-house screen. A caller picks one of three status panels
 * (resources, construction or complete) and fills the header image and three localized text
 * fields. In the resources state, each required item gets an icon slot showing the amount needed,
 * the amount held, and whether the inventory covers it. A separate coin icon shows the coin cost
 * against the player's current coin. Inventory, stats and text lookups all go through
 * MonoSingleton instances. Every Display call hides all three panels before showing its own, so
 * exactly one is visible afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPlayerHouse : MonoBehaviour
{
    public Image headerImage;
    public Text titleText;
    public Text statusText;
    public Text furnishText;

    public IconResourceNeeded[] resourceButtons;
    public IconResourceNeeded resourceCoin;
    
    [Header("Category Objects")]
    public GameObject resourcePanel;
    public GameObject contructionPanel;
    public GameObject completePanel;

    /// <summary>
    /// Finds the inventory entry with the same item ID and rarity. Returns true only when that
    /// entry exists and holds at least the requested amount; for example, needing 5 while holding 3
    /// gives false, and a missing entry also gives false.
    /// </summary>
    private bool CheckItemInInv(ItemInstance itemToFind)
    {
        bool found = false;

        ItemInstance invItem = MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(itemToFind.item.itemID, itemToFind.rarity);
        
        if (invItem == null)
        {
            return false;
        }

        if (invItem.amount >= itemToFind.amount)
        {
            found = true;
        }

        Debug.Log("[PLAYER HOUSE BTN] Found Item: " + found);
        return found;
    }

    private void DisableAllStatusPanels()
    {
        resourcePanel.SetActive(false);
        contructionPanel.SetActive(false);
        completePanel.SetActive(false);
    }

    private void ToggleStatusPanel(GameObject panelOn)
    {
        DisableAllStatusPanels();
        panelOn.SetActive(true);
    }

    /// <summary>
    /// On null mats it logs a warning, returns false and leaves the panels as they were, so the
    /// caller can tell the button was not set up. Otherwise it shows the resource panel first and
    /// then fills its icons.
    /// </summary>
    public bool DisplayButtonResources(PlayerHouseUpgradeMats requiredItems)
    {
        if (requiredItems == null)
        {
            Debug.LogWarning("ButtonPlayerHouse is being given NULL upgrade mats. Something is going wrong in the PlayerHousePanels script. Have you assigned IDs in inspector?");
            return false;
        }

        ToggleStatusPanel(resourcePanel);
        DisplayResources(requiredItems);

        return true;
    }

    public void DisplayButtonConstruction()
    {
        ToggleStatusPanel(contructionPanel);
    }

    public void DisplayButtonComplete()
    {
        ToggleStatusPanel(completePanel);
    }

    /// <summary>
    /// A null sprite keeps the header image already shown. A null or empty text ref blanks its
    /// field, so text from an earlier call never lingers.
    /// </summary>
    public void DisplayKeyInfo(Sprite headerImg, string titleRef, string statusRef, string furnishRef)
    {
        Debug.Log("[PLAYER HOUSE] displaying button key info:" + titleRef + statusRef + furnishRef);

        if (headerImg != null)
        {
            headerImage.sprite = headerImg;
        }

        if (!string.IsNullOrEmpty(titleRef))
        {
            titleText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText(titleRef);
        }
        else
        {
            titleText.text = "";
        }

        if (!string.IsNullOrEmpty(statusRef))
        {
            statusText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText(statusRef);
        }
        else
        {
            statusText.text = "";
        }

        if (!string.IsNullOrEmpty(furnishRef))
        {
            furnishText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText(furnishRef);
        }
        else
        {
            furnishText.text = "";
        }
    }


    /// <summary>
    /// Icon slots pair with itemsNeeded by index. Slots past the end of itemsNeeded are hidden, as
    /// are entries flagged noItem or with an empty itemID. For example, with 4 buttons and 2
    /// entries, slots 2 and 3 are hidden. If itemsNeeded is null, the item slots keep whatever
    /// state they already had.
    /// </summary>
    private void DisplayResources(PlayerHouseUpgradeMats requiredItems)
    {
        // Items

        if (requiredItems.itemsNeeded != null)
        {
            for (int i = 0; i < resourceButtons.Length; i++)
            {
                // If we've got more buttons than "needed items", turn them off
                if (i >= requiredItems.itemsNeeded.Length)
                {
                    resourceButtons[i].gameObject.SetActive(false);
                    continue;
                }

                // Check if space in array is empty
                if (requiredItems.itemsNeeded[i].noItem || string.IsNullOrEmpty(requiredItems.itemsNeeded[i].itemID))
                {
                    resourceButtons[i].gameObject.SetActive(false);
                    continue;
                }

                EnableResourceIcon(requiredItems.itemsNeeded[i], resourceButtons[i]);
            }
        }

        //Coin
        if (requiredItems.coinsNeeded > 0)
        {
            // The coin icon appears only for a positive cost; zero or a negative cost hides it.
            resourceCoin.gameObject.SetActive(true);

            bool affordable = false;

            if (MonoSingleton<DelusionStats>.Instance.CheckEnoughCoin(requiredItems.coinsNeeded))
            {
                affordable = true;
            }

            // Passes no sprite, followed by the cost, the current coin total and the affordability
            // flag from CheckEnoughCoin.
            resourceCoin.EnableIcon(null, requiredItems.coinsNeeded, MonoSingleton<DelusionStats>.Instance.characterStats.coin, affordable);
        }
        else
        {
            resourceCoin.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Creates an item instance from the mats only to get the sprite and required amount for
    /// display. The held amount is shown as 0 when the inventory has no matching entry.
    /// </summary>
    private void EnableResourceIcon(ItemUpgradeMats itemUpgradeMats, IconResourceNeeded iconResourceNeeded)
    {
        ItemInstance createdItem = MonoSingleton<DelusionInventory>.Instance.CreateItem(itemUpgradeMats.itemID, 
            itemUpgradeMats.rarity, itemUpgradeMats.amount);

        ItemInstance inventoryItem = MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(itemUpgradeMats.itemID, 
            itemUpgradeMats.rarity);

        iconResourceNeeded.gameObject.SetActive(true);
        iconResourceNeeded.EnableIcon(createdItem.ReturnItemSprite(), createdItem.amount, 
            inventoryItem == null ? 0 : inventoryItem.amount, CheckItemInInv(createdItem));
    }
}

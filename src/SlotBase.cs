/*
 * Base for inventory UI slots that show either an item or a quest task. Setting itemInst redraws
 * the icon, amount, price, name and upgrade-material fields, refreshes an open tooltip, then calls
 * the OnItemChange hook; SetQuest redraws the same slot for a task. Pointer and selection events
 * show and hide an InfoContextual tooltip. A button click calls OnUse and a right-click calls
 * OnAlternate, which subclasses override. Several displays depend on the inventory's selection
 * mode and the open character panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class SlotBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerClickHandler
{
    [SerializeField]
    protected Image image;
    [SerializeField]
    protected Text amountText;
    [SerializeField]
    protected Button button;

    [SerializeField]
    protected InfoContextual infoContextual; 

 // selections
    [SerializeField]protected GameObject coinAmtParent;
    [SerializeField]protected Text itemCost;

    [SerializeField]protected GameObject itemNameParent;
    [SerializeField]protected Text itemName;


    // upgrade display
    [SerializeField]protected GameObject upgradeMatParent;
    [SerializeField]protected Image upgradeMatImage;
    [SerializeField]protected Text upgradeMatAmt;
    // quest display
    [SerializeField]protected GameObject questNameParent;
    [SerializeField]protected Text questName;
    // hide slot if unavailable _ in notes
    [SerializeField] protected CanvasGroup canvasGroup;

    /// <summary>
    /// Tracks hover so that a redraw can hide and reshow the tooltip for the new content.
    /// </summary>
    protected bool isPointerOver;

    [HideInInspector] public bool canClick = true;

    protected Color normalColour = Color.white;
    /// <summary>
    /// Fully transparent, so an empty slot's icon disappears.
    /// </summary>
    protected Color disabledColour = new Color(1, 1, 1, 0);
    /// <summary>
    /// Half alpha marks a stackable item with no units left.
    /// </summary>
    protected Color depletedColour = new Color(1, 1, 1, .5f);

    protected ItemInstance _itemInst;
    protected Task _task;

    public ItemInstance itemInst
    {
        get => _itemInst;
        set
        {
            _itemInst = value;

            // Any value ItemNull treats as empty clears the display, so a slot holding an item
            // with an empty ID looks the same as one holding null.
            if (ItemNull(_itemInst)) SetNull();
            else SetItem();

            // Exit then enter hides and reshows the tooltip so that it describes the new item.
            // Neither method reads its event argument, so null is passed.
            if (isPointerOver)
            {
                OnPointerExit(null);
                OnPointerEnter(null);
            }

            OnItemChange();
        }
    }

    public bool ItemNull(ItemInstance itemInst)
    {
        // The checks run in this order so that item is never read on a null instance and itemID is
        // never read on a null item.
        if (itemInst == null) return true;
        if (itemInst.item == null) return true;
        if (itemInst.item.itemID == "Null_Item") return true;
        if(string.IsNullOrEmpty(itemInst.item.itemID)) return true;
        return false;
    }

    // making sure that itemSlot doesnt disappear if there is an error
    void Awake()
    {
      
        // Runs the setter on the current value so the display is drawn once before the slot is
        // used.
        itemInst = _itemInst;

    }

    void Start()
    {
        if(button != null)
        {
            // Left clicks reach OnUse through the button; right clicks come through
            // OnPointerClick.
            button.onClick.AddListener(OnUse);
        }
        else
        {
            Debug.LogError(gameObject.name + "Button not found.");
        }
    }

    void SetNull()
    {
       
        // On the quest panel an empty item leaves the slot untouched, so the quest icon and title
        // drawn by SetQuest survive.
        if(MonoSingleton<DelusionCharPanels>.Instance.activeCharPanel == DelusionCharPanels.ActiveCharacterPanel.quest)
        {
            return;
        }
        image.sprite = null;
        image.color = disabledColour;
        if(amountText != null)
        {
            amountText.enabled = false;
        }

        if(itemCost != null)
        {
            itemCost.text = null;
        }

        if(itemName != null)
        {
            itemName.text = null;
        }

         if(upgradeMatImage != null)
        {
            upgradeMatImage.sprite = null;
            upgradeMatImage.color = disabledColour;
        }

        if(upgradeMatAmt != null)
        {
            upgradeMatAmt.text = null;
        }

        
    }

    void SetItem()
    {



        image.sprite = _itemInst.ReturnItemSprite();
        image.color = normalColour;
        if (_itemInst.item.isStackable && amountText != null)
        {
            amountText.enabled = true;
            amountText.text = _itemInst.amount.ToString();
        }
        else if(amountText != null)
        {
            amountText.enabled = false;
        }

        




        // A stackable item with amount 0 shows its icon at half alpha and a count of 0.
        if (_itemInst.item.isStackable && _itemInst.amount < 1)
        {
            image.color = depletedColour;
        }
        else
        {
            image.color = normalColour;
        }

        if(itemCost != null)
        {
            itemCost.text = CalculateValue();
        }
        if(itemName != null)
        {
            itemName.text = itemInst.ReturnItemName();
        }

        if(questNameParent != null)
        {
            questNameParent.SetActive(false);
        }
        if(itemNameParent != null)
        {
            itemNameParent.SetActive(true);
        }

        // In upgrade selection the slot shows the material icon and the count from
        // ReturnUpgradeMatsNeeded in place of the coin price. upgradeMatImage and upgradeMatAmt
        // are read whenever upgradeMatParent is set.
        if(MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.UpgradeSelect && upgradeMatParent != null)
        {
            upgradeMatParent.SetActive(true);
            upgradeMatImage.color = normalColour;
            upgradeMatImage.sprite = CalculateUpgradeSprite();
            upgradeMatAmt.text = _itemInst.ReturnUpgradeMatsNeeded().amount.ToString();
            if(coinAmtParent != null)
            {
                coinAmtParent.SetActive(false);
            }
        }
        else
        {
            if(upgradeMatParent != null)
            {
                // Outside upgrade selection the coin price is shown again, but only on slots that
                // have an upgrade-material parent.
                if(coinAmtParent != null)
            {
                coinAmtParent.SetActive(true);
            }
            upgradeMatParent.SetActive(false);
            }
        }

    }

    public void ItemSlotInteractible(bool isActive)
    {
        if(isActive)
        {
            canClick = true;
            if(canvasGroup != null)
            {
                canvasGroup.alpha = 1;
            }
        }
        else
        {
            canClick = false;
            if(canvasGroup != null)
            {
                canvasGroup.alpha = .5f;
            }
        }
    }

    public void SetQuest(Task newTask)
    {
        // Stores the task for SetQuestData and for the quest tooltip that ShowTooltip shows.
        _task = newTask;
        if(questNameParent != null)
        {
            questNameParent.SetActive(true);
        }
        if(itemNameParent != null)
        {
            itemNameParent.SetActive(false);
        }
        if(coinAmtParent != null)
        {
            coinAmtParent.SetActive(false);
        }
        if(upgradeMatParent != null)
        {
            upgradeMatParent.SetActive(false);
        }

        if (isPointerOver)
        {
            OnPointerExit(null);
            OnPointerEnter(null);
        }
 
        SetQuestData();
        ItemSlotInteractible(true);
    }

    void SetQuestData()
    {
        
        image.sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(_task.taskSpriteID);
        image.color = normalColour;
        amountText.enabled = false;
            if(questName != null)
            {
                questName.text = _task.taskTitle;
            }
    }

    Sprite CalculateUpgradeSprite()
    {
        if(_itemInst == null) Debug.LogError("[SlotBase: _itemInst IS NULL!");
        else
        {
          Debug.Log("[SlotBase]: checking itemInst: " + _itemInst.ReturnItemName());
       Debug.Log("[SlotBase]: Item Needed ID: " + _itemInst.ReturnUpgradeMatsNeeded().itemID);
        Debug.Log("[SlotBase]: Item Needed Rarity: " + _itemInst.ReturnUpgradeMatsNeeded().rarity);
        }
        Debug.Log("Calculating upgr. sprite. checking itemInst: " + _itemInst.ReturnItemName() + "Item Needed ID: " + _itemInst.ReturnUpgradeMatsNeeded().itemID +
        "Item Needed Rarity: " + _itemInst.ReturnUpgradeMatsNeeded().rarity);
        // The sprite key is the needed material's item ID with its rarity's string form appended,
        // with no separator.
        string _id = _itemInst.ReturnUpgradeMatsNeeded().itemID + _itemInst.ReturnUpgradeMatsNeeded().rarity;
        return MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(_id);
    }

    string CalculateValue()
    {
       
        // Both prices come from the item's buy value and barter value; Sell mode shows the sell
        // price and every other mode the buy price.
        int amt = DelusionStats.Instance.CalculateSellPrice(itemInst.ReturnItemBuyValue(), _itemInst.barterValue);
        int buyAmt = DelusionStats.Instance.CalculateBuyPrice(itemInst.ReturnItemBuyValue(), _itemInst.barterValue);
        if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.Sell) 
        {
            return amt.ToString();
        }
        else 
        {
            return buyAmt.ToString();
        }
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Right)
        {
            OnAlternate();
            Debug.Log("PointerClickRight");
        }
        
    }

    protected virtual void OnValidate()
    {
        if (image == null)
        {
            // In the editor, missing references are filled from the first child's Image, the first
            // Text found in the children and a Button on this object.
            image = gameObject.transform.GetChild(0).gameObject.GetComponent<Image>();
        }

        if (amountText == null)
        {
            amountText = GetComponentInChildren<Text>();
        }

        if (button == null)
        {
            button = GetComponent<Button>();
        }
    }

    protected virtual void OnDisable()
    {
        // A slot disabled while hovered hides its tooltip and clears the selection, so the tooltip
        // does not stay open.
        if (isPointerOver)
        {
            OnPointerExit(null);
        }
    }

    protected virtual void OnDestroy()
    {
        if(button != null)
        {
           // Removes every listener on the button, not only the OnUse one added in Start.
           button.onClick.RemoveAllListeners(); 
        }
        
    }

    /// <summary>
    /// Hook run after every itemInst assignment, once the display and tooltip have been redrawn.
    /// </summary>
    public virtual void OnItemChange()
    {
   
    }

    public virtual void OnUse()
    {
 
    }

    public virtual void OnAlternate()
    {

    }

    public void ShowTooltip()
    {
        if(infoContextual == null)
        {
            return;
        }
        // In quest selection mode the tooltip shows the stored task; otherwise it shows the item,
        // even when that item is empty.
        if(MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.Quests)
        {
            infoContextual.ShowQuestTooltip(_task);
        }
        else
        {
            infoContextual.ShowTooltip(_itemInst);
        }
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        isPointerOver = true;

        // Hovering also selects this slot so that hover and selection stay in step; OnPointerExit
        // clears the selection again.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
        // An empty slot shows a tooltip only in quest mode, where the content is a task.
        if (!DelusionInventory.instance.CheckItemNull(itemInst))
        {
            ShowTooltip();
        }
        else
        {
            if (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode == DelusionInventory.SelectionMode.Quests)
            {
                ShowTooltip();
            }
        }

   
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        
        isPointerOver = false;

        if(UnityEngine.EventSystems.EventSystem.current != null)
        {UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);}
        

        if(infoContextual != null)
        {
            infoContextual.HideTooltip();
        }
        
    }

    public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        // Selection events, such as from keyboard or gamepad navigation, show the tooltip without
        // the empty-item check that OnPointerEnter makes.
        Debug.Log("show tooltip for " + gameObject.name);
        ShowTooltip();
       
    }

    public void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        if(infoContextual != null)
        {
            infoContextual.HideTooltip();
        }
    }
}

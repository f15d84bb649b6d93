/*
 * Runs a world item the player collects by walking into its trigger. On contact it triggers a
 * quest, applies an instant coin, glimmer or lockpick effect, or stores the item in the inventory,
 * and except for quest-only items it hides the item once taken. A RespawnTimer holds whether the
 * item is present and how many days remain: day events count down, and rest calls CheckRespawn to
 * bring the item back. Only a changed timer is saved, and restoring hides a collected item again.
 */
using UnityEngine;

public class ItemPickup : MonoBehaviour, ISaveable
{
    /// <summary>
    /// Only when true does the pickup subscribe to day and rest events and get a new countdown on
    /// collection; otherwise CheckRespawn never brings a collected item back.
    /// </summary>
    public bool canRespawn;
    [Header("Respawn Timer")]
    public RespawnTimer respawn = new RespawnTimer();
    /// <summary>
    /// Given to the timer as the new countdown when a present item is collected, and passed to
    /// CheckIfDaysPassed when the player rests.
    /// </summary>
    public int maxDaysUntilRespawn = 2;

    [Header("Variables")]
    public AudioClip itemPickupSound;
    public ItemInstance itemInstance;
    public BoxCollider boxCollider; // set when respawned or on start if null
    public GameObject itemModel; // deactivates when collected

    [Header("Variable Graphics")]
    [Tooltip("This basically allows us to swap between two types of model, based either on an item 'amount' threshold or a 'rarity' threshold. ")]
    public bool hasUpgradeGraphics; // for models that have separate graphics based on amount of items, ie boots
    public int amountToUpgrade;
    /// <summary>
    /// The rarity test runs even when amountToUpgrade is zero or less. Either test alone selects
    /// the upgraded set: with a threshold of 3, an amount of 4 is enough.
    /// </summary>
    public ItemRarity rarityToUpgrade;
    public GameObject[] upgradeGraphicsOff;
    public GameObject[] upgradeGraphicsOn;
    private bool isAdding;
    /// <summary>
    /// Set by Start so that OnEnable only subscribes on later enables. Unity calls OnEnable before
    /// Start on first activation, so without this flag the first enable would subscribe twice.
    /// </summary>
    private bool hasBeenInitialized;

    void Start()
    {
        if (GetComponent<BoxCollider>() != null) 
        {
            boxCollider = GetComponent<BoxCollider>();
        }
        if (respawn == null) { respawn = new RespawnTimer(); }

        if(canRespawn)
        {
             DelusionDayNight.Instance.DayPassed += DayPassed;
             DelusionDayNight.Instance.OnRest += PlayerRest;
             hasBeenInitialized = true;
        }
        
    }

    private void OnEnable()
    {
        // for persistence
        if (!respawn.IsActive())
        {
            NullifyItem();
        }
        SetupVariableGraphics();

        if(canRespawn && hasBeenInitialized)
        {
             DelusionDayNight.Instance.DayPassed += DayPassed;
             DelusionDayNight.Instance.OnRest += PlayerRest;
        }
    }

    private void SetupVariableGraphics()
    {
        if(!hasUpgradeGraphics)
        {
            return;
        }
          
        bool test = false;
        if(amountToUpgrade >0 && itemInstance.amount >= amountToUpgrade) 
        {test = true;} 

        if(itemInstance.rarity >= rarityToUpgrade) 
        { test = true;} 

        if(test)
        {
             DelusionManager.instance.ToggleObjectArray(upgradeGraphicsOff, false);
             DelusionManager.instance.ToggleObjectArray(upgradeGraphicsOn, true);
        }
        else
        {
             DelusionManager.instance.ToggleObjectArray(upgradeGraphicsOff, true);
             DelusionManager.instance.ToggleObjectArray(upgradeGraphicsOn, false);
        }


    }

    private void OnDisable()
    {
        if(DelusionDayNight.Instance != null && canRespawn)
        {
            DelusionDayNight.Instance.DayPassed -= DayPassed;
            DelusionDayNight.Instance.OnRest -= PlayerRest;
        }
      

    }

    void StoreItem()
    {
        if (isAdding) return;

        isAdding = true;

        // The item is hidden and its quest triggered only when the inventory accepts it; a refused
        // item stays in the world.
        if (DelusionInventory.Instance.StoreItem(itemInstance))
        {
            NullifyItem();
            TriggerQuest(false);
        }

        isAdding = false;
    }

    void PlayerRest()
    {
        CheckRespawn();
    }

    private void DayPassed()
    {
        if(canRespawn)
        {
            if(respawn.daysUntilRespawn > 0)
            {
                respawn.ReduceDaysUntilSpawn();
            }
        }
    }

    public void CheckRespawn()
    {
        // as this script is attached to many things, respawning must not be active to respawn
        if(!respawn.IsActive()) 
        {
            if(canRespawn)
        {
            if(respawn.CheckIfDaysPassed(maxDaysUntilRespawn))
            {
                RespawnItem();
                return;
            }
            if(!respawn.IsActive() && canRespawn && respawn.daysUntilRespawn <=0)
            {
                RespawnItem();
            }
        }
        }
    }

    void RespawnItem()
    {
        respawn.ToggleActivate(true);
       
        if(boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }
        boxCollider.enabled = true;
        if(itemModel != null)
        {
            itemModel.SetActive(true);
        }
        else
        {
            Debug.Log("ItemModel is null " + gameObject.name);
        }
    }

    void NullifyItem()
    {
        // Captured before deactivating so the countdown is reset only when a present item is
        // collected. Hiding an already collected item on enable or restore keeps its saved count.
        bool wasActive = respawn.IsActive();
        respawn.ToggleActivate(false);
        if(canRespawn && wasActive)
        {
            respawn.OverrideDaysUntilSpawn(maxDaysUntilRespawn); 
        }
        if(boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }
        boxCollider.enabled = false;
        if(itemModel != null)
        {
            itemModel.SetActive(false);
        }
        else
        {
            Debug.Log("ItemModel is null " + gameObject.name);
        }
    }

    public void InstantUse()
    {
        

        int amt = itemInstance.amount;
        // Clamped so the effect gives between 1 and 999: an amount of 0 gives 1, and an amount of
        // 1500 gives 999.
        amt = Mathf.Clamp(amt, 1, 999);

        switch (itemInstance.instantUse)
        {
        case ItemInstance.InstantUse.Coin:
            DelusionStats.Instance.ChangeCoin(amt, true, false);
            CoinCounterDisplay.instance.RevealCoinDisplay();
            break;
        case ItemInstance.InstantUse.Delusion:
            DelusionStats.Instance.IncreaseGlimmers(amt, true, true);
            break;
        case ItemInstance.InstantUse.Pick:

            // With picks full the method returns early, so the item is not hidden, no quest is
            // triggered and the pickup can be touched again.
            if(DelusionStats.Instance.CheckIfPicksAreFull(true))
            {
                return;
            }
            DelusionStats.Instance.IncreaseLockpics(amt, true);
            break;
        default:
            Debug.LogError("Instant Use Item " + itemInstance.ReturnItemName() + " ERROR - wrong use type");
            break;
        }

        TriggerQuest(false);

        NullifyItem();
    }

    void TriggerQuest(bool mustHaveQuest)
    {
        QuestObject questObj = GetComponent<QuestObject>();
        if(questObj != null)
        {
            questObj.TriggerTask();
        }
        else
        {
            if(mustHaveQuest)
            {
                Debug.LogError("[ITEM] - missing QuestObject script! Quest not triggered!");
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && respawn.IsActive())
        {
             
            // QuestOnly items trigger their quest but are neither hidden nor stored, so they stay
            // present.
            if (itemInstance.instantUse == ItemInstance.InstantUse.QuestOnly)
            {
                TriggerQuest(true);
            }
            else if (itemInstance.instantUse != ItemInstance.InstantUse.None) InstantUse();
            else StoreItem();


            // The sound plays on every contact with a present item, whether or not the pickup was
            // actually taken.
            if (itemPickupSound != null)
            {
                DelusionAudio.Instance.PlayAudio(itemPickupSound);
            }
        }
    }

    object ISaveable.CaptureState()
    {
        if(respawn == null) 
        { 
            return null;
        }
        // An unchanged timer saves as null, so untouched pickups add nothing to the save data.
        if(!respawn.CheckDefaultChanged())
        {
            return null;
        }
        return respawn;

    }

    void ISaveable.RestoreState(object state)
    {
        // State that is not a RespawnTimer, null included, keeps the current timer; either way a
        // collected item is hidden again.
        if (state is RespawnTimer)
        {
            respawn = (RespawnTimer)state;
        }
        if(!respawn.IsActive())
        {
            NullifyItem();
        }
    }

}

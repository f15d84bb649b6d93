/*
 * Runs a harvestable plant or creature that the player uses rather than walks into. A use while
 * present plays sound and animation, sets the respawn countdown and stores the item; once the
 * inventory accepts it, the flower graphics swap to their picked state. A use while picked only
 * shows a note. Day events count down only while picked, and both rest and each enable call
 * CheckRespawn to restore the flowers. An optional look target holds the player until
 * AnimComplete, and only a changed timer is saved.
 */
using UnityEngine;

public class PlantPickup : UsableBase, ISaveable
{
    public bool canRespawn;
    [Header("Respawn Timer")]
    public RespawnTimer respawn = new RespawnTimer();
    /// <summary>
    /// Raised by one in hard mode when OnStart runs, so 3 becomes 4.
    /// </summary>
    public int maxDaysUntilRespawn = 3;

    [Header("Force look target. Cancelled by anim complete.")]
    public Transform lookTarget;

    [Header("Variables")]
    public AudioClip itemPickupSound;
    public ItemInstance itemInstance;
    public Animator plantAnim;
    public GameObject itemModel;
    public GameObject[] flowerGraphics; // turned off or on post anim
    public GameObject[] inactiveGraphics;
    /// <summary>
    /// ToggleOnUse swaps the graphics when the item is stored, ToggleAfterAnim waits for
    /// AnimComplete, and None swaps neither; RespawnItem restores them in every mode.
    /// </summary>
    public ToggleGraphicsType toggleGraphicsType = ToggleGraphicsType.ToggleOnUse;


    public bool isAdding;

    [Header("Passive Creatures")]
    public bool isCreature;
    private bool hasBeenInitialized;

    public override void OnStart()
    {
        if(DelusionManager.Instance.CheckHardMode())
        {
            maxDaysUntilRespawn++;
        }
        base.OnStart();
        if (respawn == null) { respawn = new RespawnTimer();}
        
            DelusionDayNight.Instance.DayPassed += DayPassed;
            DelusionDayNight.Instance.OnRest += PlayerRest;
            hasBeenInitialized = true;

    }

    private void OnEnable()
    {
        // for persistence
        if (!respawn.IsActive())
        {
            NullifyItem();
        }

        // Set by OnStart, so OnEnable subscribes only on enables after OnStart has made the first
        // subscription.
        if(hasBeenInitialized)
        {
            DelusionDayNight.Instance.DayPassed += DayPassed;
            DelusionDayNight.Instance.OnRest += PlayerRest;
        }

        // Checking on each enable lets a plant whose countdown already reached zero come back
        // without waiting for a rest.
        CheckRespawn();
        
    }

    private void OnDisable()
    {
        if(DelusionDayNight.Instance != null)
        {
            DelusionDayNight.Instance.DayPassed -= DayPassed;
            DelusionDayNight.Instance.OnRest -= PlayerRest;
        }
    }

    void Update()
    {
    }

    void PlayerRest()
    {
        CheckRespawn();
    }

    private void DayPassed()
    {
        if(!respawn.IsActive())
        {
            if(canRespawn && respawn.daysUntilRespawn > 0)
            {
                respawn.ReduceDaysUntilSpawn();
            }
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();
        if (respawn.IsActive())
        {
            ActivateObject();
        }
        else
        {
            PlantAlredyPicked();
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        PickPlant();
    }

    void PlantAlredyPicked()
    {
        Debug.Log("item respawn time left: " + respawn.respawnTimer);
        if (isCreature) DelusionNote.Instance.StartNewNote(DelusionItemDatabase.Instance.ReturnSprite("IconAlchemy"), DelusionTextFiles.Instance.GetText("NOTE_CREATURE_EMPTY"));
        else DelusionNote.Instance.StartNewNote(DelusionItemDatabase.Instance.ReturnSprite("IconAlchemy"), DelusionTextFiles.Instance.GetText("NOTE_HERB_PICKED"));

    }

    void PickPlant()
    {
        if (itemPickupSound != null) DelusionAudio.Instance.PlayAudio(itemPickupSound);
        
        if(isCreature) plantAnim.SetTrigger("activate");

        if(canRespawn)
        {
            // The countdown is set here because NullifyItem in this class never sets it.
            respawn.OverrideDaysUntilSpawn(maxDaysUntilRespawn);
        }

        // The player is disabled and turned to the target before storing, so the restore below or
        // AnimComplete can undo it.
        if(lookTarget != null)
        {
            MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PLAYER_DISABLED);
            MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget) ;
        }
       
        StoreItem();

        if(lookTarget != null && !isCreature && respawn.IsActive())
        {
            // The item was refused, so no animation will call AnimComplete; restore control here.
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
            MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
        }
    }

    void StoreItem()
    {
        // Guards against a second run while the inventory call is in progress. The plant is hidden
        // only if the inventory accepts the item.
        if (isAdding) return;
        isAdding = true;
        if (DelusionInventory.Instance.StoreItem(itemInstance))
        {
            NullifyItem();
        }
        isAdding = false;
    }

    public void CheckRespawn()
    {
        // as this script is attached to many things, respawning must not be active to respawn
        if(!respawn.IsActive()) 
        {
            if(canRespawn)
        {
            // Either the timer's own check against the maximum or a countdown at or below zero
            // respawns the plant.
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
         Debug.Log("RESPAWN PLANT DELAY");
        respawn.ToggleActivate(true);
        // The animator's active bool and both graphics sets return to the present state regardless
        // of toggleGraphicsType.
        if(plantAnim != null) plantAnim.SetBool("active", true);
        if(flowerGraphics != null)
        {
            foreach(GameObject obj in flowerGraphics)
            {
                obj.SetActive(true);
            }
        }
          if(inactiveGraphics != null)
        {
            foreach(GameObject obj in inactiveGraphics)
            {
                obj.SetActive(false);
            }
        }
    }

    void NullifyItem()
    {
        // Unlike ItemPickup, hiding never touches the countdown, so restore and enable keep the
        // saved count.
        respawn.ToggleActivate(false);
        if(plantAnim != null) plantAnim.SetBool("active", false);
        if(flowerGraphics != null && toggleGraphicsType == ToggleGraphicsType.ToggleOnUse)
        {
            foreach(GameObject obj in flowerGraphics)
            {
                obj.SetActive(false);
            }
        }
        else
        {
                Debug.Log("ItemModel is null " + gameObject.name);
        } 
        // Picked graphics are shown only for ToggleOnUse, and only when the array has entries.
        if(inactiveGraphics != null && toggleGraphicsType == ToggleGraphicsType.ToggleOnUse)
        {
            if(inactiveGraphics.Length > 0)
            {
                foreach(GameObject obj in inactiveGraphics)
            {
                obj.SetActive(true);
            }
            }
        }
    }

    /// <summary>
    /// Ends the forced look started in PickPlant, returns the game to RUNNING and performs the
    /// graphics swap for ToggleAfterAnim.
    /// </summary>
    public void AnimComplete()
    {
        if(lookTarget != null)
        {
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
             MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
        }

        if (flowerGraphics != null && toggleGraphicsType == ToggleGraphicsType.ToggleAfterAnim)
        {
            foreach (GameObject obj in flowerGraphics)
            {
                obj.SetActive(false);
            }
        }
        if (inactiveGraphics != null && toggleGraphicsType == ToggleGraphicsType.ToggleAfterAnim)
        {
            if (inactiveGraphics.Length > 0)
            {
                foreach (GameObject obj in inactiveGraphics)
                {
                    obj.SetActive(true);
                }
            }
        }
    }

    object ISaveable.CaptureState()
    {
        if(respawn == null) 
        { 
            return null;
        }
        // An unchanged timer saves as null, so untouched plants add nothing to the save data.
        if(!respawn.CheckDefaultChanged())
        {
            return null;
        }
        return respawn;

    }

    void ISaveable.RestoreState(object state)
    {
        // Non-timer state, null included, keeps the current timer; a picked plant is then hidden
        // again.
        if (state is RespawnTimer)
        {
            respawn = (RespawnTimer)state;
        }
        if(!respawn.IsActive())
        {
            NullifyItem();
        }
    }

    public enum ToggleGraphicsType
    {
        ToggleOnUse,
        ToggleAfterAnim,
        None
    }
}

/*
 * Scene chest that, when used, may first run a lockpick dice roll. It then plays an opening
 * animation while the game is held in the SPEECH state and the view is forced toward lookTarget.
 * Afterwards it gives the player one random entry from randomItemInstances. Once that item is
 * stored, NullifyChest marks the SaveData active, and the save system persists it through
 * ISaveable. A chest that is already active on enable or on restore is snapped open instantly and
 * made inert. isOpening blocks a second use while the animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;


/// <summary>
/// OnStart fetches LockStats with GetComponent, so the attribute makes sure the component exists.
/// </summary>
[RequireComponent(typeof(LockStats))]
public class ItemChest : UsableBase, ISaveable
{
    [Header("Will randomly select one item.")]
    public ItemInstance[] randomItemInstances;
    public bool longOpenAnim;
    [Header("locked?")]
    public LockStats lockStats;

    [Header("Assign:")]
    public AudioSource chestOpenSound;
    public Animator chestAnim;
    public Transform lookTarget;

    BoxCollider trigger;
    GameObject player;
    public GameObject[] chestEffects;

    /// <summary>
    /// OpenChest overwrites this before every wait: 2.5 seconds for the long animation, 2.2 for the
    /// short one.
    /// </summary>
    float chestOpenTime = 2.2f;
    
    bool isOpening = false;
    bool isAdding = false;

    [HideInInspector]
    public SaveData saveData = new SaveData();

    public override void OnStart()
    {
        base.OnStart();
        trigger = GetComponent<BoxCollider>();
        lockStats = GetComponent<LockStats>();
        
        if(randomItemInstances.Length < 1)
        {
            Debug.LogError("[ERROR]: chest " + gameObject.name + " has no items assigned!");
        }
    }

    private void OnEnable() 
    {
        if(saveData.IsActive())
        {
            NullifyChest(true);
        }
    }

    /// <summary>
    /// instant is true on enable or restore, where the instantOpen trigger skips the animation. It
    /// is false after a live open that already animated. Either way the chest is unlocked, marked
    /// active, its trigger is disabled and its effects are hidden.
    /// </summary>
    void NullifyChest(bool instant)
    {
        chestAnim.SetBool("isOpen", true);

        if(instant)
        {
            chestAnim.SetTrigger("instantOpen");
        }

        lockStats.isLocked = false;
        saveData.ToggleActivate(true);

        if(trigger != null)
        {
            trigger.enabled = false;
        }

        foreach(GameObject fx in chestEffects)
        {
            fx.SetActive(false);
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        // An already looted or currently opening chest ignores use.
        if(!saveData.IsActive() && !isOpening)
        {
            if(lockStats.isLocked)
            {
                StartUnlock();
            }
            else
            {
                // Any pending coroutine on this chest is stopped so only one open sequence runs at
                // a time.
                StopAllCoroutines();
                StartCoroutine(OpenChest());
            }
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
    }

    void StartUnlock()
    {
        // The listener is only added when StartLockpickRoll reports that a roll actually began.
        if(DelusionDiceRoll.Instance.StartLockpickRoll(lockStats.skillDifficulty))
        {
            StopAllCoroutines();
            DelusionManager.Instance.PlayerForcedLook(lookTarget);
            DelusionDiceRoll.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }
    }

    void OnRollComplete(bool isSuccess)
    {
        // Clears every listener on the shared event, so this chest reacts to one roll result only.
        DelusionDiceRoll.Instance.OnDiceRollComplete.RemoveAllListeners();

        StopAllCoroutines();
        
        // On failure the view is released and the chest stays locked, so the player can use it
        // again and roll again.
        if(isSuccess)
        {
            StartCoroutine(OpenChest());
        }
        else
        {
            DelusionManager.Instance.CancelPlayerForcedLook();
        }
    }

    IEnumerator OpenChest()
    {
        Debug.Log("OpenChest!");

        isOpening = true;

        if(longOpenAnim)
        {
            chestAnim.SetTrigger("openLongTrig");
            chestOpenTime = 2.5f;
        }
        else
        {
            chestAnim.SetTrigger("openShortTrig");
            chestOpenTime = 2.2f;
        }

        chestAnim.SetBool("isOpen", true);
        chestOpenSound.PlayDelayed(0);

        DelusionManager.Instance.UpdateState(DelusionManager.GameState.SPEECH);
        DelusionManager.Instance.PlayerForcedLook(lookTarget);

        // WaitForSecondsRealtime counts unscaled time, so the wait is not stretched by
        // Time.timeScale.
        yield return new WaitForSecondsRealtime(chestOpenTime);

        DelusionManager.Instance.CancelPlayerForcedLook();
        DelusionManager.Instance.UpdateState(DelusionManager.GameState.RUNNING);
        
        isOpening = false;
        
        // ActivateObject runs before the item is stored, so it fires even if StoreItem then fails.
        ActivateObject();
        CollectItem();
    }

    void CollectItem()
    {
        Debug.Log("CollectItem!");

        if(!isAdding)
        {
            isAdding = true;
            // The integer Random.Range excludes its upper bound. With three entries the index is
            // 0, 1 or 2.
            int rndm = UnityEngine.Random.Range(0, randomItemInstances.Length);

            // If the store fails, the chest is not nullified and stays usable. A locked chest will
            // then need another roll, because isLocked is only cleared in NullifyChest.
            if(DelusionInventory.Instance.StoreItem(randomItemInstances[rndm], ItemPopupMode.ForcePopup))
            {
                NullifyChest(false);
            }

            isAdding = false;
        }
    }

    /// <summary>
    /// Returning null when the state still equals its default means untouched chests are not
    /// written to the save.
    /// </summary>
    object ISaveable.CaptureState()
    {
        if(saveData == null)
        {
            return null;
        }

        if(!saveData.CheckDefaultChanged())
        {
            return null;
        }

        return (saveData);
    }

    /// <summary>
    /// A state that is not SaveData leaves the current saveData in place; the active check then
    /// runs on whichever object remains.
    /// </summary>
    void ISaveable.RestoreState(object state)
    {
        if(state is SaveData)
        {
            saveData = (SaveData)state;
        }

        if(saveData.IsActive())
        {
            NullifyChest(true);
        }
    }
}

/*
 * Drives a door that can be locked, barred, item-locked or unlocked, and keeps the visible lock
 * props in step with DoorsDelusionStats.isLocked. PlayerUse ignores input while the animator is in
 * a non-resting clip, then routes by lock state: a lockpick dice roll, unbarring, an item check
 * from inventory, or opening. Opening plays a front or back swing, chosen by which side of
 * lookTarget the player or a passed user stands on. The public DoorOpenFront, DoorOpenBack and
 * DoorClosed methods clear isAnimating and set isOpen; nothing in this class calls them. Only the
 * lock state is saved, and restoring it rebuilds the lock props.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorsDelusion : UsableBase, ISaveable
{
    [Header("Door Variables")]
    bool isAnimating = false;
    bool isOpen = false;
    public DoorsDelusionStats doorStats;

    public Animator doorAnim;
    public GameObject silverLocks;
    public GameObject goldLocks; 
    public GameObject bar; 
    public GameObject itemLock;
    public AudioSource doorAudio;
    [Header("Looktarget determines the FORWARD pos")]
    public Transform lookTarget;
    [Header("Stays Open?")]
    public bool staysOpen = false;

    public override void OnStart()
    {
        base.OnStart();
        CalculateLock();
        if (doorStats == null)
        {
            Debug.LogError(gameObject.name + " is missing a DoorsDelusionStats script");
        }
    }

    private void OnEnable()
    {
        // Re-enabling always shows a closed door and clears both flags, even if the door was open
        // when it was disabled.
        ResetDoor();
    }

    public override void PlayerUse()
    {
        base.PlayerUse();
        if (CheckIsAnimating())
        {
            return;
        }
        switch (doorStats.isLocked)
        {
            case DoorsDelusionStats.IsLocked.Locked:
                StartUnlock();
                break;
            case DoorsDelusionStats.IsLocked.Barred:
                TryUnbarDoor();
                break;
            case DoorsDelusionStats.IsLocked.needItem:
                TryUseItem();
                break;
            default:   
                OpenDoor(); //it's unlocked or unbarred
                break;
        }
    }

    bool CheckIsAnimating()
    {
        // Only the first clip on layer 0 is read. A name in the resting list counts as idle, and
        // any other name counts as busy.
        AnimatorClipInfo[] clipInfo = doorAnim.GetCurrentAnimatorClipInfo(0);
        string clipString = clipInfo[0].clip.name;
        Debug.Log(clipInfo[0].clip.name);    
        // A mismatch with isAnimating is only logged; the animator clip alone decides the result.
        if (CheckAnimString(clipString))
        {
            //clip string is a "stillness" anim.
            if (isAnimating == true)
            {
                Debug.LogError("[DOOR BUG] - isAnimating bool is true, but door is not animating.");
            }
            if (DelusionManager.instance.debugMode)
            {
                Debug.Log("[DOOR 1] - Anim not playing.");
            }
            return false;
        }
        else
        {
            //clip string is an animation
            if (isAnimating == false)
            {
                Debug.LogError("[DOOR BUG] - isAnimating bool is false, but door IS animating.");
            }
            if (DelusionManager.instance.debugMode)
            {
                Debug.Log("[DOOR 1] - Anim playing, cancelling.");
            }
            return true;
        }
    }
    bool CheckAnimString(string stringToCheck)
    {
        // Resting clips. Any other clip name, such as an opening or closing clip, makes the door
        // refuse use, so a new resting clip must be added here.
        if (   stringToCheck == "openFront"
            || stringToCheck == "openBack"
            || stringToCheck == "barrierClosed"
            || stringToCheck == "Closed"
            || stringToCheck == "EmbDoor_Closed"
            || stringToCheck == "EmbDoor_OpenIdle"
            || stringToCheck == "EmbDoor_Unbar")
        {
            return true;
        }
        return false;
    }

    //override by details item pickups etc
    public override void ActivateObject()
    {
        base.ActivateObject();

    }

    public void UnlockDoor()
    {
        // Releases the forced look that a lockpick attempt starts, then updates the stats and
        // hides the lock props before opening.
        DelusionManager.Instance.CancelPlayerForcedLook();
        doorStats.ToggleLock(DoorsDelusionStats.IsLocked.Unlocked);
        CalculateLock();
        OpenDoor();
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.unlock);
    }

    public void CalculateLock()
    {
        // All four props are hidden first, so only the one matching the current state is shown.
        // Hard and brutal locks get gold, others silver. Only the barred and unbarred states also
        // set an animator pose.
        silverLocks.SetActive(false);
        goldLocks.SetActive(false);
        bar.SetActive(false);
        itemLock.SetActive(false);
        switch (doorStats.isLocked)
        {
            case DoorsDelusionStats.IsLocked.Locked:
                    if (doorStats.skillDifficulty == SkillDifficulty.brutal || doorStats.skillDifficulty == SkillDifficulty.hard)
                    {
                        goldLocks.SetActive(true);
                    }
                    else
                    {
                        silverLocks.SetActive(true);
                    }
                break;
            case DoorsDelusionStats.IsLocked.Barred:
                bar.SetActive(true);
                doorAnim.Play("barrierClosed");
                break;
            case DoorsDelusionStats.IsLocked.Unbarred:
                bar.SetActive(true);
                doorAnim.Play("Closed");
                break;
            case DoorsDelusionStats.IsLocked.needItem:
                itemLock.SetActive(true);
                break;
        }
    }

    void TryUseItem()
    {
        if (DelusionManager.instance.debugMode)
        {
            Debug.Log("[DOOR 2] - TryUseItem");
        }
        // With no item ID, the door stays item-locked until a script calls UnlockDoor.
        if (string.IsNullOrEmpty(doorStats.itemNeededID))
        {
            Debug.Log("There is no item assigned to this ItemDoor- it must be activated through script.");
            return;
        }

        ItemInstance item;
        // usesRarity requires the exact rarity; otherwise any rarity of that item ID matches.
        if (doorStats.usesRarity)
        {
            item = DelusionInventory.Instance.GetItemFromInventory(doorStats.itemNeededID, doorStats.itemNeededRarity);
        }
        else
        {   //get item of any rarity that matches itemID
            item = DelusionInventory.Instance.GetItemFromInvAnyRarity(doorStats.itemNeededID);
        }

        if(item == null)
        {
            DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_KEY", false);
            DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.locked);
        }
        else
        {
            Debug.Log("Door unlocked with item: " + item.ReturnItemName());
            if (doorStats.destroyItemOnUse)
            {
                // One unit is removed only when destroyItemOnUse is set.
                DelusionInventory.Instance.RemoveItem(item, 1, true);
            }
            UnlockDoor();
        }
    }

    void StartUnlock()
    {
        if (DelusionManager.instance.debugMode)
        {
            Debug.Log("[DOOR 2] - StartUnlock");
        }
        // The forced look and the listener are set only when a roll actually starts; the result
        // arrives later through OnRollComplete.
        if (DelusionDiceRoll.Instance.StartLockpickRoll(doorStats.skillDifficulty))
        {
            StopAllCoroutines();
            DelusionManager.Instance.PlayerForcedLook(lookTarget);
            DelusionDiceRoll.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }

    }

    void OnRollComplete(bool isSuccess)
    {
        // RemoveAllListeners clears every listener on the shared roll event, not only this door's.
        DelusionDiceRoll.Instance.OnDiceRollComplete.RemoveAllListeners();
        StopAllCoroutines();
        if (isSuccess)
        {
            UnlockDoor();
        }
        else
        {
            DelusionManager.Instance.CancelPlayerForcedLook();
        }
    }

    void TryUnbarDoor()
    {
        if (DelusionManager.instance.debugMode)
        {
            Debug.Log("[DOOR 2] - TryUnbarDoor");
        }
        // A barred door can be unbarred only from the side facing away from lookTarget's forward.
        // From the front, the barred note and locked sound play instead.
        if (!IsPlayerInFront())
        {
            StartUnbarDoor();
        }
        else
        {
            CantUnbar();
        }
    }
    void CantUnbar()
    {
        DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_BARRED", false);
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.locked);
    }

    void StartUnbarDoor()
    {
        // isAnimating stays true until a caller of DoorUnbarred moves the state on to Unbarred and
        // opens the door.
        doorAnim.SetTrigger("unbar");
        doorAnim.Play("barrierOpening");
        isAnimating = true;
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.unlock);
    }

    internal void DoorUnbarred()
    {
        // The stats change at once; opening follows after a 0.1 s wait.
        doorStats.ToggleLock(DoorsDelusionStats.IsLocked.Unbarred);
        StartCoroutine(DelayedOpen());
    }

    IEnumerator DelayedOpen()
    {
        yield return new WaitForSeconds(0.1f);
        OpenDoor();
    }

    /// <summary>
    /// Works as a toggle: an open door starts closing unless staysOpen is set. The audio restarts
    /// on every call, including the staysOpen case.
    /// </summary>
    public void OpenDoor(Transform user = null) //called from shortlist
    {
        if (DelusionManager.instance.debugMode)
        {
            Debug.Log("[DOOR 2] - OpenDoor");
        }
        ActivateObject();
        if (doorAudio)
        {
            doorAudio.Stop();
            doorAudio.Play();
        }
        if (isOpen && staysOpen)
        {
            return;
        }
        if (isOpen)
        {
            StartClose();
        }
        else
        {
            // With no user passed, the player's side decides the swing direction.
            if (user == null)
            {
                //if no user is passed, try activate player
                if (IsPlayerInFront())
                {
                    StartOpenFront();
                }
                else
                {
                    StartOpenBack();
                }
            }
            else
            {
                if (IsInFront(user))
                {
                    StartOpenFront();
                }
                else
                {
                    StartOpenBack();
                }
            }
        }
    }

    void ResetDoor()
    {
        StopAllCoroutines();
        isAnimating = false;
        isOpen = false;
        doorAnim.Play("Closed");
    }

    //"forward" checks..
    //lookTarget should be the same as the animation's "forward" pos
    bool IsInFront(Transform t)
    {
        //sets to true if no direction is checked
        if (lookTarget == null)
        {
            return true;
        }
        // Measures the angle between lookTarget's forward and the direction from lookTarget to t.
        // A point 2 m straight ahead gives 0° and counts as front; directly behind gives 180° and
        // counts as back; exactly sideways gives 90° and also counts as back.
        if (Vector3.Angle((t.position - lookTarget.transform.position), lookTarget.transform.forward) < 90) //anything under 90 will be in front
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    bool IsPlayerInFront()
    {
        return IsInFront(DelusionManager.Instance.GetPlayer(false).transform);
    }

    void StartOpenFront()
    {
        doorAnim.SetInteger("open", 1);
        doorAnim.Play("openingFront");
        isAnimating = true;
    }

    void StartOpenBack()
    {
        doorAnim.SetInteger("open", -1);
        doorAnim.Play("openingBack");
        isAnimating = true;
    }

    void StartClose()
    {
        // Only the animator parameter changes, with no Play call. isOpen stays true until
        // DoorClosed runs.
        doorAnim.SetInteger("open", 0);
        isAnimating = true;
    }

    public void DoorClosed()
    {
        doorAnim.SetInteger("open", 0);
        isAnimating = false;
        isOpen = false;
    }

    public bool IsClosed()
    {
        // Also false while any swing or unbar is running.
        return !isAnimating && !isOpen;
    }

    public void DoorOpenFront()
    {
        isAnimating = false;
        isOpen = true;
    }

    public void DoorOpenBack()
    {
        isAnimating = false;
        isOpen = true;
    }

    object ISaveable.CaptureState()
    {
        if(doorStats == null)
        {
            Debug.LogWarning("DOOR " + gameObject.name + " is messed up", gameObject);
            // A door without stats is saved as Unlocked.
            return DoorsDelusionStats.IsLocked.Unlocked;
        }
        return doorStats.isLocked;
    }

    void ISaveable.RestoreState(object state)
    {
        // Overwrites the lock state and rebuilds the props; whether the door is open is not part
        // of the saved state.
        doorStats.isLocked = (DoorsDelusionStats.IsLocked)state;

        //redo lock physical prefab
        CalculateLock();
    }
}

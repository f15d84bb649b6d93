/*
 * Runs a lockable door or bridge that the player uses. The lock state in DoorsDelusionStats picks
 * what a use does: Locked starts a lockpick dice roll, needItem checks the inventory for a key,
 * and every other state opens the door. Any successful unlock goes through UnlockDoor, which sets
 * the stats to Unlocked, refreshes the lock visuals and opens. Opening sets isAnimating, and only
 * DoorOpen or DoorClosed clear it; those two also swap the enemy nav mesh objects. Only the lock
 * enum is saved, and restoring Unlocked jumps straight to the open pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorsDelusionBridge : UsableBase, ISaveable
{
    [Header("Door Variables")]
    bool isAnimating;
    bool isOpen;
    public DoorsDelusionStats doorStats;
    public Animator doorAnim;
    public GameObject silverLocks;
    public GameObject goldLocks;
    public GameObject itemLock;
    public AudioSource doorAudio;

    [Header("Looktarget determines the FORWARD pos")]
    public Transform lookTarget;

    [Header("Bridge Specific")]
    public GameObject EnemyNavMeshObj;
    public GameObject EnemyNavMeshObstacle;

    #region StartUp

    public override void OnStart()
    {
        base.OnStart();
        CalculateLock();

        // The door starts in the closed layout: the enemy nav object is off and the obstacle is
        // on. DoorOpen reverses both.
        EnemyNavMeshObj.SetActive(false);
        EnemyNavMeshObstacle.SetActive(true);

        if (doorStats == null)
        {
            Debug.LogError($"{gameObject.name} is missing a DoorsDelusionStats script");
        }
    }

    #endregion

    public override void PlayerUse()
    {
        base.PlayerUse();

        // isAnimating stays true from StartOpen until DoorOpen or DoorClosed runs, so every use in
        // between is ignored.
        if (isAnimating) return;

        switch (doorStats.isLocked)
        {
            case DoorsDelusionStats.IsLocked.Locked:
                //Unlock Chance
                StartUnlock();
                break;
            case DoorsDelusionStats.IsLocked.needItem:
                TryUseItem();
                break;
            // Unlocked, Barred, Unbarred and bridgeUp all reach this branch and open without any
            // check.
            default:
                //Open Normally
                OpenDoor();
                break;
        }
    }

    bool CheckIsAnimating()
    {
        switch (doorAnim.GetCurrentAnimatorClipInfo(0)[0].clip.name)
        {
            case "openFront":
            case "openBack":
            case "barrierClosed":
            case "Closed":
                if (isAnimating) Debug.LogError("[DOOR BUG] - isAnimating bool is true, but door is not animating.");
                Debug.Log("[DOOR 1] - Anim not playing.");
                return false;
            default:
                //is animating
                if (!isAnimating) Debug.LogError("[DOOR BUG] - isAnimating bool is false, but door IS animating.");
                Debug.Log("[DOOR 1] - Anim playing, cancelling.");
                return true;
        }

    }

    public override void ActivateObject()
    {
        base.ActivateObject();
    }

    public void UnlockDoor()
    {
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        doorStats.ToggleLock(DoorsDelusionStats.IsLocked.Unlocked);
        CalculateLock();

        OpenDoor();

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.unlock);
    }

    /// <summary>
    /// All three lock visuals are turned off first, so at most one is shown. Hard or brutal
    /// difficulty shows gold locks and any other difficulty shows silver. needItem shows the item
    /// lock, and other states show none.
    /// </summary>
    void CalculateLock()
    {
        silverLocks.SetActive(false);
        goldLocks.SetActive(false);
        itemLock.SetActive(false);

        switch (doorStats.isLocked)
        {
            case DoorsDelusionStats.IsLocked.Locked:
                {
                    if (doorStats.skillDifficulty == SkillDifficulty.brutal || doorStats.skillDifficulty == SkillDifficulty.hard)
                    {
                        goldLocks.SetActive(true);
                    }
                    else
                    {
                        silverLocks.SetActive(true);
                    }
                    break;
                }
            case DoorsDelusionStats.IsLocked.needItem:
                itemLock.SetActive(true);
                break;

        }
    }

    void TryUseItem()
    {
        // With no item ID this path never opens the door; only a direct call to the public
        // UnlockDoor can.
        if (string.IsNullOrEmpty(doorStats.itemNeededID))
        {
            Debug.Log("There is no item assigned to this ItemDoor- it must be activated through script.");
            return;
        }

        ItemInstance itemOutcome;

        if (doorStats.usesRarity)
        {
            itemOutcome = MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(doorStats.itemNeededID, doorStats.itemNeededRarity);
        }
        else //search for ANY item with id
        {
            itemOutcome = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(doorStats.itemNeededID);
        }

        if (itemOutcome == null)
        {
            Debug.Log("Door unlock item not found; it stays locked.");
            return;
        }

        Debug.Log("Door unlocked with item: " + itemOutcome.ReturnItemName());

        if (doorStats.destroyItemOnUse)
        {
            // Exactly one of the matched item is removed before the door unlocks.
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(itemOutcome, 1, true);
        }

        UnlockDoor();
    }

    void StartUnlock()
    {
        // If StartLockpickRoll returns false, nothing is subscribed and the door stays locked with
        // no forced look.
        if (MonoSingleton<DelusionDiceRoll>.Instance.StartLockpickRoll(doorStats.skillDifficulty))
        {
            StopAllCoroutines();

            MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);

            MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }
    }

    void OnRollComplete(bool isSuccess)
    {
        // This clears every listener on the shared event, not only this one, so the callback fires
        // once per roll.
        MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.RemoveAllListeners();

        StopAllCoroutines();

        if (isSuccess)
        {
            UnlockDoor();
        }
        else
        {
            // The door is still Locked after a failed roll, so the next use rolls again.
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        }
    }

    IEnumerator DelayedOpen()
    {
        yield return new WaitForSeconds(0.1f);
        OpenDoor();
    }

    void OpenDoor()
    {
        // ActivateObject runs even when the door is already open; the sound and animation only run
        // on the closed-to-open change.
        ActivateObject();

        if (!isOpen)
        {
            StartOpen();

            // Stopping first makes a repeated open restart the clip from the beginning.
            doorAudio.Stop();
            doorAudio.Play();
        }
    }

    void StartOpen()
    {
        // The field is written directly instead of through ToggleLock, so the stats' changed flag
        // and off-mesh link are not updated here.
        doorStats.isLocked = DoorsDelusionStats.IsLocked.Unlocked;

        doorAnim.SetBool("open", true);
        isAnimating = true;
    }

    void OpenInstant()
    {
        doorAnim.SetBool("open", true);
        // Playing the "open" state skips the transition, and the direct DoorOpen call sets the
        // flags and nav objects without waiting for anything else.
        doorAnim.Play("open");
        DoorOpen();
    }


    public void DoorClosed()
    {
        isAnimating = false;
        isOpen = false;
        EnemyNavMeshObstacle.SetActive(true);
    }

    public void DoorOpen()
    {
        isAnimating = false;
        isOpen = true;
        EnemyNavMeshObstacle.SetActive(false);
        EnemyNavMeshObj.SetActive(true);
    }


    object ISaveable.CaptureState()
    {
        if (doorStats == null)
        {
            Debug.LogWarning($"DOOR {gameObject.name} is messed up", gameObject);
            // A door with no stats is saved as Unlocked, so on load it would open instantly.
            return DoorsDelusionStats.IsLocked.Unlocked;
        }
        return doorStats.isLocked;
    }

    void ISaveable.RestoreState(object state)
    {
        doorStats.isLocked = (DoorsDelusionStats.IsLocked)state;
        CalculateLock();

        if (doorStats.isLocked == DoorsDelusionStats.IsLocked.Unlocked)
        {
            // A non-Unlocked state leaves the door closed with only the matching lock visual
            // shown.
            OpenInstant();
        }
    }

}

/*
 * Lets a fact-or-task trigger wait until the player has rested before it can activate, and saves
 * that waiting state. TriggerByFactOrTask calls SetWaitingForRest and CheckRested from its
 * Activate. TriggerByRest listens for rests and for the moment just before a master region change,
 * marks the rest complete if one was awaited, and asks the trigger to check again.
 * TriggerByRestData is only saved once one of its values has been changed.
 */
using System;
using UnityEngine;

[Serializable]
public class TriggerByRestData
{
    public bool waitingForRest;
    public bool restCompleted;
    /// <summary>
    /// Set by either setter, so CaptureState can tell whether this object's data ever left its
    /// inspector defaults.
    /// </summary>
    private bool isChangedFromDefault;
    public void ChangeWaitingForRest(bool newValue)
    {
        waitingForRest = newValue;
        isChangedFromDefault = true;
    }
    public void ChangeRestCompleted(bool newValue)
    {
        restCompleted = newValue;
        isChangedFromDefault = true;
    }
    public bool CheckDefaultChanged()
    {
        return isChangedFromDefault;
    }

}


[RequireComponent(typeof(SaveableObject))]
public class TriggerByRest : MonoBehaviour, ISaveable
{  
    public TriggerByRestData triggerRestData;
    public TriggerByFactOrTask triggerByFactOrTask; 
    

    void Start()
    {
        if (triggerByFactOrTask == null)
        {
            // Falls back to a TriggerByFactOrTask on the same GameObject when none is assigned.
            triggerByFactOrTask = GetComponent<TriggerByFactOrTask>();
        }

        // A rest and the moment just before a master region change both count as the rest being
        // completed.
        MonoSingleton<DelusionRegions>.Instance.JustBeforeMstrRegionChange += ActivateTrigger;
        MonoSingleton<DelusionDayNight>.Instance.OnRest += ActivateTrigger;

    }
    void OnDestroy()
    {
        if (MonoSingleton<DelusionRegions>.Instance != null)
        {
            MonoSingleton<DelusionRegions>.Instance.JustBeforeMstrRegionChange -= ActivateTrigger;
        }
        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= ActivateTrigger;
        }
    }
    private void OnEnable()
    {
        
    }

    public void SetWaitingForRest()
    {
        Debug.LogWarning("SetWaitingForRest");
        triggerRestData.ChangeWaitingForRest(true);
    }

    public bool CheckRested()
    {
        return triggerRestData.restCompleted;
    }

    private void ActivateTrigger()
    {
        // Events that arrive before any activation asked for a rest are ignored.
        if (triggerRestData.waitingForRest)
        {
            triggerRestData.ChangeRestCompleted(true);
            // Re-running the check lets the trigger's Activate pass the rest gate now that
            // restCompleted is true.
            triggerByFactOrTask.CheckTrigger();
        }
    }

    object ISaveable.CaptureState()
    {
        if (triggerRestData == null)
        {
            return null;
        }
        else if (!triggerRestData.CheckDefaultChanged())
        {
            if (MonoSingleton<DelusionManager>.Instance.debugMode)
            {
                Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            }
            // Returning null keeps objects whose data was never changed out of the save.
            return null;
        }
        else
        {
            return triggerRestData;
        }

    }

    void ISaveable.RestoreState(object state)
    {
        if (state != null && state is TriggerByRestData)
        {
            TriggerByRestData triggerByRestSave = (TriggerByRestData)state;
            // The restored object replaces the whole data instance, so its flags, including
            // restCompleted, take effect on the next check.
            triggerRestData = triggerByRestSave;
        }

    }
}

/*
 * Switches on a configurable set of objects, animators, sounds, a fact, a lore challenge, a door
 * lock and a notification, and saves the active flag through ISaveable. Player use activates only
 * when triggerType is PlayerUse; other trigger types must call Activate directly. With canToggle
 * set, a second use deactivates, and a half-second ToggleDelay after each change blocks rapid
 * flipping. On load, RestoreState replays activation without sounds or notification, optionally
 * using a separate animator parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerWithScript : UsableBase, ISaveable {
    public enum BoolOrTrigger { Bool, Trigger };
    public enum TriggerType { PlayerUse, DialogueTrigger, OtherScript };
    public TriggerType triggerType;
    [Tooltip("You don't need to check this if using activatedAnimOnLoad")]
    bool instantNoSound;
    bool toggleDelay;

    [HideInInspector]
    public SaveData saveData = new SaveData();

    [Header("CAN TOGGLE: lets the player turn on / off.")]
    public bool canToggle;
    public bool disablesTagAfterTriggering;

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsToTurnOn;
    public GameObject[] objectsToTurnOff;
    
    [Header("WHEN ACTIVATED: Audio Sources.")]
    public AudioSource[] audioSourcesToPlay;

    [Header("WHEN ACTIVATED: Animators.")]
    public Animator[] animatorsToSetBool;
    public BoolOrTrigger boolOrTrigger;
    public string animBoolOrTriggerString;
    [Header("Will override on load if active:")]
    public string activatedAnimOnLoad;
    public BoolOrTrigger onLoadTriggerType;

    [Header("WHEN ACTIVATED: Facts.")]
    public string setNormalFact;
    public bool setFactBool = true;

    [Header("WHEN ACTIVATED: Lore Challenges - will complete fully.")]
    public LoreMaster loreMaster;

    [Header("WHEN ACTIVATED: Door - will unlock.")]
    public DoorsDelusionStats doorStats;

    [Header("WHEN ACTIVATED: Notification.")]
    public string notificationID;
    public string notificationSprite;

    [Header("SAVING: if checked requires SaveableObject script.")]
    public bool activationSaves;

    public override void OnStart() {
        base.OnStart();
    }

    public override void PlayerUse() {
        // Dialogue and script-driven triggers return before base.PlayerUse runs.
        if(triggerType != TriggerType.PlayerUse) 
            return;
        base.PlayerUse();
        // State lives in saveData, so activation survives a save and load; an active trigger that
        // can't toggle ignores further use.
        if(!saveData.IsActive())
            Activate(false, false);
        else if(canToggle && !toggleDelay)
            Deactivate();
    }

    public override void ActivateObject() {
        base.ActivateObject();
    }

    void ActivateToggle() {
        if(canToggle) {
            // Restarting by name resets the window, so changes 0.3 s apart keep toggleDelay set
            // until 0.5 s after the latest one.
            StopCoroutine("ToggleDelay");
            StartCoroutine("ToggleDelay");
        }
    }

    IEnumerator ToggleDelay() {
        toggleDelay = true;
        yield return new WaitForSeconds(0.5f);
        toggleDelay = false;
    }

    /// <summary>
    /// objectsOnly skips the normal animator parameter and sounds, and fromSave skips sounds and
    /// the notification. The fact, lore and door steps rerun on every call.
    /// </summary>
    public void Activate(bool objectsOnly, bool fromSave = false) {
        ActivateObject();
        ActivateToggle();
        if(objectsToTurnOn != null) {
            foreach(GameObject go in objectsToTurnOn)
                go.SetActive(true);
        }
        if(objectsToTurnOff != null) {
            foreach(GameObject go in objectsToTurnOff)
                go.SetActive(false);
        }
        if(animatorsToSetBool != null && !objectsOnly) {
            if(boolOrTrigger == BoolOrTrigger.Bool) {
                foreach(Animator anim in animatorsToSetBool)
                    anim.SetBool(animBoolOrTriggerString, true);
            } else {
                foreach(Animator anim in animatorsToSetBool)
                    anim.SetTrigger(animBoolOrTriggerString);
            }
        }
        // Sounds play only when all four gates are clear; instantNoSound is set only by
        // RestoreState.
        if(!instantNoSound && audioSourcesToPlay != null && !objectsOnly && !fromSave) {
            foreach(AudioSource sou in audioSourcesToPlay)
                sou.Play();
        }
        if(loreMaster != null) {
            Debug.Log("Activating Lore Object.");
            loreMaster.LoreChallengeComplete();
        }
        if(doorStats != null) {
            Debug.Log("Unlocking door.");
            doorStats.isLocked = DoorsDelusionStats.IsLocked.Unlocked;
        }
        if(!string.IsNullOrEmpty(setNormalFact)) {
            Debug.Log("[TriggerWithScript]: SETTING FACT TRUE");
            DelusionSave.instance.Facts.SetFact(setNormalFact, setFactBool);
        }
        if(!string.IsNullOrEmpty(notificationID) && !fromSave) {
            DelusionNote.instance.StartSimpleNote(notificationSprite, notificationID, false);
        }
        // Recorded after the side effects, so CaptureState then sees the trigger as active.
        saveData.ToggleActivate(true);
        if(disablesTagAfterTriggering) {
            tag = "Untagged";
        }
    }

    public void Deactivate() {
        // The fact, lore, door and notification are not undone; only objects, Bool parameters and
        // the saved flag revert.
        ActivateToggle();
        if(objectsToTurnOn != null) {
            foreach(GameObject go in objectsToTurnOn)
                go.SetActive(false);
        }
        if(objectsToTurnOff != null) {
            foreach(GameObject go in objectsToTurnOff)
                go.SetActive(true);
        }
        if(animatorsToSetBool != null) {
            if(boolOrTrigger == BoolOrTrigger.Bool) {
                foreach(Animator anim in animatorsToSetBool)
                    anim.SetBool(animBoolOrTriggerString, false);
            }
        }
        saveData.ToggleActivate(false);
    }

    bool ActivateOnLoad() {
        // With activatedAnimOnLoad set, its parameter goes to every animator in
        // animatorsToSetBool. Activate then runs objects-only, so the normal parameter isn't also
        // applied.
        if(!string.IsNullOrEmpty(activatedAnimOnLoad)) {
            if(onLoadTriggerType == BoolOrTrigger.Bool) {
                foreach(Animator anim in animatorsToSetBool)
                    anim.SetBool(activatedAnimOnLoad, true);
            } else if(onLoadTriggerType == BoolOrTrigger.Trigger) {
                foreach(Animator anim in animatorsToSetBool)
                    anim.SetTrigger(activatedAnimOnLoad);
            }
            Activate(true, true);
            return true;
        }
        return false;
    }

    #region ISaveable Interface
    object ISaveable.CaptureState() {
        if(saveData == null)
            return null;
        // Returning null when nothing has changed from the default keeps untouched triggers out of
        // the save.
        if(!saveData.CheckDefaultChanged()) {
            if(DelusionManager.Instance.debugMode) {
                Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            }
            return null;
        }
        return saveData;
    }

    void ISaveable.RestoreState(object state) {
        // A state of any other type is ignored, and the existing saveData is kept.
        if(state is SaveData) {
            saveData = (SaveData)state;
        }
        if(saveData.IsActive()) {
            // Set before activating so that sounds stay silent during the restore.
            instantNoSound = true;
            if(!ActivateOnLoad())
                Activate(false, true);
        }
    }
    #endregion
}

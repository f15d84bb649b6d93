/*
 * Reacts when the player or a region trigger enters or leaves its collider. It toggles objects and
 * animator parameters, and it can also set a fact, quest tasks, the world state and messages to
 * another object. With needsItemUsedID empty, entering activates, and leaving deactivates unless
 * staysActivated is set. With it set, standing inside subscribes to item-use events, and using the
 * matching item activates. OnTriggerStay also keeps marking a respawn point as occupied on each
 * physics step.
 */
using UnityEngine;

[RequireComponent(typeof(QuestObject))]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]   //just because OnTrigger methods don't get called without a rigidbody attached.
public class TriggerOnPlayerEnter : MonoBehaviour {
    public enum BoolOrTrigger { Bool, Trigger };
    public GameObject[] objectsToTurnOn;
    public GameObject[] objectsToTurnOff;
    public Animator[] animatorsToSetBool;
    public bool staysActivated;
    public BoolOrTrigger boolOrTrigger;
    public string animBoolOrTriggerString;
    [Header("If assigned, Will only activate if item used. Can't deactivate.")]
    public string needsItemUsedID;
    [Header("Task:")]
    public SimpleTaskTrigger taskTrig;
    [Header("Fact:")]
    public string factToSet;
    public bool setFactToThis = true;
    [Header("Can Set World State on Activate:")]
    public bool setsNewWorldState;
    public CharWorldState newCharWorldState;
    [Header("Will send messages to obj:")]
    public GameObject objToMessage;
    [Header("Death Respawn Point.")]
    public DeathRespawnPoint deathRespawnPoint;
    public bool deathRespawnResets;

    bool isListeningToItemUse;

    private void OnTriggerEnter(Collider other) {
        if(other.CompareTag("Player") || other.CompareTag("RegionTrigger")) {
            if(string.IsNullOrWhiteSpace(needsItemUsedID))
                Activate();
        }
    }
    private void OnTriggerExit(Collider other) {
        if(other.CompareTag("Player") || other.CompareTag("RegionTrigger")) {
            // When a listener is registered, an item-gated trigger ignores staysActivated and
            // always deactivates on exit. An item-gated exit without a listener falls through to
            // the else branch and follows staysActivated.
            if(!string.IsNullOrWhiteSpace(needsItemUsedID) && isListeningToItemUse) {
                DelusionPlayerActions.Instance.OnItemUsed -= ItemUsed;
                isListeningToItemUse = false;
            } else {
                if(staysActivated) return;
            }
            Deactivate();
        }
    }
    private void OnTriggerStay(Collider other) {
        if(other.CompareTag("Player") || other.CompareTag("RegionTrigger")) {
            ConstantActivateOnStay();
            if(!string.IsNullOrWhiteSpace(needsItemUsedID)) {
                // Subscribes once per stay; the flag stops repeated physics steps from stacking
                // handlers.
                if(!isListeningToItemUse) {
                    DelusionPlayerActions.Instance.OnItemUsed += ItemUsed;
                    isListeningToItemUse = true;
                }
            }
        }
    }
    private void OnDestroy() {
        // Unsubscribes only if a handler is still registered, so destroying the object mid-stay
        // doesn't leave its handler on the singleton.
        if(DelusionPlayerActions.Instance != null && !string.IsNullOrWhiteSpace(needsItemUsedID)) {
            if(isListeningToItemUse)
                DelusionPlayerActions.Instance.OnItemUsed -= ItemUsed;
        }
    }
    void ItemUsed() {
        string _item = DelusionPlayerActions.Instance.lastItemUsed;
        // lastItemUsed is read when the event fires; any other item ID leaves the trigger idle.
        if (!string.IsNullOrWhiteSpace(needsItemUsedID) && _item == needsItemUsedID) {
            Activate();
        }
    }
    void ConstantActivateOnStay() {
        if(deathRespawnPoint != null) {
            deathRespawnPoint.PlayerInside(true);
        }
    }
    void Activate() {
        Debug.Log("[TriggerOnPlayerEnter] - ACTIVATE");
        if(factToSet != "")
            DelusionSave.Instance.Facts.SetFact(factToSet, setFactToThis);
        // QuestObject is a required component, so both quest calls normally run, the task trigger
        // before the approach.
        if(GetComponent<QuestObject>() != null)
            GetComponent<QuestObject>().TriggerTask();
        if(GetComponent<QuestObject>() != null)
            GetComponent<QuestObject>().CallApproached();
        if(taskTrig != null)
            taskTrig.ActivateTask();
        if(setsNewWorldState)
            DelusionStats.Instance.ChangeCharWorldState(newCharWorldState);
        if(objectsToTurnOn != null) {
            foreach(GameObject go in objectsToTurnOn)
                go.SetActive(true);
        }
        if(objectsToTurnOff != null) {
            foreach(GameObject go in objectsToTurnOff)
                go.SetActive(false);
        }
        if(animatorsToSetBool != null) {
            if(boolOrTrigger == BoolOrTrigger.Bool) {
                foreach(Animator anim in animatorsToSetBool)
                    anim.SetBool(animBoolOrTriggerString, true);
            } else {
                foreach(Animator anim in animatorsToSetBool)
                    anim.SetTrigger(animBoolOrTriggerString);
            }
        }
        if(objToMessage != null) {
            // SendMessage needs a receiver named PlayerEnter on objToMessage; with Unity's default
            // options, a missing receiver logs an error.
            objToMessage.SendMessage("PlayerEnter");
        }
    }
    void Deactivate() {
        if(objectsToTurnOn != null) {
            foreach(GameObject go in objectsToTurnOn)
                go.SetActive(false);
        }
        if(objectsToTurnOff != null) {
            foreach(GameObject go in objectsToTurnOff)
                go.SetActive(true);
        }
        if(animatorsToSetBool != null) {
            // Trigger mode fires once per activation and has no counterpart here; only Bool mode
            // is reset on exit.
            if(boolOrTrigger == BoolOrTrigger.Bool) {
                foreach(Animator anim in animatorsToSetBool)
                    anim.SetBool(animBoolOrTriggerString, false);
            }
        }
        // The respawn point is released on exit only when deathRespawnResets is set. Otherwise it
        // stays marked as inside after the last stay.
        if(deathRespawnPoint != null && deathRespawnResets) {
            deathRespawnPoint.PlayerInside(false);
        }
        if(objToMessage != null) {
            objToMessage.SendMessage("PlayerExit");
        }
    }
}

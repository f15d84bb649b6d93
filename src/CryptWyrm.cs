/*
 * Lands or lifts a creature through its animator's canFly flag, based on player proximity and a
 * saved quest fact. Entering the trigger clears canFly unless the fact named by
 * questCompleteString is true, and leaving sets it again. RefreshStatus, hooked to
 * DelusionTasks.OnTaskUpdated in Start and unhooked in OnDestroy, reapplies that choice after any
 * task change. WyrmLanded and WyrmFlying record the landing and show or hide wyrmDialogue.
 */
using UnityEngine;


public class CryptWyrm : MonoBehaviour
{
    public Animator cryptWyrmAnim;
    public GameObject wyrmDialogue;
    /// <summary>
    /// Fact key read from DelusionSave; while it is true the creature stays airborne.
    /// </summary>
    public string questCompleteString = "wyrmComplete";
    public bool playerIsNear;
    public bool wyrmHasLanded;

    private void Start() {
        cryptWyrmAnim.SetBool("canFly", true);
        MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += RefreshStatus;
    }

    private void OnDestroy() {
        // The singleton may already be gone during teardown, so the unhook is skipped rather than
        // dereferencing null.
        if (MonoSingleton<DelusionTasks>.Instance != null) {
            MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= RefreshStatus;
        }
    }


    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            if (!QuestComplete()) {
                Activate();
            }
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.CompareTag("Player")) {
            Deactivate();
        }
    }

    /// <summary>
    /// GetFact's return value is ignored, so only the out value decides. A true result also retags
    /// the dialogue object Untagged as a side effect, on every check.
    /// </summary>
    bool QuestComplete() {
        bool isComplete = false;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(questCompleteString, out isComplete);
        if (isComplete) {
            wyrmDialogue.gameObject.tag = "Untagged";
        }
        return isComplete;
    }
    
    /// <summary>
    /// playerIsNear becomes true only through Activate, so a task update while the player is away,
    /// or after the quest completes, always lands in Deactivate and lifts the creature.
    /// </summary>
    void RefreshStatus() {
        if (playerIsNear && !QuestComplete()) {
            Activate();
        }
        else {
            Deactivate();
        }
    }

    public void Activate() {
        playerIsNear = true;
        cryptWyrmAnim.SetBool("canFly", false);
    }

    public void Deactivate() {
        playerIsNear = false;
        cryptWyrmAnim.SetBool("canFly", true);
    }

    public void WyrmLanded() {
        wyrmHasLanded = true;
        wyrmDialogue.SetActive(true);
    }

    public void WyrmFlying() {
        wyrmHasLanded = false;
        wyrmDialogue.SetActive(false);
    }
}

/*
 * Drives one skull of the challenge run by CrystalSkull_Master. The master moves it through
 * ResetSkull, SkullReady and SkullComplete. The player can advance it only while the master's
 * timer runs and the skull is eyesOpen, which sets mindOpen, disables its collider and reports
 * back through SkullUpdate. Each state change redraws the four eye and mind objects.
 */
using UnityEngine;

public class CrystalSkull_Trig : UsableBase
{
    //single skull script

    public CrystalSkull_Master masterScript;

    public GameObject closedEyes;
    public GameObject openEyes;
    public GameObject closedMind;
    public GameObject openMind;

    public CrystalSkull_Master.CrystalSkullState skullState;

    public BoxCollider boxCol;

    /// <summary>
    /// When set, using this skull completes the whole challenge regardless of the others.
    /// </summary>
    public bool triggersAllSkulls;

    public override void OnStart() {
        base.OnStart();
    }

    public override void PlayerUse() {
        base.PlayerUse();

        // Complete skulls ignore use silently; any other state without a running timer and
        // eyesOpen only shows the inactive note.
        if (skullState != CrystalSkull_Master.CrystalSkullState.complete) {
            if (masterScript.timerActive) {
                if (skullState == CrystalSkull_Master.CrystalSkullState.eyesOpen) {
                    ActivateObject();
                }
                else {
                    MonoSingleton<DelusionNote>.Instance.StartSimpleNote("skull", "CRYSTALSKULL_INACTIVE", false);
                }
            }
            else {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("skull", "CRYSTALSKULL_INACTIVE", false);
            }
        }
    }
    
    public override void ActivateObject() {
        base.ActivateObject();
        SkullUsed();
    }

    public void ResetSkull() {
        UpdateSkullState(CrystalSkull_Master.CrystalSkullState.inactive);
        ToggleTrigger(true);
    }

    public void SkullReady() {
        UpdateSkullState(CrystalSkull_Master.CrystalSkullState.eyesOpen);
        ToggleTrigger(true);
    }
    
    public void SkullUsed() {
        // The state is set before reporting, so the master's CheckSkulls already counts this skull
        // as mindOpen.
        UpdateSkullState(CrystalSkull_Master.CrystalSkullState.mindOpen);
        ToggleTrigger(false);
        // This may end the challenge, in which case the master calls SkullComplete on this same
        // skull before this method returns.
        masterScript.SkullUpdate(triggersAllSkulls);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.boneCrunch);
    }

    public void SkullComplete() {
        UpdateSkullState(CrystalSkull_Master.CrystalSkullState.complete);
        ToggleTrigger(false);
    }

    void ToggleTrigger(bool isActive) {
        // The collider is fetched again on each call, replacing whatever was assigned to boxCol.
        boxCol = gameObject.GetComponent<BoxCollider>();
        boxCol.enabled = isActive;
    }

    public void UpdateSkullState(CrystalSkull_Master.CrystalSkullState newSkullState) {
        skullState = newSkullState;
        UpdateSkullGraphics();
    }

    public void UpdateSkullGraphics() {
        // Everything is hidden first so only the pair chosen below stays visible.
        closedEyes.SetActive(false);
        openEyes.SetActive(false);
        closedMind.SetActive(false);
        openMind.SetActive(false);

        switch (skullState) {
            case CrystalSkull_Master.CrystalSkullState.inactive:
                closedEyes.SetActive(true);
                closedMind.SetActive(true);
                break;
            case CrystalSkull_Master.CrystalSkullState.eyesOpen:
                openEyes.SetActive(true);
                closedMind.SetActive(true);
                break;
            case CrystalSkull_Master.CrystalSkullState.mindOpen:
                openEyes.SetActive(true);
                openMind.SetActive(true);
                break;
            // complete looks the same as mindOpen; the difference is the disabled trigger and the
            // ignored use.
            case CrystalSkull_Master.CrystalSkullState.complete:
                openEyes.SetActive(true);
                openMind.SetActive(true);
                break;
        }
    }
}

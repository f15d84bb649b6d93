/*
 * Runs the demo build's time limit and demo-only scenery. Start subscribes to the manager's
 * demo-timer-disabled event and shows or hides two object groups according to demo mode. In demo
 * mode, Update counts demoTimer down each frame until it drops below zero, then EndDemo
 * deactivates the GUI, plays blood particles and a bone-crunch sound, and after half a second
 * opens the demo-end note. The cheat event sets the same finished flag, which halts the countdown
 * without ending the demo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DemoManager : MonoBehaviour
{
    [Header("Demo Timer. 15 mins = 900f")]
    // 15 mins = 900
    public float demoTimer = 1000f;
    /// <summary>
    /// Latches true when the timer runs out or the cheat fires; Update stops counting once it is
    /// set, so EndDemo runs at most once.
    /// </summary>
    private bool countdownFinished = false;

    [Header("These objects will be enabled ONLY on demo. ")]
    public GameObject[] demoActiveObjects;
    public GameObject[] demoOFF;

    private void Start()
    {
        // Subscribing in Start requires DelusionManager.Instance to already exist at that point.
        DelusionManager.Instance.OnDemoTimerDisabled += DisableDemoTimerCheat;
        ToggleDemoObjects();
    }

    private void OnDestroy()
    {
        // The manager may already be destroyed during teardown, so unsubscribe only when it is
        // still there.
        if (DelusionManager.Instance != null)
        {
            DelusionManager.Instance.OnDemoTimerDisabled -= DisableDemoTimerCheat;
        }
    }

    private void ToggleDemoObjects()
    {
        // are we on demo mode?
        if (DelusionManager.Instance.demoMode == true)
        {
            SetObjects(demoActiveObjects, true);
            SetObjects(demoOFF, false);
        }
        else
        {
            SetObjects(demoActiveObjects, false);
            SetObjects(demoOFF, true);
        }
    }

    private void SetObjects(GameObject[] array, bool isActive)
    {
        // Every entry in the array must be assigned; a missing object would throw here.
        foreach (GameObject obj in array)
        {
            obj.SetActive(isActive);
        }
    }

    private void DisableDemoTimerCheat()
    {
        // Setting the flag is what stops the countdown; the demo end is never reached afterwards.
        countdownFinished = true;
        DelusionNote.Instance.StartSimpleNote("EmblemMind", "Demo Timer Disabled.", true);
    }

    private void Update()
    {
        if (DelusionManager.Instance.demoMode == true)
        {
            if (countdownFinished == false)
            {
                // Scaled time, so the count pauses when timeScale is 0; at 60 fps about 0.0167 is
                // removed per frame.
                demoTimer -= Time.deltaTime;

                if (demoTimer < 0f)
                {
                    countdownFinished = true;
                    EndDemo();
                }
            }
        }
    }

    // game demo end
    private void EndDemo()
    {
        DelusionGUI.Instance.DeactivateGUI();

        PlayerAnimations playerAnimations = DelusionManager.Instance.GetPlayer(false).GetComponent<PlayerAnimations>();
        if (playerAnimations != null)
        {
            playerAnimations.StartParticles(playerAnimations.damageBlood);
        }

        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.boneCrunch);
        StartCoroutine(DelayedEndDemo());
    }

    private IEnumerator DelayedEndDemo()
    {
        // The half-second wait lets the particles and sound play before the end note covers the
        // screen.
        yield return new WaitForSeconds(0.5f);

        DelusionGUI.Instance.DeactivateGUI();

        // Flagged before the note starts, marking it as the demo's final note.
        DelusionBooks.Instance.demoFinalNoteActive = true;
        DelusionBooks.Instance.StartQuestNote(DelusionTextFiles.Instance.GetText("DEMO_END_TITLE"),
           DelusionTextFiles.Instance.GetText("DEMO_END"), false, null);
    }
}

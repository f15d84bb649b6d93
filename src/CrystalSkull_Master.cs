/*
 * Runs a timed challenge over a set of skulls. Using this object pulls the lever, starts a Timer
 * coroutine of timerMinutes minutes and sets every skull to eyesOpen. Each used skull reports
 * through SkullUpdate, and when all are mindOpen, or a skull flagged triggersAllSkulls is used,
 * ChallengeComplete stops the run, keeps the best time in saveData and a fact, and marks the
 * skulls complete. If the coroutine ends first, FailTimer resets the skulls. saveData persists
 * through ISaveable, and restoring an active state replays completion without notes or a new time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CrystalSkull_Master : UsableBase, ISaveable
{
    // Master controller script for the crystal skull trigger challenge
    
    public DelusionLever lever;
    public CrystalSkull_Trig[] skullTriggers;
    public int timerMinutes;
    public Text signText;
    public bool updateSignRealTime;
    public bool timerActive;
    public bool challengeComplete;
    [HideInInspector]
    public SaveData saveData = new SaveData();

    /// <summary>
    /// Time.time when the current run began; StopTimer and Update measure against it.
    /// </summary>
    float timerStart;


    /// <summary>
    /// Both paths end in ChallengeComplete(false): a triggerAll skull finishes the challenge
    /// whatever state the other skulls are in.
    /// </summary>
    public void SkullUpdate(bool triggerAll) {
        bool checkSkulls = CheckSkulls();

        if (checkSkulls == true) {
            ChallengeComplete(false);
            return;
        } else {
            if(triggerAll == true) {
                ChallengeComplete(false);
                return;
            }
        }

    }

    /// <summary>
    /// Returns true only when every skull is mindOpen; an empty skullTriggers array also returns
    /// true.
    /// </summary>
    public bool CheckSkulls() {
        bool check = true;

        foreach(CrystalSkull_Trig skull in skullTriggers) {
            if(skull.skullState != CrystalSkullState.mindOpen) {
                check = false;
            }
        }

        return check;
    }

    void ResetSkulls() {
        foreach (CrystalSkull_Trig skull in skullTriggers) {
            skull.ResetSkull();
        }
        
    }

    void ReadySkulls() {
        
        foreach (CrystalSkull_Trig skull in skullTriggers) {
            skull.SkullReady();
        }
    }

    void CompleteSkulls () {

        foreach (CrystalSkull_Trig skull in skullTriggers) {
            skull.SkullComplete();
        }
    }
    
    /// <summary>
    /// The states are stepped through in declared order: inactive, then eyesOpen when a run starts,
    /// mindOpen when used, and complete when the challenge ends.
    /// </summary>
    public enum CrystalSkullState { inactive, eyesOpen, mindOpen, complete}
    
    public override void OnStart() {
        base.OnStart();
        // Gives StopTimer a start time even when completion comes from a save restore before any
        // run.
        timerStart = Time.time;
    }
    
    private void Update() {
        // The sign ticks every frame only when both flags are set; otherwise it changes only in
        // StopTimer.
        if (timerActive) {
            if (updateSignRealTime) {
                float timeTaken = Time.time - timerStart;
                DisplayText(timeTaken);
            }
        }
    }

    public override void PlayerUse() {
        base.PlayerUse();

        // Uses during a run are ignored. ChallengeComplete clears timerActive, so a finished
        // challenge can be started again as a time trial.
        if (!timerActive) {
            StartTimer();
        }
    }

    public override void ActivateObject() {
        base.ActivateObject();
    }

    void StartTimer() {
        // Clears any earlier Timer so an old countdown cannot fail the new run.
        StopAllCoroutines();
        lever.PullLever();
        Debug.Log("[CRYSTAL SKULLS]: Start Timer at " + Time.time);
        timerActive = true;
        timerStart = Time.time;
        // A run started after completion is announced as a time trial rather than a first attempt.
        if (challengeComplete) {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("skull", "CRYSTALSKULL_TIMETRIAL", true);
        }
        else {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("skull", "CRYSTALSKULL_TIMERSTART", true);
        }

        StartCoroutine(Timer());
        ReadySkulls();
    }

    IEnumerator Timer() { 

        // Minutes to seconds, e.g. timerMinutes 3 gives 180. WaitForSeconds counts scaled game
        // time.
        int convertedTime = timerMinutes * 60;
        yield return new WaitForSeconds(convertedTime);

        FailTimer();
    }

    void FailTimer() {
        // A timeout with no run in progress does nothing.
        if (!timerActive) {
            return;
        }

        timerActive = false;
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("skull", "CRYSTALSKULL_TIMERFAIL", true);
        ResetSkulls();
    }

    void ChallengeComplete(bool fromSave) {
        Debug.Log("[CRYSTAL SKULLS] - Challenge Complete");

        // A save restore passes false, so StopTimer only shows the stored best time and records
        // nothing.
        StopTimer(fromSave == false);
        StopAllCoroutines();
        ActivateObject();
        CompleteSkulls();

        challengeComplete = true;
        timerActive = false;
        if (!fromSave) {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("skull", "CRYSTALSKULL_COMPLETE", true);
            // saveData is toggled only on a live completion; RestoreState replays completion only
            // after IsActive() is already true.
            saveData.ToggleActivate(true);
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name; here it means "record this run's time" and
    /// is true only for live completions.
    /// </summary>
    void StopTimer(bool challengeComplete) {
        StopAllCoroutines();
        float endTime = Time.time - timerStart;

        Debug.Log("[CRYSTAL SKULLS] - Time complete: " + endTime);

        float timeToDisplay = 0;

        if (challengeComplete) {
            // ChallengeComplete calls this before ToggleActivate, so the check reflects saveData
            // as it was before this completion.
            if (saveData.IsActive()) { //check saved time
                // A faster run replaces the best time. The fact holds whole seconds, e.g. 95.7 is
                // stored as 95.
                if (endTime < saveData.ReturnFloat()) {
                    timeToDisplay = endTime;
                    MonoSingleton<DelusionNote>.Instance.StartSimpleNote("QuestCup", "CRYSTALSKULL_FAST", true);
                    saveData.ChangeValue(endTime);
                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact("CrystalSkullFastestTime", (int)endTime);
                }
                else {
                    timeToDisplay = saveData.ReturnFloat();
                    MonoSingleton<DelusionNote>.Instance.StartSimpleNote("QuestCup", "CRYSTALSKULL_SLOW", true);
                }
            }
            else {//save this as the fastest time
                timeToDisplay = endTime;
                saveData.ChangeValue(endTime);
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact("CrystalSkullFastestTime", (int)endTime);
            }
        }
        else {
            // Restore path: show the saved best time, not the elapsed time since OnStart.
            timeToDisplay = saveData.ReturnFloat();
        }

        DisplayText(timeToDisplay);
    }

    /// <summary>
    /// Splits seconds into whole minutes and a two-decimal remainder, e.g. 125.456 gives minutes 2,
    /// convertedTime 120, seconds 5.456 rounded to 5.46, shown as "2 : 5.46". Seconds are not
    /// zero-padded.
    /// </summary>
    void DisplayText(float time) {
        float minutes = time / 60;
        minutes = Mathf.Floor(minutes);
        float convertedTime = minutes * 60;
        double seconds = time - convertedTime;
        seconds = Mathf.Round((float)seconds * 100f) / 100d;
        signText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText("CRYSTALSKULL_SIGN") + "\n" + minutes + " : " + seconds;
    }

    object ISaveable.CaptureState() 
    {
        if (saveData == null)
            return null;

        // An unchanged default saveData returns null, so nothing is stored for this object.
        if (!saveData.CheckDefaultChanged())
            return null;

        return saveData;
    }

    void ISaveable.RestoreState(object state) 
    {
        // Any other state type leaves the current saveData in place, and the IsActive check still
        // runs on it.
        if(state is SaveData)
            saveData = ( SaveData)state;

        if (saveData.IsActive()) {
            ChallengeComplete(true);
        }
    }
}

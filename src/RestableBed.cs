/*
 * A bed the player can rest in, whose behaviour depends on its BedRestType. OnStart subscribes
 * resetsAfterDay beds to DayPassed and all other beds to OnRest. A use refuses owned or inactive
 * beds, then ActivateObject passes time, or for the player house first works out a dream outcome,
 * and sets waitingForRest. The next OnRest then runs one delayed effect: a buff, disabling the
 * bed, a danger roll or a dream. EnableResting and DisableResting switch the saved active state
 * and bar or unbar a linked door, and RestoreState reapplies them after loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RestableBed : UsableBase, ISaveable
{
    [HideInInspector]
    public SaveData saveData = new SaveData();

    /// <summary>
    /// Decides which event the bed listens to, whether it can be used, and which effect follows a
    /// rest.
    /// </summary>
    public BedRestType bedRestType;
    public enum BedRestType
    {
        freeToUse,
        resetsAfterRest,
        resetsAfterDay,
        unsafeBed,
        ownedBed,
        playerHouse,
    }

    /// <summary>
    /// Optional; when set it is unbarred while resting is enabled and barred while it is disabled.
    /// </summary>
    public DoorsDelusion barredDoor; // if the door is to be barred

    public GameObject enemyToSpawn;
    /// <summary>
    /// The last enemy spawned here, destroyed before the next one spawns.
    /// </summary>
    private GameObject oldEnemy;
    public Transform enemySpawnPos;
    public GameObject enemyParentObject;

    /// <summary>
    /// Set when this bed starts a rest and cleared on the next OnRest, so rests started elsewhere
    /// do not trigger this bed's effects.
    /// </summary>
    private bool waitingForRest;
    /// <summary>
    /// Set by CalculateVierme before the rest and read afterwards in DelayedRestEvent.
    /// </summary>
    private bool buffVierme;
    private bool badSleep;

    #region Events
    public override void OnStart()
    {
        base.OnStart();
        // bedRestType must not change between OnStart and OnDestroy, because OnDestroy uses the
        // same test to choose which handler to remove. resetsAfterDay beds never listen to OnRest,
        // so they get no post-rest effect.
        if (bedRestType == BedRestType.resetsAfterDay)
        {
            DelusionDayNight.Instance.DayPassed += NewDayTrig;
        }
        else
        {
            DelusionDayNight.Instance.OnRest += OnRestTrig;
        }
    }

    private void OnDestroy()
    {
        // The day/night singleton may already be gone during teardown.
        if (DelusionDayNight.Instance != null)
        {
            if (bedRestType == BedRestType.resetsAfterDay)
            {
                DelusionDayNight.Instance.DayPassed -= NewDayTrig;
            }
            else
            {
                DelusionDayNight.Instance.OnRest -= OnRestTrig;
            }
        }
    }
    #endregion

    public void EnableResting()
    {
        saveData.ToggleActivate(true);

        if (barredDoor != null)
        {
            barredDoor.doorStats.isLocked = DoorsDelusionStats.IsLocked.Unbarred;
            // The lock is recalculated right after the state is set so the door applies the
            // change.
            barredDoor.CalculateLock();
        }
    }

    public void DisableResting()
    {
        saveData.ToggleActivate(false);

        if (barredDoor != null)
        {
            barredDoor.doorStats.isLocked = DoorsDelusionStats.IsLocked.Barred;
            barredDoor.CalculateLock();
        }
    }

    private void NewDayTrig()
    {
        if (bedRestType == BedRestType.resetsAfterDay)
        {
            DisableResting();
        }
    }

    private void OnRestTrig()
    {
        // OnRest fires for every rest, so the flag limits the effect to rests this bed started; it
        // is cleared either way.
        if (waitingForRest == true)
        {
            Debug.Log("[RESTABLE BED]");
            StartCoroutine(DelayedRestEvent());
        }

        waitingForRest = false;
    }

    private IEnumerator DelayedRestEvent()
    {
        // necessary to let the rest pass before showing the stuff.
        yield return 1;

        // ownedBed and resetsAfterDay have no case here, so nothing happens for them.
        switch (bedRestType)
        {
            case BedRestType.freeToUse:
                RestedBuff();
                break;
            case BedRestType.resetsAfterRest:
                DisableResting();
                break;

            case BedRestType.unsafeBed:
                RollForDanger();
                break;

            case BedRestType.playerHouse:
                // The buff dream takes precedence; if neither flag is set, no dream follows.
                if (buffVierme == true)
                {
                    ViermeDreamBuff();
                }
                else if (badSleep == true)
                {
                    ViermeDreamBad();
                }
                break;
        }
    }

    #region player use
    public override void PlayerUse()
    {
        base.PlayerUse();

        // to disable the sleep on player owned beds.
        if (bedRestType == BedRestType.ownedBed)
        {
            DelusionNote.Instance.StartSimpleNote("EmblemCross", "NOTE_OWNED_BED", false);
            return;
        }

        // enable if these conditions are fulfilled
        if (saveData.IsActive() == true || bedRestType == BedRestType.freeToUse 
            || bedRestType == BedRestType.unsafeBed || bedRestType == BedRestType.playerHouse)
        {
            ActivateObject();
        }
        // if the object is not enabled
        else
        {
            DelusionNote.Instance.StartSimpleNote("EmblemCross", "NOTE_CANT_REST", false);
        }
    }

    public override void ActivateObject()
    {
        // The combat check comes before the base activation, so a refused rest changes nothing.
        if (DelusionPlayerActions.Instance.CheckIfPlayerInCombat())
        {
            DelusionNote.Instance.StartSimpleNote("UseBed", "NOTE_IN_COMBAT", false);
            return;
        }

        base.ActivateObject();
        // calculate vierme dream
        if (bedRestType != BedRestType.playerHouse)
        {
            // The player house passes time inside CalculateVierme instead, with the second
            // argument chosen by the dream outcome.
            DelusionDayNight.Instance.RootPassTime(true, false);
        }
        else
        {
            CalculateVierme();
        }
                
        waitingForRest = true;
    }
    #endregion

    private void RestedBuff()
    {
        // Applies the rested buff with 600f as its first argument.
        DelusionBuffs.Instance.buffData.ApplyRested(600f, false);
    }

    private void RollForDanger()
    {
        // sleeping bag.
        if (DelusionInventory.instance.CheckItemInInventory("bedBoost", ItemRarity.Poor, false))
        {
            return;
        }
        
        // The integer Range excludes its maximum, so rolls run from 1 to 99: 1–19 spawns an enemy,
        // 20–59 mugs the player and 60–99 does nothing.
        int rollAmt = Random.Range(1, 100);

        Debug.Log("[UNSAFE REST] roll amt:" + rollAmt);
        // 0-20 ENEMY SPAWN
        if (rollAmt < 20)
        {
            EnemySpawn();
        }
        // mugged 20-60
        else if (rollAmt < 60)
        {
            PlayerMugged();
        }
    }

    private void PlayerMugged()
    {
        Debug.Log("[UNSAFE REST]: Mugged");

        // Takes 1 to 9 coins; the second roll is also 1 to 9, and only a 9 doubles the amount, for
        // example 7 becomes 14.
        int stealAmt = Random.Range(1, 10);
        // 10% chance to be mugged twice as hard.
        if (Random.Range(1, 10) > 8)
        {
            stealAmt *= 2;
        }

        Debug.Log("Mugging player for coin: " + -stealAmt);

        int currentCoin = DelusionStats.Instance.characterStats.coin;

        // A player with no coins loses nothing and sees no note.
        if (currentCoin <= 0)
        {
            Debug.Log("Mugging failed; Player has no coins.");
            return;
        }

        // to prevent gaining coins
        if (stealAmt > currentCoin)
        {
            // The loss is capped at the coins held, for example a steal of 14 against 5 coins
            // takes 5.
            stealAmt = currentCoin;
        }
        DelusionStats.Instance.ChangeCoin(-stealAmt, true, true);

        string title = DelusionTextFiles.Instance.GetText("MSG_REST_MUGGED_T");
        string text = DelusionTextFiles.Instance.GetText("MSG_REST_MUGGED");
        DelusionBooks.Instance.StartQuestNote(title, text, false, null);
    }

    private void EnemySpawn()
    {
        Debug.Log("[UNSAFE REST]: EnemySpawn");

        // if there's no object to spawn.
        if (enemyToSpawn == null)
        {
            // With no enemy prefab assigned, the spawn result falls back to a mugging.
            PlayerMugged();
            return;
        }

        // remove existing enemy
        if (oldEnemy != null)
        {
            // Only one spawned enemy exists per bed at a time.
            Destroy(oldEnemy);
        }

        // instantiate puts it into a transform, unlike spawn gem
        oldEnemy = Instantiate(enemyToSpawn, enemySpawnPos.position,
            enemySpawnPos.rotation, enemyParentObject.transform);

        string title = DelusionTextFiles.Instance.GetText("MSG_REST_ENEMY_T");
        string text = DelusionTextFiles.Instance.GetText("MSG_REST_ENEMY");
        DelusionBooks.Instance.StartQuestNote(title, text, false, null);
    }

    private void CalculateVierme()
    {
        // The stage of the playerManor task decides the dream.
        Task playerManor = DelusionTasks.Instance.GetPlayerTask("playerManor");
        // Both flags are reset on every activation so an earlier outcome cannot carry over.
        badSleep = false;
        buffVierme = false;

        if (playerManor != null)
        {
            // if player beat Lilith to Vierme
            if (playerManor.activeStage.stageID == 110)
            {
                // Stage 110 gives the buff dream and passes time with true as the second argument.
                buffVierme = true;
                DelusionDayNight.Instance.RootPassTime(true, true);
                return;
            }
            // if player did no more vampire questing
            else if (playerManor.activeStage.stageID == 130)
            {
                // 130 just good sleep
                badSleep = false;
                // Stage 130 leaves both flags false, so no dream follows the rest.
                DelusionDayNight.Instance.RootPassTime(true, false);
                return;
            }
        }

        // With no task or any other stage, the bad dream follows, for example at stage 50.
        badSleep = true;
        DelusionDayNight.Instance.RootPassTime(true, true);
    }

    private void ViermeDreamBad()
    {
        Task playerManor = DelusionTasks.Instance.GetPlayerTask("playerManor");

        bool manDreams = false;
        // The ManorDreamsHad fact chooses between the repeat dream note and the first dream note.
        DelusionSave.instance.Facts.GetFact("ManorDreamsHad", out manDreams);

        if (manDreams == true)
        {
            DelusionBooks.Instance.StartSimpleQuestNote("DREAM_VAMP2_TITLE", "DREAM_VAMP2", false, null);
            // The early return means only the first dream note advances the task stage.
            return;
        }
        else
        {
            DelusionBooks.Instance.StartSimpleQuestNote("DREAM_VAMP1_TITLE", "DREAM_VAMP1", false, null);
        }

        if (playerManor != null)
        {
            // From stage 50 the task moves to 60; from any other stage it moves to 40.
            if (playerManor.activeStage.stageID == 50)
            {
                DelusionTasks.Instance.TaskStageTrigger("playerManor", 60, false);
            }
            else
            {
                DelusionTasks.Instance.TaskStageTrigger("playerManor", 40, false);
            }
        }
    }

    private void ViermeDreamBuff()
    {
        // luck buff
        DelusionBuffs.Instance.buffData.ApplyLuck(600f, false);
        // Shown after the luck buff with 600f as its first argument.
        DelusionBooks.Instance.StartSimpleQuestNote("DREAM_VAMP3_TITLE", "DREAM_VAMP3", false, null);
    }

    #region ISaveableStuff
    object ISaveable.CaptureState()
    {
        if (this.saveData == null)
        {
            return null;
        }

        // Data still at its defaults is not written to the save.
        if (this.saveData.CheckDefaultChanged() == false)
        { 
            return null;
        }
        return this.saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        // State of any other type is ignored and the current data is kept.
        if (state is SaveData)
        {
            this.saveData = (SaveData)state;
        }

        // One of the two calls always runs, so the linked door matches the saved state even when
        // that state is the default.
        if (saveData.IsActive() == true)
        {
            EnableResting();
        }
        else
        {
            DisableResting();
        }
    }
    #endregion
}

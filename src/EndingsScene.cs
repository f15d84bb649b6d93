/*
 * Listens for the end of each dialogue and uses two saved facts as one-shot flags to run the
 * ending in two phases. When EndingSequenceStarted is set, it clears the flag, scores the player's
 * recorded choices into a karma total, stores one of three karma facts and starts the assigned
 * conversation. When EndingSequenceComplete is set instead, it clears that flag, advances two
 * tasks, saves and rolls the credits. Both checks run only while the component is enabled, because
 * the handler is attached on enable and removed on disable.
 */
using UnityEngine;

public class EndingsScene : MonoBehaviour
{
    public NPCBase conversationToTrigger;

    bool hasBeenTriggered;

    private void OnEnable() 
    {
        // Subscribed on each enable and removed on disable, so the handler is attached once per
        // enabled period.
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueFinished += CheckEndingsReady;
    }

    private void OnDisable() 
    {
        // Only unsubscribes while the application is playing; outside play mode the singleton is
        // not touched.
        if (Application.isPlaying)
        {
            MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueFinished -= CheckEndingsReady;
        }
    
    }

    public void CheckEndingsReady()
    {
        // Started is checked before Complete, so if both are set only the started phase runs on
        // this call and Complete waits for the next finished dialogue.
        if (CheckFactTrue("EndingSequenceStarted") == true)
        {
            // Clearing the flag before acting keeps later finished dialogues from scoring karma
            // again.
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("EndingSequenceStarted", false);
            
            CalculateKarma();            
        }
        else if (CheckFactTrue("EndingSequenceComplete") == true)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("EndingSequenceComplete", false);
            
            MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mainQuest", 150, false);
            MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("cradle", 90, false);

            // Saving after the task stages and the flag reset means the stored game already holds
            // them when the credits start.
            MonoSingleton<DelusionSave>.Instance.Save();
            
            MonoSingleton<DelusionSceneControl>.Instance.creditScreenOption.RollCredits();
        }
    }

    private bool CheckFactTrue(string factID)
    {
        bool outcome = false;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factID, out outcome);

        return outcome;
    }

    public void CalculateKarma()
    {
        // Starts at 10; each choice pair moves it down or up, and when both facts of an if/else
        // pair are set only the first counts. The total can range from -14 to 34; for example
        // Liberation (+5), cwk_AidedReza (+3) and LluddSaved (+3) give 21.
        int karmaCounter = 10;

        //INQUISITION KARMA
        if (CheckFactTrue("PledgedToInquisition") == true)
        {
            // The two pledges are separate ifs, so a save with both set nets zero here; either one
            // alone moves the total by 5.
            karmaCounter--;
            karmaCounter -= 4;
        }
        if (CheckFactTrue("PledgedToLiberation") == true)
        {
            karmaCounter++;
            karmaCounter += 4;
        }

        //HUNT KARMA
        if (CheckFactTrue("godHuntUnion") == true)
        {
            karmaCounter -= 3;
        }
        else if (CheckFactTrue("godHuntCult") == true)
        {
            karmaCounter += 3;
        }

        //ENDLESS KARMA
        if (CheckFactTrue("EndlessHope")== true)
        {
            karmaCounter -= 3;
        }
        else if (CheckFactTrue("EndlessDestroy")== true)
        {
            karmaCounter += 3;
        }
        
        //CWK KARMA
        if (CheckFactTrue("cwk_AidedAphra")== true)
        {
            karmaCounter -= 3;
        }
        else if (CheckFactTrue("cwk_AidedReza")== true)
        {
            karmaCounter += 3;
        }

        //LLUDD KARMA
        if (CheckFactTrue("LluddSacrificed")== true)
        {
            karmaCounter -= 3;
        }
        else if (CheckFactTrue("LluddSaved")== true)
        {
            karmaCounter += 3;
        }

        //STRAY GOD
        if (CheckFactTrue("KilledCaerGodlet")== true)
        {
            karmaCounter -= 2;
        }
        else if (CheckFactTrue("SparedCaerGodlet")== true)
        {
            karmaCounter += 2;
        }

        //CRYSTAL CAVES
        if (CheckFactTrue("endM_DestroyedCrystal")== true)
        {
            karmaCounter -= 1;
        }
        else if (CheckFactTrue("endM_JoinedCrystal")== true)
        {
            karmaCounter += 1;
        }

        //MANOR IMP
        if (CheckFactTrue("KilledManorVierme")== true)
        {
            karmaCounter -= 1;
        }
        else if (CheckFactTrue("FreedManorVierme")== true)
        {
            karmaCounter += 1;
        }

        //BEHELITH END-GAME
        if (CheckFactTrue("AcademyGodRevealed")== true)
        {
            karmaCounter -= 1;
        }
        else if (CheckFactTrue("AcademyGodHidden")== true)
        {
            karmaCounter += 1;
        }

        //TOMB ENDING
        if (CheckFactTrue("FleshDead")== true)
        {
            karmaCounter -= 1;
        }
        else if (CheckFactTrue("FleshAlive")== true)
        {
            karmaCounter += 1;
        }

        //REDEEMED DUKE
        if (CheckFactTrue("castleDukeAlive")== true)
        {
            karmaCounter -= 1;
        }
        else if (CheckFactTrue("castleDukeDead")== true)
        {
            karmaCounter += 1;
        }

        MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[ENDGAME KARMA]: " + karmaCounter.ToString());

        
        // Below 1 is ORDER, above 19 FREEDOM, 1 to 19 SELF; for example Inquisition (-5),
        // godHuntUnion (-3) and EndlessHope (-3) give -1, so ORDER. Each branch writes all three
        // facts, so only one stays true.
        if (karmaCounter < 1)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaOrder", true);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaSelf", false);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaFreedom", false);
            MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[ENDGAME KARMA]: ORDER");
        }
        else if (karmaCounter > 19)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaOrder", false);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaSelf", false);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaFreedom", true);
            MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[ENDGAME KARMA]: FREEDOM");
        }
        else
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaOrder", false);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaSelf", true);
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("KarmaFreedom", false);
            MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[ENDGAME KARMA]: SELF");
        }
        
        // Runs after the karma facts are written, so they are in place before the conversation
        // starts.
        TriggerEndings();
        
    }

    public void TriggerEndings()
    {
        // If the conversation's object is inactive in the hierarchy, nothing plays and nothing is
        // logged.
        if (conversationToTrigger.gameObject.activeInHierarchy == true)
        {
            MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[UNDERLANDS CUTSCENE] [1] - Vela Dialogue.");
            conversationToTrigger.PlayerUse();
            hasBeenTriggered = true;
        }
    }

}

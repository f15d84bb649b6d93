/*
 * Boots the world on scene load. Start turns a new game into its first world state. Every enable
 * waits for the player to be idle, then opens the demo or character creation, after which quest
 * checks and character facts are refreshed.
 */
using System.Collections;
using UnityEngine;

public class WorldStartScript : MonoBehaviour
{
    public QuestEssentialChecker questEssentials;
    
    private void Start()
    {
        OnNewGame();
    }

    private void OnEnable()
    {
        WorldStart();
    }

    void OnNewGame()
    {
        // Any world state other than NewGame returns at once.
        if (DelusionManager.Instance.GetWorldState() != CharWorldState.NewGame)
        {
            return;
        }
        
        DelusionDayNight.Instance.ResetTimeWithoutEvents();

        // Quick start skips ahead to CharQuests; otherwise play begins at InqCell.
        if (DelusionManager.instance.quickStartingGame)
        {
            DelusionManager.Instance.ChangeWorldState(CharWorldState.CharQuests);
        }
        else
        {
            DelusionManager.Instance.ChangeWorldState(CharWorldState.InqCell);
        }
        
        DelusionManager.Instance.NewGameStarted();
    }

    void WorldStart()
    {
        StartCoroutine(DelayedCreation());
    }

    IEnumerator DelayedCreation()
    {
        if (DelusionManager.Instance.demoMode)
        {
            yield return new WaitUntil((DelusionPlayerActions.Instance.CheckIfPlayerIdle));
            DelusionBooks.Instance.StartDemo();
        }
        else
        {
            // Runs on each enable, so re-enabling the object opens character creation again.
            yield return new WaitUntil((DelusionPlayerActions.Instance.CheckIfPlayerIdle));
            DelusionGUI.Instance.DeactivateGUI();
            DelusionBooks.Instance.StartCharCreation();

            // Quick Check Here to Ensure memory facts are correct!
            StartCoroutine(DelayedCheckQuests());
        }
    }

    IEnumerator DelayedCheckQuests()
    {
        // Runs 0.1 s after character creation starts.
        yield return new WaitForSeconds(0.1f);

        if (questEssentials != null)
        {
            questEssentials.CheckQuests();
        }
        
        DelusionBooks.Instance.SetCharacterFacts();
        DelusionBooks.Instance.SetKillFacts();
        DelusionBooks.Instance.SetEnticeFact();
    }
}

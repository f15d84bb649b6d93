/*
 * Runs a three-step cutscene chain when the player or a region trigger enters. First the Vela
 * NPC's dialogue starts. The next finished cinematic makes her start talking again a frame later,
 * and the one after that advances quest stages and forces a respawn at the death god.
 */
using System.Collections;
using UnityEngine;

public class VelaUnderlandsScene : MonoBehaviour
{
	public NPCBase conversationToTrigger;
	public GameObject disableBeforeForcedRespawn;
	bool hasBeenTriggered;
	
	public bool onlyTriggerOnce;
	
	/// <summary>
	/// Each flag marks which cinematic completion is awaited; only one is set at a time.
	/// </summary>
	private bool waitingForAngelCutscene;
	private bool waitingForVelaCutscene;

	private void OnEnable()
	{
		DelusionCinematics.Instance.OnCinematicComplete += AfterCutscene;
	}

	private void OnDisable()
	{
		if (!Application.isPlaying) { return; }
		
		DelusionCinematics.Instance.OnCinematicComplete -= AfterCutscene;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "RegionTrigger" || other.tag == "Player")
		{
			// hasBeenTriggered is set only when the dialogue actually started, so an entry while
			// the NPC is inactive doesn't count.
			if (onlyTriggerOnce && hasBeenTriggered)
			{
				return;
			}

			Activate();
		}
	}

	void Activate()
	{
		if (conversationToTrigger.gameObject.activeInHierarchy)
		{
			DelusionNote.Instance.DebugAndConsole("[UNDERLANDS CUTSCENE] [1] - Vela Dialogue.");
			
			conversationToTrigger.PlayerUse();
			hasBeenTriggered = true;
			waitingForAngelCutscene = true;
		}
	}
	

	void AfterCutscene()
	{
		Debug.Log("[VELA UNDERLANDS] - After Cutscene");

		if (waitingForAngelCutscene)
		{
			StartCoroutine(DelayedAfterCutscene());
			waitingForAngelCutscene = false;
		}
		else if (waitingForVelaCutscene)
		{
			DelusionNote.Instance.DebugAndConsole("[UNDERLANDS CUTSCENE] [3] - After Vela Kills Player.");
			
			DelusionTasks.Instance.TaskStageTrigger("mainQuest", 10, false);
			DelusionTasks.Instance.TaskStageTrigger("mainQuest", 110, false);
			DelusionTasks.Instance.TaskStageTrigger("underlands", 120, false);
			
			if (disableBeforeForcedRespawn != null)
			{
				disableBeforeForcedRespawn.SetActive(false);
			}

			DelusionPlayerActions.Instance.ForceRespawnAtDeathGod();
			waitingForVelaCutscene = false;
		}
	}

	IEnumerator DelayedAfterCutscene()
	{
		// Yielding a value that is not a yield instruction waits one frame.
		yield return 1;
		DelusionNote.Instance.DebugAndConsole("[UNDERLANDS CUTSCENE] [2] - After Angel Clip.");
		conversationToTrigger.StartTalking();
		waitingForVelaCutscene = true;
	}
}

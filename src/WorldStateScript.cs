/*
 * Keeps the world state in line with the main quest, checking at Start and on every task update.
 */
using UnityEngine;

public class WorldStateScript : MonoBehaviour
{
	private void OnEnable()
	{
		DelusionTasks.Instance.OnTaskUpdated += CheckWorldStates;
	}

	private void OnDisable()
	{
		// Unsubscribes only in play mode, where Instance can return a value.
		if (!Application.isPlaying) { return; }
		
		DelusionTasks.Instance.OnTaskUpdated -= CheckWorldStates;
	}

	public void Start()
	{
		CheckWorldStates();
	}

	void CheckWorldStates()
	{
		Task quest = DelusionTasks.instance.GetPlayerTask("mainQuest");
		
		if (quest != null)
		{
			// Thresholds run from the highest down and the first hit wins: stage 115 gives
			// LateGame, 75 gives MidGame. Below 10, or with no main quest, the state is left as it
			// is.
			if (quest.activeStage.stageID >= 150)
			{
				DelusionManager.Instance.ChangeWorldState(CharWorldState.GameComplete);
			}
			else if (quest.activeStage.stageID >= 130)
			{
				DelusionManager.Instance.ChangeWorldState(CharWorldState.Ending);
			}
			else if (quest.activeStage.stageID >= 110)
			{
				DelusionManager.Instance.ChangeWorldState(CharWorldState.LateGame);
			}
			else if (quest.activeStage.stageID >= 70)
			{
				DelusionManager.Instance.ChangeWorldState(CharWorldState.MidGame);
			}
			else if (quest.activeStage.stageID >= 40)
			{
				DelusionManager.Instance.ChangeWorldState(CharWorldState.CharQuests);
			}
			else if (quest.activeStage.stageID >= 20)
			{
				DelusionManager.Instance.ChangeWorldState(CharWorldState.Tutorial);
			}
			else if (quest.activeStage.stageID >= 10)
			{
				DelusionManager.Instance.ChangeWorldState(CharWorldState.InqCell);
			}
		}
	}
}

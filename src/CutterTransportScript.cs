/*
 * Handles player use of a transport that sends the player on one of two journeys, or back,
 * depending on docking state, world progress, a saved fact and the lift's position. PlayerUse
 * picks the route. Each journey method either plays a cinematic and waits for its completion
 * event, or calls the completion handler directly, and that handler performs the travel. isUsing
 * ignores further uses while a cinematic or fade is pending; each handler clears it and
 * unsubscribes itself.
 */
using UnityEngine;

public class CutterTransportScript : UsableBase
{
	public CharWorldState cutterRepaired;

	public CharWorldState cradleJourney;

	public VelaFortressLift velaLift;

	public string highConfessorFact;

	public string finalMissionFact;

	public bool isCradleDocked;

	private bool isUsing;

	public bool requiresRaisedBL = true;

	public bool cinematicEnabled = true;

	public bool finalLevelCheat;

	private bool CheckBlindingLight()
	{
		// Passes at once when no raised lift is required; otherwise it refreshes the lift's cached
		// position and passes only at Top, showing a note on failure.
		Debug.Log("[CUTTER][3]: checking BL");
		if (!requiresRaisedBL)
		{
			return true;
		}
		velaLift.CheckPosition();
		if (velaLift.fortressPosition == VelaFortressLift.FortressPosition.Top)
		{
			return true;
		}
		MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_CUTTER_GROUNDED");
		return false;
	}

	private bool CheckCutterReady(string factToCheck)
	{
		// Reads a saved boolean fact by name; if the fact is false, it shows a note and refuses.
		Debug.Log("[CUTTER][2]: checking confessor");
		MonoSingleton<DelusionSave>.instance.Facts.GetFact(factToCheck, out bool fact);
		if (!fact)
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_CUTTER_SEECONFESSOR");
			return false;
		}
		return true;
	}

	public override void OnStart()
	{
		base.OnStart();
	}

	public override void PlayerUse()
	{
		base.PlayerUse();
		if (isUsing)
		{
			Debug.Log("[ALREADY USING CUTTER");
			return;
		}
		// Docked state comes before every progress check, and the cheat flag skips all checks.
		if (isCradleDocked)
		{
			ReturnToBlindingLight();
			return;
		}
		if (finalLevelCheat)
		{
			CradleJourneyBegin();
			return;
		}
		// cradleJourney is tested first, so a state meeting both thresholds takes the cradle
		// route.
		if (MonoSingleton<DelusionManager>.Instance.GetWorldState() >= cradleJourney)
		{
			Debug.Log("[CUTTER][1]: cradle ready, checking BL & high confessor");
			// && short-circuits, so the lift is only checked once the fact passes, and at most one
			// note appears.
			if (CheckCutterReady(finalMissionFact) && CheckBlindingLight())
			{
				CradleJourneyBegin();
			}
		}
		else if (MonoSingleton<DelusionManager>.Instance.GetWorldState() >= cutterRepaired)
		{
			Debug.Log("[CUTTER][1]: underlands ready, checking BL & high confessor");
			if (CheckCutterReady(highConfessorFact) && CheckBlindingLight())
			{
				UnderlandsJourneyBegin();
			}
		}
		else
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_CUTTER_BROKEN");
		}
	}

	private void UnderlandsJourneyBegin()
	{
		if (cinematicEnabled)
		{
			// Set before the cinematic starts, so repeat uses are ignored until
			// UnderlandsAnimComplete runs.
			isUsing = true;
			MonoSingleton<DelusionCinematics>.instance.WorldCutscene_CutterCinematic();
			if (MonoSingleton<DelusionCinematics>.instance != null)
			{
				MonoSingleton<DelusionCinematics>.instance.OnCinematicComplete += UnderlandsAnimComplete;
			}
		}
		else
		{
			UnderlandsAnimComplete();
		}
	}

	public void UnderlandsAnimComplete()
	{
		isUsing = false;
		ActivateObject();
		// Unsubscribes so a later cinematic completion doesn't trigger this travel again.
		MonoSingleton<DelusionCinematics>.instance.OnCinematicComplete -= UnderlandsAnimComplete;
		MonoSingleton<DelusionPlayerActions>.Instance.UnderlandsTravel();
	}

	private void CradleJourneyBegin()
	{
		if (cinematicEnabled)
		{
			isUsing = true;
			MonoSingleton<DelusionCinematics>.instance.WorldCutscene_CutterCinematic();
			if (MonoSingleton<DelusionCinematics>.instance != null)
			{
				MonoSingleton<DelusionCinematics>.instance.OnCinematicComplete += CradleAnimationComplete;
			}
		}
		else
		{
			CradleAnimationComplete();
		}
	}

	public void CradleAnimationComplete()
	{
		isUsing = false;
		ActivateObject();
		MonoSingleton<DelusionCinematics>.instance.OnCinematicComplete -= CradleAnimationComplete;
		MonoSingleton<DelusionPlayerActions>.Instance.CradleTravel();
		// Advances two task lines after the travel call.
		MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mainQuest", 140);
		MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("cradle", 10);
	}

	public void ReturnToBlindingLight()
	{
		isUsing = true;
		// Fades the screen fully, and the return travel happens only when the fade-complete event
		// fires.
		MonoSingleton<DelusionGUI>.Instance.GeneralScreenFade(1f);
		DelusionGUI.instance.OnScreenFadeComplete += ReturnToBLComplete;
	}

	private void ReturnToBLComplete()
	{
		isUsing = false;
		MonoSingleton<DelusionPlayerActions>.Instance.ReturnFromCradle();
		DelusionGUI.instance.OnScreenFadeComplete -= ReturnToBLComplete;
	}

	public override void ActivateObject()
	{
		base.ActivateObject();
	}
}

/*
 * Controls a large lift with an open/close animation, a secondary lift and sky-only objects,
 * unlocked once the world state reaches a threshold. The unlock is checked at start, on each
 * world-state change and on use. When unlocked and the saved activation fact is set, it snaps to
 * the raised state at start. ActivateObject starts the lift and its animation, and
 * FortressEndMovement, raised by the lift when it arrives, settles the secondary lift and sky
 * objects. fortressPosition caches the lift's position and is refreshed only by CheckPosition.
 */
using UnityEngine;

public class VelaFortressLift : UsableBase
{
	[Header("Assignments")]
	public DelusionLift velaFortress;

	public DelusionLift childLift;

	public Animator fortressAnimation;

	public DelusionLever lever;

	public Transform lateStartPos;

	public GameObject[] skyOnlyObjs;

	public FortressPosition fortressPosition;

	[Header("Active On World State")]
	public CharWorldState worldState;

	public bool isEnabled;

	[Header("Cinematic")]
	public bool cinematicEnabled;

	public enum FortressPosition
	{
		Top,
		Bot,
		Moving
	}

	public override void OnStart()
	{
		// Runs first so isEnabled is current before the snap-to-sky decision.
		CheckWorldState();
		if (isEnabled && HasBeenActivated())
		{
			InstantSkyPosition();
		}
	}

	private bool HasBeenActivated()
	{
		bool fact = false;
		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("BlindingLightActivated", out fact);
		return fact;
	}

	private void OnEnable()
	{
		velaFortress.liftAnimationComplete += FortressEndMovement;
		MonoSingleton<DelusionStats>.Instance.OnCharWorldStateChanged += CheckWorldState;
	}

	private void OnDisable()
	{
		velaFortress.liftAnimationComplete -= FortressEndMovement;
		if (MonoSingleton<DelusionStats>.instance != null)
		{
			MonoSingleton<DelusionStats>.Instance.OnCharWorldStateChanged -= CheckWorldState;
		}
	}

	private void OnDestroy()
	{
		if (MonoSingleton<DelusionCinematics>.instance != null)
		{
			MonoSingleton<DelusionCinematics>.instance.OnCinematicComplete -= CinematicAnimComplete;
		}
	}

	private void CheckWorldState()
	{
		// isEnabled is only ever set true here, so once it is true, a lower later world state
		// still activates.
		if (MonoSingleton<DelusionStats>.Instance.GetWorldState() >= worldState)
		{
			isEnabled = true;
		}
		if (isEnabled)
		{
			Activate();
		}
		else
		{
			Deactivate();
		}
	}

	private void Activate()
	{
		isEnabled = true;
		velaFortress.ToggleLiftActive(isActive: true);
	}

	private void Deactivate()
	{
		isEnabled = false;
		// Snaps to ground on every failed check, including each world-state change event.
		InstantGroundPosition();
	}

	private void InstantGroundPosition()
	{
		fortressAnimation.Play("closed", 1);
		velaFortress.startingLiftPosition = DelusionLift.LiftPosition.Bot;
		// Passes isEnabled, which is false when reached through Deactivate.
		velaFortress.ToggleLiftActive(isEnabled, instant: true);
		childLift.ToggleLiftActive(isActive: false);
		MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(skyOnlyObjs, toggle: false);
		CheckPosition();
	}

	private void InstantSkyPosition()
	{
		fortressAnimation.Play("open", 1);
		velaFortress.startingLiftPosition = DelusionLift.LiftPosition.Top;
		velaFortress.ToggleLiftActive(isEnabled, instant: true);
		childLift.ToggleLiftActive(isActive: true, instant: true);
		MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(skyOnlyObjs, toggle: true);
		CheckPosition();
	}

	public override void PlayerUse()
	{
		CheckWorldState();
		if (!isEnabled)
		{
			MonoSingleton<DelusionNote>.instance.StartSimpleNote("EmblemCross", "NOTE_FORTRESS_INACTIVE", false);
		}
		else if (!velaFortress.TryActivateCarriage(isPrimaryInput: false))
		{
			MonoSingleton<DelusionNote>.instance.StartSimpleNote("EmblemCross", "NOTE_FORTRESS_MOVING", false);
		}
		else
		{
			Debug.Log("[FORTRESS LIFT]: Safe to move...");
			CheckPosition();
			// The cinematic plays only when starting from the bottom; from the top the lift moves
			// straight away through ActivateObject.
			if (cinematicEnabled && velaFortress.TryActivateCarriage(isPrimaryInput: false) && fortressPosition == FortressPosition.Bot)
			{
				Debug.Log("[FORTRESS LIFT]: Start Cutscene.");
				MonoSingleton<DelusionCinematics>.instance.WorldCutscene_FortressCinematic();
				if (MonoSingleton<DelusionCinematics>.instance != null)
				{
					MonoSingleton<DelusionCinematics>.instance.OnCinematicComplete += CinematicAnimComplete;
				}
			}
			else
			{
				ActivateObject();
			}
		}
	}

	public void CinematicAnimComplete()
	{
		// Moves the lift to lateStartPos after the cinematic, before the real movement begins.
		velaFortress.gameObject.transform.position = lateStartPos.position;
		ActivateObject();
		MonoSingleton<DelusionCinematics>.instance.OnCinematicComplete -= CinematicAnimComplete;
	}

	public override void ActivateObject()
	{
		Debug.Log("[FORTRESS LIFT]: ActivateObject");
		CheckPosition();
		velaFortress.ToggleLiftActive(isActive: true);
		velaFortress.TryActivateCarriage(isPrimaryInput: true);
		// The secondary lift is switched off at once for the journey and re-enabled in
		// FortressEndMovement only if the lift ends at Top.
		childLift.ToggleLiftActive(isActive: false, instant: true);
		if (lever)
		{
			lever.PullLever();
		}
		// A Moving position starts no animation and changes no sky objects, but the lift is still
		// activated and the quest stage triggered.
		switch (fortressPosition)
		{
		case FortressPosition.Top:
			// Sky objects hide as the descent starts, and show as the ascent starts.
			MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(skyOnlyObjs, toggle: false);
			FortressMovingDown();
			break;
		case FortressPosition.Bot:
			MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(skyOnlyObjs, toggle: true);
			FortressRaisingUp();
			break;
		}
		MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mainQuest", 80);
	}

	public void CheckPosition()
	{
		if (velaFortress.liftPosition == DelusionLift.LiftPosition.Top)
		{
			fortressPosition = FortressPosition.Top;
		}
		else if (velaFortress.liftPosition == DelusionLift.LiftPosition.Bot)
		{
			fortressPosition = FortressPosition.Bot;
		}
		else
		{
			fortressPosition = FortressPosition.Moving;
		}
	}

	private void FortressMovingDown()
	{
		fortressAnimation.Play("closing", 1);
	}

	private void FortressRaisingUp()
	{
		fortressAnimation.Play("opening", 1);
	}

	private void FortressEndMovement()
	{
		CheckPosition();
		if (lever)
		{
			lever.ResetLever();
		}
		// Any end position other than Top, Moving included, is treated as down.
		if (fortressPosition == FortressPosition.Top)
		{
			childLift.ToggleLiftActive(isActive: true);
			MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(skyOnlyObjs, toggle: true);
		}
		else
		{
			childLift.ToggleLiftActive(isActive: false);
			MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(skyOnlyObjs, toggle: false);
		}
	}
}

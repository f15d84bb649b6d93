/*
 * Runs the skiff as a state machine that normally goes Disabled, Enter, Wait, Travel, Deboard,
 * Exit and back to Disabled, with Wait able to go straight to Exit. Update checks the player's
 * distance to the two stops every testFrequency seconds to call the skiff in or send it away.
 * Animation events (the ANIM_ methods) move it on when its moving animations finish, and Depart
 * starts the trip. SetSt8 performs the side effects of the new state before storing it, so code
 * inside it still sees the previous state. startedAtA is set when the skiff is called and decides
 * the direction, animations and object groups for the whole trip.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles logic for the skiff which ferries the player between two sites.
/// Fetches player position from DelusionManager.
/// Uses the attached animator to move the ship from stop to stop.
///</summary>
public class SkiffManager : MonoBehaviour
{
	[Header("  ~♪♫~  references")]

	[Tooltip("Animator responsible for moving the ship.")]
	Animator animShipMover;

	[Tooltip("OPTIONAL: Animator responsible for opening the door.")]
	public Animator animShipDoor;

	[Tooltip("the object which will be parent to the player while the boat is running")]
	public GameObject parentObject;

	[Header("  ~♪♫~  distance testing")]

	[Tooltip("the skiff will come to point A if the player is close to this object.")]
	public Transform testPointA;
	[Tooltip("the skiff will come to point B if the player is close to this object.")]
	public Transform testPointB;

	[Tooltip("the skiff will come to point A if the player is this close to testPointA (in world units)")]
	public float testDistanceA = 30;

	[Tooltip("the skiff will come to point B if the player is this close to testPointA (in world units)")]
	public float testDistanceB = 30;

	[Tooltip("How frequently to recheck the player distance. ")]
	public float testFrequency = 2f;

	[Tooltip("the minimum time after arriving at a dropoff point before leaving. avoids the silly looking case where the door opens and immediately closes ")]
	public float minWaitTime = 6;

	[Header ("  ~♪♫~  objects")]

	[Tooltip("these objects are activated when boarding at site A ")]
	public GameObject[] activateOnBoardA;
	[Tooltip("these objects are activated when traveling from site A to site B ")]
	public GameObject[] activateOnTravelA;
	[Tooltip("these objects are activated when deboarding at site B, after traveling from site A ")]
	public GameObject[] activateOnDeboardA;

	[Tooltip("these objects are activated when boarding at site B ")]
	public GameObject[] activateOnBoardB;
	[Tooltip("these objects are activated when traveling from site B to site A ")]
	public GameObject[] activateOnTravelB;
	[Tooltip("these objects are activated when deboarding at site A, after traveling from site B ")]
	public GameObject[] activateOnDeboardB;

	[Header("  ~♪♫~  audio")]
	public AudioSource audioSource;
	public AudioClip sfxOpen;
	public AudioClip sfxClose;

	bool startedAtA;
	SkiffState st8;

	int anim_EnterA, anim_EnterB, anim_IdleA, anim_IdleB, anim_ExitA, anim_ExitB, anim_AtoB, anim_BtoA, anim_OpenHatch;

	Transform playerTr;
	/// <summary>
	/// Seconds since the last distance check; SetSt8 sets it negative to delay the next check.
	/// </summary>
	float f;
	GameObject disableRoot;
	IEnumerator coroutine;
	/// <summary>
	/// True while the player is parented to the skiff during a trip; OnPlayerDeath uses it to
	/// decide whether the trip setup must be undone.
	/// </summary>
	bool isPlayerMyChild;

	void Start ()
	{
		// The player reference and the death event come from other singletons, so those must exist
		// when Start runs.
		playerTr = DelusionManager.Instance.GetPlayer (false).transform;

		DelusionPlayerActions.Instance.OnPlayerDeath += OnPlayerDeath;

		animShipMover = GetComponent<Animator> ();
		anim_EnterA = Animator.StringToHash ("Enter A");
		anim_EnterB = Animator.StringToHash ("Enter B");
		anim_EnterB = Animator.StringToHash ("Enter B");
		anim_IdleA = Animator.StringToHash ("Idle A");
		anim_IdleB = Animator.StringToHash ("Idle B");
		anim_ExitA = Animator.StringToHash ("Exit A");
		anim_ExitB = Animator.StringToHash ("Exit B");
		anim_AtoB = Animator.StringToHash ("A to B");
		anim_BtoA = Animator.StringToHash ("B to A");
		anim_OpenHatch = Animator.StringToHash ("OpenHatch");


		// The first child holds the skiff's visible parts; hiding it disables the skiff while this
		// component keeps running its checks.
		disableRoot = transform.GetChild (0).gameObject;
		SetSt8 (SkiffState.Disabled);
	}

	void Update ()
	{

		f += Time.deltaTime;

		if (f > testFrequency) 
		{
			f = 0;

			switch (st8) 
			{

			case SkiffState.Disabled:
				// Point A is tested first, so a player within range of both stops calls the skiff
				// to A.
				if(NearPoint(true)) {
					startedAtA = true;
					SetSt8(SkiffState.Enter);
				} else if(NearPoint(false)) {
					startedAtA = false;
					SetSt8(SkiffState.Enter);
				}
				break;
			
			case SkiffState.Wait:
				// Leaving the boarding stop before departure sends the skiff away.
				if( !NearPoint(startedAtA) )
					SetSt8(SkiffState.Exit);
				break;
			
			case SkiffState.Deboard:
				// After the trip the player is at the other stop, hence !startedAtA; the skiff
				// leaves once they move out of range.
				if(!NearPoint(!startedAtA))
					SetSt8(SkiffState.Exit);
				break;
			}
		}
		
	}


	void SetSt8(SkiffState newSt8)
	{
		switch (newSt8) {
		case SkiffState.Disabled:
			EnableSkiff (false);
			break;

		case SkiffState.Enter:
			EnableSkiff (true);
			if (animShipDoor)
				animShipDoor.SetBool (anim_OpenHatch, false); 
			audioSource.clip = sfxOpen;
			audioSource.Play ();
			animShipMover.Play (startedAtA ? anim_EnterA : anim_EnterB);

			SetActiveGroup (startedAtA ? activateOnBoardA : activateOnBoardB);
			break;

		case SkiffState.Wait:
			if (animShipDoor)
				animShipDoor.SetBool (anim_OpenHatch, true); 
			animShipMover.Play (startedAtA ? anim_IdleA : anim_IdleB);
			// A negative timer delays the next check: with minWaitTime 6 and testFrequency 2, the
			// first check after arrival comes about 8 seconds later.
			f = -minWaitTime;
			break;

		case SkiffState.Travel:
			// The player is parented to parentObject and frozen, so the ship's animation carries
			// them.
			SetPlayerIsMyChild (true);
			// Clockwork when leaving A and Hallowshire when leaving B; other region loading is
			// blocked for the trip.
			RegionSceneManager.Instance.DisallowLoadingExcept (startedAtA ? DreadMasterRegions.Clockwork : DreadMasterRegions.Hallowshire);
			MusicMommy.instance.EnterAirship ();
			
			if (animShipDoor)
				animShipDoor.SetBool (anim_OpenHatch, false); 
			audioSource.clip = sfxClose;
			audioSource.Play ();
			animShipMover.Play (startedAtA ? anim_AtoB : anim_BtoA);
			break;

		case SkiffState.Deboard:
			SetPlayerIsMyChild (false);
			// Lifts the loading restriction set when the trip started.
			RegionSceneManager.Instance.AllowLoadingRegions (true);
			MusicMommy.instance.ExitAirship ();
			if (animShipDoor)
				animShipDoor.SetBool (anim_OpenHatch, true);
			audioSource.clip = sfxOpen;
			audioSource.Play ();
			animShipMover.Play (startedAtA ? anim_IdleB : anim_IdleA);
			f = -minWaitTime;
			// The deboard group is switched on after the next fixed update rather than
			// immediately.
			coroutine = SetActiveGroupAfterDelay( startedAtA ? activateOnDeboardA : activateOnDeboardB);
			StartCoroutine ( coroutine );
			break;

		case SkiffState.Exit:
			if (animShipDoor)
				animShipDoor.SetBool (anim_OpenHatch, false);
			audioSource.clip = sfxClose;
			audioSource.Play ();
			// This runs before st8 is updated, so st8 is still the state being left. Leaving Wait
			// at A gives false ^ true, which picks Exit A; after a trip from A that deboarded at
			// B, true ^ true picks Exit B.
			bool animSecondary = (st8 == SkiffState.Deboard) ^ startedAtA;
			animShipMover.Play (animSecondary? anim_ExitA : anim_ExitB);
			break;

		}

		st8 = newSt8;
	}

	bool NearPoint(bool isPtA)
	{
		// Compares squared distances, so testDistance 30 becomes a squared limit of 900 and no
		// square root is needed.
		return (playerTr.position - (isPtA? testPointA.position : testPointB.position)).sqrMagnitude < (isPtA? testDistanceA*testDistanceA : testDistanceB*testDistanceB);
	}

	void EnableSkiff(bool isEnabled)
	{
		disableRoot.SetActive (isEnabled);
	}

	/// <summary>
	/// Animation events are ignored unless the skiff is in the matching state, so a late or
	/// repeated event cannot move it on.
	/// </summary>
	public void ANIM_EnterDone()
	{
		if (st8 == SkiffState.Enter) 
		{
			SetSt8 (SkiffState.Wait);
		}
	}

	public void ANIM_TripDone()
	{
		if(st8 == SkiffState.Travel)
		{
			SetSt8(SkiffState.Deboard);
		}
	}

	public void ANIM_ExitDone()
	{
		if(st8 == SkiffState.Exit)
		{
			SetSt8(SkiffState.Disabled);
		}
	}

	public void Depart()
	{
		// Departure only happens while waiting at the boarding stop; in any other state the call
		// does nothing.
		if(st8 != SkiffState.Wait)
			return;
		
		SetActiveGroup( startedAtA ? activateOnTravelA : activateOnTravelB);
		SetSt8(SkiffState.Travel);
	}

	IEnumerator SetActiveGroupAfterDelay(GameObject[] toActivate)
	{
		yield return new WaitForFixedUpdate();
		SetActiveGroup (toActivate);
	}

	void SetActiveGroup(GameObject[] toActivate)
	{
		// Every group is cleared first and the target group is enabled last, so an object listed
		// in two groups ends up active if it is in the target one.
		SetActiveArray (activateOnBoardA,			false);
		SetActiveArray (activateOnTravelA,			false);
		SetActiveArray (activateOnDeboardA,			false);
		SetActiveArray (activateOnBoardB,			false);
		SetActiveArray (activateOnTravelB,			false);
		SetActiveArray (activateOnDeboardB,			false);
		SetActiveArray (toActivate,						true);
	}

	void SetActiveArray(GameObject[] a, bool b)
	{
		foreach (GameObject g in a)
			g.SetActive (b);
	}

	void SetPlayerIsMyChild(bool isMyChild)
	{
		isPlayerMyChild = isMyChild;
		if (isMyChild) {
			DelusionPlayerActions.instance.TryReparentPlayer ( DelusionPlayerActions.ParentPriority.Maximum, parentObject);
			PlayerMove.instance.SetFreezeAllMovement (true);
		} else {
			DelusionPlayerActions.instance.NullifyPlayerParent ();
			PlayerMove.instance.SetFreezeAllMovement (false);

		}
	}

	public void OnPlayerDeath()
	{
		// Disabling always happens. Trip cleanup (music, region loading, unparenting) only runs if
		// the player died while aboard.
		SetSt8 (SkiffState.Disabled);
		if (isPlayerMyChild)
		{
			MusicMommy.instance.ExitAirship ();
			RegionSceneManager.Instance.AllowLoadingRegions (true);
			SetPlayerIsMyChild (false);
		}
	}

	void OnDisable()
	{
		// Unsubscribing is skipped when the instance no longer exists.
		if(DelusionPlayerActions.Instance != null)
			DelusionPlayerActions.Instance.OnPlayerDeath -= OnPlayerDeath;
	}

}

/*
 * Animates a sorting arm by turning its root toward random shelf points between grab and put
 * animations. Update drives the rotations while idling, while turning to pick up (pretake) and
 * while turning to put down (hold). The take and put states wait for the animator, whose
 * ANIM_FinishGrab event moves to hold after a grab and back to idle, aimed at the neutral
 * rotation, after a put.
 */
using UnityEngine;

///<summary>
/// controls the sorting arm, which idles for a random time, then turns to a shelf point,
/// grabs, turns to another shelf point, puts down and returns to its neutral rotation
///</summary>
public class SorterArm : MonoBehaviour
{
	public float idleTimeMin = .8f, idleTimeMax = 8, rotationTime = .75f;

	public Transform root;
	public Transform[] shelfPoints;


	Quaternion rootNeutral, fromRot, toRot;
	ST8 st8;
	float idleTimer;
	Animator anim;
	int animHash;
	Vector3 pickedPoint;
	int pickedIndex;
	float lerpProg;
	enum ST8
	{
		idle,
		pretake,
		take,
		hold,
		put
	}

	void Start ()
	{
		anim = GetComponent<Animator>();
		animHash = Animator.StringToHash ("GO");
		rootNeutral = root.rotation;
		fromRot = rootNeutral;
		toRot = rootNeutral;
		ResetIdleTimer ();
	}

	void Update ()
	{
		switch (st8) {
		case ST8.idle:
			idleTimer -= Time.deltaTime;

			// The return to the neutral rotation finishes here while the idle timer runs.
			if (lerpProg < 1) {
				lerpProg += Time.deltaTime / rotationTime;
				root.rotation = Quaternion.Lerp (fromRot, toRot, lerpProg);
			}

			if (idleTimer < 0) {
				st8 = ST8.pretake;
				PickNextPoint ();
			}
			break;

		case ST8.pretake:
			lerpProg += Time.deltaTime/rotationTime;
			root.rotation = Quaternion.Lerp (fromRot, toRot, lerpProg);
			if( lerpProg >= 1)
			{
				anim.SetTrigger (animHash);
				st8 = ST8.take;
			}
			break;

		case ST8.hold:
			lerpProg += Time.deltaTime/rotationTime;
			root.rotation = Quaternion.Lerp (fromRot, toRot, lerpProg);
			if(lerpProg >= 1)
			{
				anim.SetTrigger (animHash);
				st8 = ST8.put;
			}
			break;
		}
	}


	public void ANIM_FinishGrab()
	{
		if (st8 == ST8.take) {
			st8 = ST8.hold;
			PickNextPoint ();
		} else {
			st8 = ST8.idle;
			ResetIdleTimer ();
			lerpProg = 0;
			fromRot = root.rotation;
			toRot = rootNeutral;
		}
	}
		

	void ResetIdleTimer ()
	{
		idleTimer = Random.Range (idleTimeMin, idleTimeMax);
	}

	void PickNextPoint()
	{
		// The integer Range excludes its max, so with 4 points i is 0 to 2, and a match with the
		// last pick bumps it by one, giving 0 to 3 and never the previous index.
		int i = Random.Range (0, shelfPoints.Length - 1);
		if (i == pickedIndex)
			i++;
		
		pickedIndex = i;

		pickedPoint = shelfPoints [pickedIndex].position;
		fromRot = root.rotation;
		toRot = Quaternion.LookRotation (pickedPoint - root.position );
		lerpProg = 0;
	}

}

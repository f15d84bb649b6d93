/*
 * Runs a break-up effect. For trailKillDelay seconds the smoke trail moves along coreMoveCurve
 * from its start by coreMoveDist; then emission stops and the objects holding rigidbodies are
 * hidden, one every pieceDeleteTime, until the object destroys itself at killDelay.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

/// <summary>
/// self-deletion effect for a statue: moves a smoke trail downwards, then hides each
/// rigidbody piece one after another and finally destroys the object.
///</summary>
public class StatueSmasher : MonoBehaviour 
{
	public float trailKillDelay = 3.5f;
	public float pieceDeleteTime = .1f;
	public Vector3 coreMoveDist = new Vector3 (0, -2.5f, 0);

	Rigidbody[] rbs;
	public TrailRenderer_Base smoke;
	Transform smokeTr;
	public ParticleSystem particles;

	float killDelay;
	float age;
	public AnimationCurve coreMoveCurve;
	Vector3 coreA, coreB;
	bool done;
	int c; float f;

	void Awake()
	{
		rbs = GetComponentsInChildren<Rigidbody> ();
		smokeTr = smoke.transform;
		coreA = smokeTr.position;
		coreB = coreA + coreMoveDist;
		// The added trail lifetime lets the last smoke fade first: with lifetime 2 and the default
		// delay, 3.5 + 2 + .1 = 5.6 seconds.
		killDelay = trailKillDelay + smoke.TrailData.Lifetime + .1f;
	}

	void OnEnable()
	{
		age = 0;
		smoke.Emit = true;
		particles.Play ();
	}

	void Update () 
	{
		age += Time.deltaTime;
		if (age > killDelay) {
			Destroy (gameObject);
			return;
		} else if (!done) {
			if (age > trailKillDelay) {
				done = true;
				smokeTr.position = coreB;
				smoke.Emit = false;
			} else {
				smokeTr.position = Vector3.Lerp (coreA, coreB, coreMoveCurve.Evaluate(age / trailKillDelay));
			}
		} else {
			f += Time.deltaTime;
			// Leftover time carries over, so a 0.25 s frame with .1 spacing hides two pieces.
			while (f > pieceDeleteTime && c < rbs.Length) {
				rbs [c].gameObject.SetActive (false);
				c++;
				f -= pieceDeleteTime;
			}
		}
	}
}

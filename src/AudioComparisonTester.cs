using UnityEngine;

/// <summary>
/// testing script for checking if two audio clips are actually the same.
/// </summary>
public class AudioComparisonTester : MonoBehaviour 
{
	public AudioClip clip1, clip2, clip3, clip4;


	void Start () 
	{
		// Unity's == on objects compares asset identity, not audio contents.
		bool c12 = (clip1 == clip2);
		bool c34 = (clip3 == clip4);

		Debug.Log ("--------------- ~~ clips 1&2 are" + (c12? "":" NOT") + " equal  ;  clips 3&4 are" + (c34? "" : " NOT") + " equal");
	}
}

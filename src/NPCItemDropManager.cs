/*
 * Spawns NPC death effects, shatter effects and loot, reusing pooled effect and droplet objects
 * where it can. Awake publishes this object as the static instance and creates the pools, so it
 * has to run before anything calls through instance. Each pool treats an inactive object as free.
 * When every entry is active, a new one is instantiated under this transform and added, so each
 * pool grows to the largest number in use at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// pools the death FX, shatter FX and item droplets for NPCs, and spawns loot on death
/// </summary>
public class NPCItemDropManager : MonoBehaviour
{
	//singletons are okay, right?
	public static NPCItemDropManager instance;

	public float 
    dropletVMin = 8,
    dropletVMax = 9,

    dropletHMin = 2,
    dropletHMax = 4;

	public NPCItemDroplet dropletPrefab;
	public GameObject deathFXPrefab, shatterFXPrefab;
	List<NPCItemDroplet> droplets;
	List<GameObject> deathFX, shatterFX;

	void Awake()
	{
		instance = this;

		droplets = new List<NPCItemDroplet> ();
		deathFX = new List<GameObject> ();
		shatterFX = new List<GameObject> ();
	}

	/// <summary>
	/// Each loot entry is instantiated once, directly at pos with no rotation; an empty array only
	/// plays the death effect.
	/// </summary>
	public void TriggerDeath(Vector3 pos, GameObject[] loot)
	{
		SpawnDeathFX (pos);
		int n = loot.Length;
		if (n > 0) {
			if (n == 1) {
				Instantiate (loot [0], pos, Quaternion.identity);
			} else {
				for (int i = 0; i < n; i++) {
					Instantiate (loot [i], pos, Quaternion.identity);
				}
			}
		}
	}

	public void TriggerDeath(Vector3 pos)
	{
		TriggerDeath (pos, new GameObject[0]);
	}

	public void TriggerDeath(Vector3 pos, GameObject loot)
	{
		TriggerDeath (pos, new GameObject[]{ loot });
	}

	public void TriggerShatter( Vector3 pos)
	{
		SpawnShatterFX (pos);
	}

	void MakeDroplet(Vector3 pos, float angle, float hForce, GameObject toDrop)
	{
		NPCItemDroplet drop = GetDroplet (pos);
		// Rotates forward around the vertical axis: angle 90 and hForce 3 give (3, 0, 0). The y
		// part is then replaced by a random speed between dropletVMin and dropletVMax.
		Vector3 trajectory = Quaternion.AngleAxis (angle, Vector3.up) * Vector3.forward * hForce;
		trajectory = new Vector3 (trajectory.x, Random.Range (dropletVMin, dropletVMax), trajectory.z);
		drop.Init (toDrop, trajectory);
	}

	void SpawnDeathFX(Vector3 pos)
	{
		if (deathFX.Count > 0) {
			for (int i = 0; i < deathFX.Count; i++) {
				// Reuse depends on something else deactivating finished effects; this class only
				// ever activates them.
				if (!deathFX [i].activeInHierarchy) {
					deathFX [i].SetActive (true);
					deathFX [i].transform.position = pos;
					return;
				}
			}
		}
		GameObject go = Instantiate (deathFXPrefab, pos, Quaternion.identity, transform);
		deathFX.Add (go);
	}

	void SpawnShatterFX(Vector3 pos)
	{
		if (shatterFX.Count > 0) {
			for (int i = 0; i < shatterFX.Count; i++) {
				if (!shatterFX [i].activeInHierarchy) {
					shatterFX [i].SetActive (true);
					shatterFX [i].transform.position = pos;
					return;
				}
			}
		}
		GameObject go = Instantiate (shatterFXPrefab, pos, Quaternion.identity, transform);
		shatterFX.Add (go);
	}

	NPCItemDroplet GetDroplet(Vector3 pos)
	{
		NPCItemDroplet toReturn;
		if (droplets.Count > 0) {
			for (int i = 0; i < droplets.Count; i++) {
				if (!droplets [i].go.activeInHierarchy) {
					toReturn = droplets [i];
					toReturn.go.SetActive (true);
					toReturn.tr.position = pos;
					return toReturn;
				}
			}
		}
		// New droplets get a random yaw; reused ones keep their previous rotation and only have
		// their position set.
		toReturn = Instantiate (dropletPrefab, pos, Quaternion.AngleAxis(Random.value*360, Vector3.up), transform);
		droplets.Add (toReturn);
		return toReturn;
	}
}

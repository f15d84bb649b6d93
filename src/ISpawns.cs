/*
 * Contract for a spawn source that exposes its game object, renderer and item pickup, plus a
 * method to create the spawn.
 */
using UnityEngine;

public interface ISpawns
{
	GameObject physicalGameObject { get; set; }

	Renderer itemMaterial { get; set; }

	ItemPickup itemType { get; set; }

	void CreateSpawn();
}

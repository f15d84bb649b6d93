/*
 * Starts the player's death when a collider tagged "Player" enters this trigger.
 */
using UnityEngine;

public class DeathFallScript : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			MonoSingleton<DelusionPlayerActions>.Instance.StartPlayerDeath();
		}
	}
}

using UnityEngine;

/// <summary>
/// Trigger zone that records whether the player is inside it.
/// </summary>
public class PlayerColliderTrigger : MonoBehaviour
{
    [HideInInspector]
    public bool playerIsInTrigger;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsInTrigger = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsInTrigger = false;
        }
    }
}

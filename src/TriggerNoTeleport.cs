using UnityEngine;

/// <summary>
/// Blocks the player's teleport while the player stands inside this trigger collider. The block is
/// set on each stay callback and cleared when the player leaves, or on disable if the player was
/// inside.
/// </summary>
public class TriggerNoTeleport : MonoBehaviour
{
    /// <summary>
    /// Lets OnDisable clear the block only when this trigger had set it.
    /// </summary>
    bool insideMe = false;
    private void OnDisable()
    {
        if (insideMe)
        {
            MonoSingleton<DelusionPlayerSpell>.Instance.teleportBlocked = false;
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            insideMe = true;
            MonoSingleton<DelusionPlayerSpell>.Instance.teleportBlocked = true;

        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            insideMe = false;
            MonoSingleton<DelusionPlayerSpell>.Instance.teleportBlocked = false;
        }
    }
}

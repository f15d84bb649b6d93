/*
 * Stops the character-panel game speed while the player stands inside this trigger collider. The
 * original speed is read from the manager in Awake, set to 0 while the player stays inside, and
 * restored when the player leaves or when this component is disabled with the player inside.
 */
using UnityEngine;

public class TriggerNoSlowMo : MonoBehaviour
{

    private float gameSpeedCharPanels;
    private void Awake()
    {
        gameSpeedCharPanels = MonoSingleton<DelusionManager>.instance.gameSpeedCharPanels;
    }

    /// <summary>
    /// Tracks whether the player was last seen inside, so OnDisable restores the speed only when
    /// this trigger changed it.
    /// </summary>
    bool insideMe = false;
    private void OnDisable()
    {
        if (insideMe)
        {
            MonoSingleton<DelusionManager>.instance.gameSpeedCharPanels = gameSpeedCharPanels;
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            insideMe = true;
            // Reapplied every physics step the player stays inside, so a change made elsewhere is
            // overwritten while inside.
            MonoSingleton<DelusionManager>.instance.gameSpeedCharPanels = 0f;

        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            insideMe = false;
            MonoSingleton<DelusionManager>.instance.gameSpeedCharPanels = gameSpeedCharPanels;
        }
    }
}

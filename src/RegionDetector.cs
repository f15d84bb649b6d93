using UnityEngine;

/// <summary>
/// On the player's region-trigger child: tells every RegionTrigger it overlaps that the player is
/// inside, each physics step. PlayerMove enables it once the player is placed.
/// </summary>
public class RegionDetector : MonoBehaviour
{
    private void OnTriggerStay(Collider other)
    {
        // Trigger messages also reach a disabled behaviour, so detection waits for enabled.
        if (!enabled)
            return;

        RegionTrigger regionTrigger = other.GetComponent<RegionTrigger>();
        if (regionTrigger != null)
        {
            regionTrigger.BeInside();
        }
    }
}

using UnityEngine;

/// <summary>
/// A music zone: while the player is inside, MusicMommy plays the current region's sub-region layer, or its combat
/// layer when isCombat is set. Enter and exit must pair so the layer counts stay balanced.
/// </summary>
public class MusicMommyTrigger : MonoBehaviour
{
    public int layerIndex;
    public bool isCombat;

    public void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        if (isCombat) MusicMommy.instance.SetCombat(true);
        else MusicMommy.instance.EnterSubRegion(layerIndex);
    }

    public void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        if (isCombat) MusicMommy.instance.SetCombat(false);
        else MusicMommy.instance.ExitSubRegion(layerIndex);
    }
}

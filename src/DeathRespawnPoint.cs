using UnityEngine;

/// <summary>
/// A death respawn position. It counts as active while its region has switched it on, or once the
/// player has stood in its TriggerOnPlayerEnter zone (until that zone resets it).
/// </summary>
public class DeathRespawnPoint : MonoBehaviour
{
    public string spawnPointName;
    public Transform spawnPointTransform;

    private bool regionActive;
    private bool playerInside;

    public bool PointActive()
    {
        return regionActive || playerInside;
    }

    public void ActivatePoint(bool isActive)
    {
        regionActive = isActive;
    }

    public void PlayerInside(bool isInside)
    {
        playerInside = isInside;
    }
}

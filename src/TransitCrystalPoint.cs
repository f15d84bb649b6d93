using UnityEngine;

/// <summary>
/// Teleport crystal: the landing point for the teleport spell when the player aims at it.
/// </summary>
public class TransitCrystalPoint : MonoBehaviour
{
    public Transform spawnPointTransform;

    public Transform ReturnSpawnPoint()
    {
        return spawnPointTransform;
    }
}

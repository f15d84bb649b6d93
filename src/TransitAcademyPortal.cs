using UnityEngine;

/// <summary>
/// An academy portal. The player reaching it activates it as a destination (fact
/// "TypeName_IsActive"); other portals send the player to spawnPointTransform.
/// </summary>
public class TransitAcademyPortal : MonoBehaviour
{
    public AcademyPortalType academyPortalType;
    public Transform spawnPointTransform;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            MonoSingleton<DelusionPlayerActions>.Instance.spawnPointManager.SetAcademyPortalFact(academyPortalType);
        }
    }
}

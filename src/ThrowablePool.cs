using UnityEngine;

/// <summary>
/// Spawns thrown items at defaultPosition. Each ThrowableItem launches itself on Start and
/// destroys itself later, so every throw is a new instance.
/// </summary>
public class ThrowablePool : MonoBehaviour
{
    [Tooltip("Indexed by throw: 0/2/4 by item, plus 1 per rarity step.")]
    public GameObject[] throwables;
    public Transform defaultPosition;

    public void Throw(int which)
    {
        Instantiate(throwables[which], defaultPosition.position, defaultPosition.rotation);
    }
}

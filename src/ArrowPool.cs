using UnityEngine;

/// <summary>
/// Round-robin pool of the player's arrows (or clockwork bullets), fired from defaultPosition. With
/// 4 arrows the fifth shot reuses the first.
/// </summary>
public class ArrowPool : MonoBehaviour
{
    public Arrow[] arrowPool;
    public Transform defaultPosition;
    private int currentArrow;

    void Start()
    {
        foreach (Arrow arrow in arrowPool)
        {
            arrow.gameObject.SetActive(false);
        }
    }

    public void SelectNextArrow(ItemRarity rarity, int damage)
    {
        Arrow arrow = arrowPool[currentArrow];
        arrow.gameObject.SetActive(true);
        arrow.EnablePhysics(false);
        arrow.transform.position = defaultPosition.position;
        arrow.transform.rotation = defaultPosition.rotation;
        arrow.LooseArrow(rarity, damage, WeaponColliderBase.WeaponOwner.Player);
        currentArrow += 1;
        if (currentArrow > arrowPool.Length - 1) currentArrow = 0;
    }
}

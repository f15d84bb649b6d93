/*
 * Hides every pooled explosion in Start. Each request then takes the explosion at the current
 * index, moves it to defaultPosition, shows it and sets it off, and advances the index, wrapping
 * back to the first.
 */
using UnityEngine;

/// <summary>
/// Round-robin pool of spell explosions set off at defaultPosition.
/// </summary>
public class ExplosionPool : MonoBehaviour
{
    public Explosion[] explosionPool;
    public Transform defaultPosition;
    private int currentExplosion;

    void Start()
    {
        foreach (Explosion explosion in explosionPool)
        {
            explosion.gameObject.SetActive(false);
        }
    }

    public void SelectNextExplosion(int explosionDamage, float slowAmount)
    {
        Explosion explosion = explosionPool[currentExplosion];
        explosion.gameObject.SetActive(true);
        explosion.transform.position = defaultPosition.position;
        explosion.transform.rotation = defaultPosition.rotation;
        explosion.Explode(explosionDamage, slowAmount);
        currentExplosion += 1;
        if (currentExplosion > explosionPool.Length - 1) currentExplosion = 0;
    }
}

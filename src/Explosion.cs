using UnityEngine;

/// <summary>
/// A pooled area explosion: its WeaponCollider deals the damage (and slow) while the explosion
/// animation plays; the animation's end hides it.
/// </summary>
public class Explosion : MonoBehaviour
{
    public WeaponCollider explosionCollider;
    public Animator explosionAnim;

    public void Explode(int damage, float slowAmount)
    {
        explosionAnim.Play("spell_explosions");
        explosionCollider.gameObject.SetActive(true);
        explosionCollider.enabled = true;
        explosionCollider.ClearHitList();
        explosionCollider.damage = damage;
        explosionCollider.canSlow = slowAmount > 0f;
        explosionCollider.slowMultiplier = slowAmount;
    }

    // Animation state behaviour (ExplosionAnimComplete)
    public void ExplosionAnimComplete()
    {
        gameObject.SetActive(false);
    }
}

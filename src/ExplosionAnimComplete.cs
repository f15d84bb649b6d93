/*
 * Tells a projectile, explosion or spell effect that its animation is done, at either state enter
 * or state exit as animStateType sets. CheckMissileType routes on explosionType to a helper. Each
 * helper looks for its target component on the animator's object or its parents and skips the call
 * if none is found.
 */
using UnityEngine;

public class ExplosionAnimComplete : StateMachineBehaviour
{
    public enum ExplosionType { MagicMissile, Explosion, SpellEffect };
    public ExplosionType explosionType;

    public enum OnAnimationStateType { OnStateEnter, OnStateExit };
    public OnAnimationStateType animStateType;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Each instance reports at only one boundary, so reporting at both enter and exit needs
        // two copies on the state.
        if (animStateType != OnAnimationStateType.OnStateEnter) { return; }

        CheckMissileType(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animStateType != OnAnimationStateType.OnStateExit) { return; }

        CheckMissileType(animator);
    }

    void CheckMissileType(Animator animator)
    {
        switch (explosionType)
        {
            case ExplosionType.MagicMissile:
                MissileExplosion(animator);
                break;
            case ExplosionType.Explosion:
                Explosion(animator);
                break;
            case ExplosionType.SpellEffect:
                SpellEffect(animator);
                break;
        }
    }

    void Explosion(Animator animator)
    {
        Explosion explosion = animator.GetComponentInParent<Explosion>();

        if (explosion != null)
        {
            explosion.ExplosionAnimComplete();
        }
    }

    void MissileExplosion(Animator animator)
    {
        MagicMissile magicMissile = animator.GetComponentInParent<MagicMissile>();
        // Both lookups run before the check. A MagicMissile takes priority, and a ThrowableItem is
        // told only when no MagicMissile is found.
        ThrowableItem throwable = animator.GetComponentInParent<ThrowableItem>();


        if (magicMissile != null)
        {
            magicMissile.ExplosionAnimComplete();
        }
        else if (throwable != null)
        {
            throwable.ExplosionAnimComplete();
        }
    }

    void SpellEffect(Animator animator)
    {
        SpellEffect spellEffect = animator.GetComponentInParent<SpellEffect>();

        if (spellEffect != null)
        {
            spellEffect.AnimComplete();
        }
    }
}

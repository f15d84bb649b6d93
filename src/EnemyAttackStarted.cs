/*
 * Relays enemy animation state boundaries to the EnemyCombat or EnemyAnimator found on the
 * animator's object or its parents. weaponAnimType picks which action is reported, and
 * detectsAttackType decides whether state enter, state exit or both are reported. Enter calls mark
 * an action starting or reaching its release point, and exit calls mark it ending. Some types,
 * such as the potion steps and FireBowInstant, make the same call at both ends.
 */
using UnityEngine;

public class EnemyAttackStarted : StateMachineBehaviour
{
    /// <summary>
    /// Every value has an exit call, but SpellFinished and Wakeup have no enter call, so under
    /// whenStarted those two report nothing.
    /// </summary>
    public enum WeaponAnimationType { AttackOne, AttackTwo, AttackStrong, Taunt, WeaponOut, WeaponAway, FireBow, CastSpell, SpellFinished, CombatHolster, FireBowInstant, 
        DrinkPotion, GrabPotion, PutAwayPotion, RaiseShield, Wakeup};
    /// <summary>
    /// With both, the action is reported at each end; whenStarted reports only on enter, and
    /// whenFinished reports only on exit.
    /// </summary>
    public enum DetectsAttackType { both, whenStarted, whenFinished};
    public WeaponAnimationType weaponAnimType;
    public DetectsAttackType detectsAttackType;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // whenFinished stops every enter call; both and whenStarted pass through.
        if(detectsAttackType == DetectsAttackType.whenFinished)
        {
            return;
        }

        // An EnemyCombat or EnemyAnimator must exist on the animator's object or an ancestor,
        // because each lookup result is used without a null check.
        switch (weaponAnimType)
        {
            case WeaponAnimationType.AttackOne:
                animator.GetComponentInParent<EnemyCombat>().AttackOneStarted();
                break;
            case WeaponAnimationType.AttackTwo:
                animator.GetComponentInParent<EnemyCombat>().AttackTwoStarted();
                break;
            case WeaponAnimationType.AttackStrong:
                animator.GetComponentInParent<EnemyCombat>().AttackStrongStarted();
                break;
            case WeaponAnimationType.Taunt:
                animator.GetComponentInParent<EnemyCombat>().TauntStarted();
                break;
            // Drawing and stowing the weapon go to EnemyAnimator rather than EnemyCombat. On exit,
            // both directions finish through the same HolsterComplete call.
            case WeaponAnimationType.WeaponOut:
                animator.GetComponentInParent<EnemyAnimator>().WeaponOut();
                break;
            case WeaponAnimationType.WeaponAway:
                animator.GetComponentInParent<EnemyAnimator>().WeaponAway();
                break;
            case WeaponAnimationType.CombatHolster:
                animator.GetComponentInParent<EnemyAnimator>().CombatHolster();
                break;
            // For bows and spells, enter reports readiness while exit reports the end. A CastSpell
            // state therefore triggers the spell cast when it exits.
            case WeaponAnimationType.FireBow:
                animator.GetComponentInParent<EnemyCombat>().BowIsReady();
                break;
            case WeaponAnimationType.CastSpell:
                animator.GetComponentInParent<EnemyCombat>().SpellIsReady();
                break;
            // FireBowInstant releases the bow on enter, and releases it again on exit when
            // detectsAttackType is both.
            case WeaponAnimationType.FireBowInstant:
                animator.GetComponentInParent<EnemyCombat>().ReleaseBow();
                break;
            // The potion steps make identical calls at both ends, so under both each call runs
            // twice for one state.
            case WeaponAnimationType.DrinkPotion:
                animator.GetComponentInParent<EnemyCombat>().ApplyPotion();
                break;
            case WeaponAnimationType.GrabPotion:
                animator.GetComponentInParent<EnemyCombat>().GrabPotion();
                break;
            case WeaponAnimationType.PutAwayPotion:
                animator.GetComponentInParent<EnemyCombat>().PutAwayPotion();
                break;
            case WeaponAnimationType.RaiseShield:
                animator.GetComponentInParent<EnemyCombat>().ShieldRaiseStart();
                break;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // whenStarted stops every exit call.
        if (detectsAttackType == DetectsAttackType.whenStarted)
        {
            return;
        }

        switch (weaponAnimType)
        {
            case WeaponAnimationType.AttackOne:
                animator.GetComponentInParent<EnemyCombat>().AttackOneEnded();
                break;
            case WeaponAnimationType.AttackTwo:
                animator.GetComponentInParent<EnemyCombat>().AttackTwoEnded();
                break;
            case WeaponAnimationType.AttackStrong:
                animator.GetComponentInParent<EnemyCombat>().AttackStrongEnded();
                break;
            case WeaponAnimationType.Taunt:
                animator.GetComponentInParent<EnemyCombat>().TauntEnded();
                break;
            // WeaponOut and WeaponAway both end through HolsterComplete, so the receiver cannot
            // tell from this call which direction finished.
            case WeaponAnimationType.WeaponOut:
                animator.GetComponentInParent<EnemyAnimator>().HolsterComplete();
                break;
            case WeaponAnimationType.WeaponAway:
                animator.GetComponentInParent<EnemyAnimator>().HolsterComplete();
                break;
            case WeaponAnimationType.CombatHolster:
                animator.GetComponentInParent<EnemyAnimator>().CombatHolsterComplete();
                break;
            case WeaponAnimationType.FireBow:
                animator.GetComponentInParent<EnemyCombat>().BowAttackEnded();
                break;
            case WeaponAnimationType.CastSpell:
                animator.GetComponentInParent<EnemyCombat>().TriggerSpellCast();
                break;
            // SpellFinished only reports that the spell attack ended, separate from the cast that
            // CastSpell triggers on exit.
            case WeaponAnimationType.SpellFinished:
                animator.GetComponentInParent<EnemyCombat>().SpellAttackEnded();
                break;
            case WeaponAnimationType.FireBowInstant:
                animator.GetComponentInParent<EnemyCombat>().ReleaseBow();
                break;
            case WeaponAnimationType.DrinkPotion:
                animator.GetComponentInParent<EnemyCombat>().ApplyPotion();
                break;
            case WeaponAnimationType.GrabPotion:
                animator.GetComponentInParent<EnemyCombat>().GrabPotion();
                break;
            case WeaponAnimationType.PutAwayPotion:
                animator.GetComponentInParent<EnemyCombat>().PutAwayPotion();
                break;
            case WeaponAnimationType.RaiseShield:
                animator.GetComponentInParent<EnemyCombat>().ShieldRaiseEnd();
                break;
            // Wakeup has no enter case, so it is reported only when the state exits.
            case WeaponAnimationType.Wakeup:
                animator.GetComponentInParent<EnemyCombat>().WakeupEnded();
                break;
        }
    }
}

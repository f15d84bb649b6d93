/*
 * Animator state callback that reports weapon animation milestones to the DelusionPlayerWeapons
 * singleton. Each instance is configured with the kind of animation its state plays and whether it
 * acts on state enter or exit. The matching callback passes that moment to
 * TriggerAnimationFunction, which picks the weapon call from both values. The four attack kinds
 * and Blocking need two instances, one per moment, to get both their start and end calls.
 */
using UnityEngine;

public class WeaponAnimationComplete : StateMachineBehaviour
{

    public enum WeaponAnimationType
    {
        Idle,
        Holstered,
        Attack,
        PowerAttack,
        ClockworkAttack,
        ClockworkPower,
        BowReady,
        Blocking
    }
    public WeaponAnimationType weaponAnimType;

    public enum OnAnimationStateType
    {
        OnStateEnter,
        OnStateExit
    }
    public OnAnimationStateType animStateType;

    //fires when the animation is complete and we let the player do something else. 


    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Only the configured moment gets through, so an instance set to OnStateEnter ignores the
        // exit callback entirely.
        if (animStateType == OnAnimationStateType.OnStateEnter)
        {
            TriggerAnimationFunction(OnAnimationStateType.OnStateEnter);

        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animStateType == OnAnimationStateType.OnStateExit)
        {
            TriggerAnimationFunction(OnAnimationStateType.OnStateExit);
        }
    }

    public void GiveFeedback(Vector3 FEED)
    {
    }

    /// <summary>
    /// stateType always equals animStateType here, since each override passes only its own moment
    /// after the check.
    /// </summary>
    void TriggerAnimationFunction(OnAnimationStateType stateType)
    {
        switch(weaponAnimType)
        {
            // Idle and Holstered ignore stateType and make the same call whichever moment is
            // configured.
            case WeaponAnimationType.Idle:
                MonoSingleton<DelusionPlayerWeapons>.Instance.IdleAnim();
                break;
            case WeaponAnimationType.Holstered:
                MonoSingleton<DelusionPlayerWeapons>.Instance.HolsterAnim();
                break;
            // The four attack kinds pair a start call on enter with an end call on exit. For
            // example, an Attack instance set to OnStateExit calls AttackEnd and never
            // AttackAnimStart.
            case WeaponAnimationType.Attack:
                if(stateType == OnAnimationStateType.OnStateEnter)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.AttackAnimStart();
                }
                else if(stateType == OnAnimationStateType.OnStateExit)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.AttackEnd();
                }
                break;
            case WeaponAnimationType.PowerAttack:
                if (stateType == OnAnimationStateType.OnStateEnter)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.PowerAnimStart();
                }
                else if(stateType == OnAnimationStateType.OnStateExit)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.PowerEnd();
                }
                break;
            case WeaponAnimationType.ClockworkAttack:
                if (stateType == OnAnimationStateType.OnStateEnter)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.ClockworkAttackAnimStart();
                }
                else if(stateType == OnAnimationStateType.OnStateExit)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.AttackClockworkEnd();
                }
                break;
            case WeaponAnimationType.ClockworkPower:
                if (stateType == OnAnimationStateType.OnStateEnter)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.ClockworkPowerAnimStart();
                }
                else if(stateType == OnAnimationStateType.OnStateExit)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.AttackClockworkPowerEnd();
                }
                break;

            // BowReady acts only on enter; an instance configured for exit does nothing.
            case WeaponAnimationType.BowReady:
                if(stateType == OnAnimationStateType.OnStateEnter)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.BowReady();
                }
                break;

            // Blocking reports both entering and leaving the block state, depending on
            // configuration.
            case WeaponAnimationType.Blocking:
                if(stateType == OnAnimationStateType.OnStateEnter)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.BlockStateEnter();
                }
                else if(stateType == OnAnimationStateType.OnStateExit)
                {
                    MonoSingleton<DelusionPlayerWeapons>.Instance.BlockStateExit();
                }
                break;
        }
    }
}

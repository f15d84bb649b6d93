/*
 * On entering an idle state, this passes idleLookTimer (default 5) to the EnemyAnimator on the
 * animator's object or its parents, if one exists.
 */
using UnityEngine;

public class IdleAnimationCount : StateMachineBehaviour
{
    public float idleLookTimer = 5f;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EnemyAnimator enemyAnimator = animator.GetComponentInParent<EnemyAnimator>();

        if(enemyAnimator != null)
        {
            enemyAnimator.OnIdleEnter(idleLookTimer);
        }
    }
}

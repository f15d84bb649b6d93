/*
 * When the state exits, this calls StartDeath on the EnemyStats in the animator's parents.
 */
using UnityEngine;

public class EnemyDeathComplete : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponentInParent<EnemyStats>().StartDeath();
    }
}

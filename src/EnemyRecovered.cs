using UnityEngine;

/// <summary>
/// On the stagger, parry and guard break states: leaving the state takes back the helplessness
/// EnemyAnimator added when it played them.
/// </summary>
public class EnemyRecovered : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponentInParent<EnemyAnimator>().SetHelpless(false);
    }
}

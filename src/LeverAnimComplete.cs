/*
 * On state enter, this tells the DelusionLever under the animator's parent that the pull animation
 * has finished.
 */
using UnityEngine;

public class LeverAnimComplete : StateMachineBehaviour
{
    DelusionLever leverScript;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        leverScript = animator.transform.parent.GetComponentInChildren<DelusionLever>();
        leverScript.LeverPullAnimComplete();
    }
}

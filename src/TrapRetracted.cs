/*
 * When the state exits, tells the first Trap found under the animator's parent that it has
 * retracted.
 */
using UnityEngine;

public class TrapRetracted : StateMachineBehaviour {
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.parent.GetComponentInChildren<Trap>().TrapRetracted();
    }


}

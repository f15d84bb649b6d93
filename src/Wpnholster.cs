/*
 * On entering an animator state, passes Holsted to the PlayerMove found four parents above the
 * animator.
 */
using UnityEngine;

public class Wpnholster : StateMachineBehaviour
{

    public bool Holsted = false;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.parent.parent.parent.parent.GetComponent<PlayerMove>().ChangeHolster(Holsted);
    }
}

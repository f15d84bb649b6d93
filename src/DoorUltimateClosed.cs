/*
 * On state enter, this tells the DoorsUltimate under the animator's parent that the door animation
 * is finished.
 */
using UnityEngine;

public class DoorUltimateClosed : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.parent.GetComponentInChildren<DoorsUltimate>().AnimDone();
    }   
}

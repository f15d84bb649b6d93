/*
 * When the animator state exits, this finds a BuffObject among the children of the animator's
 * parent and tells it the animation is complete, or does nothing if none is found.
 */
using UnityEngine;

public class BuffObjectAnim : StateMachineBehaviour
{
    BuffObject buffObject;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        buffObject = animator.transform.parent.GetComponentInChildren<BuffObject>();

        if (buffObject != null)
        {
            buffObject.AnimationComplete();
        }
    }
}

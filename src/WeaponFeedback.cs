/*
 * On state enter, this passes FEEDBACK, 0 and HOLD to CameraShake.GiveFeedback on the animator's
 * great-grandparent transform, which must carry that component.
 */
using UnityEngine;


public class WeaponFeedback : StateMachineBehaviour
{
    [Tooltip("x tilts -up/+down, y rotates camera -left/+right, z tilts -clockwise/+counterclockwise")]
    public Vector3 FEEDBACK;
    public bool HOLD;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.parent
        .parent
        .parent
        .GetComponent<CameraShake>()
        .GiveFeedback(FEEDBACK, 0, HOLD);
    }
}

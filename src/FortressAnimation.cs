/*
 * On state enter, this finds the VelaFortressLift under the animator's parent and tells it that
 * the cinematic animation is complete.
 */
using UnityEngine;

public class FortressAnimation : StateMachineBehaviour
{
    VelaFortressLift velaLiftScript;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        velaLiftScript = animator.transform.parent.GetComponentInChildren<VelaFortressLift>();
        velaLiftScript.CinematicAnimComplete();
    }
}

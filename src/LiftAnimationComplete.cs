/*
 * On state enter, this reports to the DelusionLift on the animator's parent whether the lift's
 * open animation or its closed animation has finished.
 */
using UnityEngine;

public class LiftAnimationComplete : StateMachineBehaviour
{
    public enum LiftState { OpenAnimComplete, ClosedAnimComplete };
    public LiftState liftState;

    DelusionLift liftScript;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // GetComponent searches only the parent object itself, unlike the relays that search its
        // children.
        liftScript = animator.transform.parent.GetComponent<DelusionLift>();

        switch (liftState)
        {
            case LiftState.OpenAnimComplete:
                liftScript.LiftAnimOpen();
                break;
            case LiftState.ClosedAnimComplete:
                liftScript.LiftAnimClosed();
                break;
        }       
    }
}

/*
 * Forwards door animation states to door scripts. On state enter, the closed, front-open and
 * back-open states notify the DoorsDelusion found under the animator, and drawbridge-open notifies
 * the DoorsDelusionBridge under the animator's parent. On state exit, only DoorUnbarred notifies
 * DoorsDelusion. Each enum value is handled in exactly one of the two callbacks.
 */
using UnityEngine;

public class DoorDelusionClosed : StateMachineBehaviour
{
    public enum DoorAnimationType
    {
        DoorClosed,
        DoorOpenFront,
        DoorOpenBack,
        DoorUnbarred,
        DrawbridgeOpen,
    };
    public DoorAnimationType doorAnimType;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (doorAnimType)
        {
            case DoorAnimationType.DoorClosed:

                DoorsDelusion doors = animator.GetComponentInChildren<DoorsDelusion>();

                // Only the closed case checks for a missing DoorsDelusion. It logs the parent's
                // name so the object can be found, then skips the call.
                if (doors == null)
                {
                    Debug.LogError("[DOOR ANIM ERROR]:" + animator.gameObject.transform.parent.gameObject.name);
                    break;
                }

                doors.GetComponentInChildren<DoorsDelusion>().DoorClosed();
                break;
            case DoorAnimationType.DoorOpenFront:
                animator.GetComponentInChildren<DoorsDelusion>().DoorOpenFront();
                break;
            case DoorAnimationType.DoorOpenBack:
                animator.GetComponentInChildren<DoorsDelusion>().DoorOpenBack();
                break;
            case DoorAnimationType.DrawbridgeOpen:
                animator.transform.parent.GetComponentInChildren<DoorsDelusionBridge>().DoorOpen();
                break;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (doorAnimType)
        {
            case DoorAnimationType.DoorUnbarred:
                animator.GetComponentInChildren<DoorsDelusion>().DoorUnbarred();
                break;
        }
    }
}

/*
 * On state exit, this deactivates either the animator's own GameObject or its parent's, as
 * disableType chooses; any value other than DisableParentObj deactivates the animator's own
 * object.
 */
using UnityEngine;

public class DisableOnAnimEnd : StateMachineBehaviour
{
    public enum DisableType
    {
        DisableThisObj,
        DisableParentObj
    };
    public DisableType disableType;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (disableType)
        {
            case DisableType.DisableParentObj:
                // This needs the animator's transform to have a parent.
                animator.gameObject.transform.parent.gameObject.SetActive(false);
                break;
            default:
                animator.gameObject.SetActive(false);
                break;
        }
    }
}

/*
 * Tells the CryptWyrm found under the animator's parent that it has landed when this state is
 * entered and that it is flying when the state is left; if no CryptWyrm is found, both callbacks
 * do nothing.
 */
using UnityEngine;

public class WyrmQuestAnim : StateMachineBehaviour {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //this is the idle animation. At this point he isn't interactable yet.
        CryptWyrm wyrm = animator.transform.parent.GetComponentInChildren<CryptWyrm>();
        if(wyrm != null)
        {
            wyrm.WyrmLanded();
        }
    }



    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CryptWyrm wyrm = animator.transform.parent.GetComponentInChildren<CryptWyrm>();
        if (wyrm != null)
        {
            wyrm.WyrmFlying();
        }
    }


}

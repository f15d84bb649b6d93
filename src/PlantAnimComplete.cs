/*
 * On state enter, this tells the PlantPickup under the animator's parent that its animation is
 * complete.
 */
using UnityEngine;

public class PlantAnimComplete : StateMachineBehaviour
{
    PlantPickup plantPickup;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        plantPickup = animator.transform.parent.GetComponentInChildren<PlantPickup>();
        plantPickup.AnimComplete();
    }
}

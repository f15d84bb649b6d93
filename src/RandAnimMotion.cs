/*
 * Each time the state is entered, sets the Animator's RandFloat parameter to a fresh random value
 * from 0 to 100.
 */
using UnityEngine;

public class RandAnimMotion : StateMachineBehaviour
{

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float rand = Random.Range(0f, 100f);
        Debug.Log(rand.ToString());
        animator.SetFloat("RandFloat", rand);
    }

    
}

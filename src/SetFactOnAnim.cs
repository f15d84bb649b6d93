/*
 * Sets a named save fact to setsToTrue when an Animator state is entered or exited, depending on
 * enterOrExit; only one of the two callbacks acts for a given setting.
 */
using UnityEngine;

public class SetFactOnAnim : StateMachineBehaviour {
    public bool setsToTrue = true;
    public string factToSet;
    public enum EnterOrExit
    {
        OnEnter,
        OnExit
    }
    public EnterOrExit enterOrExit;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
        // A null or empty factToSet makes the behaviour do nothing rather than write a nameless
        // fact.
        if (enterOrExit == EnterOrExit.OnEnter && !string.IsNullOrEmpty(factToSet))
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factToSet, setsToTrue);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
        if (enterOrExit == EnterOrExit.OnExit && !string.IsNullOrEmpty(factToSet))
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factToSet, setsToTrue);
        }
    }
}

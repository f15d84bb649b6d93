/*
 * Branches on how far the incoming target is from the agent. It follows "output" when the target
 * is within distance, "notInRange" when it is farther, and "noTarget" when there is none. The
 * target is passed on to both distance outputs.
 */
using UnityEngine;

public class TargetInRange : AITransition
{
    [Output(backingValue = ShowBackingValue.Never)] public TransitionData notInRange;
    [Output(backingValue = ShowBackingValue.Never)] public TransitionData noTarget;

    public float distance;

    public override AIState Evaluate(TransitionData data)
    {
        TransitionData targetData = data;
        if (targetData.target != null)
        {
            // Both distance outputs carry the target, so either following state can act on it.
            output.target = targetData.target;
            notInRange.target = targetData.target;
            Vector3 offset = targetData.target.transform.position - Agent().transform.position;
            // Strict comparison. Example: distance 5 and a target exactly 5 away takes
            // "notInRange".
            if (offset.magnitude < distance) return Traverse("output");
            return Traverse("notInRange");
        }
        else
        {
            Debug.Log($"{Agent().gameObject.name} : no target {targetData.target}");
        }
        return Traverse("noTarget");
    }
}

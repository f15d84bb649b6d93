using UnityEngine;
using XNode;

/// <summary>
/// AITransitions that are checked at every possible occasion.  Primarily used for when Message transitions
/// aren't appropriate.  An example usage is the Blocking state which should be available for the agent
/// until they can evaluate a different state for transition.
/// </summary>
[Node.NodeTint("#418a49")]
public class AnyState : AITransition
{
    TransitionData incomingData;
    [HideInInspector]
    public bool hasBeenTriggered; // this is a bit janky but *shrug*

    public void SetData(TransitionData data)
    {
        incomingData = data;
    }

    /// <summary>
    /// Fires at most once per AIUpdate until the graph resets hasBeenTriggered. It ignores the
    /// passed data and uses the data set through SetData.
    /// </summary>
    public override AIState Evaluate(TransitionData data)
    {
        if (hasBeenTriggered)
            return null;

        hasBeenTriggered = true;
        output = incomingData;
        return Traverse("output");
    }
}

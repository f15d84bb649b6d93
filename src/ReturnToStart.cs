/*
 * Transition that always jumps to the owning AI graph's starting node, ignoring the incoming data.
 */
using XNode;

[NodeTint("#85862c")]
public class ReturnToStart : AITransition {
	public override AIState Evaluate(TransitionData data) 
    {
        return (graph as AINodeGraph).startingNode;
    }
}

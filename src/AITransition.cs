/*
 * Base for nodes that choose the next state: Evaluate returns an AIState, or null to stay.
 * Subclasses use Traverse to follow a named output, which returns a connected state directly or
 * evaluates a connected transition. A transition already on the evaluation chain yields null,
 * which ends cycles.
 */
using XNode;

/// <summary>
/// Nodes that must evaluate to an AIState before leaving the current AIState
/// </summary>
[Node.NodeTint("#2c7182")]
public abstract class AITransition : Node
{
    [Input(backingValue = ShowBackingValue.Never)] public TransitionData input;
    [Output(backingValue = ShowBackingValue.Never)] public TransitionData output;

    public abstract AIState Evaluate(TransitionData data);

    protected Agent Agent()
    {
        return (graph as AINodeGraph).agent;
    }

    public override object GetValue(NodePort port)
    {
        return this.output;
    }

    /// <summary>
    /// Fires onNodeTraverse even when the port is unconnected. It follows only the port's first
    /// connection and passes this node's output onward.
    /// </summary>
    protected AIState Traverse(string portName)
    {
        NodePort port = GetOutputPort(portName);
        (graph as AINodeGraph).onNodeTraverse?.Invoke(this, port);
        
        if (!port.IsConnected)
            return null;

        if (port.Connection.node is AIState nextState)
            return nextState;
        
        if (port.Connection.node is AITransition transition)
            return AINodeGraph.CheckEvaluationChain(transition) ? transition.Evaluate(this.output) : null;

        return null;
    }

    /// <summary>
    /// Called by AINodeGraph.Initialize on every transition node; it does nothing by default.
    /// </summary>
    public virtual void ClearState()
    {
    }

    public virtual string DebugInfo()
    {
        return string.Empty;
    }
}

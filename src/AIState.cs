/*
 * Base node for one AI state. Subclasses implement Enter, Exit and AIUpdate, and call
 * EvaluateTransitions to leave the state. That method lets the graph process messages and AnyState
 * nodes first, then follows each output port's AITransition nodes. A non-null result switches
 * state unless it is this state and TransitionsToSelf is false.
 */
using UnityEngine;
using XNode;

[Node.NodeTint("#563133")]
public abstract class AIState : Node
{
    public bool startingNode;
    [Input(backingValue = ShowBackingValue.Never)] public TransitionData input;
    [Output(backingValue = ShowBackingValue.Never)] public TransitionData output;

    public abstract void AIUpdate(float delta);
    public abstract void Enter();
    public abstract void Exit();

    /// <summary>
    /// The default false means a transition that resolves back to this state is ignored.
    /// </summary>
    protected virtual bool TransitionsToSelf()
    {
        return false;
    }

    /// <summary>
    /// Assumes the owning graph is an AINodeGraph.
    /// </summary>
    protected Agent Agent()
    {
        return (graph as AINodeGraph).agent;
    }

    protected virtual bool EvaluateTransitions()
    {
        // locals first, then all messages, then globals.  Locals have priority over globals.
        if ((graph as AINodeGraph).ProcessMessages())
            return true;

        foreach (NodePort port in Outputs)
            if (EvaluateTransition(port))
                return true;

        return false;
    }

    protected virtual bool EvaluateTransition(NodePort port)
    {
        for (int i = 0; i < port.ConnectionCount; i++)
        {
            // The cast throws if a non-AITransition node is connected.
            AITransition transition = ((AITransition)port.GetConnection(i).node);

            // Reset per connection, so the chain only blocks repeats within this one traversal.
            AINodeGraph.StartEvaluationChain();
            AIState state = transition.Evaluate(output);

            if (state != null)
            {
                (graph as AINodeGraph).onNodeTraverse?.Invoke(this, port);
                
                // for the Idle state transitioning to itself breaks initial arrival transforms, etc
                if (TransitionsToSelf() || state != this)
                {
                    Exit();
                    (graph as AINodeGraph).Transition(state);
                    return true;
                }
            }
        }

        return false;
    }

    protected virtual bool EvaluateTransition(string portName)
    {
        return EvaluateTransition(GetOutputPort(portName));
    }

    public override object GetValue(NodePort port)
    {
        return output;
    }

    /// <summary>
    /// Called on every state by AINodeGraph.Initialize; it does nothing by default.
    /// </summary>
    public virtual void ClearState()
    {
    }

    protected void Resume()
    {
        (graph as AINodeGraph).Resume();
    }
}

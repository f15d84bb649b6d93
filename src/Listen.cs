/// <summary>
/// Receives the graph's messages of one type (AINodeGraph.ReceiveMessage). One message waits at a
/// time, and only one with a target; evaluating it hands its data on through the output port.
/// </summary>
public class Listen : AITransition
{
    public Message.Type type;

    bool queued;
    TransitionData queuedData;

    public bool CanQueue(TransitionData data)
    {
        return !queued && data.target != null;
    }

    public void SetQueued(TransitionData data)
    {
        queuedData = data;
        queued = true;
    }

    /// <summary>
    /// Ignores the passed data and uses the queued message, which is consumed.
    /// </summary>
    public override AIState Evaluate(TransitionData data)
    {
        output = queuedData;
        ClearState();
        return Traverse("output");
    }

    public override void ClearState()
    {
        queued = false;
        queuedData = TransitionData.DEFAULT;
    }
}

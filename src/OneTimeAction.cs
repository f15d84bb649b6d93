/// <summary>
/// A state that acts once when entered, on the data of its input port, then waits until the agent
/// is idle before its transitions are checked. Entering it again acts again.
/// </summary>
public abstract class OneTimeAction : AIState
{
    protected abstract void Perform();

    protected override bool TransitionsToSelf()
    {
        return true;
    }

    public override void Enter()
    {
        output = AINodeGraph.GetFirstInput(this, "input", data => data.target != null);
        Perform();
    }

    public override void AIUpdate(float delta)
    {
        if (Agent().IsIdle())
            EvaluateTransitions();
    }

    public override void Exit()
    {
    }
}

/// <summary>
/// Raises the agent's guard against the target of its input port and holds it for duration
/// seconds before its transitions are checked; the guard comes down on exit.
/// </summary>
public class Block : AIState
{
    public float duration = 2;

    float timer;

    public override void Enter()
    {
        timer = 0;
        output = AINodeGraph.GetFirstInput(this, "input", data => data.target != null);
        if (output.target != null)
            Agent().SetBlocking(true, output.target);
    }

    public override void AIUpdate(float delta)
    {
        timer += delta;
        if (timer >= duration)
            EvaluateTransitions();
    }

    public override void Exit()
    {
        Agent().SetBlocking(false, output.target);
    }
}

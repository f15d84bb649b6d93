/// <summary>
/// Closes in on the target of its input port and keeps following it. The input is read again on
/// every update, so a newer target found by the transitions is followed instead.
/// </summary>
public class Chase : AIState
{
    public float stoppingDistance = 2;
    public bool readyMelee = true;

    public override void Enter()
    {
        if (readyMelee)
            Agent().ReadyMeleeAttack();
        FollowInput();
    }

    public override void AIUpdate(float delta)
    {
        if (EvaluateTransitions()) return;
        FollowInput();
    }

    public override void Exit()
    {
        Agent().StopFollowing();
    }

    void FollowInput()
    {
        output = AINodeGraph.GetFirstInput(this, "input", data => data.target != null);
        if (output.target != null)
            Agent().Follow(output.target.transform, stoppingDistance, true);
    }
}

/// <summary>
/// Follows the player, stopping at stoppingDistance. The player is this state's output target.
/// </summary>
public class FollowPlayer : AIState
{
    public float stoppingDistance = 3;

    public override void Enter()
    {
        output.target = DelusionManager.Instance.GetPlayer();
        Agent().Follow(output.target.transform, stoppingDistance);
    }

    public override void AIUpdate(float delta)
    {
        EvaluateTransitions();
    }

    public override void Exit()
    {
        Agent().StopFollowing();
    }
}

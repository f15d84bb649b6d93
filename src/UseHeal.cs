/// <summary>
/// Heals the agent that is the target of the input port, when it is hurt.
/// </summary>
public class UseHeal : OneTimeAction
{
    protected override void Perform()
    {
        Agent friend = output.target != null ? output.target.GetComponent<Agent>() : null;
        if (friend != null && friend.GetHPFraction() < 1)
            Agent().UseHeal(output.target);
    }
}

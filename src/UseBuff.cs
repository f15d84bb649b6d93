/// <summary>
/// Buffs the agent that is the target of the input port, when it is not buffed yet.
/// </summary>
public class UseBuff : OneTimeAction
{
    protected override void Perform()
    {
        Agent friend = output.target != null ? output.target.GetComponent<Agent>() : null;
        if (friend != null && !friend.IsBuffed())
            Agent().UseBuff(output.target);
    }
}

/// <summary>
/// One ranged attack (bow or spell, as the agent has) on the target of the input port.
/// </summary>
public class Shoot : OneTimeAction
{
    protected override void Perform()
    {
        if (output.target != null)
            Agent().RangedAttack(output.target);
    }
}

/// <summary>
/// One melee attack of the given type on the target of the input port.
/// </summary>
public class Attack : OneTimeAction
{
    public Agent.MeleeAttackType attackType;

    protected override void Perform()
    {
        if (output.target != null)
            Agent().MeleeAttack(output.target, attackType);
    }
}

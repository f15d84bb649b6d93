/*
 * One-shot AI action that calls Wakeup on the owning agent.
 */
using UnityEngine.AI;

public class Wakeup : OneTimeAction
{
    protected override void Perform()
    {
        Agent().Wakeup();
    }
}

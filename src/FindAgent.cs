using UnityEngine;
using XNode;

/// <summary>
/// Looks at the agents this agent can see (Agent.FindAgents), makes them known to it
/// (NotifyAgent), and takes output with the nearest one of the wanted disposition as the target,
/// or notFound when there is none.
/// </summary>
public class FindAgent : AITransition
{
    [Output(backingValue = ShowBackingValue.Never)] public TransitionData notFound;

    public Disposition disposition;
    public float radius = 20;

    GameObject[] seen = new GameObject[64];

    public static bool MatchDisposition(Agent self, Agent other, Disposition disposition)
    {
        return disposition == Disposition.Enemy ? !self.IsFriendly(other) : self.IsFriendly(other);
    }

    public override AIState Evaluate(TransitionData data)
    {
        Agent self = Agent();
        int count = self.FindAgents(radius, ref seen);
        GameObject nearest = null;
        float nearestDistance = float.MaxValue;

        for (int i = 0; i < count; i++)
        {
            Agent other = seen[i] != null ? seen[i].GetComponentInParent<Agent>() : null;
            if (other == null || other == self || !other.IsActive())
                continue;

            self.NotifyAgent(other);
            if (!MatchDisposition(self, other, disposition))
                continue;

            float distance = (other.transform.position - self.transform.position).magnitude;
            if (distance < nearestDistance)
            {
                nearest = other.gameObject;
                nearestDistance = distance;
            }
        }

        output.target = nearest;
        return Traverse(nearest != null ? "output" : "notFound");
    }

    public enum Disposition
    {
        Enemy,
        Ally
    }
}

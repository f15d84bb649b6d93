/*
 * Transition that tests the owning agent's own health, stamina or count of known allies or enemies
 * against value. It follows "output" when the test passes and "elseOut" otherwise. For health and
 * stamina, value is a fraction; for agent counts, it is a whole number.
 */
using System.Collections.Generic;
using UnityEngine;
using XNode;

public class SelfCondition : AITransition
{
    [Output(backingValue = ShowBackingValue.Never)] public TransitionData elseOut;

    public Condition condition;
    public Comparison comparison;
    public bool setTargetToSelf;
    public float value;

    public override AIState Evaluate(TransitionData data)
    {
        // With setTargetToSelf, downstream states receive the agent itself as the target instead
        // of the incoming data.
        output = setTargetToSelf ? new TransitionData { target = Agent().gameObject } : data;
        switch (condition)
        {
            case Condition.HP:
                switch (comparison)
                {
                    case Comparison.Less:
                        // Compares a 0–1 fraction. Example: 0.3 health with value 0.5 and Less
                        // takes "output".
                        if (Agent().GetHPFraction() < value) return Traverse("output");
                        break;
                    case Comparison.GreaterOrEqual:
                        if (Agent().GetHPFraction() >= value) return Traverse("output");
                        break;
                }
                break;
            case Condition.Stamina:
                switch (comparison)
                {
                    case Comparison.Less:
                        if (Agent().GetStaminaFraction() < value) return Traverse("output");
                        break;
                    case Comparison.GreaterOrEqual:
                        if (Agent().GetStaminaFraction() >= value) return Traverse("output");
                        break;
                }
                break;
            case Condition.KnownEnemies:
            case Condition.KnownAllies:
                // One case body serves both counts; only the disposition to match differs.
                FindAgent.Disposition targetDisposition = condition == Condition.KnownEnemies ? FindAgent.Disposition.Enemy : FindAgent.Disposition.Ally;
                Dictionary<Agent, Agent.KnownAgentData> knownAgents = Agent().GetKnownAgents();
                int agentNumber = 0;
                foreach (var agent in knownAgents)
                {
                    // Skips the agent itself and entries whose agent is null or destroyed.
                    if (agent.Key == Agent() || agent.Key == null) continue;
                    // Only active agents of the wanted disposition count.
                    if (agent.Key.IsActive() && FindAgent.MatchDisposition(Agent(), agent.Key, targetDisposition))
                        agentNumber++;
                }
                switch (comparison)
                {
                    case Comparison.Less:
                        // value is truncated toward zero. Example: 2.7 becomes 2, so with Less,
                        // two known enemies take elseOut.
                        if (agentNumber < (int)value) return Traverse("output");
                        break;
                    case Comparison.GreaterOrEqual:
                        if (agentNumber >= (int)value) return Traverse("output");
                        break;
                }
                break;
        }

        // Reached whenever no test passed, including any condition or comparison without a case.
        return Traverse("elseOut");
    }

    public enum Condition
    {
        HP,
        MP,
        Stamina,
        KnownAllies,
        KnownEnemies
    }

    public enum Comparison
    {
        Less,
        GreaterOrEqual
    }
}

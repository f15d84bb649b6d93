/*
 * AI state that walks the agent to random points within radius of a home position. After each
 * arrival it pauses a random time between minWait and maxWait. Transitions are checked before any
 * movement each update.
 */
using UnityEngine.AI;
using UnityEngine;

public class Wander : AIState
{
    public float radius = 6, minWait, maxWait = 4;
    public float maxIdleTime = 8;
    public bool changeHome;

    Vector3 home;
    /// <summary>
    /// Pause left before the next move; it counts down only while the agent is arrived or stopped.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// Forces a new destination if the agent has not arrived within maxIdleTime. It starts at 0, so
    /// the first update after Enter picks a destination at once.
    /// </summary>
    float idleTimer;

    public override void Enter()
    {
        Agent agent = Agent();
        // Home is wherever the agent stood on entering this state.
        home = agent.transform.position;
        timer = 0;
        agent.Stop();
    }

    public override void AIUpdate(float delta)
    {
        if (EvaluateTransitions()) return;
        idleTimer -= delta;
        if (Agent().ArrivedOrStopped() || idleTimer <= 0)
        {
            if (timer <= 0 || idleTimer <= 0)
            {
                // With changeHome, each new point is centred on the current position, so the agent
                // can drift away over time.
                if (changeHome) home = Agent().transform.position;
                timer = Random.Range(minWait, maxWait);
                idleTimer = maxIdleTime;
                Vector2 randomPoint = Random.insideUnitCircle;
                // Example: radius 6 and a circle point of (0.5, -0.2) gives an offset of (3, 0,
                // -1.2) from home.
                Vector3 destination = new Vector3(randomPoint.x, 0, randomPoint.y) * radius + home;
                Agent().Go(destination);
                return;
            }
            else
            {
                timer -= delta;
            }
        }
    }

    public override void Exit()
    {
        Agent().Stop();
    }
}

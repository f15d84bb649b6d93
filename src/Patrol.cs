using UnityEngine;

/// <summary>
/// Walks the agent's patrol route point by point, in a loop, waiting waitTime at each point.
/// Leaving and entering again goes on to the point it was heading for.
/// </summary>
public class Patrol : AIState
{
    public float waitTime = 3;

    int nextPoint;
    float timer;

    public override void Enter()
    {
        timer = 0;
        GoToNextPoint();
    }

    public override void AIUpdate(float delta)
    {
        if (EvaluateTransitions()) return;
        Transform[] route = Agent().GetPatrolRoute();
        if (route == null || route.Length == 0 || !Agent().ArrivedOrStopped()) return;

        timer += delta;
        if (timer < waitTime) return;

        timer = 0;
        nextPoint = (nextPoint + 1) % route.Length;
        GoToNextPoint();
    }

    public override void Exit()
    {
        Agent().Stop();
    }

    public override void ClearState()
    {
        nextPoint = 0;
        timer = 0;
    }

    void GoToNextPoint()
    {
        Transform[] route = Agent().GetPatrolRoute();
        if (route == null || route.Length == 0) return;
        nextPoint %= route.Length;
        Agent().Go(route[nextPoint].position);
    }
}

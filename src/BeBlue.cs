/*
 * Sample state that turns the agent's renderer material blue on Enter and restores the saved
 * colour on Exit. Between the two it only checks transitions.
 */
using UnityEngine;

public class BeBlue : AIState
{
    Color oldColor;

    public override void Enter()
    {
        oldColor = this.Agent().gameObject.GetComponent<Renderer>().material.color;
        this.Agent().gameObject.GetComponent<Renderer>().material.color = Color.blue;
    }

    public override void AIUpdate(float delta)
    {
        EvaluateTransitions();
    }

    public override void Exit()
    {
        this.Agent().gameObject.GetComponent<Renderer>().material.color = oldColor;
    }
}

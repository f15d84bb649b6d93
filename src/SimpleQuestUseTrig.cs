/*
 * Usable object that, when the player uses it, runs the base use handling and then its own
 * activation, which logs a debug message.
 */
using UnityEngine;

public class SimpleQuestUseTrig : UsableBase
{
    public override void OnStart()
    {
        base.OnStart();
    }
    public override void PlayerUse()
    {
        base.PlayerUse();

        ActivateObject();        
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        Debug.Log("Player has used the Simple Quest Trigger.");
    }
}

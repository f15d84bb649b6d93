/*
 * Usable that runs the base activation when the player uses it and then respecs the player's
 * glimmers through DelusionStats.
 */
using UnityEngine;

public class ResetGlimmers : UsableBase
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
        DelusionStats.instance.RespecGlimmers();
    }
}

/*
 * When the player uses this object, runs the base use logic and then opens the alchemy canvas.
 */
using UnityEngine;

public class AlchemyUse : UsableBase
{
    public override void PlayerUse()
    {
        base.PlayerUse();
        ActivateObject();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        MonoSingleton<DelusionGUI>.Instance.ActivateAlchemyCanvas();
    }
}

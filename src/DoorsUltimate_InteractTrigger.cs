/*
 * Forwards a player's use to its door, calling UseDoor only when the door's TryUseDoor allows it.
 */
using UnityEngine;


public class DoorsUltimate_InteractTrigger : UsableBase
{
    public DoorsUltimate door;


    public override void PlayerUse()
    {
        base.PlayerUse();
        if (door.TryUseDoor())
            ActivateObject();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        door.UseDoor();
    }
}

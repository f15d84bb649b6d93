/*
 * Applies the shared barrier value to one door, using this object's transform when none is
 * assigned; Init reruns on each zone registration.
 */
using UnityEngine;

public class EPSharedBarrier_Door : EPSharedBarrier
{
    public EP_DoorParams doorParameters;


    protected override void Init()
    {
        if (!doorParameters.doorTransform)
        {
            doorParameters.doorTransform = transform;
        }

        doorParameters.Init();
    }

    protected override void SetTransAmt(float f)
    {
        doorParameters.UpdateTr(f);
    }
}

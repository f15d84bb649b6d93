/*
 * Maps zone progress onto every listed door; the completion hooks set exactly 0 or 1 because
 * per-frame steps in the fade can overshoot either end.
 */
using UnityEngine;

public class EPTransition_Door : EPTransition
{
    public EP_DoorParams[] doors;

    public override void UpdateValue(float progress)
    {
        SetDoorProgress(progress);
    }

    public override void Init()
    {
        for (int i = 0; i < doors.Length; i++)
        {
            doors[i].Init();
        }
    }

    public override void CompleteFadeIn()
    {
        SetDoorProgress(0);
    }

    public override void CompleteFadeOut()
    {
        SetDoorProgress(1);
    }

    void SetDoorProgress(float f)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            doors[i].UpdateTr(f);
        }
    }
}

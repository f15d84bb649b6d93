/*
 * Connects player use and trigger volumes to a DelusionLift according to liftLeverType. Use-type
 * levers call the carriage toggle or one of the recalls, and run ActivateObject only when the lift
 * reports success. The proximity types act when a collider tagged Player or RegionTrigger enters.
 * The bounce-back type reports entering at once and reports leaving only after a 2 second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelusionLiftLever : UsableBase
{
    /// <summary>
    /// The first three types act only through PlayerUse; the two proximity types act only through
    /// trigger events.
    /// </summary>
    public enum LiftLeverType { leverCarriage, leverTop, leverBot, proximity, proximityBounceBack };
    public DelusionLift delusionLift;
    public LiftLeverType liftLeverType;
    /// <summary>
    /// Handle of the pending delayed exit report, kept so that a later enter or exit can stop it.
    /// </summary>
    private Coroutine bounceBackRoutine;

    public override void PlayerUse()
    {
        base.PlayerUse();
        switch (liftLeverType)
        {
            case LiftLeverType.leverCarriage:    //regular lever for external lifts
                if (delusionLift.TryActivateCarriage(true))
                {
                    ActivateObject();
                }
                break;
            case LiftLeverType.leverTop:   //sets forced top
                if (delusionLift.TryRecallTop())
                {
                    ActivateObject();
                }
                break;
            case LiftLeverType.leverBot:   //sets forced bot
                if (delusionLift.TryRecallBot())
                {
                    ActivateObject();
                }
                break;
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RegionTrigger") || other.CompareTag("Player"))
        {
            if (liftLeverType == LiftLeverType.proximity)
            {
                // The result is ignored; a lift that is moving or blocked simply does not start.
                delusionLift.TryActivateCarriage(true);
            }
            else if (liftLeverType == LiftLeverType.proximityBounceBack)
            {
                // Re-entering within 2 s cancels the pending exit report, so a quick step off and
                // back on never reports leaving.
                if (bounceBackRoutine != null) StopCoroutine(bounceBackRoutine);
                LiftBounceBack(true);
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("RegionTrigger") || other.CompareTag("Player"))
        {
            if (liftLeverType == LiftLeverType.proximityBounceBack)
            {
                // Any earlier pending delay is cancelled before a new call is scheduled 2 s later.
                if (bounceBackRoutine != null) StopCoroutine(bounceBackRoutine);
                bounceBackRoutine = StartCoroutine(DelayedBounceBack());
            }
        }
    }

    IEnumerator DelayedBounceBack()
    {
        yield return new WaitForSeconds(2f);
        LiftBounceBack(false);
    }

    private void LiftBounceBack(bool hasEntered)
    {
        delusionLift.PlayerBounceBackTrigger(hasEntered);
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
    }
}

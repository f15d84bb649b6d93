/*
 * Jitters the camera's local position while a shake timer runs, and tilts it by smoothed movement
 * and attack feedback. Each FixedUpdate runs the shake, which writes localPosition, and then the
 * feedback, which writes localRotation. Other code sends impulses through GiveFeedback. Those
 * impulses are added to moveFeed or attackFeed, which Feedback then eases toward the player's
 * current movement and toward zero. A hold stops attackFeed from decaying until a coroutine clears
 * it. The camera-motion setting scales the final tilt.
 */
using System.Collections;
using UnityEngine;


public class CameraShake : MonoBehaviour
{
    public Transform                    camTransform;
    public                  PlayerLook  playerLook;

    public float                        shakeDuration;
    public float                        shakeAmount = 0.7f;
    /// <summary>
    /// Sets how fast shakeDuration drains. In FixedUpdate, deltaTime is the fixed step, so with a
    /// value of 1 and a 0.02 step, a duration of 0.5 lasts 25 steps.
    /// </summary>
    public float                        decreaseFactor = 1.0f;
    /// <summary>
    /// Lerp fraction per step: 0.1 closes a tenth of the remaining gap each FixedUpdate.
    /// </summary>
    public float                        feedbackSmooth = 0.1f;

    // Feedback
    [Tooltip("Multiplier of feedback from movement.")]
    public float                        moveFeedback = 1f;
    [Tooltip("Multiplier of feedback from player attacks.")]
    public float                        attackFeedback = 1f;
    // Feedback turned off as a setting for players with motion sicknesses etc
    [Tooltip("Global feedback multiplier so it might be turned off as a setting for players with motion sickness")]
    public float                        globalFeedback = 1f;                           

    Vector3                             originalPos;
    public bool                         isSceneryCam;
    Vector3                             moveFeed;
    Vector3                             attackFeed;
    bool                                attackHold;
    Coroutine                           HoldOff;

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    void OnEnable()
    {
        // Rest point taken on each enable; every shake offset, and the reset after the shake, is
        // relative to it.
        originalPos = camTransform.localPosition;
    }

    void FixedUpdate()
    {
        CamShake();
        Feedback();
    }


    void CalculateCameraPosition()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.isCrouched)
        {
            camTransform.localPosition = playerLook.crouchPos.localPosition;
        }
        else
        {
            camTransform.localPosition = playerLook.defaultPos.localPosition;
        }
    }

    void Feedback()
    {
        if (transform.parent.GetComponent<PlayerMove>() != null)
        {
            var move = transform.parent.GetComponent<PlayerMove>();
            // dampnes over time
            moveFeed = Vector3.Lerp(moveFeed, transform.InverseTransformDirection(move.moveDirection * move.moveSpeed / 10), feedbackSmooth);

            // Don't damp the attack feedback if a hold call was reported.
            if (!attackHold)
            {
                attackFeed = Vector3.Lerp(attackFeed, Vector3.zero, feedbackSmooth);
            }

            // Forward speed (z) times 6 plus vertical (y) times 10 becomes pitch, and sideways
            // speed (x) times 2 becomes roll. For example, moveFeed (1, 0, 2) gives (12, 0, 2)
            // degrees before the multipliers.
            var v = new Vector3(moveFeed.z * 6f + moveFeed.y * 10f, 0f, moveFeed.x * 2f) * moveFeedback;
            v += attackFeed * attackFeedback;

            // With t = 0.9 the result keeps 90% of the current rotation, so the tilt eases toward
            // its target over several steps.
            transform.localRotation = Quaternion.Slerp(Quaternion.Euler(v * GlobalFeedback()), transform.localRotation, 0.9f);
        }

    }

    float GlobalFeedback()
    {
        globalFeedback = MonoSingleton<DelusionSettings>.Instance.settings.currentCameraMotion;
        return globalFeedback;
    }

    // Shake camera via various events
    public void GiveFeedback(Vector3 FEED, int type, bool hold)
    {
        // 0 = Attacks
        // 1 = Move
        switch (type)
        {
            case 0:
                attackHold = hold;
                attackFeed += FEED;
                break;
            case 1:
                moveFeed += FEED;
                break;
        }

        // A move call also starts the coroutine but leaves attackHold unchanged, so that coroutine
        // only waits if an attack hold is already on.
        if (hold)
        {
            // If a hold is already active, turn off the current one before starting a new one. We don't want conflicting Ienumerator behavior
            if (HoldOff != null) StopCoroutine(HoldOff);
            HoldOff = StartCoroutine(HoldAutoOff());
        }

    }

    // If attack call wants to hold, turn off after some time
    IEnumerator HoldAutoOff()
    {
        // The body runs once: after two seconds the hold is cleared and the loop ends.
        while (attackHold)
        {
            yield return new WaitForSeconds(2f);
            attackHold = false;
        }
    }

    void CamShake()
    {
        if (shakeDuration > 0)
        {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            camTransform.localPosition = originalPos;
        }
    }

}

/*
 * Drives the first-person view each frame. Mouse look pitches this camera transform and yaws
 * playerBody, unless a forced, reset or snap request takes over for that frame; Update checks them
 * in that order. Every mode writes the shared xRotation, so free look carries on from whatever
 * pitch the last mode left. Crouch height is separate: Crouch opens a half-second window in which
 * the camera eases toward crouchPos or defaultPos, and then it snaps there.
 */
using System.Collections;
using UnityEngine;

public class PlayerLook : MonoBehaviour
{
    /// <summary>
    /// Camera pitch in degrees. Free look clamps it to -90..90, and negative values tilt upward.
    /// </summary>
    private float xRotation = 0;

    private bool isForcedLook = false;
    private bool isSnappingLook = false;
    private Transform forcedTarget;
    private Transform snapLookTarget;
    private bool isResettingLook;
    public float forcedLookSpeed = 4;
    public bool isCrouchCamMoving;
    public Transform playerBody;
    public Transform crouchPos;
    public Transform defaultPos;
    public float crouchCamMoveSpeed = 6;
    
    void Awake()
    {

    }

    public void Crouch()
    {
        // Stopping the earlier timer means a quick crouch-then-stand restarts the half-second
        // window instead of letting the old timer end it early.
        StopAllCoroutines();
        StartCoroutine(CrouchCamTimer());
    }

    private void Update()
    {
        if (isForcedLook)
        {
            ForcedLook();
        }
        else if (isResettingLook)
        {
            RestLookCalc();
        }
        else if (isSnappingLook)
        {
            SnapLookCalculate();
        }
        else
        {
            LookCalculate();
        }

        FOVCalculate();
        CrouchCalculate();
    }

    private void FOVCalculate()
    {
    }

    private void CrouchCalculate()
    {
        // The crouched flag is read live each frame, so the ease direction follows the state set
        // by whoever called Crouch.
        if (MonoSingleton<DelusionPlayerActions>.Instance.isCrouched && isCrouchCamMoving)
        {
            // Each frame the lerp closes a fixed fraction of the remaining gap, about 10 percent
            // at speed 6 and 60 fps, so it never quite arrives; that is why the timer snaps it.
            transform.position = Vector3.Lerp(transform.position, crouchPos.position, crouchCamMoveSpeed * Time.deltaTime);
        }
        else if (isCrouchCamMoving)
        {
            transform.position = Vector3.Lerp(transform.position, defaultPos.position, crouchCamMoveSpeed * Time.deltaTime);
        }
    }

    IEnumerator CrouchCamTimer()
    {
        isCrouchCamMoving = true;
        yield return new WaitForSeconds(0.5f);
        if (MonoSingleton<DelusionPlayerActions>.Instance.isCrouched)
        {
            transform.position = crouchPos.position;
        }
        else
        {
            transform.position = defaultPos.position;
        }
        isCrouchCamMoving = false;
        yield break;
    } 

    public void SnapLookInstant(Transform lookPos)
    {
        // The snap waits for the next Update and runs only if no forced look or reset is pending.
        snapLookTarget = lookPos;
        isSnappingLook = true;
    }

    private void SnapLookCalculate()
    {
        ForceLookInstant();
        isSnappingLook = false;
    }

    public void ResetLook()
    {
        // Applies the reset now and again on the next Update; the flag makes that frame skip free
        // look, then clears itself.
        RestLookCalc();
        isResettingLook = true;
    }

    private void RestLookCalc() // Reset's player looking at x = 0 
    {
        xRotation = 0;
        playerBody.transform.rotation = Quaternion.identity;
        isResettingLook = false;
    }

    private void ForcedLook()
    {
        if (forcedTarget != null)
        {
            TurnBodyHorizontal();
            TiltCameraVertical();
        }
        else
        {
            ExitForcedLook();
        }
    }

    public void EnterForcedLook(Transform target)
    {
        if (target == null)
        {
            return;
        }

        forcedTarget = target;
        isForcedLook = true;
    }

    private void ForceLookInstant()
    {
        // Yaw comes from atan2(x, z): a target along +x gives 90 degrees and one along +z gives 0.
        Vector3 toTarget = snapLookTarget.position - transform.position;
        Quaternion bodyRotation = Quaternion.Euler(0f, Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg, 0f);
        playerBody.rotation = bodyRotation;

        // Pitch toward the target as a pure x-axis tilt, stored in xRotation so free look
        // continues from it.
        xRotation = -Mathf.Atan2(toTarget.y, new Vector2(toTarget.x, toTarget.z).magnitude) * Mathf.Rad2Deg;
        // Example: toTarget (4, 3, 0) has horizontal length 4, so xRotation = -atan2(3, 4), about
        // -36.9, which tilts upward.
        Quaternion wantedTiltAngle = Quaternion.Euler(xRotation, 0f, 0f);
        transform.localRotation = wantedTiltAngle;
    }

    private void TurnBodyHorizontal()
    {
        Quaternion wantedForwardsAngle = Quaternion.LookRotation(forcedTarget.position - transform.position);
        // Unscaled time keeps the turn running while Time.timeScale is zero. The lerp fraction per
        // frame is about 0.067 at speed 4 and 60 fps.
        float speed = forcedLookSpeed * Time.unscaledDeltaTime;
        // Only the yaw is kept, so the body stays upright.
        Quaternion eulerRotation = Quaternion.Euler(0, wantedForwardsAngle.eulerAngles.y, 0);

        playerBody.rotation = Quaternion.Lerp(playerBody.rotation, eulerRotation, speed);
    }

    private void TiltCameraVertical()
    {
        float speed = forcedLookSpeed * Time.unscaledDeltaTime;
        // Pitch converges five times faster than the body turn.
        speed *= 5;
        Vector3 toTarget = forcedTarget.position - transform.position;
        Quaternion wantedTiltAngle = Quaternion.Euler(-Mathf.Atan2(toTarget.y, new Vector2(toTarget.x, toTarget.z).magnitude) * Mathf.Rad2Deg, 0f, 0f);

        Quaternion newAngle = Quaternion.Slerp(transform.localRotation, wantedTiltAngle, speed);
        transform.localRotation = newAngle;

        // eulerAngles.x comes back in 0..360, so a 30 degree upward tilt reads 330. Anything above
        // 100 is shifted to -30, the signed range free look clamps to.
        float newDirection = transform.eulerAngles.x; // x is vert tilt
        if (newDirection > 100)
        {
            newDirection -= 360;
        }
        xRotation = newDirection;
    }

    public void ExitForcedLook()
    {
        isForcedLook = false;
        // ForcedLook also ends the mode itself once the target becomes null, for example when the
        // target is destroyed mid-turn.
        forcedTarget = null;
    }


    private void LookCalculate()
    {
        // Outside the RUNNING state the rotation is left exactly as it is.
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING)
        { return; }
        float mouseX = MonoSingleton<DelusionInput>.Instance.lookValue.x * MonoSingleton<DelusionSettings>.Instance.settings.lookSensitivity * Time.fixedDeltaTime;
        float mouseY = MonoSingleton<DelusionInput>.Instance.lookValue.y * MonoSingleton<DelusionSettings>.Instance.settings.lookSensitivity * Time.fixedDeltaTime * 1.2F;
        if (MonoSingleton<DelusionSettings>.Instance != null)
        {
            if (MonoSingleton<DelusionSettings>.Instance.settings.invertY)
            {
                mouseY = -mouseY;
            }
        }

        // Subtracting makes positive vertical input tilt up, because negative x rotation is
        // upward.
        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);


        transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        // Yaw goes to the body, not the camera, so movement direction follows the view.
        playerBody.Rotate(Vector3.up * mouseX);
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            // lookState uses the scaled per-frame yaw: more than 0.5 degrees either way counts as
            // turning, anything less as straight.
            if (mouseX < -0.5)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.lookState = DelusionPlayerActions.LookState.lookingLeft;

            }
            else if (mouseX > 0.5)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.lookState = DelusionPlayerActions.LookState.lookingRight;
            }
            else
            {
                MonoSingleton<DelusionPlayerActions>.Instance.lookState = DelusionPlayerActions.LookState.straight;
            }
        }

    }

}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;
using Steamworks;


public class RotationConstant : MonoBehaviour
{
    /// <summary>
    /// The amount is applied per FixedUpdate, not per rendered frame, so the 60-per-second figure
    /// holds only at a 60 Hz fixed timestep.
    /// </summary>
    [Tooltip("X rotation in **degrees per frame**, so a value of 1 = 60 degrees/second = 6 seconds to rotate fully")]
    public float rotateSpeedX; //in degrees per frame, so a value of 1 = 60 degrees/second = 6 seconds to rotate fully
    [Tooltip("Y rotation in **degrees per frame**, so a value of 1 = 60 degrees/second = 6 seconds to rotate fully")]
    public float rotateSpeedY; //in degrees per frame, so a value of 1 = 60 degrees/second = 6 seconds to rotate fully
    [Tooltip("Z rotation in **degrees per frame**, so a value of 1 = 60 degrees/second = 6 seconds to rotate fully")]
    public float rotateSpeedZ; //in degrees per frame, so a value of 1 = 60 degrees/second = 6 seconds to rotate fully
    private float[] defaultValues;

    // Start is called before the first frame update
    void Start()
    {
        if (defaultValues == null) GetDefaultValues();
    }

    private void GetDefaultValues()
    {
        defaultValues = new float[3];
        defaultValues[0] = rotateSpeedX;
        defaultValues[1] = rotateSpeedY;
        defaultValues[2] = rotateSpeedZ;
    }

    /// <summary>
    /// Stores the speeds before zeroing them if Start has not run yet, so a pause that comes first
    /// does not make zero the default.
    /// </summary>
    public void PauseRotate()
    {
        if (defaultValues == null)
        {
            GetDefaultValues();
        }
        else if (defaultValues.Length == 0)
        {
            GetDefaultValues();
        }

        rotateSpeedX = 0;
        rotateSpeedY = 0;
        rotateSpeedZ = 0;
    }

    public void RestartRotate()
    {
        // Does nothing before the defaults are captured.
        if (defaultValues != null)
        {
            rotateSpeedX = defaultValues[0];
            rotateSpeedY = defaultValues[1];
            rotateSpeedZ = defaultValues[2];
        }
    }

    private void FixedUpdate ()
    {
        this.gameObject.transform.Rotate (rotateSpeedX, rotateSpeedY, rotateSpeedZ);
    }
}

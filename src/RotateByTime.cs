/*
 * Spins an object about one chosen axis in step with the day/night star clock, holding the other
 * two angles at the values captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;
using Steamworks;


public class RotateByTime : MonoBehaviour
{
    public enum RotationAngle{
        x,
        y,
        z
    }
    public RotationAngle rotationAngle;
    private float xAngle;
    private float yAngle;
    private float zAngle;

    public GameObject objectToRotate;

    // Start is called before the first frame update
    void Start()
    {
        // Taken once from the world rotation, so any later change to the other two axes is
        // overwritten every frame.
        xAngle = objectToRotate.transform.rotation.eulerAngles.x;
        yAngle = objectToRotate.transform.rotation.eulerAngles.y;
        zAngle = objectToRotate.transform.rotation.eulerAngles.z;
    }

    // Update is called once per frame
    void Update()
    {
        // One degree per four star-clock seconds, run backwards: e.g. starTimeSeconds 120 gives
        // angle 30 and reverseangle 330, while 720 gives 180 for both.
        float angle = +MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds / 4;
        float reverseangle = 360 - angle;


        switch (rotationAngle)
        {
            default:
                break;
 
            case RotationAngle.x:
                objectToRotate.transform.localRotation = Quaternion.Euler(reverseangle, yAngle, zAngle);
            break;
            
            case RotationAngle.y:
                objectToRotate.transform.localRotation = Quaternion.Euler(xAngle, reverseangle, zAngle);
            break;
            
            case RotationAngle.z:
                objectToRotate.transform.localRotation = Quaternion.Euler(xAngle,yAngle,reverseangle);
            break;
        }


    }
}

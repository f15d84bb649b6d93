/*
 * Starts or pauses a group of RotationConstant spinners together. The stored rotateActive flag is
 * reapplied in Start and on every enable, so Activate and Deactivate persist when the object is
 * disabled and enabled again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;
using Steamworks;


public class RotationConstController : MonoBehaviour
{
    public RotationConstant[] rotateScripts;
    public bool rotateActive;

    // Start is called before the first frame update
    void Start()
    {
        ToggleRotateScripts(rotateActive);
    }

    void OnEnable()
    {
        ToggleRotateScripts(rotateActive);
    }

    public void Activate()
    {
        rotateActive = true;
        ToggleRotateScripts(true);
    }

    public void Deactivate()
    {
        rotateActive = false;
        ToggleRotateScripts(false);
    }

    public void ToggleRotateScripts(bool isActive)
    {
        foreach (RotationConstant r in rotateScripts)
        {
            if (isActive)
            {
                // RestartRotate restores the speeds that spinner captured, and does nothing if it
                // has not captured any yet.
                r.RestartRotate();
            }
            else
            {
                r.PauseRotate();
            }
        }

    }
}

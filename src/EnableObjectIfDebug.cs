/*
 * Shows or hides object groups according to one chosen manager flag: debug mode, demo mode or
 * alternate start. Start applies the check once and marks the component initialized, and every
 * later OnEnable re-applies it so changed flags are picked up. When the chosen flag is set,
 * debugObjects are enabled and disableObjects are disabled. Otherwise debugObjects are disabled
 * and disableObjects are left as they are.
 */
using UnityEngine;

public class EnableObjectIfDebug : MonoBehaviour
{
    public DebugMode debugModeToCheck;
    public enum DebugMode
    {
        DebugMode,
        DemoMode,
        AlternateStart
    }

    [Header("These objects will be ENABLED:")]
    public GameObject[] debugObjects;
    [Header("These objects will be DISABLED:")]
    public GameObject[] disableObjects;

    /// <summary>
    /// Keeps OnEnable from acting on the first activation, which runs before Start; Start handles
    /// that one.
    /// </summary>
    private bool hasBeenInitialized;

    private void OnEnable()
    {
        if (hasBeenInitialized == true)
        {
            ToggleObjects();
        }
    }

    private void Start()
    {
        ToggleObjects();
        hasBeenInitialized = true;
    }

    private void ToggleObjects()
    {
        // debug mode
        if (DelusionManager.Instance.debugMode == true && debugModeToCheck == DebugMode.DebugMode)
        {
            // Each branch also tests debugModeToCheck, so at most one of them can match.
            ActivateObjects(true, true);
        }
        // Demo mode
        else if (DelusionManager.Instance.demoMode == true && debugModeToCheck == DebugMode.DemoMode)
        {
            ActivateObjects(true, true);
        }
        // altenate start.
        else if (DelusionManager.Instance.altStart == true && debugModeToCheck == DebugMode.AlternateStart)
        {
            ActivateObjects(true, true);
        }
        else
        {
            // Here disableObjects are not touched, so anything hidden by an earlier match stays
            // hidden.
            ActivateObjects(false, false);
        }
    }

    // function used to either enable or disable objects.
    private void ActivateObjects(bool isActive, bool disableObjs)
    {
        // enable the debug objects
        foreach (GameObject _obj in debugObjects)
        {
            _obj.SetActive(isActive);
        }

        // disable the other objects
        if (disableObjs == true)
        {
            foreach (GameObject _obj in disableObjects)
            { 
                _obj.SetActive(false);
            }
        }
    }
}

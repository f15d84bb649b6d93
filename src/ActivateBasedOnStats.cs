/*
 * Toggles two groups of scene objects based on the player's stats, read from the DelusionStats
 * singleton. When enabled, the component checks at once. If CheckDuringRuntime is positive, it
 * repeats the check every that many seconds until disabled. Meeting any threshold above 0 switches
 * objectsToTurnOn on and objectsToTurnOff off; otherwise both groups flip the other way.
 */
using UnityEngine;

public class ActivateBasedOnStats : MonoBehaviour
{
    [Header("if above 0, will use ANY to determine if 'active'.")]
    public int lockpicksNeeded, healthNeeded, manaNeeded, staminaNeeded, coinNeeded;

    [Header("Will check every second(s) if not 0")]
    public int CheckDuringRuntime;
    public GameObject[] objectsToTurnOn, objectsToTurnOff;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnEnable()
    {
        CheckActive();
        if(CheckDuringRuntime > 0)
        {
            // The method is found by its name string, so renaming CheckActive means updating this
            // string too. The first delay and the interval are both CheckDuringRuntime, so 2 gives
            // checks at 2s, 4s and so on after enabling.
            InvokeRepeating("CheckActive", CheckDuringRuntime, CheckDuringRuntime);
        }
    }

    void OnDisable()
    {
        // Stopping the repeat here keeps re-enabling from stacking a second InvokeRepeating on top
        // of the first.
        CancelInvoke();
    }

    void CheckActive()
    {
        if (CheckActiveLogic())
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    bool CheckActiveLogic()
    {
        // Thresholds are tested in this order, and the first one met returns true. For example,
        // lockpicksNeeded 0 and healthNeeded 50 with 60 health passes. If every threshold is 0,
        // the result is false.
        if(lockpicksNeeded > 0 && MonoSingleton<DelusionStats>.Instance.characterStats.picks >= lockpicksNeeded)
        {
            return true;
        }
        else if(healthNeeded > 0 && MonoSingleton<DelusionStats>.Instance.characterStats.currentHealth >= healthNeeded)
        {
            return true;
        }
        else if (manaNeeded > 0 && MonoSingleton<DelusionStats>.Instance.characterStats.currentMana >= manaNeeded)
        {
            return true;
        }
        else if (staminaNeeded > 0 && MonoSingleton<DelusionStats>.Instance.characterStats.currentStamina >= staminaNeeded)
        {
            return true;
        }
        else if (coinNeeded > 0 && MonoSingleton<DelusionStats>.Instance.characterStats.coin >= coinNeeded)
        {
            return true;
        }
        return false;
    }

    void Activate()
    {
        if (objectsToTurnOn != null)
        {
            foreach (GameObject item in objectsToTurnOn)
            {
                item.SetActive(true);
            }
        }
        if (objectsToTurnOff != null)
        {
            foreach (GameObject item in objectsToTurnOff)
            {
                item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// This is the exact inverse of Activate, so each object always ends up in one of the two
    /// states.
    /// </summary>
    void Deactivate()
    {
        if (objectsToTurnOn != null)
        {
            foreach (GameObject item in objectsToTurnOn)
            {
                item.SetActive(false);
            }
        }
        if (objectsToTurnOff != null)
        {
            foreach (GameObject item in objectsToTurnOff)
            {
                item.SetActive(true);
            }
        }
    }
}

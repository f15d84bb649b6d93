/*
 * Rate-limits earthquakes: a check succeeds once, then fails until the repeating timer clears the
 * flag, and fails whenever the EntombedHope fact is true.
 */
using UnityEngine;

public class EndlessQuakeReset : MonoBehaviour
{
    public float resetTimer = 10f;
    private bool quakeRecent = false;
    
    private void OnEnable() 
    {
        // The first reset comes after 1 second, then every resetTimer seconds; resetTimer is read
        // only here, so a change applies on the next enable.
        InvokeRepeating("ResetEarthquake", 1f, resetTimer);
    }

    private void OnDisable() 
    {
        CancelInvoke("ResetEarthquake");
    }

    private void ResetEarthquake()
    {
        quakeRecent = false;
    }

    public bool CheckEarthquakeReady()
    {
        bool hopeEnding = false;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("EntombedHope",out hopeEnding);

        //If quake flipped off, allow triggers
        //If ENDLESS HOPE ending achieved, don't activate

        if (quakeRecent == false && hopeEnding == false)
        {
            quakeRecent = true;
            return true;
        }
        else
        {
            return false;
        }
    }

}

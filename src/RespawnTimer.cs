/*
 * Tracks respawn state for one object: an active flag, a timer value, a day count and a flag
 * marking any change from defaults. ToggleActivate records the current day when the active state
 * flips. CheckIfDaysPassed compares today against that recorded day.
 */
using UnityEngine;

[System.Serializable]
public class RespawnTimer {

    bool isActive = true;
    private bool isChangedFromDefault;
    public float respawnTimer;
    public int daysUntilRespawn;
    public int daysPassedOnToggle;

    public bool CheckIfDaysPassed(int maxDaysUntilSpawn)
    {
        var currentDaysPassed = MonoSingleton<DelusionStats>.instance.CheckDaysPassed();
        // For example, a toggle on day 3 with maxDaysUntilSpawn 2 gives 5, so the check returns
        // true from day 5 onward.
        var test = daysPassedOnToggle + maxDaysUntilSpawn;
        if (currentDaysPassed >= test) 
        {
            return true;
        }
        return false;
    }
    public void ToggleActivate(bool newActive)
    {
        // Uses day 0 when DelusionStats is missing. Setting the same state again keeps the old day
        // but still marks the timer as changed.
        var daysPassed = MonoSingleton<DelusionStats>.instance != null ? MonoSingleton<DelusionStats>.instance.CheckDaysPassed() : 0;
        if (newActive != isActive)
        {
            daysPassedOnToggle = daysPassed;
        }
        isActive = newActive;
        isChangedFromDefault = true;
    }

    public bool IsActive()
    {
        return isActive;
    }

    public bool CheckDefaultChanged()
    {
        if (isChangedFromDefault)
        {
            return true;
        }
        return false;
    }

    public void ChangeRewpawnTimer(float newFloat)
    {
        respawnTimer = newFloat;
        isChangedFromDefault = true;
    }
    public void ReduceDaysUntilSpawn()
    {
        daysUntilRespawn --;
        isChangedFromDefault = true;
    }
    public void OverrideDaysUntilSpawn(int newInt)
    {
        daysUntilRespawn = newInt;
        isChangedFromDefault = true;
    }
}

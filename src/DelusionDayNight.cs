/*
 * Runs the in-game clock and the scene lighting tied to it. While starIsActive, Update advances
 * _starTimeSeconds by frame time through a 1440-second day of twelve 120-second hours, wraps into
 * DayHasPassed, and recomputes the TypeOfDay, raising change events. Resting runs RootPassTime,
 * then a SleepUntil method that starts a screen fade, then ScreenFadeEnded, which restores stats
 * and jumps to the chosen hour. Fog keeps a saved baseline that the scope and lightning powerups
 * scale and later restore; skybox, color filter and snow level are simpler setters.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using static Events;

public class DelusionDayNight : MonoSingleton<DelusionDayNight>
{
    public enum SkyboxType
    {
        Skyrealms,
        Underlands
    }

    /// <summary>
    /// Seconds into the current day, from 0 to under 1440 once PassTime wraps; _starTimeHours is
    /// this value divided by 120, so it runs from 0 to 12.
    /// </summary>
    private float _starTimeSeconds;
    private float _starTimeHours;
    public bool starIsActive;

    /// <summary>
    /// Set by manual time changes and cleared at the end of each Update while the star is active.
    /// </summary>
    private bool manualChange;

    /// <summary>
    /// UnityEvent that receives the new daysPlayed count; DayPassed fires just before it, with no
    /// argument.
    /// </summary>
    public Events.NewDay OnNewDay = new Events.NewDay();
    public event Action DayPassed;
    public event Action OnTypeOfDayChanged;
    public event Action OnRest;
    public event Action CWKSnowChanged;

    /// <summary>
    /// Hour picked by a SleepUntil method (9, 0, 3 or 6) and applied by ScreenFadeEnded.
    /// </summary>
    private int hourAfterScreenFade;
    public TypeOfDay typeOfDay;
    private TypeOfDay newTypeOfDay;

    /// <summary>
    /// Set by RootPassTime; ScreenFadeEnded reads it to choose a full stat restore.
    /// </summary>
    public bool restingInBed;
    /// <summary>
    /// Takes priority over restingInBed in ScreenFadeEnded and gives only a half restore.
    /// </summary>
    public bool badSleep;

    /// <summary>
    /// Blocks RootPassTime only when the rest is not taken in a bed.
    /// </summary>
    public bool playerCannotRest;

    public Material skyrealmsSkybox;
    public Material skyrealmsSkybox_Truth;
    public Material underlandsSkybox;
    public Material underlandsSkybox_Truth;

    public ColorParameter defaultColorFilter;


    //Skybox things
    public SkyboxType activeSkybox;

    //Rest things
    private bool waitingForScreenFade;


    [Header("FOG SETTINGS:")]
    private float currentFogStart = 100;
    /// <summary>
    /// Baseline fog saved by ChangeFog when overrideCurrent is set. ReturnCurrentFog restores it,
    /// and the powerups multiply this distance.
    /// </summary>
    private float currentFogDistance = 1200;
    private Color currentFogColor = new Color(0f, 0f, 0f);
    /// <summary>
    /// Stays false until the first overriding ChangeFog, so ReturnCurrentFog leaves RenderSettings
    /// alone before then.
    /// </summary>
    private bool fogSettingsSet = false;

    [Header("FOG DEFAULTS:")]
    public FogSettings defaultFog;

    /// <summary>
    /// Track which powerup fog is on, so ending one can reapply the other.
    /// </summary>
    private bool scopeFogActive;
    private bool lightningFogActive;

    public float starTimeSeconds
    {
        get
        {
            return _starTimeSeconds;
        }
    }
    public float starTimeHours
    {
        get
        {
            return _starTimeHours;
        }
    }

    #region MonoBehaviour Functions

    public override void Init()
    {
        base.Init();
    }

    private void OnEnable()
    {
        if (MonoSingleton<DelusionGUI>.Instance != null)
        {
            MonoSingleton<DelusionGUI>.Instance.OnScreenFadeComplete += ScreenFadeEnded;
        }
    }

    private void OnDisable()
    {
        if (MonoSingleton<DelusionGUI>.Instance != null)
        {
            MonoSingleton<DelusionGUI>.Instance.OnScreenFadeComplete -= ScreenFadeEnded;
        }
    }

    #endregion

    /// <summary>
    /// Resetting only restores the default color filter; the clock and fog are left as they are.
    /// </summary>
    public void ResetDayNight()
    {
        ColorFilter_Disable();
    }

    private void Update()
    {
        if (starIsActive == false)
        {
            return;
        }

        // A manual time change made this frame skips the normal advance, so the new value is not
        // moved until the next frame.
        if (manualChange == false)
        {
            PassTime(Time.deltaTime);
            // Hours are recomputed only here and in SetHour, so after a direct PassTime or
            // SetSeconds call they lag until the next active frame.
            _starTimeHours = _starTimeSeconds / 120;
        }

        manualChange = false;
    }


    /// <summary>
    /// Zeroes the clock without calling DayHasPassed or rechecking the type of day. manualChange
    /// makes the next Update skip its advance; the Update after that recomputes hours and the type
    /// of day.
    /// </summary>
    public void ResetTimeWithoutEvents()
    {
        Debug.LogWarning("RESETTING TIME");
        manualChange = true;
        _starTimeSeconds = 0;
    }

    public void DisplayTimeInLog()
    {
        Debug.Log("Time in seconds: " + _starTimeSeconds);
        Debug.Log("Time in hours: " + _starTimeHours);
    }

    /// <summary>
    /// Time is frozen while the player is in a sub-region, but the type of day is still
    /// recalculated. At most one day wraps per call: for example, 1439.9 plus 0.2 gives 1440.1,
    /// which becomes 0.1 and fires DayHasPassed.
    /// </summary>
    public void PassTime(float increaseAmount)
    {
        if (MonoSingleton<DelusionRegions>.Instance.playerInSubRegion == false)
        {
            _starTimeSeconds += increaseAmount;
        }

        //Breakpoint
        if (_starTimeSeconds >= 1440)
        {
            _starTimeSeconds -= 1440;
            DayHasPassed();
        }

        Mathf.Clamp(_starTimeSeconds, 0, 1440);

        CalculateTypeOfDay();
    }

    /// <summary>
    /// Classifies the time by seconds: below 180 or above 1260 is Noon, 180 up to 540 is Dusk, 540
    /// up to 900 is Night, and 900 to 1260 is Dawn. For example, 600 seconds (hour 5) is Night. The
    /// change event fires only when the result differs from the stored value.
    /// </summary>
    private void CalculateTypeOfDay()
    {
        if (_starTimeSeconds < 180 || _starTimeSeconds > 1260)
        {
            newTypeOfDay = TypeOfDay.Noon;            
        }
        else if (_starTimeSeconds < 540)
        {
            newTypeOfDay = TypeOfDay.Dusk;           
        }
        else if (_starTimeSeconds < 900)
        {
            newTypeOfDay = TypeOfDay.Night;           
        }
        else
        {
            newTypeOfDay = TypeOfDay.Dawn;            
        }

        if (newTypeOfDay != typeOfDay)
        {
            typeOfDay = newTypeOfDay;
            TypeOfDayHasChanged();
        }
    }

    private void TypeOfDayHasChanged()
    {
        Debug.Log("NEW TYPE OF DAY:" + typeOfDay);

        if(OnTypeOfDayChanged != null)
        {
            OnTypeOfDayChanged();
        }
    }

    /// <summary>
    /// Adds the whole current hour and wraps past 12. At 10.4 hours, waiting 5 gives 15, which
    /// wraps to 3, and SetHour(3, true) counts a passed day because 3 is below 10.4.
    /// </summary>
    public void WaitHours(int hours)
    {
        manualChange = true;

        Mathf.Clamp(hours, 0, 12);

        int currentHour = Mathf.FloorToInt(_starTimeHours);

        Debug.Log("currentHour:" + currentHour);

        hours += currentHour;
        if (hours > 12)
        {
            hours = hours - 12;
        }

        SetHour(hours, true);
    }

    /// <summary>
    /// Sets the clock directly; hours and the type of day wait for the next Update.
    /// </summary>
    public void SetSeconds(float seconds)
    {
        _starTimeSeconds = seconds;
    }

    /// <summary>
    /// Counts a passed day when time is passing and the target hour is earlier than the current
    /// time. The hour becomes hour × 120 seconds; for example, 9 becomes 1080, which
    /// CalculateTypeOfDay reads as Dawn.
    /// </summary>
    public void SetHour(int hour, bool timeIsPassing)
    {
        Debug.Log("Setting Hour");

        manualChange = true;

        Mathf.Clamp(hour, 0, 12);
        if(hour < _starTimeHours && timeIsPassing)
        {
            DayHasPassed();
        }

        hour *= 120;

        _starTimeSeconds = hour;
        Mathf.Clamp(_starTimeSeconds, 0, 1440);
        _starTimeHours = _starTimeSeconds / 120;
        CalculateTypeOfDay();
    }

    /// <summary>
    /// Increments daysPlayed; from the tenth day on, each new day also triggers the "37_DAYS"
    /// achievement and fact. DayPassed and then OnNewDay fire with the updated count.
    /// </summary>
    private void DayHasPassed()
    {
        MonoSingleton<DelusionStats>.Instance.characterStats.daysPlayed++;

        Debug.Log("DAY HAS PASSED. Current day total is: " + MonoSingleton<DelusionStats>.Instance.characterStats.daysPlayed.ToString());

        //Day based stats
        if (MonoSingleton<DelusionStats>.Instance.characterStats.daysPlayed > 9)
        {
            MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("37_DAYS", "StayTenDays");
        }       

        if (DayPassed != null)
        {
            DayPassed();
        }
        if(OnNewDay != null)
        {
            OnNewDay.Invoke(MonoSingleton<DelusionStats>.Instance.characterStats.daysPlayed);
        }
    }


    /// <summary>
    /// Returns false and changes nothing when a rest outside a bed is blocked. Otherwise it stores
    /// the bed and bad-sleep flags for ScreenFadeEnded and opens the rest panel.
    /// </summary>
    public bool RootPassTime(bool isRestingInBed, bool isBadSleep)
    {
        if (isRestingInBed == false && playerCannotRest == true)
        {
            return false;
        }

        restingInBed = isRestingInBed;
        badSleep = isBadSleep;

        MonoSingleton<DelusionGUI>.Instance.ToggleCharPanelCanvas(DelusionGUI.GamePanelState.activeRest);

        return true;
    }

    /// <summary>
    /// Ignored while a rest fade is pending, so repeated presses cannot queue a second target hour.
    /// Hour 9 is 1080 seconds, which counts as Dawn; the noon, dusk and night methods use 0, 3 and
    /// 6 the same way.
    /// </summary>
    public void SleepUntilDawn()
    {
        if (waitingForScreenFade == true)
        {
            return;
        }

        hourAfterScreenFade = 9;

        PassTimeResting();
    }

    public void SleepUntilNoon()
    {
        if (waitingForScreenFade == true)
        {
            return;
        }

        hourAfterScreenFade = 0;

        PassTimeResting();
    }

    public void SleepUntilDusk()
    {
        if (waitingForScreenFade == true)
        {
            return;
        }

        hourAfterScreenFade = 3;

        PassTimeResting();
    }

    public void SleepUntilNight()
    {
        if (waitingForScreenFade == true)
        {
            return;
        }

        hourAfterScreenFade = 6;

        PassTimeResting();
    }

    /// <summary>
    /// Starts a two-second screen fade and marks the rest as pending; ScreenFadeEnded finishes it
    /// when the GUI reports the fade complete.
    /// </summary>
    private void PassTimeResting()
    {
        MonoSingleton<DelusionGUI>.Instance.GeneralScreenFade(2.0f, false);
        waitingForScreenFade = true;
    }

    /// <summary>
    /// Acts only for fades started by PassTimeResting. Stats are restored before SetHour, so
    /// DayHasPassed listeners already see the restored values; if neither flag is set, nothing is
    /// restored. The pending flag is cleared before CancelRest and OnRest run.
    /// </summary>
    private void ScreenFadeEnded()
    {
        if (waitingForScreenFade == true)
        {

            if (badSleep == true)
            {
                MonoSingleton<DelusionStats>.Instance.RestoreHalfStats();
            }
            else if (restingInBed == true)
            {
                MonoSingleton<DelusionStats>.Instance.RestoreAllStats();
            }

            SetHour(hourAfterScreenFade, true);
            waitingForScreenFade = false;
            CancelRest();

            if(OnRest != null)
            {
                OnRest();
            }
        }
    }

    public void CancelRest()
    {
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }



    #region Lighting: Fog

    #region DEFAULT Fog Settings

    //Change back to default fog
    public void DefaultFogSettings_Reset()
    {
        // The default fog always replaces the saved baseline, so later ReturnCurrentFog calls
        // bring it back.
        RenderSettings.fog = true;
        ChangeFog(true, defaultFog.fogDistance, defaultFog.fogStart, defaultFog.fogColor);
    }

    //Set default fog settings to something new
    public void DefaultFogSettings_Change(FogSettings newSettings)
    {
        // Makes the given settings the new baseline as well as the live fog; defaultFog itself is
        // not changed.
        ChangeFog(true, newSettings.fogDistance, newSettings.fogStart, newSettings.fogColor);
    }

    #endregion

    #region Regular Fog Settings

    /// <summary>
    /// The shorter overloads fill the missing start distance or color from the live RenderSettings
    /// values, so only the given values change.
    /// </summary>
    public void ChangeFog(bool overrideCurrent, float newEndDist)
    {
        ChangeFog(overrideCurrent,newEndDist, RenderSettings.fogStartDistance, RenderSettings.fogColor);
    }

    public void ChangeFog(bool overrideCurrent, float newEndDist,float newStartDist)
    {
        ChangeFog(overrideCurrent, newEndDist, newStartDist, RenderSettings.fogColor);
    }

    public void ChangeFog(bool overrideCurrent, float newEndDist, Color newColor)
    {
        ChangeFog(overrideCurrent,newEndDist, RenderSettings.fogStartDistance, newColor);
    }


    /// <summary>
    /// Always turns fog on. With overrideCurrent, the values also become the baseline that
    /// ReturnCurrentFog and the powerups use; without it, they only affect the live fog.
    /// </summary>
    public void ChangeFog(bool overrideCurrent, float newEndDist, float newStartDist, Color newColor)
    {
        newColor.a = 1f; //make sure we don't mess with the alpha
        RenderSettings.fog = true;
        RenderSettings.fogStartDistance = newStartDist;
        RenderSettings.fogEndDistance = newEndDist;
        RenderSettings.fogColor = newColor;

        //Change the start and end distance
        if (overrideCurrent)
        {
            currentFogStart = newStartDist;
            currentFogDistance = newEndDist;
            currentFogColor = newColor;
            fogSettingsSet = true;     
        }

        Debug.Log("[CHANGING FOG SETTINGS:] + [Start: " + newStartDist + "] [End: " + newEndDist + " ] [Color: " + newColor.ToString() + "] overrideCurrent: " + overrideCurrent.ToString());
    }

    public void ReturnCurrentFog()
    {
        if (fogSettingsSet == true)
        {
            Debug.Log("[FOG-RESET] Distance: " + currentFogDistance);
            RenderSettings.fogStartDistance = currentFogStart;
            RenderSettings.fogEndDistance = currentFogDistance;
            RenderSettings.fogColor = currentFogColor;
        }
    }

    #endregion

    #region Scope Fog Powerup

    /// <summary>
    /// Extends the live fog end to 2.5 times the baseline distance (for example, 1200 becomes 3000)
    /// without replacing the baseline. Start distance and color keep their live values.
    /// </summary>
    public void ScopeFog()
    {
        scopeFogActive = true;

        float fog = currentFogDistance * 2.5f;

        ChangeFog(false, fog);
    }

    /// <summary>
    /// If lightning fog is still on, its wider fog is reapplied instead of the baseline.
    /// </summary>
    public void ScopeFog_End()
    {
        if (scopeFogActive)
        {
            if (lightningFogActive)
            {
                LightningFog();
            }
            else
            {
                ReturnCurrentFog();
            }

            scopeFogActive = false;
        }
    }
    #endregion

    #region Lightning Fog Powerup

    /// <summary>
    /// Six times the baseline, so 1200 becomes 7200. Whichever powerup was applied last sets the
    /// live fog.
    /// </summary>
    public void LightningFog()
    {
        lightningFogActive = true;

        float fog = currentFogDistance * 6f;

        ChangeFog(false, fog);
    }

    /// <summary>
    /// If scope fog is still on, its 2.5× fog is reapplied instead of the baseline.
    /// </summary>
    public void LightningFog_End()
    {
        if (lightningFogActive)
        {
            if (scopeFogActive)
            {
                ScopeFog();
            }
            else
            {
                ReturnCurrentFog();
            }

            lightningFogActive = false;
        }
        
    }

    #endregion

    #endregion

    #region Lighting: Skybox Changing
    /// <summary>
    /// Records the realm first so SkyboxTruth can swap variants later, and picks the truth material
    /// while the "Reveal Truth" buff is present.
    /// </summary>
    public void SkyboxChange(SkyboxType sky)
    {
        bool truthActive = MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Reveal Truth");
        activeSkybox = sky;

        switch (sky)
        {
            case SkyboxType.Skyrealms:
                if (truthActive)
                {
                    RenderSettings.skybox = skyrealmsSkybox_Truth;
                }
                else
                {
                    RenderSettings.skybox = skyrealmsSkybox;
                }

                break;
            case SkyboxType.Underlands:
                if (truthActive)
                {
                    RenderSettings.skybox = underlandsSkybox_Truth;
                }
                else
                {
                    RenderSettings.skybox = underlandsSkybox;
                }
               
                break;
        }
    }

    public void SkyboxDefault()
    {
        SkyboxChange(SkyboxType.Skyrealms);
    }

    /// <summary>
    /// Switches between the normal and truth material for the recorded realm without checking the
    /// buff.
    /// </summary>
    public void SkyboxTruth(bool isActive)
    {
        if (isActive)
        {
            if (activeSkybox == SkyboxType.Skyrealms)
            {
                RenderSettings.skybox = skyrealmsSkybox_Truth;
            }
            else if (activeSkybox == SkyboxType.Underlands)
            {
                RenderSettings.skybox = underlandsSkybox_Truth;
            }      
        }
        else
        {
            if (activeSkybox == SkyboxType.Skyrealms)
            {
                RenderSettings.skybox = skyrealmsSkybox;
            }
            else if (activeSkybox == SkyboxType.Underlands)
            {
                RenderSettings.skybox = underlandsSkybox;
            }    
        }
    }

    #endregion

    #region Color Filter

    public void ColorFilter_Change(ColorParameter colorParam)
    {
        MonoSingleton<DelusionSettings>.Instance.ColorFilter_Enable(colorParam);
    }

    /// <summary>
    /// Applies defaultColorFilter through the same enable call rather than switching the filter
    /// off.
    /// </summary>
    public void ColorFilter_Disable()
    {
        MonoSingleton<DelusionSettings>.Instance.ColorFilter_Enable(defaultColorFilter);
    }

    #endregion

    #region Concord Weather And Snow

    /// <summary>
    /// Clamps the level to 0–3 (for example, 5 stores 3 and -1 stores 0), saves it as the
    /// CWK_SnowLevel fact, then notifies listeners.
    /// </summary>
    public void ChangeCWKSnowLevel(int level)
    {
        int finalLevel = level;

        finalLevel = Mathf.Clamp(finalLevel, 0, 3);

        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("CWK_SnowLevel", finalLevel);

        if(CWKSnowChanged != null)
        {
            CWKSnowChanged();
        }
    }


    #endregion
}

/*
 * Shows or hides two lists of GameObjects depending on whether the day-night singleton's current
 * type of day matches timeWhenActive. After a rest, or on start and enable, the state is always
 * re-evaluated. A type-of-day change is applied only when the player is outside an optional
 * collider and not in an optional sub-region, so objects do not switch in front of the player.
 * Subscriptions are made in Start and in later enables, and removed in each disable.
 */
using UnityEngine;

public class TriggerByTimeOfDay : MonoBehaviour
{
    [Header("TIME WHEN ACTIVE:")]
    public TypeOfDay timeWhenActive;

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsToTurnOn;
    public GameObject[] objectsToTurnOff;

    [Header("Regions")]
    public bool cantBeInRegion;
    public DreadSubRegions cantBeInThisSubRegion;
    /// <summary>
    /// Optional; when null, the collider rule always allows the change.
    /// </summary>
    public PlayerColliderTrigger cantBeInThisCollider;


    private bool _isActive;
    public bool isActive
    {
        get
        {
            return _isActive;
        }
    }

    /// <summary>
    /// OnEnable's first call comes before Start, so the flag leaves the first subscription and
    /// check to Start; without it the handlers would be added twice.
    /// </summary>
    private bool hasBeenInitialized;
    private void Start()
    {
        MonoSingleton<DelusionDayNight>.Instance.OnRest += OnRest;
        MonoSingleton<DelusionDayNight>.Instance.OnTypeOfDayChanged += OnTypeOfDayChanged;
        CheckTimeOfDay();
        hasBeenInitialized = true;
    }
    private void OnEnable()
    {
        if (hasBeenInitialized)
        {
            // Re-adds the handlers removed in OnDisable, keeping exactly one subscription per
            // enabled period.
            MonoSingleton<DelusionDayNight>.Instance.OnRest += OnRest;
            MonoSingleton<DelusionDayNight>.Instance.OnTypeOfDayChanged += OnTypeOfDayChanged;
            CheckTimeOfDay();
        }
    }
    private void OnDisable()
    {
        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= OnRest;
            MonoSingleton<DelusionDayNight>.Instance.OnTypeOfDayChanged -= OnTypeOfDayChanged;
        }
    }

    void OnRest()
    {
        // Applies unconditionally, ignoring the collider and region rules.
        CheckTimeOfDay();
    }
    void OnTypeOfDayChanged()
    {
        // A blocked change is not queued; the objects catch up at the next rest, the next allowed
        // change or the next enable.
        if (IsSafeToChange())
        {
            CheckTimeOfDay();
        }
    }

    private bool IsSafeToChange()
    {
        // Both rules must allow the change: the player must be outside the collider and not in the
        // excluded sub-region.
        if(CheckColliderSafe() && CheckRegionSafe())
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool CheckColliderSafe()
    {
        if (cantBeInThisCollider == null)
        {
            return true;
        }
        else
        {
            if (cantBeInThisCollider.playerIsInTrigger)
            {
                //Trigger is On, Player Is Inside, Not Allowed
                return false;
            }
            else
            {
                //Trigger is ON, Player is NOT Inside, Allowed
                return true;
            }
        }
    }

    private bool CheckRegionSafe()
    {
        if (!cantBeInRegion)
        {
            return true;
        }
        else
        {
            // Allowed whenever the regions singleton's current sub-region differs from the
            // excluded one.
            return MonoSingleton<DelusionRegions>.Instance.currentSubRegion != cantBeInThisSubRegion;
        }

    }

    private void CheckTimeOfDay()
    {
        // Exact match only: any other type of day counts as inactive.
        if (timeWhenActive == MonoSingleton<DelusionDayNight>.Instance.typeOfDay)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    public void Activate()
    {
        if (objectsToTurnOn != null)
        {
            foreach (GameObject activateThis in objectsToTurnOn)
            {
                activateThis.SetActive(true);
            }
        }
        if (objectsToTurnOff != null)
        {
            foreach (GameObject deactivateThis in objectsToTurnOff)
            {
                deactivateThis.SetActive(false);
            }
        }
        _isActive = true;
    }
    public void Deactivate()
    {
        if (objectsToTurnOn != null)
        {
            foreach (GameObject usethis in objectsToTurnOn)
            {
                usethis.SetActive(false);
            }
        }
        if (objectsToTurnOff != null)
        {
            foreach (GameObject usethis in objectsToTurnOff)
            {
                usethis.SetActive(true);
            }
        }
        _isActive = false;
    }
}

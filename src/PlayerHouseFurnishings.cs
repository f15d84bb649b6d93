/*
 * Shows the object set that matches one section's furnishing. RefreshFurnishOverride combines the
 * house-wide theme with the section's build state into an effective FurnishState.
 * RefreshFurnishings then hides every set and turns on only the matching one through
 * DelusionManager.ToggleObjectArray. The trophy objects in constantFurnishings appear whenever the
 * effective state is anything other than unfurnished.
 */
using UnityEngine;

public class PlayerHouseFurnishings : MonoBehaviour
{
    [Header("Trophies")]
    public GameObject[] constantFurnishings;
    [Header("No theme")]
    public GameObject[] unfurnishedObjects;
    public GameObject[] noThemeObjects;

    [Header("Theme Objects")]
    public GameObject[] unionObjs;
    public GameObject[] outlawObjs;
    public GameObject[] endlessObjs;
    public GameObject[] clockworkObjs;

    /// <summary>
    /// The effective state last applied; each RefreshFurnishOverride call overwrites it.
    /// </summary>
    public FurnishState furnishState;

    public void DisableFurnishings()
    {
        DisableAllObjects();
    }

    #region Furnish Handling
    /// <summary>
    /// Example: a furnished section with the house theme at unfurnished shows noThemeObjects, and
    /// an unfurnished section shows unfurnishedObjects even when the house theme is union. Every
    /// other combination uses the house theme unchanged.
    /// </summary>
    public void RefreshFurnishOverride(PlayerHouseState sectionState, FurnishState masterFurnishState)
    {
        furnishState = masterFurnishState;

        if (sectionState == PlayerHouseState.furnished && furnishState == FurnishState.unfurnished)
        {
            furnishState = FurnishState.noTheme;
        }
        if (sectionState == PlayerHouseState.unfurnished)
        {
            furnishState = FurnishState.unfurnished;
        }

        RefreshFurnishings();
    }

    void RefreshFurnishings()
    {
        // Clearing first means that only one theme set stays visible when the theme switches.
        DisableAllObjects();

        switch (furnishState)
        {
            case FurnishState.noTheme:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(noThemeObjects, true);
                break;

            case FurnishState.union:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(unionObjs, true);
                break;

            case FurnishState.outlaw:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(outlawObjs, true);
                break;

            case FurnishState.endless:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(endlessObjs, true);
                break;

            case FurnishState.clockwork:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(clockworkObjs, true);
                break;

            // Covers FurnishState.unfurnished and any value not listed above.
            default:
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(unfurnishedObjects, true);
                break;


        }

        Debug.Log("[FURNISH]:" + furnishState.ToString());

        // Trophies accompany every theme, including noTheme, but are hidden while the room is
        // bare.
        if (furnishState != FurnishState.unfurnished)
        {
            MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(constantFurnishings, true);
            Debug.Log("[FURNISH]: Toggling Constant furnishings ON.");
        }
        else
        {
            MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(constantFurnishings, false);
            Debug.Log("[FURNISH]: Toggling Constant furnishings OFF.");
        }
    }
    private void DisableAllObjects()
    {
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(unfurnishedObjects, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(noThemeObjects, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(unionObjs, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(outlawObjs, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(endlessObjs, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(clockworkObjs, false);
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(constantFurnishings, false);
    }

    #endregion
}

/*
 * Builds the in-game map from the player's saved map marker strings. Start hides every region and
 * landmark and switches on the four group parents. RefreshData then reads the compass fact to show
 * or hide the player icon, and reveals each region with its paired landmark for every marker
 * string. UpdatePlayerIcon places the icon from two fractions of the map's size. After each
 * refresh, the achievement checks compare the marker list against lists built on first use: the
 * landmark sprite names and sixteen area strings. Each achievement fires at most once per
 * component instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapUserInterface : MonoBehaviour
{
    /// <summary>
    /// Mirrors the active state of landmarkParent so ToggleLandmarks can flip it; ActivateParents
    /// sets it true at Start.
    /// </summary>
    private bool landmarksActive;
    [Header("Player Icon")]
    public GameObject playerIcon;
    public RectTransform mapFullTransform, playerIconRect;
    /// <summary>
    /// Filled by RefreshData from the "compass" fact; any value above zero shows the player icon,
    /// zero or below hides it.
    /// </summary>
    public int hasCompass;
    /// <summary>
    /// Shown by RefreshData when the marker list is null or empty, hidden otherwise.
    /// </summary>
    public GameObject noMaps;

    [Header("Parent Objects")]
    public GameObject landmarkParent;
    public GameObject hallow, endless, clockwork, other;

    [Header("Map Regions")]
    public GameObject hallowMid;
    public GameObject hallowWest, hallowEast, hallowSouth;
    public GameObject endlessNorth, endlessMid, endlessSouth;
    public GameObject clockworkNorth, clockworkMid, clockworkSouth;
    public GameObject endgameNE, endgameNW, endgameSE, endgameSW;
    public GameObject pwyllNorth, pwyllEast, pwyllWest;

    [Header("Map Landmarks")]
    public Image[] landmarks;

    [Header("Map Region Landmarks")]
    public GameObject hw_farm;
    public GameObject hw_tree, hw_river, hw_hallowTown;
    public GameObject en_fleshFarm, en_mausoleumSouth, en_sepulchre;
    public GameObject st_velaShip;
    public GameObject cwk_graveyard, cwk_ferropolis, cwk_beacon;
    public GameObject pwyll_sacredShroom, pwyll_rottenOnions;
    public GameObject eg_mech, eg_ship, eg_creatureCastle;

    // Lifecycle ---------------

    void Start()
    {

        // Hiding runs before the parents are enabled, so the map opens with its group containers
        // on and every region and landmark beneath them off until RefreshData reveals them.
        DeactivateAll();
        ActivateParents();
    }

    void ActivateParents()
    {
        landmarkParent.SetActive(true);
        landmarksActive = true;
        hallow.SetActive(true);
        endless.SetActive(true);
        clockwork.SetActive(true);
        other.SetActive(true);
    }

    /// <summary>
    /// Resets the map to fully unexplored. RefreshData never calls this, so a refresh only adds
    /// visible objects and never hides ones revealed earlier.
    /// </summary>
    public void DeactivateAll()
    {
        // turn off main parents
        hallowMid.SetActive(false);
        hallowWest.SetActive(false);
        hallowEast.SetActive(false);
        hallowSouth.SetActive(false);

        endlessNorth.SetActive(false);
        endlessMid.SetActive(false);
        endlessSouth.SetActive(false);

        clockworkNorth.SetActive(false);
        clockworkMid.SetActive(false);
        clockworkSouth.SetActive(false);

        endgameNE.SetActive(false);
        endgameNW.SetActive(false);
        endgameSE.SetActive(false);
        endgameSW.SetActive(false);

        pwyllNorth.SetActive(false);
        pwyllEast.SetActive(false);
        pwyllWest.SetActive(false);

        // turn off landmarks
        foreach (var landmark in landmarks)
        {
            landmark.gameObject.SetActive(false);
        }
        hw_river.SetActive(false);
        hw_tree.SetActive(false);
        hw_farm.SetActive(false);
        hw_hallowTown.SetActive(false);
        en_fleshFarm.SetActive(false);
        en_mausoleumSouth.SetActive(false);
        en_sepulchre.SetActive(false);
        st_velaShip.SetActive(false);
        cwk_graveyard.SetActive(false);
        cwk_ferropolis.SetActive(false);
        cwk_beacon.SetActive(false);
        pwyll_sacredShroom.SetActive(false);
        pwyll_rottenOnions.SetActive(false);
        eg_mech.SetActive(false);
        eg_ship.SetActive(false);
        eg_creatureCastle.SetActive(false);
    }

    public void RefreshData()
    {
        Debug.Log("[REFRESHING MAP DATA");
        // The out parameter overwrites the public hasCompass field, so the icon's visibility
        // follows the save each time the map is refreshed.
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("compass", out hasCompass);

        if (hasCompass > 0)
        {
            playerIcon.SetActive(true);
        }
        else
        {
            playerIcon.SetActive(false);
        }

        List<string> mapStrings = MonoSingleton<DelusionStats>.Instance.characterStats.mapMarkersList;
        // A null list and an empty list are treated the same, and no marker is checked. The
        // achievement checks still run below, and each returns early on a null list.
        if (mapStrings == null)
        {
            noMaps.SetActive(true);
        }
        else if (mapStrings.Count < 1)
        {
            noMaps.SetActive(true);
        }
        else
        {
            noMaps.SetActive(false);
            // Every string is offered to every region and landmark test. Strings that match none
            // of them activate nothing and raise no error.
            for (int i = 0; i < mapStrings.Count; i++)
            {
                CheckMapString(mapStrings[i]);
            }
        }

        // achievements
        CheckMapAchievements();

    }

    /// <summary>
    /// Maps fractions to a position about the anchor, negating both axes. For example, with a map
    /// width of 800, xWestPercentage 0.25 gives 800*0.25-400 = -200, negated to x = +200. A
    /// fraction of 0 lands at +half the size and 1 at -half the size, and zSouthPercentage works
    /// the same way on the height.
    /// </summary>
    public void UpdatePlayerIcon(float zSouthPercentage, float xWestPercentage)
    {
        // The RectTransform is looked up only once, on the first call, then reused.
        if (playerIconRect == null)
        {
            playerIconRect = playerIcon.GetComponent<RectTransform>();
        }

        // sizeDelta is read on every call, so resizing the full map moves the icon correctly the
        // next time this runs.
        float mapXWidth = mapFullTransform.sizeDelta.x;
        float mapZHeight = mapFullTransform.sizeDelta.y;

        float halfXWidth = mapXWidth / 2f;
        float halfZHeight = mapZHeight / 2f;

        float newIconXPos = (mapXWidth * xWestPercentage) - halfXWidth;
        float newIconZPos = (mapZHeight * zSouthPercentage) - halfZHeight;

        playerIconRect.anchoredPosition = new Vector2(-newIconXPos, -newIconZPos);
    }


    // UI Methods ------------------

    public void ToggleLandmarks()
    {
        // Only the parent is switched, so each landmark keeps its own revealed or hidden state
        // while the layer is off.
        if (landmarksActive)
        {
            Debug.Log("Turning landmarks off.");
            landmarkParent.SetActive(false);
            landmarksActive = false;
        }
        else
        {
            Debug.Log("Turning landmarks on.");
            landmarkParent.SetActive(true);
            landmarksActive = true;
        }
    }




    // Support Methods -------------------
    private List<string> landmarkList = new List<string>();
    /// <summary>
    /// Holds the sixteen region marker strings that CheckMapAreasAchievement requires; it is filled
    /// once by CreateMapCompleteLists.
    /// </summary>
    private List<string> areaList = new List<string>();
    /// <summary>
    /// Guards CheckMapAchievements so the two lists are built only once per instance.
    /// </summary>
    private bool mapCompleteListInit;
    /// <summary>
    /// These two flags live only on this instance and are not saved; they stop repeat achievement
    /// triggers within the instance's lifetime.
    /// </summary>
    private bool landmarksAchievementComplete;
    private bool mapAreasAchievementComplete;

    /// <summary>
    /// Tests the string against every case with independent ifs, not else-if, so the landmark loop
    /// at the end always runs. The static string.Equals compares ordinally and is case-sensitive,
    /// so "HallowMid" would match nothing.
    /// </summary>
    void CheckMapString(string mapString)
    {
        // Hallow Valley
        if (string.Equals(mapString, "hallowMid"))
        {
            hallowMid.SetActive(true);
            hw_hallowTown.SetActive(true);
        }
        if (string.Equals(mapString, "hallowWest"))
        {
            hallowWest.SetActive(true);
            hw_tree.SetActive(true);
        }
        if (string.Equals(mapString, "hallowEast"))
        {
            hallowEast.SetActive(true);
            hw_farm.SetActive(true);
        }
        if (string.Equals(mapString, "hallowSouth"))
        {
            hallowSouth.SetActive(true);
            hw_river.SetActive(true);
        }

        // Endless Highway
        if (string.Equals(mapString, "endlessNorth"))
        {
            endlessNorth.SetActive(true);
            en_fleshFarm.SetActive(true);
        }
        if (string.Equals(mapString, "endlessMid"))
        {
            endlessMid.SetActive(true);
            en_sepulchre.SetActive(true);
        }
        if (string.Equals(mapString, "endlessSouth"))
        {
            endlessSouth.SetActive(true);
            en_mausoleumSouth.SetActive(true);
        }

        // Clockwork Marsh
        if (string.Equals(mapString, "clockworkNorth"))
        {
            clockworkNorth.SetActive(true);
            cwk_graveyard.SetActive(true);
        }
        if (string.Equals(mapString, "clockworkMid"))
        {
            clockworkMid.SetActive(true);
            cwk_ferropolis.SetActive(true);
        }
        if (string.Equals(mapString, "clockworkSouth"))
        {
            clockworkSouth.SetActive(true);
            cwk_beacon.SetActive(true);
        }

        // Pwyll
        if (string.Equals(mapString, "pwyllNorth"))
        {
            pwyllNorth.SetActive(true);
            st_velaShip.SetActive(true);
        }
        if (string.Equals(mapString, "pwyllEast"))
        {
            pwyllEast.SetActive(true);
            pwyll_rottenOnions.SetActive(true);
        }
        if (string.Equals(mapString, "pwyllWest"))
        {
            pwyllWest.SetActive(true);
            pwyll_sacredShroom.SetActive(true);
        }

        // Endgame
        if (string.Equals(mapString, "godWar"))
        {
            endgameNW.SetActive(true);
            eg_mech.SetActive(true);
        }
        if (string.Equals(mapString, "crashedShip"))
        {
            endgameSE.SetActive(true);
            eg_ship.SetActive(true);
        }
        if (string.Equals(mapString, "creatureCastle"))
        {
            endgameSW.SetActive(true);
            eg_creatureCastle.SetActive(true);
        }

        // then check landmarks
        foreach (var landmark in landmarks)
        {
            // A landmark is revealed when its sprite asset's name equals the marker string
            // exactly, so renaming a sprite changes which saved marker reveals it.
            if (string.Equals(mapString, landmark.sprite.name))
            {
                landmark.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Appends to the lists rather than replacing them. A second call would add duplicates, which
    /// leave the Contains checks below unchanged.
    /// </summary>
    public void CreateMapCompleteLists()
    {
        // create Landmark List
        foreach (var landmark in landmarks)
        {
            landmarkList.Add(landmark.sprite.name);
        }

        // create Map Area List
        areaList.Add("crashedShip");
        areaList.Add("godWar");
        areaList.Add("creatureCastle");

        areaList.Add("pwyllWest");
        areaList.Add("pwyllEast");
        areaList.Add("pwyllNorth");

        areaList.Add("clockworkSouth");
        areaList.Add("clockworkMid");
        areaList.Add("clockworkNorth");

        areaList.Add("endlessSouth");
        areaList.Add("endlessMid");
        areaList.Add("endlessNorth");

        areaList.Add("hallowMid");
        areaList.Add("hallowWest");
        areaList.Add("hallowSouth");
        areaList.Add("hallowEast");

        // Set only after both lists are filled, so CheckMapAchievements skips rebuilding on later
        // refreshes.
        mapCompleteListInit = true;
    }

    void CheckMapAchievements()
    {
        if (!mapCompleteListInit)
        {
            CreateMapCompleteLists();
        }

        CheckMapLandmarksAchievement();
        CheckMapAreasAchievement();
    }

    /// <summary>
    /// Fires the landmarks achievement once every landmark sprite name appears in the marker list.
    /// The loop stops at the first missing name and logs it. With an empty landmarks array the list
    /// is empty, the loop never runs and the achievement fires.
    /// </summary>
    void CheckMapLandmarksAchievement()
    {
        if (landmarksAchievementComplete)
            return;

        List<string> mapStrings = MonoSingleton<DelusionStats>.Instance.characterStats.mapMarkersList;
        if (mapStrings == null)
            return;

        bool landmarksComplete = true;

        for (int i = 0; i < landmarkList.Count; i++)
        {            
            if (!mapStrings.Contains(landmarkList[i]))
            {
                Debug.Log("[MAP CHECK] - false: " + landmarkList[i]);
                landmarksComplete = false;
                break;
            }
        }

        // all done
        if (landmarksComplete)
        {
            Debug.Log("[MAP COMPLETE] - All landmarks");
            // Passes both an achievement identifier and a fact name, so completion is recorded as
            // a fact as well as an achievement.
            MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("34_MAP_3", "CompletedLandmarks");
            landmarksAchievementComplete = true;
        }
    }

    /// <summary>
    /// Same pattern as the landmarks check, but over the sixteen fixed area strings, and it logs
    /// nothing for a missing area.
    /// </summary>
    void CheckMapAreasAchievement()
    {
        if (mapAreasAchievementComplete)
            return;

        List<string> mapStrings = MonoSingleton<DelusionStats>.Instance.characterStats.mapMarkersList;
        if (mapStrings == null)
            return;

        bool areasComplete = true;

        for (int i = 0; i < areaList.Count; i++)
        {
            if (!mapStrings.Contains(areaList[i]))
            {
                areasComplete = false;
                break;
            }
        }

        // all done
        if (areasComplete)
        {
            Debug.Log("[MAP COMPLETE] - All sections");
            MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("34_MAP_2", "CompletedMap");
            mapAreasAchievementComplete = true;
        }
    }
}

/*
 * Shows one trophy at a time on a display that the player cycles through. Each TrophyType unlocks
 * when any of its fact, faction, map landmark or book conditions holds. CheckActiveTrophies
 * re-evaluates every trophy and records the result in its unlocked flag. Using the object moves to
 * the next unlocked trophy after the saved index, wrapping around, and stores that index in
 * saveData. On start and after loading, a changed save shows the stored trophy when any trophy is
 * unlocked; otherwise the noTrophyObj placeholder appears.
 */
using UnityEngine;

[RequireComponent(typeof(SaveableObject))]
public class PlayerHouseTrophy : UsableBase, ISaveable
{

    /// <summary>
    /// Placeholder shown when no trophy is unlocked or the save is still at its default.
    /// </summary>
    public GameObject[] noTrophyObj;
    public TrophyType[] trophies; 
    /// <summary>
    /// Holds the index of the displayed trophy through ChangeValue and ReturnInt; CaptureState
    /// saves it only once CheckDefaultChanged reports a change.
    /// </summary>
    public SaveData saveData = new SaveData();
    public AudioClip switchingSFX;

    public override void OnStart()
    {
        base.OnStart();
        CheckDefaultData();
    }

    private void OnEnable()
    {

    }

    /// <summary>
    /// An untouched save shows the placeholder without evaluating any trophy.
    /// </summary>
    private void CheckDefaultData()
    {
        if (saveData.CheckDefaultChanged())
        {
            CalculateTrophy();
        }
        else
        {
            DisableAllTrophies();
            ActivateNullTrophy();
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();
        TrySwitchNextTrophy();
    }

    void TrySwitchNextTrophy()
    {
        // Has to run before the switch because it refreshes every trophy's unlocked flag, which
        // GetNextTrophy reads. With none unlocked only a note appears; with exactly one, a note
        // appears and the switch lands on that same trophy.
        int unlockedTrophies = CheckActiveTrophies();

        Debug.Log("activeTrophies: " + unlockedTrophies);

        if (unlockedTrophies < 1)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "TROPHY_NOTE_NONE", false);
        }
        else if (unlockedTrophies == 1)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "TROPHY_NOTE_ONE", false);
            ActivateObject();
        }
        else
        {
            ActivateObject();
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        SwitchToNextTrophy();
    }

    void SwitchToNextTrophy()
    {
        DisableAllTrophies();
        int trophyToActivate = GetNextTrophy();
        ActivateTrophy(trophyToActivate);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(switchingSFX);
    }

    void ActivateNullTrophy()
    {
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(noTrophyObj, true);
    }

    void CalculateTrophy()
    {
        DisableAllTrophies();

        // The saved index is shown without checking that this trophy itself is unlocked;
        // ActivateTrophy rejects only indexes past the end of the array.
        if (CheckActiveTrophies() > 0)
        {
            int saveInt = saveData.ReturnInt();
            ActivateTrophy(saveInt);
        }
        else
        {
            ActivateNullTrophy();
        }
    }

    /// <summary>
    /// A factInt above 0 reads the fact as an integer and compares it with &gt;=, so a value of 3
    /// unlocks at a threshold of 3. A factInt of 0 or less reads the fact as a bool.
    /// </summary>
    bool CheckTrophyFact(string factToCheck, int factInt)
    {
        bool boolResult = false;
        int intResult = 0;

        if(factInt > 0)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factToCheck, out intResult);
            if (intResult >= factInt)
            {
                return true;
            }
            return false;
        }

        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factToCheck, out boolResult);
        return boolResult;
    }

    bool CheckTrophyFaction(Factions factionToCheck)
    {
        return MonoSingleton<DelusionRegions>.Instance.CheckPlayerIsFriend(factionToCheck);
    }

    bool CheckTrophyMapLandmark(string mapLandmark)
    {
        return MonoSingleton<DelusionStats>.Instance.CheckMapList(mapLandmark);
    }

    bool CheckBookRead(string bookString)
    {
        return MonoSingleton<DelusionStats>.Instance.CheckBookList(bookString);
    }

    /// <summary>
    /// Also hides the placeholder; does nothing when trophies is null.
    /// </summary>
    void DisableAllTrophies()
    {
        if (trophies != null)
        {
            for (int i = 0; i < trophies.Length; i++)
            {
                GameObject[] tempObjs = trophies[i].graphicObj;
                MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(tempObjs, false);
            }

            MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(noTrophyObj, false);
        }

    }

    /// <summary>
    /// Shows the trophy's graphics and stores its index; an index at or past the array length
    /// returns false and changes nothing.
    /// </summary>
    bool ActivateTrophy(int trophyNum)
    {
        if (trophyNum >= trophies.Length)
        {
            return false;
        }

        GameObject[] tempObjs = trophies[trophyNum].graphicObj;
        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(tempObjs, true);
        saveData.ChangeValue(trophyNum);
        return true;
    }

    int CheckActiveTrophies()
    {
        int totalTrophies = 0;

        for (int i = 0; i < trophies.Length; i++)
        {
            bool success = CheckSingleTrophy(trophies[i]);

            if (success)
            {
                totalTrophies++;
            }
        }

        return totalTrophies;
    }

    /// <summary>
    /// Any one set condition unlocks the trophy; empty strings and Factions.None are skipped, so a
    /// trophy with none set never unlocks.
    /// </summary>
    bool CheckSingleTrophy(TrophyType trophy)
    {
        bool result = false;


        if (!string.IsNullOrEmpty(trophy.factToCheck))
        {
            if (CheckTrophyFact(trophy.factToCheck, trophy.factIntHigherThan))
            {
                result = true;
            }
        }

        if (trophy.friendlyFaction != Factions.None)
        {
            if (CheckTrophyFaction(trophy.friendlyFaction))
            {
                result = true;
            }
        }

        if (!string.IsNullOrEmpty(trophy.mapLandmark))
        {
            if (CheckTrophyMapLandmark(trophy.mapLandmark))
            {
                result = true;
            }
        }

        if (!string.IsNullOrEmpty(trophy.bookRead))
        {
            if(CheckBookRead(trophy.bookRead))
            {
                result = true;
            }
        }

        if (result)
        {
            trophy.unlocked = true;
        }
        else
        {
            trophy.unlocked = false;
        }
        return result;
    }

    /// <summary>
    /// Searches forward from the saved index plus one, then from 0, and returns the first unlocked
    /// trophy. Example: with 4 trophies, 1 and 3 unlocked and saved index 3, the start is 4, the
    /// first loop runs no steps and the second returns 1. With none unlocked it logs an error and
    /// returns 0.
    /// </summary>
    int GetNextTrophy()
    {
        int currentTrophy = saveData.ReturnInt() + 1;

        if (currentTrophy > trophies.Length)
        {
            currentTrophy = 0;
        }

        for (int i = currentTrophy; i < trophies.Length; i++)
        {
            if (trophies[i].unlocked)
            {
                return i;
            }
        }

        for (int i = 0; i < trophies.Length; i++)
        {
            if (trophies[i].unlocked)
            {
                return i;
            }
        }

        Debug.LogError("[PLAYER HOUSE TROPHY]: Couldn't find trophy.");

        return 0;
    }

    #region Saving & Loading
    /// <summary>
    /// Returns null until the save data has changed from its default, so an untouched display
    /// writes nothing.
    /// </summary>
    object ISaveable.CaptureState()
    {
        if (saveData == null)
        {
            return null;
        }

        if(!saveData.CheckDefaultChanged())
        {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return saveData;
    }

    /// <summary>
    /// A state that isn't SaveData leaves the current data in place; the display is rebuilt either
    /// way.
    /// </summary>
    void ISaveable.RestoreState(object state)
    {

        if (state is SaveData)
        {
            saveData = (SaveData)state;
        }

        CheckDefaultData();
    }
    #endregion
}

/// <summary>
/// A trophy set up in the Inspector; CheckSingleTrophy overwrites unlocked each time it evaluates
/// the trophy.
/// </summary>
[System.Serializable]
public class TrophyType
{
    public string trophyName;
    [Header ("Object Graphics")]
    public GameObject[] graphicObj;

    [Header("Any true condition will unlock:")]
    public string factToCheck;
    public int factIntHigherThan;
    public Factions friendlyFaction;
    public string mapLandmark;
    public string bookRead;
    [HideInInspector]
    public bool unlocked;

}

/*
 * Gathers and restores the save state of every ISaveable component on its GameObject under one
 * uniqueIdentifier key. CaptureState builds a dictionary keyed by each component's type name, and
 * returns null when no component produced data. RestoreState hands each stored entry back to the
 * component of matching type. In play mode, OnEnable takes the loaded state from DelusionSave and
 * restores itself when its key is present.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteAlways]
public class SaveableObject : MonoBehaviour {
    /// <summary>
    /// This key finds this object's entry in the loaded state and in globalLookup.
    /// </summary>
    [SerializeField] string uniqueIdentifier = "";
    private int loadedTimes;

    public bool writeToDebugLog;

    int lastLoadFrame = -1;

    public string GetUniqueIdentifier() { return uniqueIdentifier; }

    public object CaptureState()
    {
        // Stays true only when every component returned null, or when there are no ISaveable
        // components at all.
        bool someStatesNotNull = true; //Check if any of our saveable states are null
        //if it is, we'll skip spawning. these are ones that won't get saved. ie. "Keyholder"

        Dictionary<string, object> state = new Dictionary<string, object>();
        foreach (ISaveable saveable in GetComponents<ISaveable>())
        {
            var saveObject = saveable.CaptureState();
            if(saveObject != null)
            {
                someStatesNotNull = false;
                // Keys are full type names, so two components of the same type share one key and
                // the last one captured wins.
                state[saveable.GetType().ToString()] = saveObject;
            }  
        }

        if (someStatesNotNull && writeToDebugLog) { Debug.Log("[CAPTURE-STATE] failed on " + this.gameObject.name + " because of null data"); }
        else if (writeToDebugLog) { Debug.Log("[CAPTURE-STATE] success on " + this.gameObject.name); }
        return someStatesNotNull ? null : state;
    }

    private void OnEnable()
    {
        // ExecuteAlways makes OnEnable run in the editor too. This return limits restoring to play
        // mode.
        if (!Application.isPlaying) { return; }
        var state = MonoSingleton<DelusionSave>.Instance.GetLoadedState();
        if (writeToDebugLog) { Debug.Log("[ON-ENABLE] attempting to restore " + this.gameObject.name + " with key " + uniqueIdentifier); }

        if (state != null && state.ContainsKey(uniqueIdentifier))
        {
            RestoreState(state[uniqueIdentifier]);
        }
    }

    public void RestoreState(object state)
    {
        if (writeToDebugLog) { Debug.Log("[RESTORE-STATE]: " + this.gameObject.name); }
        // The cast expects the dictionary shape that CaptureState produces. Components with no
        // stored entry are left unchanged.
        Dictionary<string, object> stateDictionary = (Dictionary<string, object>) state;
        foreach (ISaveable saveable in GetComponents<ISaveable>())
        {
            string typeString = saveable.GetType().ToString();
            if (stateDictionary.ContainsKey(typeString))
            {
                saveable.RestoreState(stateDictionary[typeString]);
            }
        }

        lastLoadFrame = Time.frameCount;
        loadedTimes ++;
    }

    public void RestoreIndividualState(string uniqueID)
    {
    }

    /// <summary>
    /// Shared by every instance. IsUnique only reads and prunes this map; it never registers the
    /// current object.
    /// </summary>
    static Dictionary<string, SaveableObject> globalLookup = new Dictionary<string, SaveableObject>();
    /// <summary>
    /// Returns true when the ID is free, already belongs to this object, belongs to a destroyed
    /// object (Unity's == null), or belongs to an object whose ID has since changed. Stale entries
    /// are removed. Otherwise it logs the owner and returns false.
    /// </summary>
    private bool IsUnique(string stringID)
    {
        if (!globalLookup.ContainsKey(stringID)) { return true; }
        if (globalLookup[stringID] == this) { return true; }
        if (globalLookup[stringID] == null) { globalLookup.Remove(stringID); return true; }

        if (globalLookup[stringID].GetUniqueIdentifier() != stringID)
        {
            globalLookup.Remove(stringID); return true;
        }

        Debug.LogWarning(stringID + " belongs to " + globalLookup[stringID].name, globalLookup[stringID]);
        return false;
    }
}

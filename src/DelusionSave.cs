/*
 * Saves and restores game progress per slot as one binary-serialized dictionary of string keys to
 * objects, kept under Application.persistentDataPath. Menu entry points pick a slot, and sometimes
 * a difficulty, then reach StartGameScene, which won't load a scene when the slot's file fails to
 * deserialize. Save first reads the existing file, then writes over it with JSON for the
 * inventory, stats, tasks and facts, plus each SaveableObject's captured state under its unique
 * id. It keeps the result as loadedState and rewrites the file. Load reads the file into
 * loadedState, and RestoreState pushes that data back into the singletons and raises OnLoad. Every
 * read goes through SaveTypesBinder, which limits the types a file may hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;

/// <summary>
/// Reached through MonoSingleton as one shared instance; the saveSlot field drives every path, save
/// and load below.
/// </summary>
public class DelusionSave : MonoSingleton<DelusionSave>
{
    /// <summary>
    /// Selected slot; GetPathFromSaveFile derives every file path from it, and None makes Save
    /// refuse and Load return early.
    /// </summary>
    public SaveSlot saveSlot;

    public InitialFacts InitialFactsDB;                 //Readable Gameplay Facts Database
    public SaveIcon saveIconScript;

    /// <summary>
    /// Base file names; GetSaveName picks one by demo mode. For example, Save2 outside demo mode
    /// gives "DreadDelusionSaveSlot2.hell".
    /// </summary>
    public string saveGameName = "DreadDelusionSave";
    public string demoSaveGameName = "DreadDemoSave";
    
    /// <summary>
    /// Last dictionary written by Save or read by Load; it stays null until Save, Load or
    /// ResetGameSave assigns it.
    /// </summary>
    private Dictionary<string, object> loadedState;

    /// <summary>
    /// Owned here: Start resets it, CaptureState writes it under "FactsDB" and RestoreState reloads
    /// it.
    /// </summary>
    private FactDB m_facts = new FactDB();          //Readable Gameplay Facts Database

    public FactDB Facts => m_facts;

    /// <summary>
    /// Raised only by TriggerFactEvent, while OnLoad is raised at the end of RestoreState.
    /// </summary>
    public System.Action OnFactChange;
    public System.Action OnLoad;

    void Start()
    {
        // Wipes facts on scene start, so nothing lingers before a Load fills them again.
        Facts.ResetFacts();
    }

    public override void Init()
    {
        base.Init();
    }

    public override void OnDestroy()
    {

    }


    public void TriggerFactEvent()
    {
        if (OnFactChange != null) OnFactChange();
    }

    public void ChangeSaveSlot(SaveSlot slot)
    {
        saveSlot = slot;
    }

    /// <summary>
    /// Demo entry points set the demo level, then start slot 1 whether or not its file exists,
    /// without the difficulty screen.
    /// </summary>
    public void DemoLevelOne()
    {
        MonoSingleton<DelusionManager>.Instance.demoLevel = DelusionManager.DemoLevel.OpenWorldDemo;
        ChangeSaveSlot(SaveSlot.Save1);
        StartNewGame(saveSlot);
    }

    public void DemoLevelTwo()
    {
        MonoSingleton<DelusionManager>.Instance.demoLevel = DelusionManager.DemoLevel.PlayerHouseDemo;
        ChangeSaveSlot(SaveSlot.Save1);
        StartNewGame(saveSlot);
    }


    /// <summary>
    /// A slot that already has a file starts straight away; only an empty slot opens the difficulty
    /// screen, whose StartNormalMode or StartHardMode later reuses the slot chosen here.
    /// </summary>
    public void SaveSlotOne()
    {
        MonoSingleton<DelusionManager>.instance.quickStartingGame = false;
        ChangeSaveSlot(SaveSlot.Save1);
        if (CheckFile(saveSlot))
        {
            StartNewGame(saveSlot);
        }
        else
        {
            //Show Difficulty Screen for New Save
            MonoSingleton<DelusionMenu>.Instance.ActivateDifficultyScreen();
        }
    }

    public void SaveSlotTwo()
    {
        MonoSingleton<DelusionManager>.instance.quickStartingGame = false;
        ChangeSaveSlot(SaveSlot.Save2);
        if (CheckFile(saveSlot))
        {
            StartNewGame(saveSlot);
        }
        else
        {
            //Show Difficulty Screen for New Save
            MonoSingleton<DelusionMenu>.Instance.ActivateDifficultyScreen();
        }
    }

    public void SaveSlotThree()
    {
        MonoSingleton<DelusionManager>.instance.quickStartingGame = false;
        ChangeSaveSlot(SaveSlot.Save3);
        if (CheckFile(saveSlot))
        {
            StartNewGame(saveSlot);
        }
        else
        {
            //Show Difficulty Screen for New Save
            MonoSingleton<DelusionMenu>.Instance.ActivateDifficultyScreen();
        }
    }

    /// <summary>
    /// Depends on saveSlot having been set by one of the SaveSlot methods first; it sets only the
    /// difficulty.
    /// </summary>
    public void StartNormalMode()
    {
        MonoSingleton<DelusionManager>.Instance.SetHardMode(DifficultyMode.NormalMode);
        StartNewGame(saveSlot);
    }

    public void StartHardMode()
    {
        MonoSingleton<DelusionManager>.Instance.SetHardMode(DifficultyMode.HardMode);
        StartNewGame(saveSlot);
    }

    /// <summary>
    /// Quick start sets the flag to true and starts even an empty slot without the difficulty
    /// screen.
    /// </summary>
    public void QuickSaveSlotOne()
    {
        MonoSingleton<DelusionManager>.instance.quickStartingGame = true;
        ChangeSaveSlot(SaveSlot.Save1);
        StartNewGame(saveSlot);
    }

    public void QuickSaveSlotTwo()
    {
        MonoSingleton<DelusionManager>.instance.quickStartingGame = true;
        ChangeSaveSlot(SaveSlot.Save2);
        StartNewGame(saveSlot);
    }

    public void QuickSaveSlotThree()
    {
        MonoSingleton<DelusionManager>.instance.quickStartingGame = true;
        ChangeSaveSlot(SaveSlot.Save3);
        StartNewGame(saveSlot);
    }

    /// <summary>
    /// Debug variants leave quickStartingGame as it was and load the debug scene instead of the
    /// main play scene.
    /// </summary>
    public void DebugSlotOne()
    {
        ChangeSaveSlot(SaveSlot.Save1);
        StartDebugScene(saveSlot);
    }
    public void DebugSlotTwo()
    {
        ChangeSaveSlot(SaveSlot.Save2);
        StartDebugScene(saveSlot);
    }
    public void DebugSlotThree()
    {
        ChangeSaveSlot(SaveSlot.Save3);
        StartDebugScene(saveSlot);
    }

    //Used together with SaveSlotOne etc
    private void StartNewGame(SaveSlot slot)
    {
        // Both starters share StartGameScene, so the corruption check applies to normal and debug
        // starts alike.
        StartGameScene(slot, MonoSingleton<DelusionSceneControl>.Instance.mainPlayScene);
    }

    //Used together with SaveSlotOne Debug etc, ignoring difficulty selection
    private void StartDebugScene(SaveSlot slot)
    {
        StartGameScene(slot, MonoSingleton<DelusionSceneControl>.Instance.debugScene);
    }

    //Used by startnewgame and startdebugscene
    private void StartGameScene(SaveSlot slot, string sceneName)
    {
        //Check if corrupt data
        if (CheckDataIsCorrupt_Error(slot))
        {
            // A missing file doesn't count as corrupt, so a new game still reaches StartGame; only
            // a file that fails to read stops here.
            MonoSingleton<DelusionNote>.instance.StartSimpleNote("EmblemCross", "CORRUPT_DATA_NOTE", false);
            Debug.LogError("DATA IS CORRUPT");

            return;
        }
        else MonoSingleton<DelusionManager>.Instance.StartGame(sceneName);
    }
    

    public void ResetGameSave()
    {
        // Clear the loaded state
        Debug.LogWarning("Resetting game data.");
        // An empty dictionary plus slot None means Save refuses until a slot is picked again.
        loadedState = new Dictionary<string, object>();

        // Clear save slot
        ChangeSaveSlot(SaveSlot.None);
    }

    public void DebugTestSave()
    {
        Save();
    }

    public void Save()
    {
        // Both guards run before the save icon shows, so a refused save shows no icon.
        if(MonoSingleton<DelusionManager>.Instance.ReturnSavingDisabled())
        {
            Debug.Log("[SAVING DISABLED]");
            return;
        }

        if (saveSlot == SaveSlot.None)
        {
            Debug.LogError("Trying to save but SaveSlot is NONE.");
            return;
        }
        saveIconScript.DisplayIcon();
        
        
        // Load the current state
        var state = LoadFile();

        // Capture the stuff to be saved
        CaptureState(state);

        // Since the state began as the file's contents, keys of saveables not in the current scene
        // survive the rewrite; only keys captured now are overwritten.
        loadedState = state; //Add to our current state as well
        // Store in the path specified by GetPathFromSaveFile()
        SaveFile(state);
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Saving game.");
    }

    public void Load()
    {
        // Settings load even when no slot is selected.
        MonoSingleton<DelusionSettings>.Instance.LoadSettings();

        if (saveSlot == SaveSlot.None)
        {
            return;
        }
        else
        {
            bool corrupt = CheckDataIsCorrupt_Error(saveSlot);
            // When the file is corrupt, loadedState keeps its earlier value and RestoreState runs
            // on that.
            if (!corrupt) loadedState = LoadFile();
        }

        // Restores the state from the path given path
        RestoreState(loadedState, false);

        // Load passes false to RestoreState, so singleton data is restored here but SaveableObject
        // entries are not.
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Loading game.");
    }


    private void SaveFile(object state)
    {
        // FileMode.Create truncates or creates, so each save writes the whole dictionary anew.
        using (var stream = File.Open(GetPathFromSaveFile(saveSlot), FileMode.Create))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, state);
        }
    }

    private Dictionary<string, object> LoadFile()
    {
        string path = GetPathFromSaveFile(saveSlot);

        // A missing file yields an empty dictionary, so the first Save for a slot starts from
        // nothing.
        if (!File.Exists(path))
        {
            return new Dictionary<string, object>();
        }
        
        using (FileStream stream = File.Open(path, FileMode.Open))
        {
            // LoadFile doesn't catch the SerializationException the binder throws on a disallowed
            // type; it reaches the caller.
            BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveTypesBinder() };
            return (Dictionary<string, object>)formatter.Deserialize(stream);
        }
    }

    //Check for corrupt files
    public bool CheckDataIsCorrupt_Error(SaveSlot slot)
    {
        string path = GetPathFromSaveFile(slot);
        bool isDataCorrupt = false;

        // A missing file counts as not corrupt, so a new slot can start.
        if (!File.Exists(path))
        {
            isDataCorrupt = false;
            return isDataCorrupt;
        }

        FileStream stream = null;
        try
        {
            stream = File.Open(path, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveTypesBinder() };
            // The whole file is deserialized only as a test and the result is dropped; any
            // exception type other than the two caught below passes to the caller.
            var optionalState = (Dictionary<string, object>)formatter.Deserialize(stream);
        }
        catch (System.Exception e) when (e is System.IO.IOException || e is System.Runtime.Serialization.SerializationException)
        {
            Debug.LogError("[CORRUPT DATA CATCH! - Error");
            Debug.LogException(e);
            MonoSingleton<DelusionNote>.instance.StartSimpleNote("EmblemCross", "CORRUPT_DATA_NOTE", false);
            isDataCorrupt = true;
        }
        finally
        {
            // The finally block closes the stream whether or not deserialization threw.
            if (stream != null)
                stream.Close();
        }
        return isDataCorrupt;
    }



    
    //Record the state of the inventory (JSON)/ Player Tasks (JSON)/ Stats (JSON)
    //All objects with saveable attached
    private void CaptureState(Dictionary<string, object> state)
    {
        // Stored as JSON strings, so the binary file holds strings for these entries rather than
        // the objects.
        state["inventoryAsJSON"] = JsonUtility.ToJson(MonoSingleton<DelusionInventory>.Instance.inventoryData);
        state["statsAsJSON"] = JsonUtility.ToJson(MonoSingleton<DelusionStats>.Instance.characterStats);
        var persistentTasks = MonoSingleton<DelusionTasks>.Instance.GetPersistentTaskData();
        state["taskStatesAsJSON"] = JsonUtility.ToJson(persistentTasks);
        Debug.Log("[Saving]" +  state["taskStatesAsJSON"]);
        // Removing the old key matters because RestoreState reads "tasksAsJSON" before
        // "taskStatesAsJSON"; left in place, it would shadow the state just captured.
        if (state.ContainsKey("tasksAsJSON")) state.Remove("tasksAsJSON");
        state["FactsDB"] = JsonUtility.ToJson(Facts.GetFactsSaveData());
        // Covers each SaveableObject in the loaded scenes; a null capture keeps that id's earlier
        // entry, and two objects with one id leave the later one's state.
        foreach (SaveableObject saveable in FindObjectsOfType<SaveableObject>())
        {
            var capturedState = saveable.CaptureState();
            if (capturedState == null) continue;
            string id = saveable.GetUniqueIdentifier();
            state[id] = capturedState;
        }
    }

    public Dictionary<string, object> GetLoadedState()
    {
        return loadedState;
    }

    /// <summary>
    /// restoreSaveables defaults to true, but Load passes false.
    /// </summary>
    private void RestoreState(Dictionary<string, object> state, bool restoreSaveables = true)
    {
        // Get the appropriate state
        var originalState = state;

        //Restore the inventory
        if (state.ContainsKey("inventoryAsJSON"))
        {
            // FromJsonOverwrite fills the existing inventoryData object in place instead of
            // replacing it.
            JsonUtility.FromJsonOverwrite((string)originalState["inventoryAsJSON"], MonoSingleton<DelusionInventory>.Instance.inventoryData);
        }
        //Restore the stats
        if (state.ContainsKey("statsAsJSON"))
        {
            JsonUtility.FromJsonOverwrite((string)originalState["statsAsJSON"], MonoSingleton<DelusionStats>.Instance.characterStats);
            
            //Re-equip items
            MonoSingleton<DelusionEquipment>.Instance.ReEquipAllItems();
            // Runs after stats are overwritten, so equipment, item data, story modifiers and buffs
            // are rebuilt from the restored values.
            MonoSingleton<DelusionInventory>.Instance.RefreshAllItemsFromDatabase();

            //Reset stat modifiers
            MonoSingleton<DelusionStats>.Instance.RefreshStoryModifiers();
            MonoSingleton<DelusionBuffs>.Instance.ResetAllBuffs();
        }
        //Restore all player tasks - Need pre 30/08/2024 check
        if (state.ContainsKey("tasksAsJSON"))
        {
            // The old key wins: taskStatesAsJSON is read only when tasksAsJSON is absent.
            JsonUtility.FromJsonOverwrite((string)originalState["tasksAsJSON"], MonoSingleton<DelusionTasks>.Instance.playerTasks);
        }
        else if (state.ContainsKey("taskStatesAsJSON"))
        {
            // Restore new persistent task states
            var persistentTasks = JsonUtility.FromJson<DelusionTasks.PersistentTaskDataList>((string)originalState["taskStatesAsJSON"]);
            Debug.Log("[Loading]" + originalState["taskStatesAsJSON"]);
            MonoSingleton<DelusionTasks>.Instance.RestoreFromPersistentTaskData(persistentTasks);
        }

        //Restore done quests and areas
        if (state.ContainsKey("FactsDB"))
        {
            Debug.LogWarning("LOADING FACTS");
            FactSaveData factSaveData = new FactSaveData();
            JsonUtility.FromJsonOverwrite((string)originalState["FactsDB"], factSaveData);
            // Facts load before RefreshItemFacts so that the inventory can correct item facts
            // afterwards.
            Facts.LoadFacts(factSaveData);
            RefreshItemFacts();
        }
        // Restore all others with saveable objects (attached)
        if (restoreSaveables)
        {
            Debug.Log("[Loading data] - StartCoroutine(DelayedRestoreSaveable(state, restoreState));");
            // A coroutine runs synchronously up to its first yield when StartCoroutine is called,
            // and this one only ends with yield break, so all saveables are restored before
            // StartCoroutine returns.
            StartCoroutine(DelayedRestoreSaveable(state, originalState));
        }

        // Fires after all restores above, including saveables when they were requested.
        if (OnLoad != null) OnLoad();
    }

    private void RefreshItemFacts()
    {
        //Refresh the passport
        ItemInstance passport = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("passport");

        if(passport!=null)
        {
            // The passport fact is set to its amount whatever its stack setting.
            Facts.SetFact("passport", passport.amount);
        }

        //Check other facts to make sure they are correct
        List<ItemInstance> items = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList;
        for (int i = 0; i < items.Count; i++)
        {
            // Only non-stackable items are checked. A fact that is missing or differs is set to
            // the amount; for example, an item held once with fact 0 gets fact 1. Facts for items
            // no longer held are left untouched.
            if(!items[i].item.isStackable)
            {
                string itemID = items[i].item.itemID;
                int amount = items[i].amount;
                int currentFact;

                if (!Facts.GetFact(itemID, out currentFact) || currentFact != amount)
                {
                    Debug.LogWarning($"item fact {itemID} is incorrect, setting to {amount}");
                    Facts.SetFact(itemID, amount);
                }
            }
        }
    }


    /// <summary>
    /// Restores just the airship's saveable, returning early when the scene has no
    /// AirshipController.
    /// </summary>
    private void ImmediateRestoreAirship(Dictionary<string, object> state, Dictionary<string, object> restoreState)
    {
        //Restore the ship only, on awake, for correct navigation point setting
        if(FindObjectOfType<AirshipController>() == null)
        {
            return;
        }
        var saveable = FindObjectOfType<AirshipController>().GetComponent<SaveableObject>();
        string saveID = saveable.GetUniqueIdentifier();
        if (state.ContainsKey(saveID))
        {
            saveable.RestoreState(restoreState[saveID]);
            return;
        }
    }
    /// <summary>
    /// state is used for the key test and restoreState for the value; RestoreState passes the same
    /// dictionary as both.
    /// </summary>
    private IEnumerator DelayedRestoreSaveable(Dictionary<string, object> state , Dictionary<string, object> restoreState)
    {
        //Restore all saveables
        foreach (SaveableObject saveable in FindObjectsOfType<SaveableObject>())
        {
            string saveID = saveable.GetUniqueIdentifier();

            if (state.ContainsKey(saveID))
            {
                saveable.RestoreState(restoreState[saveID]);
            }
        }

        yield break;
    }

    //Optional! Gets called when saving data, return in customSaveData to store
    private PlayerData SaveActions(PlayerData data)
    {
        //pass custom data to playerData
        data.savedInventory = MonoSingleton<DelusionInventory>.Instance.inventoryData;//stores inventory

        //return modified data
        return data;
    }

    //Optional Gets called when loading, pass in customSaveData to load from that.
    private void LoadActions(PlayerData data)
    {
        //Apply data to equipSystem
        MonoSingleton<DelusionInventory>.Instance.inventoryData = data.savedInventory;//load inventory
    }

    //DemoFile Check
    private string GetSaveName()
    {
        // Demo and full builds use different base names, so their save files never share a path.
        if (!MonoSingleton<DelusionManager>.Instance.demoMode)
        {
            return saveGameName;
        }
        else
        {
            return demoSaveGameName;
        }
    }

    //Get path for 3 saveslots.
    private string GetPathFromSaveFile(SaveSlot slot)
    {
        // For example, Save3 maps to persistentDataPath/DreadDelusionSaveSlot3.hell; None logs an
        // error but still returns a "SlotNone.hell" path.
        switch(slot)
        {
            case SaveSlot.Save1:
                return Path.Combine(Application.persistentDataPath, GetSaveName() + "Slot1.hell");
            case SaveSlot.Save2:
                return Path.Combine(Application.persistentDataPath, GetSaveName() + "Slot2.hell");
            case SaveSlot.Save3:
                return Path.Combine(Application.persistentDataPath, GetSaveName() + "Slot3.hell");
            case SaveSlot.None:
            default:
                Debug.LogError("Trying to generate save name but slot is NONE.");
                return Path.Combine(Application.persistentDataPath, GetSaveName() + "SlotNone.hell");
        }
    }

    //On Start Delete all Demo save files - to always start DemoLevel 2 with no item issues
    public void DeleteAllDemoSaves()
    {
        // Does nothing outside demo mode; inside it, GetSaveName returns the demo name, so only
        // demo files are deleted.
        if (!MonoSingleton<DelusionManager>.Instance.demoMode) return;


        if (File.Exists(GetPathFromSaveFile(SaveSlot.Save1)))
        {
            File.Delete(GetPathFromSaveFile(SaveSlot.Save1));
        }
        if (File.Exists(GetPathFromSaveFile(SaveSlot.Save2)))
        {
            File.Delete(GetPathFromSaveFile(SaveSlot.Save2));
        }
        if (File.Exists(GetPathFromSaveFile(SaveSlot.Save3)))
        {
            File.Delete(GetPathFromSaveFile(SaveSlot.Save3));
        }
    }
    /// <summary>
    /// Tests only that the file exists, not whether it reads.
    /// </summary>
    public bool CheckFile(SaveSlot slot)
    {
        if(File.Exists(GetPathFromSaveFile(slot)))
        {
            return true;
        }
        return false;
    }

    //Return total delusions/hard mode
    public (int, bool) CheckComplete(SaveSlot slot)
    {
        // Returns totalDelusions and charHardMode from the slot's stats JSON; a missing file gives
        // (0, false).
        string path = GetPathFromSaveFile(slot);
        if (File.Exists(path))
        {
            var state = new Dictionary<string, object>();
            // A fresh CharacterStats instance gives FromJsonOverwrite a target, leaving the live
            // stats alone.
            CharacterStats charStats = ScriptableObject.CreateInstance<CharacterStats>();
            using (FileStream stream = File.Open(path, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveTypesBinder() };
                Debug.Log("[CHECKING FILE: slot "+slot.ToString());
                state = (Dictionary<string, object>)formatter.Deserialize(stream);
            }

            JsonUtility.FromJsonOverwrite((string)state["statsAsJSON"], charStats);
            //Return totalDelusions
            return (charStats.totalDelusions, charStats.charHardMode);
        }
        else
        {
            return (0, false);
        }
    }

    /// <summary>
    /// Deletes only the file; saveSlot and loadedState are left as they were.
    /// </summary>
    public void EraseData(SaveSlot eraseSlot)
    {
        if (File.Exists(GetPathFromSaveFile(eraseSlot)))
        {
            File.Delete(GetPathFromSaveFile(eraseSlot));
        }
    }

    private void GatherComponentIdentifiers()
    {
        // Scans every type in every loaded assembly for MonoBehaviour subclasses.
        var allDerivedTypes = AppDomain.CurrentDomain.GetAssemblies()
        .SelectMany(assembly => assembly.GetTypes())
        .Where(type => typeof(MonoBehaviour).IsAssignableFrom(type));

        foreach (var type in allDerivedTypes)
        {
            var attributes = type.GetCustomAttributes(typeof(ComponentIdentifierAttribute), false);
            if (attributes.Length > 0)
            {
                var identifierAttribute = attributes.First() as ComponentIdentifierAttribute;
                // The first type registered under a name is kept; later types with the same name
                // are skipped.
                if (!ComponentCache.Registrations.ContainsKey(identifierAttribute.Name))
                {
                    ComponentCache.Registrations.Add(identifierAttribute.Name, type);
                }
            }
        }
    }

    /// <summary>
    /// Save files are read back only as the types a save holds: the game's and the engine's own,
    /// and the system's primitives, strings and generic collections. Any other type in a file
    /// fails as a SerializationException, so such a file counts as corrupt.
    /// </summary>
    sealed class SaveTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Resolves the name inside the stated assembly; a name that doesn't resolve or isn't
            // allowed throws.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsSaveType(type))
            {
                throw new SerializationException("A save file may not hold " + typeName);
            }
            return type;
        }

        static bool IsSaveType(Type type)
        {
            if (type.IsArray)
            {
                // Arrays are judged by their element type; for example, int[] passes because int
                // is a primitive.
                return IsSaveType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                // Every generic argument must pass before the open definition is checked. For
                // example, Dictionary<string, object> passes string and object, then Dictionary`2
                // passes as a System.Collections.Generic type from object's assembly.
                if (!type.GetGenericArguments().All(IsSaveType))
                {
                    return false;
                }
                type = type.GetGenericTypeDefinition();
            }
            // Any type from the game's assembly or the engine's Vector3 assembly passes whole.
            if (type.Assembly == typeof(DelusionSave).Assembly || type.Assembly == typeof(Vector3).Assembly)
            {
                return true;
            }
            // From object's assembly, only primitives, enums, string, object and types in
            // System.Collections.Generic are allowed.
            return type.Assembly == typeof(object).Assembly
                && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object) || type.Namespace == "System.Collections.Generic");
        }
    }
}

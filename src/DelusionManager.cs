/*
 * Central game manager singleton that tracks the current GameState and maps each state to a
 * Time.timeScale, then raises OnGameStateChanged with the new and previous state. It also drives
 * starting a game, full resets through GameReset, and returning to the title. For a new game,
 * StartGame sets flags that StartGame_AfterLoad and DelayedDataRefresh clear once the save has
 * loaded. Player, camera and component references are cached in fields that GetPlayer fills
 * lazily, and the repositioning, forced look and FOV code rely on them. Debug cheats are wired to
 * DelusionInput events in Init and unwired in OnDestroy, and Steam achievements are triggered
 * either directly or paired with save facts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

//Steamworks settings.
using Steamworks;
using System;

//This is the game manager - controlling the overall gamestate.
public class DelusionManager : MonoSingleton<DelusionManager>
{
    //PAUSE
    [Header("Game Speed")]
    public float gameSpeedWhenPaused = 0f;

    //GAME STATE
    public enum GameState
    { PREGAME, SCENE_SWITCH, RUNNING, CHARPANELS, SPEECH, PAUSED, ROLL, REST, BOOK, PLAYER_DISABLED, FORCED_LOOK, CINEMATIC, CINEMATIC_FULLSPEED };
    /// <summary>
    /// Changed through UpdateState, which sets the time scale for the new state at the same moment.
    /// </summary>
    private GameState currentGameState = GameState.PREGAME;

    /// <summary>
    /// Read-only to other classes; UpdateState writes the backing field directly rather than using
    /// the private setter.
    /// </summary>
    public GameState CurrentGameState
    {
        get => currentGameState;
        private set => currentGameState = value;
    }

    /// <summary>
    /// Invoked by UpdateState with the new state first and the previous state second, after
    /// Time.timeScale has already been changed.
    /// </summary>
    public Events.EventGameState OnGameStateChanged = new Events.EventGameState();

    public System.Action OnWorldStateChange = null; //Updates characters on changing states.
    public System.Action OnNewGame = null; //Repopulates save data.
    public System.Action OnGameReset = null; //Resets all game data.
    /// <summary>
    /// Raised by DisableDemoTimer; this class only forwards the call to listeners.
    /// </summary>
    public System.Action OnDemoTimerDisabled = null; 

    /// <summary>
    /// Time scale for the REST, CHARPANELS, SPEECH and BOOK states; at 0.2 the world runs at a
    /// fifth of normal speed while those are active. PAUSED and CINEMATIC use gameSpeedWhenPaused
    /// instead.
    /// </summary>
    public float gameSpeedCharPanels = 0.2f;

    //INPUT
    [Header("InputEnabled")]
    private bool gameInputEnabled = false;

    //PLAYER
    [Header("Player")]
    private GameObject player;
    /// <summary>
    /// Filled lazily by GetPlayer; callers check them for null and call GetPlayer again to refill
    /// them before use.
    /// </summary>
    private GameObject playerCameraObj;
    private Camera playerCamera;

    private CharacterController cc;
    private PlayerMove playerMove;
    private PlayerLook playerLook;

    [Header("Debug Cheats.")]
    public bool debugCheatMode = false; //General cheat check - all debug cheats are only available when true.
    /// <summary>
    /// Cheat flags toggled by the debug handlers below and read by other systems; they are hidden
    /// from the inspector and set only at runtime.
    /// </summary>
    [HideInInspector] public bool noGravityCheat = false;
    [HideInInspector] public bool godMode = false;
    [HideInInspector] public bool consoleMode = false;
    [HideInInspector] public bool quickStartingGame = false;
    bool screenshotMode = false;

    [Header("Disable Default Spawn.")]
    public bool debugMode = false;
    [Header("Demo Mode.")]
    public bool demoMode = false;
    [Header("Hard Mode.")]
    public bool hardMode = false;

    [Header("Evil Darkness")]
    public bool simulateLowFramerate = false;
    public int minFramerate = 20;
    public int maxFramerate = 20;

    [Header("Alternate Start.")]
    public bool altStart = false;

    public enum DemoLevel
    { OpenWorldDemo, PlayerHouseDemo }
    public DemoLevel demoLevel = DemoLevel.OpenWorldDemo;

    private bool waitingForGameToStart = false; //Waits until the save is loaded before processing a unique 'start game' event.
    private bool savingDisabled = false;

    /// <summary>
    /// Set to alpha 0 to hide the UI in screenshot mode, cinematics and the demo ending, and back
    /// to 1 when those end. It must be assigned, because ResetCheatModes and the cinematic code
    /// write to it without a null check.
    /// </summary>
    public CanvasGroup screenshotCanvas;
    private Camera sceneryCamera;
    private GameObject sceneryCameraObj;
    private float defaultFogDistance = 1000f;

    /// <summary>
    /// Smooth zoom state: while zoomOverTime is set, Update moves the camera FOV toward
    /// zoomOverTimeTgt, and zoomVel carries the SmoothDamp velocity from frame to frame.
    /// </summary>
    private bool zoomOverTime = false;
    private float zoomOverTimeTgt = 10f;
    private float zoomVel = 0f;

    /// <summary>
    /// Subscribes the debug handlers to input events and the FOV refresh to settings changes, so
    /// DelusionInput and DelusionSettings must already have instances when this runs. A Steam
    /// initialisation failure is logged and swallowed, so startup continues without Steam.
    /// </summary>
    public override void Init()
    {
        base.Init();

        Debug.Log("DeluionManager Init!");

        // Each handler fires only while subscribed, from Init until OnDestroy removes it.
        MonoSingleton<DelusionInput>.Instance.Debug1 += ScreenshotDebugMode;
        MonoSingleton<DelusionInput>.Instance.Debug3 += PassTime;
        MonoSingleton<DelusionInput>.Instance.Debug4 += GodMode;
        MonoSingleton<DelusionInput>.Instance.Debug5 += DebugSpawn;
        MonoSingleton<DelusionInput>.Instance.Debug6 += GiveQuestCheat;
        MonoSingleton<DelusionInput>.Instance.Debug7 += DebugGlimmer;
        MonoSingleton<DelusionInput>.Instance.Debug8 += DebugNoGravity;
        MonoSingleton<DelusionInput>.Instance.Debug9 += GiveAllItemCheats;
        MonoSingleton<DelusionInput>.Instance.Debug10 += CheckFactsInLog;

        MonoSingleton<DelusionInput>.Instance.DebugSave += DebugSave;
        MonoSingleton<DelusionInput>.Instance.DebugPublic += DebugConsole;

        MonoSingleton<DelusionSettings>.Instance.OnSettingsChanged += ChangeCameraFOV;

        try
        {
            SteamClient.Init(0u, false);
        }
        catch (Exception e)
        {
            Debug.LogError("[STEAMWORKS]: Couldn't initialise Steam Client");
            Debug.LogException(e);
        }
    }


    private void Update()
    {
        // Steam callbacks are delivered only when they are pumped, so they are run once per frame.
        SteamClient.RunCallbacks();

        //FPS CHECK
        if (simulateLowFramerate)
        {
            Application.targetFrameRate = UnityEngine.Random.Range(minFramerate, maxFramerate);
        }


        //FOV
        if (zoomOverTime)
        {
            UpdateFOVZoomOverTime();
        }
    }

    /// <summary>
    /// Each singleton is null-checked first because other managers may already be destroyed when
    /// this one goes. Unsubscribing keeps a destroyed manager's handlers from being invoked later.
    /// </summary>
    public override void OnDestroy()
    {
        if (MonoSingleton<DelusionInput>.Instance != null) {
            MonoSingleton<DelusionInput>.Instance.Debug1 -= ResetAllAchievements;
            MonoSingleton<DelusionInput>.Instance.Debug2 -= ScreenshotDebugMode;
            MonoSingleton<DelusionInput>.Instance.Debug3 -= PassTime;
            MonoSingleton<DelusionInput>.Instance.Debug4 -= GodMode;
            MonoSingleton<DelusionInput>.Instance.Debug5 -= DebugSpawn;
            MonoSingleton<DelusionInput>.Instance.Debug6 -= GiveQuestCheat;
            MonoSingleton<DelusionInput>.Instance.Debug7 -= DebugGlimmer;
            MonoSingleton<DelusionInput>.Instance.Debug8 -= DebugNoGravity;
            MonoSingleton<DelusionInput>.Instance.Debug9 -= GiveAllItemCheats;
            MonoSingleton<DelusionInput>.Instance.Debug10 -= CheckFactsInLog;
            MonoSingleton<DelusionInput>.Instance.DebugSave -= DebugSave;
            MonoSingleton<DelusionInput>.Instance.DebugPublic -= DebugConsole;
        }

        if (MonoSingleton<DelusionSettings>.Instance != null) {
            MonoSingleton<DelusionSettings>.Instance.OnSettingsChanged -= ChangeCameraFOV;
        }

        // To prevent Steam overlay staying active on game quit
        SteamClient.Shutdown();
    }

    public void ReturnToTitle()
    {
        // The title scene load starts first, then GameReset clears every subsystem.
        MonoSingleton<DelusionSceneControl>.Instance.FadeAndLoadScene(MonoSingleton<DelusionSceneControl>.Instance.menuScene);      //Load the first scene as the exit.
        GameReset();
    }

    public void GameReset()
    {
        // Stops pending coroutines on this object, such as DelayedRespawn and DemoCompleteTimer,
        // so neither can act on the fresh game.
        StopAllCoroutines();
        // Clears any scope zoom and its fog before the subsystems reset.
        ReturnFOVToDefault();
        MonoSingleton<DelusionSave>.Instance.ResetGameSave();   //Restarts game Save.
        MonoSingleton<DelusionSave>.Instance.Facts.ResetFacts(); //Clears all facts.
        MonoSingleton<DelusionRegions>.Instance.ResetRegions(); //Clears all collected regions.
        MonoSingleton<DelusionRegions>.Instance.DisableSaving(false); //Re-enable saving, just in case it was disabled.
        MonoSingleton<RegionSceneManager>.Instance.ResetRegions(); //Reset current regions.
        MonoSingleton<RegionSceneManager>.Instance.AllowLoadingRegions(true); //Return region loading just in case.
        MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList.Clear(); //Clear inventory.

        MonoSingleton<AirshipUpgradeSystem>.Instance.Reset();
        MonoSingleton<DelusionTasks>.Instance.Restart();
        MonoSingleton<DelusionStats>.Instance.ResetAllStats();
        MonoSingleton<DelusionBooks>.Instance.ResetMap();
        MonoSingleton<DelusionSettings>.Instance.DrunkFilters(0);


        //Note Queue.
        MonoSingleton<DelusionNote>.Instance.CancelQueue();
        MonoSingleton<DelusionAlchemy>.Instance.ClearAllSlots();

        MonoSingleton<DelusionDayNight>.Instance.ResetDayNight();
        MonoSingleton<DelusionBuffs>.Instance.Restart();

        MusicMommy.instance.ExitAirship();

        // In demo mode, demo saves are deleted on every reset, so the demo restarts without saved
        // progress.
        if (demoMode)
        {
            MonoSingleton<DelusionSave>.Instance.DeleteAllDemoSaves();
        }

        ResetCheatModes();



        // Raised last, so listeners see every subsystem already reset.
        OnGameReset?.Invoke();
    }

    public void DisableDemoTimer() {
        // This is called when the player has moved far enough in the demo for the timer to be disabled.

        OnDemoTimerDisabled?.Invoke();
    }

    ///DEBUG
    #region DEBUG
    public void ToggleCheatMode()
    {
        Debug.Log("Toggling chear mode.");
        // Turning cheat mode off goes through ResetCheatModes, which also clears god mode, no
        // gravity and screenshot mode. Turning it on sets only the master flag.
        if (debugCheatMode)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "CHEAT_OFF");
            ResetCheatModes();
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemMind", "CHEAT_MODE");
            debugCheatMode = true;
        }
        DebugTestKeysSFX();
    }


    /// <summary>
    /// Flips debugMode, which StartGame reads to decide whether to load the additive debug scene,
    /// so the change takes effect on the next StartGame.
    /// </summary>
    public void ToggleDebugMode()
    {
        Debug.Log("Toggling debug mode.");
        if (debugMode)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "DEBUG_OFF");
            debugMode = false;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemMind", "DEBUG_ON");
            debugMode = true;
        }
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Flips altStart and shows a note for the change; the confirmation sound plays in either
    /// branch.
    /// </summary>
    public void ToggleAltStart()
    {
        Debug.Log("Toggling alt start mode.");
        if (altStart)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "ALTS_ON");
            altStart = false;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemMind", "ALTS_OFF");
            altStart = true;
        }
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Clears the cheat flags and brings the UI back after screenshot mode. consoleMode and
    /// quickStartingGame are left as they are.
    /// </summary>
    public void ResetCheatModes()
    {
        debugCheatMode = false;
        noGravityCheat = false;
        godMode = false;
        screenshotMode = false;
        screenshotCanvas.alpha = 1f;
    }

    /// <summary>
    /// Shows a note, then wipes this user's Steam stats and achievements through
    /// ClearSteamAchievements.
    /// </summary>
    private void ResetAllAchievements()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "CHEAT_RESET_ACHIEVEMENTS", true);
        ClearSteamAchievements();
    }

    public void PassTime()
    {
        MonoSingleton<DelusionDayNight>.Instance.RootPassTime(false, false); //Debug moves always pass time.
    }

    /// <summary>
    /// Flips godMode, showing a different note emblem for each direction, then plays the
    /// confirmation sound.
    /// </summary>
    public void GodMode()
    {
        if (godMode)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "CHEAT_GOD_OFF");
            godMode = false;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemArmour", "CHEAT_GOD");
            godMode = true;
        }
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Shared audio cue played after most debug actions to confirm the key press.
    /// </summary>
    public void DebugTestKeysSFX()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.coinJingle);
    }

    public void DebugRefreshStats()
    {
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Flips noGravityCheat; other systems read the flag, so the effect follows on their next
    /// check.
    /// </summary>
    public void DebugNoGravity()
    {
        Debug.Log("Toggling gravity cheat.");
        if (noGravityCheat)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "CHEAT_GRAVITY_OFF");
            noGravityCheat = false;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemGuile", "CHEAT_GRAVITY");
            noGravityCheat = true;
        }
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Toggles the simulated frame rate that Update applies, and shows a plain note for each
    /// direction.
    /// </summary>
    public void DebugLowFramerate()
    {
        if (simulateLowFramerate)
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(null, "Framerate returns to normal");
            simulateLowFramerate = false;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(null, "Bad framerate enabled");
            simulateLowFramerate = true;
        }
    }


    public void DebugSpawn()
    {
        DelusionGUI.instance.ActivateDebugSpawn();
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Shows or hides the console overlay only by setting its canvas alpha, and keeps consoleMode
    /// in step.
    /// </summary>
    public void DebugConsole()
    {
        Debug.Log("Toggling console mode.");
        if (consoleMode)
        {
            MonoSingleton<DelusionNote>.Instance.consoleCanvasGroup.alpha = 0f;
            consoleMode = false;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.consoleCanvasGroup.alpha = 1f;
            consoleMode = true;
        }
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Hides the UI for screenshots by setting screenshotCanvas to alpha 0; ResetCheatModes sets it
    /// back to 1 as well.
    /// </summary>
    public void ScreenshotDebugMode()
    {
        Debug.Log("Toggling screenshot mode.");
        if (screenshotMode)
        {
            screenshotCanvas.alpha = 1f;
            screenshotMode = false;
        }
        else
        {
            screenshotCanvas.alpha = 0f;
            screenshotMode = true;
        }
        DebugTestKeysSFX();
    }

    /// <summary>
    /// A single press adds 10 glimmers and 100 coin and writes a console line.
    /// </summary>
    public void DebugGlimmer()
    {
        Debug.Log("Increasing Glimmers through cheat.");
        MonoSingleton<DelusionStats>.Instance.IncreaseGlimmers(10);

        DebugTestKeysSFX();

        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Glimmer cheat.");

        MonoSingleton<DelusionStats>.instance.ChangeCoin(100);
    }


    /// <summary>
    /// Pushes three tasks to stage 10 and then to later stages, triggers the cradle task, and marks
    /// the onPaeguth book as read. The Contains check keeps repeat presses from adding duplicate
    /// entries.
    /// </summary>
    public void GiveQuestCheat()
    {
        DebugTestKeysSFX();

        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("charEmberian", 10);
        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("charEndless", 10);
        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("cwkFrost", 10);

        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("charEmberian", 130);
        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("charEndless", 110);
        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("cwkFrost", 130);

        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("cradle", 10);

        //Give quest item.
        if (!MonoSingleton<DelusionStats>.Instance.characterStats.booksReadList.Contains("onPaeguth")) {
            MonoSingleton<DelusionStats>.Instance.characterStats.booksReadList.Add("onPaeguth");
        }
    }


    /// <summary>
    /// Grants 9999 coin and a fixed list of items through GiveItemCheat, which skips any item the
    /// inventory check reports as held, so a second press adds only the entries missing since the
    /// first.
    /// </summary>
    private void GiveAllItemCheats()
    {
        DebugTestKeysSFX();

        MonoSingleton<DelusionStats>.instance.ChangeCoin(9999);

        // rarityMatters is passed to the inventory check, which lets each ore rarity be listed as
        // its own entry instead of being skipped once any ore is held.
        GiveItemCheat("ore", ItemRarity.Poor, 99, true);
        GiveItemCheat("ore", ItemRarity.Common, 99, true);
        GiveItemCheat("ore", ItemRarity.Fine, 99, true);
        GiveItemCheat("ore", ItemRarity.Clockwork, 20, true);
        GiveItemCheat("ore", ItemRarity.Void, 20, true);
        GiveItemCheat("ore", ItemRarity.Shroomweave, 20, true);

        //ITEMS.
        GiveItemCheat("herbRed", ItemRarity.Poor, 33);
        GiveItemCheat("herbBlue", ItemRarity.Poor, 33);
        GiveItemCheat("herbYellow", ItemRarity.Poor, 33);
        GiveItemCheat("herbShroom", ItemRarity.Poor, 33);
        GiveItemCheat("ammo", ItemRarity.Poor, 999);
        GiveItemCheat("aqua", ItemRarity.Poor, 33, true);
        GiveItemCheat("aqua", ItemRarity.Common, 33, true);
        GiveItemCheat("aqua", ItemRarity.Fine, 33, true);
        GiveItemCheat("beer", ItemRarity.Poor, 33);
        GiveItemCheat("scryshroomTea", ItemRarity.Poor, 33);
        GiveItemCheat("cwkTea", ItemRarity.Poor, 33);
        GiveItemCheat("wine", ItemRarity.Poor, 33);
        GiveItemCheat("potionHealth", ItemRarity.Poor, 33);
        GiveItemCheat("potionMana", ItemRarity.Poor, 33);
        GiveItemCheat("potionStamina", ItemRarity.Poor, 33);
        GiveItemCheat("potionPoison", ItemRarity.Poor, 33);
        GiveItemCheat("potionLuck", ItemRarity.Poor, 33);
        GiveItemCheat("potionElixir", ItemRarity.Poor, 33);
        GiveItemCheat("potionCast", ItemRarity.Poor, 33);
        GiveItemCheat("potionRegen", ItemRarity.Poor, 33);
        GiveItemCheat("potionDef", ItemRarity.Poor, 33);
        GiveItemCheat("compass");
        GiveItemCheat("scope");
        GiveItemCheat("thread", ItemRarity.Poor, 33, true);
        GiveItemCheat("thread", ItemRarity.Common, 33, true);
        GiveItemCheat("writAirship");

        //Spells.
        GiveItemCheat("spellCharm");
        GiveItemCheat("spellSpeed");
        GiveItemCheat("spellHeal");
        GiveItemCheat("spellTime");
        GiveItemCheat("spellSlow");
        GiveItemCheat("spellDispel");
        GiveItemCheat("spellSummon");
        GiveItemCheat("spellFade");
        GiveItemCheat("spellSummonRanged");
        GiveItemCheat("spellSummonCaster");
        GiveItemCheat("spellSummonShield");
        GiveItemCheat("spellBurn");
        GiveItemCheat("spellMissile");
        GiveItemCheat("spellFlechette"); 
        GiveItemCheat("spellPoisonFlech");
        GiveItemCheat("spellShield");


        //Cosmetics.
        GiveItemCheat("speedShoes");
        GiveItemCheat("superPick");
        GiveItemCheat("lockbug");
        GiveItemCheat("portalLocket");
        GiveItemCheat("parryBuckler");
        GiveItemCheat("gemGlove");
        GiveItemCheat("specs");
        GiveItemCheat("familiar");
        GiveItemCheat("vampiricAmulet");
        GiveItemCheat("guildMask");
        GiveItemCheat("perfume");
        GiveItemCheat("summonRing");
        GiveItemCheat("summonAccessory");
        GiveItemCheat("ringRejuvinate");
        GiveItemCheat("ringStaminaPlus");
        GiveItemCheat("ringManaPlus");
        GiveItemCheat("ringHealthPlus");
        GiveItemCheat("ringStimulus");
        GiveItemCheat("ringSpellcraft");
        GiveItemCheat("ringStoneskin");
        GiveItemCheat("ringFeather");
        GiveItemCheat("ringBargain");
        GiveItemCheat("ringPotion");
        GiveItemCheat("ringPoisonResist");
        GiveItemCheat("ringSturdy");
        GiveItemCheat("passport", ItemRarity.Poor, 10);
        GiveItemCheat("gasMask");

        //Throwables.
        GiveItemCheat("throwableKnife", ItemRarity.Poor, 33);
        GiveItemCheat("throwableStar", ItemRarity.Poor, 33);
        GiveItemCheat("visionsA", ItemRarity.Poor, 33);
        GiveItemCheat("loreBoost");
        GiveItemCheat("spectralFinger");
        GiveItemCheat("charmBoost");
        GiveItemCheat("barterBoost");
        GiveItemCheat("agilityBoost");
        GiveItemCheat("spellcastBoost");
        GiveItemCheat("crystalBoost");
        GiveItemCheat("bedBoost");
        GiveItemCheat("ringBloodSyphon");
        GiveItemCheat("ringMindSyphon");
        GiveItemCheat("paeguthParasite");
        GiveItemCheat("unionCharm");
        GiveItemCheat("summonSpider");
        GiveItemCheat("throwableBomb", ItemRarity.Poor, 999, true);

        //Delusions.
        GiveItemCheat("clothesWizard");
        GiveItemCheat("hatWizard");
        GiveItemCheat("accessoryWizardLeft");
        GiveItemCheat("accessoryWizardRight");
        GiveItemCheat("spellUltima");
        GiveItemCheat("clothesEntice");
        GiveItemCheat("ringEntice");
        GiveItemCheat("hypnoticBrooch");
        GiveItemCheat("enticeAmp");
        GiveItemCheat("temporalPickaxe");
        GiveItemCheat("stealthCloak");

        //Weapons
        GiveItemCheat("sword", ItemRarity.Poor, 1, true);
        GiveItemCheat("sword", ItemRarity.Shroomweave, 1, true);
        GiveItemCheat("dagger", ItemRarity.Poor, 1, true);
        GiveItemCheat("dagger", ItemRarity.Shroomweave, 1, true);
        GiveItemCheat("greatsword", ItemRarity.Poor, 1, true);
        GiveItemCheat("greatsword", ItemRarity.Shroomweave, 1, true);
        GiveItemCheat("bow", ItemRarity.Poor, 1, true);
        GiveItemCheat("bow", ItemRarity.Shroomweave, 1, true);
        GiveItemCheat("greatsword", ItemRarity.Clockwork, 1, true);
        GiveItemCheat("dagger", ItemRarity.Void, 1, true);


        //Zones.
        GiveItemCheat("clothesMight");
        GiveItemCheat("hatMight");
        GiveItemCheat("clothesDef");
        GiveItemCheat("hatDef");
        GiveItemCheat("clothesPersona");
        GiveItemCheat("hatPersona");
        GiveItemCheat("clothesWisdom");
        GiveItemCheat("hatWisdom");
        GiveItemCheat("clothesGuile");
        GiveItemCheat("hatGuile");
        GiveItemCheat("clothesEmberian");
        GiveItemCheat("hatEmberian");

        GiveItemCheat("bugSails");
        GiveItemCheat("bugHull");
        GiveItemCheat("bugCabin");
        GiveItemCheat("cwkSails");
        GiveItemCheat("cwkHull");
        GiveItemCheat("cwkCabin");

        //DONE!
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconWeapons", "CHEAT_ITEMS");
    }

    /// <summary>
    /// Creates and stores the item only when CheckItemInInventory reports it absent, so the amount
    /// is never added onto an existing stack. NoNote suppresses the pickup popup for the many items
    /// granted at once.
    /// </summary>
    private void GiveItemCheat(string itemID, ItemRarity rarity = ItemRarity.Poor, int amt = 1, bool rarityMatters = false)
    {
        if (!MonoSingleton<DelusionInventory>.instance.CheckItemInInventory(itemID, rarity, rarityMatters))
        {
            ItemInstance newItem = MonoSingleton<DelusionInventory>.instance.CreateItem(itemID, rarity, amt);
            MonoSingleton<DelusionInventory>.instance.StoreItem(newItem, ItemPopupMode.NoNote); //Debug - no note popup for debug items.
        }
    }

    public void DebugCharCreate()
    {
    }


    /// <summary>
    /// Shows a note, runs the save system's debug save, then plays the confirmation sound.
    /// </summary>
    public void DebugSave()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemTick", "CHEAT_SAVE");
        MonoSingleton<DelusionSave>.Instance.DebugTestSave();
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Dumps every stored fact to the Unity log through the facts store.
    /// </summary>
    public void CheckFactsInLog()
    {
        Debug.Log("Listing all facts in log.");
        MonoSingleton<DelusionSave>.Instance.Facts.CheckAllFactsInDebugLog();
        DebugTestKeysSFX();
    }

    /// <summary>
    /// Writes a single boolean fact so fact reads can be tested against a known value.
    /// </summary>
    public void SetBasicFact()
    {
        Debug.Log("Setting basic fact: (DebugBool, true)");
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("DebugBool", true);
        DebugTestKeysSFX();
    }
    #endregion

    /// STARTING GAME
    #region STARTING GAME
    public void StartGame(string sceneName)
    {
        MonoSingleton<DelusionSettings>.Instance.LoadSettings(); //Just in case, force load settings here as save isn't loaded until the airship later.
        MonoSingleton<DelusionGUI>.Instance.ToggleMenuCanvas(DelusionGUI.MenuState.inactive);
        MonoSingleton<DelusionSceneControl>.Instance.FadeAndLoadScene(sceneName);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.gameStart);
        // When debugMode is set, the additive debug scene is requested right after the main scene
        // load.
        if (debugMode) {
            MonoSingleton<DelusionSceneControl>.Instance.LoadAdditiveScene(MonoSingleton<DelusionSceneControl>.Instance.additiveDebugScene); //Loading additive debug Scene.
        }
        MonoSingleton<DelusionGUI>.Instance.ToggleScopeScreen(false);

        waitingForGameToStart = true; //Because we can't run all this code until the save has finished loading.
        // Saving stays off until DelayedDataRefresh has rebuilt task data after the save loads;
        // ReturnSavingDisabled exposes this flag to other code.
        savingDisabled = true;
    }


    public void StartGame_AfterLoad()
    {
        if (!waitingForGameToStart) return; //If this is still false, it's because the new game code hasn triggered the save load, so we need to wait until that happens.
        Debug.LogWarning("START GAME FUNCTIONS!");
        // Cleared before the refresh, so repeat calls after one load do nothing until StartGame
        // runs again.
        waitingForGameToStart = false;

        DelayedDataRefresh();
    }

    /// <summary>
    /// Re-adds task-complete facts, then rebuilds tasks from saved data; saving is re-enabled only
    /// after both steps have run.
    /// </summary>
    private void DelayedDataRefresh() {
        MonoSingleton<DelusionTasks>.Instance.AddTaskCompleteFacts(); //Double check story is right.
        MonoSingleton<DelusionTasks>.Instance.RefreshTasksFromDataCore();
        savingDisabled = false;
    }

    public bool ReturnSavingDisabled() => savingDisabled;



    #endregion

    ///DELUSION SAVE
    #region DelusionSave
    //Prepares scripts for a new character.
    public void NewGameStarted() {
        OnNewGame?.Invoke();
    }


    #endregion




    ///PLAYER
    #region PLAYER
    //Disable and Enables for the checkpoint triggers.
    public void DisablePlayerDamageTrig() {
        // When DreadPlayer is in the scene, GetPlayer fills playerMove as a side effect; without
        // it, playerMove stays null.
        if (player == null || playerMove == null)
        {
            player = GetPlayer(false);
        }
        playerMove.TogglePlayerDamageTrig(false);
    }
    /// <summary>
    /// Same lookup as DisablePlayerDamageTrig, turning the trigger back on.
    /// </summary>
    public void EnablePlayerDamageTrig() {
        if (player == null || playerMove == null)
        {
            player = GetPlayer(false);
        }
        playerMove.TogglePlayerDamageTrig(true);
    }

    /// <summary>
    /// Teleports the player across two frames. This call notifies regions, detaches the player from
    /// any parent so the target is applied in world space, stops movement and look, and disables
    /// the CharacterController. DelayedRespawn then moves the player, because an enabled
    /// CharacterController can overwrite a directly set transform position.
    /// </summary>
    public void RepositionPlayer(Transform newPos)
    {
        // GetPlayer(false) fills cc, playerMove and playerLook, and GetPlayer(true) refreshes the
        // camera cache.
        if (player == null || cc == null) player = GetPlayer(false);
        if (playerCamera == null) playerCameraObj = GetPlayer(true);

        MonoSingleton<DelusionRegions>.Instance.OnTeleport();

        //Take the player out of parents just in asse.
        player.transform.parent = null;

        //Stop player movement and the camera.
        playerMove.NullifyPlayerMovement();
        playerLook.ResetLook();
        cc.enabled = false;

        //Start a frame after so the player can respawn away from holders.
        StartCoroutine(DelayedRespawn(newPos));
    }


    /// <summary>
    /// Runs one frame after RepositionPlayer and re-enables the damage trigger and the
    /// CharacterController only after the new position and rotation are set.
    /// </summary>
    private IEnumerator DelayedRespawn(Transform newPos)
    {
        yield return null;

        player.transform.position = newPos.position;
        player.transform.rotation = newPos.rotation;

        playerMove.TogglePlayerDamageTrig(true);
        cc.enabled = true;

        yield break;
    }


    /// <summary>
    /// The log shows the old value because the message is built before the assignment; listeners
    /// run after the stat holds the new state.
    /// </summary>
    public void ChangeWorldState(CharWorldState newState) {
        MonoSingleton<DelusionNote>.Instance.DebugAndConsole("CHANGING [WORLD STATE] FROM: " + MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState + " TO: " + newState);
        MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState = newState;
        OnWorldStateChange?.Invoke();
    }

    /// <summary>
    /// Replaces the whole stats object, then passes its own world state through ChangeWorldState so
    /// OnWorldStateChange listeners update. In that log the old and new values match, since the
    /// stats were already swapped.
    /// </summary>
    public void SetPlayTestStats(CharacterStats stats) {
        //Stats data
        Debug.Log("set play test stats now muy lord");
        MonoSingleton<DelusionStats>.Instance.characterStats = stats;
        ChangeWorldState(stats.charWorldState);
        MonoSingleton<DelusionStats>.Instance.RefreshStats();
    }

    /// <summary>
    /// Reads straight from the current stats, so it reflects SetPlayTestStats and ChangeWorldState
    /// immediately.
    /// </summary>
    public CharWorldState GetWorldState() => MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState;


    //Player finds and returns object.
    public GameObject GetPlayer(bool getCamera = false) {
        // A cached camera or player is returned straight away. The player is only returned from
        // the cache when its components have been cached as well.
        if (getCamera && playerCamera != null) return playerCamera.gameObject;
        else if (!getCamera && player != null && playerMove != null && cc != null) return player;

        // Past the cache check, the Camera component is recached whenever PlayerCamera exists,
        // even when the player is the object requested.
        if (GameObject.Find("PlayerCamera") != null) {
            playerCamera = GameObject.Find("PlayerCamera").GetComponent<Camera>();
        }

        //if not found, return player.
        if (GameObject.Find("DreadPlayer") != null) {
            // Each cached field is filled only when it is null, so existing references are kept.
            // playerLook is read from the camera object, which must exist whenever DreadPlayer
            // does.
            if (playerCameraObj == null) playerCameraObj = GameObject.Find("PlayerCamera");
            if (player == null) player = GameObject.Find("DreadPlayer");

            if (cc == null) { cc = player.GetComponent<CharacterController>(); }
            if (playerMove == null) { playerMove = player.GetComponent<PlayerMove>(); }
            if (playerLook == null) { playerLook = playerCameraObj.GetComponent<PlayerLook>(); }
        }

        // The return value comes from a fresh Find, so a missing object gives null even when the
        // caches still hold earlier references.
        if (!getCamera) {
            return GameObject.Find("DreadPlayer");
        }
        else {
            return GameObject.Find("PlayerCamera");
        }

    }

    #region PLAYER LOOK
    //Forced look towards a transform.
    public void PlayerForcedLook(Transform lookAt) {
        // Refreshes the camera object first and does nothing if no camera is found. The state
        // moves to FORCED_LOOK only from RUNNING, so a forced look during a panel or cinematic
        // keeps that state.
        playerCameraObj = GetPlayer(true);
        if (playerCameraObj == null) return;

        playerCameraObj.GetComponent<PlayerLook>().EnterForcedLook(lookAt);
        if (currentGameState == GameState.RUNNING) UpdateState(GameState.FORCED_LOOK);
    }

    /// <summary>
    /// The look is exited through the cached playerLook, so nothing is undone when GetPlayer has
    /// never filled it. The state returns to RUNNING only if it is still FORCED_LOOK.
    /// </summary>
    public void CancelPlayerForcedLook() {
        if (playerCameraObj == null) {
            if (GetPlayer(true) == null) {
                return;
            }
            else {
                playerCameraObj = GetPlayer(true);
            }
        }

        if (playerLook != null) {
            playerLook.ExitForcedLook();
            if (currentGameState == GameState.FORCED_LOOK) UpdateState(GameState.RUNNING);
        }
    }

    #endregion
    #endregion

    #region INVENTORY & EQUIPMENT
    /// <summary>
    /// Refreshes equipment first, then inventory, and logs a warning when both are done.
    /// </summary>
    public void RefreshPlayer()
    {
        MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();
        MonoSingleton<DelusionInventory>.Instance.RefreshInventory();
        Debug.LogWarning("Player Data Refreshed");
    }
    #endregion

    #region FUNCTIONS
    #region CINEMATIC

    //Cinematic Mode.
    public void EnableWorldCinematics(bool cinemaIsActive, bool gameSpeedFull, bool blocksRegionLoading) {
        // Found directly rather than through GetPlayer, so the component caches are not filled
        // here.
        if (player == null) player = GameObject.Find("DreadPlayer");


        //Toggle Player first.
        if (cinemaIsActive && blocksRegionLoading) {
            MonoSingleton<RegionSceneManager>.Instance.AllowLoadingRegions(false);
        }
        else {
            MonoSingleton<RegionSceneManager>.Instance.AllowLoadingRegions(true);
        }

        // The player object is deactivated for the whole cinematic and reactivated when it ends.
        player.SetActive(!cinemaIsActive);

        // Ending always returns to RUNNING, whatever state came before the cinematic. CINEMATIC
        // runs at gameSpeedWhenPaused (0 by default), while CINEMATIC_FULLSPEED keeps 1.
        if (cinemaIsActive == false) {
            UpdateState(GameState.RUNNING);
            screenshotCanvas.alpha = 1f;
        }
        else if (gameSpeedFull) {
            UpdateState(GameState.CINEMATIC_FULLSPEED);
            screenshotCanvas.alpha = 0f;
        }
        else {
            UpdateState(GameState.CINEMATIC);
            screenshotCanvas.alpha = 0f;
        }


    }
    #endregion

    #region CAMERA
    //Camera.
    //Change FOV.
    public void ChangeCameraFOV()
    {
        // Called on every settings change; it re-applies the default FOV unless the scope is in
        // use, so a settings change does not undo a scope zoom.
        if (playerCameraObj == null)
        {
            playerCameraObj = GetPlayer(true);
        }

        if (MonoSingleton<DelusionPlayerActions>.Instance.equipmentItemUsed == DelusionPlayerActions.EquipmentItemUsed.scope) {
            return;
        }

        SetPlayerFOV(MonoSingleton<DelusionSettings>.Instance.settings.defaultFieldOfView);
    }

    /// <summary>
    /// The zoom divides the current FOV: at 90, a multiplier of 3 targets 30, and a multiplier of
    /// 10 is clamped to 6 for a target of 15. Because it starts from the current value, a second
    /// zoom stacks on the first. Over-time zoom hands the target to Update, while instant zoom also
    /// applies scope fog and goes through the 5 to 150 clamp in SetPlayerFOV.
    /// </summary>
    public void PlayerCameraZoom(float multiplier, bool returnToDefault = false, bool overTime = true)
    {
        if (playerCameraObj == null || playerCamera == null) playerCameraObj = GetPlayer(true);
        if (returnToDefault) {
            ReturnFOVToDefault();
            return;
        }

        MonoSingleton<DelusionSettings>.Instance.RefreshSettings();
        multiplier = Mathf.Clamp(multiplier, 1f, 6f);
        // Reads playerCamera, which only GetPlayer fills; the lookup above runs when either camera
        // reference is missing.
        var zoomTgt = playerCamera.fieldOfView / multiplier;

        if (overTime) {
            zoomOverTimeTgt = zoomTgt;
            // The velocity is reset so each new zoom starts from rest.
            zoomVel = 0f;
            zoomOverTime = true;
            return;
        }
        else {
            MonoSingleton<DelusionDayNight>.instance.ScopeFog();
            SetPlayerFOV(zoomTgt);
        }
    }

    /// <summary>
    /// Stops any smooth zoom first so Update cannot pull the FOV away from the default again, then
    /// ends the scope fog.
    /// </summary>
    public void ReturnFOVToDefault() {
        zoomOverTime = false;
        MonoSingleton<DelusionDayNight>.instance.ScopeFog_End();
        SetPlayerFOV(MonoSingleton<DelusionSettings>.Instance.settings.defaultFieldOfView);
    }

    /// <summary>
    /// Clamps to 5..150, so 200 becomes 150 and 2 becomes 5. The same FOV is then applied to both
    /// the player camera and the far scenery camera, keeping the two in step.
    /// </summary>
    public void SetPlayerFOV(float fov)
    {
        fov = Mathf.Clamp(fov, 5f, 150f);

        if (playerCameraObj == null) playerCameraObj = GetPlayer(true);

        if (playerCamera != null) {
            playerCamera.fieldOfView = fov;
        }

        ReturnSceneryCamera();
        if (sceneryCamera != null) {
            sceneryCamera.fieldOfView = fov;
        }
    }

    /// <summary>
    /// Searches the scene path on every call; when the object is missing, the previously cached
    /// camera is returned.
    /// </summary>
    public Camera ReturnSceneryCamera()
    {
        sceneryCameraObj = GameObject.Find("/Far_Landscape/SceneryCamera");
        if (sceneryCameraObj != null) {
            sceneryCamera = sceneryCameraObj.GetComponent<Camera>();
        }

        return sceneryCamera;
    }
    #endregion

    #region GAME STATE MANAGER
    /// <summary>
    /// The previous state is stored before the switch so the event gets both values. Each listed
    /// state sets a fixed time scale. SCENE_SWITCH and FORCED_LOOK have no case and keep whatever
    /// scale was active; for example, SCENE_SWITCH entered from PAUSED stays at
    /// gameSpeedWhenPaused.
    /// </summary>
    public void UpdateState(GameState state)
    {
        GameState previousGameState = currentGameState;
        currentGameState = state;
        switch (currentGameState)
        {
            case GameState.PREGAME:
                Time.timeScale = 1f;
                break;
            case GameState.RUNNING:
                Time.timeScale = 1f;
                break;
            case GameState.ROLL:
                Time.timeScale = 1f;
                break;
            case GameState.REST:
                Time.timeScale = gameSpeedCharPanels;
                break;
            case GameState.PLAYER_DISABLED:
                Time.timeScale = 1f;
                break;
            case GameState.CHARPANELS:
                Time.timeScale = gameSpeedCharPanels;
                break;
            case GameState.SPEECH:
                Time.timeScale = gameSpeedCharPanels;
                break;
            case GameState.BOOK:
                Time.timeScale = gameSpeedCharPanels;
                break;
            case GameState.PAUSED:
                Time.timeScale = gameSpeedWhenPaused;
                break;
            case GameState.CINEMATIC:
                Time.timeScale = gameSpeedWhenPaused;
                break;
            case GameState.CINEMATIC_FULLSPEED:
                Time.timeScale = 1f;
                break;
        }

        OnGameStateChanged?.Invoke(currentGameState, previousGameState);
    }

    #endregion
    #endregion



    /// <summary>
    /// Returns the saved hard-mode flag, or false before DelusionStats exists. Only a true value is
    /// copied into the hardMode field here.
    /// </summary>
    public bool CheckHardMode()
    {
        //If the game data hasn't been loaded yet, check nothing.
        if (MonoSingleton<DelusionStats>.Instance == null)
            return false;

        //Check and set static 'hardMode' to match when queried - may or may not affect the 'MODE' added onto the end of prices etc.
        //NOTE THIS IS SO HARDMODE IS ONLY SWITCHED OFF AFTER THE GAME STARTS - THE CHARACTER CREATION PROCESS IS DONE WITH A CONFIRM BOX INSTEAD.
        bool hm = MonoSingleton<DelusionStats>.Instance.characterStats.charHardMode;
        if (hm) hardMode = hm;
        return hm;
    }

    /// <summary>
    /// Writes only the saved stat; the hardMode field picks it up on the next CheckHardMode call
    /// when the stat is true.
    /// </summary>
    public void SetHardMode(DifficultyMode difficulty)
    {
        Debug.Log($"setting difficulty to {difficulty}");
        MonoSingleton<DelusionStats>.Instance.characterStats.charHardMode = difficulty == DifficultyMode.HardMode;
    }



    #region ACHIEVEMENTS

    #region STEAMWORKS ACHIEVEMENTS - https://partner.steamgames.com/doc/features/achievements
    //Check
    public void CheckSteamAchievement(string achievementId)
    {
        // Only logs the achievement's current unlocked state and changes nothing.
        Steamworks.Data.Achievement achievement = new Steamworks.Data.Achievement(achievementId);
        MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[ACHIEVEMENT]: " + achievementId + " CheckStatus: " + achievement.State.ToString());
    }

    //Trigger an achievement.
    public bool TriggerSteamAchievement(string achievementId)
    {
        // Returns true only when this call unlocks the achievement. An achievement that is already
        // unlocked, or a caught NullReferenceException, gives false; other exceptions reach the
        // caller.
        try
        {
            Steamworks.Data.Achievement achievement = new Steamworks.Data.Achievement(achievementId);

            if (!achievement.State)
            {
                achievement.Trigger(true);
                MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[ACHIEVEMENT]: " + achievementId + " UNLOCKED: " + achievement.State.ToString());
                return true;
            }

            return false;
        }
        catch (NullReferenceException e)
        {
            Debug.LogError(e);
            return false;
        }
    }

    //Clear an achievement.
    public void ClearSteamAchievements()
    {
        // Resets all of this user's stats, including achievements, stores the reset, then requests
        // fresh stats so the local copy matches.
        SteamUserStats.ResetAll(true);
        SteamUserStats.StoreStats();
        SteamUserStats.RequestCurrentStats();
    }
    #endregion

    #region SPECIFIC SITUATION ACHIEVEMENTS
    //Items found - store check.
    public void CheckItemIsAchievement(ItemInstance itemToCheck)
    {
        // Each deed ID maps to one achievement and other items do nothing. Achievements already
        // unlocked make TriggerSteamAchievement return false, so repeat pickups change nothing.
        if (itemToCheck.item.itemID == "deedManor")
            TriggerSteamAchievement("44_THORNWOOD");
        if (itemToCheck.item.itemID == "deedSepulchre")
            TriggerSteamAchievement("45_HOUSE_SEP");
        if (itemToCheck.item.itemID == "deedFerropolis")
            TriggerSteamAchievement("46_HOUSE_FER");
        if (itemToCheck.item.itemID == "deedAirship")
            TriggerSteamAchievement("08_MQ_AIRSHIP");
    }

    /// <summary>
    /// The conditions are checked independently, so one item can trigger several achievements: a
    /// Fine hat gives 42_CLOTHES_2 and 42_CLOTHES_1, and a Clockwork weapon gives 41_WEAPON_1 and
    /// 41_WEAPON_2. The paired facts are set on every call, whether or not Steam unlocked anything.
    /// </summary>
    public void CheckUpgradeIsAchievement(ItemInstance itemToCheck) {
        //General Gear is achievable.
        if (itemToCheck.item.subItemCategory == SubItemCategory.Body || itemToCheck.item.subItemCategory == SubItemCategory.Head) {
            if (itemToCheck.rarity == ItemRarity.Fine) {
                TriggerSteamAchievement_AndFact("42_CLOTHES_2", "UpgradedClothingMax");
            }
            if (itemToCheck.rarity != ItemRarity.Poor) {
                TriggerSteamAchievement_AndFact("42_CLOTHES_1", "UpgradedAnyClothing");
            }

            if (itemToCheck.item.itemID == "clothesEmberian" || itemToCheck.item.itemID == "hatEmberian") {
                TriggerSteamAchievement_AndFact("43_EMB_ARMOUR", "UpgradedEmberianArmour");
            }
        }

        if (itemToCheck.item.subItemCategory == SubItemCategory.Weapon) {

            if (itemToCheck.rarity != ItemRarity.Poor) {
                TriggerSteamAchievement_AndFact("41_WEAPON_1", "UpgradedAnyWeapon");
            }
            if (itemToCheck.rarity == ItemRarity.Clockwork || itemToCheck.rarity == ItemRarity.Void || itemToCheck.rarity == ItemRarity.Shroomweave) {
                TriggerSteamAchievement_AndFact("41_WEAPON_2", "UpgradedWeaponMax");
            }
        }
    }


    //Trigger once in a life only.
    public void TriggerSteamAchievement_OnceOnly(string achieveID, string correspondingFact)
    {
        // The fact is set only when the achievement is newly unlocked by this call, so if Steam
        // already shows it unlocked, the fact stays false and later calls try again. Two
        // achievements that share one fact, as the angel endings do, block each other once either
        // has set it.
        if (TriggerSteamAchievement_IfFact(achieveID, correspondingFact, false)) {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(correspondingFact, true);
        }
    }

    //Trigger then add a fact.
    public void TriggerSteamAchievement_AndFact(string achieveID, string correspondingFact) {
        // Unlike the once-only variant, the fact is set even when Steam reports the achievement as
        // already unlocked.
        TriggerSteamAchievement(achieveID);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(correspondingFact, true);
    }

    //Trigger if fact is the correct value - true or false.
    public bool TriggerSteamAchievement_IfFact(string achieveID, string factToCheck, bool factValueNeeded)
    {
        bool factCheck = false;
        // GetFact overwrites factCheck through its out parameter before the comparison.
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factToCheck, out factCheck);

        if (factCheck == factValueNeeded) {
            if (TriggerSteamAchievement(achieveID)) return true; //Trigger the achievement and return true.
            else return false; //Fact is correct value, but the achievement has already been completed(?)
        }
        else return false; //No trigger, fact is of opposite correct value.
    }
    #endregion

    #region SYSTEM - THIS ADDS CHECKS FOR PLAYER ACTIONS VIA A UNITY EVENT
    //This exists because Unity Events don't like it when you use two words in an enum field as it adds a gap.
    public void TriggerAchievement(string achieveID)
    {
        // String IDs coming from Unity Events are mapped here, and unknown IDs only log an error.
        // Either angel ending also tries the hard-mode achievement when the save is in hard mode.
        switch (achieveID)
        {
            case "NeverUsedDeathGod":
                TriggerSteamAchievement_AndFact("80_IRONMAN", "NeverUsedDeathGod");
                break;
            case "AngelAchievement_Merged":
                TriggerSteamAchievement_OnceOnly("12_MQ_ANGEL_JOIN", "AngelEnd_Achievement");
                if (MonoSingleton<DelusionStats>.instance.characterStats.charHardMode == true)
                    AchieveHardMode();
                break;
            case "AngelAchievement_Banished":
                TriggerSteamAchievement_OnceOnly("13_MQ_ANGEL_BANISH", "AngelEnd_Achievement");
                if (MonoSingleton<DelusionStats>.instance.characterStats.charHardMode == true)
                    AchieveHardMode();
                break;
            default:
                Debug.LogError("[ACHIEVEMENT] - Not Found");
                break;
        }
    }

    //Harder difficulty for all the quests - this is only run if you complete the relevant quest.
    public void AchieveHardMode() {
        // Guarded by its own fact, so within one save this path unlocks it at most once.
        TriggerSteamAchievement_OnceOnly("81_HARDMODE", "HardMode_Achievement");
    }

    #endregion

    #endregion


    #region OTHER
    /// <summary>
    /// Uses unscaled time, so the zoom keeps moving while Time.timeScale is 0 or 0.2. It uses a 3
    /// second smooth time and changes only the player camera.
    /// </summary>
    private void UpdateFOVZoomOverTime() {
        playerCamera.fieldOfView = Mathf.SmoothDamp(playerCamera.fieldOfView, zoomOverTimeTgt, ref zoomVel, 3f, 999f, Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Hides the UI, starts the demo's closing cinematic, and returns to the title after 8 real
    /// seconds.
    /// </summary>
    public void DemoComplete() {
        screenshotCanvas.alpha = 0f;
        MonoSingleton<DelusionCinematics>.Instance.StartDemoCTA();
        StartCoroutine(DemoCompleteTimer());
    }

    private IEnumerator DemoCompleteTimer(){
        // A realtime wait, so a zero time scale during the ending cannot stall it. ReturnToTitle
        // calls GameReset, whose StopAllCoroutines also ends this coroutine, which has nothing
        // left to do by then.
        yield return new WaitForSecondsRealtime(8f);
        ReturnToTitle();
        yield break;
    }

    #endregion

    #region TOGGLING OBJECT ARRAYS
    /// <summary>
    /// Null or empty arrays are ignored and null entries are skipped, so partly filled inspector
    /// arrays can be passed as they are.
    /// </summary>
    public void ToggleObjectArray(GameObject[] array, bool toggle) {
        if (array == null) {
            return;
        }
        if (array.Length < 1) {
            return;
        }

        foreach (GameObject obj in array) {
            if (obj != null)
                obj.SetActive(toggle);
        }
    }
    #endregion



}

using System;
using System.IO;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Delusion.Example.Ui;

public class OptionsCheatsTests : HostTest
{
    static void Type(string keys)
    {
        foreach (char c in keys) InputHost.TypeKey(c.ToString());
        GameHost.Step(keys.Length * 2 + 2);
    }

    static bool Shows(string text) => GameHost.Screen().Any(l => l.Contains(text));

    // (Boot ->) title -> new game -> through character creation, back to RUNNING in the main play scene.
    void Play(bool boot = true, string slot = "SlotOne", string difficulty = "NormalMode")
    {
        if (boot) Assert.True(Host.Boot());
        Assert.True(Host.NewGame(slot, difficulty));
        CreateCharacter();
    }

    // A resolution entry of the list, clicked by its label (the entries are copies of one prefab).
    static void ClickResolution(string label)
    {
        var entry = UnityEngine.Object.FindObjectsOfType<ButtonResolution>().First(b => b.textField.text == label && b.resButtonType == ButtonResolution.ResolutionButtonType.ResolutionSelector);
        UnityEngine.EventSystems.ExecuteEvents.Execute(entry.gameObject, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        GameHost.Step();
    }

    // Options: widgets change the settings, which apply (mixer, language, look, FOV in game) and are stored; a chosen
    // resolution is kept, a second one reverted; the next start restores them all.
    [Fact]
    public void OptionsAppliedPersistedAndRestored()
    {
        Assert.True(Host.Boot());
        Assert.True(GameHost.Click("OptionsButton"));
        var settings = MonoSingleton<DelusionSettings>.Instance;
        settings.lookSensitivitySlider.value = 3f;
        settings.musicVolumeSlider.value = 0.1f;
        Assert.True(GameHost.Click("InvertY"));
        Assert.True(GameHost.Click("LanguageButton"));
        Assert.True(Shows("OptionsScreen/Back/Text: ~BACK"));
        Assert.True(Host.Mixer.GetFloat("musicVolume", out float db) && Math.Abs(db + 20f) < 0.01f);

        Assert.True(GameHost.Click("ResolutionButton"));
        ClickResolution("1600 x 900");
        Assert.True(Shows("Keep this resolution?"));
        Assert.True(GameHost.Click("Accept"));
        ClickResolution("1280 x 720");
        Assert.Equal(1280, Screen.width);
        Assert.True(GameHost.Click("Cancel"));
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
        GameHost.Press("UI/Cancel");
        Assert.True(MonoSingleton<DelusionMenu>.Instance.optionsRoot.activeInHierarchy);
        GameHost.Press("UI/Cancel");
        Assert.True(Host.AtTitle);

        Play(false);
        Transform cam = Host.PlayerCamera.transform, body = Host.Player.transform;
        GameHost.Look(1f, 1f);
        float yaw = body.eulerAngles.y, pitch = cam.localEulerAngles.x;
        GameHost.Step(10);
        Assert.Equal(10 * 3f * Time.fixedDeltaTime, body.eulerAngles.y - yaw, 3);
        Assert.Equal(10 * 3f * Time.fixedDeltaTime * 1.2f, cam.localEulerAngles.x - pitch, 3);
        GameHost.Look(0f, 0f);
        GameHost.Press("Menu");
        Assert.True(GameHost.Click("OptionsButton"));
        settings.fieldOfViewSlider.value = 90f;
        Assert.Equal(90f, Camera.main.fieldOfView);

        Assert.True(Host.Boot());
        Assert.True(Shows("PlayButton/Text: ~PLAY"));
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
        Assert.True(GameHost.Click("OptionsButton"));
        settings = MonoSingleton<DelusionSettings>.Instance;
        Assert.Equal((90f, 3f, true), (settings.fieldOfViewSlider.value, settings.lookSensitivitySlider.value, settings.invertYToggle.isOn));
        GameHost.Wait(2.5f);
        Assert.True(Host.Mixer.GetFloat("musicVolume", out db) && Math.Abs(db + 20f) < 0.01f);
    }

    // A usable box in front of the player's start, so the HUD's use icon shows the interact key's label.
    void UsableInFront()
    {
        Host.Extend[GameHost.MainScene] = s =>
        {
            var box = Go("Lever");
            box.tag = "RayTrig";
            box.transform.position = new Vector3(0f, 1.7f, 1.5f);
            box.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        };
    }

    // Controls: a rebinding stored in an earlier session shows on the interact label, which follows the last device;
    // the controls screen pages its binding panels; reset clears the overrides, also for the next start.
    [Fact]
    public void ControlsPagesLabelsAndReset()
    {
        UsableInFront();
        Assert.True(Host.Boot());
        var input = MonoSingleton<DelusionInput>.Instance;
        input.controls.FindAction("Player/Interact").ApplyBindingOverride(0, "<Keyboard>/y");
        input.StoreControlOverrides();

        Play();
        Assert.True(Shows("UseIcon/Key: Y"));
        InputHost.UseGamepad(true);
        GameHost.Press("AnyGamepadButton");
        Assert.True(Shows("UseIcon/Key: X"));
        InputHost.UseGamepad(false);
        Type("k");
        GameHost.Wait(1.5f);
        Assert.True(Shows("UseIcon/Key: Y"));

        GameHost.Press("Menu");
        GameHost.Press("UI/PageRight");
        Assert.True(MonoSingleton<DelusionMenu>.Instance.pauseScreen.activeInHierarchy);
        Assert.True(GameHost.Click("ControlsButton"));
        var menu = MonoSingleton<DelusionMenu>.Instance;
        Assert.True(menu.movementBindingPanel.activeInHierarchy);
        GameHost.Press("UI/PageRight");
        Assert.True(menu.actionsBindingPanel.activeInHierarchy);
        GameHost.Press("UI/PageLeft");
        GameHost.Press("UI/PageLeft");
        Assert.True(menu.airshipBindingPanel_2.activeInHierarchy && !menu.movementBindingPanel.activeInHierarchy);
        Assert.True(GameHost.Click("ResetControlsButton"));
        Assert.True(Shows("Reset all controls to their defaults?"));
        Assert.True(GameHost.Click("Accept"));
        GameHost.Press("Menu");
        Assert.True(Shows("UseIcon/Key: E"));

        Play(true, "SlotTwo");
        Assert.True(Shows("UseIcon/Key: E"));
    }

    // The debug spawn panel's buttons (PointZero..PointTwo) with their labels, and two debug points in the main scene.
    void DebugSpawnContent()
    {
        Host.Extend[GameHost.BootScene] = s =>
        {
            var panel = Host.Managers.Find(g => g.name == "DelusionCharPanels").GetComponent<DelusionCharPanels>().debugSpawnPanel;
            UnityEngine.Events.UnityAction[] points = { panel.PointZero, panel.PointOne, panel.PointTwo };
            panel.spawnButtonText = new UnityEngine.UI.Text[3];
            for (int i = 0; i < 3; i++) panel.spawnButtonText[i] = Button("SpawnPoint" + i, panel.transform, points[i]).GetComponentInChildren<UnityEngine.UI.Text>(true);
        };
        Host.Extend[GameHost.MainScene] = s =>
        {
            foreach ((string name, float x) in new[] { ("Debug Gate", -20f), ("Debug Tower", 30f) })
            {
                var p = Go(name).AddComponent<DeathRespawnPoint>();
                p.transform.position = new Vector3(x, 1f, 5f);
                p.spawnPointName = name;
                p.spawnPointTransform = p.transform;
                Host.SpawnPoints.debugRespawnPoints.Add(p);
            }
        };
    }

    // In game: a wrong code and a debug key without cheat mode do nothing; L,H,P,4,2 turns cheat mode on; then each
    // debug key: god mode, no gravity, screenshot mode, +glimmers and coin, all items (twice: owned ones skipped),
    // quest cheat, facts to the log, debug save, console, debug spawn (a point past the list ignored), pass time.
    [Fact]
    public void CheatSequenceThenDebugKeys()
    {
        DebugSpawnContent();
        Play();
        var manager = MonoSingleton<DelusionManager>.Instance;
        var stats = MonoSingleton<DelusionStats>.Instance.characterStats;
        var inventory = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList;
        Type("lhx42");
        GameHost.Press("Debug/Debug4");
        Assert.False(manager.debugCheatMode || manager.godMode);
        Type("lhp42");
        Assert.True(manager.debugCheatMode);
        Assert.True(Shows("Cheat mode on."));

        GameHost.Press("Debug/Debug4");
        GameHost.Press("Debug/Debug8");
        GameHost.Press("Debug/Debug1");
        Assert.True(manager.godMode && manager.noGravityCheat);
        Assert.Equal(0f, manager.screenshotCanvas.alpha);
        int coin = stats.coin, glimmers = stats.totalGlimmersGained;
        GameHost.Press("Debug/Debug7");
        Assert.Equal((coin + 100, glimmers + 10), (stats.coin, stats.totalGlimmersGained));
        GameHost.Press("Debug/Debug9");
        int count = inventory.Count, amounts = inventory.Sum(i => i.amount);
        GameHost.Press("Debug/Debug9");
        Assert.True(count > 100 && inventory.Exists(i => i.item.itemID == "spellUltima"));
        Assert.Equal((count, amounts), (inventory.Count, inventory.Sum(i => i.amount)));

        GameHost.Press("Debug/Debug6");
        Assert.Equal(130, MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("charEmberian").activeStage.stageID);
        Assert.Contains("onPaeguth", stats.booksReadList);
        var log = new System.Collections.Generic.List<string>();
        Application.LogCallback keep = (text, trace, type) => log.Add(text);
        Application.logMessageReceived += keep;
        GameHost.Press("Debug/Debug10");
        Application.logMessageReceived -= keep;
        Assert.Contains(log, l => l.StartsWith("m_boolFacts contains "));
        Assert.Contains("spellUltima (int) is: 1", log);
        string save = Path.Combine(DataPath, "DreadDelusionSaveSlot1.hell");
        File.Delete(save);
        GameHost.Press("Debug/DebugSave");
        Assert.True(File.Exists(save));
        Assert.False(Shows("Console/ConsoleText:"));
        GameHost.Press("DebugPublic");
        Assert.True(Shows("Console/ConsoleText:") && Shows("Saving game."));

        GameHost.Press("Debug/Debug5");
        Assert.True(Shows("SpawnPoint1/Text: Debug Tower"));
        Assert.True(GameHost.Click("SpawnPoint2"));
        Assert.Equal(DelusionGUI.GamePanelState.debugSpawn, MonoSingleton<DelusionGUI>.Instance.gamePanelState);
        Assert.True(GameHost.Click("SpawnPoint1"));
        GameHost.Step(3);
        Assert.Equal(new Vector3(30f, 1f, 5f), Host.Player.transform.position);
        Assert.True(Host.InGame);
        GameHost.Press("Debug/Debug3");
        Assert.Equal(DelusionManager.GameState.REST, GameHost.State);
    }

    // The title's debug slot button and alternative start mark, each switched by EnableObjectIfDebug as the title
    // screen is redrawn.
    void TitleDebugObjects()
    {
        Host.Extend[GameHost.BootScene] = s =>
        {
            var menu = Host.Managers.Find(g => g.name == "DelusionMenu").GetComponent<DelusionMenu>();
            var save = Host.Managers.Find(g => g.name == "DelusionSave").GetComponent<DelusionSave>();
            var debug = Go("DebugOptions", menu.titleScreen.transform).AddComponent<EnableObjectIfDebug>();
            debug.debugObjects = new[] { Button("DebugSlotOne", debug.transform, save.DebugSlotOne, null, false).gameObject };
            var alt = Go("AltStartOptions", menu.titleScreen.transform).AddComponent<EnableObjectIfDebug>();
            alt.debugModeToCheck = EnableObjectIfDebug.DebugMode.AlternateStart;
            alt.debugObjects = new[] { Label("AltStartMark", alt.transform, null, "ALTERNATIVE START").gameObject };
        };
    }

    // At the title: the cheat code and a wrong debug code do nothing; D,E,B,U,G,M turns debug mode on (its slot button
    // shows and starts the debug scene with the additive debug scene); A,L,T,S turns the alternative start on.
    [Fact]
    public void TitleDebugAndAltStartSequences()
    {
        TitleDebugObjects();
        Assert.True(Host.Boot());
        var manager = MonoSingleton<DelusionManager>.Instance;
        Assert.False(Shows("ALTERNATIVE START") || GameHost.FindClickable("DebugSlotOne") != null);
        Type("lhp42debxgm");
        Assert.False(manager.debugCheatMode || manager.debugMode);
        Type("debugm");
        Assert.True(manager.debugMode && Shows("Debug mode on.") && GameHost.FindClickable("DebugSlotOne") != null);
        GameHost.Wait(4.5f);
        Type("alts");
        Assert.True(manager.altStart && Shows("ALTERNATIVE START") && Shows("Alternative start off."));
        Assert.True(GameHost.Click("DebugSlotOne"));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GameHost.DebugScene, 30f));
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName(GameHost.AdditiveDebugScene).isLoaded);
    }

    // A demo build: the manager's demo flag, the two demo level buttons on the demo load screen, and the main
    // scene's DemoManager (a 5 s timer) switching a demo-only sign on and the full game's gate off.
    void DemoBuild()
    {
        Host.Extend[GameHost.BootScene] = s =>
        {
            Host.Managers.Find(g => g.name == "DelusionManager").GetComponent<DelusionManager>().demoMode = true;
            var menu = Host.Managers.Find(g => g.name == "DelusionMenu").GetComponent<DelusionMenu>();
            var save = Host.Managers.Find(g => g.name == "DelusionSave").GetComponent<DelusionSave>();
            Button("DemoLevelOne", menu.demoLoadScreen.transform, save.DemoLevelOne);
            Button("DemoLevelTwo", menu.demoLoadScreen.transform, save.DemoLevelTwo);
        };
        Host.Extend[GameHost.MainScene] = s =>
        {
            var demo = Go("DemoManager", null, false).AddComponent<DemoManager>();
            demo.demoTimer = 5f;
            demo.demoActiveObjects = new[] { Go("DemoSign") };
            demo.demoOFF = new[] { Go("FullGameGate") };
            demo.gameObject.SetActive(true);
        };
    }

    // Demo: level two from the demo load screen, its timer ending in the end note, the call to action and the title;
    // then level one, where 4,2,0 (after a wrong 4,2,1) turns the timer off.
    [Fact]
    public void DemoLevelsTimerEndAndTimerOff()
    {
        DemoBuild();
        Assert.True(Host.Boot());
        var manager = MonoSingleton<DelusionManager>.Instance;
        Assert.True(GameHost.Click("PlayButton"));
        Assert.True(GameHost.Click("DemoLevelTwo"));
        Assert.True(GameHost.RunUntil(() => Shows("This is a short demo."), 30f));
        Assert.Equal(DelusionManager.DemoLevel.PlayerHouseDemo, manager.demoLevel);
        Assert.True(GameObject.Find("DemoSign") != null && GameObject.Find("FullGameGate") == null);
        Assert.True(GameHost.Click("QuestNoteExit"));
        Assert.True(GameHost.RunUntil(() => Shows("Thank you for playing the demo."), 10f));
        Assert.True(GameHost.Click("QuestNoteExit"));
        Assert.True(MonoSingleton<DelusionCinematics>.Instance.demoCTA.gameObject.activeSelf);
        Assert.True(GameHost.RunUntil(() => Host.AtTitle, 15f));
        GameHost.Wait(3f);

        Assert.True(GameHost.Click("PlayButton"));
        Assert.True(GameHost.Click("DemoLevelOne"));
        Assert.True(GameHost.RunUntil(() => Shows("This is a short demo."), 30f));
        Assert.Equal(DelusionManager.DemoLevel.OpenWorldDemo, manager.demoLevel);
        Assert.True(GameHost.Click("QuestNoteExit"));
        GameHost.Step(2);
        Type("421");
        Assert.False(Shows("Demo Timer Disabled."));
        Type("420");
        Assert.True(Shows("Demo Timer Disabled."));
        GameHost.Wait(8f);
        Assert.False(Shows("Thank you for playing the demo."));
        Assert.True(Host.InGame);
    }

    static bool Unlocked(string id) => new Steamworks.Data.Achievement(id).State;

    static bool Fact(string key) { MonoSingleton<DelusionSave>.Instance.Facts.GetFact(key, out bool v); return v; }

    // An NPC in front of the player whose conversation's nodes call its Achievement and GiveItem on entering.
    void AchievementNpc()
    {
        Host.Extend[GameHost.MainScene] = s =>
        {
            var tree = ScriptableObject.CreateInstance<DialogueTree>();
            DialogueGraphNode last = null;
            foreach ((string text, string call, string param) in new[] { ("<NPC><HELLO>", "Achievement", "AngelAchievement_Merged"),
                ("<NPC><PLACE>", "Achievement", "AngelAchievement_Banished"), ("<NPC><GIFT>", "GiveItem", "deedManor"), ("<NPC><BYE>", "Achievement", "AngelAchievement") })
            {
                var n = tree.AddNode<DialogueGraphNode>();
                n.Text.Default = text;
                n.OnNodeEnter = new DialogueNodeActionData { Type = EDialogueActionType.CallOnSpeaker, Name = call, Param = param };
                last?.GetOutputPort("Output Node 0").Connect(n.GetInputPort("Input Node"));
                last = n;
            }
            var npc = Go("Angel", Go("AngelRoot").transform).AddComponent<NPCBase>();
            npc.gameObject.tag = "RayTrigTalk";
            npc.transform.position = new Vector3(0f, 1.7f, 1.5f);
            npc.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
            npc.NPCTag = "NPC";
            npc.dialogueTree = tree;
            npc.lookTarget = npc.secondaryLookTarget = npc.transform;
        };
    }

    // Achievements from their game callers on a hard game: a level-up (_AndFact), a conversation's Achievement calls
    // (_OnceOnly/_IfFact: the second ending is refused once the first set its fact; hard mode adds its own; an unknown
    // id is only logged) and an item given (the deed); ClearSteamAchievements wipes them.
    [Fact]
    public void AchievementsFromTheirCallersThenCleared()
    {
        AchievementNpc();
        Play(true, "SlotOne", "HardMode");

        var stats = MonoSingleton<DelusionStats>.Instance;
        stats.IncreaseGlimmers(10);
        stats.LevelUpMight();
        Assert.True(Unlocked("31_DELUSION_1") && Fact("DelusionAchievement1"));

        var log = new System.Collections.Generic.List<string>();
        Application.LogCallback keep = (text, trace, type) => log.Add(text);
        Application.logMessageReceived += keep;
        GameHost.Press("Interact");
        for (int i = 0; i < 12 && GameHost.State != DelusionManager.GameState.RUNNING; i++) { GameHost.Press("Confirm"); GameHost.Wait(0.3f); }
        Application.logMessageReceived -= keep;
        Assert.True(Unlocked("12_MQ_ANGEL_JOIN") && Fact("AngelEnd_Achievement"));
        Assert.False(Unlocked("13_MQ_ANGEL_BANISH"));
        Assert.True(Unlocked("81_HARDMODE") && Fact("HardMode_Achievement"));
        Assert.True(Unlocked("44_THORNWOOD"));
        Assert.Contains("[ACHIEVEMENT] - Not Found", log);

        MonoSingleton<DelusionManager>.Instance.ClearSteamAchievements();
        Assert.False(Unlocked("12_MQ_ANGEL_JOIN") || Unlocked("31_DELUSION_1") || Unlocked("44_THORNWOOD"));
    }
}

using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Delusion.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Delusion.Example.Ui;

// Title, slots, saving, continuing, pause and text, driven from the menu buttons and keys.
public class MenuSaveTests : HostTest
{
    readonly List<string> log = new List<string>();

    public MenuSaveTests() => Application.logMessageReceived += OnLog;
    void OnLog(string text, string stack, LogType type) => log.Add(text);
    public override void Dispose() { Application.logMessageReceived -= OnLog; base.Dispose(); }

    static DelusionSave Save => MonoSingleton<DelusionSave>.Instance;
    static CharacterStats Stats => MonoSingleton<DelusionStats>.Instance.characterStats;
    static DelusionInventory Inventory => MonoSingleton<DelusionInventory>.Instance;
    static DelusionGUI Gui => MonoSingleton<DelusionGUI>.Instance;
    string SlotFile(int n) => Path.Combine(DataPath, "DreadDelusionSaveSlot" + n + ".hell");
    static bool Shows(string line) => GameHost.Screen().Exists(l => l.EndsWith(line));

    // A new game on the slot, through character creation into free play.
    void Play(string slot = "SlotOne", string mode = "NormalMode")
    {
        Assert.True(Host.NewGame(slot, mode));
        CreateCharacter();
        Assert.True(GameHost.RunUntil(() => Gui.gamePanelState == DelusionGUI.GamePanelState.inactive, 5f));
    }

    // A corrupt slot file is refused with its note and nothing loads; an empty slot asks the difficulty and
    // starts a hard game.
    [Fact]
    public void NewGameRefusesACorruptSlotAndStartsHardOnAnEmptyOne()
    {
        File.WriteAllText(SlotFile(1), "not a save");
        Assert.True(Host.Boot());
        Assert.True(GameHost.Click("PlayButton"));
        Assert.True(GameHost.Click("SlotOne"));
        Assert.Contains("DATA IS CORRUPT", log);
        GameHost.Wait(2f);
        Assert.True(Shows("NoteText: This save file is damaged and cannot be loaded."));
        Assert.Equal("DelusionMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(DelusionManager.GameState.PREGAME, GameHost.State);

        Assert.True(GameHost.Click("SlotTwo"));
        Assert.True(Shows("DifficultyScreen/Heading: CHOOSE YOUR DIFFICULTY"));
        Assert.True(GameHost.Click("HardMode"));
        Assert.True(GameHost.RunUntil(() => Host.InGame, 30f));
        Assert.Equal(SaveSlot.Save2, Save.saveSlot);
        Assert.True(Stats.charHardMode);
        Assert.Equal(CharWorldState.InqCell, Stats.charWorldState);
        Assert.True(GameHost.RunUntil(() => Gui.gamePanelState == DelusionGUI.GamePanelState.activeQuestNote, 5f));
    }

    // Entering a sub-region saves to the slot file, with the save icon shown and hidden again; quitting from
    // the pause menu saves before the game quits. A save asked for while the game still loads is refused.
    [Fact]
    public void SavesOnRegionChangeAndOnQuitButNotWhileLoading()
    {
        Host.Extend["DelusionMain"] = s =>
        {
            GameObject g = Go("HallowTownRegion", null, false);
            var box = g.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(20f, 20f, 20f);
            var region = g.AddComponent<RegionTrigger>();
            region.thisRegionType = RegionTrigger.RegionType.SubRegion;
            region.thisSubRegion = DreadSubRegions.HallowTown;
            g.SetActive(true);
        };
        Assert.True(Host.Boot());
        Assert.True(GameHost.Click("PlayButton") && GameHost.Click("SlotOne") && GameHost.Click("NormalMode"));
        MonoSingleton<DelusionManager>.Instance.DebugSave(); // the debug save key's handler, while the game loads
        Assert.Contains("[SAVING DISABLED]", log);
        Assert.False(File.Exists(SlotFile(1)));

        CanvasGroup icon = Save.saveIconScript.GetComponent<CanvasGroup>();
        Assert.True(GameHost.RunUntil(() => File.Exists(SlotFile(1)), 30f));
        Assert.Equal(DreadSubRegions.HallowTown, MonoSingleton<DelusionRegions>.Instance.currentSubRegion);
        Assert.True(GameHost.RunUntil(() => icon.alpha == 1f, 1f));
        Assert.True(GameHost.RunUntil(() => icon.alpha == 0f, 5f));
        Assert.Equal((Stats.totalDelusions, false), Save.CheckComplete(SaveSlot.Save1));

        CreateCharacter();
        File.Delete(SlotFile(1));
        GameHost.Press("Menu");
        Assert.True(GameHost.Click("QuitButton"));
        Assert.True(Shows("ConfirmScreen/Message: Save and quit the game?"));
        Assert.True(GameHost.Click("Accept"));
        Assert.True(File.Exists(SlotFile(1)));
        Assert.True(Application.QuitRequested);
    }

    // Continuing a saved slot skips character creation and brings back the inventory, stats, tasks, facts and a
    // walk-over pickup's state as they were saved (the title had reset them all).
    [Fact]
    public void ContinueRestoresTheSavedGame()
    {
        Host.Extend["DelusionMain"] = s =>
        {
            GameObject g = Go("CompassPickup", null, false);
            g.transform.position = new Vector3(0f, 1f, 4f);
            var box = g.AddComponent<BoxCollider>();
            box.isTrigger = true;
            Set(g.AddComponent<SaveableObject>(), "uniqueIdentifier", "compass-pickup");
            var pickup = g.AddComponent<ItemPickup>();
            pickup.boxCollider = box;
            pickup.itemInstance = new ItemInstance { itemInstanceID = "compass", amount = 1 };
            pickup.itemModel = Go("Model", g.transform);
            g.SetActive(true);
        };
        Assert.True(Host.Boot());
        Play();
        GameHost.Move(0f, 1f);
        Assert.True(GameHost.RunUntil(() => Inventory.GetItemFromInvAnyRarity("compass") != null, 5f));
        GameHost.Move(0f, 0f);
        GameHost.Press("Inventory");
        MonoSingleton<DelusionStats>.Instance.ChangeCoin(25);
        Assert.True(MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mainQuest", 10));
        Save.Facts.SetFact("MenuSaveFact", 7);
        (int coin, CharBackstoryStat youth, CharWorldState world) = (Stats.coin, Stats.charStoryYouth, Stats.charWorldState);
        ReturnToTitle();
        Assert.Null(Inventory.GetItemFromInvAnyRarity("compass"));
        Assert.False(Save.Facts.GetFact("MenuSaveFact", out int _));

        ContinueSlotOne();
        Assert.Equal(DelusionGUI.GamePanelState.inactive, Gui.gamePanelState);
        Assert.Equal(1, Inventory.GetItemFromInvAnyRarity("compass").amount);
        Assert.Equal((coin, youth, world), (Stats.coin, Stats.charStoryYouth, Stats.charWorldState));
        Assert.Equal(10, MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest").activeStage.stageID);
        Assert.True(Save.Facts.GetFact("MenuSaveFact", out int fact) && fact == 7);
        var restored = Object.FindObjectOfType<ItemPickup>();
        Assert.False(restored.itemModel.activeSelf);
        Assert.False(restored.boxCollider.enabled);
    }

    // The slot list shows a slot's delusions and difficulty, an empty slot and a corrupt one (a file holding a type
    // no save holds); erasing goes through the confirm panel, where cancel keeps the file.
    [Fact]
    public void SlotListShowsEachSlotAndErasesThroughTheConfirmPanel()
    {
        using (FileStream file = File.Create(SlotFile(3)))
            new BinaryFormatter().Serialize(file, new Dictionary<string, object> { ["statsAsJSON"] = "{}", ["version"] = new System.Version(1, 0) });
        Assert.True(Host.Boot());
        Play("SlotTwo", "HardMode");
        int delusions = Stats.totalDelusions;
        ReturnToTitle();
        Assert.True(GameHost.Click("PlayButton"));
        Assert.True(Shows("SlotOne/Text: EMPTY SLOT"));
        Assert.True(Shows("SlotTwo/Text: SLOT TWO - " + delusions + " DELUSIONS / HARD"));
        Assert.True(Shows("SlotThree/Text: CORRUPT DATA"));
        Assert.Null(GameHost.FindClickable("EraseSlotOne"));

        Assert.True(GameHost.Click("EraseSlotTwo"));
        Assert.True(Shows("ConfirmScreen/Message: Erase the save in slot two?"));
        Assert.True(GameHost.Click("Cancel"));
        Assert.True(File.Exists(SlotFile(2)));
        Assert.True(GameHost.Click("EraseSlotTwo") && GameHost.Click("Accept"));
        Assert.False(File.Exists(SlotFile(2)));
        Assert.True(Shows("SlotTwo/Text: EMPTY SLOT"));
        Assert.Null(GameHost.FindClickable("EraseSlotTwo"));
    }

    // The Menu key pauses (time stops) and resumes; with the return-to-title panel open it only closes the
    // panel; accepting saves and shows the title. Quitting from the title has no slot to save to, and quits.
    [Fact]
    public void PauseResumeReturnToTitleAndQuit()
    {
        Assert.True(Host.Boot());
        Play();
        GameHost.Press("Menu");
        Assert.Equal((DelusionManager.GameState.PAUSED, 0f), (GameHost.State, Time.timeScale));
        Assert.True(Shows("PauseScreen/Heading: PAUSED"));
        GameHost.Press("Menu");
        Assert.Equal((DelusionManager.GameState.RUNNING, 1f), (GameHost.State, Time.timeScale));

        GameHost.Press("Menu");
        Assert.True(GameHost.Click("ReturnTitleButton"));
        Assert.True(Shows("ConfirmScreen/Message: Save and return to the title screen?"));
        GameHost.Press("Menu");
        Assert.False(MonoSingleton<DelusionMenu>.Instance.confirmScreenActive);
        Assert.Equal(DelusionManager.GameState.PAUSED, GameHost.State);
        Assert.True(GameHost.Click("ReturnTitleButton") && GameHost.Click("Accept"));
        Assert.True(GameHost.RunUntil(() => Host.AtTitle, 10f));
        Assert.True(File.Exists(SlotFile(1)));
        Assert.Equal(SaveSlot.None, Save.saveSlot);

        Assert.True(GameHost.Click("QuitButton") && GameHost.Click("Accept"));
        Assert.Contains("Trying to save but SaveSlot is NONE.", log);
        Assert.True(Application.QuitRequested);
    }

    // With Voidspeak stored as the language, the tables load in it: menu labels, menu text and tagged text by
    // either lookup, and each language has its column. A missing menu key leaves its label as it was; a missing tag shows as itself.
    [Fact]
    public void TextComesInTheCurrentLanguage()
    {
        PlayerPrefs.SetString("GameSettings", JsonUtility.ToJson(new GameSettings { currentLanguage = DelusionLanguage.Voidspeak }));
        PlayerPrefs.Save();
        Host.Extend["DelusionBoot"] = s => Label("Motto", Host.MenuCanvasRoot.Find("TitleScreen"), "NO_SUCH_KEY", "Fallback motto");
        Assert.True(Host.Boot());
        Assert.True(Shows("TitleScreen/PlayButton/Text: ~PLAY"));
        Assert.True(Shows("TitleScreen/Motto: Fallback motto"));
        var text = MonoSingleton<DelusionTextFiles>.Instance;
        Assert.Equal("~EMPTY SLOT", text.GetText("EMPTY_SLOT"));
        Assert.Equal("~Good day, traveller. What do you need?", text.GetTextByTags("<NPC><HELLO>"));
        Assert.Equal("~Good day, traveller. What do you need?", text.GetTextByTags("NPC", "HELLO"));
        Assert.Equal("Good day, traveller. What do you need?", text.GetTextByTags("NPC", "HELLO", "English"));
        Assert.Equal("~Good day, traveller. What do you need?", text.GetTextByTags("NPC", "HELLO", "Ascendant"));
        Assert.Equal("<NPC><GOODBYE><Voidspeak>", text.GetTextByTags("<NPC><GOODBYE>"));
        Assert.Contains("Cannot find parsed text for tag: <NPC><GOODBYE><Voidspeak>", log);
    }

    // DelusionGUI.InventoryInput and OpenMap: in the cell the journal and map keys do nothing until the player
    // owns the journal.
    [Fact]
    public void JournalOpensOnlyOnceThePlayerOwnsIt()
    {
        Assert.True(Host.Boot());
        Play();
        Assert.Equal(CharWorldState.InqCell, Stats.charWorldState);
        GameHost.Press("Inventory");
        GameHost.Press("Map");
        Assert.Equal(DelusionGUI.GamePanelState.inactive, Gui.gamePanelState);

        Assert.True(Inventory.StoreItem(Inventory.CreateItem("journal", ItemRarity.Poor), ItemPopupMode.NoNote));
        GameHost.Press("Inventory");
        Assert.Equal(DelusionGUI.GamePanelState.activePanel, Gui.gamePanelState);
        GameHost.Press("Inventory");
        Assert.Equal(DelusionGUI.GamePanelState.inactive, Gui.gamePanelState);
        GameHost.Press("Map");
        Assert.Equal(DelusionGUI.GamePanelState.activePanel, Gui.gamePanelState);
    }
}

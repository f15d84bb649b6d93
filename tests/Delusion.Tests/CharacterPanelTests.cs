using System.Linq;
using Delusion.Example;
using UnityEngine;
using Xunit;
using static Delusion.Example.Ui;

// Character creation, the journal and character sheet, day and night and resting.
public class CharacterPanelTests : CharacterTest
{
    static bool Shows(string text) => GameHost.Screen().Any(l => l.Contains(text));
    static bool Fact(string key) => Facts.GetFact(key, out bool v) && v;

    // The new game's creation from its prelude note through youth, career and downfall, with Back twice, the
    // choices' stats and facts applied; a creation trigger walked into afterwards skips it; a class kit replaces
    // the loadout and backstory.
    [Fact]
    public void CharacterCreationChoicesBackStatsFactsAndClassKit()
    {
        GameObject kit = null;
        Host.Extend[GameHost.MainScene] = s =>
        {
            GameObject trig = Go("CreationTrigger", null);
            trig.transform.position = new Vector3(0f, 1f, 3f);
            trig.AddComponent<BoxCollider>().isTrigger = true;
            trig.AddComponent<CharCreationTrig>();
            kit = Usable("ClassKit", null);
            kit.transform.position += Vector3.right * 50f;
            var cls = kit.AddComponent<TutorialClassInv>();
            cls.classStat = CharBackstoryStat.Guile;
            cls.classInventory = new[]
            {
                new ItemInstance { itemInstanceID = "dagger", rarity = ItemRarity.Poor, amount = 1, isEquipped = true, equippedSlot = EquippedSlot.Weapon1 },
                new ItemInstance { itemInstanceID = "potionHealth", rarity = ItemRarity.Poor, amount = 3 },
            };
        };
        Debug.ConsoleOutput = false;
        Application.logMessageReceived += (m, st, t) => Logs.Add(t + ": " + m);
        Assert.True(Host.Boot());
        Assert.True(Host.NewGame());
        Assert.True(GameHost.RunUntil(() => GameHost.FindClickable("QuestNoteExit") != null, 10f));
        Assert.True(Shows("questNotePanel/Inner/Words/Title: Who Were You?"));
        Assert.True(GameHost.Click("QuestNoteExit"));
        Assert.True(Shows("charCreatePanel/Header: How did you grow up?"));
        Assert.True(Shows("CharStory4/StoryTitle: Charming Youth"));
        Assert.Null(GameHost.FindClickable("CharCreateBack"));
        Assert.True(GameHost.Click("CharStory4"));
        Assert.True(Shows("charCreatePanel/Header: What work did you do?"));
        Assert.True(Shows("CharStory1/StoryTitle: Charming Fighter"));
        Assert.True(GameHost.Click("CharCreateBack"));
        Assert.True(Shows("charCreatePanel/Header: How did you grow up?"));
        Assert.True(GameHost.Click("CharStory1"));
        Assert.True(Shows("CharStory2/StoryTitle: Strong Thief"));
        Assert.True(GameHost.Click("CharStory2"));
        Assert.True(Shows("charCreatePanel/Header: How did it all go wrong?"));
        Assert.True(GameHost.Click("CharCreateBack"));
        Assert.True(Shows("charCreatePanel/Header: What work did you do?"));
        Assert.True(GameHost.Click("CharStory4"));
        Assert.True(GameHost.Click("CharStory3"));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 5f));
        Assert.Equal((CharBackstoryStat.Might, CharBackstoryStat.Persona, CharBackstoryStat.Wisdom), (Cs.charStoryYouth, Cs.charStoryCareer, Cs.charStoryDownfall));
        Assert.Equal(3, Cs.might.GetValue());
        Assert.Equal(1, Cs.persona.GetValue());
        Assert.Equal(5 + 20, Cs.charm.GetValue());
        Assert.Equal(5 + 20, Cs.casting.GetValue());
        Assert.Equal(5, Cs.lockpick.GetValue());
        Assert.True(Fact("charBrawler") && Fact("charBattleCo") && Fact("charRaider"));
        Assert.False(Fact("charMuscle"));

        WalkTo(3f);
        Assert.True(Logged("Character creation already completed; skipping character creation."));
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.Equal(3, Cs.might.GetValue());

        Use(kit);
        GameHost.Step(3);
        DelusionInventory inv = MonoSingleton<DelusionInventory>.Instance;
        Assert.Equal(new[] { "dagger", "potionHealth" }, inv.inventoryData.inventoryDataList.Select(i => i.item.itemID));
        Assert.True(inv.GetItemFromInvAnyRarity("dagger").isEquipped);
        Assert.Equal((CharBackstoryStat.Guile, CharBackstoryStat.Guile, CharBackstoryStat.Guile), (Cs.charStoryYouth, Cs.charStoryCareer, Cs.charStoryDownfall));
        Assert.Equal(1, Cs.might.GetValue());
        Assert.Equal(3, Cs.guile.GetValue());
        Assert.Equal(15 + 20, Cs.lockpick.GetValue());
        Assert.Equal(15 + 20, Cs.agility.GetValue());
        Assert.Equal(5, Cs.charm.GetValue());
    }

    static DelusionCharPanels Panels => MonoSingleton<DelusionCharPanels>.Instance;
    static string Slot(string slot, string part) => GameHost.Screen().FirstOrDefault(l => l.Contains("/" + slot + "/" + part + ":"))?.Split(": ").Last();

    static void Hover(string name)
    {
        GameObject g = GameObject.Find(name);
        UnityEngine.EventSystems.ExecuteEvents.Execute(g, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current),
            UnityEngine.EventSystems.ExecuteEvents.pointerEnterHandler);
    }

    // The journal opened with the Inventory action; its main tabs and sub-category tabs, the panel and page
    // inputs (stopping at the ends); the character sheet's story, skill, status, faction and fact slots and their
    // tooltips.
    [Fact]
    public void JournalTabsPagingAndCharacterSheet()
    {
        Play();
        MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(Factions.Union, 12);
        MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(Factions.Outlaw, -12);
        OpenJournal();
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.inventory, Panels.activeCharPanel);
        Assert.Null(GameHost.FindClickable("InventoryTab"));
        Assert.NotNull(GameHost.FindClickable("SubCat5"));
        var order = new[] { DelusionCharPanels.ActiveCharacterPanel.equipment, DelusionCharPanels.ActiveCharacterPanel.character,
            DelusionCharPanels.ActiveCharacterPanel.quest, DelusionCharPanels.ActiveCharacterPanel.quest };
        foreach (var panel in order)
        {
            GameHost.Press("PanelRight");
            Assert.Equal(panel, Panels.activeCharPanel);
        }
        for (int i = 0; i < 4; i++) GameHost.Press("PanelLeft");
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.inventory, Panels.activeCharPanel);

        Assert.True(GameHost.Click("CharacterTab"));
        Assert.False(GameHost.Click("CharacterTab"));
        Assert.Null(GameHost.FindClickable("SubCat5"));
        Assert.Equal("Strong Youth", Slot("StoryStoryYouth", "Name"));
        Assert.Equal("Strong Thief", Slot("StoryStoryCareer", "Name"));
        Assert.Equal("Spell Gone Wrong", Slot("StoryStoryDownfall", "Name"));
        Hover("StoryStoryYouth");
        Assert.Equal("Strong Youth", Host.Info.ItemNameText.text);
        Assert.Contains("You grew up doing hard work and grew strong.", Host.Info.questDescriptionText.text);

        GameHost.Press("PageRight");
        Assert.Equal(DelusionCharPanels.SubCatType.tab2, Panels.characterSubCat);
        Assert.Equal("15", Slot("SkillAttack", "Amount"));
        Assert.Equal("25", Slot("SkillLockpick", "Amount"));
        Assert.Equal("25", Slot("SkillCast", "Amount"));
        Hover("SkillAttack");
        Assert.Equal("Attack", Host.Info.ItemNameText.text);
        Assert.Contains("Adds to the damage of your weapons.", Host.Info.questDescriptionText.text);
        GameHost.Press("PageRight");
        Assert.Equal("101 / 123", Slot("StatusHealth", "Amount"));
        GameHost.Press("PageRight");
        GameHost.Press("PageRight");
        Assert.Equal(DelusionCharPanels.SubCatType.tab4, Panels.characterSubCat);
        Assert.Equal("The Union", Slot("FactionUnion", "Name"));
        Assert.Equal("Friendly", Slot("FactionUnion", "Amount"));
        Assert.Equal("Enemy", Slot("FactionOutlaw", "Amount"));
        Assert.Null(Slot("FactionWikkan", "Amount"));
        Assert.Equal("0", Slot("FacttotalPlayerKills", "Amount"));
        Hover("FactionUnion");
        Assert.Equal("The Union", Host.Info.ItemNameText.text);
        Assert.Contains("The ruling order that keeps the law in the towns.", Host.Info.questDescriptionText.text);
        GameHost.Press("PageLeft");
        Assert.Equal(DelusionCharPanels.SubCatType.tab3, Panels.characterSubCat);
        Assert.True(GameHost.Click("SubCat1"));
        Assert.Equal(DelusionCharPanels.SubCatType.tab1, Panels.characterSubCat);
        Assert.NotNull(Slot("StoryStoryYouth", "Name"));
        Assert.Null(Slot("SkillAttack", "Amount"));
        GameHost.Press("Inventory");
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        OpenJournal();
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.character, Panels.activeCharPanel);
    }

    static DelusionDayNight Clock => MonoSingleton<DelusionDayNight>.Instance;
    static DelusionGUI.GamePanelState PanelState => MonoSingleton<DelusionGUI>.Instance.gamePanelState;

    static RestableBed Bed(Transform parent, string name, RestableBed.BedRestType type)
    {
        GameObject g = Usable(name, parent, "RayTrigBed");
        g.transform.position += Vector3.right * 50f;
        var bed = g.AddComponent<RestableBed>();
        bed.bedRestType = type;
        return bed;
    }

    static TriggerByTimeOfDay Lamp(Transform parent, string name, TypeOfDay when, PlayerColliderTrigger room)
    {
        var t = Go(name, parent).AddComponent<TriggerByTimeOfDay>();
        t.timeWhenActive = when;
        t.objectsToTurnOn = new[] { Go(name + "Light", t.transform) };
        t.cantBeInThisCollider = room;
        return t;
    }

    // Rests on the bed until the period of that button, through the rest panel and its fade.
    static void Rest(RestableBed bed, string button)
    {
        Use(bed.gameObject);
        Assert.Equal(DelusionGUI.GamePanelState.activeRest, PanelState);
        Assert.True(GameHost.Click(button));
        Assert.True(GameHost.RunUntil(() => PanelState == DelusionGUI.GamePanelState.inactive, 10f));
        GameHost.Step(3);
    }

    // The clock runs with the sun (noon, dusk, night; a street lamp lit at night); a free bed's rest panel
    // greys out the current period and rests until noon (a day passes, full vitals, the bedroom's noon light on at
    // once though the player is in the room); rest is
    // refused in combat, in someone's bed and in a rented bed not yet or no longer paid for; an unsafe bed robs or
    // ambushes; the player house gives a bad dream and half vitals; the snow level follows a dialogue's value, too
    // high a value held at the heaviest snow.
    [Fact]
    public void DayNightRestingBedsDreamsAndSnow()
    {
        RestableBed free = null, owned = null, inn = null, unsafeBed = null, house = null;
        TriggerByTimeOfDay street = null, bedroom = null;
        Behaviour enemy = null;
        CharTransaction innkeeper = null;
        TundraSnow snow = null;
        GameObject ambushers = null;
        Play(s =>
        {
            Host.BuildSky();
            var room = Go("Bedroom", s.transform).AddComponent<PlayerColliderTrigger>();
            room.transform.position = new Vector3(0f, 1f, 0f);
            var box = room.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6f, 3f, 6f);
            street = Lamp(s.transform, "StreetLamp", TypeOfDay.Night, null);
            bedroom = Lamp(s.transform, "BedroomLamp", TypeOfDay.Noon, room);
            free = Bed(s.transform, "FreeBed", RestableBed.BedRestType.freeToUse);
            owned = Bed(s.transform, "OwnedBed", RestableBed.BedRestType.ownedBed);
            inn = Bed(s.transform, "InnBed", RestableBed.BedRestType.resetsAfterRest);
            unsafeBed = Bed(s.transform, "UnsafeBed", RestableBed.BedRestType.unsafeBed);
            GameObject ambusher = EngineLoop.NewPrefab("Ambusher");
            unsafeBed.enemyToSpawn = ambusher;
            unsafeBed.enemySpawnPos = Go("AmbushSpot", s.transform).transform;
            ambushers = Go("Ambushers", s.transform);
            unsafeBed.enemyParentObject = ambushers;
            house = Bed(s.transform, "HouseBed", RestableBed.BedRestType.playerHouse);
            innkeeper = Go("Innkeeper", s.transform).AddComponent<CharTransaction>();
            innkeeper.transactionCost = CharTransaction.TransactionCost.free;
            innkeeper.transactionReward = CharTransaction.TransactionReward.bed;
            innkeeper.restableBedScript = inn;
            enemy = Go("AlertedEnemy", s.transform).AddComponent<AlertedEnemy>();
            enemy.enabled = false;
            snow = Go("TundraSnow", s.transform).AddComponent<TundraSnow>();
            snow.lightSnow = new[] { Go("Light", snow.transform).AddComponent<ParticleSystem>() };
            snow.midSnow = new[] { Go("Mid", snow.transform).AddComponent<ParticleSystem>() };
            snow.heavySnow = new[] { Go("Heavy", snow.transform).AddComponent<ParticleSystem>() };
        });
        Assert.Equal(TypeOfDay.Noon, Clock.typeOfDay);
        PlayFor(200f);
        Assert.Equal(TypeOfDay.Dusk, Clock.typeOfDay);
        Assert.Equal(Clock.starTimeSeconds / 4f, GameObject.Find("StarOrbit").transform.eulerAngles.y, 1);
        PlayFor(360f);
        Assert.Equal(TypeOfDay.Night, Clock.typeOfDay);
        Assert.True(street.isActive && street.objectsToTurnOn[0].activeSelf);
        Assert.False(bedroom.isActive);

        St.ChangeHealth(-60, false);
        Use(free.gameObject);
        Assert.Equal(DelusionGUI.GamePanelState.activeRest, PanelState);
        Assert.False(GameObject.Find("RestNight").GetComponent<UnityEngine.UI.Button>().enabled);
        GameHost.Click("RestNight");
        GameHost.Wait(3f);
        Assert.Equal(DelusionGUI.GamePanelState.activeRest, PanelState);
        Assert.True(GameHost.Click("RestNoon"));
        Assert.True(GameHost.RunUntil(() => PanelState == DelusionGUI.GamePanelState.inactive, 10f));
        Assert.Equal(TypeOfDay.Noon, Clock.typeOfDay);
        Assert.True(bedroom.isActive && bedroom.objectsToTurnOn[0].activeSelf);
        Assert.InRange(Clock.starTimeSeconds, 0f, 1f);
        Assert.Equal(1, Cs.daysPlayed);
        Assert.Equal(Cs.maxHealth.GetValue(), Cs.currentHealth);
        GameHost.Step(3);
        Assert.False(street.isActive);
        Assert.True(Logged("RESTED NEEDS IMPLEMENTING."));

        enemy.enabled = true;
        Use(free.gameObject);
        enemy.enabled = false;
        Assert.Equal(DelusionGUI.GamePanelState.inactive, PanelState);
        Assert.True(GameHost.RunUntil(() => Noted("You cannot rest while enemies are near."), 5f));
        Quiet();
        Use(owned.gameObject);
        Assert.True(GameHost.RunUntil(() => Noted("This bed belongs to someone else."), 5f));
        Quiet();
        Use(inn.gameObject);
        Assert.Equal(DelusionGUI.GamePanelState.inactive, PanelState);
        Assert.True(GameHost.RunUntil(() => Noted("You cannot rest here."), 5f));
        Assert.True(innkeeper.Transaction(0));
        Rest(inn, "RestDawn");
        Assert.Equal(TypeOfDay.Dawn, Clock.typeOfDay);
        Assert.False(bedroom.isActive);
        Assert.False(inn.saveData.IsActive());
        Quiet();
        int refusals = Notes.Count(n => n == "You cannot rest here.");
        Use(inn.gameObject);
        Assert.True(GameHost.RunUntil(() => Notes.Count(n => n == "You cannot rest here.") > refusals, 5f));

        St.ChangeCoin(50, false, false);
        Random.InitState(7);
        bool robbed = false, ambushed = false;
        for (int i = 0; i < 12 && !(robbed && ambushed); i++)
        {
            int coin = Cs.coin, enemies = ambushers.transform.childCount;
            Rest(unsafeBed, Clock.typeOfDay == TypeOfDay.Dusk ? "RestNight" : "RestDusk");
            GameHost.Wait(0.5f);
            if (ambushers.transform.childCount > enemies) { ambushed = true; Assert.True(Shows("Title: Ambush")); }
            else if (Cs.coin < coin) { robbed = true; Assert.True(Shows("Title: Robbed")); }
            if (GameHost.FindClickable("QuestNoteExit") != null) GameHost.Click("QuestNoteExit");
            GameHost.Wait(0.5f);
        }
        Assert.True(robbed && ambushed);

        Rest(house, "RestNoon");
        GameHost.Wait(0.5f);
        Assert.Equal(Cs.maxHealth.GetValue() / 2, Cs.currentHealth);
        Assert.True(Shows("Title: A Bad Dream"));
        Assert.True(GameHost.Click("QuestNoteExit"));

        var npc = Go("Snowcaller", Go("SnowcallerRoot").transform).AddComponent<NPCBase>();
        GameHost.Step(2);
        npc.SendMessage("ChangeSnow", "2");
        Assert.Equal(2, Int("CWK_SnowLevel"));
        Assert.True(snow.midSnow[0].gameObject.activeSelf && !snow.heavySnow[0].gameObject.activeSelf);
        npc.SendMessage("ChangeSnow", "5");
        Assert.Equal(3, Int("CWK_SnowLevel"));
        Assert.True(snow.heavySnow[0].gameObject.activeSelf && !snow.midSnow[0].gameObject.activeSelf);
    }
}

// An enemy nearby that has seen the player: keeps the player in combat while it is on.
public class AlertedEnemy : MonoBehaviour
{
    void Update() => MonoSingleton<DelusionPlayerActions>.Instance.EnemyAlerted();
}

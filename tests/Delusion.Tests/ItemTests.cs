/*
 * Drives the item systems end to end through the running game. ItemsTest.Play installs a
 * main-scene extension, waits for character creation, creates a character and starts recording
 * notes. The tests then act like a player: they walk into pickups, place objects in front of the
 * camera and press Interact, or click named UI buttons. They assert on inventory, stats, facts,
 * game state and the screen dump, reading the singleton managers through the static helpers. Notes
 * are compared with Notes.Last, so a test waits with NoteGone for the previous note to fade before
 * expecting a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using static Delusion.Example.Ui;

// Shared by the item and shop tests: a new game played to RUNNING (its main scene with a sun, so the clock runs),
// the notes the player saw, warnings and errors.
public abstract class ItemsTest : HostTest
{
    /// <summary>
    /// Notes receives each note text shown once WatchNotes runs; Logs receives only non-Log
    /// messages, with exceptions followed by their stack trace.
    /// </summary>
    protected readonly List<string> Notes = new List<string>(), Logs = new List<string>();
    /// <summary>
    /// Set from a subclass constructor; while it stays null, Dump writes nothing.
    /// </summary>
    protected ITestOutputHelper Out;

    /// <summary>
    /// The `scene` callback runs inside the main scene's extension, after the sun is added, so a
    /// test's objects exist before play reaches RUNNING there; every other helper expects Play to
    /// have run first.
    /// </summary>
    protected void Play(Action<Scene> scene = null)
    {
        // Console echo is turned off; the handler on the next line keeps warnings and errors in
        // Logs, printed only through Dump.
        Debug.ConsoleOutput = false;
        // Plain Log messages are skipped; for an Exception the stack trace s is appended straight
        // after the message.
        Application.logMessageReceived += (m, s, t) => { if (t != LogType.Log) Logs.Add(t + ": " + m + (t == LogType.Exception ? s : "")); };
        // Assigned before Boot so it applies when the main scene loads; the StarOrbit sun is what
        // lets the clock run, which Sleep depends on.
        Host.Extend[GameHost.MainScene] = s => { Go("Sun").AddComponent<StarOrbit>(); scene?.Invoke(s); };
        Assert.True(Host.Boot());
        // NewGame must reach BOOK (character creation) within 10 s; if NewGame fails, RunUntil is
        // never called.
        bool started = Host.NewGame() && GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.BOOK, 10f);
        // Logs and notes gathered so far go to the test output before the assertion fails.
        if (!started) Dump();
        Assert.True(started);
        CreateCharacter();
        // Recording starts only here, so notes shown during character creation never appear in
        // Notes.
        WatchNotes(Notes);
    }

    protected static DelusionInventory Inv => MonoSingleton<DelusionInventory>.Instance;
    protected static CharacterStats Stats => MonoSingleton<DelusionStats>.Instance.characterStats;
    /// <summary>
    /// Finds the item at any rarity; tests use the null result for absence and the returned
    /// instance for its amount.
    /// </summary>
    protected static ItemInstance Held(string id) => Inv.GetItemFromInvAnyRarity(id);
    /// <summary>
    /// Returns whatever GetFact writes to its out value; GetFact's own result is ignored, and the
    /// same holds for Flag.
    /// </summary>
    protected static int Fact(string key) { MonoSingleton<DelusionSave>.Instance.Facts.GetFact(key, out int v); return v; }
    protected static bool Flag(string key) { MonoSingleton<DelusionSave>.Instance.Facts.GetFact(key, out bool v); return v; }
    protected static string Text(string key) => MonoSingleton<DelusionTextFiles>.Instance.GetText(key);

    /// <summary>
    /// Only id, rarity and amount are set; Pickup sets instantUse afterwards on the same instance.
    /// </summary>
    protected static ItemInstance Item(string id, ItemRarity rarity = ItemRarity.Poor, int amount = 1)
        => new ItemInstance { itemInstanceID = id, rarity = rarity, amount = amount };

    // The player looks at a usable object one step ahead (its collider tagged for the use ray, whatever else stood
    // there moved aside) and presses Interact.
    protected void Use(Component target, string tag = "RayTrig")
    {
        Transform cam = Host.PlayerCamera.transform;
        // The spot is 1.5 units straight ahead of the camera, within reach of the use ray.
        Vector3 spot = cam.position + cam.forward * 1.5f;
        // Every collider within 1 unit of the spot, other than the target and the player's own, is
        // parked below the world so the ray can hit only the target.
        foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
            if (c.transform != target.transform && !c.transform.IsChildOf(Host.Player.transform) && Vector3.Distance(c.transform.position, spot) < 1f) Away(c);
        target.transform.position = spot;
        // A BoxCollider is added only when the target has no collider of its own.
        if (target.GetComponent<Collider>() == null) target.gameObject.AddComponent<BoxCollider>();
        // The tag decides which use handling the ray triggers; Sleep passes RayTrigBed for the
        // bed.
        target.gameObject.tag = tag;
        // Two frames let the moved collider and the tag take effect before the press; the two
        // after it let the interaction run.
        GameHost.Step(2);
        GameHost.Press("Interact");
        GameHost.Step(2);
    }

    // A night's rest in a free bed, through the rest panel: until dusk, then on to noon (a rest to an earlier hour
    // passes a day).
    protected void Sleep()
    {
        // One bed per test, created lazily and parked away between uses.
        if (bed == null) bed = Go("Bed").AddComponent<RestableBed>();
        // Resting to dusk and then to noon, an earlier hour, passes into the next day, so each
        // Sleep adds one to daysPlayed: two calls give 2.
        foreach (string until in new[] { "RestDusk", "RestNoon" })
        {
            Use(bed, "RayTrigBed");
            Assert.True(GameHost.Click(until));
            // Each rest has to finish back in RUNNING within 10 s before the next one starts.
            Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 10f));
        }
        Away(bed);
        GameHost.Wait(1f);
    }
    RestableBed bed;

    // The mouse moves over a UI object.
    protected static void Hover(GameObject g)
    {
        // Only a pointer-enter event is sent, with fresh event data on the current EventSystem,
        // and no exit follows, so the hover stays until another object is hovered.
        UnityEngine.EventSystems.ExecuteEvents.Execute(g, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerEnterHandler);
        GameHost.Step();
    }

    /// <summary>
    /// Parking at y = -100 instead of destroying keeps the object and its components for later
    /// asserts and reuse.
    /// </summary>
    protected static void Away(Component c) => c.transform.position = new Vector3(0, -100, 0);

    // Until the note on show has faded, so the next one is seen.
    protected static void NoteGone() => Assert.True(GameHost.RunUntil(() => !MonoSingleton<DelusionNote>.Instance.noteIsDisplaying, 30f));

    /// <summary>
    /// The null-conditional keeps Dump harmless when Out was never set.
    /// </summary>
    protected void Dump() { foreach (string l in Logs) Out?.WriteLine(l); foreach (string n in Notes) Out?.WriteLine("NOTE " + n); }
}

// Records each note as DelusionNote shows it.
public class ItemTests : ItemsTest
{
    /// <summary>
    /// xUnit passes a new output helper for each test.
    /// </summary>
    public ItemTests(ITestOutputHelper o) { Out = o; }

    // The boot scene's item database reads the item, description, alchemy and house tables as it wakes; a row
    // with a misspelt category is warned about and read as a key item, the rows after it still load.
    [Fact]
    public void ItemDatabaseLoadsEveryTable()
    {
        // The boot-scene extension runs before the item database reads its tables, so the edited
        // text is what gets parsed.
        Host.Extend[GameHost.BootScene] = s =>
        {
            var db = Host.Managers.Find(g => g.name == "DelusionItemDatabase").GetComponent<DelusionItemDatabase>();
            // The leading newline anchors the match to the start of the sword row, so only that
            // row's category is misspelt.
            db.textDatabaseMaster = new TextAsset(db.textDatabaseMaster.text.Replace("\nsword|Equipment|", "\nsword|Equipmnet|"));
        };
        var logs = new List<string>();
        // Unlike Play's handler, this one records every log type, Log included, so the sprite
        // count message can be checked.
        Application.logMessageReceived += (m, st, t) => logs.Add(t + ": " + m);
        Assert.True(Host.Boot());
        DelusionItemDatabase db = MonoSingleton<DelusionItemDatabase>.Instance;
        Assert.Contains("Log: itemSpriteDictionary generated with 260 values.", logs);
        Assert.Contains("Warning: sword had incorrect category when being parsed.", logs);
        Assert.Equal(ItemCategory.KEY, db.GetItem("sword").itemCategory);
        Item dagger = db.GetItem("dagger"), ore = db.GetItem("ore");
        // Index 2 of the per-rarity name and stat arrays gives "Fine Dagger" and 13.
        Assert.Equal((ItemCategory.EQUIPMENT, SubItemCategory.Weapon, "Fine Dagger", 13), (dagger.itemCategory, dagger.subItemCategory, dagger.itemNames[2], dagger.statValues[2]));
        Assert.True(ore.isStackable && ore.hasRarity);
        // The sprite name joins the item id and the rarity: "ore" with Common gives "oreCommon".
        Assert.Equal("oreCommon", new ItemInstance(ore, ItemRarity.Common, 3).ReturnItemSprite().name);
        Assert.Equal(151, db.database.itemDatabaseDictionary.Count);
        Assert.Contains(db.database.alchemyMasterComboList, c => c.itemID_End == "potionHealth" && c.itemID_A == "herbRed" && c.itemA_AcceptsAnyRarity);
        // The manor's upgrade costs, in table order.
        Assert.Equal(new[] { 100, 50, 150, 60, 150, 60, 80, 40 }, db.GetPlayerHouseUpgrades("manor").Select(u => u.coinsNeeded));
        // An unknown id gives null rather than throwing.
        Assert.Null(db.GetItem("nothing"));
    }

    static ItemPickup Pickup(string name, ItemInstance item, ItemInstance.InstantUse use = ItemInstance.InstantUse.None)
    {
        GameObject g = Go(name);
        // Every pickup starts at (50, 0, 50), away from the player, until WalkInto brings it
        // ahead.
        g.transform.position = new Vector3(50, 0, 50);
        // The collider is a trigger, so walking through it fires the pickup.
        g.AddComponent<BoxCollider>().isTrigger = true;
        var p = g.AddComponent<ItemPickup>();
        p.itemInstance = item;
        // instantUse is set on the same ItemInstance the pickup holds, so the pickup sees it.
        item.instantUse = use;
        p.itemModel = Go("Model", g.transform);
        return p;
    }

    // The player walks a step forward into whatever is put one step ahead of them.
    void WalkInto(Component target)
    {
        // Any note still showing fades first, so Notes.Last can only be this pickup's note.
        NoteGone();
        // The target sits 1.2 units ahead; walking forward for 1.5 s carries the player through
        // its trigger.
        target.transform.position = Host.Player.transform.position + Host.Player.transform.forward * 1.2f;
        GameHost.Move(0, 1);
        GameHost.Wait(1.5f);
        // Movement stops before the final frames, so the player does not walk on into later
        // targets.
        GameHost.Move(0, 0);
        GameHost.Step(2);
    }

    // Pickups the player walks over: a first sword opens the item popup, a second one only notes it; coins and a
    // pick are used at once, a full stack and full picks leave their pickups lying; the infinite lockpick gives a
    // pick only to a player who has none; a respawning pickup returns after its days.
    [Fact]
    public void WalkOverPickups()
    {
        // Filled inside the scene callback, since the pickups exist only once the main scene
        // loads.
        var p = new Dictionary<string, Component>();
        Play(s =>
        {
            p["sword"] = Pickup("Sword", Item("sword"));
            p["sword2"] = Pickup("Sword2", Item("sword", ItemRarity.Fine));
            p["ore"] = Pickup("Ore", Item("ore", ItemRarity.Poor, 5));
            // A Coin pickup adds its amount as coin: 25 here.
            p["coin"] = Pickup("Coins", Item("unknown", ItemRarity.Poor, 25), ItemInstance.InstantUse.Coin);
            p["pick"] = Pickup("Pick", Item("lockpick"), ItemInstance.InstantUse.Pick);
            p["pick2"] = Pickup("Pick2", Item("lockpick"), ItemInstance.InstantUse.Pick);
            // Five more coins make 25 + 5 = 30 once it is picked up.
            var again = Pickup("Regrows", Item("unknown", ItemRarity.Poor, 5), ItemInstance.InstantUse.Coin);
            again.canRespawn = true;
            p["again"] = again;
            var infinite = Go("InfinitePick").AddComponent<InfiniteLockpickPickup>();
            infinite.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            infinite.transform.position = new Vector3(50, 0, 50);
            p["infinite"] = infinite;
        });
        WalkInto(p["sword"]);
        // The first sword of its kind opens the item popup (CHARPANELS) and hides the pickup's
        // model.
        Assert.Equal(DelusionManager.GameState.CHARPANELS, GameHost.State);
        Assert.Contains("Canvases/GamePanelCanvas/itemPanelSeperate/InfoContextual/Item/ItemName: Poor Sword", GameHost.Screen());
        Assert.False(p["sword"].GetComponent<ItemPickup>().itemModel.activeSelf);
        Assert.True(GameHost.Click("AcceptItem"));
        WalkInto(p["sword2"]);
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.Equal(Text("NOTE_ITEM_GAINED") + " Fine Sword", Notes.Last());
        // The fact keyed by the item id reaches 2 after both swords.
        Assert.Equal(2, Fact("sword"));

        // NoNote adds 999 ore without a note; with that stack the 5 ore are refused, and the
        // pickup keeps its collider enabled.
        Inv.StoreItem(Item("ore", ItemRarity.Poor, 999), ItemPopupMode.NoNote);
        WalkInto(p["ore"]);
        Assert.Equal(Text("NOTE_CANT_STORE"), Notes.Last());
        Assert.Equal(999, Held("ore").amount);
        Assert.True(p["ore"].GetComponent<BoxCollider>().enabled);

        WalkInto(p["coin"]);
        WalkInto(p["pick"]);
        Assert.Equal((25, 1), (Stats.coin, Stats.picks));
        // With picks at the maximum, the second pick is refused and its model stays visible.
        Stats.picks = Stats.maxPicks;
        WalkInto(p["pick2"]);
        Assert.Equal(Text("NOTE_PICKS_FULL"), Notes.Last());
        Assert.True(p["pick2"].GetComponent<ItemPickup>().itemModel.activeSelf);

        Stats.picks = 2;
        // The infinite lockpick leaves 2 picks unchanged, and from 0 it gives exactly one.
        WalkInto(p["infinite"]);
        Assert.Equal(2, Stats.picks);
        Stats.picks = 0;
        WalkInto(p["infinite"]);
        Assert.Equal(1, Stats.picks);
        // The pickups still lying are sent back to their starting spot, clear of the player's
        // later walks.
        foreach (string k in new[] { "ore", "pick2", "infinite" }) p[k].transform.position = new Vector3(50, 0, 50);

        WalkInto(p["again"]);
        Assert.Equal(30, Stats.coin);
        Sleep();
        // One night is not yet enough: the respawning pickup is still off after the first Sleep.
        Assert.False(p["again"].GetComponent<BoxCollider>().enabled);
        Sleep();
        Assert.Equal(2, Stats.daysPlayed);
        // After the second Sleep, with daysPlayed at 2, its collider and model are back.
        Assert.True(p["again"].GetComponent<BoxCollider>().enabled);
        Assert.True(p["again"].GetComponent<ItemPickup>().itemModel.activeSelf);
    }

    static ItemObjectTrigger ItemObject(string name, ItemObjectTrigger.ItemPickupType type, ItemInstance item)
    {
        var t = Go(name).AddComponent<ItemObjectTrigger>();
        t.itemPickupType = type;
        t.itemInstance = item;
        // The "On" object starts inactive and the "Off" object active, so a use shows as both
        // flipped.
        t.objsToActivate = new[] { Go(name + "On", null, false) };
        t.objsToDeactivate = new[] { Go(name + "Off") };
        return t;
    }

    static ItemChest Chest(string name, bool locked, params ItemInstance[] loot)
    {
        // Created inactive so LockStats, loot and lookTarget are set before the components wake;
        // SetActive(true) comes last.
        GameObject g = Go(name, null, false);
        g.AddComponent<BoxCollider>();
        g.AddComponent<LockStats>().isLocked = locked;
        var chest = g.AddComponent<ItemChest>();
        chest.randomItemInstances = loot;
        chest.lookTarget = g.transform;
        g.SetActive(true);
        return chest;
    }

    // Objects and chests: an object that gives an item and one that takes it (asked before the player holds it:
    // nothing changes), an unlocked chest, and a locked one opened by a lockpick roll that fails once (a pick
    // breaks) and then succeeds; with no picks left no roll starts.
    [Fact]
    public void ItemObjectsAndChests()
    {
        ItemObjectTrigger give = null, take = null;
        ItemChest open = null, locked = null;
        Play(s =>
        {
            give = ItemObject("Passport", ItemObjectTrigger.ItemPickupType.GiveToPlayer, Item("passport"));
            take = ItemObject("Gate", ItemObjectTrigger.ItemPickupType.RemoveFromPlayer, Item("scope"));
            open = Chest("Chest", false, Item("potionHealth", ItemRarity.Poor, 2));
            locked = Chest("LockedChest", true, Item("dagger", ItemRarity.Common));
        });
        // Used before the player holds a scope: the objects stay as they were and the tag stays
        // RayTrig, so the gate can be used again.
        Use(take);
        Assert.True(take.objsToDeactivate[0].activeSelf);
        Assert.Equal("RayTrig", take.tag);
        Away(take);
        Use(give);
        Assert.NotNull(Held("passport"));
        Assert.True(give.objsToActivate[0].activeSelf && !give.objsToDeactivate[0].activeSelf);
        // Once the item has been given, the tag is cleared to Untagged, leaving the object
        // unusable.
        Assert.Equal("Untagged", give.tag);
        GameHost.Click("AcceptItem");
        Away(give);
        // Giving the player a scope lets the second use of the gate take it.
        Inv.StoreItem(Item("scope"), ItemPopupMode.NoNote);
        Use(take);
        Assert.Null(Held("scope"));
        Assert.Equal(Text("NOTE_ITEM_REMOVED") + " Scope", Notes.Last());
        Assert.True(take.objsToActivate[0].activeSelf && !take.objsToDeactivate[0].activeSelf);
        Away(take);

        Use(open);
        // An unlocked chest opens through SPEECH with the animator's isOpen set, and its loot
        // arrives after about 2.5 s.
        Assert.Equal(DelusionManager.GameState.SPEECH, GameHost.State);
        Assert.True(open.chestAnim.GetBool("isOpen"));
        GameHost.Wait(2.5f);
        Assert.Equal(2, Held("potionHealth").amount);
        Assert.Contains("Canvases/GamePanelCanvas/itemPanelSeperate/InfoContextual/Item/ItemName: " + Held("potionHealth").ReturnItemName(), GameHost.Screen());
        GameHost.Click("AcceptItem");
        Away(open);

        Stats.picks = 0;
        NoteGone();
        Use(locked);
        // With no picks there is a note and no roll, and play stays in RUNNING.
        Assert.Equal(Text("NOTE_NO_PICKS"), Notes.Last());
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Stats.picks = 2;
        // Seeding Unity's random generator fixes the roll: with seed 4 it fails, and with seed 1
        // below it succeeds.
        UnityEngine.Random.InitState(4);
        Use(locked);
        Assert.Equal(DelusionManager.GameState.ROLL, GameHost.State);
        GameHost.Wait(3f);
        // The failed roll breaks one pick (2 → 1) and leaves the chest locked.
        Assert.Equal((1, true, DelusionManager.GameState.RUNNING), (Stats.picks, locked.lockStats.isLocked, GameHost.State));
        UnityEngine.Random.InitState(1);
        Use(locked);
        GameHost.Wait(5.5f);
        // The success costs no pick, unlocks the chest and hands over the Common dagger through
        // the item popup.
        Assert.Equal((1, false), (Stats.picks, locked.lockStats.isLocked));
        Assert.Equal(ItemRarity.Common, Held("dagger").rarity);
        Assert.Equal(DelusionManager.GameState.CHARPANELS, GameHost.State);
    }

    static PlantPickup Plant(string name, ItemInstance item, bool creature)
    {
        // Built inactive so every field and the animator controller are in place before
        // PlantPickup wakes.
        GameObject g = Go(name, null, false);
        g.AddComponent<BoxCollider>();
        var plant = g.AddComponent<PlantPickup>();
        plant.itemInstance = item;
        plant.canRespawn = true;
        // A one-day respawn, so a single Sleep regrows the plant.
        plant.maxDaysUntilRespawn = 1;
        plant.isCreature = creature;
        plant.flowerGraphics = new[] { Go("Flower", g.transform) };
        plant.inactiveGraphics = new[] { Go("Picked", g.transform, false) };
        plant.plantAnim = Go("Model", g.transform).AddComponent<Animator>();
        if (creature)
        {
            // The controller goes idle → harvest on the "activate" trigger, then to a looping
            // harvested state after 1 s; PlantAnimComplete on that state is what releases the
            // player.
            var c = GameHost.Controller("idle");
            c.AddState("harvest", 1f);
            c.AddState("harvested", 1f, loop: true).AddBehaviour(ScriptableObject.CreateInstance<PlantAnimComplete>());
            c.AddTransition("idle", "harvest").Trigger("activate");
            c.AddTransition("harvest", "harvested").ExitTime(1f);
            plant.plantAnim.runtimeAnimatorController = c;
            plant.lookTarget = g.transform;
        }
        g.SetActive(true);
        return plant;
    }

    // Plants and fruit: a herb and a creature are harvested (the creature holds the player until its animation
    // ends), say so when used bare, and regrow after a day; fruit trees come into season on a fact, are eaten for
    // health and mana, regrow after a rest (their day and rest handlers subscribed) and go bare out of season. A herb
    // that holds the player's look and is refused by a full stack lets the player go again.
    [Fact]
    public void PlantsCreaturesAndFruitTrees()
    {
        PlantPickup herb = null, beast = null;
        FruitTreeManager grove = null;
        Play(s =>
        {
            herb = Plant("Herb", Item("herbRed"), false);
            beast = Plant("Beast", Item("herbRed", ItemRarity.Poor, 2), true);
            // The grove stays inactive until its trees and fact condition are set; fruit shows
            // only while FruitSeason is true.
            grove = Go("Grove", null, false).AddComponent<FruitTreeManager>();
            grove.factCnd.factToCheck = "FruitSeason";
            foreach ((string n, int hp, int mp) in new[] { ("Apple", 20, 0), ("Plum", 0, 15) })
            {
                GameObject t = Go(n, grove.transform);
                t.AddComponent<BoxCollider>();
                var tree = t.AddComponent<FruitTree>();
                (tree.healHP, tree.healMP, tree.canRespawn, tree.maxDaysUntilRespawn) = (hp, mp, true, 1);
                tree.fruitModel = Go("Fruit", t.transform);
            }
            grove.gameObject.SetActive(true);
        });
        FruitTree apple = grove.transform.GetChild(0).GetComponent<FruitTree>(), plum = grove.transform.GetChild(1).GetComponent<FruitTree>();
        // FruitSeason is not set yet, so the trees start bare.
        Assert.False(apple.fruitModel.activeSelf);

        Use(herb);
        Assert.Equal(1, Held("herbRed").amount);
        Assert.True(!herb.flowerGraphics[0].activeSelf && herb.inactiveGraphics[0].activeSelf);
        GameHost.Click("AcceptItem");
        NoteGone();
        Use(herb);
        Assert.Equal(Text("NOTE_HERB_PICKED"), Notes.Last());
        Away(herb);
        Use(beast);
        Assert.Equal(DelusionManager.GameState.PLAYER_DISABLED, GameHost.State);
        // The creature's 2 herbs join the 1 already held: 3.
        Assert.Equal(3, Held("herbRed").amount);
        GameHost.Wait(1.5f);
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        NoteGone();
        Use(beast);
        Assert.Equal(Text("NOTE_CREATURE_EMPTY"), Notes.Last());
        Away(beast);

        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("FruitSeason", true);
        GameHost.Step(2);
        Assert.True(apple.fruitModel.activeSelf && plum.fruitModel.activeSelf);
        // Dropping health by 50 leaves room for the apple's +20 to show in full.
        MonoSingleton<DelusionStats>.Instance.ChangeHealth(-50, false);
        float hp = Stats.currentHealth;
        NoteGone();
        Use(apple);
        Assert.Equal(hp + 20, Stats.currentHealth);
        Assert.Equal(Text("NOTE_FRUIT"), Notes.Last());
        Assert.False(apple.fruitModel.activeSelf);
        Away(apple);
        Stats.currentMana = 50;
        Use(plum);
        // 50 + 15 from the plum = 65.
        Assert.Equal(65, Stats.currentMana);
        Away(plum);

        // One Sleep regrows the herb, the creature and both trees, proving their day and rest
        // handlers were subscribed.
        Sleep();
        Assert.True(herb.flowerGraphics[0].activeSelf && beast.flowerGraphics[0].activeSelf);
        Assert.True(apple.fruitModel.activeSelf && plum.fruitModel.activeSelf);
        // A stack at inventoryItemCap makes the herb refuse; with lookTarget set, the check is
        // that play returns to RUNNING and the flower stays.
        Held("herbRed").amount = Inv.inventoryItemCap;
        herb.lookTarget = herb.transform;
        Use(herb);
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.True(herb.flowerGraphics[0].activeSelf);
        Away(herb);
        // Out of season, the trees go bare again after two frames.
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("FruitSeason", false);
        GameHost.Step(2);
        Assert.False(apple.fruitModel.activeSelf);
    }

    // The journal's inventory: the Inventory key opens it on equipment, a page of twelve with the scroll buttons
    // paging on, the tooltip following the selected slot, the other category tabs; a weapon clicked is equipped and
    // a potion drunk through the confirm panel, a key item clicked asks nothing.
    [Fact]
    public void InventoryPagesTabsAndUse()
    {
        Play();
        string[] gear = { "sword", "dagger", "greatsword", "bow" };
        // i % 4 picks the item and i / 4 the rarity (0–3): 13 pieces of equipment, one more than a
        // page of 12.
        for (int i = 0; i < 13; i++) Inv.StoreItem(Item(gear[i % 4], (ItemRarity)(i / 4)), ItemPopupMode.NoNote);
        foreach (string id in new[] { "ringSturdy", "potionHealth", "spellHeal", "passport" }) Inv.StoreItem(Item(id), ItemPopupMode.NoNote);
        Inv.StoreItem(Item("journal"), ItemPopupMode.NoNote);
        GameHost.Press("Inventory");
        Assert.Equal(DelusionManager.GameState.CHARPANELS, GameHost.State);
        const string grid = "Canvases/GamePanelCanvas/journalContainer/inventoryPanel/InventoryGrid/", tip = "Canvases/GamePanelCanvas/journalContainer/sidePanel/InfoContextual/Item/ItemName: ";
        // Gives null for a hidden slot.
        string Name(int slot) => Inv.inventoryDisplaySlots[slot].activeSelf ? Inv.inventoryDisplaySlots[slot].GetComponent<SlotInventory>().itemInst.ReturnItemName() : null;
        Assert.Equal("Shroomweave Sword", Name(0));
        Assert.Contains(grid + "Slot0/Name/Text: Shroomweave Sword", GameHost.Screen());
        Hover(Inv.inventoryDisplaySlots[1]);
        Assert.Contains(tip + Name(1), GameHost.Screen());
        Assert.Equal(12, Inv.inventoryDisplaySlots.Count(s => s.activeSelf));
        Assert.True(Inv.scrollDown.interactable && !Inv.scrollUp.interactable);
        string fifth = Name(4);
        Assert.True(GameHost.Click("ScrollDown"));
        // Scrolling moves the view by four slots: the old fifth item is now first, and items 4–12
        // fill 9 slots.
        Assert.Equal(fifth, Name(0));
        Assert.Equal(9, Inv.inventoryDisplaySlots.Count(s => s.activeSelf));
        Assert.True(!Inv.scrollDown.interactable && Inv.scrollUp.interactable);

        string[] tabs = { "ringSturdy", "potionHealth", "spellHeal", "passport" };
        for (int i = 0; i < 4; i++)
        {
            // SubCat2 to SubCat5 are checked against the ring, potion, spell and key item in that
            // order.
            Assert.True(GameHost.Click("SubCat" + (i + 2)));
            Assert.Contains(Held(tabs[i]).ReturnItemName(), Enumerable.Range(0, 12).Select(Name));
        }
        DelusionMenu menu = MonoSingleton<DelusionMenu>.Instance;
        Assert.True(GameHost.Click("InventoryGrid/Slot0") && GameHost.Click("InventoryGrid/Slot1"));
        // On the key-item tab, clicking slots opens no confirm screen.
        Assert.False(menu.confirmScreenActive);

        Assert.True(GameHost.Click("SubCat1"));
        ItemInstance sword = Inv.inventoryDisplaySlots[0].GetComponent<SlotInventory>().itemInst;
        Assert.True(GameHost.Click("InventoryGrid/Slot0"));
        Assert.Contains("Canvases/ConfirmCanvas/ConfirmScreen/Message: " + Text("CONFIRM_EQUIP_ITEM"), GameHost.Screen());
        // Accepting equips the clicked weapon into the first weapon slot and switches the journal
        // to the equipment panel.
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        Assert.True(sword.isEquipped);
        Assert.Same(sword, MonoSingleton<DelusionEquipment>.Instance.eqpWeapons[0]);
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.equipment, MonoSingleton<DelusionCharPanels>.Instance.activeCharPanel);
        Assert.True(GameHost.Click("InventoryTab"));
        Assert.True(GameHost.Click("SubCat3"));
        // Health is lowered so the potion's heal shows; drinking the only potion removes it and
        // play returns to RUNNING.
        MonoSingleton<DelusionStats>.Instance.ChangeHealth(-60, false);
        float hp = Stats.currentHealth;
        Assert.True(GameHost.Click("InventoryGrid/Slot0"));
        Assert.Contains("Canvases/ConfirmCanvas/ConfirmScreen/Message: " + Text("CONFIRM_USE_ITEM"), GameHost.Screen());
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        GameHost.Wait(2.5f);
        Assert.True(Stats.currentHealth > hp);
        Assert.Null(Held("potionHealth"));
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);

    }

    // Gear, rings and spells equipped from the equipment page's slots (stats follow), unequipped with a right
    // click (a weapon too, after continuing with none drawn yet); the quick slots cycle with the switch keys (not with a single spell); a spell slot locks when casting
    // drops, taking its spell off with a note; a locked slot only says so.
    [Fact]
    public void EquipmentQuickSlotsAndSpellSlots()
    {
        Play();
        foreach (string id in new[] { "journal", "sword", "dagger", "clothesWizard", "ringHealthPlus", "spellHeal", "spellSpeed", "spellCharm", "potionHealth", "potionMana" })
            Inv.StoreItem(Item(id), ItemPopupMode.NoNote);
        DelusionEquipment eq = MonoSingleton<DelusionEquipment>.Instance;
        ItemInstance Quick(GameObject[] slots, int i) => slots[i].GetComponent<SlotEquipment>().itemInst;
        void Equip(string slot, string id)
        {
            Assert.True(GameHost.Click(slot));
            // If the item is not shown, the index is -1 and the click on "Slot-1" fails the
            // assertion.
            int i = Array.FindIndex(Inv.inventoryDisplaySlots, s => s.activeSelf && s.GetComponent<SlotInventory>().itemInst.itemInstanceID == id);
            Assert.True(GameHost.Click("InventoryGrid/Slot" + i));
        }
        // Base values before any gear: casting 25, max health 123.
        Assert.Equal((25, 123), (Stats.casting.GetValue(), Stats.maxHealth.GetValue()));
        GameHost.Press("Inventory");
        Assert.True(GameHost.Click("EquipmentTab"));
        Assert.True(GameHost.Click("Accessory1"));
        // An empty accessory slot offers the no-item cancel button; Cancel returns to the default
        // selection mode.
        Assert.True(Inv.noItemCancelBtn.activeSelf);
        GameHost.Press("Cancel");
        Assert.Equal(DelusionInventory.SelectionMode.defaultInventory, Inv.activeSelectionMode);

        Equip("Weapon1", "sword");
        Equip("Weapon2", "dagger");
        Equip("Ring1", "ringHealthPlus");
        Equip("Body", "clothesWizard");
        Assert.Contains("Canvases/GamePanelCanvas/journalContainer/equipmentPanel/EquipmentPage1/Weapon1/Name/Text: Poor Sword", GameHost.Screen());
        // The ring and the clothes together add 8 casting, 20 health and 2 armour; the right
        // clicks below split these up.
        Assert.Equal((33, 143, 2), (Stats.casting.GetValue(), Stats.maxHealth.GetValue(), Stats.armour.GetValue()));
        Assert.True(GameHost.Click("SubCat2"));
        Equip("Spell1", "spellHeal");
        Equip("Spell3", "spellSpeed");
        // With spells in Spell1 and Spell3, the spell quick slot stays at 0.
        Assert.Equal((QuickSlot)0, Stats.spellQuickSlot);
        Assert.True(GameHost.Click("SubCat3"));
        Equip("Useable1", "potionHealth");
        Equip("Useable2", "potionMana");
        NoteGone();
        // Clicking a locked spell slot only shows a note.
        Assert.True(GameHost.Click("SubCat2") && GameHost.Click("SpellLocked4"));
        Assert.Equal(Text("NOTE_SPELL_SLOT_LOCKED"), Notes.Last());

        // The journal is closed before the switch keys are pressed.
        GameHost.Press("Inventory");
        Assert.Equal("Poor Sword", Quick(eq.quickWeapons, 0).ReturnItemName());
        GameHost.Press("SwitchWeapon");
        Assert.Equal((WeaponSlot.slot1, "dagger"), (Stats.weaponSlot, Quick(eq.quickWeapons, 0).itemInstanceID));
        GameHost.Press("SwitchItem");
        // SwitchItem rotates the quick items, so the mana potion now shows first.
        Assert.Equal((QuickSlot.slot1, "potionMana", "potionHealth"), (Stats.itemQuickSlot, Quick(eq.quickItems, 0).itemInstanceID, Quick(eq.quickItems, 1).itemInstanceID));
        GameHost.Press("SwitchSpell");
        Assert.Equal(QuickSlot.slot2, Stats.spellQuickSlot);

        GameHost.Press("Inventory");
        Assert.True(GameHost.Click("SubCat1"));
        RightClick("Ring1");
        // Taking off the ring drops max health by its 20, back to 123.
        Assert.Equal(123, Stats.maxHealth.GetValue());
        NoteGone();
        RightClick("Body");
        // Without the clothes, casting falls to 25 and armour to 0; the spell slot that locks
        // takes spellSpeed off with a note.
        Assert.Equal((25, 0), (Stats.casting.GetValue(), Stats.armour.GetValue()));
        Assert.False(Held("spellSpeed").isEquipped);
        Assert.Equal(Text("NOTE_SPELL_UNEQUIPPED"), Notes.Last());
        GameHost.Press("Inventory");
        GameHost.Press("SwitchSpell");
        // With only the heal spell left, SwitchSpell goes from slot 2 back to slot 0.
        Assert.Equal((QuickSlot.slot0, "spellHeal"), (Stats.spellQuickSlot, Quick(eq.quickSpells, 0).itemInstanceID));

        SaveAndContinue();
        // In the reloaded game, unequipping the weapon directly must work while none has been
        // drawn yet.
        MonoSingleton<DelusionEquipment>.Instance.UnequipItem(EquippedSlot.Weapon1);
        Assert.False(Held("sword").isEquipped);
    }

    static void RightClick(string name)
    {
        // Only a pointer click with the right button is sent, to the clickable found by name,
        // followed by one frame.
        var e = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Right };
        UnityEngine.EventSystems.ExecuteEvents.Execute(GameHost.FindClickable(name), e, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        GameHost.Step();
    }
}

/*
 * Drives the game's quest, fact, note, book, map and trigger systems through a hosted game and
 * checks what each one changes. Each test builds its scene objects in the "DelusionMain" hook and
 * may adjust managers or panels in the boot hook. It then boots, starts a new game and creates a
 * character. After that it presses input actions (Interact, Item, Map, Inventory, DebugPublic),
 * steps or waits frames, and asserts on facts, task stages, coin, held items, active objects and
 * the lines rendered to the screen. QuestHostTest supplies the shared setup, log capture, readers
 * and scene builders. The test class adds builders for task triggers, props, book readers and a
 * weapon strike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Shared by the quest and dialogue tests: a new game played past character creation, and small scene builders.
public abstract class QuestHostTest : HostTest
{
    /// <summary>
    /// Messages of every log type except plain Log (warnings, errors, asserts, exceptions) are
    /// collected here. This lets tests check refusals that the game reports only through the log.
    /// </summary>
    protected readonly List<string> Logged = new List<string>();
    /// <summary>
    /// Filters by type before adding, so ordinary Debug.Log chatter never reaches Logged and
    /// WasLogged matches only warnings and errors.
    /// </summary>
    void Log(string message, string stack, LogType type) { if (type != LogType.Log) Logged.Add(message); }
    /// <summary>
    /// Substring match against any captured message, so a test can look for the fixed part of a
    /// message whose ending varies.
    /// </summary>
    protected bool WasLogged(string text) => Logged.Any(l => l.Contains(text));

    /// <summary>
    /// Application.logMessageReceived is a static event. Without this unsubscription the handler
    /// would keep this test's list alive and keep filling it during later tests.
    /// </summary>
    public override void Dispose()
    {
        Application.logMessageReceived -= Log;
        base.Dispose();
    }

    /// <summary>
    /// Order matters here. The hooks must be registered before Host.Boot runs them, and the log
    /// handler is attached only after boot. Then the new game and character creation follow, so
    /// every test starts in play with a created character.
    /// </summary>
    protected void Play(Action<GameObject> scene = null, Action boot = null)
    {
        // The hook's own argument is ignored; the builder gets a fresh root named "QuestScene" to
        // parent its objects under. Tests assign their locals inside this callback and read them
        // after Play returns.
        if (scene != null) Host.Extend["DelusionMain"] = s => scene(new GameObject("QuestScene"));
        // The boot hook runs before the new game starts. Tests use it to change manager data (book
        // text, library buttons, map UI) that must already be in place when play begins.
        if (boot != null) Host.Extend["DelusionBoot"] = s => boot();
        Assert.True(Host.Boot());
        // Subscribing after Boot means nothing logged during boot is captured, while messages from
        // NewGame and character creation are.
        Application.logMessageReceived += Log;
        Assert.True(Host.NewGame());
        CreateCharacter();
    }

    /// <summary>
    /// Read through the save singleton on every access rather than cached, so code running after a
    /// continue uses whatever FactDB the save then holds.
    /// </summary>
    protected static FactDB Facts => MonoSingleton<DelusionSave>.Instance.Facts;
    /// <summary>
    /// GetFact's bool result is discarded, so a missing key and a stored false look alike here.
    /// Tests that need the difference call Facts.GetFact directly.
    /// </summary>
    protected static bool Bool(string key) { Facts.GetFact(key, out bool v); return v; }
    protected static int Int(string key) { Facts.GetFact(key, out int v); return v; }
    /// <summary>
    /// Screen lines have the form "path/to/Object: text", so tests pass either a path fragment or a
    /// path with its text.
    /// </summary>
    protected static bool Shows(string text) => GameHost.Screen().Any(l => l.Contains(text));
    /// <summary>
    /// The note display's current text. It can still hold the last note after the note has faded,
    /// which is why NoteShows also checks noteIsDisplaying.
    /// </summary>
    protected static string Note => MonoSingleton<DelusionNote>.Instance.displayText.text;
    // No note on screen any more (a non-stackable note is dropped while one shows).
    protected static bool Quiet() => GameHost.RunUntil(() => !MonoSingleton<DelusionNote>.Instance.noteIsDisplaying, 30f);
    // True once that note is on screen (queued notes show one after another).
    protected static bool NoteShows(string text) => GameHost.RunUntil(() => Note == text && MonoSingleton<DelusionNote>.Instance.noteIsDisplaying, 20f);
    /// <summary>
    /// The new character's coin total, read from the stats singleton each time it is used.
    /// </summary>
    protected static int Coin => MonoSingleton<DelusionStats>.Instance.characterStats.coin;
    /// <summary>
    /// Looks up the item at any rarity; tests expect null once none of that id is held.
    /// </summary>
    protected static ItemInstance Held(string id) => MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(id);

    /// <summary>
    /// Each press is followed by a short wait so the dialogue has frames to advance before the next
    /// input or assertion.
    /// </summary>
    protected static void Confirm() { GameHost.Press("Confirm"); GameHost.Wait(0.2f); }
    protected static void Talk() { GameHost.Press("Interact"); GameHost.Wait(0.3f); }

    // Dialogue graphs as their assets hold them, built through the XNode replacement.
    protected static DialogueGraphNode Line(DialogueTree tree, string text, EDialogueActionType enter = EDialogueActionType.None, string name = "", string param = "")
    {
        // A new node added to the tree gets its default text and an enter action. With the
        // defaults (None, empty name and param) entering the node does nothing extra.
        var n = tree.AddNode<DialogueGraphNode>();
        n.Text.Default = text;
        n.OnNodeEnter = new DialogueNodeActionData { Type = enter, Name = name, Param = param };
        return n;
    }

    /// <summary>
    /// Connects a named output port (for example "Branch If True") to the target node's "Input
    /// Node" port.
    /// </summary>
    protected static void Link(DialogueGraphNode from, string port, DialogueGraphNode to) => from.GetOutputPort(port).Connect(to.GetInputPort("Input Node"));

    // A node with one choice per text; the inspector keeps such a node on the Input transition.
    protected static DialogueGraphNode Menu(DialogueTree tree, string text, params string[] choices)
    {
        // A new node already holds one choice slot, so the loop starts at 1. With three choices,
        // two outputs are added and Choices[0..2] are filled.
        DialogueGraphNode n = Line(tree, text);
        for (int i = 1; i < choices.Length; i++) n.AddDialogueOutput();
        for (int i = 0; i < choices.Length; i++) n.Choices[i].Default = choices[i];
        // Set after the choices exist, matching how the inspector leaves a multi-choice node on
        // the Input transition.
        n.Type = EDialogueTransitionType.Input;
        return n;
    }

    protected static DialogueGraphNode Branch(DialogueTree tree, string text, DialogueGraphNode onTrue, DialogueGraphNode onFalse)
    {
        // A branch node gets both ports wired at once, so the graph never holds a branch with only
        // one outcome.
        DialogueGraphNode n = Line(tree, text);
        n.Type = EDialogueTransitionType.Branch;
        Link(n, "Branch If True", onTrue);
        Link(n, "Branch If False", onFalse);
        return n;
    }

    protected static NPCBase Npc(Transform parent, string tag, DialogueTree tree)
    {
        // The NPC sits under its own root, while the component lives on the usable child so the
        // use ray can hit it.
        var root = new GameObject(tag + "Root");
        root.transform.SetParent(parent, false);
        // "RayTrigTalk" is used instead of the plain "RayTrig" tag, so Interact treats the hit as
        // talking rather than using.
        GameObject g = Usable(tag, root.transform, "RayTrigTalk");
        var npc = g.AddComponent<NPCBase>();
        npc.NPCTag = tag;
        npc.dialogueTree = tree;
        // Both look targets point at the usable object itself, so no separate head transform is
        // needed.
        npc.lookTarget = npc.secondaryLookTarget = g.transform;
        return npc;
    }

    // A thing 1.5 m from the player's start at that bearing (degrees), at eye height, facing the player.
    protected static GameObject Around(string name, Transform parent, float bearing, string tag = "RayTrig")
    {
        GameObject g = Usable(name, parent, tag);
        // The bearing rotates forward about the vertical axis. Bearing 0 gives (0, 0, 1), and
        // bearing 90 gives (1, 0, 0), placing the thing at (1.5, 1.7, 0).
        var dir = Quaternion.Euler(0f, bearing, 0f) * Vector3.forward;
        // LookRotation(-dir) turns the thing to face back toward the origin, where the player
        // starts.
        g.transform.SetPositionAndRotation(new Vector3(0f, 1.7f, 0f) + dir * 1.5f, Quaternion.LookRotation(-dir));
        return g;
    }

    // The player turns to the thing and presses Interact.
    protected static void Use(GameObject g)
    {
        // The player object is found by its scene name "DreadPlayer", on every call.
        Transform player = GameObject.Find("DreadPlayer").transform;
        Vector3 to = g.transform.position - player.position;
        // The y component is zeroed, so the player only yaws toward the target and the view keeps
        // its pitch. Targets are placed at eye height 1.7 so a level ray reaches them.
        player.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
        GameHost.Press("Interact");
        GameHost.Wait(0.3f);
    }

    // An enter-zone trigger (TriggerOnPlayerEnter with its QuestObject, trigger box and body) at that place.
    protected static TriggerOnPlayerEnter Zone(string name, Transform parent, Vector3 at)
    {
        // The zone is placed at a world position independent of its parent, because position is
        // set after SetParent.
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.position = at;
        var box = g.AddComponent<BoxCollider>();
        (box.isTrigger, box.size) = (true, new Vector3(3f, 3f, 3f));
        // Unity sends trigger messages only when one of the two colliders has a rigidbody. A
        // kinematic one stays put and ignores gravity.
        g.AddComponent<Rigidbody>().isKinematic = true;
        g.AddComponent<QuestObject>();
        var zone = g.AddComponent<TriggerOnPlayerEnter>();
        // Every list is set empty and every reference null, so only the fields a test assigns
        // afterwards carry values.
        zone.objectsToTurnOn = zone.objectsToTurnOff = new GameObject[0];
        zone.animatorsToSetBool = new Animator[0];
        zone.taskTrig = null;
        zone.objToMessage = null;
        zone.deathRespawnPoint = null;
        return zone;
    }

    // The player walks to that place (and stands there for a moment).
    protected static void WalkTo(Vector3 at)
    {
        // Teleports rather than walks, keeping x and z and fixing y at 1. The 0.3 s wait gives
        // physics frames to report entering or leaving a zone.
        GameObject.Find("DreadPlayer").transform.position = new Vector3(at.x, 1f, at.z);
        GameHost.Wait(0.3f);
    }

    // A usable thing 1.5 m in front of the player's camera at the start, its collider tagged for the use ray.
    protected static GameObject Usable(string name, Transform parent, string tag = "RayTrig")
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        // World position (0, 1.7, 1.5) is set after parenting, so the thing sits 1.5 m straight
        // ahead at eye height whatever its parent's position.
        g.transform.position = new Vector3(0f, 1.7f, 1.5f);
        g.tag = tag;
        // A thin 1 x 1 x 0.2 box, wide enough for the use ray from the start point to hit.
        g.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
        g.AddComponent<QuestObject>();
        return g;
    }
}

public class QuestTests : QuestHostTest
{
    /// <summary>
    /// The task manager singleton, looked up on each access.
    /// </summary>
    static DelusionTasks Tasks => MonoSingleton<DelusionTasks>.Instance;
    /// <summary>
    /// Yields 0 when the player holds no such task, because the null-conditional stops at a missing
    /// task.
    /// </summary>
    static int Stage(string id) => Tasks.GetPlayerTask(id)?.activeStage.stageID ?? 0;

    static GameObject TaskTrigger(Transform parent, string name, float bearing, string task, int stage, bool popup = false)
    {
        // Placed around the start by bearing; the trigger fields are set right after creation.
        GameObject g = Around(name, parent, bearing);
        var t = g.AddComponent<SimpleTaskTrigger>();
        (t.taskID, t.taskStage, t.hasPopup) = (task, stage, popup);
        return g;
    }

    // Task triggers used with Interact (SimpleTaskTrigger) and an enter-zone (its QuestObject) start, advance and
    // finish tasks (notes, facts, the stage popup, coin and faction rewards, an item handed over); an unknown task, a
    // lower stage and a missing item are refused; after return to title and continue, the save written on each
    // update restores the tasks with no reward paid twice, the stage's key item given back, the quest log listing them.
    [Fact]
    public void TasksFromTheirTriggersSavedAndRestored()
    {
        // Filled inside the scene hook and read once Play has returned. Index i sits at bearing 45
        // * i, so Use(t[i]) turns the player to that trigger.
        GameObject[] t = null;
        Play(s =>
        {
            // An enter-zone at x = 20 whose QuestObject is keyed to task "castle" stage 50.
            // Walking in after the Throne trigger set stage 10 is what finishes the castle task.
            QuestObject throneRoom = Zone("ThroneRoom", s.transform, new Vector3(20f, 1f, 0f)).GetComponent<QuestObject>();
            (throneRoom.taskString, throneRoom.taskStage) = ("castle", 50);
            t = new[]
            {
                TaskTrigger(s.transform, "Cell", 0f, "mainQuest", 10, true),
                TaskTrigger(s.transform, "Yard", 45f, "mainQuest", 20),
                TaskTrigger(s.transform, "OldCell", 90f, "mainQuest", 15),
                TaskTrigger(s.transform, "Home", 135f, "mainQuest", 40),
                TaskTrigger(s.transform, "Nowhere", 180f, "noSuchTask", 10),
                TaskTrigger(s.transform, "Kettle", 225f, "ignaviusTea", 10),
                TaskTrigger(s.transform, "TeaTable", 270f, "ignaviusTea", 20),
                TaskTrigger(s.transform, "Throne", 315f, "castle", 10),
            };
        });
        var stats = MonoSingleton<DelusionStats>.Instance;

        // The Cell trigger starts mainQuest at 10 with the popup, so the quest note and the
        // quest-note panel text both appear. The panel is then closed with QuestNoteExit.
        Use(t[0]);
        Assert.Equal(10, Stage("mainQuest"));
        Assert.True(Bool("mainQuest"));
        Assert.True(NoteShows("Quest started: The Main Quest"));
        Assert.True(Shows("questNotePanel/Inner/Words/Text: Wake up in the cell and find a way out."));
        Assert.True(GameHost.Click("QuestNoteExit"));
        // Yard moves mainQuest to 20. The fact holds the stage number, so Int gives 20.
        Use(t[1]);
        Assert.Equal(20, Int("mainQuest"));
        Assert.True(NoteShows("Quest updated: The Main Quest"));
        // OldCell asks for stage 15, below the active 20, so it is refused with a logged warning
        // and the stage stays at 20.
        Use(t[2]);
        Assert.True(WasLogged("new stage is LOWER than active stage"));
        // An unknown task ID is refused with a log message, no task is created and mainQuest is
        // untouched.
        Use(t[4]);
        Assert.True(WasLogged("TaskStage 10 not found in null"));
        Assert.Equal(20, Int("mainQuest"));
        Assert.Null(Tasks.GetPlayerTask("noSuchTask"));

        // Kettle starts ignaviusTea at 10. TeaTable's stage 20 is first refused because herbShroom
        // is not held, leaving the stage at 10.
        Use(t[5]);
        Use(t[6]);
        Assert.True(WasLogged("Required Item not found"));
        Assert.Equal(10, Stage("ignaviusTea"));
        var inv = MonoSingleton<DelusionInventory>.Instance;
        // Stored with NoNote so no item note queues ahead of the quest note checked below.
        inv.StoreItem(inv.CreateItem("herbShroom", ItemRarity.Poor, 1), ItemPopupMode.NoNote);
        Use(t[6]);
        // With the item held, stage 20 finishes the task. The Complete fact turns true and the
        // task fact false, the reward brings Coin to 30, and the herb is taken.
        Assert.True(Tasks.GetPlayerTask("ignaviusTea").isComplete);
        Assert.True(Bool("ignaviusTeaComplete"));
        Assert.False(Bool("ignaviusTea"));
        Assert.Equal(30, Coin);
        Assert.Null(Held("herbShroom"));
        Assert.True(NoteShows("Quest finished: A Cup of Tea"));

        // Throne starts castle at 10. Walking into the ThroneRoom zone and back completes it and
        // moves faction reputation to +5 Union and -5 Outlaw.
        Use(t[7]);
        WalkTo(new Vector3(20f, 1f, 0f));
        WalkTo(Vector3.zero);
        Assert.True(Bool("castleComplete"));
        Assert.Equal(5, stats.CheckFactionRepAsInt(Factions.Union));
        Assert.Equal(-5, stats.CheckFactionRepAsInt(Factions.Outlaw));
        // Home moves mainQuest to 40; the journal is not yet held at this point.
        Use(t[3]);
        Assert.Equal(40, Stage("mainQuest"));
        Assert.Null(Held("journal"));

        // After returning to title and continuing, the restored save must match: same stages, coin
        // not paid again, reputation kept, and the journal handed back for stage 40.
        SaveAndContinue();
        Assert.Equal(40, Stage("mainQuest"));
        Assert.True(Tasks.GetPlayerTask("ignaviusTea").isComplete && Tasks.GetPlayerTask("castle").isComplete);
        Assert.Equal(30, Coin);
        Assert.Equal(5, stats.CheckFactionRepAsInt(Factions.Union));
        Assert.True(Bool("castleComplete"));
        Assert.NotNull(Held("journal"));
        // Inventory opens the character panels. QuestTab lists the active quest, and after
        // clicking SubCat2 the slots list the two finished tasks in order.
        GameHost.Press("Inventory");
        Assert.Equal(DelusionManager.GameState.CHARPANELS, GameHost.State);
        Assert.True(GameHost.Click("QuestTab"));
        Assert.True(Shows("SmallSlot0/Quest/Text: The Main Quest"));
        Assert.True(GameHost.Click("SubCat2"));
        Assert.True(Shows("SmallSlot0/Quest/Text: A Cup of Tea"));
        Assert.True(Shows("SmallSlot1/Quest/Text: The Castle"));
    }

    static GameObject Prop(string name, Transform parent, bool active = true)
    {
        // A bare named object, optionally inactive from the start, used as a switchable target.
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    // Objects switched by a task's stage (TriggerByTask, ToggleObjectByTask), a fact (TriggerByFactOrTask, set by
    // a lever), the world state (set by enter-zones) and an item held (TriggerWithItem), each as its trigger fires.
    // A task not started and a missing fact leave them off; a world state going back is ignored.
    [Fact]
    public void ObjectsFollowTaskFactWorldStateAndItems()
    {
        // Locals filled by the scene hook. Each prop starts active except BannerDown, so the first
        // assertions show which triggers already acted at load.
        GameObject bannerUp = null, bannerDown = null, camp = null, gate = null, guard = null, mark = null, lever = null, throne = null;
        Animator lamps = null;
        Play(s =>
        {
            Transform p = s.transform;
            (bannerUp, bannerDown, camp, gate, guard, mark) = (Prop("BannerUp", p), Prop("BannerDown", p, false), Prop("Camp", p),
                Prop("Gate", p), Prop("Guard", p), Prop("CompassMark", p));
            // Bound to castle stage 10 only: BannerUp on and BannerDown off while castle is at
            // that stage.
            var byTask = Prop("ByTask", p).AddComponent<TriggerByTask>();
            (byTask.taskToCheck, byTask.stagesWhenActive) = ("castle", new[] { 10 });
            (byTask.objectsOnWhenActive, byTask.objectsOffWhenActive) = (new[] { bannerUp }, new[] { bannerDown });
            byTask.animatorsToSetBool = null;
            // Camp follows castle being active, and alwaysOffIfCompleted forces it off once castle
            // completes. Both stage lists are left empty.
            var toggle = Prop("Toggle", p).AddComponent<ToggleObjectByTask>();
            toggle.taskCnd = new TaskConditions { taskToCheck = "castle", alwaysOffIfCompleted = true, alwaysOnIfActive = true,
                stagesWhenActive = new int[0], stagesWhenInactive = new int[0] };
            (toggle.objectsOnWhenActive, toggle.objectsOffWhenActive) = (new[] { camp }, new GameObject[0]);
            // Gate is on only while the bool fact GateOpen is true.
            var byFact = Prop("ByFact", p).AddComponent<TriggerByFactOrTask>();
            byFact.typeOfTrigger = TriggerByFactOrTask.FactOrTask.Fact;
            byFact.factCnd = new TriggerByFactOrTask.FactConditions { factType = TriggerByFactOrTask.TypeOfFact.Bool, factToCheck = "GateOpen", mustBeTrue = true };
            (byFact.objectsOnWhenActive, byFact.objectsOffWhenActive) = (new[] { gate }, new GameObject[0]);
            byFact.triggerByRest = null;
            lamps = Prop("Lamps", p).AddComponent<Animator>();
            // Drives the Lamps animator's "lit" bool from the int fact GateOpenings compared
            // against 2. The test expects a value of 2 to light the lamps and 1 to unlight them.
            var byInt = Prop("ByInt", p).AddComponent<TriggerByFactOrTask>();
            byInt.typeOfTrigger = TriggerByFactOrTask.FactOrTask.Fact;
            byInt.factCnd = new TriggerByFactOrTask.FactConditions { factType = TriggerByFactOrTask.TypeOfFact.Int, factToCheck = "GateOpenings", activeIfGreaterInt = 2 };
            (byInt.animatorsToSetBool, byInt.animationVariable, byInt.animBoolOrTriggerString) = (new[] { lamps }, TriggerByFactOrTask.BoolOrTrigger.Bool, "lit");
            (byInt.objectsOnWhenActive, byInt.objectsOffWhenActive, byInt.triggerByRest) = (new GameObject[0], new GameObject[0], null);
            // Guard is on while the character's world state is Tutorial.
            var byWorld = Prop("ByWorld", p).AddComponent<TriggerByFactOrTask>();
            (byWorld.typeOfTrigger, byWorld.worldState) = (TriggerByFactOrTask.FactOrTask.CharWorldState, CharWorldState.Tutorial);
            (byWorld.objectsOnWhenActive, byWorld.objectsOffWhenActive, byWorld.triggerByRest) = (new[] { guard }, new GameObject[0], null);
            // Mark follows whether a compass is held, re-checked when facts change, as storing and
            // removing the item does.
            var withItem = Prop("WithItem", p).AddComponent<TriggerWithItem>();
            (withItem.itemID, withItem.checkOnFactChange, withItem.turnOn, withItem.turnOff) = ("compass", true, new[] { mark }, new GameObject[0]);
            // Each Interact on the lever flips GateOpen through FactToggleDebug.
            lever = Around("Lever", p, 0f);
            var toggleFact = lever.AddComponent<FactToggleDebug>();
            toggleFact.factToToggle = "GateOpen";
            throne = TaskTrigger(p, "Throne", 90f, "castle", 10);
            // Three enter-zones at x = 20, 30 and 40 set world states Tutorial, InqCell and
            // CharQuests. The test expects InqCell after Tutorial to be ignored, while CharQuests
            // turns the guard off.
            foreach ((string name, float x, CharWorldState state) in new[] { ("TrainingGround", 20f, CharWorldState.Tutorial), ("CellBlock", 30f, CharWorldState.InqCell), ("Town", 40f, CharWorldState.CharQuests) })
            {
                TriggerOnPlayerEnter zone = Zone(name, p, new Vector3(x, 1f, 0f));
                (zone.setsNewWorldState, zone.newCharWorldState) = (true, state);
            }
        });

        // Before any trigger fires, the castle task is not started and no fact or item exists, so
        // every switched object is in its off state.
        Assert.False(bannerUp.activeSelf);
        Assert.True(bannerDown.activeSelf);
        Assert.False(camp.activeSelf);
        Assert.False(gate.activeSelf);
        Assert.False(guard.activeSelf);
        Assert.False(mark.activeSelf);

        // The Throne trigger sets castle to 10, and TriggerByTask swaps the banners at once.
        Use(throne);
        Assert.True(bannerUp.activeSelf);
        Assert.False(bannerDown.activeSelf);
        // The camp is checked only after two more frames.
        GameHost.Step(2);
        Assert.True(camp.activeSelf);
        // Stage 50 leaves stage 10 and completes castle, and the test expects both the banner and
        // the camp to switch off immediately.
        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("castle", 50);
        Assert.False(bannerUp.activeSelf);
        Assert.False(camp.activeSelf);

        // The first lever use creates GateOpen as true and opens the gate; the second flips it
        // back and closes it.
        Use(lever);
        Assert.True(Bool("GateOpen"));
        Assert.True(gate.activeSelf);
        Use(lever);
        Assert.False(gate.activeSelf);
        // GateOpenings set to 2 lights the lamps; lowering it to 1 clears the bool again.
        Facts.ChangeOrCreateIntFact("GateOpenings", 2);
        Assert.True(lamps.GetBool("lit"));
        Facts.ChangeOrCreateIntFact("GateOpenings", 1);
        Assert.False(lamps.GetBool("lit"));

        // TrainingGround sets Tutorial and shows the guard. CellBlock leaves the state at
        // Tutorial, and Town's state hides the guard.
        WalkTo(new Vector3(20f, 1f, 0f));
        Assert.True(guard.activeSelf);
        WalkTo(new Vector3(30f, 1f, 0f));
        Assert.Equal(CharWorldState.Tutorial, MonoSingleton<DelusionStats>.Instance.GetWorldState());
        Assert.True(guard.activeSelf);
        WalkTo(new Vector3(40f, 1f, 0f));
        Assert.False(guard.activeSelf);

        var inv = MonoSingleton<DelusionInventory>.Instance;
        // Storing and removing the compass toggles the mark with no further step.
        inv.StoreItem(inv.CreateItem("compass", ItemRarity.Poor, 1), ItemPopupMode.NoNote);
        Assert.True(mark.activeSelf);
        inv.RemoveItem(Held("compass"));
        Assert.False(mark.activeSelf);
    }

    // The new game's initial facts; facts set by an animator state (SetFactOnAnim), an enter-zone and items
    // stored, read back and validated (int and bool conditions; a missing key gives ifNull, an unreadable value
    // false); the fact console (DebugPublic) lists the int facts as they change.
    [Fact]
    public void FactsSetReadValidatedAndShownOnTheConsole()
    {
        // The chest animator is built in code: a "closed" state, an "opened" state carrying
        // SetFactOnAnim, and an "open" trigger between them.
        Animator chest = null;
        Play(s =>
        {
            chest = Prop("Chest", s.transform).AddComponent<Animator>();
            var c = new RuntimeAnimatorController();
            c.AddState("closed", 1f, loop: true);
            var onOpen = ScriptableObject.CreateInstance<SetFactOnAnim>();
            onOpen.factToSet = "ChestOpened";
            c.AddState("opened", 1f, loop: true).AddBehaviour(onOpen);
            c.AddTransition("closed", "opened").Trigger("open");
            chest.runtimeAnimatorController = c;
            // An enter-zone at x = 20 that only sets the bool fact EnteredCrypt.
            TriggerOnPlayerEnter crypt = Zone("Crypt", s.transform, new Vector3(20f, 1f, 0f));
            crypt.factToSet = "EnteredCrypt";
        });

        // The new game already defines these facts: InnBedBought false, playerPicks as an int, and
        // ChartsHallowComplete matching "false". ChestOpened does not exist yet.
        Assert.True(Facts.GetFact("InnBedBought", out bool bed) && !bed);
        Assert.True(Facts.GetFact("playerPicks", out int _));
        Assert.True(FactDB.DoesFactExist("ChartsHallowComplete", "false"));
        Assert.False(Facts.GetFact("ChestOpened", out bool _));
        Assert.False(Shows("ConsoleFactText"));
        // DebugPublic shows the console, whose fact text the ammo assertion reads.
        GameHost.Press("DebugPublic");

        // The trigger needs two frames for the transition into "opened" to run the behaviour that
        // sets ChestOpened.
        chest.SetTrigger("open");
        GameHost.Step(2);
        Assert.True(Bool("ChestOpened"));
        WalkTo(new Vector3(20f, 1f, 0f));
        Assert.True(Bool("EnteredCrypt"));
        var inv = MonoSingleton<DelusionInventory>.Instance;
        // Storing ammo adds its amount to the int fact: 3, then 3 + 2 = 5.
        inv.StoreItem(inv.CreateItem("ammo", ItemRarity.Poor, 3), ItemPopupMode.NoNote);
        Assert.Equal(3, Int("ammo"));
        inv.StoreItem(inv.CreateItem("ammo", ItemRarity.Poor, 2), ItemPopupMode.NoNote);
        Assert.Equal(5, Int("ammo"));
        // The console's fact line shows each change, with the entries joined by " - ".
        Assert.EndsWith("ammo = 3 /  - ammo = 5", GameHost.Screen().Find(l => l.Contains("Console/ConsoleFactText:")));
        // ValidateFactCondition compares the stored value with the given one. ammo 5 is More than
        // 4, not Less than 5, and Equal to 5. Bool facts compare with "true" and "false".
        Assert.True(FactDB.ValidateFactCondition("ammo", "4", EFactValueCondition.More));
        Assert.False(FactDB.ValidateFactCondition("ammo", "5", EFactValueCondition.Less));
        Assert.True(FactDB.ValidateFactCondition("ammo", "5", EFactValueCondition.Equal));
        Assert.True(FactDB.ValidateFactCondition("EnteredCrypt", "true", EFactValueCondition.Equal));
        Assert.True(FactDB.ValidateFactCondition("ChestOpened", "false", EFactValueCondition.NotEqual));
        // For a key never set, the result is the ifNull argument, false unless passed. An
        // unreadable value such as "maybe" gives false even with ifNull true.
        Assert.False(FactDB.ValidateFactCondition("NeverSet", "true", EFactValueCondition.Equal));
        Assert.True(FactDB.ValidateFactCondition("NeverSet", "true", EFactValueCondition.Equal, true));
        Assert.False(FactDB.ValidateFactCondition("EnteredCrypt", "maybe", EFactValueCondition.Equal, true));
    }

    // DelusionQuest.ActivateQuest starts the scenario quest Q1 (data/QuestDatabase.json, its subquests wired to
    // the scene's QuestObjects as the inspector would); an enemy killed, a gate approached (enter-zone), a lever
    // used, the keeper talked to and the compass used complete its mandatory subquests; the quest then finishes with
    // its note, fact and object change. An unknown quest ID is refused.
    [Fact]
    public void ScenarioQuestFromActivateQuestToCompletion()
    {
        // Set inside the scene hook and wired into Q1's subquests after boot.
        EnemyRig intruder = null;
        GameObject lever = null, keeper = null, reward = null;
        QuestObject gate = null;
        Play(s =>
        {
            // The enemy is placed 12 m ahead of the start and set Passive.
            intruder = new EnemyRig("Intruder", new Vector3(0f, 0f, 12f), setup: r => r.C.hostileType = EnemyController.HostileType.Passive, parent: s.transform);
            gate = Zone("OldGate", s.transform, new Vector3(20f, 1f, 0f)).GetComponent<QuestObject>();
            lever = Around("Lever", s.transform, 90f);
            // Using the lever reports to its QuestObject through SimpleQuestUseTrig.
            lever.AddComponent<SimpleQuestUseTrig>();
            var talk = ScriptableObject.CreateInstance<DialogueTree>();
            // A one-line dialogue, so talking to the keeper and confirming twice ends the talk.
            Line(talk, "<NPC><BYE>");
            keeper = Npc(s.transform, "NPC", talk).gameObject;
            reward = Prop("RewardChest", s.transform, false);
        });
        var quests = MonoSingleton<DelusionQuest>.Instance;
        // Q1 comes from the quest database loaded from data. Its subquests are wired here by
        // reference, as the inspector would, before the quest is activated.
        QuestData q1 = quests.QuestDatabase.GetQuestData("Q1");
        List<SubQuestData> subs = q1.MainScenario.SubQuests;
        // The objective is the spawner's QuestObject, not the spawned enemy.
        subs[0].QuestObjectiveByRef = intruder.Spawner.GetComponent<QuestObject>();
        subs[1].QuestObjectiveByRef = gate;
        subs[2].QuestObjectiveByRef = lever.GetComponent<QuestObject>();
        subs[3].QuestObjectiveByRef = keeper.GetComponent<QuestObject>();
        // The reward chest is listed to be activated when Q1 completes; it starts inactive.
        q1.ObjectsChangedOnCompleted.Add(new QuestObjectState { GObject = reward, GObjectStateChange = EQuestObjectState.Activate });

        // An unknown ID is refused with a logged message and nothing becomes active.
        quests.ActivateQuest("Q9");
        Assert.True(WasLogged("Cannot find quest with ID: Q9"));
        Assert.Empty(quests.ActiveQuests);
        quests.ActivateQuest("Q1");
        Assert.True(NoteShows("Quest started: The Keeper's Yard"));
        // Rebuilt from the quest info on every call, so each assertion sees the current completion
        // flags.
        bool[] Done() => quests.GetAllQuestInfos()[0].MainScenario.subQuests.Select(i => i.Completed).ToArray();
        Assert.Equal("Defeat the intruder.", quests.GetAllQuestInfos()[0].MainScenario.subQuests[0].Description);

        // A 500-damage strike at the intruder's hitbox. RunUntil allows up to 5 s for the kill to
        // register on subquest 0.
        Strike(intruder.Hitbox.transform.position, 500);
        Assert.True(GameHost.RunUntil(() => Done()[0], 5f));
        // Entering the OldGate zone and stepping back to the start completes subquest 1.
        WalkTo(new Vector3(20f, 1f, 0f));
        WalkTo(Vector3.zero);
        Assert.True(Done()[1]);
        Use(lever);
        Assert.True(Done()[2]);
        // Talking and confirming twice runs the one-line dialogue to its end and completes
        // subquest 3.
        Use(keeper);
        Confirm();
        Confirm();
        Assert.True(Done()[3]);
        // Six subquests in all. The last two are still open after the four wired ones, and the
        // reward stays inactive because Q1 has not finished yet.
        Assert.Equal(new[] { true, true, true, true, false, false }, Done());
        Assert.False(reward.activeSelf);

        var inv = MonoSingleton<DelusionInventory>.Instance;
        inv.StoreItem(inv.CreateItem("compass", ItemRarity.Poor, 1), ItemPopupMode.NoNote);
        // The compass is equipped in Useable1 so the Item action uses it. That sets UsedCompass
        // and finishes Q1: no active quests, the completion fact set, the reward activated and the
        // finish note shown.
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(Held("compass"), EquippedSlot.Useable1);
        GameHost.Press("Item");
        Assert.True(Bool("UsedCompass"));
        Assert.Empty(quests.ActiveQuests);
        Assert.True(Bool("Q1_COMPLETED"));
        Assert.True(reward.activeSelf);
        Assert.True(NoteShows("Quest finished: The Keeper's Yard"));
    }

    // A player weapon's hit collider swung through that point.
    static void Strike(Vector3 at, int damage)
    {
        // Built inactive so the trigger collider and WeaponCollider fields are all set before
        // activation enables them at the target point.
        var g = new GameObject("PlayerBlade");
        g.SetActive(false);
        g.AddComponent<BoxCollider>().isTrigger = true;
        var blade = g.AddComponent<WeaponCollider>();
        blade.weaponOwner = WeaponColliderBase.WeaponOwner.Player;
        blade.damage = damage;
        g.transform.position = at;
        g.SetActive(true);
        // Three frames let the trigger overlap register the hit before the blade is destroyed.
        GameHost.Step(3);
        UnityEngine.Object.Destroy(g);
    }

    // The notes shown during that time, in order (each once), with the highest alpha seen within its first 0.2 s.
    static List<string> NotesFor(float seconds)
    {
        // Steps the game one frame at a time for the given span.
        var note = MonoSingleton<DelusionNote>.Instance;
        var seen = new List<string>();
        for (float t = 0f; t < seconds; t += EngineLoop.FrameTime)
        {
            GameHost.Step();
            // A text is added only while a note is displaying and it differs from the last one
            // recorded, so a note spanning many frames appears once.
            if (note.noteIsDisplaying && (seen.Count == 0 || seen[seen.Count - 1] != note.displayText.text)) seen.Add(note.displayText.text);
        }
        return seen;
    }

    // Notes from their callers queue and show one at a time, fading in over 0.5 s, staying 3 s and fading out
    // (on unscaled time, so also while paused); a non-stackable note (the map's "nothing to chart") is dropped while
    // another shows; the console lists the last eleven lines and the errors.
    [Fact]
    public void NotesQueueFadeAndConsoleLines()
    {
        // No scene or boot hooks; only the managers' own behaviour is tested.
        Play();
        var note = MonoSingleton<DelusionNote>.Instance;
        // Waits out the new game's own notes so the queue starts empty with the note fully faded.
        Assert.True(GameHost.RunUntil(() => !note.noteIsDisplaying, 30f));
        Assert.Equal(0f, note.noteCanvasGroup.alpha);

        // Three notes are issued in one frame. AddMapMarker returns false and its non-stackable
        // "nothing to chart" note is dropped because the quest note is showing, so only two notes
        // appear below.
        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("cwkSkiff", 10);
        MonoSingleton<DelusionStats>.Instance.ChangeCoin(5);
        Assert.False(MonoSingleton<DelusionBooks>.Instance.AddMapMarker());
        Assert.Equal("Quest started: The Skiff", note.displayText.text);
        // At 0.25 s into the 0.5 s fade-in the alpha should be about 0.5, hence the 0.3 to 0.7
        // range.
        GameHost.Wait(0.25f);
        Assert.InRange(note.noteCanvasGroup.alpha, 0.3f, 0.7f);
        // With timeScale at 0 the fade still reaches full alpha within 0.5 s, which shows it runs
        // on unscaled time.
        Time.timeScale = 0f;
        GameHost.Wait(0.5f);
        Assert.Equal(1f, note.noteCanvasGroup.alpha);
        Time.timeScale = 1f;
        // Ten seconds covers both queued notes, each about 0.5 s in, 3 s shown and a fade out,
        // with the quest note first.
        Assert.Equal(new List<string> { "Quest started: The Skiff", "Gained 5 coins" }, NotesFor(10f));
        Assert.False(note.noteIsDisplaying);
        Assert.Equal(0f, note.noteCanvasGroup.alpha);
        // With nothing showing, the same non-stackable note is now shown.
        Assert.False(MonoSingleton<DelusionBooks>.Instance.AddMapMarker());
        Assert.True(NoteShows("There is nothing new to chart here."));

        Assert.False(Shows("Console/ConsoleText"));
        // The console appears only after DebugPublic and still holds the early "Loading game."
        // line.
        GameHost.Press("DebugPublic");
        Assert.Contains("Loading game.", GameHost.Screen().Find(l => l.Contains("Console/ConsoleText:")));
        // Five task starts each add a "[NEW QUEST START]" line. Together with the error, they push
        // "Loading game." out of the kept lines.
        foreach (string task in new[] { "wyrm", "flesh", "godWarIsle", "godHunt", "endless" }) MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger(task, 10);
        Debug.LogError("A harmless error for the console");
        string console = GameHost.Screen().Find(l => l.Contains("Console/ConsoleText:"));
        Assert.DoesNotContain("Loading game.", console);
        Assert.EndsWith("[NEW QUEST START] taskTitle: endless newStageID: 10", console);
        // Eleven " - " separators are counted, the console's limit on kept lines. The error also
        // appears separately in ErrorText.
        Assert.Equal(11, console.Split(" - ").Length - 1);
        Assert.Contains("ErrorText: Error: A harmless error for the console", GameHost.Screen().Find(l => l.Contains("Console/ErrorText:")));
    }

    /// <summary>
    /// Returns an empty string rather than null when no line matches, so EndsWith and Contains
    /// assertions fail cleanly.
    /// </summary>
    static string Line(string path) => GameHost.Screen().Find(l => l.Contains(path)) ?? "";

    static Animator BookAnimator(GameObject g)
    {
        // Two looping states, "closed" and "open". BookUse and LibraryUse receive this animator,
        // and the test reads its "open" bool.
        var anim = g.AddComponent<Animator>();
        var c = new RuntimeAnimatorController();
        c.AddState("closed", 1f, loop: true);
        c.AddState("open", 1f, loop: true);
        anim.runtimeAnimatorController = c;
        return anim;
    }

    /// <summary>
    /// Places the reader by bearing like any usable thing and adds the requested UsableBase type.
    /// </summary>
    static T Reader<T>(Transform parent, string name, float bearing) where T : UsableBase
    {
        GameObject g = Around(name, parent, bearing);
        return g.AddComponent<T>();
    }

    // Books read at a lectern and a ledger (BookUse, Interact): title, pages of the paged text, page turns by
    // the PageRight/PageLeft actions and the buttons, exit; an unknown book opens nothing. The library shelf lists
    // the books read (an unread one stays hidden) and opens one; a dialogue's TaskPopup shows the quest-note popup.
    [Fact]
    public void BooksLibraryAndQuestNotes()
    {
        BookUse lectern = null, ledger = null, lost = null;
        LibraryUse shelf = null;
        GameObject npc = null;
        // Thirty long entries, so the ledger spans several pages. The test expects four pages,
        // with entry 30 on page 4.
        string ledgerText = string.Join("#", Enumerable.Range(1, 30).Select(i => "Entry " + i + ": the keeper counted the lamps again and wrote the number down."));
        Play(s =>
        {
            (lectern, ledger, lost) = (Reader<BookUse>(s.transform, "Lectern", 0f), Reader<BookUse>(s.transform, "Ledger", 90f), Reader<BookUse>(s.transform, "Lost", 180f));
            (lectern.bookID, lectern.bookState) = ("onPaeguth", BookState.SingleText);
            (ledger.bookID, ledger.bookState) = ("keeperLedger", BookState.DoubleText);
            (lost.bookID, lost.bookState) = ("lostBook", BookState.SingleText);
            shelf = Reader<LibraryUse>(s.transform, "Shelf", 270f);
            // Every reader gets its own animator and looks at itself. The shelf is assigned
            // through the captured local.
            foreach (UsableBase u in new UsableBase[] { lectern, ledger, lost, shelf })
            {
                Animator anim = BookAnimator(u.gameObject);
                Transform look = u.transform;
                if (u is BookUse b) (b.bookAnim, b.lookTarget) = (anim, look);
                else (shelf.bookAnim, shelf.lookTarget) = (anim, look);
            }
            var note = ScriptableObject.CreateInstance<DialogueTree>();
            // Entering the NPC's line calls TaskPopup on the speaker with "academyGod,10", which
            // opens the quest-note popup.
            Line(note, "<NPC><HELLO>", EDialogueActionType.CallOnSpeaker, "TaskPopup", "academyGod,10");
            npc = Npc(s.transform, "NPC", note).gameObject;
            // About 1.5 m from the start at bearing 225, at eye height.
            npc.transform.position = new Vector3(-1.06f, 1.7f, -1.06f);
        }, () =>
        {
            var text = Host.Managers.Find(g => g.name == "DelusionTextFiles").GetComponent<DelusionTextFiles>();
            // Appends a keeperLedger record with its title and paged text to the book data before
            // play begins, so BookUse can find the book by ID.
            text.bookData_allLanguages = new TextAsset(text.bookData_allLanguages.text + "keeperLedger||The Keeper's Ledger|" + ledgerText + "\n");
            var library = Host.PanelCanvas.Find("LibraryBookPanel").GetComponent<LibraryBookPanel>();
            // Library buttons for two readable books and one that is never read. Only books in the
            // read list become clickable.
            library.bookButtons = new[] { "onPaeguth", "keeperLedger", "unwrittenBook" }.Select(id =>
            {
                var b = Ui.Add<UnityEngine.UI.Button>("Library_" + id, library.transform);
                var entry = b.gameObject.AddComponent<LibraryBook>();
                (entry.bookID, entry.bookState, entry.bookUIBtn, entry.bookToEnable) = (id, BookState.SingleText, b, new GameObject[0]);
                entry.bookTitle = Ui.Label("Title", b.transform);
                return entry;
            }).ToArray();
        });
        var books = MonoSingleton<DelusionBooks>.Instance;

        // Using the ledger enters the BOOK state and sets the reader's "open" bool. Two frames
        // later the panel shows the title and the first spread.
        Use(ledger.gameObject);
        Assert.Equal(DelusionManager.GameState.BOOK, GameHost.State);
        Assert.True(ledger.bookAnim.GetBool("open"));
        GameHost.Step(2);
        Assert.True(Shows("booksPanel/Title: The Keeper's Ledger"));
        Assert.Contains("Page1/Text: The Keeper's LedgerEntry 1:", Line("Page1/Text"));
        Assert.Contains("Page2/Text: counted the lamps", Line("Page2/Text"));
        // The first spread has no left button. One right turn reaches page 3, the last spread
        // (pages 3 and 4), where the right button is gone.
        Assert.Null(GameHost.FindClickable("BookLeft"));
        Assert.True(GameHost.Click("BookRight"));
        Assert.EndsWith("Page1/Number: 3", Line("Page1/Number"));
        Assert.EndsWith("Entry 30: the keeper counted the lamps again and wrote the number down.", Line("Page2/Text"));
        Assert.Null(GameHost.FindClickable("BookRight"));
        GameHost.Press("PageLeft");
        Assert.EndsWith("Page1/Number: 1", Line("Page1/Number"));
        // Inventory closes the book, returns to RUNNING and clears the animator's "open" bool.
        GameHost.Press("Inventory");
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.False(ledger.bookAnim.GetBool("open"));

        Use(lectern.gameObject);
        GameHost.Step(2);
        Assert.True(Shows("booksPanel/Title: On the Paeguth"));
        // A single-text book fills Page1 only. PageRight reaches page 2, the last page, and a
        // further PageRight stays there.
        Assert.False(Shows("Page2/Text"));
        GameHost.Press("PageRight");
        Assert.EndsWith("Page1/Number: 2", Line("Page1/Number"));
        Assert.EndsWith("The final page is blank.", Line("Page1/Text"));
        GameHost.Press("PageRight");
        Assert.EndsWith("Page1/Number: 2", Line("Page1/Number"));
        Assert.True(GameHost.Click("BookExit"));
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.False(lectern.bookAnim.GetBool("open"));

        // An unknown book ID opens nothing. The read list keeps the two books in the order read,
        // and the unknown one is not added.
        Use(lost.gameObject);
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.False(lost.bookAnim.GetBool("open"));
        Assert.Equal(new List<string> { "keeperLedger", "onPaeguth" }, MonoSingleton<DelusionStats>.Instance.characterStats.booksReadList);

        Use(shelf.gameObject);
        Assert.True(Shows("LibraryBookPanel/Library_onPaeguth/Title: On the Paeguth"));
        Assert.True(Shows("LibraryBookPanel/Library_keeperLedger/Title: The Keeper's Ledger"));
        // unwrittenBook was never read, so its button can't be clicked. Clicking the ledger's
        // button reopens the book panel.
        Assert.Null(GameHost.FindClickable("Library_unwrittenBook"));
        Assert.True(GameHost.Click("Library_keeperLedger"));
        GameHost.Step(2);
        Assert.True(Shows("booksPanel/Title: The Keeper's Ledger"));
        GameHost.Press("Inventory");
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.False(shelf.bookAnim.GetBool("open"));

        // The NPC's line opens the quest-note popup in the BOOK state. Closing it returns to
        // RUNNING with the academyGod fact at 10.
        Use(npc);
        Assert.Equal(DelusionManager.GameState.BOOK, GameHost.State);
        Assert.True(Shows("questNotePanel/Inner/Words/Title: The Academy God"));
        Assert.True(Shows("questNotePanel/Inner/Words/Text: Start: The Academy God."));
        Assert.True(GameHost.Click("QuestNoteExit"));
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.Equal(10, Int("academyGod"));
    }

    // With the map in the quick slot, the player walks into chart zones (RegionMapLandmark) and uses the map
    // (Item): each charts once ("nothing new" away from a zone or when charted), gives a chart or landmark item, and
    // the four Hallow charts advance mapHallow; the Map action opens the map view with the charted regions, the
    // landmark and the player icon; charts handed in through a dialogue pay 8 and 4 coin each and move the tasks on.
    [Fact]
    public void LandmarksChartedMapViewedAndChartsHandedIn()
    {
        (string tag, bool landmark)[] places = { ("hallowMid", false), ("hallowWest", false), ("hallowEast", false), ("hallowSouth", false), ("oldTower", true) };
        // Five chart zones sit at x = 20 + 10i: the four hallow regions at 20 to 50, then the
        // oldTower landmark at 60.
        GameObject keeper = null;
        Image tower = null;
        Play(s =>
        {
            for (int i = 0; i < places.Length; i++)
            {
                GameObject zone = Prop(places[i].tag, s.transform);
                zone.transform.position = new Vector3(20f + 10f * i, 1f, 0f);
                var box = zone.AddComponent<BoxCollider>();
                (box.isTrigger, box.size) = (true, new Vector3(3f, 3f, 3f));
                var mark = zone.AddComponent<RegionMapLandmark>();
                (mark.mapLandmarkTag, mark.isLandmark) = places[i];
            }
            // The map bounds sit 100 m north, south, west and east of the origin, so the map
            // covers a 200 m square centred on the start.
            var bounds = Prop("MapBounds", s.transform).AddComponent<GetPlayerMapPos>();
            GameObject Bound(string name, Vector3 at) { GameObject b = Prop(name, bounds.transform); b.transform.position = at; return b; }
            (bounds.North_MapBounds, bounds.South_MapBounds) = (Bound("North", new Vector3(0f, 0f, 100f)), Bound("South", new Vector3(0f, 0f, -100f)));
            (bounds.West_MapBounds, bounds.East_MapBounds) = (Bound("West", new Vector3(-100f, 0f, 0f)), Bound("East", new Vector3(100f, 0f, 0f)));
            bounds.player = null;
            var talk = ScriptableObject.CreateInstance<DialogueTree>();
            Line(talk, "<NPC><HELLO>", EDialogueActionType.CallOnSpeaker, "CheckCharts");
            keeper = Npc(s.transform, "NPC", talk).gameObject;
        }, () =>
        {
            // The map UI is reached through the DelusionBooks manager before play, so the landmark
            // image and sizes are in place.
            MapUserInterface map = Host.Managers.Find(g => g.name == "DelusionBooks").GetComponent<DelusionBooks>().mapUI;
            tower = Ui.Add<Image>("TowerLandmark", map.transform);
            // The sprite name matches the "oldTower" tag, the landmark shown once that zone is
            // charted.
            tower.sprite = new Sprite { name = "oldTower" };
            map.landmarks = new[] { tower };
            map.mapFullTransform.sizeDelta = new Vector2(800f, 800f);
            map.playerIcon = Ui.Add<Image>("PlayerIcon", map.transform).gameObject;
            map.playerIconRect = null;
        });
        var inv = MonoSingleton<DelusionInventory>.Instance;
        var stats = MonoSingleton<DelusionStats>.Instance.characterStats;
        var actions = MonoSingleton<DelusionPlayerActions>.Instance;
        // The journal and compass are stored as well as the map, and the map is equipped in
        // Useable1 so the Item action uses it.
        foreach (string id in new[] { "journal", "compass", "map" }) inv.StoreItem(inv.CreateItem(id, ItemRarity.Poor, 1), ItemPopupMode.NoNote);
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(Held("map"), EquippedSlot.Useable1);
        // Waits until no note shows, because a non-stackable map note is dropped while another is
        // on screen.
        Assert.True(Quiet());
        // Item uses the map; a new chart item opens its popup (closed with Inventory); Item again puts the map away.
        void UseMap()
        {
            // If the first Item press ends in the Idle state, the map is already away and nothing
            // more is needed. Otherwise a second press puts it away, with up to 2 s allowed to
            // reach Idle.
            GameHost.Press("Item");
            if (GameHost.State == DelusionManager.GameState.CHARPANELS) GameHost.Press("Inventory");
            if (actions.playerState == DelusionPlayerActions.PlayerState.Idle) return;
            GameHost.Press("Item");
            Assert.True(GameHost.RunUntil(() => actions.playerState == DelusionPlayerActions.PlayerState.Idle, 2f));
        }

        // Away from every zone, the map charts nothing and the marker list stays empty.
        UseMap();
        Assert.True(NoteShows("There is nothing new to chart here."));
        Assert.Empty(stats.mapMarkersList);
        for (int i = 0; i < places.Length; i++)
        {
            Assert.True(Quiet());
            // Entering a zone gives the "landmark is near" note. Using the map there charts it and
            // adds its tag to the markers.
            WalkTo(new Vector3(20f + 10f * i, 1f, 0f));
            Assert.True(NoteShows("A landmark is near. Use your map to chart it."));
            UseMap();
            Assert.True(NoteShows("Your map has been updated."));
            Assert.Contains(places[i].tag, stats.mapMarkersList);
        }
        Assert.True(Quiet());
        UseMap();
        Assert.True(NoteShows("There is nothing new to chart here."));
        // Charting again gives "nothing new". The totals are five markers, four mapChart items and
        // one mapLandmark item, and the four hallow charts move mapHallow to 20.
        Assert.Equal(5, stats.mapMarkersList.Count);
        Assert.Equal(4, Held("mapChart").amount);
        Assert.Equal(1, Held("mapLandmark").amount);
        Assert.Equal(20, Stage("mapHallow"));
        Assert.True(Bool("FirstMapMarker"));

        // The player stands at (50, 50) for the map view. The test expects (200, 200): 50 m is a
        // quarter of the 200 m span, and a quarter of the 800-unit map is 200.
        WalkTo(new Vector3(50f, 1f, 50f));
        GameHost.Press("Map");
        MapUserInterface ui = MonoSingleton<DelusionBooks>.Instance.mapUI;
        Assert.True(ui.gameObject.activeInHierarchy);
        // The charted regions, hw_river and the tower landmark show. endlessMid is not charted,
        // and the no-maps panel stays hidden.
        Assert.True(ui.hallowMid.activeSelf && ui.hallowSouth.activeSelf && ui.hw_river.activeSelf && tower.gameObject.activeSelf);
        Assert.False(ui.endlessMid.activeSelf);
        Assert.False(ui.noMaps.activeSelf);
        // The player icon is checked only after a 1.2 s wait.
        GameHost.Wait(1.2f);
        Assert.True(ui.playerIcon.activeSelf);
        Assert.Equal(new Vector2(200f, 200f), ui.playerIconRect.anchoredPosition);
        GameHost.Press("Inventory");
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);

        WalkTo(Vector3.zero);
        // CheckCharts takes every chart at 8 coin and the landmark at 4: 4 * 8 + 4 = 36. It
        // completes mapHallow, sets the chart facts and moves academyEntry to 40.
        Use(keeper);
        Assert.Equal(4 * 8 + 4, Coin);
        Assert.Null(Held("mapChart"));
        Assert.Null(Held("mapLandmark"));
        Assert.True(MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mapHallow").isComplete);
        Assert.True(Bool("ChartsHallowComplete") && Bool("ChartsRegionComplete") && Bool("ChartsForAcademy"));
        Assert.False(Bool("GotChartOrLandmark"));
        Assert.Equal(40, Stage("academyEntry"));
        Confirm();
        Confirm();
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        // A second hand-in finds no charts, so coin stays at 36 and the facts stay set.
        Use(keeper);
        Assert.Equal(4 * 8 + 4, Coin);
        Assert.True(Bool("ChartsForAcademy"));
    }

    // An enter-zone lights a torch, opens a gate (animator bool) and sets a fact while the player stands in it;
    // an item-gated zone waits for the compass to be used inside; a use-to-activate switch (TriggerWithScript)
    // toggles a lamp and a fact, ignoring a second use within its 0.5 s delay; send-message triggers call the keeper
    // (with a string) and the switch (no argument), one with no message does nothing; the keeper's charm reward
    // (CharCharm, from a dialogue's CharmSuccess) pays once only.
    [Fact]
    public void ZonesSwitchesMessagesAndTheOneTimeCharmReward()
    {
        // Locals filled by the scene hook. The torch, glow and lamp start inactive so each
        // trigger's effect is visible.
        GameObject torch = null, glow = null, lamp = null, sw = null, bell = null, chime = null, rope = null, keeper = null;
        Animator gateAnim = null;
        Play(s =>
        {
            Transform p = s.transform;
            (torch, glow, lamp) = (Prop("Torch", p, false), Prop("Glow", p, false), Prop("Lamp", p, false));
            gateAnim = Prop("Gate", p).AddComponent<Animator>();
            // Entering the gatehouse turns the torch on, sets the gate animator's "open" bool and
            // sets EnteredGatehouse. Walking on to the altar is expected to undo the torch and the
            // bool.
            TriggerOnPlayerEnter gatehouse = Zone("Gatehouse", p, new Vector3(20f, 1f, 0f));
            (gatehouse.objectsToTurnOn, gatehouse.animatorsToSetBool, gatehouse.animBoolOrTriggerString, gatehouse.factToSet) = (new[] { torch }, new[] { gateAnim }, "open", "EnteredGatehouse");
            // The altar glow needs the compass to be used while the player is inside the zone;
            // being there alone is not enough.
            TriggerOnPlayerEnter altar = Zone("Altar", p, new Vector3(30f, 1f, 0f));
            (altar.objectsToTurnOn, altar.needsItemUsedID) = (new[] { glow }, "compass");

            sw = Around("Switch", p, 0f);
            var script = sw.AddComponent<TriggerWithScript>();
            (script.canToggle, script.objectsToTurnOn, script.setNormalFact) = (true, new[] { lamp }, "LampLit");
            (script.objectsToTurnOff, script.audioSourcesToPlay, script.animatorsToSetBool) = (new GameObject[0], new AudioSource[0], null);
            (script.loreMaster, script.doorStats) = (null, null);

            var talk = ScriptableObject.CreateInstance<DialogueTree>();
            Line(talk, "<NPC><CHARM_PASS>", EDialogueActionType.CallOnSpeaker, "CharmSuccess");
            NPCBase npc = Npc(p, "NPC", talk);
            // About 1.5 m from the start at bearing 45, turned to 225 so it faces the player.
            npc.transform.SetPositionAndRotation(new Vector3(1.06f, 1.7f, 1.06f), Quaternion.Euler(0f, 225f, 0f));
            npc.charm = npc.gameObject.AddComponent<CharCharm>();
            (npc.charm.charmFactID, npc.charm.CoinGiven) = ("KeeperCharmed", 10);
            keeper = npc.gameObject;

            // Each sender is a usable thing that sends the named message, with its string
            // parameter, to the target object.
            TriggerSendMessage Sender(string name, float bearing, GameObject target, string message, string param)
            {
                var t = Around(name, p, bearing).AddComponent<TriggerSendMessage>();
                (t.objWithScript, t.messageToSend, t.stringParameter) = (target, message, param);
                return t;
            }
            // The bell sends ChangePlayerCoin with "7" to the keeper. The chime sends Deactivate
            // to the switch with an empty parameter. The rope has no message and changes nothing.
            bell = Sender("Bell", 90f, keeper, "ChangePlayerCoin", "7").gameObject;
            chime = Sender("Chime", 180f, sw, "Deactivate", "").gameObject;
            rope = Sender("Rope", 270f, keeper, "", "").gameObject;
        });

        WalkTo(new Vector3(20f, 1f, 0f));
        Assert.True(torch.activeSelf && gateAnim.GetBool("open") && Bool("EnteredGatehouse"));
        WalkTo(new Vector3(30f, 1f, 0f));
        Assert.False(torch.activeSelf || gateAnim.GetBool("open"));
        Assert.False(glow.activeSelf);
        var inv = MonoSingleton<DelusionInventory>.Instance;
        inv.StoreItem(inv.CreateItem("compass", ItemRarity.Poor, 1), ItemPopupMode.NoNote);
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(Held("compass"), EquippedSlot.Useable1);
        // Using the compass inside the altar zone lights the glow. A second Item press and a 1.2 s
        // wait put the compass away before walking out, and the test then expects the glow off.
        GameHost.Press("Item");
        Assert.True(glow.activeSelf);
        GameHost.Press("Item");
        GameHost.Wait(1.2f);
        WalkTo(Vector3.zero);
        Assert.False(glow.activeSelf);

        // First use lights the lamp. A second use within the 0.5 s delay is ignored. After the
        // wait, uses alternate off and on, and the chime's Deactivate turns it off again.
        Use(sw);
        Assert.True(lamp.activeSelf && Bool("LampLit"));
        Use(sw);
        Assert.True(lamp.activeSelf);
        GameHost.Wait(0.5f);
        Use(sw);
        Assert.False(lamp.activeSelf);
        Use(sw);
        Assert.True(lamp.activeSelf);
        GameHost.Wait(0.5f);
        Use(chime);
        Assert.False(lamp.activeSelf);
        // A baseline, because the character's earlier coin is not fixed by this test; the bell
        // adds 7 and the rope adds nothing.
        int coin = Coin;
        Use(bell);
        Assert.Equal(coin + 7, Coin);
        Use(rope);
        Assert.Equal(coin + 7, Coin);

        // Talking runs CharmSuccess: the baseline + 7 + 10 = baseline + 17. Talking again after
        // the fact is set pays nothing more.
        Use(keeper);
        Assert.Equal(coin + 17, Coin);
        Assert.True(Bool("KeeperCharmed"));
        Confirm();
        Confirm();
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Use(keeper);
        Confirm();
        Confirm();
        Assert.Equal(coin + 17, Coin);
    }
}

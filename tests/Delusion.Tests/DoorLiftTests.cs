using System;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Delusion.Example.Ui;

// Doors, lifts and levers, built as their prefabs hold them and driven from Interact, a weapon's swing,
// a fact change, a dice roll, a lever or an enemy's path.
public class DoorLiftTests : HostTest
{
    static DelusionStats StatsMgr => MonoSingleton<DelusionStats>.Instance;
    static CharacterStats Stats => StatsMgr.characterStats;
    static FactDB Facts => MonoSingleton<DelusionSave>.Instance.Facts;
    static bool Fact(string key) => Facts.GetFact(key, out bool v) && v;
    static DelusionInventory Inv => MonoSingleton<DelusionInventory>.Instance;

    // Boot, new game, character creation through its buttons; `scene` adds the job's content to the main play scene.
    void Play(Action scene)
    {
        Host.Extend[GameHost.MainScene] = s => scene();
        Assert.True(Host.Boot());
        Assert.True(Host.NewGame());
        CreateCharacter();
    }

    static T Find<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);

    // The player stands at `at` looking along yaw (degrees).
    static void StandAt(Vector3 at, float yaw = 0f)
    {
        Transform t = Go("Spot").transform;
        t.position = at;
        t.rotation = Quaternion.Euler(0f, yaw, 0f);
        MonoSingleton<DelusionManager>.Instance.RepositionPlayer(t);
        GameHost.Step(3);
        UnityEngine.Object.Destroy(t.gameObject);
    }

    static void Use() { GameHost.Press("Interact"); GameHost.Step(2); }
    static bool Noted(string text) => GameHost.RunUntil(() => GameHost.Screen().Any(l => l.EndsWith(": " + text)), 5f);
    static void Quiet() => Assert.True(GameHost.RunUntil(() => !MonoSingleton<DelusionNote>.Instance.noteIsDisplaying, 30f));

    static GameObject Box(string name, Transform parent, Vector3 local, Vector3 size, string tag = null, bool trigger = false)
    {
        GameObject g = Go(name, parent);
        g.transform.localPosition = local;
        var c = g.AddComponent<BoxCollider>();
        c.size = size;
        c.isTrigger = trigger;
        if (tag != null) g.tag = tag;
        return g;
    }

    // DoorsUltimate

    // The door animator: closed, opening to the front or back (the "open" int picks the way back), the resting states
    // report to the door (DoorUltimateClosed), closing when "open" returns to 0.
    static RuntimeAnimatorController UltimateAnim()
    {
        var c = new RuntimeAnimatorController();
        var done = ScriptableObject.CreateInstance<DoorUltimateClosed>();
        c.AddState("closed", 1f, loop: true).AddBehaviour(done);
        foreach (string side in new[] { "Front", "Back" })
        {
            c.AddState("opening" + side, 0.5f);
            c.AddState("open" + side, 1f, loop: true).AddBehaviour(done);
            c.AddState("closing" + side, 0.5f);
            c.AddTransition("opening" + side, "open" + side).ExitTime(1f);
            c.AddTransition("open" + side, "closing" + side).Equal("open", 0);
            c.AddTransition("closing" + side, "closed").ExitTime(1f);
        }
        return c;
    }

    // A DoorsUltimate at `at` whose front faces -z (toward a player south of it): the model with its animator, plain
    // and smashable meshes, rubble, lock meshes, the use trigger (RayTrigDoor) and the smash trigger (Smashable).
    static DoorsUltimate UltimateDoor(string id, Vector3 at, Action<DoorsUltimate> set = null)
    {
        GameObject g = Go(id, null, false);
        g.transform.position = at;
        g.AddComponent<SFXPool>();
        Set(g.AddComponent<SaveableObject>(), "uniqueIdentifier", id);
        var d = g.AddComponent<DoorsUltimate>();
        d.lookTarget = Go("LookTarget", g.transform).transform;
        d.lookTarget.localRotation = Quaternion.Euler(0f, 180f, 0f);
        GameObject model = Go("Model", g.transform);
        model.AddComponent<Animator>().runtimeAnimatorController = UltimateAnim();
        d.doorBasic = new[] { Go("Basic", model.transform) };
        d.doorSmashable = new[] { Go("Smashable", model.transform) };
        d.doorSmashableRubble = Go("Rubble", g.transform, false);
        d.silverLocks = Go("SilverLocks", model.transform);
        d.goldLocks = Go("GoldLocks", model.transform);
        d.itemLock = Go("ItemLock", model.transform);
        d.specialLock = Go("SpecialLock", model.transform);
        d.disableOnSmash = new[] { Go("Frame", g.transform) };
        d.enableOnSmash = new[] { Go("Hole", g.transform) };
        d.loreTriggers = new LoreTrigger[0];
        d.sfxOpen = Clip("doorOpen");
        d.sfxSmash = Clip("doorSmash");
        GameObject use = Box("Use", g.transform, new Vector3(0f, 1.5f, 0f), new Vector3(1.2f, 2.4f, 0.2f), "RayTrigDoor");
        use.AddComponent<QuestObject>();
        use.AddComponent<DoorsUltimate_InteractTrigger>().door = d;
        GameObject smash = Box("SmashTrigger", g.transform, new Vector3(0f, 1.5f, -0.2f), new Vector3(1.2f, 2.4f, 0.2f), "Smashable", true);
        smash.layer = LayerMask.NameToLayer("Ignore Raycast");
        smash.AddComponent<DoorsUltimate_SmashTrigger>().door = d;
        set?.Invoke(d);
        g.SetActive(true);
        return d;
    }

    // The player's weapon clip (WeaponCollider, owner Player) swung through the door's smash trigger.
    static void Swing(DoorsUltimate door)
    {
        GameObject g = Go("PlayerBlade", null, false);
        g.transform.position = door.transform.Find("SmashTrigger").position;
        g.AddComponent<BoxCollider>().isTrigger = true;
        g.AddComponent<Rigidbody>().isKinematic = true;
        g.AddComponent<WeaponCollider>().weaponOwner = WeaponColliderBase.WeaponOwner.Player;
        g.SetActive(true);
        GameHost.Step(3);
        UnityEngine.Object.Destroy(g);
        GameHost.Step();
    }

    static int OpenParam(DoorsUltimate d) => d.GetComponentInChildren<Animator>().GetInteger("open");

    // A plain door opens (the front way, or the back way from behind) and closes through its animator's resting
    // states, ignoring a use while it moves, and sets its fact; a key door refuses without the key and opens with it,
    // taking it; a smash-only door ignores Interact, refuses a swing without the might and breaks with it (rubble
    // shown, then cleared). After continuing, the key door is still unlocked and the smashed door still broken.
    [Fact]
    public void UltimateDoorsOpenTakeKeysAreSmashedAndKeepTheirState()
    {
        Play(() =>
        {
            UltimateDoor("PlainDoor", new Vector3(0f, 0f, 2f), d => d.factToSet = "PlainDoorUsed");
            UltimateDoor("KeyDoor", new Vector3(6f, 0f, 2f), d => { d.unlockableByItem = true; d.itemNeededID = "passport"; d.destroyItemOnUse = true; });
            UltimateDoor("SmashDoor", new Vector3(12f, 0f, 2f), d => { d.unlockableBySmash = true; d.mightRequired = 6; });
        });
        DoorsUltimate plain = Find<DoorsUltimate>("PlainDoor"), key = Find<DoorsUltimate>("KeyDoor"), smash = Find<DoorsUltimate>("SmashDoor");
        Use();
        Assert.Equal(DoorState.midOpen, plain.GetSt8());
        Assert.Equal(1, OpenParam(plain));
        Use();
        Assert.Equal(DoorState.midOpen, plain.GetSt8());
        Assert.True(GameHost.RunUntil(() => plain.GetSt8() == DoorState.open, 2f));
        Assert.True(Fact("PlainDoorUsed"));
        Use();
        Assert.Equal(DoorState.midClose, plain.GetSt8());
        Assert.True(GameHost.RunUntil(() => plain.GetSt8() == DoorState.unlocked, 2f));
        StandAt(new Vector3(0f, 1f, 4f), 180f);
        Use();
        Assert.Equal(-1, OpenParam(plain));
        Assert.True(GameHost.RunUntil(() => plain.GetSt8() == DoorState.open, 2f));

        StandAt(new Vector3(6f, 1f, 0f));
        Assert.True(key.itemLock.activeSelf);
        Use();
        Assert.True(Noted("This door needs a key."));
        Assert.Equal(DoorState.locked, key.GetSt8());
        Inv.StoreItem(Inv.CreateItem("passport", ItemRarity.Common, 1), ItemPopupMode.NoNote);
        Use();
        Assert.Equal(DoorState.midOpen, key.GetSt8());
        Assert.False(key.itemLock.activeSelf);
        Assert.Null(Inv.GetItemFromInvAnyRarity("passport"));

        StandAt(new Vector3(12f, 1f, 0f));
        Assert.True(smash.doorSmashable[0].activeSelf);
        Assert.False(smash.doorBasic[0].activeSelf);
        Use();
        Assert.Equal(DoorState.locked, smash.GetSt8());
        Assert.True(Stats.might.GetValue(true) < 6);
        Quiet();
        Swing(smash);
        Assert.True(Noted("You are not strong enough. Needed: 6."));
        Assert.Equal(DoorState.locked, smash.GetSt8());
        while (Stats.might.GetValue(true) < 6) Stats.might.IncreaseCoreStat();
        Swing(smash);
        Assert.Equal(DoorState.smashed, smash.GetSt8());
        Assert.False(smash.doorSmashable[0].activeSelf);
        Assert.False(smash.disableOnSmash[0].activeSelf);
        Assert.True(smash.enableOnSmash[0].activeSelf);
        Assert.True(smash.doorSmashableRubble.activeSelf);
        GameHost.Wait(3f);
        Assert.True(smash.doorSmashableRubble == null);

        SaveAndContinue();
        plain = Find<DoorsUltimate>("PlainDoor"); key = Find<DoorsUltimate>("KeyDoor"); smash = Find<DoorsUltimate>("SmashDoor");
        Assert.Equal(DoorState.unlocked, plain.GetSt8());
        Assert.Equal(DoorState.unlocked, key.GetSt8());
        Assert.False(key.itemLock.activeSelf);
        Assert.Equal(DoorState.smashed, smash.GetSt8());
        Assert.False(smash.doorSmashable[0].activeSelf);
        Assert.True(smash.enableOnSmash[0].activeSelf);
    }

    // DoorsDelusion and its kin

    static StateMachineBehaviour DoorSmb(DoorDelusionClosed.DoorAnimationType type)
    {
        var b = ScriptableObject.CreateInstance<DoorDelusionClosed>();
        b.doorAnimType = type;
        return b;
    }

    // The classic door animator: "Closed", opening to the front or back into their resting states (each reports to
    // the door), closing when "open" returns to 0, and the bar lifted ("barrierOpening" reports on its exit).
    static RuntimeAnimatorController ClassicAnim()
    {
        var c = new RuntimeAnimatorController();
        c.AddState("Closed", 1f, loop: true).AddBehaviour(DoorSmb(DoorDelusionClosed.DoorAnimationType.DoorClosed));
        foreach (string side in new[] { "Front", "Back" })
        {
            c.AddState("opening" + side, 0.5f);
            c.AddState("open" + side, 1f, loop: true).AddBehaviour(DoorSmb(side == "Front" ? DoorDelusionClosed.DoorAnimationType.DoorOpenFront : DoorDelusionClosed.DoorAnimationType.DoorOpenBack));
            c.AddState("closing" + side, 0.5f);
            c.AddTransition("opening" + side, "open" + side).ExitTime(1f);
            c.AddTransition("open" + side, "closing" + side).Equal("open", 0);
            c.AddTransition("closing" + side, "Closed").ExitTime(1f);
        }
        c.AddState("barrierClosed", 1f, loop: true);
        c.AddState("barrierOpening", 0.5f).AddBehaviour(DoorSmb(DoorDelusionClosed.DoorAnimationType.DoorUnbarred));
        c.AddTransition("barrierOpening", "Closed").ExitTime(1f);
        return c;
    }

    // A DoorsDelusion at `at`, front facing -z: the frame holds the animator, the nav link and the door leaf (the
    // script, its use collider tagged RayTrigPick, stats, lock meshes and bar).
    static DoorsDelusion ClassicDoor(string id, Vector3 at, Action<DoorsDelusionStats> set = null)
    {
        GameObject frame = Go(id, null, false);
        frame.transform.position = at;
        frame.AddComponent<Animator>().runtimeAnimatorController = ClassicAnim();
        GameObject leaf = Box("Leaf", frame.transform, new Vector3(0f, 1.5f, 0f), new Vector3(1.2f, 2.4f, 0.2f), "RayTrigPick");
        leaf.AddComponent<QuestObject>();
        Set(leaf.AddComponent<SaveableObject>(), "uniqueIdentifier", id);
        var stats = leaf.AddComponent<DoorsDelusionStats>();
        var d = leaf.AddComponent<DoorsDelusion>();
        d.doorStats = stats;
        d.doorAnim = frame.GetComponent<Animator>();
        d.silverLocks = Go("SilverLocks", frame.transform);
        d.goldLocks = Go("GoldLocks", frame.transform);
        d.bar = Go("Bar", frame.transform);
        d.itemLock = Go("ItemLock", frame.transform);
        d.doorAudio = frame.AddComponent<AudioSource>();
        d.lookTarget = Go("LookTarget", frame.transform).transform;
        d.lookTarget.localRotation = Quaternion.Euler(0f, 180f, 0f);
        set?.Invoke(stats);
        frame.SetActive(true);
        return d;
    }

    // Sets the dice so the next roll shows `face` (1-6): a seed whose first throw is that face.
    static void NextThrow(int face)
    {
        for (int seed = 1; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            if (UnityEngine.Random.Range(0, 6) != face - 1) continue;
            UnityEngine.Random.InitState(seed);
            return;
        }
    }

    static string Shown(string label) => GameHost.Screen().FirstOrDefault(l => l.Contains("/" + label + ": "))?.Split(": ").Last();

    // Interact at a locked door: the roll panel shows the number needed, then the throw; returns (needed, thrown).
    static (int, int) Roll()
    {
        Use();
        Assert.Equal(DelusionManager.GameState.ROLL, GameHost.State);
        int needed = int.Parse(Shown("RequiredNumber"));
        Assert.True(GameHost.RunUntil(() => Shown("ResultNumber") != null, 5f));
        int thrown = int.Parse(Shown("ResultNumber"));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 5f));
        return (needed, thrown);
    }

    // With no picks the roll is refused with its note; a brutal lock (gold) needs a 6 and a throw of 1 fails:
    // the pick breaks, the door stays locked and the player may look again; an easy lock (silver) needs a 2 with
    // the raised skill and is thrown until it opens, each failure costing a pick.
    [Fact]
    public void LocksArePickedWithTheDiceRoll()
    {
        Play(() =>
        {
            UltimateDoor("EasyLock", new Vector3(0f, 0f, 2f), d => { d.unlockableByPick = true; d.lockDifficulty = SkillDifficulty.veryEasy; });
            ClassicDoor("BrutalLock", new Vector3(6f, 0f, 2f), s => { s.isLocked = DoorsDelusionStats.IsLocked.Locked; s.skillDifficulty = SkillDifficulty.brutal; });
        });
        DoorsUltimate easy = Find<DoorsUltimate>("EasyLock");
        DoorsDelusion brutal = Find<DoorsDelusion>("Leaf");
        Assert.True(easy.silverLocks.activeSelf && brutal.goldLocks.activeSelf);

        StatsMgr.ChangePicks(-Stats.picks);
        Use();
        Assert.True(Noted("You have no lockpicks."));
        Assert.Equal(DoorState.locked, easy.GetSt8());
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        StatsMgr.ChangePicks(5);
        while (Stats.lockpick.GetValue() < 15) Stats.guile.IncreaseCoreStat();

        StandAt(new Vector3(6f, 1f, 0f));
        NextThrow(1);
        Assert.Equal((6, 1), Roll());
        Assert.Equal(DoorsDelusionStats.IsLocked.Locked, brutal.doorStats.isLocked);
        Assert.Equal(4, Stats.picks);

        StandAt(new Vector3(0f, 1f, 0f));
        for (int i = 0; i < 20 && easy.GetSt8() == DoorState.locked; i++)
        {
            int picks = Stats.picks;
            (int needed, int thrown) = Roll();
            Assert.Equal(2, needed);
            Assert.Equal(thrown >= 2 ? picks : picks - 1, Stats.picks);
            Assert.Equal(thrown >= 2, easy.GetSt8() != DoorState.locked);
        }
        Assert.True(GameHost.RunUntil(() => easy.GetSt8() == DoorState.open, 2f));
        Assert.False(easy.silverLocks.activeSelf);
    }

    // A lore seal (RayTrigLore) with its stats and animator.
    static LoreTrigger Seal(string name, Vector3 at)
    {
        GameObject g = Box(name, null, at, new Vector3(0.5f, 0.5f, 0.2f), "RayTrigLore");
        g.AddComponent<QuestObject>();
        g.AddComponent<LoreStats>();
        var seal = g.AddComponent<LoreTrigger>();
        seal.anim = g.AddComponent<Animator>();
        return seal;
    }

    // A wall switch the player uses (TriggerWithScript, RayTrig).
    static TriggerWithScript Switch(string name, Vector3 at)
    {
        GameObject g = Box(name, null, at, new Vector3(0.5f, 0.5f, 0.2f), "RayTrig");
        g.AddComponent<QuestObject>();
        return g.AddComponent<TriggerWithScript>();
    }

    // A door locked by a fact refuses the player ("will not open yet") and a lore-sealed door tells that it
    // opens from elsewhere. A switch setting the fact unlocks both fact doors: one swings open, the other only
    // unlocks. A switch completing the lore challenge unseals both seals; with the last one the lore door notes
    // the marks understood and opens. After continuing, all three are unlocked and the seals show unsealed again.
    [Fact]
    public void DoorsUnlockRemotelyByFactAndByLoreSeals()
    {
        Play(() =>
        {
            UltimateDoor("FactDoor", new Vector3(0f, 0f, 2f), d => { d.unlockableByFact = true; d.factID = "GateSwitch"; });
            UltimateDoor("FactDoorShut", new Vector3(3f, 0f, 2f), d => { d.unlockableByFact = true; d.factID = "GateSwitch"; d.factOpensItself = false; });
            LoreTrigger[] seals = { Seal("SealA", new Vector3(10f, 1.7f, 2f)), Seal("SealB", new Vector3(14f, 1.7f, 2f)) };
            UltimateDoor("LoreDoor", new Vector3(12f, 0f, 2f), d => { d.unlockableByLore = true; d.loreTriggers = seals; });
            Switch("FactSwitch", new Vector3(-6f, 1.7f, 2f)).setNormalFact = "GateSwitch";
            var lore = Go("LoreChallenge").AddComponent<LoreMaster>();
            lore.loreTriggers = seals;
            Switch("LoreSwitch", new Vector3(-12f, 1.7f, 2f)).loreMaster = lore;
        });
        DoorsUltimate fact = Find<DoorsUltimate>("FactDoor"), shut = Find<DoorsUltimate>("FactDoorShut"), lore = Find<DoorsUltimate>("LoreDoor");
        LoreTrigger[] seals = lore.loreTriggers;
        Assert.True(fact.specialLock.activeSelf);
        Use();
        Assert.True(Noted("This door will not open yet."));
        Assert.Equal(DoorState.locked, fact.GetSt8());
        Quiet();
        StandAt(new Vector3(12f, 1f, 0f));
        Use();
        Assert.True(Noted("This door is opened from somewhere else."));
        Quiet();

        StandAt(new Vector3(-6f, 1f, 0f));
        Use();
        Assert.True(Fact("GateSwitch"));
        Assert.Equal(DoorState.midOpen, fact.GetSt8());
        Assert.Equal(DoorState.unlocked, shut.GetSt8());
        Assert.False(fact.specialLock.activeSelf);
        Assert.Equal(DoorState.locked, lore.GetSt8());

        StandAt(new Vector3(-12f, 1f, 0f));
        Use();
        Assert.All(seals, s => Assert.False(s.loreStats.isSealed));
        Assert.True(Noted("You understand the marks."));
        Assert.Equal(DoorState.midOpen, lore.GetSt8());

        SaveAndContinue();
        fact = Find<DoorsUltimate>("FactDoor"); shut = Find<DoorsUltimate>("FactDoorShut"); lore = Find<DoorsUltimate>("LoreDoor");
        Assert.Equal(new[] { DoorState.unlocked, DoorState.unlocked, DoorState.unlocked }, new[] { fact.GetSt8(), shut.GetSt8(), lore.GetSt8() });
        Assert.All(lore.loreTriggers, s => Assert.True(!s.loreStats.isSealed && s.anim.GetBool("active")));
    }

    // A drawbridge: its model's animator lowers it ("open"; the open state reports DrawbridgeOpen), the winch the
    // player uses (DoorsDelusionBridge, RayTrigPick) with its stats, and the enemies' nav object and obstacle.
    static DoorsDelusionBridge Drawbridge(string id, Vector3 at, Action<DoorsDelusionStats> set)
    {
        GameObject root = Go(id, null, false);
        root.transform.position = at;
        var c = new RuntimeAnimatorController();
        c.AddState("closed", 1f, loop: true);
        c.AddState("opening", 1f);
        c.AddState("open", 1f, loop: true).AddBehaviour(DoorSmb(DoorDelusionClosed.DoorAnimationType.DrawbridgeOpen));
        c.AddTransition("closed", "opening").If("open");
        c.AddTransition("opening", "open").ExitTime(1f);
        var anim = Go("BridgeModel", root.transform).AddComponent<Animator>();
        anim.runtimeAnimatorController = c;
        GameObject winch = Box("Winch", root.transform, new Vector3(0f, 1.5f, 0f), new Vector3(1.2f, 2.4f, 0.2f), "RayTrigPick");
        winch.AddComponent<QuestObject>();
        Set(winch.AddComponent<SaveableObject>(), "uniqueIdentifier", id);
        Go("NavLink", winch.transform).AddComponent<OffMeshLink>();
        var stats = winch.AddComponent<DoorsDelusionStats>();
        var b = winch.AddComponent<DoorsDelusionBridge>();
        b.doorStats = stats;
        b.doorAnim = anim;
        b.silverLocks = Go("SilverLocks", root.transform);
        b.goldLocks = Go("GoldLocks", root.transform);
        b.itemLock = Go("ItemLock", root.transform);
        b.doorAudio = root.AddComponent<AudioSource>();
        b.EnemyNavMeshObj = Go("EnemyNavMesh", root.transform);
        b.EnemyNavMeshObstacle = Go("EnemyNavMeshObstacle", root.transform);
        set(stats);
        root.SetActive(true);
        return b;
    }

    // A classic door opens and closes through its animator (a use while it swings is ignored); a barred door
    // refuses from the front ("barred from the other side"), and from behind the bar is lifted and the door swings
    // the back way; a drawbridge wanting an item stays up without it and comes down with it, clearing the enemies'
    // obstacle and switching on their link. After continuing, the unbarred door is no longer barred and opens from
    // the front, and the drawbridge lies open at once.
    [Fact]
    public void ClassicDoorsBarsAndDrawbridge()
    {
        Play(() =>
        {
            ClassicDoor("ClassicDoor", new Vector3(0f, 0f, 2f));
            ClassicDoor("BarredDoor", new Vector3(6f, 0f, 2f), s => s.isLocked = DoorsDelusionStats.IsLocked.Barred);
            Drawbridge("Drawbridge", new Vector3(12f, 0f, 2f), s => { s.isLocked = DoorsDelusionStats.IsLocked.needItem; s.itemNeededID = "spectralFinger"; });
        });
        DoorsDelusion plain = Find<Transform>("ClassicDoor").GetComponentInChildren<DoorsDelusion>();
        DoorsDelusion barred = Find<Transform>("BarredDoor").GetComponentInChildren<DoorsDelusion>();
        DoorsDelusionBridge bridge = Find<DoorsDelusionBridge>("Winch");

        Use();
        Assert.False(plain.IsClosed());
        Use();
        Assert.True(GameHost.RunUntil(() => In(plain.doorAnim, "openFront"), 2f));
        Use();
        Assert.True(GameHost.RunUntil(() => plain.IsClosed(), 2f));
        Assert.True(In(plain.doorAnim, "Closed"));

        StandAt(new Vector3(6f, 1f, 0f));
        Assert.True(barred.bar.activeSelf);
        Use();
        Assert.True(Noted("The door is barred from the other side."));
        Assert.True(In(barred.doorAnim, "barrierClosed"));
        StandAt(new Vector3(6f, 1f, 4f), 180f);
        Use();
        Assert.True(GameHost.RunUntil(() => In(barred.doorAnim, "openBack"), 3f));
        Assert.Equal(DoorsDelusionStats.IsLocked.Unbarred, barred.doorStats.isLocked);

        StandAt(new Vector3(12f, 1f, 0f));
        Use();
        Assert.Equal(DoorsDelusionStats.IsLocked.needItem, bridge.doorStats.isLocked);
        Assert.True(bridge.itemLock.activeSelf);
        Inv.StoreItem(Inv.CreateItem("spectralFinger", ItemRarity.Common, 1), ItemPopupMode.NoNote);
        Assert.False(bridge.GetComponentInChildren<OffMeshLink>().activated);
        Use();
        Assert.False(bridge.itemLock.activeSelf);
        Assert.True(bridge.GetComponentInChildren<OffMeshLink>().activated);
        Assert.True(GameHost.RunUntil(() => !bridge.EnemyNavMeshObstacle.activeSelf, 3f));
        Assert.NotNull(Inv.GetItemFromInvAnyRarity("spectralFinger"));

        SaveAndContinue();
        barred = Find<Transform>("BarredDoor").GetComponentInChildren<DoorsDelusion>();
        bridge = Find<DoorsDelusionBridge>("Winch");
        Assert.Equal(DoorsDelusionStats.IsLocked.Unbarred, barred.doorStats.isLocked);
        Assert.True(GameHost.RunUntil(() => !bridge.EnemyNavMeshObstacle.activeSelf && In(bridge.doorAnim, "open"), 1f));
        StandAt(new Vector3(6f, 1f, 0f));
        Use();
        Assert.True(GameHost.RunUntil(() => In(barred.doorAnim, "openFront"), 2f));
    }

    // The animator of a gate that rises or a bridge that lowers: "closed", "opening" on the "open" bool, "open",
    // and straight to "open" on the "instant" trigger; a gate that closes again goes "closing" when "open" clears.
    static RuntimeAnimatorController GateAnim(bool closes)
    {
        var c = new RuntimeAnimatorController();
        c.AddState("closed", 1f, loop: true);
        c.AddState("opening", 1f);
        c.AddState("open", 1f, loop: true);
        c.AddState("closing", 1f);
        c.AddTransition(null, "open").Trigger("instant");
        c.AddTransition("closed", "opening").If("open");
        c.AddTransition("opening", "open").ExitTime(1f);
        if (closes) c.AddTransition("open", "closing").If("open", false);
        c.AddTransition("closing", "closed").ExitTime(1f);
        return c;
    }

    static DoorsDelusionVert VerticalDoor(string id, Vector3 at, bool playerCanOpen, string fact = "")
    {
        GameObject g = Box(id, null, at, new Vector3(1.2f, 2.4f, 0.2f));
        g.SetActive(false);
        var anim = g.AddComponent<Animator>();
        anim.runtimeAnimatorController = GateAnim(true);
        g.AddComponent<QuestObject>();
        Set(g.AddComponent<SaveableObject>(), "uniqueIdentifier", id);
        var d = g.AddComponent<DoorsDelusionVert>();
        d.doorAnim = anim;
        d.doorAudio = g.AddComponent<AudioSource>();
        d.playerCanOpen = playerCanOpen;
        d.openOnFactTrue = fact;
        g.SetActive(true);
        return d;
    }

    static Gatebridge Gate(string id, Vector3 at, string fact = null)
    {
        GameObject g = Go(id, null, false);
        g.transform.position = at;
        var anim = g.AddComponent<Animator>();
        anim.runtimeAnimatorController = GateAnim(false);
        Set(g.AddComponent<SaveableObject>(), "uniqueIdentifier", id);
        var b = g.AddComponent<Gatebridge>();
        b.bridgeAnim = anim;
        b.bridgeAudio = g.AddComponent<AudioSource>();
        b.blockingCLIP = Box("BlockingClip", g.transform, Vector3.zero, new Vector3(4f, 2f, 0.5f));
        b.useFact = fact != null;
        b.factKey = fact ?? "";
        g.SetActive(true);
        return b;
    }

    static bool In(Animator a, string state) => a.GetCurrentAnimatorStateInfo(0).IsName(state);

    // A vertical door rises on Interact (a use while it moves is dropped) and comes down again; a keyed one the
    // player cannot use shows no use and rises when its fact comes true, as does a gatebridge on that fact, and a keyed
    // one set to close on its fact comes down when the fact turns false; a gatebridge sold by a transaction stays shut
    // while the coin is short and lowers once paid for. After continuing, the raised door, the keyed door and both
    // gatebridges are open at once.
    [Fact]
    public void VerticalDoorsAndGatebridges()
    {
        CharTransaction toll = null;
        Play(() =>
        {
            VerticalDoor("VertDoor", new Vector3(0f, 1.5f, 2f), true);
            VerticalDoor("KeyedVert", new Vector3(6f, 1.5f, 2f), false, "VaultOpen");
            VerticalDoor("WardVert", new Vector3(-6f, 1.5f, 2f), false, "WardOpen").closeOnFactFalse = true;
            toll = Go("Tollkeeper").AddComponent<CharTransaction>();
            toll.transactionCost = CharTransaction.TransactionCost.coin;
            toll.coinCost = 50;
            toll.transactionReward = CharTransaction.TransactionReward.gatebridge;
            toll.gatebridgeScript = Gate("TollBridge", new Vector3(20f, 0f, 10f));
            Gate("VaultBridge", new Vector3(30f, 0f, 10f), "VaultOpen");
        });
        DoorsDelusionVert vert = Find<DoorsDelusionVert>("VertDoor"), keyed = Find<DoorsDelusionVert>("KeyedVert");
        Gatebridge tollBridge = Find<Gatebridge>("TollBridge"), vault = Find<Gatebridge>("VaultBridge");

        Use();
        Assert.True(In(vert.doorAnim, "opening"));
        GameHost.Wait(0.5f);
        Use();
        Assert.True(GameHost.RunUntil(() => In(vert.doorAnim, "open"), 2f));
        Use();
        Assert.True(GameHost.RunUntil(() => In(vert.doorAnim, "closed"), 3f));
        Use();
        Assert.True(GameHost.RunUntil(() => In(vert.doorAnim, "open"), 3f));

        StandAt(new Vector3(6f, 1f, 0f));
        Assert.Equal("Untagged", keyed.tag);
        Use();
        Assert.True(In(keyed.doorAnim, "closed"));
        Facts.SetFact("VaultOpen", true);
        Assert.True(GameHost.RunUntil(() => In(keyed.doorAnim, "open") && In(vault.bridgeAnim, "open"), 3f));
        Assert.False(vault.blockingCLIP.activeSelf);
        DoorsDelusionVert ward = Find<DoorsDelusionVert>("WardVert");
        Facts.SetFact("WardOpen", true);
        Assert.True(GameHost.RunUntil(() => In(ward.doorAnim, "open"), 3f));
        Facts.SetFact("WardOpen", false);
        Assert.True(GameHost.RunUntil(() => In(ward.doorAnim, "closed"), 3f));

        StatsMgr.ChangeCoin(-Stats.coin + 20);
        Assert.False(toll.Transaction(0));
        Assert.True(tollBridge.blockingCLIP.activeSelf);
        StatsMgr.ChangeCoin(30);
        Assert.True(toll.Transaction(0));
        Assert.Equal(0, Stats.coin);
        Assert.False(tollBridge.blockingCLIP.activeSelf);
        Assert.True(GameHost.RunUntil(() => In(tollBridge.bridgeAnim, "open"), 3f));

        SaveAndContinue();
        vert = Find<DoorsDelusionVert>("VertDoor"); keyed = Find<DoorsDelusionVert>("KeyedVert");
        tollBridge = Find<Gatebridge>("TollBridge"); vault = Find<Gatebridge>("VaultBridge");
        Assert.True(In(vert.doorAnim, "open") && In(keyed.doorAnim, "open"));
        Assert.True(In(tollBridge.bridgeAnim, "open") && In(vault.bridgeAnim, "open"));
        Assert.False(tollBridge.blockingCLIP.activeSelf || vault.blockingCLIP.activeSelf);
    }

    // The nav link through a door (Door area), from 1 m before it to 1 m behind it.
    static void DoorLink(DoorsUltimate d)
    {
        var link = Go("NavLink", d.transform).AddComponent<OffMeshLink>();
        link.startTransform = Go("Start", link.transform).transform;
        link.startTransform.localPosition = new Vector3(0f, 0f, 1f);
        link.endTransform = Go("End", link.transform).transform;
        link.endTransform.localPosition = new Vector3(0f, 0f, -1f);
        link.area = NavMesh.GetAreaFromName("Door");
    }

    // RefreshNavLink follows the lock: a goblin that opens doors patrols from behind two locked doors.
    // The first lets enemies through always: it unlocks and opens it (switched off and on while crossing, the goblin
    // still goes on). The second lets them through only unlocked: its link is off, so the goblin waits before it,
    // its footsteps silent, and the door stays locked. Once a fact unlocks that door the goblin's next round goes
    // through, opening it.
    [Fact]
    public void EnemyPassesADoorOnlyWhenItMay()
    {
        EnemyRig goblin = null;
        Play(() =>
        {
            DoorLink(UltimateDoor("AlwaysDoor", new Vector3(40f, 0f, 10f), d => { d.unlockableByItem = true; d.itemNeededID = "passport"; d.enemyCanOpen = DoorsDelusionStats.EnemyCanOpen.Always; }));
            DoorLink(UltimateDoor("AutoDoor", new Vector3(40f, 0f, 6f), d => { d.unlockableByFact = true; d.factID = "AutoDoorFree"; d.factOpensItself = false; }));
            Transform far = Go("PatrolFar").transform;
            far.position = new Vector3(40f, 0f, 2f);
            goblin = new EnemyRig("DoorGoblin", new Vector3(40f, 0f, 14f), setup: r =>
            {
                r.C.canOpenDoors = true;
                r.C.patrolPoints = new[] { r.Spawner.transform, far };
                r.C.myAudio.constantAudio = EnemyAudio.ConstantAudio.PlaysWhenMoving;
                r.C.myAudio.constantEnemyAudio = Go("Footsteps", r.Enemy.transform).AddComponent<AudioSource>();
                (r.C.myAudio.constantEnemyAudio.clip, r.C.myAudio.constantEnemyAudio.loop) = (Clip("steps"), true);
            });
        });
        DoorsUltimate always = Find<DoorsUltimate>("AlwaysDoor"), auto = Find<DoorsUltimate>("AutoDoor");
        Transform enemy = goblin.Enemy.transform;
        Assert.False(auto.GetComponentInChildren<OffMeshLink>().activated);

        Assert.True(GameHost.RunUntil(() => enemy.position.z < 10.5f, 10f));
        Assert.True(goblin.C.myAudio.constantEnemyAudio.isPlaying);
        goblin.Enemy.SetActive(false);
        goblin.Enemy.SetActive(true);
        Assert.True(GameHost.RunUntil(() => enemy.position.z < 8.5f, 10f));
        Assert.NotEqual(DoorState.locked, always.GetSt8());
        GameHost.Wait(3f);
        Assert.True(enemy.position.z > 6.5f);
        Assert.False(goblin.C.myAudio.constantEnemyAudio.isPlaying);
        Assert.Equal(DoorState.locked, auto.GetSt8());

        Facts.SetFact("AutoDoorFree", true);
        Assert.True(auto.GetComponentInChildren<OffMeshLink>().activated);
        Assert.True(GameHost.RunUntil(() => enemy.position.z < 3f, 30f));
        Assert.Contains(auto.GetSt8(), new[] { DoorState.midOpen, DoorState.open });
    }

    // Lifts and levers

    // A pull lever's handle animator: pulled on "LeverPulled", down (the end of the pull reports LeverAnimComplete),
    // and back up when the bool clears.
    static Animator Handle(Transform lever)
    {
        var c = new RuntimeAnimatorController();
        c.AddState("leverIdle", 1f, loop: true);
        c.AddState("leverPull", 0.5f);
        c.AddState("leverDown", 1f, loop: true).AddBehaviour(ScriptableObject.CreateInstance<LeverAnimComplete>());
        c.AddTransition("leverIdle", "leverPull").If("LeverPulled");
        c.AddTransition("leverPull", "leverDown").ExitTime(1f);
        c.AddTransition("leverDown", "leverIdle").If("LeverPulled", false);
        var a = Go("Handle", lever).AddComponent<Animator>();
        a.runtimeAnimatorController = c;
        return a;
    }

    static DelusionLiftLever LiftLever(string name, Transform parent, Vector3 at, DelusionLift lift, DelusionLiftLever.LiftLeverType type)
    {
        GameObject g = Box(name, parent, at, new Vector3(0.5f, 0.5f, 0.2f), "RayTrig");
        g.AddComponent<QuestObject>();
        var l = g.AddComponent<DelusionLiftLever>();
        l.delusionLift = lift;
        l.liftLeverType = type;
        return l;
    }

    // A lift shaft at `at` (DelusionLift, QuestObject, SaveableObject): its carriage (a 3 m floor with the carriage
    // lever), the doors' animator (closing reports ClosedAnimComplete, opening OpenAnimComplete), the stops
    // `height` apart, a landing at the top, and the recall levers beside the shaft at both floors, each with its
    // pull lever (DelusionLever).
    static DelusionLift Lift(string id, Vector3 at, float height, Action<DelusionLift> set)
    {
        GameObject shaft = Go(id, null, false);
        shaft.transform.position = at;
        shaft.AddComponent<QuestObject>();
        Set(shaft.AddComponent<SaveableObject>(), "uniqueIdentifier", id);
        var lift = shaft.AddComponent<DelusionLift>();
        lift.botPos = Go("BotPos", shaft.transform).transform;
        lift.topPos = Go("TopPos", shaft.transform).transform;
        lift.topPos.localPosition = new Vector3(0f, height, 0f);
        lift.liftCarriage = Box("Carriage", shaft.transform, Vector3.zero, new Vector3(3f, 0.2f, 3f));
        LiftLever("CarriageLever", lift.liftCarriage.transform, new Vector3(0f, 1.8f, 1.2f), lift, DelusionLiftLever.LiftLeverType.leverCarriage);
        var c = new RuntimeAnimatorController();
        c.AddState("lift_openIdle", 1f, loop: true);
        c.AddState("lift_close", 0.5f);
        LiftAnimationComplete Done(LiftAnimationComplete.LiftState state)
        {
            var b = ScriptableObject.CreateInstance<LiftAnimationComplete>();
            b.liftState = state;
            return b;
        }
        c.AddState("lift_closed", 1f, loop: true).AddBehaviour(Done(LiftAnimationComplete.LiftState.ClosedAnimComplete));
        c.AddTransition("lift_close", "lift_closed").ExitTime(1f);
        foreach (string open in new[] { "botOpen", "topOpen" })
        {
            c.AddState(open, 0.5f).AddBehaviour(Done(LiftAnimationComplete.LiftState.OpenAnimComplete));
            c.AddTransition(open, "lift_openIdle").ExitTime(1f);
        }
        lift.liftAnim = Go("Doors", shaft.transform).AddComponent<Animator>();
        lift.liftAnim.runtimeAnimatorController = c;
        lift.liftAudio = shaft.AddComponent<AudioSource>();
        lift.doorClipping = Go("DoorClipping", shaft.transform, false);
        lift.killCube = Go("KillCube", shaft.transform, false);
        Box("TopLanding", shaft.transform, new Vector3(-3f, height + 0.1f, -1f), new Vector3(3f, 0.2f, 4f));
        foreach (bool top in new[] { true, false })
        {
            DelusionLiftLever call = LiftLever(top ? "CallTop" : "CallBot", shaft.transform, new Vector3(-3f, (top ? height + 0.2f : 0f) + 1.6f, 1f), lift,
                top ? DelusionLiftLever.LiftLeverType.leverTop : DelusionLiftLever.LiftLeverType.leverBot);
            var pull = call.gameObject.AddComponent<DelusionLever>();
            pull.leverAnim = Handle(call.transform);
            pull.leverAudio = call.gameObject.AddComponent<AudioSource>();
            if (top) lift.leverTop = pull; else lift.leverBot = pull;
        }
        set(lift);
        shaft.SetActive(true);
        return lift;
    }

    static bool Moved(DelusionLift lift, bool toTop) => lift.liftPosition == (toTop ? DelusionLift.LiftPosition.Top : DelusionLift.LiftPosition.Bot)
        && (lift.liftCarriage.transform.position - (toTop ? lift.topPos : lift.botPos).position).magnitude < 0.01f;

    // TryActivateCarriage reports a refused trip: a lift waiting at the top cannot be recalled from below
    // before it has been used ("does not work"). Ridden down from its carriage lever (the player on it) it sets its
    // fact and unlocks recall; recalled where it is, it says so; recalled to the top it goes, pulling that lever;
    // switched off, it does not come. A second lift needs a key: without it the carriage lever is refused with its
    // note and the lever's task does not start; with the key it goes up, the player riding it, and the task starts.
    // After continuing, the first lift's recall is still unlocked.
    [Fact]
    public void LiftsRideFromTheirLevers()
    {
        Play(() =>
        {
            Lift("Lift", new Vector3(10f, 0.1f, 10f), 10f, l => { l.recallLocked = true; l.startingLiftPosition = DelusionLift.LiftPosition.Top; l.liftTimer = 2f; l.factToSetWhenUsed = "LiftUsed"; });
            Lift("KeyLift", new Vector3(30f, 0.1f, 10f), 10f, l =>
            {
                l.startingLiftPosition = DelusionLift.LiftPosition.Bot;
                l.liftTimer = 2f;
                l.keyItemNeeded = "passport";
                var task = l.liftCarriage.transform.Find("CarriageLever").GetComponent<QuestObject>();
                task.taskString = "cradle";
                task.taskStage = 10;
            });
        });
        DelusionLift lift = Find<DelusionLift>("Lift"), keyLift = Find<DelusionLift>("KeyLift");
        var tasks = MonoSingleton<DelusionTasks>.Instance;
        Assert.True(Moved(lift, true));

        StandAt(new Vector3(7f, 1f, 9f));
        Use();
        Assert.True(Noted("The lift does not work."));
        Assert.True(Moved(lift, true));
        Quiet();

        StandAt(new Vector3(10f, 11.3f, 10f));
        Use();
        Assert.True(GameHost.RunUntil(() => Moved(lift, false), 5f));
        Assert.True(Host.Player.transform.position.y < 2f);
        Assert.True(Fact("LiftUsed"));
        Assert.False(lift.recallLocked);
        StandAt(new Vector3(7f, 1f, 9f));
        Use();
        Assert.True(Noted("The lift is already here."));
        StandAt(new Vector3(7f, 11.3f, 9f));
        Use();
        Assert.True(lift.leverTop.leverAnim.GetBool("LeverPulled"));
        Assert.True(GameHost.RunUntil(() => Moved(lift, true), 5f));
        Assert.True(In(lift.leverTop.leverAnim, "leverIdle"));
        Quiet();
        lift.ToggleLiftActive(false);
        StandAt(new Vector3(7f, 1f, 9f));
        Use();
        Assert.True(Noted("The lift does not work."));
        Assert.True(Moved(lift, true));
        Quiet();

        StandAt(new Vector3(30f, 1.3f, 10f));
        Use();
        Assert.True(Noted("You need something to work this lift."));
        Assert.True(Moved(keyLift, false));
        Assert.Null(tasks.GetPlayerTask("cradle"));
        Quiet();
        Inv.StoreItem(Inv.CreateItem("passport", ItemRarity.Common, 1), ItemPopupMode.NoNote);
        Use();
        Assert.True(GameHost.RunUntil(() => GameHost.Screen().Any(l => l.Contains(": You used the ")), 5f));
        Assert.NotNull(tasks.GetPlayerTask("cradle"));
        Assert.True(GameHost.RunUntil(() => Moved(keyLift, true), 5f));
        Assert.True(Host.Player.transform.position.y > 11f);

        SaveAndContinue();
        lift = Find<DelusionLift>("Lift");
        Assert.False(lift.recallLocked);
        StandAt(new Vector3(7f, 1f, 9f));
        Use();
        Assert.True(GameHost.RunUntil(() => Moved(lift, false), 5f));
    }

    // A lift without animations (the fortress rock and the lift inside it), moving over liftTimer seconds.
    static DelusionLift PlainLift(string id, Transform parent, Vector3 at, float height, DelusionLift.LiftPosition start)
    {
        GameObject g = Go(id, parent);
        g.transform.localPosition = at;
        g.AddComponent<QuestObject>();
        var lift = g.AddComponent<DelusionLift>();
        lift.overrideAnimations = true;
        lift.startingLiftPosition = start;
        lift.liftTimer = 3f;
        lift.botPos = Go("BotPos", g.transform).transform;
        lift.topPos = Go("TopPos", g.transform).transform;
        lift.topPos.localPosition = new Vector3(0f, height, 0f);
        lift.liftCarriage = Box("Rock", g.transform, Vector3.zero, new Vector3(10f, 2f, 10f));
        return lift;
    }

    // The fortress lift's lever refuses while the world is not far enough ("does not work yet"). Once it is,
    // pulling it from the ground plays the fortress cutscene (the player hidden meanwhile); when it ends the
    // fortress rises, its lever pulled, the sky-only objects shown, the raising animation played and the main quest
    // moved on (stage 80), refusing another pull while it moves; at the top the lever springs back and the lift
    // inside it is switched on. A second pull lowers it without the cutscene. A dread lever sends "Activate" to its targets (a gear starts
    // turning, a trigger sets its fact), puts out its light and cannot be pulled again.
    [Fact]
    public void FortressLiftAndDreadLever()
    {
        Play(() =>
        {
            GameObject cinema = Go("[CINEMATICS]", null, false);
            var manager = cinema.AddComponent<CinematicsManager>();
            manager.fortressScene = Add<UnityEngine.Playables.PlayableDirector>("FortressScene", cinema.transform);
            manager.fortressScene.playOnAwake = false;
            manager.fortressScene.playableAsset = ScriptableObject.CreateInstance<UnityEngine.Playables.PlayableAsset>();
            manager.fortressScene.playableAsset.duration = 2;
            manager.cutterLiftoff = manager.angelAwaken = manager.velaKillPlayer = null;
            manager.cinemachineCamera = Go("CinemachineCamera", cinema.transform);
            cinema.SetActive(true);

            GameObject root = Go("Fortress", null, false);
            root.transform.position = new Vector3(0f, 0f, 60f);
            DelusionLift rock = PlainLift("VelaFortress", root.transform, Vector3.zero, 30f, DelusionLift.LiftPosition.Bot);
            rock.liftTimer = 10f;
            DelusionLift inner = PlainLift("InnerLift", rock.liftCarriage.transform, new Vector3(0f, 1f, 0f), 5f, DelusionLift.LiftPosition.Bot);
            GameObject lever = Box("FortressLever", root.transform, new Vector3(0f, 1.7f, -55f), new Vector3(0.5f, 0.5f, 0.2f), "RayTrig");
            lever.AddComponent<QuestObject>();
            var f = lever.AddComponent<VelaFortressLift>();
            f.velaFortress = rock;
            f.childLift = inner;
            var c = new RuntimeAnimatorController();
            c.AddState("idle", 1f, loop: true);
            c.AddLayer("Fortress");
            foreach (string state in new[] { "closed", "opening", "open", "closing" }) c.AddState(state, 1f, state == "closed" || state == "open", 1);
            f.fortressAnimation = Go("FortressModel", root.transform).AddComponent<Animator>();
            f.fortressAnimation.runtimeAnimatorController = c;
            f.lever = lever.AddComponent<DelusionLever>();
            f.lever.leverAnim = Handle(lever.transform);
            f.lever.leverAudio = lever.AddComponent<AudioSource>();
            f.lever.staysDown = true;
            f.lateStartPos = rock.transform;
            f.skyOnlyObjs = new[] { Go("SkyBridge", root.transform) };
            f.worldState = CharWorldState.MidGame;
            f.cinematicEnabled = true;
            root.SetActive(true);

            GameObject dread = Box("DreadLever", null, new Vector3(-10f, 1.7f, 2f), new Vector3(0.5f, 0.5f, 0.2f), "RayTrig");
            var d = dread.AddComponent<DreadLever>();
            d.dreadLever = Handle(dread.transform).gameObject;
            d.leverLight = Add<Light>("Bulb", dread.transform);
            d.leverAudio = dread.AddComponent<AudioSource>();
            d.leverPullClip = Clip("leverPull");
            var gear = Go("Gear").AddComponent<RotationConstant>();
            gear.rotateSpeedY = 1f;
            var gears = Go("GearWorks").AddComponent<RotationConstController>();
            gears.rotateScripts = new[] { gear };
            d.targetObject = gears.gameObject;
            GameObject gate = Box("GateTrigger", null, new Vector3(-60f, 1f, 60f), Vector3.one, trigger: true);
            gate.AddComponent<QuestObject>();
            gate.AddComponent<Rigidbody>().isKinematic = true;
            gate.AddComponent<TriggerOnPlayerEnter>().factToSet = "DreadGateOpen";
            d.targetObject2 = gate;
            d.targetObject3 = null;
        });
        var fortress = Find<VelaFortressLift>("FortressLever");
        DelusionLift rock = fortress.velaFortress;
        GameObject sky = fortress.skyOnlyObjs[0];
        Assert.True(Moved(rock, false));
        Assert.False(sky.activeSelf);

        StandAt(new Vector3(0f, 1f, 3f));
        Use();
        Assert.True(Noted("The fortress lift does not work yet."));
        Quiet();
        StatsMgr.ChangeCharWorldState(CharWorldState.MidGame);
        Assert.True(MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mainQuest", 10));
        Use();
        Assert.Equal(DelusionManager.GameState.CINEMATIC_FULLSPEED, GameHost.State);
        Assert.False(Host.Player.activeSelf);
        Assert.True(GameHost.RunUntil(() => rock.liftPosition == DelusionLift.LiftPosition.MovingUp, 6f));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 2f));
        Assert.True(Host.Player.activeSelf);
        Assert.True(sky.activeSelf);
        Assert.True(fortress.lever.leverAnim.GetBool("LeverPulled"));
        Assert.True(fortress.fortressAnimation.GetCurrentAnimatorStateInfo(1).IsName("opening"));
        Assert.Equal(80, MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest").activeStage.stageID);
        Quiet();
        Use();
        Assert.True(Noted("The fortress lift is already moving."));
        Assert.True(GameHost.RunUntil(() => Moved(rock, true), 10f));
        Assert.False(fortress.lever.leverAnim.GetBool("LeverPulled"));
        Assert.False(fortress.childLift.liftDisabled);
        Quiet();
        Use();
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.False(sky.activeSelf);
        Assert.True(fortress.fortressAnimation.GetCurrentAnimatorStateInfo(1).IsName("closing"));
        Assert.True(GameHost.RunUntil(() => Moved(rock, false), 11f));
        Assert.True(fortress.childLift.liftDisabled);

        var dread = Find<DreadLever>("DreadLever");
        Transform gearT = Find<Transform>("Gear");
        StandAt(new Vector3(-10f, 1f, 0f));
        Quaternion before = gearT.rotation;
        GameHost.Wait(0.5f);
        Assert.Equal(before, gearT.rotation);
        Use();
        Assert.True(dread.dreadLever.GetComponent<Animator>().GetBool("LeverPulled"));
        Assert.True(Fact("DreadGateOpen"));
        Assert.False(dread.leverLight.gameObject.activeSelf);
        Assert.False(dread.GetComponent<BoxCollider>().enabled);
        GameHost.Wait(0.5f);
        Assert.NotEqual(before, gearT.rotation);
        Facts.SetFact("DreadGateOpen", false);
        Use();
        Assert.False(Fact("DreadGateOpen"));
    }
}

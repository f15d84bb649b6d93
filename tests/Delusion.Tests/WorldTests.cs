/*
 * Builds small game scenes in code and drives them through the running game to check world
 * systems: the airship and its docks, the skiff ferry and cutter journeys, boot and world
 * cinematics, the crystal skull trial, world props, and region music and ambience. Static helpers
 * stack on each other. At places a child, Zone adds a trigger box and then a component, Thing
 * makes a usable tagged collider with a QuestObject, and Relay forwards a use to a method on
 * another object. Each test first runs a Build method inside Play, which fills the instance fields
 * the test body then reads. The body moves the player, uses things, presses inputs and waits, then
 * asserts on component state, facts, notes and audio sources.
 */
using System.Linq;
using Delusion.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using Xunit;
using static Delusion.Example.Ui;

// The world's jobs: the airship, the skiff and the cutter, cinematics, world props, music and sound.
public class WorldTests : QuestHostTest
{
    /// <summary>
    /// GameObject.Find returns only active objects, so this must not be read while the player
    /// object is switched off, as it is during a cinematic.
    /// </summary>
    static Transform PlayerT => GameObject.Find("DreadPlayer").transform;

    /// <summary>
    /// Sets localPosition, so the offset is relative to the parent; with a null parent it is the
    /// world position, as for the deed built with no parent.
    /// </summary>
    static GameObject At(string name, Transform parent, Vector3 local, bool active = true)
    {
        GameObject g = Go(name, parent, active);
        g.transform.localPosition = local;
        return g;
    }

    /// <summary>
    /// The spot one unit above the scene origin that most uses are made from.
    /// </summary>
    static readonly Vector3 Origin = new Vector3(0f, 1f, 0f);

    // A trigger box of that size at that place with its component (left off when not `active`, to be wired first).
    static T Zone<T>(string name, Transform root, Vector3 at, Vector3 size, bool active = true) where T : Component
    {
        // Created inactive, so T is added before its Awake can run. With `active` false, the
        // caller sets T's fields and switches the object on itself, as Dock does.
        GameObject g = At(name, root, at, false);
        var box = g.AddComponent<BoxCollider>();
        (box.isTrigger, box.size) = (true, size);
        var t = g.AddComponent<T>();
        g.SetActive(active);
        return t;
    }

    // The Hallowshire master region's trigger.
    static void Hallowshire(Transform root, Vector3 at)
    {
        // A 40 by 12 by 40 box centred on `at`, so it reaches 20 m either side on x and z.
        var region = Zone<RegionTrigger>("Hallowshire", root, at, new Vector3(40f, 12f, 40f));
        region.thisMasterRegion = DreadMasterRegions.Hallowshire;
        // An empty array rather than null, so region code that reads the respawn points finds none
        // without a null reference.
        region.deathSpawnPoints = new DeathRespawnPoint[0];
    }

    // A usable thing as a scene holds it: a tagged collider with its QuestObject.
    static GameObject Thing(string name, Transform parent, Vector3 local, string tag = "RayTrig")
    {
        // Tagged "RayTrig" unless the caller passes another tag (the bed uses "RayTrigBed"). The
        // thin 1 by 1 by 0.2 box is what the player's use ray hits.
        GameObject g = At(name, parent, local);
        g.tag = tag;
        g.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
        g.AddComponent<QuestObject>();
        return g;
    }

    // A usable that relays PlayerUse to a method of another object, as a scene's use wiring calls it.
    static GameObject Relay(string name, Transform parent, Vector3 local, GameObject target, string method)
    {
        // Built on Thing so it can be used. The relay then sends messageToSend to objWithScript:
        // the wheel sends "Use" to the airship, and the skiff lever sends "Depart" to the skiff
        // root.
        GameObject g = Thing(name, parent, local);
        var relay = g.AddComponent<TriggerSendMessage>();
        relay.objWithScript = target;
        relay.messageToSend = method;
        return g;
    }

    // The player stands there and uses the thing.
    static void UseFrom(Vector3 stand, GameObject g)
    {
        // Two frames pass after the teleport before the use, so triggers and the use ray see the
        // new position.
        PlayerT.position = stand;
        GameHost.Step(2);
        Use(g);
    }

    // True once that note shows; then waits for it to go (a note that is not stackable is dropped while one shows).
    static bool Noted(string key) => NoteShows(MonoSingleton<DelusionTextFiles>.Instance.GetText(key))
        && GameHost.RunUntil(() => !MonoSingleton<DelusionNote>.Instance.noteIsDisplaying, 10f);

    // The clip of the loudest playing music source.
    static string Music => MusicMommy.instance.GetComponents<AudioSource>().Where(s => s.isPlaying && s.volume > 0.05f)
        .OrderByDescending(s => s.volume).Select(s => s.clip.name).FirstOrDefault();

    // ---- airship ---------------------------------------------------------------------------------------------

    AirshipController ship;
    /// <summary>
    /// Filled by BuildAirship and read by the airship test's assertions.
    /// </summary>
    GameObject wheel, flyingHull, anchorBase;
    AirshipAnchor anchor;
    /// <summary>
    /// Dock A sits at z 20 and dock B at z 140, 10 m up.
    /// </summary>
    AirshipDock dockA, dockB;

    static AirshipDock Dock(Transform root, string id, Vector3 at)
    {
        // Built inactive so the id and indicator are in place before AirshipDock wakes. The 30 m
        // cube is the range in which the ship counts as near this dock.
        var dock = Zone<AirshipDock>("Dock" + id, root, at, new Vector3(30f, 30f, 30f), false);
        dock.id = id;
        // The indicator starts off; the test expects it on for the dock the ship is not at while
        // flying, and off again once docked.
        dock.indicator = Go("Indicator", dock.transform, false);
        dock.gameObject.SetActive(true);
        return dock;
    }

    /// <summary>
    /// A part with an empty masked list, whose object hangs under the model root so pivots can be
    /// parented to it.
    /// </summary>
    static AirshipController.PartModel Part(string name, Transform model) => new AirshipController.PartModel { partName = name, partObject = Go(name, model), masked = new GameObject[0] };

    // The airship at dock A, 10 m up: deck, hull, sails and cabin (the wheel and anchor on their pivots), the flying
    // hull, its camera, the anchor with its rope, the wheel relaying its use to Use(), saved by its SaveableObject.
    void BuildAirship(Transform root)
    {
        // The ship sits at z 28 and its docking point at local z -8, so the point starts at 28 - 8
        // = 20, exactly on dock A. That is why AtDock(dockA) can hold before any flight.
        dockA = Dock(root, "A", new Vector3(0f, 10f, 20f));
        dockB = Dock(root, "B", new Vector3(0f, 10f, 140f));
        // Kept inactive until every reference is assigned, then switched on at the end of the
        // method.
        GameObject g = Go("Airship", root, false);
        g.transform.position = new Vector3(0f, 10f, 28f);
        var body = g.AddComponent<Rigidbody>();
        // No gravity keeps it hovering at 10 m. Drag 5 slows it once thrust stops, which Fly
        // allows 2 seconds for.
        body.useGravity = false;
        body.drag = 5f;
        ship = g.AddComponent<AirshipController>();
        ship.modelRoot = Go("Model", g.transform).transform;
        ship.defaultHull = Part("defaultHull", ship.modelRoot);
        ship.defaultSails = Part("defaultSails", ship.modelRoot);
        ship.defaultCabin = Part("defaultCabin", ship.modelRoot);
        At("AnchorPivot", ship.defaultHull.partObject.transform, new Vector3(5f, 0f, 0f)).AddComponent<AirshipPartPivot>().type = AirshipPartPivot.Type.Anchor;
        // The test expects the wheel at (0, 11.7, 30), which is the ship's (0, 10, 28) plus this
        // pivot's (0, 1.7, 2). The wheel trigger therefore ends up on this pivot even though it is
        // created at the ship's origin.
        At("WheelPivot", ship.defaultCabin.partObject.transform, new Vector3(0f, 1.7f, 2f)).AddComponent<AirshipPartPivot>().type = AirshipPartPivot.Type.Wheel;
        // Starts off; the docked ship must keep it off, even after the ship is disabled and
        // enabled again.
        flyingHull = ship.flyingHull = Go("FlyingHull", g.transform, false);
        flyingHull.AddComponent<BoxCollider>().size = new Vector3(8f, 4f, 20f);
        ship.walkableCollidersParent = Go("Deck", g.transform);
        var deck = ship.walkableCollidersParent.AddComponent<BoxCollider>();
        // Centre -0.25 and height 0.5 put the deck's top face at local y 0, so Deck() stands the
        // player 1 m above it.
        deck.center = new Vector3(0f, -0.25f, 0f);
        deck.size = new Vector3(8f, 0.5f, 20f);
        ship.walkableColliders = new Collider[] { deck };
        ship.furniture = new[] { Go("Barrels", g.transform) };
        // The single docking point whose world position AtDock compares with a dock's centre.
        ship.dockingPoints = new[] { At("DockingPoint", g.transform, new Vector3(0f, 0f, -8f)).AddComponent<AirshipDockingPoint>() };
        // Starts inactive; taking the helm switches it on in place of the player camera.
        ship.airshipCam = Add<Camera>("AirshipCam", g.transform, false);
        ship.defaultCamOffset = new Vector3(0f, 8f, -25f);
        ship.skyboxCam = Add<SkyboxCamera>("SkyboxCamera", root);
        ship.skyboxCam.skyboxScale = 100f;
        ship.forceSphereCenter = Go("ForceSphere", root).transform;
        // Using the wheel sends "Use" to the airship root, which takes the helm.
        wheel = Relay("Wheel", g.transform, Vector3.zero, g, "Use");
        ship.wheelTrigger = wheel.transform;
        Transform anchorRoot = Go("AnchorRoot", g.transform).transform;
        anchor = ship.anchor = Add<AirshipAnchor>("Anchor", anchorRoot);
        // Tagged and given a QuestObject so the player can use the dropped anchor to climb back
        // up.
        anchor.gameObject.tag = "RayTrig";
        anchor.gameObject.AddComponent<QuestObject>();
        anchor.anchorOrigin = anchorRoot;
        anchor.useTrigger = anchor.gameObject.AddComponent<BoxCollider>();
        anchor.useTrigger.isTrigger = true;
        anchor.anchorLine = anchor.gameObject.AddComponent<LineRenderer>();
        // Three metres astern on the deck, 1 m up; using the anchor must put the player within 0.1
        // m of this point.
        anchor.warpPoint = At("AnchorWarpPoint", g.transform, new Vector3(0f, 1f, -3f)).transform;
        anchor.warpTarget = Go("AnchorWarpTarget", root).transform;
        // The base stands on deck at (2.5, 1.7, 0), close to where Deck(0.5, 0) puts the player.
        anchorBase = Thing("AnchorBase", g.transform, new Vector3(2.5f, 1.7f, 0f));
        anchorBase.AddComponent<AirshipAnchorBase>().anchor = anchor;
        // Fills the SaveableObject's uniqueIdentifier with "Airship"; the save and load steps
        // later in the test restore the ship under it.
        Set(g.AddComponent<SaveableObject>(), "uniqueIdentifier", "Airship");
        g.SetActive(true);
    }

    /// <summary>
    /// A world point 1 m above deck level at local (x, z). With the unrotated ship at (0, 10, 28),
    /// Deck(0.5, 0) is (0.5, 11, 28).
    /// </summary>
    Vector3 Deck(float x = 0f, float z = 0f) => ship.transform.TransformPoint(new Vector3(x, 1f, z));
    /// <summary>
    /// True when the docking point is within 1 cm of the dock's centre.
    /// </summary>
    bool AtDock(AirshipDock dock) => (ship.dockingPoints[0].transform.position - dock.transform.position).magnitude < 0.01f;
    /// <summary>
    /// Searched for again on every read.
    /// </summary>
    static UseIconDisplay UseIcon => Object.FindObjectOfType<UseIconDisplay>();

    // Holds the ship's thrust (ahead or astern) until `done`, then lets go and waits for the ship to slow down.
    static void Fly(float ahead, System.Func<bool> done)
    {
        // The y axis of Ship_Move is thrust: +1 ahead, -1 astern.
        InputHost.SetVector("Ship_Move", new Vector2(0f, ahead));
        // Fails the test if `done` is not reached within 10 seconds of holding thrust.
        Assert.True(GameHost.RunUntil(done, 10f));
        InputHost.SetVector("Ship_Move", Vector2.zero);
        // Two seconds for drag to bring the ship to rest before the next step.
        GameHost.Wait(2f);
    }

    // The wheel takes the helm; the ship flies into dock B's range and docks; the anchor drops, its base lets the
    // player down and the rope takes them up; Ship_Exit leaves the helm; warps on death (stays put when no dock is
    // loaded) and on the deed; save and load.
    // Mistakes: the anchor base with the anchor up; Ship_Interact with no dock in range.
    [Fact]
    public void AirshipHelmFlightDockAnchorWarpsAndSave()
    {
        // BuildAirship runs inside the scene Play creates, so its objects belong to that scene.
        Play(s => BuildAirship(s.transform));
        GameHost.Wait(0.5f);
        Assert.False(flyingHull.activeSelf);
        // Switched off and on again (as region streaming does), the docked ship keeps its flying hull off.
        ship.gameObject.SetActive(false);
        ship.gameObject.SetActive(true);
        Assert.False(flyingHull.activeSelf);
        Assert.Equal(new Vector3(0f, 11.7f, 30f), wheel.transform.position);

        // The anchor base does nothing useful while the anchor is up and only shows the
        // AIRSHIP_ANCHOR_UP note.
        UseFrom(Deck(0.5f, 0f), anchorBase);
        Assert.True(Noted("AIRSHIP_ANCHOR_UP"));
        // Kept so the test can check the region music comes back after docking.
        string regionMusic = Music;
        UseFrom(Deck(), wheel);
        Assert.Equal(AirshipController.AirshipState.Flying, ship.state);
        Assert.Equal(DelusionPlayerActions.PlayerState.Airship, MonoSingleton<DelusionPlayerActions>.Instance.playerState);
        // At the helm the player camera is off, the airship camera on, and the player parented to
        // the ship.
        Assert.False(Host.PlayerCamera.activeSelf);
        Assert.True(ship.airshipCam.gameObject.activeSelf);
        Assert.True(dockB.indicator.activeSelf);
        Assert.Equal(ship.transform, PlayerT.parent);
        // Six seconds lets the music cross-fade to the airship track.
        GameHost.Wait(6f);
        Assert.Equal("music_Airship", Music);

        // Flies ahead until the ship's saved dock id becomes B, meaning dock B's range has been
        // entered.
        Fly(1f, () => ship.data.dockId == "B");
        Assert.Equal(UseIconDisplayMode.Dock, UseIcon.useIconMode);
        // Ship_Interact with a dock in range starts Docking, which reaches Docked within 4
        // seconds.
        GameHost.Press("Ship_Interact");
        Assert.Equal(AirshipController.AirshipState.Docking, ship.state);
        Assert.True(GameHost.RunUntil(() => ship.state == AirshipController.AirshipState.Docked, 4f));
        Assert.True(AtDock(dockB));
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, MonoSingleton<DelusionPlayerActions>.Instance.playerState);
        Assert.Null(PlayerT.parent);
        Assert.True(Host.PlayerCamera.activeSelf);
        Assert.False(dockB.indicator.activeSelf);
        // Docking drops the anchor to ground level, y 0, within 3 seconds.
        Assert.True(GameHost.RunUntil(() => anchor.isAnchored, 3f));
        Assert.Equal(0f, anchor.transform.position.y, 2);
        GameHost.Wait(6f);
        Assert.Equal(regionMusic, Music);

        // With the anchor down the base lowers the player from the deck, around y 11, to below y
        // 2.
        UseFrom(Deck(0.5f, 0f), anchorBase);
        Assert.True(PlayerT.position.y < 2f);
        // Using the anchor itself brings the player back to the warp point on deck.
        Use(anchor.gameObject);
        Assert.True((PlayerT.position - anchor.warpPoint.position).magnitude < 0.1f);

        UseFrom(Deck(), wheel);
        // Taking the helm again raises the anchor.
        Assert.False(anchor.isAnchored);
        // Backs off until z is under 60, outside both docks (dock A spans z 5 to 35, dock B z 125
        // to 155). The icon therefore shows None and Ship_Interact leaves the ship Flying.
        Fly(-1f, () => ship.transform.position.z < 60f);
        Assert.Equal(UseIconDisplayMode.None, UseIcon.useIconMode);
        GameHost.Press("Ship_Interact");
        Assert.Equal(AirshipController.AirshipState.Flying, ship.state);
        // Ship_Exit away from any dock ends with the ship Docked at A.
        GameHost.Press("Ship_Exit");
        Assert.True(GameHost.RunUntil(() => ship.state == AirshipController.AirshipState.Docked, 4f));
        Assert.Equal("A", ship.data.dockId);

        // A lethal hit; within a second the ship is back at dock A.
        MonoSingleton<DelusionStats>.Instance.TakeDamage(1000, true, false, true);
        GameHost.Wait(1f);
        Assert.True(AtDock(dockA));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 15f));
        GameHost.Wait(1f);
        // With both docks off, a second death has no loaded dock to warp to. The ship must keep
        // dock id A and no exception may be logged.
        dockA.gameObject.SetActive(false);
        dockB.gameObject.SetActive(false);
        // Cleared so WasLogged sees only what this second death logs.
        Logged.Clear();
        MonoSingleton<DelusionStats>.Instance.TakeDamage(1000, true, false, true);
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 15f));
        Assert.False(WasLogged("Exception"));
        Assert.Equal("A", ship.data.dockId);
        dockA.gameObject.SetActive(true);
        dockB.gameObject.SetActive(true);
        GameHost.Wait(1f);

        // Saving and continuing must keep the ship's appeared flag and its place at dock A.
        SaveAndContinue();
        Assert.True(ship.data.hasEverAppeared);
        Assert.True(AtDock(dockA));

        // A task trigger standing in for the skiff deed's owner, placed in the world at z 152 with
        // no parent.
        GameObject deed = Thing("SkiffTask", null, Vector3.zero);
        var deedTask = deed.AddComponent<SimpleTaskTrigger>();
        deed.transform.position = new Vector3(0f, 1.7f, 152f);
        (deedTask.taskID, deedTask.taskStage) = ("cwkSkiff", 10);
        UseFrom(new Vector3(0f, 1f, 150f), deed);
        // The first use is at stage 10; the second at stage 50 hands over deedAirship, and the
        // ship then moves to dock B within 5 seconds.
        deedTask.taskStage = 50;
        Use(deed);
        Assert.NotNull(Held("deedAirship"));
        Assert.True(GameHost.RunUntil(() => ship.data.dockId == "B", 5f));
        Assert.True(AtDock(dockB));
        // The move to B made by the deed must survive another save and load.
        SaveAndContinue();
        Assert.True(AtDock(dockB));
    }

    // ---- skiff and cutter ------------------------------------------------------------------------------------

    // The skiff's travel clip: it carries the skiff from one landing to the other over its state's length.
    public class SailClip : StateMachineBehaviour
    {
        /// <summary>
        /// The landings the skiff root moves between.
        /// </summary>
        public Vector3 from, to;
        /// <summary>
        /// normalizedTime runs from 0 to 1 over the state's length, and Vector3.Lerp clamps past 1.
        /// On a 5 s trip, 2.5 s in gives 0.5, so A to B sits at (60, 0, 6).
        /// </summary>
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo info, int layer) => animator.transform.position = Vector3.Lerp(from, to, info.normalizedTime);
    }

    /// <summary>
    /// The two landings lie 120 m apart along x.
    /// </summary>
    static readonly Vector3 LandingA = new Vector3(0f, 0f, 6f), LandingB = new Vector3(120f, 0f, 6f);
    SkiffManager skiff;
    GameObject boat, departLever;

    /// <summary>
    /// One SailClip instance per direction, so the A-to-B and B-to-A states each carry their own
    /// endpoints.
    /// </summary>
    static SailClip Sail(Vector3 from, Vector3 to)
    {
        var clip = ScriptableObject.CreateInstance<SailClip>();
        (clip.from, clip.to) = (from, to);
        return clip;
    }

    // The skiff with its animator (enter, idle, travel and exit clips with their animation events), its boat (the
    // first child: deck, seat and the depart lever, whose use calls Depart), the two landings and one object group
    // per stage of each trip.
    void BuildSkiff(Transform root)
    {
        // Starts at landing A and stays inactive until the animator and manager fields are set.
        GameObject g = Go("Skiff", root, false);
        g.transform.position = LandingA;
        var c = new RuntimeAnimatorController();
        // The looping Hidden state is added first.
        c.AddState("Hidden", 1f, loop: true);
        foreach (string site in new[] { "A", "B" })
        {
            // Each landing gets a 3 s enter clip, a looping idle and a 2 s exit. Their events fire
            // at normalized time 1, when the clip ends.
            c.AddState("Enter " + site, 3f).AddEvent(1f, "ANIM_EnterDone");
            c.AddState("Idle " + site, 1f, loop: true);
            c.AddState("Exit " + site, 2f).AddEvent(1f, "ANIM_ExitDone");
        }
        // The 5 s trips raise ANIM_TripDone at their end, while the SailClip moves the skiff along
        // the way.
        c.AddState("A to B", 5f).AddEvent(1f, "ANIM_TripDone").AddBehaviour(Sail(LandingA, LandingB));
        c.AddState("B to A", 5f).AddEvent(1f, "ANIM_TripDone").AddBehaviour(Sail(LandingB, LandingA));
        g.AddComponent<Animator>().runtimeAnimatorController = c;
        skiff = g.AddComponent<SkiffManager>();
        // The test treats the boat's active flag as "the skiff is at a landing".
        boat = Go("Boat", g.transform);
        var deck = boat.AddComponent<BoxCollider>();
        deck.center = new Vector3(0f, -0.25f, 0f);
        deck.size = new Vector3(4f, 0.5f, 8f);
        // The seat is where a riding player is parented; the test checks PlayerT.parent against
        // it.
        skiff.parentObject = Go("Seat", boat.transform);
        // The lever sits 1.7 m up and 2 m forward on the boat and sends "Depart" to the skiff
        // root.
        departLever = Relay("DepartLever", boat.transform, new Vector3(0f, 1.7f, 2f), g, "Depart");
        skiff.testPointA = At("LandingA", root, LandingA).transform;
        skiff.testPointB = At("LandingB", root, LandingB).transform;
        skiff.audioSource = g.AddComponent<AudioSource>();
        skiff.sfxOpen = Clip("skiffOpen");
        skiff.sfxClose = Clip("skiffClose");
        // A single inactive object per stage, so the test can read which stage's group is on.
        GameObject[] Group(string name) => new[] { Go(name, root, false) };
        (skiff.activateOnBoardA, skiff.activateOnTravelA, skiff.activateOnDeboardA) = (Group("BoardA"), Group("TravelA"), Group("DeboardA"));
        (skiff.activateOnBoardB, skiff.activateOnTravelB, skiff.activateOnDeboardB) = (Group("BoardB"), Group("TravelB"), Group("DeboardB"));
        g.SetActive(true);
    }

    // One ferry trip: the skiff comes to the landing the player waits at, the player boards and pulls the depart
    // lever, rides to the other landing, gets off and walks away, and the skiff leaves.
    void Ferry(Vector3 to, GameObject[] board, GameObject[] travel, GameObject[] deboard)
    {
        // The skiff must show up at the player's landing within 3 seconds.
        Assert.True(GameHost.RunUntil(() => boat.activeSelf, 3f));
        Assert.True(board[0].activeSelf);
        // A pull while the skiff is still entering is ignored, so the player stays unparented.
        UseFrom(boat.transform.position + Vector3.up, departLever);
        Assert.Null(PlayerT.parent);
        // Three seconds matches the enter clip, after which a pull boards the player.
        GameHost.Wait(3f);
        UseFrom(boat.transform.position + Vector3.up, departLever);
        Assert.Equal(skiff.parentObject.transform, PlayerT.parent);
        // Boarding switches the travel group on and the board group off.
        Assert.True(travel[0].activeSelf && !board[0].activeSelf);
        // Part way through the 5 s trip the airship music is the loudest track.
        GameHost.Wait(4.5f);
        Assert.Equal("music_Airship", Music);
        // At the end of the trip the player is unparented within 2 seconds and stands within 3 m
        // of the target landing.
        Assert.True(GameHost.RunUntil(() => PlayerT.parent == null, 2f));
        Assert.True((PlayerT.position - to).magnitude < 3f);
        GameHost.Step(3);
        Assert.True(deboard[0].activeSelf && !travel[0].activeSelf);
        // Walking 50 m away makes the skiff leave; the boat hides within 12 seconds.
        WalkTo(to + new Vector3(50f, 0f, 0f));
        Assert.True(GameHost.RunUntil(() => !boat.activeSelf, 12f));
    }

    CutterTransportScript cutter, cheatCutter, cradleCutter;
    VelaFortressLift fortress;

    /// <summary>
    /// Every cutter shares the same world states and fact names, and points its velaLift at
    /// `fortress`, so fortress must exist before this is called.
    /// </summary>
    CutterTransportScript Cutter(Transform root, string name, float bearing)
    {
        var c = Around(name, root, bearing).AddComponent<CutterTransportScript>();
        (c.cutterRepaired, c.cradleJourney, c.velaLift) = (CharWorldState.MidGame, CharWorldState.LateGame, fortress);
        (c.highConfessorFact, c.finalMissionFact) = ("HighConfessorBlessing", "FinalMissionReady");
        return c;
    }

    /// <summary>
    /// Inactive until its fields are set. The carriage rests at the bottom point (the root's
    /// origin), and the top point is `top` metres up, with a one-second timer.
    /// </summary>
    static DelusionLift Lift(string name, Transform root, float top)
    {
        GameObject g = Go(name, root, false);
        var lift = g.AddComponent<DelusionLift>();
        lift.liftCarriage = Go(name + "Carriage", g.transform);
        lift.botPos = At(name + "Bot", root, Vector3.zero).transform;
        lift.topPos = At(name + "Top", root, new Vector3(0f, top, 0f)).transform;
        (lift.startingLiftPosition, lift.overrideAnimations, lift.liftTimer) = (DelusionLift.LiftPosition.Bot, true, 1f);
        g.SetActive(true);
        return lift;
    }

    /// <summary>
    /// An inactive director holding an asset whose duration is `seconds`; the tests time world
    /// cinematics by these lengths.
    /// </summary>
    static PlayableDirector Timeline(string name, Transform parent, float seconds)
    {
        var director = Add<PlayableDirector>(name, parent, false);
        director.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
        director.playableAsset.duration = seconds;
        return director;
    }

    // The scene's cinematics object: one timeline per world cutscene.
    static CinematicsManager Cinematics(Transform root)
    {
        // Inactive until the timelines are assigned. The cinemachine camera starts off; a playing
        // cutscene switches it on.
        GameObject g = Go("[CINEMATICS]", root, false);
        var m = g.AddComponent<CinematicsManager>();
        // Three seconds for the cutter liftoff, well inside the 8 seconds Journey waits for the
        // game to run again.
        m.cutterLiftoff = Timeline("CutterLiftoff", g.transform, 3f);
        m.angelAwaken = Timeline("AngelAwaken", g.transform, 4f);
        m.velaKillPlayer = Timeline("VelaKillPlayer", g.transform, 2f);
        m.cinemachineCamera = Go("CinemachineCamera", g.transform, false);
        g.SetActive(true);
        return m;
    }

    void BuildCutters(Transform root)
    {
        // The cinematics object has to exist for the cutter journeys to play their cutscene.
        Cinematics(root);
        GameObject f = Around("FortressLever", root, 90f);
        f.SetActive(false);
        fortress = f.AddComponent<VelaFortressLift>();
        (fortress.velaFortress, fortress.childLift) = (Lift("Fortress", root, 50f), Lift("FortressInnerLift", root, 60f));
        f.SetActive(true);
        // Created after the fortress, since Cutter reads `fortress`.
        cutter = Cutter(root, "Cutter", 0f);
        cheatCutter = Cutter(root, "CheatCutter", 180f);
        // The cheat cutter goes straight to the Cradle.
        cheatCutter.finalLevelCheat = true;
        cradleCutter = Cutter(root, "CradleCutter", 0f);
        // Moved 150 m out along z, so it is used from z 149.5, away from the other cutters.
        cradleCutter.transform.position += new Vector3(0f, 0f, 150f);
        cradleCutter.isCradleDocked = true;
        // Where the journeys and the Cradle return must land the player.
        Host.SpawnPoints.underlandsSpawn = At("UnderlandsSpawn", root, new Vector3(-100f, 1f, 0f)).transform;
        Host.SpawnPoints.cradleSpawn = At("CradleSpawn", root, new Vector3(0f, 1f, 150f)).transform;
        Host.SpawnPoints.returnFromCradle = At("ReturnFromCradle", root, new Vector3(3f, 1f, 0f)).transform;
    }

    /// <summary>
    /// Changes the character's world state, which gates the cutter's refusals.
    /// </summary>
    static void SetWorldState(CharWorldState state) => MonoSingleton<DelusionStats>.Instance.ChangeCharWorldState(state);

    // A cutter journey: its use starts the cutter cinematic, which plays through, and the player lands at `spawn`.
    void Journey(CutterTransportScript c, Transform spawn)
    {
        // The use starts a world cinematic at full cinematic speed with the player hidden.
        UseFrom(Origin, c.gameObject);
        Assert.Equal(DelusionCinematics.CinemaState.WorldCinematic, Cine.cinemaState);
        Assert.Equal(DelusionManager.GameState.CINEMATIC_FULLSPEED, GameHost.State);
        Assert.False(Host.Player.activeSelf);
        // Waits up to 8 seconds for the cinematic to end and play to resume.
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 8f));
        GameHost.Wait(1f);
        // The player must then stand within 0.5 m of the spawn point.
        Assert.True((PlayerT.position - spawn.position).magnitude < 0.5f);
    }

    // The skiff's trip A to B and back (Depart by its lever, ignored before the skiff is in), and a death on a trip,
    // after which regions load again; the cutter's refusals (broken, no confessor, fortress grounded), journeys to the
    // Underlands and the Cradle, and the return.
    [Fact]
    public void SkiffFerryAndCutterJourneys()
    {
        // Both builds share one scene.
        Play(s => { BuildSkiff(s.transform); BuildCutters(s.transform); });
        // The trip from A uses A's groups and ends at landing B.
        Ferry(LandingB, skiff.activateOnBoardA, skiff.activateOnTravelA, skiff.activateOnDeboardA);
        WalkTo(LandingB + new Vector3(3f, 0f, -3f));
        Ferry(LandingA, skiff.activateOnBoardB, skiff.activateOnTravelB, skiff.activateOnDeboardB);
        WalkTo(LandingA + new Vector3(3f, 0f, -3f));
        // A third trip that ends in death.
        Assert.True(GameHost.RunUntil(() => boat.activeSelf, 3f));
        GameHost.Wait(3f);
        UseFrom(boat.transform.position + Vector3.up, departLever);
        Assert.Equal(skiff.parentObject.transform, PlayerT.parent);
        // While the player rides, region loading is not allowed.
        Assert.False(RegionSceneManager.Instance.IsLoadingAllowed());
        MonoSingleton<DelusionStats>.Instance.ChangeHealth(-1000, true);
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 10f));
        // After respawning the player is unparented and region loading is allowed again.
        Assert.True(PlayerT.parent == null && RegionSceneManager.Instance.IsLoadingAllowed());

        // The refusals come in order: broken before MidGame, see-confessor without the blessing
        // fact, and grounded while the fortress is down.
        UseFrom(Origin, cutter.gameObject);
        Assert.True(Noted("NOTE_CUTTER_BROKEN"));
        SetWorldState(CharWorldState.MidGame);
        Use(cutter.gameObject);
        Assert.True(Noted("NOTE_CUTTER_SEECONFESSOR"));
        Facts.SetFact("HighConfessorBlessing", true);
        Use(cutter.gameObject);
        Assert.True(Noted("NOTE_CUTTER_GROUNDED"));
        // The fortress lever raises the fortress to its top within 3 seconds, after which the
        // cutter can fly.
        Use(fortress.gameObject);
        Assert.True(GameHost.RunUntil(() => fortress.velaFortress.liftPosition == DelusionLift.LiftPosition.Top, 3f));
        Journey(cutter, Host.SpawnPoints.underlandsSpawn);
        // Arriving in the Cradle puts the "cradle" task at stage 10.
        Journey(cheatCutter, Host.SpawnPoints.cradleSpawn);
        Assert.Equal(10, MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("cradle").activeStage.stageID);
        // The docked Cradle cutter takes the player back to the return point.
        UseFrom(new Vector3(0f, 1f, 149.5f), cradleCutter.gameObject);
        Assert.True(GameHost.RunUntil(() => (PlayerT.position - Host.SpawnPoints.returnFromCradle.position).magnitude < 0.5f, 4f));
        // LateGame with FinalMissionReady sends the ordinary cutter to the Cradle.
        SetWorldState(CharWorldState.LateGame);
        Facts.SetFact("FinalMissionReady", true);
        Journey(cutter, Host.SpawnPoints.cradleSpawn);
    }

    // ---- cinematics ------------------------------------------------------------------------------------------

    static DelusionCinematics Cine => MonoSingleton<DelusionCinematics>.Instance;
    /// <summary>
    /// Reads the mixer parameter "musicVolume" in decibels, where -80 dB is silence.
    /// </summary>
    static float MusicVolume { get { MonoSingleton<DelusionCinematics>.Instance.mixer.GetFloat("musicVolume", out float v); return v; } }

    // Boot: logos with the music muted; the pause button skips them into the intro video, then the title.
    [Fact]
    public void BootLogosSkipIntoTheIntroVideoAndTitle()
    {
        Assert.False(Host.Boot(1f));
        // A fresh boot starts in the boot cinematic with the logos shown.
        Assert.Equal(DelusionCinematics.CinemaState.BootCinematic, Cine.cinemaState);
        Assert.True(Cine.startupLogosAnim.gameObject.activeInHierarchy);
        // The music is muted during the logos.
        Assert.Equal(-80f, MusicVolume);
        // The pause input skips the logos straight into the intro video.
        GameHost.Press("Menu");
        Assert.Equal(DelusionCinematics.CinemaState.IntroVideo, Cine.cinemaState);
        Assert.True(Cine.videoPlayer.isPlaying);
        // Two seconds into the video the title has not appeared yet; it does within the next 3
        // seconds.
        GameHost.Wait(2f);
        Assert.False(Host.AtTitle);
        Assert.True(GameHost.RunUntil(() => Host.AtTitle, 3f));
        Assert.False(Cine.videoPlayer.gameObject.activeInHierarchy);
        // Once the title shows, the music fades back above -10 dB.
        Assert.True(GameHost.RunUntil(() => MusicVolume > -10f, 3f));
    }

    // An NPC with two lines, the second running a node action (as its dialogue graph holds it).
    static NPCBase Speaker(Transform root, string name, float bearing, EDialogueActionType action = EDialogueActionType.None, string method = "", string param = "")
    {
        // Two nodes linked by their output and input ports. The second node runs the given action
        // on entry, so the action happens as the second line begins.
        var tree = ScriptableObject.CreateInstance<DialogueTree>();
        var hello = tree.AddNode<DialogueGraphNode>();
        // The hello node's default text; the second node's follows.
        hello.Text.Default = "<NPC><HELLO>";
        var line = tree.AddNode<DialogueGraphNode>();
        line.Text.Default = "<NPC><BYE>";
        line.OnNodeEnter = new DialogueNodeActionData { Type = action, Name = method, Param = param };
        hello.GetOutputPort("Output Node 0").Connect(line.GetInputPort("Input Node"));
        // Placed by Around on `bearing` with the "RayTrigTalk" tag. The NPC looks at itself for
        // both look targets.
        var npc = Around(name, root, bearing, "RayTrigTalk").AddComponent<NPCBase>();
        (npc.NPCTag, npc.NPC_NameTag) = (name, "NPC");
        npc.dialogueTree = tree;
        npc.lookTarget = npc.secondaryLookTarget = npc.transform;
        return npc;
    }

    // Reads on through `lines` lines of the conversation (the first Confirm shows the whole line, the second goes on).
    static void Read(int lines)
    {
        // Two presses per line, 0.2 s apart, so Read(2) presses Confirm four times over 0.8 s.
        for (int i = 0; i < 2 * lines; i++)
        {
            GameHost.Press("Confirm");
            GameHost.Wait(0.2f);
        }
    }

    /// <summary>
    /// Uses the NPC from Origin and reads on through `lines` lines, one by default.
    /// </summary>
    static void Talk(NPCBase npc, int lines = 1)
    {
        UseFrom(Origin, npc.gameObject);
        Read(lines);
    }

    NPCBase stranger, angel, guard, keeper, vela;
    CinematicsManager cinematics;

    // World: dialogue starts the angel and Vela cutscenes (the second skipped); an unknown id only logs. The ending
    // computes the karma on the next finished conversation, Vela's closing one rolls the credits, then the title.
    [Fact]
    public void WorldCutscenesFromDialogueEndingKarmaAndCredits()
    {
        // Every NPC and the endings scene are built before play starts; the endings scene is
        // activated only after its conversation is set.
        Play(s =>
        {
            cinematics = Cinematics(s.transform);
            // Lengthened to 10 seconds, so only a skip can finish it within the 3 seconds the test
            // waits.
            cinematics.velaKillPlayer.playableAsset.duration = 10f;
            // "angelAsleep" matches no timeline, so it only logs a wrong-cutscene line and play
            // carries on.
            stranger = Speaker(s.transform, "Stranger", 0f, EDialogueActionType.CallOnSpeaker, "StartCutscene", "angelAsleep");
            angel = Speaker(s.transform, "Angel", 60f, EDialogueActionType.CallOnSpeaker, "StartCutscene", "angelAwaken");
            guard = Speaker(s.transform, "Guard", 120f, EDialogueActionType.CallOnSpeaker, "StartCutscene", "velaKillPlayer");
            keeper = Speaker(s.transform, "Keeper", 180f);
            vela = Speaker(s.transform, "Vela", 240f, EDialogueActionType.SetFact, "EndingSequenceComplete", "true");
            var endings = Add<EndingsScene>("Endings", s.transform, false);
            endings.conversationToTrigger = vela;
            endings.gameObject.SetActive(true);
        });
        Talk(stranger);
        Assert.True(WasLogged("[WRONG CUTSCENE ID"));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 3f));
        Assert.Equal(DelusionCinematics.CinemaState.Inactive, Cine.cinemaState);
        // No karma fact is set before the ending.
        Assert.False(Bool("KarmaOrder") || Bool("KarmaSelf") || Bool("KarmaFreedom"));

        int completed = 0;
        // Counts completed cinematics for the rest of the test.
        Cine.OnCinematicComplete += () => completed++;
        Talk(angel);
        Assert.Equal(DelusionCinematics.CinemaState.WorldCinematic, Cine.cinemaState);
        Assert.Equal(DelusionManager.GameState.CINEMATIC_FULLSPEED, GameHost.State);
        Assert.True(cinematics.angelAwaken.gameObject.activeSelf && cinematics.cinemachineCamera.activeSelf);
        Assert.False(Host.Player.activeSelf);
        // Three seconds into the 4 s angel cutscene it has not completed; it does within the next
        // 4 seconds.
        GameHost.Wait(3f);
        Assert.Equal(0, completed);
        Assert.True(GameHost.RunUntil(() => completed == 1, 4f));
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.True(Host.Player.activeSelf);
        // After the cutscene the player is back and the timeline object is off again.
        Assert.False(cinematics.angelAwaken.gameObject.activeSelf);

        Talk(guard);
        Assert.True(cinematics.velaKillPlayer.gameObject.activeSelf);
        // The pause input skips the 10 s Vela cutscene, completing it within 3 seconds.
        GameHost.Press("Menu");
        Assert.True(GameHost.RunUntil(() => completed == 2, 3f));
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);

        // With these ending facts set, the next finished conversation computes the karma; this set
        // gives Order only.
        foreach (string fact in new[] { "EndingSequenceStarted", "PledgedToInquisition", "godHuntUnion", "LluddSacrificed" }) Facts.SetFact(fact, true);
        Talk(keeper, 2);
        Assert.True(Bool("KarmaOrder") && !Bool("KarmaSelf") && !Bool("KarmaFreedom"));
        // Computing the karma clears EndingSequenceStarted and starts the conversation with Vela.
        Assert.False(Bool("EndingSequenceStarted"));
        Assert.Equal("Vela", MonoSingleton<DelusionDialogueNEW>.Instance.GetComponent<DelusionDialogueController>().GetNPCName());
        // Vela's second line sets EndingSequenceComplete, which loads the credits scene.
        Read(2);
        Assert.True(GameHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GameHost.CreditsScene, 5f));
        Assert.Equal(DelusionCinematics.CinemaState.CreditsCinematic, Cine.cinemaState);
        // Fifteen seconds in, the credits are still running; the title follows within 10 more. The
        // credits count as the third completed cinematic.
        GameHost.Wait(15f);
        Assert.False(Host.AtTitle);
        Assert.True(GameHost.RunUntil(() => Host.AtTitle, 10f));
        Assert.Equal(3, completed);
    }

    // ---- crystal skulls and world props ----------------------------------------------------------------------

    CrystalSkull_Master master;
    CrystalSkull_Trig skull1, skull2;
    CrystalSkull_Door skullDoor;

    /// <summary>
    /// Placed around the player on `bearing`; its four eye and mind objects are filled by field
    /// name.
    /// </summary>
    CrystalSkull_Trig Skull(Transform root, string name, float bearing)
    {
        var skull = Around(name, root, bearing).AddComponent<CrystalSkull_Trig>();
        skull.masterScript = master;
        foreach (string part in new[] { "closedEyes", "openEyes", "closedMind", "openMind" }) Set(skull, part, Go(part, skull.transform));
        return skull;
    }

    // The skull master (its lever, the sign, a one-minute timer, saved), two skulls around the player and the
    // treasure door that opens after the challenge.
    void BuildSkulls(Transform root)
    {
        // A one-minute timer, a lever whose animator the test reads, a sign, and a SaveableObject
        // with identifier "CrystalSkulls".
        master = Around("SkullMaster", root, 0f).AddComponent<CrystalSkull_Master>();
        master.lever = Add<DelusionLever>("SkullLever", master.transform);
        master.lever.leverAnim = master.lever.gameObject.AddComponent<Animator>();
        master.signText = Label("SkullSign", master.transform);
        master.timerMinutes = 1;
        Set(master.gameObject.AddComponent<SaveableObject>(), "uniqueIdentifier", "CrystalSkulls");
        // Each skull is stored in its field and in the master's list within the same statement.
        master.skullTriggers = new[] { skull1 = Skull(root, "Skull1", 90f), skull2 = Skull(root, "Skull2", 270f) };
        skullDoor = Around("SkullDoor", root, 180f).AddComponent<CrystalSkull_Door>();
        skullDoor.masterScript = master;
        skullDoor.anim = skullDoor.gameObject.AddComponent<Animator>();
        // Takes whatever BoxCollider the door object carries; opening the door disables it.
        skullDoor.colliderTrig = skullDoor.GetComponent<BoxCollider>();
    }

    // Uses both skulls, one after the other.
    void OpenSkulls()
    {
        UseFrom(Origin, skull1.gameObject);
        UseFrom(Origin, skull2.gameObject);
    }

    // Skulls: the master starts a one-minute trial; a timeout resets it; both skulls complete it (time on the sign
    // and in the fact, the door opens); a faster trial replaces the best time, which comes back with the save; a later
    // trial that runs out resets as the first did.
    // Mistakes: a skull before the timer runs, the door before the challenge is complete.
    [Fact]
    public void CrystalSkullTimeTrialKeepsTheBestTime()
    {
        Play(s => BuildSkulls(s.transform));
        // A skull used before the timer runs only gives the inactive note.
        UseFrom(Origin, skull1.gameObject);
        Assert.True(Noted("CRYSTALSKULL_INACTIVE"));
        // The master pulls its lever, opens every skull's eyes and starts the timer.
        UseFrom(Origin, master.gameObject);
        Assert.True(master.lever.leverAnim.GetBool("LeverPulled"));
        Assert.Equal(CrystalSkull_Master.CrystalSkullState.eyesOpen, skull2.skullState);
        Assert.True(Noted("CRYSTALSKULL_TIMERSTART"));
        // A used skull's mind opens and its collider is disabled, so it cannot be used twice.
        UseFrom(Origin, skull1.gameObject);
        Assert.Equal(CrystalSkull_Master.CrystalSkullState.mindOpen, skull1.skullState);
        Assert.True(skull1.openMind.activeSelf && !skull1.GetComponent<BoxCollider>().enabled);
        // The 50 s wait, together with the time the earlier notes took, runs the one-minute timer
        // out; the fail resets the skulls to inactive.
        GameHost.Wait(50f);
        Assert.True(Noted("CRYSTALSKULL_TIMERFAIL"));
        Assert.Equal(CrystalSkull_Master.CrystalSkullState.inactive, skull1.skullState);
        // The door stays shut before the challenge is complete.
        UseFrom(Origin, skullDoor.gameObject);
        Assert.False(skullDoor.isOpen);

        UseFrom(Origin, master.gameObject);
        // An 8 s wait before using both skulls makes the recorded time between 8 and 10 seconds.
        GameHost.Wait(8f);
        OpenSkulls();
        Assert.True(master.challengeComplete);
        Assert.True(Noted("CRYSTALSKULL_COMPLETE"));
        int first = Int("CrystalSkullFastestTime");
        Assert.InRange(first, 8, 10);
        // The sign shows minutes and then seconds; a 9 s run begins "Best time\n0 : 9.".
        Assert.StartsWith("Best time\n0 : " + first + ".", master.signText.text);
        UseFrom(Origin, skullDoor.gameObject);
        Assert.True(skullDoor.isOpen && !skullDoor.colliderTrig.enabled);

        // After the win, the master starts a time trial instead.
        UseFrom(Origin, master.gameObject);
        Assert.True(Noted("CRYSTALSKULL_TIMETRIAL"));
        OpenSkulls();
        // This run has no 8 s wait, so it is faster; the FAST note shows and the best time drops.
        Assert.True(Noted("CRYSTALSKULL_FAST"));
        int best = Int("CrystalSkullFastestTime");
        Assert.True(best < first);
        string sign = master.signText.text;
        // The completed state, each skull's complete state and the sign text all come back after a
        // save.
        SaveAndContinue();
        Assert.True(master.challengeComplete);
        Assert.Equal(CrystalSkull_Master.CrystalSkullState.complete, skull1.skullState);
        Assert.Equal(sign, master.signText.text);

        // A time trial after the win that runs out fails and resets, so the master starts another.
        UseFrom(Origin, master.gameObject);
        // A trial after the win that runs out fails, stops the timer, and lets the master start
        // another.
        Assert.True(Noted("CRYSTALSKULL_TIMETRIAL"));
        GameHost.Wait(50f);
        Assert.True(Noted("CRYSTALSKULL_TIMERFAIL"));
        Assert.False(master.timerActive);
        UseFrom(Origin, master.gameObject);
        Assert.True(Noted("CRYSTALSKULL_TIMETRIAL"));
    }

    NoiseBox noiseBox;
    GameObject noiseButton;
    ClockworkReplicator replicator;
    CloudLightning cloud;
    TundraSnow tundra;
    GameObject snowBell;
    NPCBase tinker, shaman, shamanTypo;
    DisablePropControl hallowProps;
    DistantObject tower;
    MovingFactory factory;

    /// <summary>
    /// A single-element array holding one new object, inactive unless `active` is given.
    /// </summary>
    static GameObject[] One(string name, Transform parent, bool active = false) => new[] { Go(name, parent, active) };

    // An animator whose trigger `trigger` plays a short `state` and goes back to idle.
    static Animator Ringer(GameObject g, string trigger, string state)
    {
        // The state is half a second long. The trigger leaves Idle for it, and it returns to Idle
        // at exit time 1, the end of the clip.
        var c = new RuntimeAnimatorController();
        c.AddState("Idle", 1f, loop: true);
        c.AddState(state, 0.5f);
        c.AddTransition("Idle", state).Trigger(trigger);
        c.AddTransition(state, "Idle").ExitTime(1f);
        var anim = g.AddComponent<Animator>();
        anim.runtimeAnimatorController = c;
        return anim;
    }

    /// <summary>
    /// A single particle system on an inactive object.
    /// </summary>
    static ParticleSystem[] Snow(string name, Transform parent) => new[] { Add<ParticleSystem>(name, parent, false) };

    void BuildProps(Transform root)
    {
        // Inactive until its fields are set. "Wound" shows before use, "Silent" after; its facts
        // are the one that winds it and the one that saves the silencing.
        GameObject box = Go("NoiseBox", root, false);
        noiseBox = box.AddComponent<NoiseBox>();
        (noiseBox.beforeUse, noiseBox.afterUse) = (One("Wound", box.transform), One("Silent", box.transform));
        (noiseBox.turnOnFact, noiseBox.factToSave) = ("NoiseBoxWound", "NoiseBoxSilenced");
        noiseBox.anim = Ringer(box, "RING", "Ring");
        box.SetActive(true);
        // Using the button sends "Done" to the noise box.
        noiseButton = Around("NoiseBoxButton", root, 0f);
        var relay = noiseButton.AddComponent<TriggerSendMessage>();
        (relay.objWithScript, relay.messageToSend) = (box, "Done");
        // The Tinker's second line sets NoiseBoxWound, which winds the box.
        tinker = Speaker(root, "Tinker", 225f, EDialogueActionType.SetFact, "NoiseBoxWound", "true");

        replicator = Around("Replicator", root, 90f).AddComponent<ClockworkReplicator>();
        // The candidates sit under an inactive shelf, so none counts as active in the hierarchy
        // until the replicator brings one out.
        Transform shelf = Go("Shelf", replicator.transform, false).transform;
        replicator.objectsToSpawn = new[] { Go("Gear", shelf), Go("Spring", shelf), Go("Cog", shelf) };
        replicator.doorClip = Go("DoorClip", replicator.transform);
        replicator.doorsAnim = replicator.gameObject.AddComponent<Animator>();

        // Active at once; walking into the 6 m box at x 40 starts the quake.
        var quake = Zone<EndlessQuake>("QuakeZone", root, new Vector3(40f, 1f, 0f), new Vector3(6f, 4f, 6f));
        quake.resetScript = quake.gameObject.AddComponent<EndlessQuakeReset>();

        GameObject sky = Go("StormCloud", root, false);
        cloud = sky.AddComponent<CloudLightning>();
        cloud.lightningLight = sky.AddComponent<Light>();
        cloud.lightningAudio = sky.AddComponent<AudioSource>();
        // A 2 s thunder clip. Strikes come about every 4 seconds with 1 second of randomisation.
        cloud.lightningAudio.clip = Clip("thunder", 2f);
        cloud.lightningGraphics = One("Bolt", sky.transform);
        (cloud.lightningTimer, cloud.timerRandomisation) = (4f, 1f);
        sky.SetActive(true);

        GameObject village = Go("Tundra", root, false);
        tundra = village.AddComponent<TundraSnow>();
        // One roof with plain and snowy graphics. The snowy one starts off and follows the snow
        // level.
        var roofs = Go("Roofs", village.transform).AddComponent<DisableSnowControl>();
        var roof = Go("Roof", roofs.transform).AddComponent<DisableSnow>();
        (roof.regularGraphics, roof.snowGraphics) = (One("Roof", roof.transform, true), One("SnowRoof", roof.transform));
        tundra.snowControllers = new[] { roofs };
        (tundra.lightSnow, tundra.midSnow, tundra.heavySnow) = (Snow("LightSnow", village.transform), Snow("MidSnow", village.transform), Snow("HeavySnow", village.transform));
        village.SetActive(true);
        // Using the bell sets level snow1.
        snowBell = Around("SnowBell", root, 180f);
        var bell = snowBell.AddComponent<TundraSnowTrigger>();
        (bell.snowLevel, bell.snowScript) = (TundraSnow.SnowLevel.snow1, tundra);
        // "3" gives level 3; "heavy" is no number and gives none.
        shaman = Speaker(root, "Shaman", 270f, EDialogueActionType.CallOnSpeaker, "ChangeSnow", "3");
        shamanTypo = Speaker(root, "ShamanTypo", 315f, EDialogueActionType.CallOnSpeaker, "ChangeSnow", "heavy");

        // The region box centred at (0, 5, -60) spans z -80 to -40, so walking to z -60 enters
        // Hallowshire.
        Hallowshire(root, new Vector3(0f, 5f, -60f));
        GameObject platform = At("Platform", root, new Vector3(0f, 0f, -60f));
        // The factory object starts inactive, since it is a region prop shown only in Hallowshire.
        GameObject works = At("Factory", root, new Vector3(0f, 0f, -55f), false);
        factory = works.AddComponent<MovingFactory>();
        (factory.moveObjectTransform, factory.moveTime, factory.rotateTime, factory.pauseTime) = (platform.transform, 4f, 1f, 1f);
        factory.pointA = At("PointA", root, new Vector3(0f, 0f, -60f)).transform;
        factory.pointB = At("PointB", root, new Vector3(10f, 0f, -60f)).transform;
        hallowProps = Go("HallowProps", root, false).AddComponent<DisablePropControl>();
        hallowProps.thisMasterRegion = DreadMasterRegions.Hallowshire;
        (hallowProps.props, hallowProps.antiprops) = (new[] { works }, One("Imposter", hallowProps.transform, true));
        hallowProps.disableProps = new[] { Go("Lamps", hallowProps.transform).AddComponent<DisableProp>() };
        hallowProps.disableProps[0].propsToDisable = One("Lamp", hallowProps.disableProps[0].transform);
        hallowProps.extraSubRegions = new DreadSubRegions[0];
        hallowProps.gameObject.SetActive(true);
        var distant = Go("HallowTower", root).AddComponent<DistantObjControl>();
        distant.thisMasterRegion = DreadMasterRegions.Hallowshire;
        // The tower starts on its far graphics; entering the region switches it to near.
        tower = Go("Tower", distant.transform).AddComponent<DistantObject>();
        (tower.nearGraphics, tower.distantGraphics) = (One("TowerNear", tower.transform), One("TowerFar", tower.transform, true));
    }

    /// <summary>
    /// Reads the base layer's current state.
    /// </summary>
    static bool Ringing(Animator a) => a.GetCurrentAnimatorStateInfo(0).IsName("Ring");

    // Props: the noise box, the clockwork replicator (once), the quake zone (not after the hope ending), the storm
    // cloud, the tundra's snow from dialogue and the bell (a level that is no number gives none), and Hallowshire's
    // props, distant objects and moving factory by region.
    [Fact]
    public void WorldPropsNoiseBoxReplicatorQuakeLightningSnowAndRegionProps()
    {
        Play(s => BuildProps(s.transform));
        // The box starts silenced, showing its after-use object.
        Assert.True(noiseBox.afterUse[0].activeSelf && !noiseBox.beforeUse[0].activeSelf);
        // Talking the Tinker through two lines winds it; it then rings, stops within a second (the
        // ring is 0.5 s) and rings again.
        Talk(tinker, 2);
        Assert.True(noiseBox.beforeUse[0].activeSelf && !noiseBox.afterUse[0].activeSelf);
        Assert.True(GameHost.RunUntil(() => Ringing(noiseBox.anim), 6f));
        Assert.True(GameHost.RunUntil(() => !Ringing(noiseBox.anim), 1f) && GameHost.RunUntil(() => Ringing(noiseBox.anim), 6f));
        // The button silences it and saves NoiseBoxSilenced; no ring follows in the next 6
        // seconds.
        UseFrom(Origin, noiseButton);
        Assert.True(noiseBox.afterUse[0].activeSelf && Bool("NoiseBoxSilenced"));
        GameHost.Wait(1f);
        Assert.False(GameHost.RunUntil(() => Ringing(noiseBox.anim), 6f));

        // The first use brings out exactly one object and opens the doors; the door clip is off
        // 1.2 seconds later.
        UseFrom(Origin, replicator.gameObject);
        GameObject made = replicator.objectsToSpawn.Single(g => g.activeInHierarchy);
        Assert.True(replicator.doorsAnim.GetBool("open"));
        GameHost.Wait(1.2f);
        Assert.False(replicator.doorClip.activeSelf);
        // A second use brings out nothing new; the same single object stays.
        UseFrom(Origin, replicator.gameObject);
        Assert.Same(made, replicator.objectsToSpawn.Single(g => g.activeInHierarchy));

        var shake = Host.PlayerCamera.GetComponent<CameraShake>();
        // Entering the quake zone shakes the camera for over 3 seconds and plays the earthQuake
        // sound.
        WalkTo(new Vector3(40f, 0f, 0f));
        Assert.True(shake.shakeDuration > 3f);
        Assert.Contains(MonoSingleton<DelusionAudio>.Instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "earthQuake");
        WalkTo(Vector3.zero);
        // After EntombedHope is set and 11 seconds pass, entering the zone no longer shakes the
        // camera.
        Facts.SetFact("EntombedHope", true);
        GameHost.Wait(11f);
        WalkTo(new Vector3(40f, 0f, 0f));
        Assert.True(shake.shakeDuration <= 0.1f);
        WalkTo(Vector3.zero);

        // A strike lights the light, graphics and thunder; they go off within a second and the
        // next strike follows within 6.
        Assert.True(GameHost.RunUntil(() => cloud.lightningLight.enabled, 6f));
        Assert.True(cloud.lightningGraphics[0].activeSelf && cloud.lightningAudio.isPlaying);
        Assert.True(GameHost.RunUntil(() => !cloud.lightningLight.enabled, 1f));
        Assert.False(cloud.lightningGraphics[0].activeSelf);
        Assert.True(GameHost.RunUntil(() => cloud.lightningLight.enabled, 6f));

        // The snowy roof graphics of the first roof.
        GameObject roofSnow = tundra.snowControllers[0].snowChildren[0].snowGraphics[0];
        Assert.False(roofSnow.activeSelf || tundra.lightSnow[0].gameObject.activeSelf);
        Talk(shaman, 2);
        // The shaman's "3" saves level 3, starts the heavy snow and snows the roof.
        Assert.Equal(3, Int("CWK_SnowLevel"));
        Assert.True(tundra.heavySnow[0].IsAlive() && roofSnow.activeSelf);
        UseFrom(Origin, snowBell);
        // The bell shows light snow and clears the roof, but the saved level stays 3.
        Assert.True(tundra.lightSnow[0].IsAlive() && !tundra.heavySnow[0].gameObject.activeSelf && !roofSnow.activeSelf);
        Assert.Equal(3, Int("CWK_SnowLevel"));
        Talk(shamanTypo, 2);
        // "heavy" saves 0 and switches every snow effect off.
        Assert.Equal(0, Int("CWK_SnowLevel"));
        Assert.False(tundra.lightSnow[0].gameObject.activeSelf || tundra.heavySnow[0].gameObject.activeSelf || roofSnow.activeSelf);

        GameObject lamp = hallowProps.disableProps[0].propsToDisable[0], imposter = hallowProps.antiprops[0];
        // Outside the region the factory, lamp and near tower are all off.
        Assert.False(factory.gameObject.activeSelf || lamp.activeSelf || tower.nearGraphics[0].activeSelf);
        WalkTo(new Vector3(0f, 0f, -60f));
        Assert.True(GameHost.RunUntil(() => MonoSingleton<DelusionRegions>.Instance.currentMasterRegion == DreadMasterRegions.Hallowshire, 2f));
        // Inside Hallowshire the props, lamp and near tower come on, and the far tower goes off.
        Assert.True(factory.gameObject.activeSelf && lamp.activeSelf && tower.nearGraphics[0].activeSelf && !tower.distantGraphics[0].activeSelf);
        GameHost.Wait(1.5f);
        Assert.False(imposter.activeSelf);
        Vector3 platform = factory.moveObjectTransform.position;
        // After 1.5 s in the region the platform is part way along its 10 m move.
        Assert.InRange(platform.x, 3f, 7f);
        // The factory object itself never moves.
        Assert.Equal(new Vector3(0f, 0f, -55f), factory.transform.position);
        WalkTo(Vector3.zero);
        Assert.True(GameHost.RunUntil(() => MonoSingleton<DelusionRegions>.Instance.currentMasterRegion == DreadMasterRegions.None, 2f));
        // Leaving the region reverses every switch.
        Assert.True(!factory.gameObject.activeSelf && !lamp.activeSelf && imposter.activeSelf && tower.distantGraphics[0].activeSelf);
    }

    // ---- music and sound -------------------------------------------------------------------------------------

    // The scene's music trigger: entering and leaving its zone call MusicMommy's sub-region layer or combat layer.
    static readonly Vector3 Hallow = new Vector3(0f, 1f, -60f);

    // The clips of the music sources heard now (playing, volume over 0.3), sorted.
    static string Heard => string.Join(",", MusicMommy.instance.GetComponents<AudioSource>().Where(a => a.isPlaying && a.volume > 0.3f).Select(a => a.clip.name).OrderBy(n => n));

    /// <summary>
    /// A 60 s clip with its blend mode: Add plays over the base, OverrideSync plays alone.
    /// </summary>
    static MommySubRegionData Layer(string clip, MommySubBlendMode blend) => new MommySubRegionData { clip = Clip(clip, 60f), blendType = blend };

    // Hallowshire's music: a night clip, two sub-region layers (bells added to the base, a choir that plays solo) and
    // a combat layer, as its region asset holds them.
    static void HallowMusic(UnityEngine.SceneManagement.Scene scene)
    {
        // The MusicMommy among the audio scene's roots; its database is indexed by master region
        // number.
        var mommy = scene.GetRootGameObjects().Select(g => g.GetComponent<MusicMommy>()).First(m => m != null);
        MusicMommyRegionData hallow = mommy.regionDatabase[(int)DreadMasterRegions.Hallowshire];
        hallow.baseClipNight = Clip("music_Hallowshire_Night", 120f);
        // Day and night clips cross-fade over 2 seconds.
        hallow.dayNightFadeTime = 2f;
        // Layer 0 is the bells and layer 1 the choir; the zones refer to these indices.
        hallow.subRegionLayers = new[] { Layer("hallow_bells", MommySubBlendMode.Add), Layer("hallow_choir", MommySubBlendMode.OverrideSync) };
        hallow.combatLayer = Layer("hallow_combat", MommySubBlendMode.Add);
    }

    MusicBox musicBox;
    AnimSFX windmill;

    void BuildSound(Transform root)
    {
        // The region box is centred at (0, 5, -60) around Hallow.
        Hallowshire(root, Hallow + new Vector3(0f, 4f, 0f));
        // The bed the test rests at to change the time of day.
        Thing("Bed", root, Hallow + new Vector3(0f, 0.7f, 1.5f), "RayTrigBed").AddComponent<RestableBed>();
        // A 3 m HallowTown sub-region at Hallow +16 on x, spanning +14.5 to +17.5.
        var town = Zone<RegionTrigger>("HallowTown", root, Hallow + new Vector3(16f, 0f, 0f), new Vector3(3f, 6f, 3f));
        (town.thisRegionType, town.thisSubRegion, town.deathSpawnPoints) = (RegionTrigger.RegionType.SubRegion, DreadSubRegions.HallowTown, new DeathRespawnPoint[0]);
        foreach ((string name, Vector3 at, float size, int layer, bool combat) in new[] {
            ("BellsZone", new Vector3(10f, 0f, 0f), 12f, 0, false), ("ChoirZone", new Vector3(13f, 0f, 0f), 4f, 1, false),
            ("BrokenZone", new Vector3(-10f, 0f, 0f), 4f, 5, false), ("BattleZone", new Vector3(0f, 0f, -12f), 6f, 0, true) })
        {
            // The bells zone, 12 m wide at +10, spans +4 to +16; the choir zone, 4 m wide at +13,
            // spans +11 to +15 inside it. The broken zone asks for layer 5, which does not exist,
            // and the battle zone is a combat zone.
            var zone = Zone<MusicMommyTrigger>(name, root, Hallow + at, new Vector3(size, 6f, size));
            (zone.layerIndex, zone.isCombat) = (layer, combat);
        }

        // Inactive until its fields are set. Using it sends "PlayClip" to itself and saves
        // MusicBoxFound.
        GameObject box = Thing("MusicBox", root, Hallow + new Vector3(1.5f, 0.7f, 0f));
        box.SetActive(false);
        musicBox = box.AddComponent<MusicBox>();
        musicBox.factKey = "MusicBoxFound";
        musicBox.cylinder = Go("Cylinder", box.transform);
        musicBox.anim = box.AddComponent<Animator>();
        musicBox.music = box.AddComponent<AudioSource>();
        musicBox.music.clip = Clip("lullaby", 2f);
        var relay = box.AddComponent<TriggerSendMessage>();
        (relay.objWithScript, relay.messageToSend) = (box, "PlayClip");
        box.SetActive(true);

        GameObject air = Go("AtmosphereAudio", root, false);
        // One entry per AtmosphereType name in enum order, each with the clip "atmo_" plus that
        // name.
        air.AddComponent<AtmosphereAudio>().atmosphereDatabase = System.Enum.GetNames(typeof(AtmosphereType)).Select(n => new AtmosphereStyle { clip = Clip("atmo_" + n, 30f), vol = 1f }).ToArray();
        air.SetActive(true);
        // The cave zone, 4 m wide, sits inside the 20 m wind zone.
        Zone<AtmosphereAudioTrigger>("WindZone", root, new Vector3(30f, 1f, 30f), new Vector3(20f, 6f, 20f)).sound = AtmosphereType.Wind;
        Zone<AtmosphereAudioTrigger>("CaveZone", root, new Vector3(36f, 1f, 30f), new Vector3(4f, 6f, 4f)).sound = AtmosphereType.Cave;

        GameObject mill = Go("Windmill", root, false);
        var turn = new RuntimeAnimatorController();
        // A one-second looping turn whose event at its halfway point plays a creak.
        turn.AddState("Turn", 1f, loop: true).AddEvent(0.5f, "ANIM_PLAY_SFX");
        mill.AddComponent<Animator>().runtimeAnimatorController = turn;
        windmill = mill.AddComponent<AnimSFX>();
        windmill.sfx = new[] { Clip("creak1", 1.5f), Clip("creak2", 1.5f) };
        mill.SetActive(true);
    }

    /// <summary>
    /// The loudest playing ambience clip; First throws if none is playing.
    /// </summary>
    static string Atmosphere => AtmosphereAudio.instance.GetComponents<AudioSource>().Where(a => a.isPlaying).OrderByDescending(a => a.volume).First().clip.name;

    /// <summary>
    /// Uses the bed, clicks the rest option named `until`, waits for play to resume, then allows 3
    /// s for music fades.
    /// </summary>
    void Rest(string until)
    {
        UseFrom(Hallow, GameObject.Find("Bed"));
        Assert.True(GameHost.Click(until));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 10f));
        GameHost.Wait(3f);
    }

    // Hallowshire's music by day and night (rest), the bells layer, the solo choir (dropped, the base heard again, on
    // entering a town), the combat layer (also playing solo), a missing layer (logged), a fight in a region without
    // music; wind and cave ambience; the music box; the windmill's creaks from its animation event.
    [Fact]
    public void RegionMusicLayersAtmosphereMusicBoxAndSoundEffects()
    {
        // Runs HallowMusic on the audio scene when it loads, so the region's layers exist before
        // play.
        Host.Extend[GameHost.AudioScene] = HallowMusic;
        Play(s => BuildSound(s.transform));
        // Outside any region the track is music_None.
        Assert.Equal("music_None", Music);
        WalkTo(Hallow);
        GameHost.Wait(7f);
        Assert.Equal("music_Hallowshire", Heard);
        // Near the music box its animator opens.
        Assert.True(musicBox.anim.GetBool("OPEN"));
        // Resting until night fades to the night clip; resting until dawn fades back.
        Rest("RestNight");
        Assert.Equal("music_Hallowshire_Night", Heard);
        Rest("RestDawn");
        Assert.Equal("music_Hallowshire", Heard);

        WalkTo(Hallow + new Vector3(10f, 0f, 0f));
        GameHost.Wait(4f);
        // The bells layer adds to the base.
        Assert.Equal("hallow_bells,music_Hallowshire", Heard);
        WalkTo(Hallow + new Vector3(13f, 0f, 0f));
        GameHost.Wait(4f);
        // The choir plays alone, replacing the base.
        Assert.Equal("hallow_choir", Heard);
        WalkTo(Hallow + new Vector3(10f, 0f, 0f));
        GameHost.Wait(4f);
        Assert.Equal("hallow_bells,music_Hallowshire", Heard);
        WalkTo(Hallow);
        GameHost.Wait(4f);
        Assert.Equal("music_Hallowshire", Heard);
        // Going through the choir zone into HallowTown at +15 drops the choir, and only the base
        // is heard.
        WalkTo(Hallow + new Vector3(13f, 0f, 0f));
        WalkTo(Hallow + new Vector3(15f, 0f, 0f));
        GameHost.Wait(4f);
        Assert.Equal("music_Hallowshire", Heard);
        WalkTo(Hallow);
        WalkTo(Hallow + new Vector3(-10f, 0f, 0f));
        // The broken zone asks for layer 5, which the database lacks, so only a log line results.
        Assert.True(WasLogged("MusicMommy tried to fade in sub-layer # 5"));
        // The combat layer is tried with both blends: added to the base, then playing alone.
        foreach ((MommySubBlendMode blend, string fight) in new[] { (MommySubBlendMode.Add, "hallow_combat,music_Hallowshire"), (MommySubBlendMode.OverrideSync, "hallow_combat") })
        {
            MusicMommy.instance.regionDatabase[(int)DreadMasterRegions.Hallowshire].combatLayer.blendType = blend;
            WalkTo(Hallow + new Vector3(0f, 0f, -12f));
            GameHost.Wait(4f);
            Assert.Equal(fight, Heard);
            WalkTo(Hallow);
            GameHost.Wait(4f);
            Assert.Equal("music_Hallowshire", Heard);
        }
        // Nulling the region entry leaves Hallowshire without music. A fight there must log no
        // exception, and nothing is heard.
        MusicMommy.instance.regionDatabase[(int)DreadMasterRegions.Hallowshire] = null;
        WalkTo(Origin);
        WalkTo(Hallow);
        Logged.Clear();
        WalkTo(Hallow + new Vector3(0f, 0f, -12f));
        WalkTo(Hallow);
        GameHost.Wait(4f);
        Assert.False(WasLogged("Exception"));
        Assert.Equal("", Heard);

        Assert.False(musicBox.cylinder.activeSelf);
        // Using the box saves the fact, shows the cylinder, starts the lullaby within a second and
        // spins the cylinder.
        UseFrom(Hallow, musicBox.gameObject);
        Assert.True(Bool("MusicBoxFound") && musicBox.cylinder.activeSelf);
        Assert.True(GameHost.RunUntil(() => musicBox.music.isPlaying, 1f));
        Quaternion spin = musicBox.cylinder.transform.localRotation;
        GameHost.Wait(0.5f);
        Assert.NotEqual(spin, musicBox.cylinder.transform.localRotation);
        WalkTo(new Vector3(30f, 0f, 22f));
        // Walking away closes the box within 5 seconds.
        Assert.True(GameHost.RunUntil(() => !musicBox.anim.GetBool("OPEN"), 5f));

        GameHost.Wait(2f);
        // The wind ambience plays in the wind zone, the cave ambience inside the cave zone, and
        // the wind again after leaving it.
        Assert.Equal("atmo_Wind", Atmosphere);
        WalkTo(new Vector3(36f, 0f, 30f));
        GameHost.Wait(2.5f);
        Assert.Equal("atmo_Cave", Atmosphere);
        WalkTo(new Vector3(30f, 0f, 22f));
        GameHost.Wait(2.5f);
        Assert.Equal("atmo_Wind", Atmosphere);

        AudioSource[] creaks = windmill.GetComponents<AudioSource>();
        // The animation event has added AudioSources for the creaks; one of them plays a creak at
        // a pitch near 1.
        Assert.True(creaks.Length >= 2);
        Assert.Contains(creaks, a => a.isPlaying && a.pitch >= 0.98f && a.pitch <= 1.02f && a.clip.name.StartsWith("creak"));
    }
}

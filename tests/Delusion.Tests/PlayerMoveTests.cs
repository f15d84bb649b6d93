using System;
using System.IO;
using Delusion.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Delusion.Example.Ui;

// The player's own jobs: moving, looking, aiming and using, death and respawn, teleports, regions.
public class PlayerMoveTests : HostTest
{
    static DelusionPlayerActions Actions => MonoSingleton<DelusionPlayerActions>.Instance;
    static CharacterStats Stats => MonoSingleton<DelusionStats>.Instance.characterStats;
    Vector3 Pos => Host.Player.transform.position;

    // Boot, new game, character creation through its buttons: RUNNING with the player at the game start spawn.
    void Play()
    {
        Assert.True(Host.Boot());
        Assert.True(Host.NewGame());
        CreateCharacter();
    }

    static Transform Box(string name, Vector3 centre, Vector3 size, string tag = null, bool trigger = false)
    {
        GameObject g = Go(name);
        g.transform.position = centre;
        var c = g.AddComponent<BoxCollider>();
        c.size = size;
        c.isTrigger = trigger;
        if (tag != null) g.tag = tag;
        return g.transform;
    }

    static Transform Spot(string name, Vector3 at, float yaw = 0f)
    {
        Transform t = Go(name).transform;
        t.position = at;
        t.rotation = Quaternion.Euler(0f, yaw, 0f);
        return t;
    }

    static DeathRespawnPoint DeathPoint(string name, Vector3 at)
    {
        var d = Spot(name, at).gameObject.AddComponent<DeathRespawnPoint>();
        d.spawnPointName = name;
        d.spawnPointTransform = d.transform;
        return d;
    }

    static T Usable<T>(string name, Vector3 at, string tag) where T : UsableBase
    {
        Transform t = Box(name, at, new Vector3(1f, 1f, 0.2f), tag);
        t.gameObject.AddComponent<QuestObject>();
        return t.gameObject.AddComponent<T>();
    }

    static void Reposition(Transform to)
    {
        MonoSingleton<DelusionManager>.Instance.RepositionPlayer(to);
        GameHost.Step(3);
    }

    // Walk with the move stick until done (or the time runs out), then let go.
    static bool Walk(float x, float y, Func<bool> done, float maxSeconds = 10f)
    {
        GameHost.Move(x, y);
        bool ok = GameHost.RunUntil(done, maxSeconds);
        GameHost.Move(0f, 0f);
        return ok;
    }

    // Walk, sprint (faster, stamina spent), jump and land, crouch (lower and slower), standing up refused under a
    // low ceiling and allowed outside it; gravity off a 50 m tower and the fall damage on landing.
    [Fact]
    public void MovesSprintsJumpsCrouchesAndTakesFallDamage()
    {
        Transform towerTop = null;
        Host.Extend[GameHost.MainScene] = s =>
        {
            Box("LowCeiling", new Vector3(5f, 1.9f, 0f), new Vector3(4f, 1f, 200f));
            Box("Tower", new Vector3(0f, 25f, 100f), new Vector3(10f, 50f, 10f));
            towerTop = Spot("TowerTop", new Vector3(0f, 51f, 97f));
        };
        Play();
        var cc = Host.Player.GetComponent<CharacterController>();

        float z0 = Pos.z;
        Walk(0f, 1f, () => false, 1f);
        float walked = Pos.z - z0;
        Assert.True(walked > 3f, "walked " + walked);
        int stamina = (int)Stats.currentStamina;
        GameHost.Hold("Sprint");
        z0 = Pos.z;
        Walk(0f, 1f, () => false, 1f);
        GameHost.Release("Sprint");
        Assert.True(Pos.z - z0 > walked * 1.3f, "sprinted " + (Pos.z - z0) + " walked " + walked);
        Assert.True(Stats.currentStamina < stamina);

        float top = Pos.y;
        GameHost.Press("Jump");
        GameHost.RunUntil(() => { top = Math.Max(top, Pos.y); return false; }, 1.5f);
        Assert.True(top > 2f, "jump top " + top);
        Assert.True(Math.Abs(Pos.y - 1f) < 0.1f, "landed at " + Pos.y);

        GameHost.Press("Crouch");
        GameHost.Wait(0.6f);
        Assert.True(Actions.isCrouched);
        Assert.Equal(1f, cc.height);
        Assert.True(Host.PlayerCamera.transform.position.y < Pos.y + 0.3f, "camera " + Host.PlayerCamera.transform.position + " player " + Pos);
        z0 = Pos.z;
        Walk(0f, 1f, () => false, 1f);
        Assert.True(Pos.z - z0 < walked, "crouched " + (Pos.z - z0));
        Assert.True(Walk(1f, 0f, () => Pos.x > 5f), "strafed to " + Pos);
        GameHost.Press("Crouch");
        Assert.True(Actions.isCrouched);
        Assert.Equal(1f, cc.height);
        Assert.True(Walk(1f, 0f, () => Pos.x > 8f));
        GameHost.Press("Crouch");
        Assert.False(Actions.isCrouched);
        Assert.Equal(2f, cc.height);

        Reposition(towerTop);
        GameHost.Wait(0.5f);
        Assert.True(Pos.y > 50f);
        int health = (int)Stats.currentHealth;
        Assert.True(Walk(0f, 1f, () => Pos.y < 40f));
        Assert.True(GameHost.RunUntil(() => Host.Player.GetComponent<PlayerMove>().isGrounded && Pos.y < 1.1f, 5f));
        GameHost.Step(2);
        Assert.InRange(health - (int)Stats.currentHealth, 78, 82);
        Assert.Contains(GameHost.Screen(), l => l.Contains("healthText: " + (int)Stats.currentHealth + " / "));
    }

    static float Yaw(Transform t) => Mathf.DeltaAngle(0f, t.eulerAngles.y);
    static float Pitch(Transform t) => Mathf.DeltaAngle(0f, t.localEulerAngles.x);

    // Free look for a fixed number of frames; returns the body's yaw and the camera's pitch change.
    (float yaw, float pitch) LookFor(float x, float y)
    {
        float yaw0 = Yaw(Host.Player.transform), pitch0 = Pitch(Host.PlayerCamera.transform);
        GameHost.Look(x, y);
        GameHost.Step(8);
        GameHost.Look(0f, 0f);
        return (Yaw(Host.Player.transform) - yaw0, Pitch(Host.PlayerCamera.transform) - pitch0);
    }

    // Free look turns the body and tilts the camera by the settings' sensitivity, with invert; a forced look turns
    // to its target whatever the look input says, ends when the target is destroyed, and free look resumes.
    [Fact]
    public void LooksWithSettingsSensitivityAndInvertAndForcedLook()
    {
        Transform target = null;
        Host.Extend[GameHost.MainScene] = s => target = Spot("LookTarget", new Vector3(-10f, 1.7f, 10f));
        Play();
        GameSettings settings = MonoSingleton<DelusionSettings>.Instance.settings;

        (float yaw, float pitch) slow = LookFor(100f, 0f);
        Assert.True(slow.yaw > 5f, "yaw " + slow.yaw);
        settings.lookSensitivity *= 2f;
        (float yaw, float pitch) fast = LookFor(100f, 0f);
        Assert.Equal(slow.yaw * 2f, fast.yaw, 1);
        (float yaw, float pitch) up = LookFor(0f, 50f);
        Assert.True(up.pitch < -5f, "pitch " + up.pitch);
        settings.invertY = true;
        Assert.Equal(-up.pitch, LookFor(0f, 50f).pitch, 1);

        MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(target);
        Assert.Equal(DelusionManager.GameState.FORCED_LOOK, GameHost.State);
        GameHost.Look(100f, 0f);
        GameHost.Wait(3f);
        GameHost.Look(0f, 0f);
        Assert.Equal(-45f, Yaw(Host.Player.transform), 0);
        UnityEngine.Object.Destroy(target.gameObject);
        GameHost.Step(2);
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        Assert.Equal(fast.yaw, LookFor(100f, 0f).yaw, 1);
    }

    // The use icon follows the tag of what the camera looks at (Use, Bed; none for an untagged usable), and
    // Interact reaches the target's PlayerUse: the crystal becomes the save point and saves, the owned bed refuses
    // with its note, and the untagged usable is not used.
    [Fact]
    public void UseIconByTagAndInteractReachesPlayerUse()
    {
        CrystalSavePoint crystal = null;
        FactToggleDebug lever = null;
        Transform atCrystal = null, atBed = null, atLever = null, far = null;
        Host.Extend[GameHost.MainScene] = s =>
        {
            crystal = Usable<CrystalSavePoint>("UseCrystal", new Vector3(0f, 1.7f, 22f), "RayTrig");
            crystal.crystalSaveID = "UseCrystal";
            crystal.spawnPointTransform = crystal.transform;
            Usable<RestableBed>("OwnedBed", new Vector3(10f, 1.7f, 22f), "RayTrigBed").bedRestType = RestableBed.BedRestType.ownedBed;
            lever = Usable<FactToggleDebug>("UntaggedLever", new Vector3(-10f, 1.7f, 22f), null);
            lever.factToToggle = "LeverPulled";
            atCrystal = Spot("AtCrystal", new Vector3(0f, 1f, 20f));
            atBed = Spot("AtBed", new Vector3(10f, 1f, 20f));
            atLever = Spot("AtLever", new Vector3(-10f, 1f, 20f));
            far = Spot("FarFromCrystal", new Vector3(0f, 1f, 15f));
        };
        Play();
        UseIconDisplay icon = UnityEngine.Object.FindObjectOfType<UseIconDisplay>();
        string path = Path.Combine(DataPath, "DreadDelusionSaveSlot1.hell");
        Assert.False(File.Exists(path));

        Reposition(far);
        Assert.False(icon.useIcon.activeSelf);
        Reposition(atCrystal);
        Assert.True(icon.useIcon.activeSelf);
        Assert.Equal("useUse", icon.useIconIMG.sprite.name);
        Assert.Contains(GameHost.Screen(), l => l.EndsWith("UseIcon/Key: E"));
        GameHost.Press("Interact");
        Assert.True(crystal.pointActive);
        Assert.Equal("UseCrystal", Stats.lastSavePoint);
        Assert.True(File.Exists(path));

        Reposition(atBed);
        Assert.Equal("useBed", icon.useIconIMG.sprite.name);
        GameHost.Press("Interact");
        GameHost.Wait(0.5f);
        Assert.Contains(GameHost.Screen(), l => l.EndsWith(": This bed belongs to someone else."));

        Reposition(atLever);
        Assert.False(icon.useIcon.activeSelf);
        GameHost.Press("Interact");
        Assert.False(MonoSingleton<DelusionSave>.Instance.Facts.GetFact("LeverPulled", out bool pulled));
    }

    // A fall from the 80 m tower: health to zero, the death fade, then the respawn; returns the health after it.
    int DieFromTower(Transform towerTop)
    {
        Reposition(towerTop);
        GameHost.Wait(0.3f);
        Assert.True(Walk(0f, 1f, () => Pos.y < 60f));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.PLAYER_DISABLED, 6f));
        Assert.Equal(1, (int)Stats.currentHealth);
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 6f));
        GameHost.Step(3);
        return (int)Stats.currentHealth;
    }

    static void AssertAt(Transform point, Vector3 at) => Assert.True((at - point.position).magnitude < 0.1f, point.name + " " + point.position + " player " + at);

    // Health to zero from a fall, the death sequence, and the respawn: the tutorial point in the first cell; later,
    // with no active death point, the default one; then the nearest active point (a nearer inactive one is passed over).
    [Fact]
    public void DiesAndRespawnsAtTheNearestActiveDeathPoint()
    {
        Transform towerTop = null;
        DeathRespawnPoint a = null, b = null;
        Host.Extend[GameHost.MainScene] = s =>
        {
            Box("Tower", new Vector3(0f, 40f, 65f), new Vector3(10f, 80f, 10f));
            towerTop = Spot("TowerTop", new Vector3(0f, 81f, 62f));
            Host.SpawnPoints.tutorialRespawnOne.transform.position = new Vector3(-15f, 1f, 0f);
            a = DeathPoint("DeathPointA", new Vector3(10f, 1f, 0f));
            b = DeathPoint("DeathPointB", new Vector3(-25f, 1f, 0f));
            Host.SpawnPoints.deathRespawnPoints.AddRange(new[] { a, b, DeathPoint("DeathPointNearTower", new Vector3(8f, 1f, 75f)) });
            foreach (DeathRespawnPoint point in new[] { a, b })
            {
                Transform zone = Box("Zone" + point.name, new Vector3(0f, 1f, -4f), new Vector3(10f, 3f, 2f), null, true);
                zone.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                zone.gameObject.AddComponent<QuestObject>();
                zone.gameObject.AddComponent<TriggerOnPlayerEnter>().deathRespawnPoint = point;
            }
        };
        Play();
        int max = (int)Stats.maxHealth.GetValue();

        Assert.Equal((int)(max * 0.4), DieFromTower(towerTop));
        AssertAt(Host.SpawnPoints.tutorialRespawnOne.transform, Pos);
        Assert.True(Host.Player.transform.Find("PlayerDamage").gameObject.activeSelf);

        MonoSingleton<DelusionStats>.Instance.ChangeCharWorldState(CharWorldState.CharQuests);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("SpokenToChainedGod", true);
        DieFromTower(towerTop);
        AssertAt(Host.SpawnPoints.defaultDeathSpawn.transform, Pos);

        Assert.True(Walk(0f, -1f, () => Pos.z < -6f));
        Assert.True(a.PointActive() && b.PointActive());
        DieFromTower(towerTop);
        AssertAt(a.transform, Pos);
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("totalPlayerDeaths", out int deaths);
        Assert.Equal(3, deaths);
    }

    // A crystal used by Interact becomes the home the home spell returns to (before any, the default crystal); a
    // portal teleport lands on the portal of that type, which activates it; a teleport repositions and resets the look.
    [Fact]
    public void ReturnsToTheUsedCrystalAndTeleportsThroughPortalAndReposition()
    {
        CrystalSavePoint crystal = null;
        TransitAcademyPortal portal = null;
        Transform gate = null;
        Host.Extend[GameHost.MainScene] = s =>
        {
            crystal = Usable<CrystalSavePoint>("HomeCrystal", new Vector3(0f, 1.7f, 2f), "RayTrig");
            crystal.crystalSaveID = "HomeCrystal";
            crystal.spawnPointTransform = Spot("HomeCrystalSpawn", new Vector3(3f, 1f, -3f));
            Host.SpawnPoints.crystalPoints.Add(crystal);
            portal = Box("HallowPortal", new Vector3(30f, 1f, 0f), new Vector3(2f, 3f, 2f), null, true).gameObject.AddComponent<TransitAcademyPortal>();
            portal.academyPortalType = AcademyPortalType.HallowPortal;
            portal.spawnPointTransform = portal.transform;
            Host.SpawnPoints.academyPortals.Add(portal);
            gate = Spot("TeleportGate", new Vector3(0f, 1f, -30f), 180f);
        };
        Play();

        Walk(0f, -1f, () => false, 1f);
        Actions.PlayerMagicRespawn(false);
        Assert.True(GameHost.RunUntil(() => (Pos - Host.SpawnPoints.defaultCrystal.transform.position).magnitude < 0.1f, 3f));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 5f));
        GameHost.Press("Interact");
        Assert.True(crystal.pointActive);
        Walk(0f, -1f, () => false, 1f);
        Actions.PlayerMagicRespawn(false);
        Assert.True(GameHost.RunUntil(() => (Pos - crystal.spawnPointTransform.position).magnitude < 0.1f, 3f), "at " + Pos);

        Actions.AcademyPortalTeleport(AcademyPortalType.HallowPortal);
        GameHost.Step(3);
        AssertAt(portal.transform, Pos);
        Assert.True(MonoSingleton<DelusionSave>.Instance.Facts.GetFact("HallowPortal_IsActive", out bool active) && active);

        LookFor(0f, 50f);
        Actions.PlayerTransitTeleport(gate);
        GameHost.Step(3);
        AssertAt(gate, Pos);
        Assert.Equal(180f, Math.Abs(Yaw(Host.Player.transform)), 1);
        Assert.Equal(0f, Pitch(Host.PlayerCamera.transform), 1);
    }

    static RegionTrigger Region(string name, Vector3 centre, Vector3 size, DeathRespawnPoint point)
    {
        var r = Box(name, centre, size, null, true).gameObject.AddComponent<RegionTrigger>();
        r.deathSpawnPoints = new[] { point };
        return r;
    }

    // The player's region detector in a master region trigger registers the region (held back while loading is
    // not allowed), its scene streams in by name and out again on leaving; the death points of the region the player
    // is in come on once it is grounded there, on a first visit too: the master region's, then inside a sub-region
    // (which fires the sub-region event: its props shown) the sub-region's, off again on leaving it.
    [Fact]
    public void RegionsRegisterStreamScenesFireSubRegionEventsAndDeathPoints()
    {
        SceneManager.RegisterBuilder("Hallowshire", s => Go("HallowshireContent"));
        DeathRespawnPoint hallowDeath = null, townDeath = null;
        GameObject townProp = null;
        Host.Extend[GameHost.MainScene] = s =>
        {
            hallowDeath = DeathPoint("HallowDeath", new Vector3(5f, 1f, 30f));
            Host.SpawnPoints.deathRespawnPoints.Add(hallowDeath);
            Region("Hallowshire", new Vector3(0f, 5f, 40f), new Vector3(40f, 12f, 40f), hallowDeath).thisMasterRegion = DreadMasterRegions.Hallowshire;
            RegionTrigger town = Region("HallowTown", new Vector3(0f, 5f, 40f), new Vector3(10f, 12f, 6f), townDeath = DeathPoint("TownDeath", new Vector3(0f, 1f, 40f)));
            town.thisRegionType = RegionTrigger.RegionType.SubRegion;
            town.thisSubRegion = DreadSubRegions.HallowTown;
            var props = Go("TownProps").AddComponent<DisablePropControl>();
            props.thisMasterRegion = DreadMasterRegions.Hallowshire;
            props.thisSubRegion = DreadSubRegions.HallowTown;
            props.props = new[] { townProp = Go("TownProp", props.transform) };
            props.antiprops = new GameObject[0];
            props.extraSubRegions = new DreadSubRegions[0];
        };
        Play();
        DelusionRegions regions = MonoSingleton<DelusionRegions>.Instance;
        Assert.False(townProp.activeSelf);

        MonoSingleton<RegionSceneManager>.Instance.DisallowLoadingExcept(DreadMasterRegions.Endless);
        Assert.True(Walk(0f, 1f, () => Pos.z > 25f));
        GameHost.Wait(0.3f);
        Assert.Equal(DreadMasterRegions.None, regions.currentMasterRegion);
        MonoSingleton<RegionSceneManager>.Instance.AllowLoadingRegions(true);
        Assert.True(GameHost.RunUntil(() => regions.currentMasterRegion == DreadMasterRegions.Hallowshire, 1f));
        Assert.True(MonoSingleton<DelusionSave>.Instance.Facts.GetFact("LastSavedMasterRegion", out int saved));
        Assert.Equal((int)DreadMasterRegions.Hallowshire, saved);
        Assert.True(GameHost.RunUntil(() => SceneManager.GetSceneByName("Hallowshire").isLoaded, 2f));
        Assert.NotNull(GameObject.Find("HallowshireContent"));
        Assert.True(GameHost.RunUntil(() => hallowDeath.PointActive(), 1f));

        Assert.True(Walk(0f, 1f, () => regions.currentSubRegion == DreadSubRegions.HallowTown));
        Assert.True(townProp.activeSelf);
        Assert.True(GameHost.RunUntil(() => townDeath.PointActive(), 1f));
        Assert.True(Walk(0f, -1f, () => regions.currentSubRegion == DreadSubRegions.None));
        Assert.False(townProp.activeSelf);
        Assert.False(townDeath.PointActive());
        Assert.True(hallowDeath.PointActive());

        Assert.True(Walk(0f, -1f, () => regions.currentMasterRegion == DreadMasterRegions.None));
        Assert.False(hallowDeath.PointActive());
        Assert.True(GameHost.RunUntil(() => !SceneManager.GetSceneByName("Hallowshire").isLoaded, 2f));
        Assert.Null(GameObject.Find("HallowshireContent"));
    }
}

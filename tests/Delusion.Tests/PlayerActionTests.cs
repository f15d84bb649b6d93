using System;
using System.Collections.Generic;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using Xunit;
using static Delusion.Example.Ui;

public class PlayerActionTests : HostTest
{
    static DelusionPlayerActions Actions => MonoSingleton<DelusionPlayerActions>.Instance;
    static DelusionStats StatsMgr => MonoSingleton<DelusionStats>.Instance;
    static CharacterStats Stats => StatsMgr.characterStats;
    PlayerAnimations Anims => Host.Player.GetComponent<PlayerAnimations>();

    // New game through character creation to RUNNING, with the scene content `rig` adds to the main play scene.
    void Play(Action<GameHost> rig = null, string story = "123")
    {
        if (rig != null) Host.Extend[GameHost.MainScene] = s => rig(Host);
        Assert.True(Host.Boot());
        Assert.True(Host.NewGame());
        CreateCharacter(story);
    }

    static ItemInstance Give(string id, int amount = 1, ItemRarity rarity = ItemRarity.Common, EquippedSlot slot = EquippedSlot.None)
    {
        var inv = MonoSingleton<DelusionInventory>.Instance;
        inv.StoreItem(inv.CreateItem(id, rarity, amount), ItemPopupMode.NoNote);
        ItemInstance inst = inv.GetItemFromInventory(id, rarity);
        if (slot != EquippedSlot.None) MonoSingleton<DelusionEquipment>.Instance.EquipItem(inst, slot);
        return inst;
    }

    static T Behaviour<T>(Action<T> set) where T : StateMachineBehaviour
    {
        var b = ScriptableObject.CreateInstance<T>();
        set(b);
        return b;
    }

    // A hand-held item (potion root, compass…): an Animator going from "idle" to `state` on the "use" trigger.
    static GameObject HandItem(string name, Transform parent, string state, float length, StateMachineBehaviour b, bool loop = false)
    {
        GameObject g = Go(name, parent, false);
        var c = new RuntimeAnimatorController();
        c.AddState("idle", 1f, loop: true);
        c.AddState(state, length, loop).AddBehaviour(b);
        c.AddTransition(null, state).Trigger("use");
        if (!loop) c.AddTransition(state, "idle").ExitTime(1f);
        g.AddComponent<Animator>().runtimeAnimatorController = c;
        return g;
    }

    static void PotionRig(GameHost host)
    {
        var anims = host.Player.GetComponent<PlayerAnimations>();
        anims.rootPotionObj = HandItem("Potion", host.PlayerCamera.transform.Find("Hands"), "drink", 2.5f,
            Behaviour<ItemAnimationComplete>(b => b.animationType = ItemAnimationType.item));
    }

    static bool Buff(string name) => MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent(name);
    static int Fact(string key) => MonoSingleton<DelusionSave>.Instance.Facts.GetFact(key, out int v) ? v : 0;
    static bool FactSet(string key) => MonoSingleton<DelusionSave>.Instance.Facts.GetFact(key, out bool v) && v;
    static bool Idle() => GameHost.RunUntil(() => Actions.playerState == DelusionPlayerActions.PlayerState.Idle, 5f);
    // A refusal note is dropped while another note shows: wait for the screen to clear.
    static bool NoNote() => GameHost.RunUntil(() => !MonoSingleton<DelusionNote>.Instance.noteIsDisplaying, 30f);
    static bool Noted(string text) => GameHost.RunUntil(() => GameHost.Screen().Any(l => l.Contains(text)), 10f);

    // Each consumable family drunk from the quick slot (Item action) with its effect; the spent stack then refuses
    // with its note; a potion used from the inventory (UseItemFromInv, what the journal's use calls) takes one of two.
    [Fact]
    public void DrinksEachConsumableFromQuickSlotAndInventory()
    {
        Play(PotionRig);
        float hp = 0, mana = 0;
        var uses = new (string id, Action before, Func<bool> after)[]
        {
            ("potionHealth", () => StatsMgr.ChangeHealth(-60, false), () => Stats.currentHealth >= hp + 50),
            ("potionMana", () => StatsMgr.ChangeMana(-60), () => Stats.currentMana >= mana + 40),
            ("potionStamina", () => StatsMgr.ChangeStaminaThreshold(-30), () => Stats.staminaThreshold > 100),
            ("potionTruth", null, () => Buff("Reveal Truth") && FactSet("UsedTruth")),
            ("potionPoison", null, () => Buff("Poisoned Weapons")),
            ("potionLuck", null, () => Buff("Luck")),
            ("potionRegen", null, () => Buff("RegenBuff")),
            ("potionDef", null, () => Buff("DefenceBuff")),
            ("potionCast", null, () => Buff("CastBuff")),
            ("potionElixir", () => { StatsMgr.ChangeHealth(-50, false); StatsMgr.ChangeMana(-50); },
                () => Stats.currentHealth >= hp + 50 && Stats.currentMana >= mana + 50),
            ("wine", null, () => Buff("Drunk")),
            ("beer", null, () => Fact("beersDrunk") == 1),
            ("cwkTea", null, () => Buff("CHARM") && Fact("teasDrunk") == 1),
            ("scryshroomTea", null, () => Buff("LORE") && Fact("teasDrunk") == 2),
        };
        foreach (var (id, before, after) in uses)
        {
            ItemInstance item = Give(id, 1, ItemRarity.Poor, EquippedSlot.Useable1);
            before?.Invoke();
            (hp, mana) = (Stats.currentHealth, Stats.currentMana);
            GameHost.Press("Item");
            Assert.Equal(DelusionPlayerActions.PlayerState.UsingItem, Actions.playerState);
            Assert.True(Idle(), id);
            Assert.True(after(), id);
            Assert.Equal(0, item.amount);
        }
        Assert.True(NoNote());
        GameHost.Press("Item");
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, Actions.playerState);
        Assert.True(Noted("You have none left."));

        ItemInstance potion = Give("potionMana", 2, ItemRarity.Poor);
        StatsMgr.ChangeMana(-60);
        mana = Stats.currentMana;
        Assert.True(Actions.UseItemFromInv(potion));
        Assert.True(Idle());
        Assert.True(Stats.currentMana >= mana + 40);
        Assert.Equal(1, potion.amount);
    }

    static DelusionPlayerSpell Spell => MonoSingleton<DelusionPlayerSpell>.Instance;
    static int Casting => Stats.casting.GetValue();

    // An object in front of the camera (a muzzle, a pool's launch point).
    static Transform Ahead(GameHost host, string name, float distance)
    {
        Transform t = Go(name, host.PlayerCamera.transform).transform;
        t.localPosition = new Vector3(0f, 0f, distance);
        return t;
    }

    static ExplosionAnimComplete Exploded(ExplosionAnimComplete.ExplosionType type) => Behaviour<ExplosionAnimComplete>(b =>
    {
        b.explosionType = type;
        b.animStateType = ExplosionAnimComplete.OnAnimationStateType.OnStateExit;
    });

    // An explosion graphic whose "spell_explosions" state reports its end.
    static Animator ExplosionAnim(GameObject g, ExplosionAnimComplete.ExplosionType type)
    {
        var c = new RuntimeAnimatorController();
        c.AddState("none", 1f, loop: true);
        c.AddState("spell_explosions", 0.5f).AddBehaviour(Exploded(type));
        c.AddTransition("spell_explosions", "none").ExitTime(1f);
        var a = g.AddComponent<Animator>();
        a.runtimeAnimatorController = c;
        return a;
    }

    static WeaponCollider Blast(string name, Transform parent, float radius, WeaponColliderBase.WeaponOwner owner)
    {
        GameObject g = Go(name, parent, false);
        var sphere = g.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = radius;
        var w = g.AddComponent<WeaponCollider>();
        w.weaponOwner = owner;
        return w;
    }

    // A pool of two magic missiles (body, hit collider, explosion) launched from in front of the camera.
    static MissilePool Missiles(GameHost host, string name)
    {
        var pool = Go(name + "Pool", host.PlayerCamera.transform).AddComponent<MissilePool>();
        pool.defaultPosition = Ahead(host, name + "Muzzle", 0.6f);
        pool.missilePool = new MagicMissile[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject g = Go(name + i, pool.transform);
            g.AddComponent<Rigidbody>().useGravity = false;
            var m = g.AddComponent<MagicMissile>();
            m.thisRigidBody = g.GetComponent<Rigidbody>();
            GameObject hit = Go("Hit", g.transform);
            hit.AddComponent<SphereCollider>().isTrigger = true;
            m.missileCollider = hit.AddComponent<ArrowCollider>();
            m.missileCollider.neverDisables = true;
            m.explosionCollider = Blast("Blast", g.transform, 1.5f, WeaponColliderBase.WeaponOwner.Player);
            m.missileGfx = Go("Gfx", g.transform);
            m.explosionGfx = Go("ExplosionGfx", g.transform, false);
            m.explosionAnim = ExplosionAnim(m.explosionGfx, ExplosionAnimComplete.ExplosionType.MagicMissile);
            m.missileSFX = g.AddComponent<AudioSource>();
            m.missileSFX.clip = Clip("missileLoop", 1f);
            m.exposionSFX = Clip("missileBoom", 0.5f);
            pool.missilePool[i] = m;
        }
        return pool;
    }

    // The spellbook's states: opened and held while casting, the cast, and the closing that tells the spell it is
    // done (ItemAnimationNearEnd, spell).
    static RuntimeAnimatorController SpellBook()
    {
        var c = GameHost.Controller("closed");
        c.AddState("open", 0.3f);
        c.AddState("casting", 1f, loop: true);
        c.AddState("cast", 0.4f);
        c.AddState("close", 0.4f).AddBehaviour(Behaviour<ItemAnimationNearEnd>(b => b.animationType = ItemAnimationType.spell));
        c.AddTransition(null, "cast").Trigger("cast");
        c.AddTransition("open", "casting").ExitTime(1f);
        c.AddTransition("open", "close").If("casting", false);
        c.AddTransition("casting", "close").If("casting", false);
        c.AddTransition("cast", "close").ExitTime(1f);
        c.AddTransition("close", "closed").ExitTime(1f);
        return c;
    }

    static void SpellRig(GameHost host)
    {
        var anims = host.Player.GetComponent<PlayerAnimations>();
        host.SpellBookAnimator.runtimeAnimatorController = SpellBook();
        anims.lightningPool = Missiles(host, "Lightning");
        anims.fireballPool = Missiles(host, "Fireball");
        var slow = Go("SlowPool", host.PlayerCamera.transform).AddComponent<ExplosionPool>();
        slow.defaultPosition = Ahead(host, "SlowPoint", 0f);
        GameObject e = Go("SlowExplosion", slow.transform);
        var explosion = e.AddComponent<Explosion>();
        explosion.explosionCollider = Blast("Blast", e.transform, 6f, WeaponColliderBase.WeaponOwner.Explosion);
        explosion.explosionAnim = ExplosionAnim(e, ExplosionAnimComplete.ExplosionType.Explosion);
        slow.explosionPool = new[] { explosion };
        anims.slowExplosionPool = slow;
    }

    // A passive goblin that stays where it stands (no walking speed).
    static EnemyRig Goblin(string name, Vector3 at) => new EnemyRig(name, at, setup: r =>
    {
        r.C.hostileType = EnemyController.HostileType.Passive;
        r.Enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 0f;
    });

    static void EquipSpell(string id) => Give(id, 1, ItemRarity.Poor, EquippedSlot.Spell1);

    // Holds the Spell action until the spell fires (or is refused), then lets go.
    static bool Cast(float maxSeconds = 4f)
    {
        GameHost.Hold("Spell");
        bool fired = GameHost.RunUntil(() => Spell.currentSpellState == DelusionPlayerSpell.SpellState.Firing, maxSeconds);
        GameHost.Release("Spell");
        return fired && Idle();
    }

    // Missiles (lightning, fireball with its burn) and the slow burst charged and cast at a goblin ahead, mana
    // spent. The slow is 0.7 - casting/30: the brawler backstory ("111", casting 5) gets 0.53 (the integer division
    // gave 0.7, clamped 0.6). With too little mana the cast is refused with its note.
    [Fact]
    public void CastsMissilesAndSlowAtAnEnemy()
    {
        EnemyRig goblin = null;
        Play(h => { SpellRig(h); goblin = Goblin("Goblin", new Vector3(0f, 0f, 4f)); }, "111");
        int full = goblin.Stats.currentHealth;

        EquipSpell("spellMissile");
        float mana = Stats.currentMana;
        Assert.True(Cast());
        Assert.True(GameHost.RunUntil(() => goblin.Stats.currentHealth < full, 2f));
        Assert.Equal(mana - 15, Stats.currentMana);

        int hp = goblin.Stats.currentHealth;
        EquipSpell("spellBurn");
        Assert.True(Cast());
        Assert.True(GameHost.RunUntil(() => goblin.Stats.currentHealth < hp, 2f));
        Assert.True(goblin.Stats.isBurned > 0);

        EquipSpell("spellSlow");
        Assert.True(Cast());
        Assert.True(GameHost.RunUntil(() => goblin.Stats.isSlowed > 0, 2f));
        Assert.Equal(Mathf.Clamp(0.7f - Casting / 30f, 0.3f, 0.6f), goblin.Stats.speedMultiplier, 3);

        StatsMgr.ChangeMana(-(int)Stats.currentMana);
        Assert.True(NoNote());
        GameHost.Hold("Spell");
        Assert.Equal(DelusionPlayerSpell.SpellState.None, Spell.currentSpellState);
        GameHost.Release("Spell");
        Assert.True(Noted("You do not have enough mana."));
    }

    // Speed, regeneration and fade buffs with their effects, mana spent; the time spell opens the rest panel and
    // time passes to the rest chosen.
    [Fact]
    public void CastsSelfSpellsAndPassesTime()
    {
        Play(SpellRig);
        PlayerAnimations anims = Anims;
        float mana = Stats.currentMana;
        EquipSpell("spellSpeed");
        Assert.True(Cast());
        Assert.True(Buff("Speed Spell"));
        Assert.Equal(mana - 15, Stats.currentMana);
        EquipSpell("spellHeal");
        Assert.True(Cast());
        Assert.True(Buff("RegenHeal") && anims.spellSpiral.activeSelf);
        EquipSpell("spellFade");
        Assert.True(Cast());
        Assert.True(Buff("Fade Spell") && anims.spellVignette.activeSelf);

        Assert.Equal(0f, MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds);
        EquipSpell("spellTime");
        GameHost.Hold("Spell");
        Assert.True(GameHost.RunUntil(() => MonoSingleton<DelusionGUI>.Instance.gamePanelState == DelusionGUI.GamePanelState.activeRest, 4f));
        GameHost.Release("Spell");
        Assert.True(GameHost.Click("RestNight"));
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.RUNNING, 10f));
        Assert.True(Idle());
        Assert.Equal(6 * 120f, MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds);
    }

    GameObject transit;

    void TravelRig(GameHost host)
    {
        SpellRig(host);
        GameObject zone = Go("NoTeleportZone");
        var box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 4f, 4f);
        zone.AddComponent<TriggerNoTeleport>();
        var home = Go("HomeCrystal").AddComponent<CrystalSavePoint>();
        home.gameObject.AddComponent<QuestObject>();
        home.crystalSaveID = "HomeCrystal";
        home.transform.position = new Vector3(20f, 1f, 20f);
        home.spawnPointTransform = home.transform;
        host.SpawnPoints.crystalPoints.Add(home);
        transit = Go("TransitCrystal", null, false);
        transit.tag = "RayTrigTeleport";
        transit.transform.position = new Vector3(0f, 1.7f, 14f);
        transit.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        transit.AddComponent<TransitCrystalPoint>().spawnPointTransform = Go("TransitLanding", transit.transform).transform;
        transit.GetComponent<TransitCrystalPoint>().spawnPointTransform.localPosition = new Vector3(0f, -0.7f, -2f);
    }

    // The airship return is refused inside a no-teleport zone; the teleport spell (equipping it turns on aiming at
    // a transit crystal) is refused with nothing aimed at, then carries the player to the crystal in view; the home
    // spell then brings the player back to the save crystal last used.
    [Fact]
    public void CastsTravelSpells()
    {
        Play(TravelRig);
        Vector3 start = Host.Player.transform.position;
        EquipSpell("spellAirship");
        Assert.True(Cast());
        Assert.True(Noted("You cannot cast that now."));
        GameHost.Wait(1.5f);
        Assert.Equal(start, Host.Player.transform.position);

        EquipSpell("spellTeleport");
        Assert.True(Spell.teleportEquipped);
        Assert.True(NoNote());
        GameHost.Hold("Spell");
        GameHost.Release("Spell");
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, Actions.playerState);
        Assert.True(Noted("You cannot teleport there."));
        transit.SetActive(true);
        GameHost.Step(2);
        Assert.True(Spell.canTeleport);
        Assert.True(Cast());
        Assert.True((Host.Player.transform.position - new Vector3(0f, 1f, 12f)).magnitude < 0.5f);

        StatsMgr.ChangeSavePoint("HomeCrystal"); // as the crystal's use records it
        EquipSpell("spellHome");
        Assert.True(Cast());
        Assert.True(GameHost.RunUntil(() => (Host.Player.transform.position - new Vector3(20f, 1f, 20f)).magnitude < 0.5f, 3f));
    }

    // The summons the spell manager knows (skeleton and archer allies, prefabs as a spawner with its enemy), set in
    // the boot scene before the manager starts; the summoning effect in the play scene.
    void SummonRig()
    {
        Host.Extend[GameHost.BootScene] = s =>
        {
            DelusionPlayerSpell spell = Host.Managers.Select(g => g.GetComponent<DelusionPlayerSpell>()).First(c => c != null);
            GameObject prefabs = EngineLoop.NewPrefab("Summons");
            DelusionPlayerSpell.SummonReferences Ref(DelusionPlayerSpell.SummonType type) => new DelusionPlayerSpell.SummonReferences
            {
                type = type, namePoolSize = 1, namePoolPrefix = "SUMMON_" + type,
                summonPrefab = new EnemyRig(type.ToString(), Vector3.zero, setup: r =>
                {
                    r.C.myFaction = Factions.Player;
                    r.Enemy.AddComponent<SummonMonitor>();
                    r.Enemy.SetActive(false);
                }, parent: prefabs.transform).Spawner,
            };
            spell.summonReferences = new[] { Ref(DelusionPlayerSpell.SummonType.Skeleton), Ref(DelusionPlayerSpell.SummonType.Archer) };
        };
    }

    // A skeleton ally summoned ahead; a second summon past the limit is refused with its note and costs nothing;
    // dispel ends the ally and the buffs and gives back 40 mana for it.
    [Fact]
    public void SummonsAnAllyAndDispels()
    {
        SummonRig();
        Play(h => { SpellRig(h); MonoSingleton<DelusionPlayerSpell>.Instance.summonEffect = Add<SpellEffect>("SummonEffect"); });
        EquipSpell("spellSummon");
        float mana = Stats.currentMana;
        Assert.True(Cast());
        Assert.Equal(mana - 30, Stats.currentMana);
        GameHost.Wait(1f);
        EnemySpawner ally = UnityEngine.Object.FindObjectsOfType<EnemySpawner>().Single();
        Assert.True(ally.enemyObject.activeInHierarchy);
        Assert.True(FactSet("NoRoomInHell"));

        EquipSpell("spellSummonRanged");
        Assert.True(NoNote());
        mana = Stats.currentMana;
        Assert.True(Cast());
        Assert.True(Noted("You cannot summon any more allies."));
        Assert.Equal(mana, Stats.currentMana);

        EquipSpell("spellSpeed");
        Assert.True(Cast());
        EquipSpell("spellDispel");
        mana = Stats.currentMana;
        Assert.True(Cast());
        Assert.False(Buff("Speed Spell"));
        Assert.Equal(mana - 15 + 40, Stats.currentMana);
        Assert.True(GameHost.RunUntil(() => !ally.enemyObject.activeInHierarchy, 5f));
    }

    // Hand-held equipment: "use" brings it out (its state tells the player it is out), "away" puts it back.
    static GameObject Equipment(string name, Transform parent)
    {
        GameObject g = HandItem(name, parent, "out", 0.5f,
            Behaviour<ItemAnimationComplete>(b => b.animationType = ItemAnimationType.equipmentOut), loop: true);
        var c = g.GetComponent<Animator>().runtimeAnimatorController;
        c.AddState("away", 0.5f);
        c.AddTransition(null, "away").Trigger("away");
        c.AddTransition("away", "idle").ExitTime(1f);
        return g;
    }

    static void EquipmentRig(GameHost host)
    {
        var anims = host.Player.GetComponent<PlayerAnimations>();
        Transform hands = host.PlayerCamera.transform.Find("Hands");
        anims.compass = Equipment("Compass", hands);
        anims.scope = Equipment("Scope", hands);
        anims.map = Equipment("Map", hands);
        GameObject landmark = Go("Landmark");
        var box = landmark.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(10f, 4f, 10f);
        var mark = landmark.AddComponent<RegionMapLandmark>();
        mark.mapLandmarkTag = "TestLandmark";
        mark.isLandmark = true;
    }

    static bool Out() => GameHost.RunUntil(() => Actions.playerState == DelusionPlayerActions.PlayerState.UsingEquipment, 2f);

    // The compass and the scope come out from the quick slot (the scope zooms the view four times and shows its
    // screen) and go away on the next item or attack press; the map charts the landmark the player stands at (its
    // sketch item's panel closed with UI Cancel), and a second try there is refused with its note.
    [Fact]
    public void UsesCompassScopeAndMap()
    {
        Play(EquipmentRig);
        Give("compass", 1, ItemRarity.Poor, EquippedSlot.Useable1);
        GameHost.Press("Item");
        Assert.True(Out());
        Assert.True(Anims.compass.activeSelf);
        Assert.True(FactSet("UsedCompass"));
        GameHost.Press("Item");
        Assert.True(Idle());
        Assert.False(Anims.compass.activeSelf);

        Camera cam = Host.PlayerCamera.GetComponent<Camera>();
        float fov = cam.fieldOfView;
        Give("scope", 1, ItemRarity.Poor, EquippedSlot.Useable1);
        GameHost.Press("Item");
        Assert.True(Out());
        Assert.Equal(fov / 4f, cam.fieldOfView, 2);
        Assert.True(MonoSingleton<DelusionGUI>.Instance.scopeScreen.activeSelf);
        Assert.True(FactSet("UsedScope"));
        GameHost.Press("Attack");
        Assert.True(Idle());
        Assert.Equal(fov, cam.fieldOfView, 2);
        Assert.False(MonoSingleton<DelusionGUI>.Instance.scopeScreen.activeSelf);

        Assert.True(MonoSingleton<DelusionRegions>.Instance.playerNearMapLandmark);
        Give("map", 1, ItemRarity.Poor, EquippedSlot.Useable1);
        Assert.True(NoNote());
        GameHost.Press("Item");
        Assert.True(Out());
        Assert.True(Noted("Your map has been updated."));
        Assert.True(MonoSingleton<DelusionStats>.Instance.CheckMapList("TestLandmark"));
        Assert.NotNull(MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("mapLandmark"));
        Assert.Equal(DelusionManager.GameState.CHARPANELS, GameHost.State);
        GameHost.Press("UI/Cancel");
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        GameHost.Press("Item");
        Assert.True(Idle());
        Assert.True(NoNote());
        GameHost.Press("Item");
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, Actions.playerState);
        Assert.True(Noted("There is nothing new to chart here."));
    }

    // A lore seal as a level holds it: LoreStats and LoreTrigger (with its quest hook) on a collider tagged for the
    // use ray, its own animator showing it unsealed.
    static LoreTrigger Seal(string name, Vector3 at)
    {
        GameObject g = Go(name, null, false);
        g.tag = "RayTrigLore";
        g.transform.position = at;
        g.AddComponent<BoxCollider>();
        g.AddComponent<QuestObject>();
        g.AddComponent<LoreStats>().skillDifficulty = SkillDifficulty.veryEasy;
        var seal = g.AddComponent<LoreTrigger>();
        seal.anim = g.AddComponent<Animator>();
        g.SetActive(true);
        return seal;
    }

    LoreTrigger[] seals;
    DoorsUltimate door;

    void LoreRig(GameHost host)
    {
        seals = new[] { Seal("SealA", new Vector3(0f, 1.7f, 2f)), Seal("SealB", new Vector3(10f, 1.7f, 2f)) };
        GameObject g = Go("LoreDoor", null, false);
        g.transform.position = new Vector3(5f, 1f, 8f);
        g.AddComponent<SFXPool>();
        door = g.AddComponent<DoorsUltimate>();
        door.unlockableByLore = true;
        door.loreOpensItself = false;
        door.loreTriggers = seals;
        g.SetActive(true);
    }

    // Using a lore seal (Interact at it) charges a short lore cast, takes its mana and unseals it; with too
    // little mana the next seal is refused with its note; once every seal of the door is open the door unlocks.
    [Fact]
    public void UnsealsLoreAndUnlocksItsDoor()
    {
        Play(LoreRig);
        float mana = Stats.currentMana;
        GameHost.Press("Interact");
        Assert.Equal(DelusionPlayerActions.PlayerState.CastingSpell, Actions.playerState);
        Assert.True(Idle());
        Assert.False(seals[0].loreStats.isSealed);
        Assert.True(seals[0].anim.GetBool("active"));
        Assert.Equal(mana - 10, Stats.currentMana);
        Assert.Equal(DoorState.locked, door.GetSt8());

        Transform spot = Go("BeforeSealB").transform;
        spot.position = new Vector3(10f, 1f, 0f);
        MonoSingleton<DelusionManager>.Instance.RepositionPlayer(spot);
        GameHost.Step(3);
        StatsMgr.ChangeMana(-(int)Stats.currentMana);
        Assert.True(NoNote());
        GameHost.Press("Interact");
        Assert.True(Noted("You do not have enough mana."));
        Assert.True(seals[1].loreStats.isSealed);

        StatsMgr.ChangeMana(30);
        GameHost.Press("Interact");
        Assert.True(Idle());
        Assert.False(seals[1].loreStats.isSealed);
        Assert.Equal(DoorState.unlocked, door.GetSt8());
        Assert.True(Noted("You understand the marks."));
    }

    static DelusionPlayerWeapons Weapons => MonoSingleton<DelusionPlayerWeapons>.Instance;

    static WeaponAnimationComplete W(WeaponAnimationComplete.WeaponAnimationType type, bool onExit = false) =>
        Behaviour<WeaponAnimationComplete>(b =>
        {
            b.weaponAnimType = type;
            b.animStateType = onExit ? WeaponAnimationComplete.OnAnimationStateType.OnStateExit : WeaponAnimationComplete.OnAnimationStateType.OnStateEnter;
        });

    // A hand-held weapon's animator controller: idle (its clip name), draw and holster, two swings and their combo,
    // both charged power swings, block, bow draw and shot, clockwork transform and shot. Each state's behaviours
    // report its start and end to the weapon script, as the game's controllers do.
    static RuntimeAnimatorController WeaponController(string idle, string cwkIdle)
    {
        var c = GameHost.Controller(idle);
        c.layers[0].states[0].AddBehaviour(W(WeaponAnimationComplete.WeaponAnimationType.Idle));
        AnimatorState State(string name, float length, string trigger, string next, params StateMachineBehaviour[] bs)
        {
            AnimatorState st = c.AddState(name, length, next == null);
            foreach (var b in bs) st.AddBehaviour(b);
            if (trigger != null) c.AddTransition(null, name).Trigger(trigger);
            if (next != null) c.AddTransition(name, next).ExitTime(1f);
            return st;
        }
        State("unsheathe", 0.4f, null, idle, Behaviour<Wpnholster>(b => b.Holsted = false));
        State("holster", 0.4f, "holster", "away", W(WeaponAnimationComplete.WeaponAnimationType.Holstered, true), Behaviour<Wpnholster>(b => b.Holsted = true));
        State("away", 1f, null, null);
        foreach (var (name, trigger) in new[] { ("attack1", "attack1Trig"), ("attack2", "combo2Trig") })
            State(name, 0.8f, trigger, "attackReturn", W(WeaponAnimationComplete.WeaponAnimationType.Attack),
                W(WeaponAnimationComplete.WeaponAnimationType.Attack, true), Behaviour<WeaponFeedback>(b => b.FEEDBACK = new Vector3(2f, 1f, 0f)));
        c.AddTransition(null, "attack1").Trigger("combo1Trig");
        State("attackReturn", 0.3f, null, idle);
        foreach (string power in new[] { "attackVertical", "attackThrust" })
        {
            State(power + "Charge", 1f, null, null);
            c.AddTransition(power + "Charge", power).If("attackCharge", false);
            State(power, 0.6f, null, "attackReturn", W(WeaponAnimationComplete.WeaponAnimationType.PowerAttack), W(WeaponAnimationComplete.WeaponAnimationType.PowerAttack, true));
        }
        State("blockStart", 0.2f, null, "blockLoop");
        State("blockLoop", 1f, null, null, W(WeaponAnimationComplete.WeaponAnimationType.Blocking), W(WeaponAnimationComplete.WeaponAnimationType.Blocking, true));
        c.AddTransition("blockLoop", "blockEnd").If("blocking", false);
        State("blockEnd", 0.2f, null, idle);
        State("blockDamage", 0.3f, null, "blockLoop");
        State("blockNoStam", 0.5f, null, idle);
        State("bowCharge", 0.5f, null, "bowReady");
        State("bowReady", 1f, null, null, W(WeaponAnimationComplete.WeaponAnimationType.BowReady));
        c.AddTransition("bowCharge", idle).If("bowCharging", false);
        c.AddTransition("bowReady", idle).If("bowCharging", false);
        State("bowFire", 0.4f, "bowFire", "BowAttackReturn_bows", W(WeaponAnimationComplete.WeaponAnimationType.Attack), W(WeaponAnimationComplete.WeaponAnimationType.Attack, true));
        State("BowAttackReturn_bows", 0.3f, null, idle);
        State(cwkIdle, 1f, null, null, W(WeaponAnimationComplete.WeaponAnimationType.Idle));
        State("cwkTrans", 0.5f, "cwkTrans", cwkIdle);
        State("cwkTransBack", 0.5f, "cwkTransBack", idle);
        State("cwkAttack", 0.5f, "cwkAttack", cwkIdle, W(WeaponAnimationComplete.WeaponAnimationType.ClockworkAttack), W(WeaponAnimationComplete.WeaponAnimationType.ClockworkAttack, true));
        State("cwkPower", 0.7f, "cwkPower", cwkIdle, W(WeaponAnimationComplete.WeaponAnimationType.ClockworkPower), W(WeaponAnimationComplete.WeaponAnimationType.ClockworkPower, true));
        return c;
    }

    // A swing's hit box in front of the camera (WeaponCollider, owner Player), off until a swing turns it on.
    static GameObject HitBox(GameHost host, string name)
    {
        GameObject g = Go(name, host.PlayerCamera.transform, false);
        g.transform.localPosition = new Vector3(0f, -0.3f, 1.5f);
        var box = g.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1f, 1f, 2f);
        g.AddComponent<WeaponCollider>();
        return g;
    }

    // A pool of arrows (or bullets): body and hit tip, loosed from in front of the camera.
    static ArrowPool Arrows(GameHost host, string name)
    {
        var pool = Go(name + "Pool", host.PlayerCamera.transform).AddComponent<ArrowPool>();
        pool.defaultPosition = Ahead(host, name + "Nock", 0.6f);
        pool.arrowPool = new Arrow[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject g = Go(name + i, pool.transform);
            g.AddComponent<Rigidbody>();
            pool.arrowPool[i] = g.AddComponent<Arrow>();
            GameObject tip = Go("Tip", g.transform);
            tip.AddComponent<BoxCollider>().isTrigger = true;
            pool.arrowPool[i].arrowCollider = tip.AddComponent<ArrowCollider>();
            pool.arrowPool[i].arrowCollider.neverDisables = true;
        }
        return pool;
    }

    static void WeaponRig(GameHost host)
    {
        var anims = host.Player.GetComponent<PlayerAnimations>();
        host.SwordAnimator.runtimeAnimatorController = WeaponController("idle", "cwk_Idle");
        host.DaggerAnimator.runtimeAnimatorController = WeaponController("idle_DaggersAlt", "cwk_Idle_Daggers");
        host.GswordAnimator.runtimeAnimatorController = WeaponController("idle_GSwords", "cwk_Idle_GSwords");
        host.BowAnimator.runtimeAnimatorController = WeaponController("idle_bows", "cwk_Idle_bows");
        anims.swordCLIP = HitBox(host, "SwordClip");
        anims.swordCwkCLIP = HitBox(host, "SwordCwkClip");
        anims.daggerCLIP = HitBox(host, "DaggerClip");
        anims.gswordCLIP = HitBox(host, "GswordClip");
        anims.bowCwkCLIP = HitBox(host, "BowCwkClip");
        anims.arrowPool = Arrows(host, "Arrow");
        anims.bulletPool = Arrows(host, "Bullet");
    }

    // A sturdy goblin two steps ahead, facing the player.
    EnemyRig goblin;
    void Facing(GameHost host)
    {
        goblin = Goblin("Goblin", new Vector3(0f, 0f, 2.5f));
        goblin.Enemy.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        goblin.Stats.maxHealth = 500;
    }

    static bool WeaponIdle() => GameHost.RunUntil(() => Weapons.currentWeaponState == DelusionPlayerWeapons.WeaponState.Idle
        && Actions.playerState == DelusionPlayerActions.PlayerState.Idle, 3f);
    static string ConsoleText => MonoSingleton<DelusionNote>.Instance.consoleText.text;

    // The first attack draws the sword (its Common model shows); a swing and a queued combo swing each cost
    // stamina and hurt the goblin through its damage trigger; a held power swing hurts more; each returns to idle
    // through the weapon animator. Blocking, the goblin's swing is parried, then (after the parry window) blocked;
    // switching draws the dagger and holstering puts it away.
    [Fact]
    public void MeleeSwingsComboPowerBlockAndSwitch()
    {
        Play(h => { WeaponRig(h); Facing(h); });
        Give("sword", 1, ItemRarity.Common, EquippedSlot.Weapon1);
        Give("dagger", 1, ItemRarity.Fine, EquippedSlot.Weapon2);
        GameHost.Press("Attack");
        Assert.True(WeaponIdle());
        Assert.True(Anims.swordWeapon.steel[0].activeInHierarchy);

        int hp = goblin.Stats.currentHealth;
        float stamina = Stats.currentStamina;
        GameHost.Press("Attack");
        Assert.Equal(DelusionPlayerWeapons.AttackType.AttackOne, Weapons.currentAttack);
        Assert.Equal(stamina - 20, Stats.currentStamina, 0);
        GameHost.Wait(0.4f);
        GameHost.Press("Attack");
        Assert.True(GameHost.RunUntil(() => Weapons.currentAttack == DelusionPlayerWeapons.AttackType.AttackTwo, 2f));
        Assert.True(WeaponIdle());
        Assert.True(goblin.Stats.currentHealth < hp);

        hp = goblin.Stats.currentHealth;
        GameHost.Press("Attack", 0.7f);
        Assert.True(WeaponIdle());
        Assert.True(goblin.Stats.currentHealth < hp);

        Assert.True(GameHost.RunUntil(() => Stats.currentStamina > 90f, 10f));
        GameHost.Hold("Block");
        Assert.True(Weapons.CheckIsBlocking());
        goblin.Combat.AttackOne();
        Assert.True(GameHost.RunUntil(() => ConsoleText.Contains("[PARRY] Success"), 1f));
        Assert.True(GameHost.RunUntil(() => Weapons.CheckIsBlocking() && !Weapons.CheckCanParry() && !goblin.Combat.isPerformingAction
            && goblin.Stats.currentStamina > goblin.Stats.attackStaminaCost, 5f));
        float health = Stats.currentHealth;
        goblin.Combat.AttackOne();
        Assert.True(GameHost.RunUntil(() => ConsoleText.Contains("[BLOCK] Success"), 2f));
        Assert.True(health - Stats.currentHealth < 5f);
        GameHost.Release("Block");
        Assert.True(WeaponIdle());

        GameHost.Press("SwitchWeapon");
        Assert.True(GameHost.RunUntil(() => Weapons.currentWeaponType == WeaponType.Dagger && Weapons.currentWeaponState == DelusionPlayerWeapons.WeaponState.Idle, 3f));
        Assert.True(Anims.daggerWeapon.fine[0].activeInHierarchy);
        Assert.False(Anims.swordWeapon.gameObject.activeSelf);
        GameHost.Press("HolsterWeapon");
        Assert.True(GameHost.RunUntil(() => Weapons.currentWeaponState == DelusionPlayerWeapons.WeaponState.Holstered, 3f));
        Assert.False(Anims.daggerWeapon.gameObject.activeSelf);
    }

    // The bow drawn, held until ready and let go shoots an arrow into the goblin, spending the ammo; with none
    // left the next draw is refused with its note. The clockwork dagger, drawn by switching, turns into its gun form
    // on block and shoots a bullet per attack until the ammo runs out.
    [Fact]
    public void ShootsBowAndClockworkGunWithAmmo()
    {
        Play(h => { WeaponRig(h); Facing(h); });
        Give("bow", 1, ItemRarity.Common, EquippedSlot.Weapon1);
        Give("dagger", 1, ItemRarity.Clockwork, EquippedSlot.Weapon2);
        ItemInstance ammo = Give("ammo", 1, ItemRarity.Poor);
        GameHost.Press("Attack");
        Assert.True(WeaponIdle());
        Assert.True(Anims.bowWeapon.steel[1].activeSelf);

        int hp = goblin.Stats.currentHealth;
        GameHost.Hold("Attack");
        Assert.True(GameHost.RunUntil(() => Weapons.bowReadyToFire, 2f));
        GameHost.Release("Attack");
        Assert.Equal(0, ammo.amount);
        Assert.True(GameHost.RunUntil(() => goblin.Stats.currentHealth < hp, 2f));
        Assert.True(WeaponIdle());
        Assert.True(NoNote());
        GameHost.Hold("Attack");
        Assert.True(Noted("You are out of arrows."));
        GameHost.Release("Attack");
        Assert.Equal(DelusionPlayerWeapons.WeaponState.Idle, Weapons.currentWeaponState);

        GameHost.Press("SwitchWeapon");
        Assert.True(GameHost.RunUntil(() => Weapons.currentWeaponType == WeaponType.Dagger, 3f) && WeaponIdle());
        GameHost.Press("Block");
        Assert.True(Weapons.cwkWpnIsTransformed);
        Assert.True(WeaponIdle());
        ammo = Give("ammo", 1, ItemRarity.Poor);
        hp = goblin.Stats.currentHealth;
        GameHost.Press("Attack");
        Assert.True(GameHost.RunUntil(() => goblin.Stats.currentHealth < hp, 2f));
        Assert.Equal(0, ammo.amount);
        Assert.True(WeaponIdle());
        Assert.True(NoNote());
        GameHost.Press("Attack");
        Assert.True(Noted("You are out of arrows."));
        Assert.True(WeaponIdle());
    }

    // A thrown item as its prefab holds it: body, pickup (child 0, off) and look (child 1); a bomb also has its blast.
    static GameObject Thrown(string name, int damage, bool bomb)
    {
        GameObject g = EngineLoop.NewPrefab(name);
        Go("Pickup", g.transform, false).AddComponent<ItemPickup>();
        GameObject look = Go("Look", g.transform);
        g.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.4f);
        var t = g.AddComponent<ThrowableItem>();
        t.thisRigidBody = g.AddComponent<Rigidbody>();
        t.damage = damage;
        t.force = 10f;
        t.neverDisables = true;
        t.arrowSFX = g.AddComponent<AudioSource>();
        t.arrowGfx = look;
        if (bomb)
        {
            t.explosionCollider = Blast("Blast", g.transform, 3f, WeaponColliderBase.WeaponOwner.Player);
            t.explosionGfx = Go("ExplosionGfx", g.transform, false);
            ExplosionAnim(t.explosionGfx, ExplosionAnimComplete.ExplosionType.MagicMissile);
            t.explosionSfx = Clip("bombBlast", 0.5f);
        }
        return g;
    }

    static void ThrowRig(GameHost host)
    {
        var anims = host.Player.GetComponent<PlayerAnimations>();
        anims.itemCamera = Add<Camera>("ItemCamera", host.PlayerCamera.transform);
        anims.throwable = HandItem("Throwable", host.PlayerCamera.transform.Find("Hands"), "throw", 0.6f,
            Behaviour<ItemAnimationComplete>(b => b.animationType = ItemAnimationType.item));
        Transform held = Go("Held", anims.throwable.transform).transform;
        string[] kinds = { "Knife", "Knife", "Star", "Star", "Bomb", "Bomb", "Bomb" };
        for (int i = 0; i < kinds.Length; i++) Go(kinds[i] + i, held);
        var pool = Go("ThrowablePool", host.PlayerCamera.transform).AddComponent<ThrowablePool>();
        pool.defaultPosition = Ahead(host, "ThrowPoint", 1f);
        pool.throwables = new GameObject[kinds.Length];
        for (int i = 0; i < kinds.Length; i++) pool.throwables[i] = Thrown(kinds[i], kinds[i] == "Bomb" ? 20 : 8, kinds[i] == "Bomb");
        anims.thowablePool = pool;
    }

    // A throwing knife, a star and a bomb thrown from the quick slot each hurt the goblin ahead (the bomb by its
    // blast) and the player is idle again after the throw; the spent bomb stack then refuses with its note.
    [Fact]
    public void ThrowsKnifeStarAndBomb()
    {
        Play(h => { ThrowRig(h); Facing(h); });
        foreach (string id in new[] { "throwableKnife", "throwableStar", "throwableBomb" })
        {
            ItemInstance item = Give(id, 1, ItemRarity.Poor, EquippedSlot.Useable1);
            int hp = goblin.Stats.currentHealth;
            GameHost.Press("Item");
            Assert.True(GameHost.RunUntil(() => goblin.Stats.currentHealth < hp, 3f), id);
            Assert.True(Idle());
            Assert.Equal(0, item.amount);
        }
        Assert.True(NoNote());
        GameHost.Press("Item");
        Assert.True(Noted("You have none left."));
    }
}

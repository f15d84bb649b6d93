using System;
using System.Collections.Generic;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Delusion.Example.Ui;
using static EnemyRig;
using static Delusion.Example.GameHost;
using CL = EnemyController.CombatantLevel;
using DT = EnemyAttackStarted.DetectsAttackType;
using HT = EnemyController.HostileType;
using WT = EnemyAttackStarted.WeaponAnimationType;

// An enemy as its prefab holds it: a spawner (EnemySpawner, QuestObject, SaveableObject) with the enemy (controller,
// stats, combat, animator script, nav agent, audio, kinematic body), its model (Animator, pivots, levelled hats and
// swords), detector sphere, combatant hitbox, weapon clip and ranged pool.
public class EnemyRig
{
    public GameObject Spawner, Enemy, Model, Hitbox, Weapon;
    public EnemySpawner S;
    public EnemyController C;
    public EnemyStats Stats;
    public EnemyCombat Combat;
    public EnemyAnimator Anim;
    public EnemyDetector Detector;
    public Animator Animator;
    public GameObject[] Hats, Swords;
    public Arrow Arrow;

    public EnemyRig(string name, Vector3 pos, EnemyController.CombatantLevel level = CL.Level_1,
        Action<EnemyRig> setup = null, Transform parent = null)
    {
        Spawner = Go(name, parent, false);
        Spawner.transform.position = pos;
        S = Spawner.AddComponent<EnemySpawner>();
        Spawner.AddComponent<QuestObject>();
        Set(Spawner.AddComponent<SaveableObject>(), "uniqueIdentifier", name);
        S.myLevel = level;
        S.enemyObject = Enemy = Go(name + "Enemy", Spawner.transform);
        C = Enemy.AddComponent<EnemyController>();
        Stats = Enemy.AddComponent<EnemyStats>();
        Combat = Enemy.AddComponent<EnemyCombat>();
        Anim = Enemy.AddComponent<EnemyAnimator>();
        Enemy.AddComponent<NavMeshAgent>().speed = 4f;
        Enemy.AddComponent<AudioSource>();
        C.myAudio = Enemy.AddComponent<EnemyAudio>();
        Enemy.AddComponent<Rigidbody>().isKinematic = true;
        C.myFaction = Factions.Goblin;
        C.npcDialogueObj = C.targetEnemyObj = C.targetFriendObj = null;
        Stats.particleBlood = EngineLoop.NewPrefab("Blood");
        Stats.maxPotions = 1;

        Model = Go("Model", Enemy.transform);
        Animator = Model.AddComponent<Animator>();
        Animator.runtimeAnimatorController = Controller();
        Anim.modelOfAnimator = Model;
        var pivots = Model.AddComponent<HeldObjectPivots>();
        pivots.belt = Go("Belt", Model.transform).transform;
        pivots.leftHand = Go("LeftHand", Model.transform).transform;
        Combat.potionPrefab = EngineLoop.NewPrefab("Potion");
        Go("Body", Model.transform).AddComponent<SkinnedMeshRenderer>();
        Hats = new[] { Go("Hat1", Model.transform), Go("Hat2", Model.transform), Go("Hat3", Model.transform) };
        Anim.level1_items = new[] { Hats[0] };
        Anim.level2_items = new[] { Hats[1] };
        Anim.level3_items = new[] { Hats[2] };
        Anim.meleeWpnsOut = Swords = new[] { Go("Sword1", Model.transform), Go("Sword2", Model.transform), Go("Sword3", Model.transform) };

        GameObject detector = Go("Detector", Enemy.transform);
        detector.layer = LayerMask.NameToLayer("Ignore Raycast");
        Trigger<SphereCollider>(detector).radius = 10f;
        Detector = detector.AddComponent<EnemyDetector>();
        Detector.myController = C;
        Detector.playerObj = Detector.currentEnemyTarget = Detector.currentFriendlyTarget = Detector.currentLowHealthFriend = null;

        Hitbox = Go("Hitbox", Enemy.transform);
        Hitbox.tag = "Combatant";
        Hitbox.layer = LayerMask.NameToLayer("DamageDetection");
        Hitbox.transform.localPosition = new Vector3(0f, 1f, 0f);
        C.myCollider = Trigger<CapsuleCollider>(Hitbox);
        C.myCollider.height = 2f;
        Detector.combatantTrigger = Hitbox.AddComponent<CombatantTrigger>();
        Hitbox.AddComponent<EnemyDamageTrigger>();

        Weapon = Go("WeaponClip", Enemy.transform, false);
        Weapon.transform.localPosition = new Vector3(0f, 1f, 1.25f);
        Weapon.transform.localScale = new Vector3(1f, 1f, 2f);
        Trigger<MeshCollider>(Weapon);
        var wpn = Weapon.AddComponent<EnemyWpnCollider>();
        wpn.myController = C;
        wpn.handCheckTransform = Go("Hand", Enemy.transform).transform;
        wpn.handCheckTransform.localPosition = new Vector3(0f, 1.5f, 0f);
        Combat.weaponClip = Weapon;

        var pool = Go("RangedPool", Enemy.transform).AddComponent<CombatantRangedPool>();
        pool.defaultPosition = Go("Muzzle", pool.transform).transform;
        pool.defaultPosition.localPosition = new Vector3(0f, 1.5f, 0.6f);
        GameObject arrow = Go("Arrow", pool.transform, false);
        arrow.AddComponent<Rigidbody>();
        Arrow = arrow.AddComponent<Arrow>();
        GameObject tip = Go("Tip", arrow.transform);
        Trigger<BoxCollider>(tip);
        Arrow.arrowCollider = tip.AddComponent<ArrowCollider>();
        Arrow.arrowCollider.neverDisables = true;
        pool.arrow = Arrow;
        Combat.rangedPool = pool;

        setup?.Invoke(this);
        Spawner.SetActive(true);
    }

    // A caster's magic missile in its ranged pool: body, hit collider, explosion and its animation.
    public MagicMissile AddMissile()
    {
        C.rangedAttacks = EnemyController.RangedAttacks.Ranged_Spell;
        GameObject g = Go("Missile", Combat.rangedPool.transform, false);
        g.AddComponent<Rigidbody>().useGravity = false;
        var m = g.AddComponent<MagicMissile>();
        m.thisRigidBody = g.GetComponent<Rigidbody>();
        GameObject hit = Go("Hit", g.transform);
        Trigger<SphereCollider>(hit);
        m.missileCollider = hit.AddComponent<ArrowCollider>();
        m.missileCollider.neverDisables = true;
        GameObject blast = Go("Blast", g.transform, false);
        Trigger<SphereCollider>(blast);
        m.explosionCollider = blast.AddComponent<WeaponCollider>();
        m.explosionCollider.weaponOwner = WeaponColliderBase.WeaponOwner.Explosion;
        m.missileGfx = Go("Gfx", g.transform);
        m.explosionGfx = Go("ExplosionGfx", g.transform, false);
        m.explosionAnim = m.explosionGfx.AddComponent<Animator>();
        var c = GameHost.Controller("none");
        var done = ScriptableObject.CreateInstance<ExplosionAnimComplete>();
        done.animStateType = ExplosionAnimComplete.OnAnimationStateType.OnStateExit;
        c.AddState("spell_explosions", 0.5f).AddBehaviour(done);
        c.AddTransition("spell_explosions", "none").ExitTime(1f);
        m.explosionAnim.runtimeAnimatorController = c;
        m.missileSFX = g.AddComponent<AudioSource>();
        m.exposionSFX = null;
        Combat.rangedPool.missile = m;
        return m;
    }

    public static T Trigger<T>(GameObject g) where T : Collider
    {
        var c = g.AddComponent<T>();
        c.isTrigger = true;
        return c;
    }

    public static EnemyAttackStarted Smb(WT type, DT when = DT.both)
    {
        var b = ScriptableObject.CreateInstance<EnemyAttackStarted>();
        b.weaponAnimType = type;
        b.detectsAttackType = when;
        return b;
    }

    // The enemy animator controller: locomotion, the action states each trigger enters (their behaviours tell the
    // combat script when a move starts and ends), the hit states that end a stagger, parry or guard break, death.
    public static RuntimeAnimatorController Controller()
    {
        var c = GameHost.Controller("Locomotion");
        void Action(string state, string trigger, float length, params StateMachineBehaviour[] behaviours)
        {
            AnimatorState s = c.AddState(state, length);
            foreach (StateMachineBehaviour b in behaviours) s.AddBehaviour(b);
            if (trigger != null) c.AddTransition(null, state).Trigger(trigger);
            c.AddTransition(state, "Locomotion").ExitTime(1f);
        }
        Action("Wakeup", "wakeup", 1f, Smb(WT.Wakeup));
        Action("Attack1", "attack", 0.8f, Smb(WT.AttackOne));
        Action("BlockingAttack", "blockingAttack", 0.8f, Smb(WT.AttackOne));
        Action("Attack2", "attack2", 0.8f, Smb(WT.AttackTwo));
        Action("AttackStrong", "attackStrong", 1.2f, Smb(WT.AttackStrong));
        Action("Taunt", "taunt", 1f, Smb(WT.Taunt));
        Action("Drink", "drink", 1.5f, Smb(WT.GrabPotion, DT.whenStarted),
            Smb(WT.DrinkPotion, DT.whenFinished),
            Smb(WT.PutAwayPotion, DT.whenFinished));
        c.AddState("RangedAim", 1f, loop: true).AddBehaviour(Smb(WT.FireBow, DT.whenStarted));
        c.AddTransition(null, "RangedAim").Trigger("rangedStart");
        Action("RangedFire", null, 0.5f, Smb(WT.FireBow, DT.whenFinished));
        c.AddState("SpellAim", 1f, loop: true).AddBehaviour(Smb(WT.CastSpell));
        c.AddTransition(null, "SpellAim").Trigger("spellStart");
        Action("SpellFire1", null, 0.5f, Smb(WT.SpellFinished, DT.whenFinished));
        foreach (string hit in new[] { "Stagger", "Parry", "GuardBreak" })
            Action(hit, null, 1f, ScriptableObject.CreateInstance<EnemyRecovered>());
        foreach (string death in new[] { "Death", "DeathLong" })
        {
            c.AddState(death, 1f).AddBehaviour(ScriptableObject.CreateInstance<EnemyDeathComplete>());
            c.AddTransition(death, "Dead").ExitTime(1f);
        }
        c.AddState("Dead", 1f, loop: true);
        return c;
    }
}

public class EnemyTests : HostTest
{
    readonly List<Func<EnemyRig>> scene = new List<Func<EnemyRig>>();
    readonly List<EnemyRig> rigs = new List<EnemyRig>();
    readonly List<string> log = new List<string>();

    readonly Application.LogCallback logged;

    public EnemyTests()
    {
        logged = (m, st, t) => log.Add(t + ": " + m);
        Application.logMessageReceived += logged;
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= logged;
        base.Dispose();
    }

    static T Single<T>() where T : MonoSingleton<T> => MonoSingleton<T>.Instance;
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    static int Day => Single<DelusionStats>().characterStats.daysPlayed;

    // Boot, new game, character creation through its buttons: RUNNING at the start spawn.
    void Play(string difficulty = "NormalMode")
    {
        Host.Extend[MainScene] = s =>
        {
            Go("Sun").AddComponent<StarOrbit>();
            rigs.Clear();
            foreach (var f in scene) rigs.Add(f());
        };
        Assert.True(Host.Boot());
        Assert.True(Host.NewGame("SlotOne", difficulty));
        CreateCharacter();
    }

    bool Logged(string text) => log.Any(l => l.Contains(text));
    static void Until(Func<bool> done, float seconds) => Assert.True(RunUntil(done, seconds));

    // A player weapon's hit collider (WeaponCollider, owner Player) swung at a spot.
    WeaponCollider blade;
    void Strike(EnemyRig r, int damage, int burn = 0, int charm = 0, float slow = 0f, int stagger = 0)
        => Swing(r.Hitbox.transform.position, damage, burn, charm, slow, stagger);

    void Swing(Vector3 at, int damage, int burn = 0, int charm = 0, float slow = 0f, int stagger = 0)
    {
        if (blade == null)
        {
            GameObject g = Go("PlayerBlade", null, false);
            Trigger<BoxCollider>(g);
            g.AddComponent<Rigidbody>().isKinematic = true;
            blade = g.AddComponent<WeaponCollider>();
            blade.weaponOwner = WeaponColliderBase.WeaponOwner.Player;
        }
        blade.gameObject.SetActive(false);
        blade.transform.position = at;
        blade.damage = damage;
        blade.burnTimer = burn;
        blade.charmPower = charm;
        blade.canSlow = slow > 0f;
        blade.slowMultiplier = slow;
        blade.staggerLevel = stagger;
        blade.ClearHitList();
        blade.gameObject.SetActive(true);
        Step(3);
        blade.gameObject.SetActive(false);
        Step();
    }

    // The rest panel's choice: sleep until dawn (hour 9) or noon (hour 0, next day).
    static bool Rest(bool untilNoon = false)
    {
        if (untilNoon) Single<DelusionDayNight>().SleepUntilNoon(); else Single<DelusionDayNight>().SleepUntilDawn();
        return RunUntil(() => State == DelusionManager.GameState.RUNNING && Single<DelusionGUI>().gamePanelState == DelusionGUI.GamePanelState.inactive, 6f);
    }

    // Levels 2 and 3 scale health and damage, show their hat and sword and set the rare drop chance. Hard mode
    // raises the level (capped), scales health and damage by 1.5, halves the rare drop, shows the hard-mode enemy.
    // Mistake: a spawner with no enemy object logs its error.
    [Fact]
    public void EnemySetUpAtItsLevelAndHardMode()
    {
        foreach (var level in new[] { CL.Level_1, CL.Level_2, CL.Level_3 })
            scene.Add(() => new EnemyRig("Goblin" + level, new Vector3(40f + 5f * (int)level, 0f, 40f), level, r =>
            {
                r.S.enemyLoot = r.Enemy.AddComponent<EnemyLootDrop>();
                r.S.enemyLoot.rareDropScalesWithLevel = true;
            }));
        scene.Add(() => new EnemyRig("HardOnly", V(60f, 0f, 40f), setup: r => r.S.difficultyMode = DifficultyMode.HardMode));
        scene.Add(() =>
        {
            var empty = Go("EmptySpawner", null, false).AddComponent<EnemySpawner>();
            empty.enemyObject = null;
            empty.gameObject.SetActive(true);
            return null;
        });
        Play();
        Assert.Equal(new[] { 100, 112, 120 }, rigs.Take(3).Select(r => r.Stats.maxHealth));
        Assert.Equal(new[] { 8, 9, 10 }, rigs.Take(3).Select(r => r.Stats.enemyDamage));
        Assert.Equal(new[] { 0f, 0.25f, 0.5f }, rigs.Take(3).Select(r => r.S.enemyLoot.rareDropChance));
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(new[] { i == 0, i == 1, i == 2 }, rigs[i].Hats.Select(h => h.activeSelf));
            Assert.Equal(new[] { i == 0, i == 1, i == 2 }, rigs[i].Swords.Select(h => h.activeSelf));
            Assert.Equal(rigs[i].Stats.maxHealth, rigs[i].Stats.currentHealth);
        }
        Assert.False(rigs[3].Enemy.activeSelf);
        Assert.True(Logged("[ERROR]: Enemy Spawner 'EmptySpawner' has no assigned Enemy Object"));

        Play("HardMode");
        Assert.True(Single<DelusionManager>().CheckHardMode());
        Assert.Equal(new[] { 168, 180, 180 }, rigs.Take(3).Select(r => r.Stats.maxHealth));
        Assert.Equal(new[] { 14, 15, 15 }, rigs.Take(3).Select(r => r.Stats.enemyDamage));
        Assert.Equal(new[] { 0f, 0.125f, 0.25f }, rigs.Take(3).Select(r => r.S.enemyLoot.rareDropChance));
        Assert.Equal(new[] { false, true, false }, rigs[0].Hats.Select(h => h.activeSelf));
        Assert.Equal(1, rigs[0].S.maxDaysUntilRespawn);
        Assert.True(rigs[3].Enemy.activeSelf);
    }

    // An encounter zone (trigger box) holding its spawners.
    Transform Encounter(string name, Vector3 centre, string gateFact = null)
    {
        GameObject zone = Put(name, centre);
        Trigger<BoxCollider>(zone).size = V(12f, 4f, 8f);
        var e = zone.AddComponent<EnemyCombatEncounter>();
        e.factMustBeTrue = gateFact ?? "";
        e.intEqualOrHigher = 2;
        return zone.transform;
    }

    // An encounter zone hides its spawners, shows them when the player's region trigger walks in (one gated on an
    // unset fact stays hidden; a villager with no graph comes out too), hides them when it leaves. A killed enemy
    // stays dead on rest until its days pass, then is back home at full health; another returns on the player's
    // death. Its timer is kept in the save.
    [Fact]
    public void EncounterZoneRespawnAndSave()
    {
        Transform zone = null, gated = null;
        scene.Add(() => { zone = Encounter("Encounter", V(0f, 1f, 14f)); gated = Encounter("GatedEncounter", V(0f, 1f, 14f), "gateFact"); return null; });
        scene.Add(() => new EnemyRig("GoblinA", V(-3f, 0f, 16f), setup: r => { r.C.hostileType = HT.Passive; r.S.maxDaysUntilRespawn = 2; },
            parent: zone));
        scene.Add(() => new EnemyRig("GoblinB", V(3f, 0f, 16f), setup: r => { r.C.hostileType = HT.Passive; r.S.respawnsOnPlayerDeath = true; },
            parent: zone));
        scene.Add(() => new EnemyRig("GoblinC", V(0f, 0f, 17f), setup: r => r.C.hostileType = HT.Passive, parent: gated));
        scene.Add(() => new EnemyRig("Villager", V(0f, 0f, 18f), setup: r => r.C.hostileType = HT.CannotFight, parent: zone));
        Play();
        EnemyRig a = rigs[1], b = rigs[2], c = rigs[3];
        Assert.All(new[] { a, b, c }, r => Assert.False(r.Enemy.activeSelf));

        Move(0f, 1f);
        Until(() => a.Enemy.activeSelf, 10f);
        Move(0f, 0f);
        Assert.True(b.Enemy.activeSelf);
        Assert.False(c.Enemy.activeSelf);
        Assert.True(Logged("Encounter: Toggling Enemies: True"));
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
        Vector3 home = a.Enemy.transform.position;

        a.C.Warp(home + V(2f, 0f, 0f));
        Step(2);
        Strike(a, 500);
        Until(() => !a.Enemy.activeSelf, 5f);
        int killedOn = Day;
        for (int i = 0; i < 4 && Day < killedOn + 2; i++)
        {
            Assert.True(Rest(i % 2 == 1));
            Assert.Equal(Day >= killedOn + 2, a.Enemy.activeSelf);
        }
        Step(3);
        Assert.True(a.Enemy.activeSelf);
        Assert.Equal(a.Stats.maxHealth, a.Stats.currentHealth);
        Assert.True((a.Enemy.transform.position - home).magnitude < 0.1f);

        Strike(a, 500);
        Strike(b, 500);
        Until(() => !a.Enemy.activeSelf && !b.Enemy.activeSelf, 5f);
        Single<DelusionStats>().TakeDamage(1000, true, false, true);
        Assert.True(b.Enemy.activeSelf);
        Assert.False(a.Enemy.activeSelf);
        Until(() => !b.Enemy.activeSelf, 10f);
        Assert.True(Logged("Encounter: Toggling Enemies: False"));

        SaveAndContinue();
        a = rigs[1];
        b = rigs[2];
        Move(0f, 1f);
        Until(() => b.Enemy.activeSelf, 10f);
        Move(0f, 0f);
        Assert.False(a.Enemy.activeSelf);
    }

    // The AI state types an enemy's graph goes through while the world runs.
    static List<string> States(EnemyRig r, float seconds, Func<bool> until = null)
    {
        var seen = new List<string>();
        RunUntil(() =>
        {
            string now = r.C.GetGraphInstance()?.currentState?.GetType().Name;
            if (now != null && (seen.Count == 0 || seen[seen.Count - 1] != now)) seen.Add(now);
            return until != null && until();
        }, seconds);
        return seen;
    }

    static Quaternion Facing(float yaw) => Quaternion.Euler(0f, yaw, 0f);

    // Posted at its spawner (a one-point patrol route), facing yaw.
    static void Post(EnemyRig r, float yaw)
    {
        r.Enemy.transform.rotation = Facing(yaw);
        r.C.patrolPoints = new[] { r.Spawner.transform };
    }

    // A lone goblin wanders about its home; one facing the player finds it, wakes (its wakeup animation ends the
    // action), chases it into range and attacks. A passive goblin hit by a cultist hears the attack message and turns
    // on it. A respawned goblin's graph ticks once per update (a known agent is kept for the forget time).
    // Mistake: a graph with no starting node logs its error.
    [Fact]
    public void AiTicksTheDefaultGraphs()
    {
        scene.Add(() => new EnemyRig("Wanderer", V(40f, 0f, 40f)));
        scene.Add(() => new EnemyRig("Guard", V(0f, 0f, 18f), setup: r => Post(r, 180f)));
        scene.Add(() => new EnemyRig("Victim", V(-40f, 0f, 40f), setup: r => r.C.hostileType = HT.Passive));
        scene.Add(() => new EnemyRig("Cultist", V(-40f, 0f, 38.5f), setup: r => { r.C.hostileType = HT.Passive; r.C.myFaction = Factions.Wikkan; }));
        scene.Add(() => new EnemyRig("Broken", V(40f, 0f, -40f), setup: r =>
        {
            r.C.graph = ScriptableObject.CreateInstance<AINodeGraph>();
            r.C.graph.name = "BrokenGraph";
            r.C.graph.AddNode<Wander>();
        }));
        Play();
        EnemyRig wanderer = rigs[0], guard = rigs[1], victim = rigs[2], cultist = rigs[3];
        Assert.True(Logged("No starting node on AI graph BrokenGraph"));

        Assert.IsType<Patrol>(guard.C.GetCurrentState());
        Move(0f, 1f);
        Until(() => Host.Player.transform.position.z > 9f, 5f);
        Move(0f, 0f);
        Assert.Equal(new[] { "Patrol", "Wakeup", "Chase", "Attack" }, States(guard, 15f, () => guard.C.GetCurrentState() is Attack));
        Assert.Equal(EnemyController.CombatModes.InCombat, guard.C.combatMode);
        Assert.True((guard.Enemy.transform.position - Host.Player.transform.position).magnitude < 3f);

        Vector3 home = wanderer.Spawner.transform.position;
        var spots = new List<Vector3>();
        for (int i = 0; i < 10; i++) { Wait(1f); spots.Add(wanderer.Enemy.transform.position); }
        Assert.True(spots.Select(p => (p - home).magnitude).Max() > 1f);
        Assert.All(spots, p => Assert.True((p - home).magnitude < 6.5f));

        cultist.C.Warp(victim.Enemy.transform.position - V(0f, 0f, 1.2f));
        cultist.Enemy.transform.rotation = Facing(0f);
        cultist.C.MeleeAttack(victim.Hitbox, Agent.MeleeAttackType.AttackOne);
        Until(() => victim.Stats.currentHealth < victim.Stats.maxHealth, 3f);
        Assert.True(Logged("queued!"));
        Until(() => victim.C.GetCurrentState() is Attack attack && attack.output.target == cultist.Enemy, 5f);

        wanderer.S.RespawnEnemy(true);
        Step(3);
        var player = Host.Player.GetComponent<PlayerAgent>();
        wanderer.C.NotifyAgent(player);
        Wait(4f);
        Assert.True(wanderer.C.GetKnownAgents().ContainsKey(player));
    }

    // A sentry: its graph only walks to its post and stands there.
    static void Sentry(EnemyRig r, float yaw)
    {
        Post(r, yaw);
        r.C.graph = ScriptableObject.CreateInstance<AINodeGraph>();
        r.C.graph.name = "Sentry";
        r.C.graph.AddNode<Patrol>().startingNode = true;
    }

    void Place(Vector3 at)
    {
        Single<DelusionManager>().RepositionPlayer(Put("Spot", at).transform);
        Step(3);
    }

    static void Equip(string id, EquippedSlot slot)
    {
        DelusionInventory inv = Single<DelusionInventory>();
        inv.StoreItem(inv.CreateItem(id, ItemRarity.Poor, 1), ItemPopupMode.NoNote);
        Single<DelusionEquipment>().EquipItem(inv.GetItemFromInvAnyRarity(id), slot);
        Step(2);
    }

    static bool NoteShows(string text) => RunUntil(() => GameHost.Screen().Any(l => l.Contains(text)), 10f);

    // A sentry facing the player sees it (its target); one behind a wall does not. A cultist takes a player in a
    // cultist hood for a friend and sees a foe once it is off. Crouching behind a goblin stays unseen, standing up is
    // heard; the alerted goblin fights and the bed near it refuses rest (which it gave before). Mistake: a
    // "Combatant" trigger with no controller (the player's own) inside a detector is ignored.
    [Fact]
    public void PerceptionAndHostility()
    {
        scene.Add(() => new EnemyRig("Watcher", V(0f, 0f, 8f), setup: r => Sentry(r, 180f)));
        scene.Add(() =>
        {
            Put("Wall", V(4f, 1.5f, 0f)).AddComponent<BoxCollider>().size = V(0.5f, 3f, 12f);
            return new EnemyRig("Walled", V(8f, 0f, 0f), setup: r => Sentry(r, 270f));
        });
        scene.Add(() => new EnemyRig("Cultist", V(-40f, 0f, 0f), setup: r =>
        {
            Sentry(r, 90f);
            r.C.myFaction = Factions.Wikkan;
        }));
        scene.Add(() => new EnemyRig("Sleeper", V(0f, 0f, -40f), setup: r => Post(r, 180f)));
        scene.Add(() =>
        {
            var own = Go("PlayerCombatant", Host.Player.transform);
            own.tag = "Combatant";
            Trigger<SphereCollider>(own);
            own.AddComponent<CombatantTrigger>().isPlayer = true;
            var bed = Put("Bed", V(0f, 0.5f, -34f));
            bed.AddComponent<BoxCollider>();
            bed.AddComponent<QuestObject>();
            bed.AddComponent<RestableBed>().bedRestType = RestableBed.BedRestType.freeToUse;
            return null;
        });
        Play();
        EnemyRig watcher = rigs[0], walled = rigs[1], cultist = rigs[2], sleeper = rigs[3];
        GameObject player = Host.Player;
        Wait(1f);
        Assert.Contains(player, watcher.Detector.enemyCombatantsDetected);
        Assert.Same(player, watcher.Detector.currentEnemyTarget);
        Assert.Contains(player, walled.Detector.enemyCombatants);
        Assert.Null(walled.Detector.currentEnemyTarget);

        Equip("cultistHood", EquippedSlot.Head);
        Place(V(-32f, 1f, 0f));
        Wait(1f);
        Assert.Contains(player, cultist.Detector.friendlyCombatants);
        Assert.Null(cultist.Detector.currentEnemyTarget);
        Assert.Equal(HT.Passive, cultist.C.IsHostileToPlayer());
        Single<DelusionEquipment>().UnequipItem(EquippedSlot.Head);
        Until(() => cultist.Detector.currentEnemyTarget == player, 6f);

        Place(V(0f, 1f, -36f));
        GameObject bed = GameObject.Find("Bed");
        bed.SendMessage("PlayerUse");
        Assert.Equal(DelusionGUI.GamePanelState.activeRest, Single<DelusionGUI>().gamePanelState);
        Single<DelusionDayNight>().CancelRest();
        Press("Crouch");
        Wait(1.5f);
        Assert.DoesNotContain(player, sleeper.Detector.enemyCombatantsDetected);
        Assert.IsType<Patrol>(sleeper.C.GetCurrentState());
        Press("Crouch");
        Until(() => sleeper.Detector.currentEnemyTarget == player, 2f);
        Assert.True(RunUntil(() => sleeper.C.combatMode == EnemyController.CombatModes.InCombat
            && Single<DelusionPlayerActions>().CheckIfPlayerInCombat(), 10f));
        bed.SendMessage("PlayerUse");
        Assert.NotEqual(DelusionGUI.GamePanelState.activeRest, Single<DelusionGUI>().gamePanelState);
        Assert.True(NoteShows("You cannot rest while enemies are near."));
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
    }

    static T Behaviour<T>(Action<T> set) where T : StateMachineBehaviour
    {
        var b = ScriptableObject.CreateInstance<T>();
        set(b);
        return b;
    }

    // The player's sword animator as far as drawing and blocking go (draw, idle, raise and hold the guard), its
    // behaviours reporting to the weapon manager.
    void SwordRig()
    {
        WeaponAnimationComplete W(bool onExit, WeaponAnimationComplete.WeaponAnimationType type) => Behaviour<WeaponAnimationComplete>(b =>
        {
            b.weaponAnimType = type;
            b.animStateType = onExit ? WeaponAnimationComplete.OnAnimationStateType.OnStateExit : WeaponAnimationComplete.OnAnimationStateType.OnStateEnter;
        });
        var c = GameHost.Controller("idle");
        c.layers[0].states[0].AddBehaviour(W(false, WeaponAnimationComplete.WeaponAnimationType.Idle));
        c.AddState("unsheathe", 0.4f).AddBehaviour(Behaviour<Wpnholster>(b => b.Holsted = false));
        c.AddTransition("unsheathe", "idle").ExitTime(1f);
        c.AddState("blockStart", 0.2f);
        c.AddTransition("blockStart", "blockLoop").ExitTime(1f);
        c.AddState("blockLoop", 1f, loop: true).AddBehaviour(W(false, WeaponAnimationComplete.WeaponAnimationType.Blocking))
            .AddBehaviour(W(true, WeaponAnimationComplete.WeaponAnimationType.Blocking));
        c.AddTransition("blockLoop", "idle").If("blocking", false);
        Host.SwordAnimator.runtimeAnimatorController = c;
    }

    // The sword equipped and drawn (by the first Attack press).
    static void DrawSword()
    {
        Equip("sword", EquippedSlot.Weapon1);
        Press("Attack");
        Until(() => Single<DelusionPlayerWeapons>().currentWeaponState == DelusionPlayerWeapons.WeaponState.Idle, 3f);
    }

    static float Health => Single<DelusionStats>().characterStats.currentHealth;
    static string Console_ => Single<DelusionNote>().consoleText.text;

    // A goblin's swing is parried by the raised sword: it plays its parry, loses its stamina and is helpless until
    // that animation ends; its next swing is blocked (little damage), an unguarded strong one hurts. An archer's arrow
    // and a caster's missile hit the player, each placed where it reaches the body in the step it enters the damage
    // trigger; the caster heals and buffs a wounded ally and heals the player.
    // Mistake: an archer aiming at a target that is gone looses nothing.
    [Fact]
    public void EnemyAttacksOnThePlayer()
    {
        scene.Add(() => new EnemyRig("Brute", V(0f, 0f, 2.5f), setup: r => Sentry(r, 180f)));
        scene.Add(() => new EnemyRig("Archer", V(-5f, 0f, 6f), setup: r => { Sentry(r, 140f); r.C.rangedAttacks = EnemyController.RangedAttacks.Ranged_Bow; }));
        scene.Add(() => new EnemyRig("Caster", V(5f, 0f, 6f), setup: r => { Sentry(r, 220f); r.AddMissile(); }));
        scene.Add(() => new EnemyRig("Friend", V(8f, 0f, 8f), setup: r => Sentry(r, 270f)));
        scene.Add(() => new EnemyRig("Gone", V(-8f, 0f, 8f), setup: r => { Sentry(r, 90f); r.Enemy.SetActive(false); }));
        scene.Add(() => { SwordRig(); return null; });
        Play();
        EnemyRig brute = rigs[0], archer = rigs[1], caster = rigs[2], friend = rigs[3];
        GameObject player = Host.Player;
        DrawSword();

        Hold("Block");
        brute.C.MeleeAttack(player, Agent.MeleeAttackType.AttackOne);
        Until(() => Console_.Contains("[PARRY] Success"), 2f);
        Step(2);
        Assert.True(In(brute, "Parry"));
        Assert.True(brute.Stats.currentStamina < 5f);
        Assert.False(brute.C.IsIdle());
        Until(() => brute.C.IsIdle(), 2f);
        Wait(1.5f);
        float health = Health;
        brute.C.MeleeAttack(player, Agent.MeleeAttackType.AttackOne);
        Until(() => Console_.Contains("[BLOCK] Success"), 2f);
        Assert.True(health - Health < 5f);
        Release("Block");
        Until(() => brute.C.IsIdle(), 2f);
        Wait(1f);
        health = Health;
        brute.C.MeleeAttack(player, Agent.MeleeAttackType.StrongAttack);
        Until(() => Health < health, 2f);

        health = Health;
        archer.C.RangedAttack(player);
        Until(() => Health < health, 4f);
        Assert.True(Logged("ArrowHit: PlayerDamage"));
        Wait(1f);
        int arrows = log.Count(l => l.Contains("ArrowHit"));
        archer.C.RangedAttack(rigs[4].Enemy);
        Wait(3f);
        Assert.Equal(arrows, log.Count(l => l.Contains("ArrowHit")));

        health = Health;
        caster.C.RangedAttack(player);
        Until(() => Health < health, 5f);
        Assert.True(Logged("MAGIC_MISSILE: Collider Hit.PlayerDamage"));

        Wait(3f);
        friend.Stats.EnemyTakesBuffDamage(60);
        caster.C.UseHeal(friend.Enemy);
        Until(() => friend.Stats.currentHealth == 40 + 24, 5f);
        Wait(3f);
        caster.C.UseBuff(friend.Enemy);
        Until(() => friend.Stats.enemyDamage == 12, 6f);
        Wait(3f);
        caster.C.UseHeal(player);
        Until(() => Single<DelusionBuffs>().CheckIfBuffPresent("RegenHeal"), 5f);
    }

    // A goblin in a fight blocks: a 25 blow from the front deals 3, heavy ones cost stamina until its guard
    // breaks; helpless, it recovers when that animation ends. A heavy blow staggers it (same recovery), not while it
    // swings (hyper armour). Wounded, it drinks its potion (+100). Mistake: with none left it drinks nothing.
    [Fact]
    public void EnemyBlocksIsStaggeredAndDrinksItsPotion()
    {
        scene.Add(() => new EnemyRig("Shield", V(0f, 0f, 3f), setup: r => { Sentry(r, 180f); r.Stats.maxHealth = 400; }));
        Play();
        EnemyRig goblin = rigs[0];
        goblin.C.ReadyMeleeAttack();
        goblin.C.SetBlocking(true, Host.Player);
        int hp = goblin.Stats.currentHealth;
        Strike(goblin, 25);
        Assert.Equal(hp - 3, goblin.Stats.currentHealth);
        for (int i = 0; i < 6 && goblin.C.IsBlocking(); i++) Strike(goblin, 25, stagger: 100);
        Assert.False(goblin.C.IsBlocking());
        Step(2);
        Assert.True(In(goblin, "GuardBreak"));
        Assert.False(goblin.C.IsIdle());
        Until(() => goblin.C.IsIdle(), 2f);

        Strike(goblin, 10, stagger: 50);
        Step(2);
        Assert.True(In(goblin, "Stagger"));
        Assert.False(goblin.C.IsIdle());
        Until(() => goblin.C.IsIdle(), 2f);
        Wait(2f);
        goblin.C.MeleeAttack(Host.Player, Agent.MeleeAttackType.AttackOne);
        Step(3);
        Strike(goblin, 10, stagger: 50);
        Assert.False(In(goblin, "Stagger"));
        Until(() => goblin.C.IsIdle(), 2f);

        hp = goblin.Stats.currentHealth;
        Assert.True(goblin.C.CanDrinkPotion());
        goblin.C.DrinkPotion();
        Until(() => goblin.Stats.currentHealth == Math.Min(hp + 100, 400), 3f);
        Assert.Equal(0, goblin.Stats.currentPotions);
        Until(() => goblin.C.IsIdle(), 2f);
        Assert.False(goblin.C.CanDrinkPotion());
        goblin.C.DrinkPotion();
        Step(3);
        Assert.True(goblin.C.IsIdle());
    }

    // Through the default graphs as loaded: goblins come on a cultist (a sentry that does not fight back). One at
    // low health drinks its potion once in reach, then in the fight raises its guard for a while and lowers it; a
    // caster between its missiles heals its hurt friend.
    [Fact]
    public void DefaultGraphsDrinkHealAndBlock()
    {
        scene.Add(() => new EnemyRig("Cultist", V(40f, 0f, 40f), setup: r => { Sentry(r, 0f); r.C.myFaction = Factions.Wikkan; r.Stats.maxHealth = 5000; }));
        scene.Add(() => new EnemyRig("Drinker", V(40f, 0f, 45f), setup: r => Post(r, 180f)));
        scene.Add(() => new EnemyRig("Caster", V(46f, 0f, 44f), setup: r => { Post(r, 236f); r.AddMissile(); }));
        scene.Add(() => new EnemyRig("Friend", V(48.5f, 0f, 44f), setup: r => Sentry(r, 270f)));
        Play();
        EnemyRig drinker = rigs[1], caster = rigs[2], friend = rigs[3];
        drinker.Stats.EnemyTakesBuffDamage(80);
        friend.Stats.EnemyTakesBuffDamage(60);

        Assert.Contains("DrinkPotion", States(drinker, 15f, () => drinker.Stats.currentPotions == 0));
        Until(() => drinker.Stats.currentHealth == 100, 3f);
        Until(() => drinker.C.GetCurrentState() is Block && drinker.C.IsBlocking(), 30f);
        Until(() => !(drinker.C.GetCurrentState() is Block), 5f);
        Assert.False(drinker.C.IsBlocking());
        Until(() => friend.Stats.currentHealth > 40, 30f);
        Assert.Equal("default_ranged_patrol", caster.C.graph.name);
    }

    static bool In(EnemyRig r, string state) => r.Animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    static int Rep(Factions f) => Single<DelusionStats>().CheckFactionRepAsInt(f);
    static FactDB Facts => Single<DelusionSave>().Facts;
    static int IntFact(string key) => Facts.GetFact(key, out int v) ? v : -1;

    // A burning, slowing blow with poisoned weapons: the health bar shows the health left and the three icons,
    // burn and poison tick each second, slow halves its animation speed, then the bar fades. An armoured knight takes
    // less (armour icon). Mistake: a villager that cannot fight takes nothing; with no graph it stands as the player
    // comes up. The killing blow: loot and rare item where it fell, the kill facts, goblin reputation down and that
    // of their enemies (cultists) up.
    [Fact]
    public void DamageStatusEffectsDeathLootAndKillRecords()
    {
        GameObject ear = null, gem = null;
        scene.Add(() =>
        {
            Go("NPCItemDropManager").AddComponent<NPCItemDropManager>();
            ear = EngineLoop.NewPrefab("GoblinEar");
            gem = EngineLoop.NewPrefab("GoblinGem");
            return new EnemyRig("Chief", V(0f, 0f, 3f), setup: r =>
            {
                Sentry(r, 180f);
                r.Stats.maxHealth = 200;
                r.C.myCombatantType = CombatantTypes.Beast;
                r.C.deathGivesReputation = true;
                r.C.enemyFactions = new[] { Factions.Wikkan };
                r.S.optionalEnemyID = "GoblinChief";
                r.S.setNormalFact = "ChiefDown";
                r.S.enemyLoot = r.Enemy.AddComponent<EnemyLootDrop>();
                r.S.enemyLoot.itemDrops = new[] { ear };
                r.S.enemyLoot.rareItemDrop = gem;
                r.S.enemyLoot.rareDropChance = 1f;
            });
        });
        scene.Add(() => new EnemyRig("Knight", V(6f, 0f, 3f), setup: r => { Sentry(r, 180f); r.Stats.enemyDefense = 80; }));
        scene.Add(() => new EnemyRig("Villager", V(-6f, 0f, 3f), setup: r => { Post(r, 180f); r.C.hostileType = HT.CannotFight; }));
        Play();
        EnemyRig chief = rigs[0], knight = rigs[1], villager = rigs[2];
        EnemyHealthBar bar = Single<DelusionGUI>().enemyHealthBar;
        CanvasGroup barGroup = bar.GetComponent<CanvasGroup>();
        int goblinRep = Rep(Factions.Goblin), cultistRep = Rep(Factions.Wikkan);

        Single<DelusionBuffs>().buffData.ApplyPoisonedWeapons(10, 60f);
        Strike(chief, 20, burn: 5, slow: 0.5f);
        int hp = chief.Stats.currentHealth;
        Assert.True(hp < 200);
        Assert.Same(chief.Stats, bar.currentEnemy);
        Assert.Equal(hp / 200f, bar.enemyHealthSlider.value, 3);
        Assert.Equal(1f, barGroup.alpha);
        Assert.True(bar.burnIcon.activeSelf && bar.slowIcon.activeSelf && bar.poisonIcon.activeSelf);
        Assert.False(bar.armourIcon.activeSelf);
        Assert.Equal(0.5f, chief.Animator.speed);
        Wait(3.1f);
        Assert.Equal(hp - 3 * (7 + 4), chief.Stats.currentHealth);
        Until(() => barGroup.alpha == 0f, 15f);
        Assert.Equal(0, chief.Stats.isPoisoned + chief.Stats.isBurned + chief.Stats.isSlowed);
        Assert.Equal(1f, chief.Animator.speed);

        Strike(knight, 20);
        Assert.Equal(knight.Stats.maxHealth - 2 * 8, knight.Stats.currentHealth);
        Assert.True(bar.armourIcon.activeSelf);
        Strike(villager, 20);
        Assert.Equal(villager.Stats.maxHealth, villager.Stats.currentHealth);
        Place(V(-6f, 0f, 2f));
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
        Assert.Same(knight.Stats, bar.currentEnemy);

        Vector3 fell = chief.Enemy.transform.position;
        Strike(chief, 500);
        Assert.True(chief.Stats.enemyIsDying);
        Until(() => !chief.Enemy.activeSelf, 5f);
        Assert.True(Logged("ChiefEnemydied. Killed by player: True"));
        foreach (string loot in new[] { "GoblinEar(Clone)", "GoblinGem(Clone)" })
            Assert.True((GameObject.Find(loot).transform.position - fell).magnitude < 0.5f, loot);
        Assert.Equal(1, IntFact("totalPlayerKills"));
        Assert.Equal(1, IntFact("BeastKilled"));
        Assert.Equal(1, IntFact("GoblinKilled"));
        Assert.True(Facts.GetFact("GoblinChiefKilled", out bool chiefKilled) && chiefKilled);
        Assert.True(Facts.GetFact("ChiefDown", out bool down) && down);
        Assert.Equal(goblinRep - 1, Rep(Factions.Goblin));
        Assert.Equal(cultistRep + 1, Rep(Factions.Wikkan));
    }

    static List<SummonUI> Rows() => Single<DelusionStats>().summonUIParent.GetComponentsInChildren<SummonUI>().ToList();

    // A strong charm entices a goblin: its note, a summon row "Enticed" counting down, and it turns on its kin;
    // the player's next blow ends it and the row goes (mistake: a weak charm fails with its note). A summoned skeleton
    // stands ahead with its row, wastes away and dies with the player. A mercenary asked to follow trails the player;
    // asked to stop, it goes back to its own graph (mistake: a speaker with no controller logs it).
    [Fact]
    public void CharmSummonsAndFollower()
    {
        Host.Extend[BootScene] = s =>
        {
            DelusionPlayerSpell spell = Host.Managers.Select(g => g.GetComponent<DelusionPlayerSpell>()).First(c => c != null);
            GameObject prefabs = EngineLoop.NewPrefab("Summons");
            spell.summonReferences = new[] { new DelusionPlayerSpell.SummonReferences
            {
                type = DelusionPlayerSpell.SummonType.Skeleton, namePoolSize = 4, namePoolPrefix = "SUMMON_SKELETON",
                summonPrefab = new EnemyRig("Skeleton", Vector3.zero, setup: r =>
                {
                    r.C.myFaction = Factions.Player;
                    r.Enemy.AddComponent<SummonMonitor>();
                    r.Enemy.AddComponent<SummonSelfDamage>();
                    r.Enemy.SetActive(false);
                }, parent: prefabs.transform).Spawner,
            } };
        };
        scene.Add(() => new EnemyRig("Thrall", V(40f, 0f, 40f), setup: r => Post(r, 90f)));
        scene.Add(() => new EnemyRig("Kin", V(42f, 0f, 40f), setup: r => Sentry(r, 270f)));
        scene.Add(() => new EnemyRig("Mercenary", V(3f, 0f, 0f), setup: r =>
        {
            r.C.hostileType = HT.Passive;
            r.C.myFaction = Factions.Union;
            Go("Talk", r.Enemy.transform).AddComponent<NPCBase>().enemyController = r.C;
        }));
        scene.Add(() =>
        {
            Single<DelusionPlayerSpell>().summonEffect = Go("SummonEffect", null, false).AddComponent<SpellEffect>();
            Go("Stranger", Go("StrangerRoot").transform).AddComponent<NPCBase>();
            return null;
        });
        Play();
        EnemyRig thrall = rigs[0], kin = rigs[1], merc = rigs[2];
        NPCBase npc = merc.Enemy.GetComponentInChildren<NPCBase>();

        Strike(thrall, 0, charm: 50);
        Assert.Equal(0, thrall.Stats.isCharmed);
        Assert.True(NoteShows("Charm failed."));
        Until(() => !Single<DelusionNote>().noteIsDisplaying, 10f);
        Strike(thrall, 0, charm: 120);
        Assert.Equal(19, thrall.Stats.isCharmed);
        Assert.True(thrall.C.IsCharmed());
        Assert.True(NoteShows("Charm succeeded."));
        Step(2);
        SummonUI row = Rows().Single();
        Assert.Equal("Enticed", row.nameText.text);
        Assert.Equal(19f, row.healthSlider.maxValue);
        Until(() => kin.Stats.currentHealth < kin.Stats.maxHealth, 15f);
        Assert.True(row.healthSlider.value < 19f);
        Strike(thrall, 5);
        Assert.False(thrall.C.IsCharmed());
        Step(2);
        Assert.Empty(Rows());

        Assert.True(Single<DelusionPlayerSpell>().SpellSummon(DelusionPlayerSpell.SummonType.Skeleton));
        EnemyController skeleton = null;
        Until(() => (skeleton = UnityEngine.Object.FindObjectsOfType<EnemyController>().FirstOrDefault(c => c.name == "SkeletonEnemy")) != null, 5f);
        Step(3);
        Assert.True((skeleton.transform.position - V(0f, 1f, 4f)).magnitude < 1.5f);
        row = Rows().Single();
        Assert.StartsWith("Skeleton ", row.nameText.text);
        int full = skeleton.myStats.currentHealth;
        Until(() => skeleton.myStats.currentHealth < full, 2.5f);
        Single<DelusionStats>().TakeDamage(1000, true, false, true);
        Assert.True(skeleton.myStats.enemyIsDying);
        Until(() => !skeleton.gameObject.activeInHierarchy && Rows().Count == 0, 10f);
        Until(() => State == DelusionManager.GameState.RUNNING, 10f);

        npc.SendMessage("FollowPlayer");
        Until(() => merc.C.GetCurrentState() is FollowPlayer, 5f);
        npc.CheckFaction();
        Assert.True(Facts.GetFact("SpeakerIsFollowingPlayer", out bool following) && following);
        Move(0f, 1f);
        Wait(3f);
        Move(0f, 0f);
        Assert.True(Host.Player.transform.position.z > 8f);
        Until(() => (merc.Enemy.transform.position - Host.Player.transform.position).magnitude < 4.5f, 12f);
        npc.SendMessage("StopFollowPlayer");
        Until(() => merc.C.GetCurrentState() is Wander, 5f);
        Assert.Equal("default_passive", merc.C.graph.name);
        Assert.Equal(EnemyController.FollowType.NeverFollows, merc.C.followType);
        GameObject.Find("Stranger").SendMessage("FollowPlayer");
        Assert.True(Logged("Could not find EnemyController."));
    }

    static GameObject Put(string name, Vector3 at, Transform parent = null, bool active = true)
    {
        GameObject g = Go(name, parent, active);
        g.transform.localPosition = at;
        return g;
    }

    // A trap as a level holds it: the trap (lock, use collider), its model's animator (springs on "activate", re-arms
    // through TrapRetracted when it has retracted), the blades' hit collider and the pressure plate (TrapTrigger).
    static Trap BuildTrap(Vector3 at)
    {
        Transform root = Put("SpikeTrap", at, null, false).transform;
        GameObject g = Go("Trap", root);
        g.tag = "RayTrigPick";
        g.AddComponent<BoxCollider>();
        g.AddComponent<QuestObject>();
        g.AddComponent<LockStats>();
        var trap = g.AddComponent<Trap>();
        trap.trapDamage = 20;
        trap.lookTarget = g.transform;
        var c = GameHost.Controller("Armed");
        c.AddState("Sprung", 1.5f);
        c.AddState("Retract", 0.5f).AddBehaviour(ScriptableObject.CreateInstance<TrapRetracted>());
        c.AddTransition("Armed", "Sprung").Trigger("activate");
        c.AddTransition("Sprung", "Retract").ExitTime(1f);
        c.AddTransition("Retract", "Armed").ExitTime(1f);
        trap.trapAnim = Go("TrapModel", root).AddComponent<Animator>();
        trap.trapAnim.runtimeAnimatorController = c;
        trap.weaponCollider = Put("Blades", V(0f, 1f, 0f), root, false);
        trap.weaponCollider.transform.localScale = V(2f, 2f, 2f);
        Trigger<MeshCollider>(trap.weaponCollider);
        trap.weaponCollider.AddComponent<Rigidbody>().isKinematic = true;
        trap.weaponCollider.AddComponent<EnemyWpnCollider>().handCheckTransform = null;
        GameObject plate = Put("Plate", V(0f, 0.5f, 0f), root);
        Trigger<BoxCollider>(plate);
        plate.AddComponent<TrapTrigger>().trapScript = trap;
        root.gameObject.SetActive(true);
        return trap;
    }

    // A spike trap springs on the player stepping on its plate and hurts it a moment later; re-armed after its
    // retract animation, it springs on a player holding the sword raised (no wielder to face: the blow lands in full).
    // Mistake: with no lockpicks, disarming is refused with its note. The training dummy shows damage and DPS, clear
    // after 5 s. A door guard unfolds facing the near player, folds when it is far behind. The crypt wyrm lands (its
    // dialogue shows) when the player comes by, flies off when it leaves, and no longer lands once its quest is done.
    [Fact]
    public void TrapDummyDoorGuardAndCryptWyrm()
    {
        Trap trap = null;
        CombatDummy dummy = null;
        DoorGuard guard = null;
        CryptWyrm wyrm = null;
        scene.Add(() =>
        {
            SwordRig();
            trap = BuildTrap(V(0f, 0f, 5f));
            GameObject d = Put("Dummy", V(20f, 1f, 0f), null, false);
            d.tag = "CombatDummy";
            Trigger<BoxCollider>(d);
            dummy = d.AddComponent<CombatDummy>();
            GameObject panel = Go("DummyPanel", d.transform);
            dummy.damageText = Label("Damage", panel.transform);
            dummy.dpsText = Label("Dps", panel.transform);
            d.SetActive(true);
            GameObject gd = Put("DoorGuard", V(-60f, 0f, 60f), null, false);
            gd.transform.rotation = Facing(180f);
            gd.AddComponent<Animator>();
            gd.AddComponent<SFXPool>();
            guard = gd.AddComponent<DoorGuard>();
            guard.headtrackRoot = Put("Head", V(0f, 2f, 0f), gd.transform).transform;
            gd.SetActive(true);
            Transform w = Put("CryptWyrm", V(40f, 0f, -40f), null, false).transform;
            GameObject perch = Go("Wyrm", w);
            Trigger<BoxCollider>(perch).size = V(8f, 4f, 8f);
            wyrm = perch.AddComponent<CryptWyrm>();
            wyrm.wyrmDialogue = Go("WyrmTalk", w, false);
            wyrm.wyrmDialogue.tag = "RayTrigTalk";
            var c = GameHost.Controller("Flying");
            c.AddState("Landed", 1f, loop: true).AddBehaviour(ScriptableObject.CreateInstance<WyrmQuestAnim>());
            c.AddTransition("Flying", "Landed").If("canFly", false);
            c.AddTransition("Landed", "Flying").If("canFly", true);
            wyrm.cryptWyrmAnim = Go("WyrmModel", w).AddComponent<Animator>();
            wyrm.cryptWyrmAnim.runtimeAnimatorController = c;
            w.gameObject.SetActive(true);
            return null;
        });
        Play();
        float health = Health;
        Place(V(0f, 1f, 5f));
        Step(2);
        Assert.False(trap.isReady);
        Assert.Equal(health, Health);
        Until(() => Health < health, 2f);
        Until(() => trap.isReady, 4f);

        Place(V(0f, 1f, 0f));
        DrawSword();
        Hold("Block");
        health = Health;
        Place(V(0f, 1f, 5f));
        Until(() => Health < health, 3f);
        Release("Block");
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));

        Single<DelusionStats>().characterStats.picks = 0;
        trap.gameObject.SendMessage("PlayerUse");
        Assert.True(NoteShows("You have no lockpicks."));
        Assert.True(trap.GetComponent<LockStats>().isLocked);

        GameObject panel = dummy.damageText.transform.parent.gameObject;
        Assert.False(panel.activeSelf);
        foreach (int blow in new[] { 10, 20, 30 })
        {
            Swing(dummy.transform.position, blow);
            Wait(0.3f);
        }
        Assert.True(panel.activeSelf);
        Assert.Equal("60", dummy.damageText.text);
        Assert.InRange(int.Parse(dummy.dpsText.text), 12, 60);
        Wait(5.5f);
        Assert.False(panel.activeSelf);
        Assert.Equal("0", dummy.dpsText.text);

        Animator guardAnim = guard.GetComponent<Animator>();
        Assert.False(guardAnim.GetBool("Open"));
        Place(V(-60f, 1f, 40f));
        Until(() => guardAnim.GetBool("Open") && guardAnim.GetBool("Front"), 3f);
        Wait(1f);
        Vector3 toPlayer = (Host.Player.transform.position - guard.headtrackRoot.position).normalized;
        Assert.True(Vector3.Angle(guard.headtrackRoot.forward, toPlayer) < 10f);
        Place(V(-60f, 1f, 100f));
        Until(() => !guardAnim.GetBool("Open") && !guardAnim.GetBool("Front"), 3f);

        Assert.False(wyrm.wyrmDialogue.activeSelf);
        Place(V(40f, 1f, -40f));
        Until(() => wyrm.wyrmDialogue.activeSelf, 3f);
        Assert.True(wyrm.wyrmHasLanded);
        Place(V(40f, 1f, -20f));
        Until(() => !wyrm.wyrmDialogue.activeSelf, 3f);
        Facts.SetFact("wyrmComplete", true);
        Place(V(40f, 1f, -40f));
        Wait(2f);
        Assert.False(wyrm.wyrmHasLanded);
        Assert.Equal("Untagged", wyrm.wyrmDialogue.tag);
    }
}

/*
 * Builds the title, music, credits and main play scenes in code instead of loading authored
 * content. BuildMain lays a floor, then calls BuildPlayer and BuildSpawnPoints, which fill the
 * Player, PlayerCamera, animator and SpawnPoints fields for later use, and adds WorldStartScript
 * last. Objects that need wiring are activated only after all their fields are set, so components
 * added while inactive run Awake and OnEnable with their references already in place. Each builder
 * is virtual, so a subclass can replace one scene while keeping the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Delusion.Example.Ui;

namespace Delusion.Example
{
    // The scenes the game loads by name: title, music, main play (player rig, floor, spawn points; no levels), credits.
    public partial class GameHost
    {
        /// <summary>
        /// These stay null until BuildPlayer runs; the animators are the ones Weapon and
        /// BuildPlayer create for each hand-held item.
        /// </summary>
        public GameObject Player, PlayerCamera;
        public Animator SwordAnimator, BowAnimator, DaggerAnimator, GswordAnimator, SpellBookAnimator;
        public SpawnPointManager SpawnPoints;

        public virtual void BuildMenu(Scene scene) => Go("TitleScreenScene").AddComponent<TitleScreenScene>();

        // MusicMommy: one region entry per master region, each with a base clip named after the region.
        public virtual void BuildAudio(Scene scene)
        {
            GameObject g = Go("MusicMommy", null, false);
            g.AddComponent<MusicMommyAudioPool>();
            var mommy = g.AddComponent<MusicMommy>();
            var regions = new List<MusicMommyRegionData>();
            // Enum.GetNames gives one name per enum member, so an enum of N regions yields N
            // database entries; the airship region is built separately and is not among them.
            foreach (string region in Enum.GetNames(typeof(DreadMasterRegions))) regions.Add(Region(region));
            mommy.regionDatabase = regions.ToArray();
            mommy.regionAirship = Region("Airship");
            g.SetActive(true);
        }

        static MusicMommyRegionData Region(string name)
        {
            var r = ScriptableObject.CreateInstance<MusicMommyRegionData>();
            // Asset name and label are both the region name, and the clip name adds a prefix, so
            // the airship entry gets the clip "music_Airship".
            r.name = r.regionLabel = name;
            r.baseClip = Clip("music_" + name, 120f);
            return r;
        }

        public virtual void BuildCredits(Scene scene)
        {
            Transform canvas = Canvas("CreditsCanvas");
            // The two labels are children of the credit text object, so they move with it.
            var text = Add<Text>("CreditText", canvas);
            var handler = text.gameObject.AddComponent<CreditTextHandler>();
            handler.creditsEng = Text("creditsEng.txt");
            handler.txtL = Label("Left", text.transform);
            handler.txtR = Label("Right", text.transform);
            var manager = Go("CreditsManager", null, false).AddComponent<CreditsManager>();
            var timeline = ScriptableObject.CreateInstance<PlayableAsset>();
            timeline.duration = 20;
            manager.director.playableAsset = timeline;
            // Unscaled game time keeps the credits timeline running even when Time.timeScale is 0.
            manager.director.timeUpdateMode = DirectorUpdateMode.UnscaledGameTime;
            manager.gameObject.SetActive(true);
        }

        public virtual void BuildMain(Scene scene)
        {
            var floor = Go("Floor");
            // A box 1 unit tall centred at y = -0.5 puts the floor's top at y = 0, and its 400 by
            // 400 size spans -200 to 200 on x and z.
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            floor.AddComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
            BuildPlayer();
            BuildSpawnPoints();
            Go("WorldStartScript").AddComponent<WorldStartScript>();
        }

        // DreadPlayer, its camera PlayerCamera and the hand rigs, at the depths the animator behaviours look them up.
        public virtual void BuildPlayer()
        {
            Player = Go("DreadPlayer", null, false);
            Player.tag = "Player";
            // With the controller's height of 2 centred on the object, a centre at y = 1 puts the
            // feet on the floor's top at y = 0.
            Player.transform.position = new Vector3(0f, 1f, 0f);
            var cc = Player.AddComponent<CharacterController>();
            cc.height = 2f;
            cc.radius = 0.5f;
            var move = Player.AddComponent<PlayerMove>();
            var anims = Player.AddComponent<PlayerAnimations>();
            var steps = Player.AddComponent<PlayerFootsteps>();
            Player.AddComponent<PlayerAgent>();

            PlayerCamera = Go("PlayerCamera", Player.transform);
            PlayerCamera.tag = "MainCamera";
            PlayerCamera.transform.localPosition = new Vector3(0f, 0.7f, 0f);
            // This renders every layer except LoreSpecs. If no layer has that name, NameToLayer
            // returns -1, and C# masks the shift count of 1 << -1 to 31, so layer 31 is hidden
            // instead.
            PlayerCamera.AddComponent<Camera>().cullingMask = ~(1 << LayerMask.NameToLayer("LoreSpecs")); // the lore layer shows through the specs only
            var look = PlayerCamera.AddComponent<PlayerLook>();
            PlayerCamera.AddComponent<PlayerRaycast>().distanceToSee = 3f;
            var shake = PlayerCamera.AddComponent<CameraShake>();

            move.controller = cc;
            move.playerLook = look;
            var damage = Go("PlayerDamage", Player.transform);
            damage.tag = "PlayerDamage";
            var damageBody = damage.AddComponent<CapsuleCollider>(); // wraps the body: projectiles reach it first
            damageBody.isTrigger = true;
            // A radius of 0.7 and height of 2.4, against the controller's 0.5 and 2, put the
            // trigger 0.2 beyond the body on every side.
            damageBody.radius = 0.7f;
            damageBody.height = 2.4f;
            move.playerDamageObj = damage;
            var regionTrigger = Go("RegionTrigger", Player.transform);
            regionTrigger.tag = "RegionTrigger";
            regionTrigger.AddComponent<SphereCollider>().isTrigger = true;
            // The kinematic Rigidbody lets the sphere receive trigger messages for its
            // RegionDetector without physics forces moving it.
            regionTrigger.AddComponent<Rigidbody>().isKinematic = true;
            move.regionTrigger = regionTrigger.AddComponent<RegionDetector>();
            move.regionTrigger.enabled = false;

            look.playerBody = Player.transform;
            look.defaultPos = Go("DefaultCamPos", Player.transform).transform;
            // The standing position copies the camera's 0.7 offset, and crouching lowers it to
            // 0.2, which is 0.5 below.
            look.defaultPos.localPosition = PlayerCamera.transform.localPosition;
            look.crouchPos = Go("CrouchCamPos", Player.transform).transform;
            look.crouchPos.localPosition = new Vector3(0f, 0.2f, 0f);
            shake.playerLook = look;

            steps.playerMove = move;
            steps.leftfoot = Add<AudioSource>("LeftFoot", Player.transform);
            steps.rightfoot = Add<AudioSource>("RightFoot", Player.transform);
            steps.defaultFootsteps = ScriptableObject.CreateInstance<FootstepTextures>();
            // Only this one footstep clip is set up as the default footstep sound.
            steps.defaultFootsteps.footsteps = new[] { Clip("footstep", 0.3f) };

            anims.camShakeScript = shake;
            Transform hands = Go("Hands", PlayerCamera.transform).transform;
            // The shake is applied to the Hands transform under the camera, not to the camera
            // itself, so the held weapons and the block effect shake while the view does not.
            shake.camTransform = hands;
            Transform weapons = Go("Weapons", hands).transform;
            // The idle names differ for each weapon and become the default state of its
            // controller, so animator behaviours look up states by these exact names.
            anims.swordWeapon = Weapon("Sword", weapons, "idle", out SwordAnimator);
            anims.bowWeapon = Weapon("Bow", weapons, "idle_bows", out BowAnimator);
            anims.daggerWeapon = Weapon("Dagger", weapons, "idle_DaggersAlt", out DaggerAnimator);
            anims.gswordWeapon = Weapon("GreatSword", weapons, "idle_GSwords", out GswordAnimator);
            anims.spellBook = Go("SpellBook", hands);
            SpellBookAnimator = anims.spellBook.AddComponent<Animator>();
            SpellBookAnimator.runtimeAnimatorController = Controller("closed");
            anims.blockSpellEffect = Add<SpellEffect>("BlockSpellEffect", hands);
            anims.effectParent = Go("Effects", PlayerCamera.transform);
            var impact = Go("ImpactParticles", anims.effectParent.transform);
            impact.AddComponent<ParticleSystem>();
            impact.AddComponent<AudioSource>();
            anims.ImpactParticles = new[] { impact };
            Transform fx = anims.effectParent.transform;
            anims.spellVignette = Go("SpellVignette", fx);
            anims.spellWall = Go("SpellWall", fx);
            anims.spellSpiral = Go("SpellSpiral", fx);
            anims.spellSpiralGlyphs = Go("SpellSpiralGlyphs", fx);
            anims.spellWallGlyphs = Go("SpellWallGlyphs", fx);
            anims.smokePuffEffect = Add<ParticleSystem>("SmokePuff", fx);
            Player.SetActive(true);
        }

        // A hand-held weapon: PlayerWpn and its Animator on one object, one model per rarity tier.
        static PlayerWpn Weapon(string name, Transform parent, string idle, out Animator animator)
        {
            GameObject g = Go(name, parent);
            var wpn = g.AddComponent<PlayerWpn>();
            animator = g.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller(idle);
            wpn.weaponParent = new[] { g };
            // Tier models are named after the weapon plus the tier, so the voidsteel models of the
            // bow are "Bow_Void" and "Bow_Void2". Each weapon gets seven tiers of two models, 14
            // children under its own object, and that object is the only entry in weaponParent.
            GameObject Tier(string tier) => Go(name + "_" + tier, g.transform);
            wpn.rusty = new[] { Tier("Rusty"), Tier("Rusty2") };
            wpn.steel = new[] { Tier("Steel"), Tier("Steel2") };
            wpn.fine = new[] { Tier("Fine"), Tier("Fine2") };
            wpn.emberian = new[] { Tier("Emberian"), Tier("Emberian2") };
            wpn.clockwork = new[] { Tier("Clockwork"), Tier("Clockwork2") };
            wpn.voidsteel = new[] { Tier("Void"), Tier("Void2") };
            wpn.shroom = new[] { Tier("Shroom"), Tier("Shroom2") };
            return wpn;
        }

        // An animator controller whose default state is an idle loop of that (clip) name; jobs add their states.
        public static RuntimeAnimatorController Controller(string idle)
        {
            var c = new RuntimeAnimatorController();
            // The single state is given a length of 1 and set to loop, so the controller has a
            // valid default before other states are added.
            c.AddState(idle, 1f, loop: true);
            return c;
        }

        public virtual void BuildSpawnPoints()
        {
            var g = Go("SpawnPointManager", null, false);
            SpawnPoints = g.AddComponent<SpawnPointManager>();
            Transform Point(string name)
            {
                Transform t = Go(name, g.transform).transform;
                // Every point sits at (0, 1, 0), the player's starting centre, so respawning
                // anywhere puts the player back on the floor in the same place.
                t.position = new Vector3(0f, 1f, 0f);
                return t;
            }
            SpawnPoints.gameStartSpawn = Point("GameStartSpawn");
            SpawnPoints.quickStartSpawn = Point("QuickStartSpawn");
            // This first death point is the only one added to deathRespawnPoints, and it is also
            // the default.
            var death = Point("DeathRespawn").gameObject.AddComponent<DeathRespawnPoint>();
            death.spawnPointName = "DeathRespawn";
            death.spawnPointTransform = death.transform;
            SpawnPoints.deathRespawnPoints.Add(death);
            SpawnPoints.defaultDeathSpawn = death;
            var crystal = Point("SaveCrystal").gameObject.AddComponent<CrystalSavePoint>();
            crystal.crystalSaveID = "SaveCrystal";
            crystal.spawnPointTransform = crystal.transform;
            SpawnPoints.crystalPoints.Add(crystal);
            SpawnPoints.defaultCrystal = crystal;
            var portal = Point("AcademyPortal").gameObject.AddComponent<TransitAcademyPortal>();
            portal.spawnPointTransform = portal.transform;
            SpawnPoints.academyPortals.Add(portal);
            SpawnPoints.defaultAcademyPortal = portal;
            // Points made here get a name and transform like the first one but are not added to
            // deathRespawnPoints; they are reached only through the fields below.
            DeathRespawnPoint Death(string name)
            {
                var d = Point(name).gameObject.AddComponent<DeathRespawnPoint>();
                d.spawnPointName = name;
                d.spawnPointTransform = d.transform;
                return d;
            }
            SpawnPoints.tutorialRespawnOne = Death("TutorialRespawnOne");
            SpawnPoints.tutorialRespawnTwo = Death("TutorialRespawnTwo");
            SpawnPoints.chainedGodRespawn = Death("ChainedGodRespawn");
            SpawnPoints.oldChainedGodRespawn = Death("OldChainedGodRespawn");
            // Activation comes after all lists and defaults are filled, so the manager and points
            // see their data when they wake.
            g.SetActive(true);
        }
    }
}

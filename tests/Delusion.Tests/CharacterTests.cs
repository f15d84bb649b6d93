using System;
using System.Collections.Generic;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using Xunit;
using static Delusion.Example.Ui;

// Shared by the character tests: a new game played through character creation (youth Might, career Guile,
// downfall Wisdom), the notes shown and the log, and the scene pieces the jobs use.
public abstract class CharacterTest : HostTest
{
    protected readonly List<string> Notes = new List<string>(), Logs = new List<string>();

    protected void Play(Action<GameObject> scene = null)
    {
        Debug.ConsoleOutput = false;
        Application.logMessageReceived += (m, s, t) => Logs.Add(t + ": " + m);
        if (scene != null) Host.Extend[GameHost.MainScene] = s => scene(Go("CharacterScene"));
        Assert.True(Host.Boot());
        Assert.True(Host.NewGame());
        Assert.True(GameHost.RunUntil(() => GameHost.FindClickable("QuestNoteExit") != null, 10f));
        WatchNotes(Notes);
        CreateCharacter(pause: 2f / 60f);   // clicks 2 frames apart: the vitals test's fatigue timing depends on it
    }

    protected static DelusionStats St => MonoSingleton<DelusionStats>.Instance;
    protected static CharacterStats Cs => St.characterStats;
    protected static FactDB Facts => MonoSingleton<DelusionSave>.Instance.Facts;
    protected static int Int(string key) { Facts.GetFact(key, out int v); return v; }
    protected static string Hud(string text) => GameHost.Screen().FirstOrDefault(l => l.Contains("/" + text + ":"))?.Split(": ").Last();
    protected bool Noted(string text) => Notes.Any(n => n.Contains(text));
    // A note that may not stack is dropped while another shows: wait until none shows.
    protected static void Quiet() => Assert.True(GameHost.RunUntil(() => !MonoSingleton<DelusionNote>.Instance.noteIsDisplaying, 30f));
    protected bool Logged(string text) => Logs.Any(n => n.Contains(text));

    // A usable thing 1.5 m in front of the player's eyes, its collider tagged for the use ray.
    protected static GameObject Usable(string name, Transform parent, string tag = "RayTrig")
    {
        GameObject g = Go(name, parent);
        g.transform.position = new Vector3(0f, 1.7f, 1.5f);
        g.tag = tag;
        g.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
        g.AddComponent<QuestObject>();
        return g;
    }

    // Puts the thing 1.5 m in front of the player's eyes (anything else there aside) and presses Interact.
    protected static void Use(GameObject g)
    {
        Transform eye = Camera.main.transform;
        Vector3 spot = eye.position + eye.forward * 1.5f;
        foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
            if (c.gameObject != g && (c.transform.position - spot).magnitude < 0.6f) c.transform.position += Vector3.right * 50f;
        g.transform.position = spot;
        g.transform.rotation = eye.rotation;
        GameHost.Step(2);
        GameHost.Press("Interact");
        GameHost.Step(3);
    }

    protected static ItemInstance Equip(string id, EquippedSlot slot, ItemRarity rarity = ItemRarity.Poor)
    {
        DelusionInventory inv = MonoSingleton<DelusionInventory>.Instance;
        inv.StoreItem(inv.CreateItem(id, rarity, 1), ItemPopupMode.NoNote);
        ItemInstance item = inv.GetItemFromInvAnyRarity(id);
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(item, slot);
        GameHost.Step(2);
        return item;
    }

    // The journal (found in the first cell) taken, then opened with the Inventory action.
    protected static void OpenJournal()
    {
        DelusionInventory inv = MonoSingleton<DelusionInventory>.Instance;
        if (inv.GetItemFromInvAnyRarity("journal") == null) inv.StoreItem(inv.CreateItem("journal", ItemRarity.Poor, 1), ItemPopupMode.NoNote);
        GameHost.Press("Inventory");
        GameHost.Wait(0.5f);
        Assert.Equal(DelusionManager.GameState.CHARPANELS, GameHost.State);
    }

    // Walks straight ahead (or back) until the player reaches z.
    protected static void WalkTo(float z)
    {
        Transform player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false).transform;
        bool forward = player.position.z < z;
        GameHost.Move(0f, forward ? 1f : -1f);
        GameHost.RunUntil(() => forward ? player.position.z >= z : player.position.z <= z, 20f);
        GameHost.Move(0f, 0f);
        GameHost.Wait(0.3f);
    }

    // A stretch of play in coarse frames (standing still), for jobs that take minutes of game time.
    protected static void PlayFor(float seconds)
    {
        float frame = EngineLoop.FrameTime, fixedStep = Time.fixedDeltaTime;
        EngineLoop.FrameTime = Time.fixedDeltaTime = 0.5f;
        GameHost.Wait(seconds);
        EngineLoop.FrameTime = frame;
        Time.fixedDeltaTime = fixedStep;
    }
}

// Records each note as DelusionNote shows it.
public class CharacterTests : CharacterTest
{
    // A blade (a trap's or enemy's weapon collider) that hits the player's damage trigger when switched on.
    static EnemyWpnCollider Blade(Transform parent, int damage)
    {
        GameObject g = Go("Blade", parent, false);
        g.transform.position = new Vector3(0f, 1f, 0f);
        g.AddComponent<BoxCollider>().isTrigger = true;
        g.AddComponent<Rigidbody>().isKinematic = true;
        var blade = g.AddComponent<EnemyWpnCollider>();
        blade.damage = damage;
        blade.handCheckTransform = null;
        return blade;
    }

    static void Swing(EnemyWpnCollider blade)
    {
        blade.ClearHitList();
        blade.gameObject.SetActive(true);
        GameHost.Wait(0.5f);
    }

    static UnityEngine.UI.Slider Bar(string name) => UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Slider>().First(b => b.name == name);

    // An enemy blade hits (defence applied) and god mode ignores it; raising a guard spends stamina and is
    // refused when short (red flash); stamina and a regeneration ring's health come back over time; minutes of
    // play wear the stamina threshold down to fatigue; a fruit heals and lifts the threshold. The HUD follows.
    [Fact]
    public void VitalsDamageHealingRegenStaminaAndFatigue()
    {
        EnemyWpnCollider blade = null;
        GameObject tree = null;
        Play(s =>
        {
            blade = Blade(s.transform, 40);
            tree = Usable("FruitTree", s.transform);
            var fruit = tree.AddComponent<FruitTree>();
            fruit.healHP = 20;
            fruit.healSP = 30;
            fruit.fruitModel = Go("Fruit", tree.transform);
        });
        Assert.Equal(7, St.CalculateDefencePlusArmour());
        Swing(blade);
        Assert.Equal(101 - 38, Cs.currentHealth);
        Assert.Equal("63 / 123", Hud("healthText"));
        Assert.Equal(63f / 123f, Bar("healthBar").value, 3);
        Assert.Equal(123 * 1.5f, Bar("healthBar").GetComponent<RectTransform>().sizeDelta.x);
        MonoSingleton<DelusionManager>.Instance.GodMode();
        Swing(blade);
        Assert.Equal(63, Cs.currentHealth);
        MonoSingleton<DelusionManager>.Instance.GodMode();

        Equip("sword", EquippedSlot.Weapon1);
        GameHost.Press("HolsterWeapon");
        GameHost.Wait(1f);
        var flash = UnityEngine.Object.FindObjectOfType<StaminaUI_FlashRed>().redFlash1;
        GameHost.Hold("Block");
        Assert.Equal(81, Cs.currentStamina);
        Assert.Equal(0f, flash.alpha);
        GameHost.Wait(45f);
        Assert.Equal(1, Cs.currentStamina);
        Assert.True(GameHost.RunUntil(() => flash.alpha > 0.5f, 3f));
        Assert.Equal(1, Cs.currentStamina);
        GameHost.Release("Block");

        Equip("ringRejuvinate", EquippedSlot.Ring1);
        GameHost.Wait(10f);
        Assert.Equal("101 / 101", Hud("stamText"));
        Assert.InRange(Cs.currentHealth, 63 + 5, 63 + 10);

        PlayFor(26 * 60f + 20f);
        Assert.Equal(50.5f, Cs.staminaThreshold);
        Assert.True(MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Fatigue"));
        Assert.Equal(2, Cs.might.GetValue());
        Assert.Equal("50 / 101", Hud("stamText"));
        Assert.EndsWith(" / 112", Hud("healthText"));

        Swing(blade);
        float hurt = Cs.currentHealth;
        Assert.InRange(hurt, 112 - 40, 112 - 30);
        Use(tree);
        Assert.InRange(Cs.currentHealth, hurt + 20, hurt + 21);
        Assert.Equal(80.5f, Cs.staminaThreshold);
        Assert.False(St.playerIsFatigued);
        Assert.Equal(3, Cs.might.GetValue());
        Assert.Contains("You eat the fruit and feel better.", Notes);
    }

    static ItemPickup Pickup(Transform parent, string name, float z, ItemInstance.InstantUse use, int amount)
    {
        GameObject g = Go(name, parent);
        g.transform.position = new Vector3(0f, 1f, z);
        g.AddComponent<BoxCollider>().isTrigger = true;
        var p = g.AddComponent<ItemPickup>();
        p.itemInstance = new ItemInstance { itemInstanceID = use == ItemInstance.InstantUse.Pick ? "lockpick" : "coin", instantUse = use, amount = amount };
        p.itemModel = Go("Model", g.transform);
        return p;
    }


    // Walking over coin and lockpick pickups (notes, HUD counters, facts), picks clamped at the most the
    // lockpick skill carries and a full pouch refusing the next pickup, which stays; an NPC's price paid in coin
    // and refused when short.
    [Fact]
    public void CoinsAndLockpicksGainedSpentClampedAndFullPicksRefused()
    {
        ItemPickup[] p = null;
        CharTransaction seller = null;
        Play(s =>
        {
            p = new[] { Pickup(s.transform, "Purse", 3f, ItemInstance.InstantUse.Coin, 25), Pickup(s.transform, "Coin", 5f, ItemInstance.InstantUse.Coin, 1),
                Pickup(s.transform, "PickBundle", 7f, ItemInstance.InstantUse.Pick, 20), Pickup(s.transform, "Pick", 9f, ItemInstance.InstantUse.Pick, 3) };
            seller = Go("Seller", s.transform).AddComponent<CharTransaction>();
            seller.transactionCost = CharTransaction.TransactionCost.coin;
            seller.coinCost = 20;
            seller.transactionReward = CharTransaction.TransactionReward.item;
            seller.itemRewardID = "potionHealth";
        });
        WalkTo(5.5f);
        Assert.Equal(26, Cs.coin);
        Assert.Equal(26, Int("playerCoin"));
        Assert.Equal("26", Host.HudCanvas.GetComponentsInChildren<CoinCounterDisplay>()[0].coinText.text);
        WalkTo(7.5f);
        Assert.True(GameHost.RunUntil(() => !MonoSingleton<DelusionNote>.Instance.noteIsDisplaying, 30f));
        WalkTo(9.5f);
        Assert.Equal(15, Cs.maxPicks);
        Assert.Equal(15, Cs.picks);
        Assert.Equal(15, Int("playerPicks"));
        Assert.True(Facts.GetFact("PicksFull", out bool full) && full);
        Assert.Equal("15/15", LockpickCounterDisplay.instance.lockpickText.text);
        Assert.True(p[3].respawn.IsActive());
        Assert.True(p[3].itemModel.activeSelf);
        Assert.False(p[2].itemModel.activeSelf);
        GameHost.Wait(20f);
        foreach (string n in new[] { "Gained 25 coins", "Gained 1 coin", "Gained 20 lockpicks", "You cannot carry any more lockpicks." })
            Assert.Contains(n, Notes);

        Assert.True(seller.Transaction(0));
        Assert.Equal(6, Cs.coin);
        Assert.NotNull(MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("potionHealth"));
        Assert.False(seller.Transaction(0));
        Assert.Equal(6, Cs.coin);
        Assert.True(Facts.GetFact("TransactionReq", out bool met) && !met);
        GameHost.Wait(10f);
        Assert.Contains("Lost 20 coins", Notes);
    }

    // Glimmer pickups turn into delusions (then only glimmers once the cost rises), the journal's level-up
    // buttons raise a core stat until 10 and while delusions last (then refuse), and a respec shrine gives back the
    // same delusions each time, the lifetime totals unchanged.
    [Fact]
    public void GlimmersToDelusionsLevelUpAndRespec()
    {
        GameObject shrine = null;
        Play(s =>
        {
            Pickup(s.transform, "GlimmerPile", 3f, ItemInstance.InstantUse.Delusion, 12);
            Pickup(s.transform, "Glimmer", 5f, ItemInstance.InstantUse.Delusion, 1);
            shrine = Usable("RespecShrine", s.transform);
            shrine.AddComponent<ResetGlimmers>();
            shrine.transform.position += Vector3.right * 50f;
        });
        WalkTo(3.5f);
        Assert.Equal(12, Cs.delusions);
        WalkTo(5.5f);
        Assert.Equal(12, Cs.delusions);
        Assert.Equal(1, Cs.glimmers);
        Assert.Equal(13, Cs.totalGlimmersGained);
        OpenJournal();
        Assert.True(GameHost.Click("CharacterTab"));
        Assert.Equal("12", Hud("delusionAmt"));
        Assert.Equal("1", Hud("glimmersNeeded"));
        Assert.Equal("3", Hud("MightValue"));
        for (int i = 0; i < 7; i++) Assert.True(GameHost.Click("LevelUpMight"));
        Assert.Equal(10, Cs.might.GetValue(false));
        Assert.Equal("10", Hud("MightValue"));
        Assert.False(GameHost.Click("LevelUpMight"));
        Assert.Equal(5, Cs.delusions);
        for (int i = 0; i < 5; i++) Assert.True(GameHost.Click("LevelUpGuile"));
        Assert.Equal(6, Cs.guile.GetValue(false));
        Assert.False(GameHost.Click("LevelUpWisdom"));
        Assert.Equal(0, Cs.delusions);
        Assert.Equal(12, Cs.totalAttributePoints);
        Assert.True(Facts.GetFact("DelusionAchievement1", out bool ach) && ach);
        Assert.Contains("Stat levelled up: Guile", MonoSingleton<DelusionNote>.Instance.consoleText.text);
        GameHost.Press("Inventory");
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);

        for (int respec = 0; respec < 2; respec++)
        {
            Use(shrine);
            Assert.Equal(6, Cs.delusions);
            Assert.Equal(1, Cs.glimmers);
            Assert.Equal(1, Cs.might.GetValue(false));
            Assert.Equal(1, Cs.guile.GetValue(false));
            Assert.Equal(13, Cs.totalGlimmersGained);
            Assert.Equal(12, Cs.totalDelusions);
        }
        GameHost.Wait(10f);
        Assert.Contains("A new delusion! Spend it in your journal.", Notes);
        Assert.Contains("Glimmers gained.", Notes);
    }

    // A door the faction lock bars: its animator rests closed, barred or open; opening ends in DoorOpenFront.
    static DoorsDelusion Door(Transform parent, float z)
    {
        GameObject g = Go("FactionDoor", parent, false);
        g.transform.position = new Vector3(0f, 1.7f, z);
        g.tag = "RayTrigDoor";
        g.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
        var door = g.AddComponent<DoorsDelusion>();
        door.doorStats = g.AddComponent<DoorsDelusionStats>();
        door.lookTarget = null;
        var c = new RuntimeAnimatorController();
        c.AddState("Closed", 1f, loop: true);
        c.AddState("barrierClosed", 1f, loop: true);
        c.AddState("openingFront", 0.5f).AddEvent(1f, "DoorOpenFront");
        c.AddState("openFront", 1f, loop: true);
        c.AddTransition("openingFront", "openFront").ExitTime(1f);
        door.doorAnim = g.AddComponent<Animator>();
        door.doorAnim.runtimeAnimatorController = c;
        g.SetActive(true);
        return door;
    }

    static FactionReputations Rep(Factions f) => MonoSingleton<DelusionRegions>.Instance.CheckFactionReputation(f);

    // Reputation changed through DelusionRegions moves through the tiers (a note on each rise, the faction fact,
    // clamped at the ends, no entry for no faction); a faction lock bars its door to a stranger and lets a friend
    // through; a cultist hood disguises the player from the cult, which is hostile otherwise.
    [Fact]
    public void FactionReputationTiersLocksAndDisguise()
    {
        DoorsDelusion door = null;
        Play(s =>
        {
            door = Door(s.transform, 4f);
            GameObject gate = Go("FactionGate", s.transform);
            gate.transform.position = new Vector3(0f, 1f, 2.5f);
            var box = gate.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(3f, 2f, 1f);
            var lockScript = gate.AddComponent<FactionLock>();
            lockScript.factionOwner = Factions.Union;
            lockScript.doorsDelusion = door;
        });
        DelusionRegions regions = MonoSingleton<DelusionRegions>.Instance;
        WalkTo(2.5f);
        Assert.Equal(DoorsDelusionStats.IsLocked.Barred, door.doorStats.isLocked);
        Assert.True(GameHost.RunUntil(() => Noted("They will not let you through."), 5f));
        Quiet();
        Use(door.gameObject);
        Assert.True(door.IsClosed());
        Assert.True(GameHost.RunUntil(() => Noted("The door is barred from the other side."), 10f));
        WalkTo(0f);

        regions.ChangeFactionAllegiance(Factions.Union, 6);
        Assert.Equal(FactionReputations.Accepted, Rep(Factions.Union));
        Assert.True(GameHost.RunUntil(() => Noted("The Union now see you as Accepted"), 10f));
        regions.ChangeFactionAllegiance(Factions.Union, 6);
        Assert.Equal(FactionReputations.Friendly, Rep(Factions.Union));
        Assert.Equal(12, Int("FactionUnion"));
        Assert.True(GameHost.RunUntil(() => Noted("The Union now see you as Friendly"), 10f));
        WalkTo(2.5f);
        Assert.Equal(DoorsDelusionStats.IsLocked.Unbarred, door.doorStats.isLocked);
        Use(door.gameObject);
        Assert.True(GameHost.RunUntil(() => !door.IsClosed() && door.doorAnim.GetCurrentAnimatorStateInfo(0).IsName("openFront"), 3f));
        WalkTo(0f);

        int notes = Notes.Count;
        regions.ChangeFactionAllegiance(Factions.Union, -40);
        Assert.Equal(-20, MonoSingleton<DelusionStats>.Instance.CheckFactionRepAsInt(Factions.Union));
        Assert.Equal(FactionReputations.Hated, Rep(Factions.Union));
        Assert.Equal(-20, Int("FactionUnion"));
        regions.ChangeFactionAllegiance(Factions.None, 5);
        Assert.Equal(new[] { "Union,-20" }, Cs.factionList);
        GameHost.Wait(5f);
        Assert.Equal(notes, Notes.Count);

        Assert.True(regions.CheckHostileToPlayer(Factions.Wikkan));
        Assert.False(regions.CheckHostileToPlayer(Factions.ClockworkLoyal));
        ItemInstance hood = Equip("cultistHood", EquippedSlot.Head);
        Assert.False(regions.CheckHostileToPlayer(Factions.Wikkan));
        Assert.True(regions.CheckHostileToPlayer(Factions.Goblin));
        MonoSingleton<DelusionEquipment>.Instance.UnequipItem(EquippedSlot.Head);
        Assert.False(hood.isEquipped);
        Assert.True(regions.CheckHostileToPlayer(Factions.Wikkan));
    }

    // A buff shrine: its animator plays "active" once (BuffObjectAnim tells the shrine when it ends).
    static GameObject Shrine(Transform parent, SkillType skill, int amount, float seconds)
    {
        GameObject root = Go("ShrineRoot", parent);
        GameObject g = Usable("BuffShrine", root.transform);
        var shrine = g.AddComponent<BuffObject>();
        shrine.skillType = skill;
        shrine.skillBuffAmt = amount;
        shrine.skullBuffTimer = seconds;
        var c = new RuntimeAnimatorController();
        c.AddState("idle", 1f, loop: true);
        c.AddState("active", 1f).AddBehaviour(ScriptableObject.CreateInstance<BuffObjectAnim>());
        c.AddTransition(null, "active").Trigger("active");
        c.AddTransition("active", "idle").ExitTime(1f);
        shrine.buffObjAnim = g.AddComponent<Animator>();
        shrine.buffObjAnim.runtimeAnimatorController = c;
        return g;
    }

    // The player's hand-held bottle: "drink" on the use trigger, ending the item use.
    static void BottleRig(GameHost host)
    {
        GameObject g = Go("Potion", host.PlayerCamera.transform.Find("Hands"), false);
        var c = new RuntimeAnimatorController();
        c.AddState("idle", 1f, loop: true);
        var done = ScriptableObject.CreateInstance<ItemAnimationComplete>();
        done.animationType = ItemAnimationType.item;
        c.AddState("drink", 2.5f).AddBehaviour(done);
        c.AddTransition(null, "drink").Trigger("use");
        c.AddTransition("drink", "idle").ExitTime(1f);
        g.AddComponent<Animator>().runtimeAnimatorController = c;
        host.Player.GetComponent<PlayerAnimations>().rootPotionObj = g;
    }

    static DelusionBuffs Buffs => MonoSingleton<DelusionBuffs>.Instance;
    static int Count(string buff) => Cs.allBuffs.Count(b => b.buffName == buff);

    static void Drink(string id, ItemRarity rarity)
    {
        Equip(id, EquippedSlot.Useable1, rarity);
        GameHost.Press("Item");
        Assert.True(GameHost.RunUntil(() => MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.Idle, 5f));
    }

    // A shrine's timed charm buff (icon with its cooldown and tooltip, a second use during the animation
    // ignored, a later use replacing it rather than stacking, gone when its time is up); the Underlands' infinite
    // curse lifted by an equipped gas mask; the specs' lore layer; two wines making the player very drunk, then
    // sobering stage by stage.
    [Fact]
    public void TimedStackingInfiniteBuffsDrunkStagesIconsAndAccessories()
    {
        GameObject shrine = null;
        Play(s => { BottleRig(Host); shrine = Shrine(s.transform, SkillType.Charm, 10, 60f); });
        Use(shrine);
        Use(shrine);
        Assert.Equal(1, Count("CHARM"));
        Assert.Equal(15, Cs.charm.GetValue());
        GameHost.Wait(20f);
        Assert.True(GameHost.RunUntil(() => Noted("Boosted: Charm"), 5f));
        var icon = Buffs.cooldownPrefabs[0].GetComponent<BuffCooldownIcon>();
        Assert.True(icon.gameObject.activeInHierarchy);
        Assert.Equal(60f, icon.cooldownSlider.maxValue);
        Assert.InRange(icon.cooldownSlider.value, 35f, 41f);
        Assert.Equal("buffCharm", icon.buffSprite.sprite.name);
        Use(shrine);
        Assert.Equal(1, Count("CHARM"));
        Assert.Equal(15, Cs.charm.GetValue());
        GameHost.Wait(0.5f);
        Assert.InRange(icon.cooldownSlider.value, 59f, 60f);

        OpenJournal();
        Assert.True(GameHost.Click("CharacterTab"));
        GameObject journalIcon = Buffs.cooldownPrefabsJournal[0];
        Assert.True(journalIcon.activeInHierarchy);
        UnityEngine.EventSystems.ExecuteEvents.Execute(journalIcon, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerEnterHandler);
        Assert.Equal("Charm Up", Host.Info.ItemNameText.text);
        Assert.Contains("You are more persuasive.", Host.Info.questDescriptionText.text);
        GameHost.Press("Inventory");

        MonoSingleton<DelusionRegions>.Instance.RegisterMasterRegion(DreadMasterRegions.Underlands);
        GameHost.Step(2);
        OpenJournal();
        GameHost.Press("Inventory");
        Assert.True(Buffs.CheckIfBuffPresent("Curse"));
        Assert.True(Buffs.checkBuffResult.infiniteTimer);
        Assert.Equal(2, Cs.might.GetValue());
        GameHost.Wait(60f);
        Assert.Equal(0, Count("CHARM"));
        Assert.Equal(5, Cs.charm.GetValue());
        Assert.Equal(1, Count("Curse"));
        Assert.Equal("debuffCurse", icon.buffSprite.sprite.name);
        Equip("gasMask", EquippedSlot.Accessory1);
        Assert.False(Buffs.CheckIfBuffPresent("Curse"));
        Assert.Equal(3, Cs.might.GetValue());
        int lore = 1 << LayerMask.NameToLayer("LoreSpecs");
        Assert.Equal(0, Camera.main.cullingMask & lore);
        Equip("specs", EquippedSlot.Accessory2);
        Assert.Equal(lore, Camera.main.cullingMask & lore);
        MonoSingleton<DelusionEquipment>.Instance.UnequipItem(EquippedSlot.Accessory2);
        Assert.Equal(0, Camera.main.cullingMask & lore);

        Quiet();
        Drink("wine", ItemRarity.Poor);
        Assert.Equal(1, Int("PlayerIsDrunk"));
        Assert.True(GameHost.RunUntil(() => Noted("You feel a little tipsy."), 5f));
        Quiet();
        Drink("beer", ItemRarity.Poor);
        Assert.Equal(1, Count("Drunk"));
        Assert.Equal(3, Int("PlayerIsDrunk"));
        Assert.Equal(15 + 6, Cs.damage.GetValue());
        Assert.Equal(25 - 6, Cs.lockpick.GetValue());
        Assert.True(Facts.GetFact("DrunkAchievement", out bool drunkAch) && drunkAch);
        Assert.True(GameHost.RunUntil(() => Noted("You feel very drunk."), 5f));
        Buff drunk = Buffs.GetBuff("Drunk");
        foreach ((float left, int level) in new[] { (19.5f, 3), (11.5f, 2), (5.5f, 1) })
        {
            Assert.True(GameHost.RunUntil(() => drunk.buffCountdown < left, 60f));
            GameHost.Wait(0.3f);
            Assert.Equal(level, drunk.buffValue);
            Assert.Equal(15 + 2 * level, Cs.damage.GetValue());
        }
        Assert.True(GameHost.RunUntil(() => Count("Drunk") == 0, 10f));
        Assert.Equal(0, Int("PlayerIsDrunk"));
        Assert.Equal(15, Cs.damage.GetValue());
        Assert.True(GameHost.RunUntil(() => Noted("You feel sober again."), 5f));
    }

    // After a load: a timed health buff saved with the game counts once when the game is continued, and is gone
    // (the stat back to its base) when its time is up.
    [Fact]
    public void BuffsCountOnceAfterContinuingASave()
    {
        GameObject shrine = null;
        Play(s => { shrine = Shrine(s.transform, SkillType.Health, 10, 60f); });
        Use(shrine);
        Assert.Equal(133, Cs.maxHealth.GetValue());
        SaveAndContinue();
        Assert.Equal(1, Count("HEALTH"));
        Assert.Equal(133, Cs.maxHealth.GetValue());
        GameHost.Wait(61f);
        Assert.Equal(0, Count("HEALTH"));
        Assert.Equal(123, Cs.maxHealth.GetValue());
    }
}

/*
 * Drives conversations end to end through the game host: each test builds its scene in a Play
 * callback (an NPC with a dialogue graph, plus the components its node actions call), then talks,
 * confirms and clicks choice slots. It asserts on screen text lines, game state, inventory, facts
 * and logs. The graphs come from KeeperTree, FollowTree and inline Menu, Line, Branch and Link
 * calls; a menu's "Output Node i" leads to the node linked under that name. Slot and Pick read and
 * click the three visible choice rows, and Next steps past one line. State carries over within a
 * test, so each step relies on the facts and items that earlier steps left.
 */
using System.Collections.Generic;
using Delusion.Example;
using UnityEngine;
using Xunit;

public class DialogueTests : QuestHostTest
{
    /// <summary>
    /// One Confirm completes the typed-out text and the other moves on, so a Next always takes two
    /// presses whichever of the two comes first.
    /// </summary>
    static void Next() { Confirm(); Confirm(); }
    /// <summary>
    /// Gives the first screen line under that choice row, or null when the row shows nothing; the
    /// slash after the number stops "Choice1" from matching a longer row name.
    /// </summary>
    static string Slot(int i) => GameHost.Screen().Find(l => l.Contains("dialogueChoices/Choice" + i + "/"));

    // Clicks the choice slot showing that text, scrolling down a page line at a time until it shows.
    static void Pick(string text)
    {
        // At most eight rounds, each checking the three rows before scrolling once.
        for (int k = 0; k < 8; k++)
        {
            // The comparison with true lets an empty row, whose Slot is null, count as no match.
            for (int i = 1; i <= 3; i++) if (Slot(i)?.EndsWith(text) == true) { Assert.True(GameHost.Click("Choice" + i)); return; }
            // The click result is asserted, so if ChoiceDown cannot be clicked the test fails here
            // instead of using up the remaining rounds.
            Assert.True(GameHost.Click("ChoiceDown"));
        }
        Assert.Fail("no choice " + text);
    }

    // Start: Interact on an NPC (the speaker named on the name plate). Its graph: a fact branch (met before?) into
    // a menu of seven choices, three to a page (scrolled); "ask" hides once picked, "gift" hides by the fact its choice
    // sets; node actions reach the NPC's gift, transaction, charm reward and shop; a charm check fails, passes on luck
    // with the perfume worn, and passes once Persona is raised in the journal; "follow" is refused (logged) by an NPC
    // with no enemy controller and taken by a mercenary; text types out and Confirm completes it, then moves on. The
    // NPC's slight zoom ends with the talk, so a field of view set afterwards holds.
    [Fact]
    public void ConversationWithAnNpcFromInteract()
    {
        // Declared outside the Play callback so that the test body can use what the scene setup
        // created.
        NPCBase npc = null;
        EnemyRig merc = null;
        Play(s =>
        {
            npc = Npc(s.transform, "NPC", KeeperTree());
            npc.fovZoomMultiplier = 0.8f;
            // The deal costs one potionHealth and gives a perfume: after the gift of two, the
            // trade at Choice1 leaves one potion and the perfume in the inventory.
            var trade = npc.gameObject.AddComponent<CharTransaction>();
            trade.transactionCost = CharTransaction.TransactionCost.item;
            trade.itemCostID = "potionHealth";
            trade.transactionReward = CharTransaction.TransactionReward.item;
            trade.itemRewardID = "perfume";
            npc.charm = npc.gameObject.AddComponent<CharCharm>();
            npc.charm.charmFactID = "KeeperCharmed";
            npc.charm.GlimmersGiven = 1;
            npc.gameObject.AddComponent<SaveableObject>();
            npc.shopSpeaker = npc.gameObject.AddComponent<ShopSpeaker>();
            // Restocks the shop with one compass, which the shop screen later lists in its first
            // small slot.
            npc.shopSpeaker.shopRestock = new List<ItemInstance> { new ItemInstance { itemInstanceID = "compass", amount = 1 } };
            // A passive mercenary with its own dialogue object, placed 1.5 m up its local x and
            // linked to its controller both ways; FollowPlayer needs that link to succeed.
            merc = new EnemyRig("Mercenary", new Vector3(3f, 0f, 0f), setup: r =>
            {
                r.C.hostileType = EnemyController.HostileType.Passive;
                r.C.myFaction = Factions.Union;
                r.C.canSpeakToPlayer = true;
                NPCBase talk = Npc(r.Enemy.transform, "Mercenary", FollowTree());
                talk.transform.position = new Vector3(1.5f, 1.7f, 0f);
                talk.NPC_NameTag = "NPC";
                talk.enemyController = r.C;
                r.C.npcDialogueObj = talk.gameObject;
            }, parent: s.transform);
        });
        // Kept inactive until the final part of the test, where the player talks to it.
        merc.Spawner.SetActive(false);
        var stats = MonoSingleton<DelusionStats>.Instance;
        var inv = MonoSingleton<DelusionInventory>.Instance;
        inv.StoreItem(inv.CreateItem("journal", ItemRarity.Poor, 1), ItemPopupMode.NoNote);

        Talk();
        Assert.Equal(DelusionManager.GameState.SPEECH, GameHost.State);
        Assert.Contains("Stranger", GameHost.Screen().Find(l => l.Contains("CharacterName")));
        Assert.False(Shows("What do you need?"));
        Confirm();
        Assert.True(Shows("Good day, traveller. What do you need?"));
        Next();
        Assert.True(Shows("It is quiet here"));
        Assert.True(Bool("MetKeeper"));
        Confirm();
        // Page one of the seven choices: ask, gift and trade. One ChoiceDown moves the list by a
        // single row, so it then shows gift, trade and charm.
        Assert.EndsWith("Tell me about this place.", Slot(1));
        Assert.EndsWith("I want to make a deal.", Slot(3));
        Assert.True(GameHost.Click("ChoiceDown"));
        Assert.EndsWith("Do you have anything for me?", Slot(1));
        Assert.EndsWith("Let me pass without paying.", Slot(3));
        Assert.True(GameHost.Click("ChoiceUp"));
        Assert.EndsWith("Tell me about this place.", Slot(1));

        // Ask is hidden for the rest of this talk once picked, so on return the first row is gift;
        // picking gift sets GotGift and hides it in turn, leaving trade first.
        GameHost.Click("Choice1");
        Next();
        Assert.EndsWith("Do you have anything for me?", Slot(1));
        GameHost.Click("Choice1");
        Assert.Equal(2, Held("potionHealth").amount);
        Next();
        Assert.EndsWith("I want to make a deal.", Slot(1));
        // Choice2 is the charm check. The skill is not over CharmValue 5, so the check fails and
        // the note names 6 as needed.
        GameHost.Click("Choice2");
        Next();
        Assert.True(Shows("[Failure]  Nice try. Pay up."));
        Assert.True(NoteShows("Charm failed. Needed: 6."));
        Confirm();
        GameHost.Click("Choice1");
        Assert.Equal(1, Held("potionHealth").amount);
        Assert.NotNull(Held("perfume"));
        Next();
        // Five choices remain (trade, charm, follow, shop, bye), so two single-row scrolls bring
        // bye into row three.
        Assert.True(GameHost.Click("ChoiceDown"));
        Assert.True(GameHost.Click("ChoiceDown"));
        Assert.EndsWith("Goodbye.", Slot(3));
        GameHost.Click("Choice3");
        Next();
        // Bye has no link onward, so the conversation ends and play resumes.
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
        MonoSingleton<DelusionSettings>.Instance.fieldOfViewSlider.value = 90f;
        GameHost.Wait(1f);
        Assert.Equal(90f, Camera.main.fieldOfView);

        MonoSingleton<DelusionEquipment>.Instance.EquipItem(Held("perfume"), EquippedSlot.Accessory1);
        Talk();
        Next();
        // Ask shows again because its once-selected hiding lasts only for the conversation it was
        // picked in. Gift stays hidden by the GotGift fact, so trade is row two and charm is row
        // three.
        Assert.EndsWith("Tell me about this place.", Slot(1));
        Assert.EndsWith("I want to make a deal.", Slot(2));
        int delusions = stats.characterStats.delusions;
        GameHost.Click("Choice3");
        // Finds the first seed whose first Random.Range(0, 6) is 4 or 5, then reseeds with it so
        // that the next draw repeats that value. The luck pass asserted below relies on such a
        // draw, with the perfume worn.
        for (int seed = 0; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            if (UnityEngine.Random.Range(0, 6) < 4) continue;
            UnityEngine.Random.InitState(seed);
            break;
        }
        Next();
        Assert.True(NoteShows("Charm succeeded by luck. Needed: 6."));
        Assert.True(Shows("[Success]  Fine, go on through."));
        // The pass by luck adds one delusion; the skill pass later leaves the count unchanged.
        Assert.Equal(delusions + 1, stats.characterStats.delusions);
        Confirm();
        // The keeper has no enemy controller, so FollowPlayer only logs. Follow has no link back
        // to the menu, so the talk ends.
        Pick("Come with me.");
        Next();
        Assert.True(WasLogged("Could not find EnemyController."));
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);

        GameHost.Press("Inventory");
        Assert.True(GameHost.Click("CharacterTab"));
        Assert.True(GameHost.Click("LevelUpPersona"));
        GameHost.Press("Inventory");
        // Raised to 10, the charm skill is over CharmValue 5 (the More condition), so the next
        // check passes without luck or a delusion.
        Assert.Equal(10, stats.GetCharmSkill());
        Talk();
        Next();
        GameHost.Click("Choice3");
        Next();
        Assert.True(Shows("[Success]  Fine, go on through."));
        Assert.Equal(delusions, stats.characterStats.delusions);
        Confirm();
        // The shop line also has no onward link; the shop screen opens, and Cancel closes it and
        // returns to play.
        Pick("Show me what you are selling.");
        GameHost.Wait(0.5f);
        Assert.True(Shows("SmallSlot0/Name/Text: Compass"));
        GameHost.Press("Cancel");
        GameHost.Wait(0.5f);
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);

        merc.Spawner.SetActive(true);
        GameHost.Wait(0.5f);
        // Moves the player level with the mercenary's dialogue object, 1.5 m short of it along the
        // flat direction toward it and facing it, so that Talk reaches that NPC.
        Vector3 at = merc.C.npcDialogueObj.transform.position, to = at - Host.Player.transform.position;
        to = new Vector3(to.x, 0f, to.z).normalized;
        Host.Player.transform.SetPositionAndRotation(new Vector3(at.x, 1f, at.z) - to * 1.5f, Quaternion.LookRotation(to));
        Talk();
        Pick("Come with me.");
        Next();
        // With an enemy controller linked, FollowPlayer switches the mercenary to following only
        // the player.
        Assert.True(GameHost.RunUntil(() => merc.C.followType == EnemyController.FollowType.PlayerOnly, 5f));
    }

    /// <summary>
    /// Builds a cinematic whose background sprite carries the given name. A character sprite, named
    /// after the ID, exists only when requested; yard has one and gate has none, which the
    /// activeSelf checks on the character image follow.
    /// </summary>
    static DialogueCinematic Cinematic(string id, string background, bool character)
    {
        var c = ScriptableObject.CreateInstance<DialogueCinematic>();
        c.cinematicID = id;
        c.backgroundSpite = new Sprite { name = background };
        c.midgroundSprite = null;
        c.foregroundSprite = null;
        c.characterSprite = character ? new Sprite { name = id + "Char" } : null;
        return c;
    }

    // Start: Interact on an NPC whose first node starts a dialogue cinematic (its text and choices on the cutscene
    // canvas), a choice continues it with other art, the end of the conversation closes it; an unknown cinematic ID is
    // only logged. Then a vision bottle from the quick slot opens its own dialogue.
    [Fact]
    public void DialogueCinematicAndVisionBottle()
    {
        Play(s =>
        {
            var tree = ScriptableObject.CreateInstance<DialogueTree>();
            DialogueGraphNode menu = Menu(tree, "<NPC><HELLO>", "<NPC><CHOICE_ASK>", "<NPC><CHOICE_BYE>");
            // Entering the menu starts the yard cinematic. Each choice's line then switches it by
            // ID, and "nowhere" is missing from the list on purpose to reach the logged branch.
            menu.OnNodeEnter = new DialogueNodeActionData { Type = EDialogueActionType.CallOnSpeaker, Name = "StartCinematic", Param = "yard" };
            Link(menu, "Output Node 0", Line(tree, "<NPC><PLACE>", EDialogueActionType.CallOnSpeaker, "ContinueCinematic", "gate"));
            Link(menu, "Output Node 1", Line(tree, "<NPC><BYE>", EDialogueActionType.CallOnSpeaker, "ContinueCinematic", "nowhere"));
            Npc(s.transform, "NPC", tree);
        });
        var cine = MonoSingleton<DelusionCinematics>.Instance;
        // The list is set after the scene is built but before any talk, when the cinematic IDs are
        // looked up.
        cine.dialogueCinematics = new[] { Cinematic("yard", "yardBackground", true), Cinematic("gate", "gateBackground", false) };

        Talk();
        Assert.Equal(DelusionCinematics.CinemaState.DialogueCinematic, cine.cinemaState);
        Assert.Equal("yardBackground", cine.cinematicBG.sprite.name);
        Assert.True(cine.cinematicChar.gameObject.activeSelf);
        Assert.Contains(GameHost.Screen(), l => l.Contains("CinematicChoices/CinemaChoice1/Text: Tell me about this place."));
        Assert.True(GameHost.Click("CinemaChoice1"));
        Confirm();
        Assert.Contains(GameHost.Screen(), l => l.Contains("CinematicText: It is quiet here"));
        Assert.Equal("gateBackground", cine.cinematicBG.sprite.name);
        Assert.False(cine.cinematicChar.gameObject.activeSelf);
        Confirm();
        Assert.Equal(DelusionCinematics.CinemaState.Inactive, cine.cinemaState);
        Assert.False(cine.dialogueCutscenesCanvas.gameObject.activeInHierarchy);
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);

        Talk();
        Assert.Equal("yardBackground", cine.cinematicBG.sprite.name);
        Assert.True(GameHost.Click("CinemaChoice2"));
        // An unknown ID only logs and leaves the current art, so the yard background stays.
        Assert.True(WasLogged("Couldn't find CinemaID: nowhere"));
        Assert.Equal("yardBackground", cine.cinematicBG.sprite.name);
        Next();
        Assert.Equal(DelusionCinematics.CinemaState.Inactive, cine.cinemaState);

        var vision = ScriptableObject.CreateInstance<DialogueTree>();
        DialogueGraphNode line = Menu(vision, "<VisionSpeaker><LINE_1>", "<VisionSpeaker><CHOICE_LISTEN>", "<VisionSpeaker><CHOICE_LEAVE>");
        Link(line, "Output Node 0", Line(vision, "<VisionSpeaker><LINE_2>"));
        MonoSingleton<DelusionPlayerActions>.Instance.visionA = vision;
        var inv = MonoSingleton<DelusionInventory>.Instance;
        // Two bottles are stored so that using one can be seen to leave one.
        inv.StoreItem(inv.CreateItem("visionsA", ItemRarity.Poor, 2), ItemPopupMode.NoNote);
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(Held("visionsA"), EquippedSlot.Useable1);
        // Using the quick-slot item opens the vision tree assigned to visionA and consumes one
        // bottle.
        GameHost.Press("Item");
        Assert.True(GameHost.RunUntil(() => GameHost.State == DelusionManager.GameState.SPEECH, 5f));
        Assert.Equal(1, Held("visionsA").amount);
        Pick("Listen.");
        Confirm();
        Assert.True(Shows("dialogueText/DialogueText: Go on, if you must."));
        Confirm();
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);
    }

    /// <summary>
    /// Two choices: follow, which calls FollowPlayer on the speaker, and bye. Neither leads back,
    /// so either one ends the talk.
    /// </summary>
    static DialogueTree FollowTree()
    {
        var tree = ScriptableObject.CreateInstance<DialogueTree>();
        DialogueGraphNode menu = Menu(tree, "<NPC><HELLO>", "<NPC><CHOICE_FOLLOW>", "<NPC><CHOICE_BYE>");
        Link(menu, "Output Node 0", Line(tree, "<NPC><FOLLOW>", EDialogueActionType.CallOnSpeaker, "FollowPlayer"));
        Link(menu, "Output Node 1", Line(tree, "<NPC><BYE>"));
        return tree;
    }

    /// <summary>
    /// Choice indices 0 to 6 are ask, gift, trade, charm, follow, shop and bye; the loop below
    /// links each Output Node to the node at the same index.
    /// </summary>
    static DialogueTree KeeperTree()
    {
        var tree = ScriptableObject.CreateInstance<DialogueTree>();
        DialogueGraphNode menu = Menu(tree, "<NPC><HELLO>", "<NPC><CHOICE_ASK>", "<NPC><CHOICE_GIFT>", "<NPC><CHOICE_TRADE>",
            "<NPC><CHOICE_CHARM>", "<NPC><CHOICE_FOLLOW>", "<NPC><CHOICE_SHOP>", "<NPC><CHOICE_BYE>");
        DialogueGraphNode intro = Line(tree, "<NPC><PLACE>", EDialogueActionType.SetFact, "MetKeeper", "true");
        // On the first talk MetKeeper is unset and the branch goes to intro, which sets the fact
        // and leads to the menu. Later talks go straight to the menu.
        DialogueGraphNode root = Branch(tree, "<NPC><HELLO>", menu, intro);
        root.Branching.FactKey = "MetKeeper";
        root.Branching.FactValue = "true";
        Link(intro, "Output Node 0", menu);

        // Reuses the intro's text without setting the fact, for the ask choice.
        DialogueGraphNode place = Line(tree, "<NPC><PLACE>");
        menu.Choices[0].HideCondition.hideIfSelectedOnce = true;
        DialogueGraphNode gift = Line(tree, "<NPC><GIFT>", EDialogueActionType.CallOnSpeaker, "GiveItem", "potionHealth,2");
        // Gift is shown while GotGift is unset and hidden once it is true; picking the gift sets
        // the fact through OnChoice[1].
        menu.Choices[1].HideCondition = new HideChoiceCondition { FactKey = "GotGift", FactValue = "true", IfFactIsNull = EIfFactIsNull.Reveals };
        menu.OnChoice[1] = new DialogueNodeActionData { Type = EDialogueActionType.SetFact, Name = "GotGift", Param = "true" };
        DialogueGraphNode trade = Line(tree, "<NPC><TRADE>", EDialogueActionType.CallOnSpeaker, "ActivateTransaction", "1");
        DialogueGraphNode pass = Line(tree, "<NPC><CHARM_PASS>", EDialogueActionType.CallOnSpeaker, "CharmSuccess");
        DialogueGraphNode fail = Line(tree, "<NPC><CHARM_FAIL>", EDialogueActionType.CallOnSpeaker, "CharmFail");
        // A charm branch with no text of its own: the first target is taken when the check passes,
        // the second when it fails.
        DialogueGraphNode charm = Branch(tree, "", pass, fail);
        charm.Branching.CheckCharm = true;
        charm.Branching.CharmValue = "5";
        charm.Branching.Condition = EFactValueCondition.More;
        DialogueGraphNode follow = Line(tree, "<NPC><FOLLOW>", EDialogueActionType.CallOnSpeaker, "FollowPlayer");
        DialogueGraphNode shop = Line(tree, "<NPC><SHOP>", EDialogueActionType.CallOnSpeaker, "ActivateShop");
        DialogueGraphNode bye = Line(tree, "<NPC><BYE>");
        DialogueGraphNode[] next = { place, gift, trade, charm, follow, shop, bye };
        for (int i = 0; i < next.Length; i++) Link(menu, "Output Node " + i, next[i]);
        // Follow, shop and bye are left out, so picking any of them ends the conversation.
        foreach (DialogueGraphNode back in new[] { place, gift, trade, pass, fail }) Link(back, "Output Node 0", menu);

        return tree;
    }
}

/*
 * Tests that drive the game through scripted scenes. Each test builds its objects inside Play,
 * then steers the UI through GameHost clicks, key presses and waits. It then checks coin, held
 * items, save data and the text on screen. Static builders put together the objects: NPCs with
 * dialogue graphs, traders, houses, signs and weapon racks. Say walks a talk to a chosen answer,
 * and Small and Named turn an item into the path of a clickable slot. Within a test each step
 * relies on the coin, inventory and open panel left by the steps before it, so steps cannot be
 * reordered freely.
 */
using System.Collections.Generic;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static Delusion.Example.Ui;

public class ShopCraftTests : ItemsTest
{
    /// <summary>
    /// Stores the xUnit output helper in Out; the class itself sets nothing else.
    /// </summary>
    public ShopCraftTests(ITestOutputHelper o) { Out = o; }

    // An NPC the player talks to (its collider tagged for talking), with a dialogue graph as its asset holds it.
    static NPCBase Npc(string tag, DialogueTree tree)
    {
        // The NPC object is created with false and is only switched on later by its callers
        // (Trader, ShopFromDialogue), after its components and fields are in place.
        GameObject g = Go(tag, Go(tag + "Root").transform, false);
        g.AddComponent<BoxCollider>();
        g.AddComponent<QuestObject>();
        var npc = g.AddComponent<NPCBase>();
        npc.NPCTag = tag;
        npc.NPC_NameTag = "NPC";
        npc.dialogueTree = tree;
        // Both look targets are the NPC's own transform, so neither field is left unset.
        npc.lookTarget = npc.secondaryLookTarget = g.transform;
        return npc;
    }

    // A greeting with one choice per (text, speaker call) pair, each choice leading to a line that calls the NPC.
    static DialogueTree Tree(params (string choice, string line, string call, string param)[] choices)
    {
        // The graph exists only in memory and is not loaded from an asset file.
        var tree = ScriptableObject.CreateInstance<DialogueTree>();
        var menu = tree.AddNode<DialogueGraphNode>();
        menu.Text.Default = "<NPC><HELLO>";
        // The loop starts at 1 because output 0 is connected below without being added here; two
        // choices add one output, giving "Output Node 0" and "Output Node 1".
        for (int i = 1; i < choices.Length; i++) menu.AddDialogueOutput();
        menu.Type = EDialogueTransitionType.Input;
        for (int i = 0; i < choices.Length; i++)
        {
            // Choice texts are localisation keys such as "<NPC><CHOICE_SHOP>".
            menu.Choices[i].Default = choices[i].choice;
            var n = tree.AddNode<DialogueGraphNode>();
            n.Text.Default = choices[i].line;
            // An empty call gives action None, so that answer only ends the talk. Otherwise the
            // action is CallOnSpeaker with Name and Param passed as given, for example
            // ("ActivateShop", "") for the merchant.
            n.OnNodeEnter = new DialogueNodeActionData { Type = choices[i].call == "" ? EDialogueActionType.None : EDialogueActionType.CallOnSpeaker, Name = choices[i].call, Param = choices[i].param };
            // Ports are matched by their string names: output i of the greeting feeds the input of
            // answer node i.
            menu.GetOutputPort("Output Node " + i).Connect(n.GetInputPort("Input Node"));
        }
        return tree;
    }

    // Talks to the NPC, picks a choice of its greeting and reads its answer to the end (a shop stays open).
    void Say(NPCBase npc, int choice)
    {
        Use(npc, "RayTrigTalk");
        // Presses Confirm at most six times, 0.2 s apart, until the wanted choice button can be
        // found. This gets the greeting line past whatever typing or paging it needs, and the loop
        // stops early once the button appears.
        for (int i = 0; i < 6 && GameHost.FindClickable("Choice" + choice) == null; i++) { GameHost.Press("Confirm"); GameHost.Wait(0.2f); }
        // The test fails here if the choice cannot be clicked, rather than carrying on with the
        // talk in an unknown state.
        Assert.True(GameHost.Click("Choice" + choice));
        GameHost.Wait(0.3f);
        // Confirms answer lines at most six times. The loop ends once the game leaves SPEECH or
        // once the inventory panel shows, which is how an opened shop ends it, so no further
        // Confirm lands on the shop screen.
        for (int i = 0; i < 6 && GameHost.State == DelusionManager.GameState.SPEECH && !MonoSingleton<DelusionCharPanels>.Instance.inventoryPanel.activeInHierarchy; i++) { GameHost.Press("Confirm"); GameHost.Wait(0.2f); }
    }

    // A shop opened from a dialogue choice, its stock on another object: single items and stacks bought (the
    // amount slider), items sold, the guild mask's bargain, a purchase the player cannot afford refused, and the
    // shop restocked after a day.
    [Fact]
    public void ShopFromDialogue()
    {
        NPCBase npc = null;
        ShopSpeaker shop = null;
        Play(s =>
        {
            // The first choice opens the shop through "ActivateShop" and the second says goodbye
            // with no call; Say(npc, 1) below picks the shop.
            npc = Npc("Merchant", Tree(("<NPC><CHOICE_SHOP>", "<NPC><SHOP>", "ActivateShop", ""), ("<NPC><CHOICE_BYE>", "<NPC><BYE>", "", "")));
            // The stock lives on a separate saveable child object, and the NPC reaches it only
            // through shopSpeaker.
            GameObject stall = Go("Stall", npc.transform, false);
            stall.AddComponent<SaveableObject>();
            shop = stall.AddComponent<ShopSpeaker>();
            // Restock holds 5 Poor health potions, one sword (shown later as "Poor Sword") and one
            // Fine dagger.
            shop.shopRestock = new List<ItemInstance> { Item("potionHealth", ItemRarity.Poor, 5), Item("sword"), Item("dagger", ItemRarity.Fine) };
            shop.sellCategories = new[] { SellCategory.Potions, SellCategory.Combat, SellCategory.Alchemy };
            npc.shopSpeaker = shop;
            stall.SetActive(true);
            npc.gameObject.SetActive(true);
        });
        DelusionMenu menu = MonoSingleton<DelusionMenu>.Instance;
        // 100 coin buys the sword and three potions but not a fourth potion, nor the dagger
        // afterwards.
        Stats.coin = 100;
        Say(npc, 1);
        Assert.Equal(DelusionGUI.GamePanelState.activeShop, MonoSingleton<DelusionGUI>.Instance.gamePanelState);
        DelusionStats stats = MonoSingleton<DelusionStats>.Instance;
        // Prices come from the game's own buy formula, with 20 and 10 as the sword's and potion's
        // base values and Normal barter, so the checks follow that formula rather than fixed
        // numbers.
        int sword = stats.CalculateBuyPrice(20, ItemInstance.BarterValue.Normal), potion = stats.CalculateBuyPrice(10, ItemInstance.BarterValue.Normal);
        Assert.Contains("Canvases/GamePanelCanvas/journalContainer/inventoryPanel/SmallGrid/SmallSlot0/Name/Text: Fine Dagger", GameHost.Screen());
        // The dagger shows in the first small slot, priced from base 60.
        Assert.Contains("Canvases/GamePanelCanvas/journalContainer/inventoryPanel/SmallGrid/SmallSlot0/Price/Text: " + stats.CalculateBuyPrice(60, ItemInstance.BarterValue.Normal), GameHost.Screen());

        // A single item opens the plain confirm screen, whose message carries the price.
        Assert.True(GameHost.Click(Small("sword")));
        Assert.Contains("Canvases/ConfirmCanvas/ConfirmScreen/Message: " + Text("CONFIRM_BUY") + " " + sword + " " + Text("NOTE_COIN?"), GameHost.Screen());
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        Assert.Equal(100 - sword, Stats.coin);
        Assert.NotNull(Held("sword"));
        Assert.Equal(Text("NOTE_ITEM_GAINED") + " Poor Sword", Notes.Last());
        // The only sword has left the shop, so no slot shows it any more.
        Assert.Null(Small("sword"));

        // A stack opens the amount screen with its slider instead.
        Assert.True(GameHost.Click(Small("potionHealth")));
        Assert.True(menu.confirmAmtScreen.activeInHierarchy);
        menu.confirmAmtSlider.value = 3;
        // The amount label and the total price follow the slider: 3 gives "3" and 3 * potion.
        Assert.Equal(("3", (3 * potion).ToString()), (menu.confirmAmtText.text, menu.confirmAmtPriceText.text));
        menu.confirmAmtSlider.value = 4;
        // At 4 the total is more than the coin left, so the price turns red. Accept is then
        // refused with NOTE_NO_COIN, but the amount screen stays up.
        Assert.Equal(Color.red, menu.confirmAmtPriceText.color);
        // NoteGone comes before each step whose note is then read with Notes.Last.
        NoteGone();
        Assert.True(GameHost.Click("ConfirmAmountScreen/Accept"));
        Assert.Equal(Text("NOTE_NO_COIN"), Notes.Last());
        Assert.True(menu.confirmScreenActive);
        menu.confirmAmtSlider.value = 3;
        Assert.True(GameHost.Click("ConfirmAmountScreen/Accept"));
        // Buying 3 of the stack of 5 leaves the shop holding 2.
        Assert.Equal((100 - sword - 3 * potion, 3, 2), (Stats.coin, Held("potionHealth").amount, shop.shopInventory.Find(i => i.itemInstanceID == "potionHealth").amount));

        NoteGone();
        // After those purchases the dagger costs more than the coin left, so it is refused at once
        // with no confirm screen.
        Assert.True(GameHost.Click(Small("dagger")));
        Assert.Equal(Text("NOTE_NO_COIN"), Notes.Last());
        Assert.False(menu.confirmScreenActive);

        Stats.coin = 200;
        Inv.StoreItem(Item("guildMask"), ItemPopupMode.NoNote);
        // The guild mask only counts while equipped, here in Accessory1.
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(Held("guildMask"), EquippedSlot.Accessory1);
        Assert.True(GameHost.Click(Small("dagger")));
        // Random is seeded just before Accept so that the bargain is the same on every run. With
        // seed 6, coin ends at 200 - 117 + 35 = 118 and the bargain note names 35.
        UnityEngine.Random.InitState(6);
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        Assert.Equal(200 - 117 + 35, Stats.coin);
        NoteGone();
        Assert.Contains("35 " + Text("NOTE_BARGAIN"), Notes);

        // PageRight turns the shop to Sell mode.
        GameHost.Press("PageRight");
        Assert.Equal(DelusionInventory.SelectionMode.Sell, Inv.activeSelectionMode);
        // The equipped mask is not offered for sale.
        Assert.Null(Small("guildMask"));
        int coin = Stats.coin, sellSword = stats.CalculateSellPrice(20, ItemInstance.BarterValue.Normal);
        Assert.True(GameHost.Click(Small("sword")));
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        Assert.Equal(coin + sellSword, Stats.coin);
        Assert.Null(Held("sword"));
        // A sold item joins the shop's stock, marked soldToShop.
        Assert.True(shop.shopInventory.Find(i => i.itemInstanceID == "sword").soldToShop);
        Assert.True(GameHost.Click(Small("potionHealth")));
        menu.confirmAmtSlider.value = 2;
        Assert.True(GameHost.Click("ConfirmAmountScreen/Accept"));
        Assert.Equal(coin + sellSword + 2 * stats.CalculateSellPrice(10, ItemInstance.BarterValue.Normal), Stats.coin);
        // Selling 2 of the 3 potions leaves the player 1 and raises the shop's stack from 2 to 4.
        Assert.Equal((1, 4), (Held("potionHealth").amount, shop.shopInventory.Find(i => i.itemInstanceID == "potionHealth").amount));
        // Cancel closes the shop, and the game returns to RUNNING.
        GameHost.Press("Cancel");
        Assert.Equal(DelusionManager.GameState.RUNNING, GameHost.State);

        // After a rest the stock is back to restock: the dagger returns, potions are back at 5,
        // and exactly one sword entry remains, so the sold sword does not stay as a second entry.
        Sleep();
        Say(npc, 1);
        Assert.NotNull(Small("dagger"));
        Assert.Equal(5, shop.shopInventory.Find(i => i.itemInstanceID == "potionHealth").amount);
        Assert.Single(shop.shopInventory, i => i.itemInstanceID == "sword");
    }

    /// <summary>
    /// Builds a talkable NPC with a single trade choice that calls `call` with `param` on it, and a
    /// CharTransaction whose cost and reward kinds come from the arguments. The NPC is switched on
    /// here; callers set the amounts and targets afterwards within the same Play setup.
    /// </summary>
    static CharTransaction Trader(string name, CharTransaction.TransactionCost cost, CharTransaction.TransactionReward reward, string call = "ActivateTransaction", string param = "1")
    {
        NPCBase npc = Npc(name, Tree(("<NPC><CHOICE_TRADE>", "<NPC><TRADE>", call, param)));
        var t = npc.gameObject.AddComponent<CharTransaction>();
        (t.transactionCost, t.transactionReward) = (cost, reward);
        // Activated only after the CharTransaction is added, so the component is present when the
        // NPC wakes.
        npc.gameObject.SetActive(true);
        return t;
    }

    // NPC transactions from a dialogue choice: a bed bought at an inn (refused while the player is short of
    // coin, nothing charged), picks, an item for items, a bridge opened, and a faction reward for a whole stack.
    [Fact]
    public void NpcTransactions()
    {
        CharTransaction inn = null, picks = null, swap = null, bridge = null, guild = null;
        Play(s =>
        {
            inn = Trader("Innkeeper", CharTransaction.TransactionCost.coin, CharTransaction.TransactionReward.bed);
            inn.coinCost = 20;
            inn.restableBedScript = Go("InnBed").AddComponent<RestableBed>();
            inn.restableBedScript.bedRestType = RestableBed.BedRestType.resetsAfterRest;
            picks = Trader("Locksmith", CharTransaction.TransactionCost.coin, CharTransaction.TransactionReward.lockpicks);
            (picks.coinCost, picks.buyAmount) = (10, 2);
            swap = Trader("Herbalist", CharTransaction.TransactionCost.item, CharTransaction.TransactionReward.item);
            (swap.itemCostID, swap.itemCostAmount, swap.itemRewardID) = ("potionHealth", 2, "perfume");
            bridge = Trader("Bridgekeeper", CharTransaction.TransactionCost.coin, CharTransaction.TransactionReward.gatebridge);
            bridge.coinCost = 30;
            bridge.gatebridgeScript = Go("Gatebridge").AddComponent<Gatebridge>();
            // The Quartermaster calls "TransactionMaxItem" with no parameter instead of
            // "ActivateTransaction" with "1"; below it takes the whole ore stack.
            guild = Trader("Quartermaster", CharTransaction.TransactionCost.variableItem, CharTransaction.TransactionReward.FactionRep, "TransactionMaxItem", "");
            (guild.itemCostID, guild.positiveRep, guild.negativeRep, guild.repAmount, guild.factionCoin) = ("ore", new[] { Factions.Union }, new[] { Factions.Outlaw }, 2, 3);
        });
        DelusionStats stats = MonoSingleton<DelusionStats>.Instance;
        // Local lookup from a transaction back to the NPC on the same object, for use with Say.
        NPCBase Npc(CharTransaction t) => t.GetComponent<NPCBase>();
        // 10 coin is below the inn's 20, so nothing is charged, the bed stays inactive and the
        // TransactionReq flag stays unset.
        Stats.coin = 10;
        Say(Npc(inn), 1);
        Assert.Equal(10, Stats.coin);
        Assert.False(inn.restableBedScript.saveData.IsActive());
        Assert.False(Flag("TransactionReq"));
        Stats.coin = 100;
        Say(Npc(inn), 1);
        // At 100 the inn charges 20, activates the bed and sets TransactionReq.
        Assert.Equal(80, Stats.coin);
        Assert.True(inn.restableBedScript.saveData.IsActive());
        Assert.True(Flag("TransactionReq"));

        Stats.picks = 0;
        Say(Npc(picks), 1);
        // Two picks for 10 coin: coin goes from 80 to 70 and picks from 0 to 2.
        Assert.Equal((70, 2), (Stats.coin, Stats.picks));

        Inv.StoreItem(Item("potionHealth", ItemRarity.Poor, 3), ItemPopupMode.NoNote);
        Say(Npc(swap), 1);
        // The swap takes 2 of the 3 potions and gives one perfume.
        Assert.Equal(1, Held("potionHealth").amount);
        Assert.NotNull(Held("perfume"));

        Say(Npc(bridge), 1);
        // The bridge costs 30 (70 to 40), and opening it hides the blocking collider and sets the
        // animator's "open" flag.
        Assert.Equal(40, Stats.coin);
        Assert.False(bridge.gatebridgeScript.blockingCLIP.activeSelf);
        Assert.True(bridge.gatebridgeScript.bridgeAnim.GetBool("open"));

        Inv.StoreItem(Item("ore", ItemRarity.Poor, 4), ItemPopupMode.NoNote);
        int union = stats.CheckFactionRepAsInt(Factions.Union), outlaw = stats.CheckFactionRepAsInt(Factions.Outlaw);
        Say(Npc(guild), 1);
        Assert.Null(Held("ore"));
        // All 4 ore are taken. Coin goes from 40 to 40 + 4 * 3 = 52, Union rep rises by 4 * 2 = 8,
        // and Outlaw rep falls by 8.
        Assert.Equal((52, union + 8, outlaw - 8), (Stats.coin, stats.CheckFactionRepAsInt(Factions.Union), stats.CheckFactionRepAsInt(Factions.Outlaw)));
    }

    // At a forge the craft list holds the equipment that can be upgraded: a Poor sword becomes Common for three
    // Poor ore (equipped, its stats follow), a higher tier it lacks the ore for is greyed and refused; the weave
    // page upgrades clothing with thread.
    [Fact]
    public void CraftingAndWeaving()
    {
        CraftUse forge = null;
        Play(s => forge = Go("Forge").AddComponent<CraftUse>());
        // Holds a sword (Poor, per the crafting checks), a Common dagger, 5 Poor ore, the Persona
        // clothes and 2 Poor thread.
        foreach (ItemInstance i in new[] { Item("sword"), Item("dagger", ItemRarity.Common), Item("ore", ItemRarity.Poor, 5), Item("clothesPersona"), Item("thread", ItemRarity.Poor, 2) })
            Inv.StoreItem(i, ItemPopupMode.NoNote);
        ItemInstance sword = Held("sword"), cloak = Held("clothesPersona");
        Use(forge);
        Assert.Equal(DelusionGUI.GamePanelState.activeCraft, MonoSingleton<DelusionGUI>.Instance.gamePanelState);
        // On the first forge page only the sword is listed; the dagger and the clothes are not.
        Assert.Equal(new[] { "sword" }, Inv.inventoryDisplaySlots.Where(g => g.activeSelf).Select(g => g.GetComponent<SlotInventory>().itemInst.itemInstanceID));
        Assert.True(GameHost.Click("InventoryGrid/Slot0"));
        Assert.Equal(DelusionInventory.SelectionMode.UpgradeSelect, Inv.activeSelectionMode);
        // The upgrade option in the first small slot needs 3 materials.
        Assert.Contains("Canvases/GamePanelCanvas/journalContainer/inventoryPanel/SmallGrid/SmallSlot0/UpgradeMat/Text: 3", GameHost.Screen());
        NoteGone();
        // A higher tier the player lacks materials for gives NOTE_NO_MATS and no confirm screen.
        Assert.True(GameHost.Click(Small("Emberian Sword")));
        Assert.Equal(Text("NOTE_NO_MATS"), Notes.Last());
        Assert.False(MonoSingleton<DelusionMenu>.Instance.confirmScreenActive);
        while (Small("Common Sword") == null) Assert.True(GameHost.Click("ScrollDown"));
        Assert.True(GameHost.Click(Small("Common Sword")));
        Assert.Contains("Canvases/ConfirmCanvas/ConfirmScreen/Message: " + Text("CONFIRM_UPGRADE") + " Common Sword?", GameHost.Screen());
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        // The same ItemInstance held before the upgrade changes rarity in place, and ore drops
        // from 5 to 5 - 3 = 2.
        Assert.Equal((ItemRarity.Common, 2), (sword.rarity, Held("ore").amount));
        Assert.Contains("Canvases/GamePanelCanvas/itemPanelSeperate/InfoContextual/Item/ItemName: Common Sword", GameHost.Screen());
        // Dismisses the result popup before the next forge use.
        Assert.True(GameHost.Click("AcceptItem"));

        MonoSingleton<DelusionEquipment>.Instance.EquipItem(cloak, EquippedSlot.Body);
        // The equipped Poor clothes give 4 armour; after the upgrade below, armour reads 5.
        Assert.Equal(4, Stats.armour.GetValue());
        Use(forge);
        // PageRight moves to the weave page, which lists clothing.
        GameHost.Press("PageRight");
        Assert.True(GameHost.Click(Named(Inv.inventoryDisplaySlots, "clothesPersona")));
        while (Small("Common Clothes of Persona") == null) Assert.True(GameHost.Click("ScrollDown"));
        Assert.True(GameHost.Click(Small("Common Clothes of Persona")));
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        Assert.Equal(ItemRarity.Common, cloak.rarity);
        // Both threads are used up, so no thread stack is left.
        Assert.Null(Held("thread"));
        Assert.Equal(5, Stats.armour.GetValue());
    }

    // At an alchemy table: brewing with one ingredient refused, a red herb and aqua brewed into a health potion
    // (shown as unknown until brewed once, then by name), and two aqua, a pair no recipe knows, giving aqua.
    [Fact]
    public void Alchemy()
    {
        AlchemyUse table = null;
        Play(s => table = Go("AlchemyTable").AddComponent<AlchemyUse>());
        // The mana potion is held only to check that it is never offered as an ingredient.
        foreach (ItemInstance i in new[] { Item("herbRed", ItemRarity.Poor, 2), Item("aqua", ItemRarity.Poor, 4), Item("potionMana") })
            Inv.StoreItem(i, ItemPopupMode.NoNote);
        DelusionAlchemy alchemy = MonoSingleton<DelusionAlchemy>.Instance;
        // Clicks an ingredient slot, checks the offered list leaves out potionMana, then picks the
        // item by ID or name.
        void Pick(string slot, string id)
        {
            Assert.True(GameHost.Click(slot));
            Assert.DoesNotContain("potionMana", Inv.inventoryDisplaySlots.Where(g => g.activeSelf).Select(g => g.GetComponent<SlotInventory>().itemInst.itemInstanceID));
            Assert.True(GameHost.Click(Named(Inv.inventoryDisplaySlots, id)));
        }
        Use(table);
        Pick("AlchemySlotA", "herbRed");
        NoteGone();
        // Brewing with one ingredient is refused with NOTE_ALCHEMY.
        Assert.True(GameHost.Click("Brew"));
        Assert.Equal(Text("NOTE_ALCHEMY"), Notes.Last());
        Pick("AlchemySlotB", "aqua");
        // Before this recipe has been brewed, the result slot shows "unknown".
        Assert.Equal("unknown", alchemy.slotItemEnd.itemInst.itemInstanceID);
        Assert.True(GameHost.Click("Brew"));
        // One brew uses one herb (2 to 1) and one aqua (4 to 3) and gives one health potion.
        Assert.Equal((1, 3, 1), (Held("herbRed").amount, Held("aqua").amount, Held("potionHealth").amount));
        Assert.Contains("Canvases/GamePanelCanvas/itemPanelSeperate/InfoContextual/Item/ItemName: Health Potion", GameHost.Screen());
        Assert.True(GameHost.Click("AcceptItem"));

        Use(table);
        Pick("AlchemySlotA", "herbRed");
        Pick("AlchemySlotB", "aqua");
        // Once brewed, the same pair shows its result by ID.
        Assert.Equal("potionHealth", alchemy.slotItemEnd.itemInst.itemInstanceID);
        // Replacing slot A with aqua makes an aqua and aqua pair, which shows "unknown".
        Pick("AlchemySlotA", "aqua");
        Assert.Equal("unknown", alchemy.slotItemEnd.itemInst.itemInstanceID);
        Assert.True(GameHost.Click("Brew"));
        // Brewing that pair uses two aqua and gives one back, so 3 - 2 + 1 = 2; the herb stays at
        // 1.
        Assert.Equal((2, 1), (Held("aqua").amount, Held("herbRed").amount));
    }

    // A house with its main hall and library (built, construction and built objects; the hall's furnishings), as
    // a house scene holds it.
    static PlayerHouse House(string id, string deed)
    {
        // Left inactive; the test switches the house on after setup.
        GameObject g = Go(id, null, false);
        g.AddComponent<SaveableObject>();
        var house = g.AddComponent<PlayerHouse>();
        (house.houseID, house.houseTitleRef, house.houseDeedID, house.buyCost) = (id, "HOUSE_" + id.ToUpper(), deed, 300);
        // Builds one room with a single object for each state list and for each furnishing list,
        // so tests can check exactly which one is active.
        PlayerHouseSection Section(string name, PlayerHouseRoom room)
        {
            var s = Go(name, g.transform).AddComponent<PlayerHouseSection>();
            (s.masterHouse, s.sectionID, s.sectionType, s.HeaderRef) = (house, name, room, "HOUSE_CONFIRM_BUILD");
            s.unbuiltObjects = new[] { Go("Ruin", s.transform) };
            s.constructionObjects = new[] { Go("Scaffold", s.transform) };
            s.builtObjects = new[] { Go("Walls", s.transform) };
            s.furnishings = Go("Furnishings", s.transform).AddComponent<PlayerHouseFurnishings>();
            s.furnishings.unfurnishedObjects = new[] { Go("Bare", s.furnishings.transform) };
            s.furnishings.noThemeObjects = new[] { Go("Plain", s.furnishings.transform) };
            s.furnishings.unionObjs = new[] { Go("UnionSet", s.furnishings.transform) };
            return s;
        }
        house.main = Section("main", PlayerHouseRoom.main);
        house.library = Section("library", PlayerHouseRoom.library);
        return house;
    }

    /// <summary>
    /// A trigger object that sends `message` to `target` when used, such as "BuyHouse" or
    /// "ActivateHouseUI".
    /// </summary>
    static TriggerSendMessage Sign(string name, GameObject target, string message)
    {
        var sign = Go(name).AddComponent<TriggerSendMessage>();
        (sign.objWithScript, sign.messageToSend) = (target, message);
        return sign;
    }

    /// <summary>
    /// A weapon rack whose one rusty display object starts inactive and shows once a weapon is
    /// mounted.
    /// </summary>
    static PlayerWpn Rack(string name, Transform parent)
    {
        var rack = Go(name, parent).AddComponent<PlayerWpn>();
        rack.rusty = new[] { Go(name + "Rusty", rack.transform, false) };
        return rack;
    }

    // The player house: the deed bought from its sign (refused while short of coin), its ledger opening the
    // house panel (each room's materials as have/need, also after the panel showed another house's room needing
    // fewer); the hall built (paid, under construction, finished after a rest, a second build refused meanwhile)
    // and furnished, then given the Union style; the trophy stand cycling unlocked trophies; the weapon mount taking
    // the drawn weapon and giving it back.
    [Fact]
    public void PlayerHouse()
    {
        PlayerHouse manor = null, crypt = null;
        TriggerSendMessage deed = null, ledger = null, oldLedger = null;
        PlayerHouseTrophy stand = null;
        PlayerHouseWeapon mount = null;
        Play(s =>
        {
            manor = House("manor", "deedManor");
            // The manor starts bought with its hall built but unfurnished; it is the other house
            // whose panel is opened first.
            manor.houseSaveData = new PlayerHouseData { isBought = true, isChangedFromDefault = true, main = PlayerHouseState.unfurnished };
            crypt = House("sepulchre", "deedSepulchre");
            // The deed sign and ledger act on the crypt, while oldLedger opens the manor's panel.
            deed = Sign("DeedSign", crypt.gameObject, "BuyHouse");
            ledger = Sign("Ledger", crypt.gameObject, "ActivateHouseUI");
            oldLedger = Sign("ManorLedger", manor.gameObject, "ActivateHouseUI");
            GameObject st = Go("TrophyStand", null, false);
            st.AddComponent<SaveableObject>();
            stand = st.AddComponent<PlayerHouseTrophy>();
            // The boar head depends on the BoarSlain fact and the wyrm skull on WyrmsSlain with
            // factIntHigherThan 2. Below, WyrmsSlain set to 2 is enough for the skull to show.
            stand.trophies = new[] { new TrophyType { factToCheck = "BoarSlain", graphicObj = new[] { Go("BoarHead", st.transform) } },
                                     new TrophyType { factToCheck = "WyrmsSlain", factIntHigherThan = 2, graphicObj = new[] { Go("WyrmSkull", st.transform) } } };
            stand.noTrophyObj = new[] { Go("EmptyPlaque", st.transform) };
            mount = Go("WeaponMount", null, false).AddComponent<PlayerHouseWeapon>();
            (mount.swords, mount.daggers, mount.gSwords, mount.bows) = (Rack("Swords", mount.transform), Rack("Daggers", mount.transform), Rack("GSwords", mount.transform), Rack("Bows", mount.transform));
            // Everything is switched on only once all fields are set.
            foreach (Component c in new Component[] { manor, crypt, stand, mount }) c.gameObject.SetActive(true);
        });
        const string panel = "Canvases/GamePanelCanvas/PlayerHousePanel/BuildMain/";
        Stats.coin = 100;
        // 100 coin is short of 300, so the deed is refused and nothing is charged; at 600 the
        // house is bought, leaving 300.
        Use(deed);
        Assert.Equal(100, Stats.coin);
        Assert.False(crypt.houseSaveData.isBought);
        Stats.coin = 600;
        Use(deed);
        Assert.Equal(300, Stats.coin);
        Assert.True(crypt.houseSaveData.isBought);

        Use(oldLedger);
        Assert.Equal(DelusionGUI.GamePanelState.playerHouse, MonoSingleton<DelusionGUI>.Instance.gamePanelState);
        Assert.Contains(panel + "Status: " + Text("HOUSE_BUILT"), GameHost.Screen());
        // The manor's room asks 0/3 of its first material; the crypt's room below must show its
        // own rows and not keep this one.
        Assert.Contains(panel + "Resources/Resource0/Amount: 0/3", GameHost.Screen());
        Assert.True(GameHost.Click("HouseExit"));
        Use(ledger);
        Assert.Contains(panel + "Status: " + Text("HOUSE_UNBUILT"), GameHost.Screen());
        Assert.Contains(panel + "Resources/Resource0/Amount: 0/5", GameHost.Screen());
        Assert.Contains(panel + "Resources/Resource1/Amount: 0/2", GameHost.Screen());
        // The coin row reads held/needed: 300 held against 100 needed.
        Assert.Contains(panel + "Resources/Coin/Amount: 300/100", GameHost.Screen());
        NoteGone();
        // Without the materials the build is refused with a note and no confirm screen.
        Assert.True(GameHost.Click("BuildMain"));
        Assert.Equal(Text("HOUSE_BUILD_NOTENOUGH"), Notes.Last());
        Assert.False(MonoSingleton<DelusionMenu>.Instance.confirmScreenActive);
        // 6 Poor ore, 2 Poor thread and 3 Common thread are added; the panel is reopened so its
        // rows pick them up.
        Inv.StoreItem(Item("ore", ItemRarity.Poor, 6), ItemPopupMode.NoNote);
        Inv.StoreItem(Item("thread", ItemRarity.Poor, 2), ItemPopupMode.NoNote);
        Inv.StoreItem(Item("thread", ItemRarity.Common, 3), ItemPopupMode.NoNote);
        Assert.True(GameHost.Click("HouseExit"));
        Use(ledger);
        Assert.True(GameHost.Click("BuildMain"));
        Assert.Contains("Canvases/ConfirmCanvas/ConfirmScreen/Message: " + Text("HOUSE_CONFIRM_MAIN"), GameHost.Screen());
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        // Building takes 100 coin (300 to 200) and 5 ore (6 to 1), uses up the Poor thread, and
        // sets the hall to constructing.
        Assert.Equal((200, 1, PlayerHouseState.constructing), (Stats.coin, Held("ore").amount, crypt.houseSaveData.main));
        Assert.Null(Inv.GetItemFromInventory("thread", ItemRarity.Poor));
        Assert.True(crypt.main.constructionObjects[0].activeSelf && !crypt.main.builtObjects[0].activeSelf);
        Assert.Contains(panel + "Status: " + Text("HOUSE_CONTRUCTING"), GameHost.Screen());
        NoteGone();
        // A second build while the hall is constructing is refused with HOUSE_NOTE_CONSTRUCT.
        Assert.True(GameHost.Click("BuildMain"));
        Assert.Equal(Text("HOUSE_NOTE_CONSTRUCT"), Notes.Last());
        Assert.True(GameHost.Click("HouseExit"));

        // A rest finishes construction: the walls and bare furnishings show and the state becomes
        // unfurnished.
        Sleep();
        Assert.Equal(PlayerHouseState.unfurnished, crypt.houseSaveData.main);
        Assert.True(crypt.main.builtObjects[0].activeSelf && crypt.main.furnishings.unfurnishedObjects[0].activeSelf);
        Use(ledger);
        Assert.True(GameHost.Click("BuildMain") && GameHost.Click("ConfirmScreen/Accept"));
        // Furnishing costs 50 (200 to 150) and shows the plain, theme-less set.
        Assert.Equal((150, PlayerHouseState.furnished), (Stats.coin, crypt.houseSaveData.main));
        Assert.True(crypt.main.furnishings.noThemeObjects[0].activeSelf);
        // The Union style is not offered until the furnishUnion item is held.
        Assert.Null(GameHost.FindClickable("FurnishUnion"));
        Assert.True(GameHost.Click("HouseExit"));
        Inv.StoreItem(Item("furnishUnion"), ItemPopupMode.NoNote);
        Use(ledger);
        Assert.True(GameHost.Click("FurnishUnion"));
        Assert.Contains("Canvases/ConfirmCanvas/ConfirmScreen/Message: " + Text("HOUSE_CONFIRM_UNION"), GameHost.Screen());
        Assert.True(GameHost.Click("ConfirmScreen/Accept"));
        // The Union style costs 30 (150 to 120), shows the Union set and hides the plain one.
        Assert.Equal((120, FurnishState.union), (Stats.coin, crypt.houseSaveData.masterFurnishState));
        Assert.True(crypt.main.furnishings.unionObjs[0].activeSelf && !crypt.main.furnishings.noThemeObjects[0].activeSelf);
        Assert.True(GameHost.Click("HouseExit"));

        NoteGone();
        Use(stand);
        // With no fact set, the stand gives TROPHY_NOTE_NONE and shows the empty plaque.
        Assert.Equal(Text("TROPHY_NOTE_NONE"), Notes.Last());
        Assert.True(stand.noTrophyObj[0].activeSelf);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("BoarSlain", true);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("WyrmsSlain", 2);
        Use(stand);
        // The first use after both facts are set shows the wyrm skull (index 1), and the next use
        // moves on to the boar head (index 0).
        Assert.True(stand.trophies[1].graphicObj[0].activeSelf && !stand.noTrophyObj[0].activeSelf);
        Use(stand);
        Assert.True(stand.trophies[0].graphicObj[0].activeSelf && !stand.trophies[1].graphicObj[0].activeSelf);

        NoteGone();
        Use(mount);
        // Without a weapon in Weapon1, the mount gives TROPHY_NO_WEAPON.
        Assert.Equal(Text("TROPHY_NO_WEAPON"), Notes.Last());
        Inv.StoreItem(Item("sword"), ItemPopupMode.NoNote);
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(Held("sword"), EquippedSlot.Weapon1);
        Use(mount);
        // Mounting takes the sword out of the inventory and shows the sword rack's rusty display;
        // using the mount again gives it back and hides it.
        Assert.Null(Held("sword"));
        Assert.True(mount.swords.rusty[0].activeSelf);
        Use(mount);
        Assert.NotNull(Held("sword"));
        Assert.False(mount.swords.rusty[0].activeSelf);
    }

    // The airship page (opened by the GUI's airship entry, which no scene object of the code calls): each part
    // slot lists the airship parts for its place; a hull, sails and cabin chosen change the ship's speed and handling
    // and the parts shown on its model; a place with no parts held shows the empty list's cancel.
    [Fact]
    public void AirshipParts()
    {
        AirshipController ship = null;
        Play(s =>
        {
            GameObject g = Go("Airship", null, false);
            g.AddComponent<Rigidbody>();
            ship = g.AddComponent<AirshipController>();
            ship.flyingHull = Go("FlyingHull", g.transform);
            ship.flyingHull.AddComponent<BoxCollider>();
            ship.skyboxCam = Go("SkyboxCamera").AddComponent<SkyboxCamera>();
            // Each part model is created under ship.modelRoot with no masked objects. The default
            // hull, sails and cabin start as the visible parts.
            AirshipController.PartModel Part(string name) => new AirshipController.PartModel { partName = name, partObject = Go(name, ship.modelRoot), masked = new GameObject[0] };
            (ship.defaultHull, ship.defaultSails, ship.defaultCabin) = (Part("defaultHull"), Part("defaultSails"), Part("defaultCabin"));
            // Part order matters for the checks below: cwkHull is index 1 and bugCabin index 3.
            ship.parts = new[] { Part("endlessHull"), Part("cwkHull"), Part("cwkSails"), Part("bugCabin") };
            g.SetActive(true);
        });
        // The player holds two hulls and sails but no cabin yet.
        foreach (string id in new[] { "endlessHull", "cwkHull", "cwkSails" }) Inv.StoreItem(Item(id), ItemPopupMode.NoNote);
        // Default parts give speed 30 and handling 50.
        Assert.Equal((30f, 50f), (ship.speedStat, ship.handlingStat));
        MonoSingleton<DelusionGUI>.Instance.SendMessage("ActivateAirshipCanvas");
        // One game step lets the message take effect before the selection mode is checked.
        GameHost.Step();
        Assert.Equal(DelusionInventory.SelectionMode.AirshipRoot, Inv.activeSelectionMode);
        Assert.True(GameHost.Click("HullSlot"));
        // The IDs are sorted first, so the order in which the slots list them is not checked.
        Assert.Equal(new[] { "cwkHull", "endlessHull" }, Inv.inventoryDisplaySlots.Where(g => g.activeSelf).Select(g => g.GetComponent<SlotInventory>().itemInst.itemInstanceID).OrderBy(x => x));
        Assert.True(GameHost.Click(Named(Inv.inventoryDisplaySlots, "cwkHull")));
        // The cwk hull gives 55 and 75, shows its model and hides the default hull.
        Assert.Equal((55f, 75f), (ship.speedStat, ship.handlingStat));
        Assert.True(ship.parts[1].partObject.activeSelf && !ship.defaultHull.partObject.activeSelf);
        Assert.Equal("cwkHull", MonoSingleton<AirshipUpgradeSystem>.Instance.hullSlot.itemInst.itemInstanceID);
        Assert.True(GameHost.Click("SailsSlot"));
        Assert.True(GameHost.Click(Named(Inv.inventoryDisplaySlots, "cwkSails")));
        // Adding the cwk sails gives 95 and 90.
        Assert.Equal((95f, 90f), (ship.speedStat, ship.handlingStat));
        Assert.True(GameHost.Click("CabinSlot"));
        // With no cabin held, the list is empty and offers only its cancel button; Cancel returns
        // to AirshipRoot.
        Assert.True(Inv.noItemCancelBtn.activeSelf);
        GameHost.Press("Cancel");
        Assert.Equal(DelusionInventory.SelectionMode.AirshipRoot, Inv.activeSelectionMode);
        Inv.StoreItem(Item("bugCabin"), ItemPopupMode.NoNote);
        Assert.True(GameHost.Click("CabinSlot"));
        Assert.True(GameHost.Click(Named(Inv.inventoryDisplaySlots, "bugCabin")));
        // The chosen cabin is stored in the ship's data by ID, and its model replaces the default
        // cabin.
        Assert.Equal("bugCabin", ship.data.currentCabin);
        Assert.True(ship.parts[3].partObject.activeSelf && !ship.defaultCabin.partObject.activeSelf);
    }

    // The small grid's slot showing that item (by ID or name), by path for a click (null when none shows it).
    static string Small(string item) => Named(MonoSingleton<DelusionInventory>.Instance.smallGridDisplaySlots, item);

    /// <summary>
    /// Finds the first active slot whose item ID or display name equals `item` and returns a path
    /// such as "SmallGrid/SmallSlot0", or null when no slot matches. Every active slot must carry a
    /// SlotInventory with an item, because each one is read.
    /// </summary>
    static string Named(GameObject[] slots, string item)
    {
        int i = System.Array.FindIndex(slots, s => s.activeSelf && (s.GetComponent<SlotInventory>().itemInst.itemInstanceID == item || s.GetComponent<SlotInventory>().itemInst.ReturnItemName() == item));
        return i < 0 ? null : slots[i].transform.parent.name + "/" + slots[i].name;
    }
}

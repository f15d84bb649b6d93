/*
 * Wires the inventory, equipment, alchemy, player house, airship, coin and quick-slot interface
 * into the boot scene's manager components. Objects come from BootManager lookups and Journal
 * transforms. Private fields are filled by name through reflection with Set, so each field name
 * must exist on the target's type. BuildItemUi does the wiring and hands the house panel to
 * BuildHousePanel. Slot widgets go to SlotExtras, equipment buttons to EquipSlot, and resource
 * icons to Resource. The equipment arrays are filled by index and not created here, so they must
 * already be long enough: six entries for useables and spells, two for each quick list.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Delusion.Example.Ui;

namespace Delusion.Example
{
    // The boot scene's item UI: confirm dialogs, item popup, slot widgets, equipment, alchemy, house and airship pages.
    public partial class GameHost
    {
        void BuildItemUi()
        {
            var inventory = BootManager<DelusionInventory>();
            Info.isAlwaysActive = true;
            Journal["sidePanel"].gameObject.SetActive(true);
            // The confirm canvas becomes a sibling of MenuCanvasRoot, keeping its local layout.
            BootManager<DelusionMenu>().confirmCanvas.transform.SetParent(MenuCanvasRoot.parent, false);
            InfoContextual popup = BuildInfo(Journal["itemPanelSeperate"]);
            popup.isAlwaysActive = true;
            // If the name does not match a field, GetField returns null and SetValue throws.
            Set(inventory, "infoContextual", popup);
            Button("AcceptItem", Journal["itemPanelSeperate"], () => MonoSingleton<DelusionGUI>.Instance.AcceptItem());
            // Both slot lists get price and upgrade-material children. An object without a
            // SlotBase passes null to Set, which then throws.
            foreach (GameObject slot in inventory.inventoryDisplaySlots) SlotExtras(slot.GetComponent<SlotBase>());
            foreach (GameObject slot in inventory.smallGridDisplaySlots) SlotExtras(slot.GetComponent<SlotBase>());

            var eq = BootManager<DelusionEquipment>();
            var panels = BootManager<DelusionCharPanels>();
            panels.requiredParents = new[] { Journal["mainTabs"].gameObject };
            // Tab 0 takes gear, tab 1 spells and tab 2 useables, so equipmentTabs needs at least
            // three entries in that order.
            Transform gear = panels.equipmentTabs[0].transform, spells = panels.equipmentTabs[1].transform, use = panels.equipmentTabs[2].transform;
            eq.weaponBtn1 = EquipSlot("Weapon1", gear, EquippedSlot.Weapon1);
            eq.weaponBtn2 = EquipSlot("Weapon2", gear, EquippedSlot.Weapon2);
            eq.headBtn = EquipSlot("Head", gear, EquippedSlot.Head);
            eq.bodyBtn = EquipSlot("Body", gear, EquippedSlot.Body);
            eq.accessoriesBtns = new[] { EquipSlot("Accessory1", gear, EquippedSlot.Accessory1), EquipSlot("Accessory2", gear, EquippedSlot.Accessory2) };
            eq.ringsBtns = new[] { EquipSlot("Ring1", gear, EquippedSlot.Ring1), EquipSlot("Ring2", gear, EquippedSlot.Ring2) };
            EquippedSlot[] useSlots = { EquippedSlot.Useable1, EquippedSlot.Useable2, EquippedSlot.Useable3, EquippedSlot.Useable4, EquippedSlot.Useable5, EquippedSlot.Useable6 };
            EquippedSlot[] spellSlots = { EquippedSlot.Spell1, EquippedSlot.Spell2, EquippedSlot.Spell3, EquippedSlot.Spell4, EquippedSlot.Spell5, EquippedSlot.Spell6 };
            // Index i feeds button names i + 1, so slot 0 is "Useable1" and "Spell1". Each spell
            // slot also gets a locked twin that calls LockedSpellSlotMessage when clicked.
            for (int i = 0; i < 6; i++)
            {
                eq.useableBtns[i] = EquipSlot("Useable" + (i + 1), use, useSlots[i]);
                eq.spellBtns[i] = EquipSlot("Spell" + (i + 1), spells, spellSlots[i]);
                eq.spellBtnsFaded[i] = Button("SpellLocked" + (i + 1), spells, () => eq.LockedSpellSlotMessage()).gameObject;
            }
            eq.ammoSlot = Go("Ammo", gear);
            eq.ammoText = Label("Text", eq.ammoSlot.transform);
            var alchemy = BootManager<DelusionAlchemy>();
            // Only these two alchemy slots get their enum value here.
            alchemy.slotItemB.alchemySlot = AlchemySlot.ItemB;
            alchemy.slotItemEnd.alchemySlot = AlchemySlot.EndItem;
            Button("Brew", Journal["alchemyPanel"], alchemy.CreateAlchemy);
            BuildHousePanel(panels.playerHousePanel);
            var airship = BootManager<AirshipUpgradeSystem>();
            SlotInventory[] parts = new SlotInventory[3];
            string[] partNames = { "HullSlot", "SailsSlot", "CabinSlot" };
            for (int i = 0; i < 3; i++)
            {
                // The copy gives each lambda its own index. A lambda that captured i would see 3
                // once the loop ends. Clicking SailsSlot calls ChoosePartSlot(1).
                int slot = i;
                parts[i] = Slot<SlotInventory>("Part", Button(partNames[i], Journal["airshipPanel"], () => airship.ChoosePartSlot(slot)).transform);
            }
            (airship.hullSlot, airship.sailsSlot, airship.cabinSlot) = (parts[0], parts[1], parts[2]);
            panels.coinDisplay.coinNum = Label("Coins", panels.coinDisplay.transform);
            Transform quick = Go("QuickSlots", HudToggle).transform;
            for (int i = 0; i < 2; i++)
            {
                // Quick slots take EquippedSlot.None and usable false, named with a 0-based index:
                // QuickWeapon0, QuickWeapon1.
                eq.quickWeapons[i] = EquipSlot("QuickWeapon" + i, quick, EquippedSlot.None, false);
                eq.quickItems[i] = EquipSlot("QuickItem" + i, quick, EquippedSlot.None, false);
                eq.quickSpells[i] = EquipSlot("QuickSpell" + i, quick, EquippedSlot.None, false);
            }
        }

        // The player house panel: section buttons and views, furnishing style buttons, the refurbish cost and the exit.
        static void BuildHousePanel(PlayerHousePanel house)
        {
            Transform t = house.transform;
            // build and sections pair by index, so "BuildLibrary" calls UpgrateBtn_Library. The
            // two arrays must stay in the same order.
            UnityAction[] build = { house.UpgrateBtn_Main, house.UpgrateBtn_Library, house.UpgrateBtn_Workshop, house.UpgrateBtn_Garden };
            string[] sections = { "Main", "Library", "Workshop", "Garden" };
            house.playerHouseButtons = new ButtonPlayerHouse[4];
            for (int i = 0; i < 4; i++)
            {
                // ButtonPlayerHouse sits on the same object as the Button and its "Text" label.
                // Every child below is added under it.
                var b = Button("Build" + sections[i], t, build[i]).gameObject.AddComponent<ButtonPlayerHouse>();
                b.headerImage = Add<Image>("Header", b.transform);
                b.titleText = Label("Title", b.transform);
                b.statusText = Label("Status", b.transform);
                b.furnishText = Label("Furnish", b.transform);
                b.resourcePanel = Go("Resources", b.transform);
                b.contructionPanel = Go("Construction", b.transform);
                b.completePanel = Go("Complete", b.transform);
                b.resourceButtons = new IconResourceNeeded[3];
                // Three material icons are made, followed by one separate coin icon.
                for (int r = 0; r < 3; r++) b.resourceButtons[r] = Resource("Resource" + r, b.resourcePanel.transform);
                b.resourceCoin = Resource("Coin", b.resourcePanel.transform);
                house.playerHouseButtons[i] = b;
            }
            house.furnitureParentObj = Go("Furniture", t);
            Transform f = house.furnitureParentObj.transform;
            // The four style buttons each have a "Selected" marker object below; those markers
            // take no clicks.
            house.furnitureUnionBtn = Button("FurnishUnion", f, house.FurnitureBtn_Union).gameObject;
            house.furnitureOutlawBtn = Button("FurnishOutlaw", f, house.FurnitureBtn_Outlaw).gameObject;
            house.furnitureEndlessBtn = Button("FurnishEndless", f, house.FurnitureBtn_Endless).gameObject;
            house.furnitureCwkBtn = Button("FurnishClockwork", f, house.FurnitureBtn_Clockwork).gameObject;
            house.furnitureUnionBtn_selected = Go("UnionSelected", f);
            house.furnitureOutlawBtn_selected = Go("OutlawSelected", f);
            house.furnitureEndlessBtn_selected = Go("EndlessSelected", f);
            house.furnitureCwkBtn_selected = Go("ClockworkSelected", f);
            house.furnitureDisabledBtn = Button("FurnishNone", f, house.FurnitureBtn_Disabled).gameObject;
            house.furnitureRedecorateBtn = Button("Redecorating", f, house.FurnitureBtn_Construction).gameObject;
            house.refurbishCostMet = Go("RefurbishAffordable", f);
            house.refurbishCost = Label("RefurbishCost", f);
            Button("HouseExit", t, house.Btn_Exit);
        }

        static IconResourceNeeded Resource(string name, Transform parent)
        {
            var icon = Add<IconResourceNeeded>(name, parent);
            // The icon gets its own CanvasGroup, and its "Met" child holds a second one in
            // selectedImage.
            icon.containerGroup = icon.gameObject.AddComponent<CanvasGroup>();
            icon.selectedImage = Add<CanvasGroup>("Met", icon.transform);
            icon.itemImage = Add<Image>("Icon", icon.transform);
            icon.itemText = Label("Amount", icon.transform);
            return icon;
        }

        // The shop price and the upgrade material (icon and amount) a slot shows in trade and upgrade lists.
        static void SlotExtras(SlotBase slot)
        {
            // Every field name here must exist on the slot's type, or Set throws.
            GameObject price = Go("Price", slot.transform);
            Set(slot, "coinAmtParent", price);
            Set(slot, "itemCost", Label("Text", price.transform));
            GameObject mat = Go("UpgradeMat", slot.transform);
            Set(slot, "upgradeMatParent", mat);
            Set(slot, "upgradeMatImage", Add<Image>("Icon", mat.transform));
            Set(slot, "upgradeMatAmt", Label("Text", mat.transform));
        }

        // An equipment slot button (icon, name, tooltip): a click picks an item, a right click empties it.
        GameObject EquipSlot(string name, Transform parent, EquippedSlot equipSlot, bool usable = true)
        {
            // The field default usable = true covers the equipment tabs; quick slots pass false.
            // The GameObject is returned because the equipment fields hold GameObjects.
            var slot = Slot<SlotEquipment>(name, parent);
            slot.equipSlot = equipSlot;
            slot.usable = usable;
            slot.backgroundImage = Go("Background", slot.transform);
            return slot.gameObject;
        }
    }
}

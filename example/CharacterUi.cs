/*
 * Adds the character-related UI to the boot scene: HUD lockpick and coin counters, buff cooldown
 * icons, the journal's tab buttons and character-sheet slots, the rest panel, and the optional
 * sky. BuildCharacterUi fetches managers already registered in Managers and reads the Journal
 * panels and the Info tooltip set up earlier, so it must run after those exist. Sheet slots are
 * generated from enum values, and their tooltip text keys are derived from each value's name.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Delusion.Example.Ui;

namespace Delusion.Example
{
    // The boot scene's character UI: HUD counters, buff icons, the journal's tabs and character sheet, the rest panel.
    public partial class GameHost
    {
        /// <summary>
        /// Returns the T on the first Managers entry that has one. If none does, Find returns null
        /// and the call throws, so T's manager must already be created.
        /// </summary>
        T BootManager<T>() where T : Component => Managers.Find(g => g.GetComponent<T>() != null).GetComponent<T>();

        void BuildCharacterUi()
        {
            var stats = BootManager<DelusionStats>();
            var picks = Add<LockpickCounterDisplay>("PickCounter", HudToggle);
            picks.lockpickParent = Go("Picks", picks.transform);
            picks.lockpickText = Label("Text", picks.lockpickParent.transform);
            picks.lockpickImages = new[] { Add<Image>("Icon", picks.lockpickParent.transform) };
            // Both counters share the CharacterStats instance that BuildStats created.
            picks.characterStats = stats.characterStats;
            var coins = Add<CoinCounterDisplay>("CoinCounter", HudToggle);
            coins.coinParent = Go("Coins", coins.transform);
            coins.coinText = Label("Text", coins.coinParent.transform);
            coins.coinImages = new[] { Add<Image>("Icon", coins.coinParent.transform) };
            coins.characterStats = stats.characterStats;

            var buffs = BootManager<DelusionBuffs>();
            buffs.cooldownParent = Go("BuffIcons", HudToggle);
            buffs.cooldownParentJournal = Go("BuffIcons", Journal["characterPanel"]);
            // Ten icons each for the HUD and the journal, so both cooldown arrays must hold at
            // least ten entries.
            for (int i = 0; i < 10; i++)
            {
                buffs.cooldownPrefabs[i] = BuffIcon("Buff" + i, buffs.cooldownParent.transform, false);
                buffs.cooldownPrefabsJournal[i] = BuffIcon("Buff" + i, buffs.cooldownParentJournal.transform, true);
            }

            var panels = BootManager<DelusionCharPanels>();
            UnityAction[] main = { panels.ActivateInventoryButton, panels.ActivateEquipmentButton, panels.ActivateCharacterButton, panels.ActivateQuestButton };
            string[] mainNames = { "InventoryTab", "EquipmentTab", "CharacterTab", "QuestTab" };
            // Index i pairs a tab name with its handler: index 2 makes CharacterTab calling
            // ActivateCharacterButton.
            for (int i = 0; i < 4; i++) panels.mainTabButtons[i] = Button(mainNames[i], Journal["mainTabs"], main[i]);
            UnityAction[] sub = { panels.SelectSubcatOneButton, panels.SelectSubcatTwoButton, panels.SelectSubcatThreeButton, panels.SelectSubCatFourButton, panels.SelectSubCatFiveButton };
            for (int i = 0; i < 5; i++)
            {
                Button bot = Add<Button>("SubCat" + (i + 1), Journal["subcatBotParent"]);
                bot.onClick.AddListener(sub[i]);
                panels.subCat_Bot[i] = bot.gameObject;
                panels.subCat_BotImage[i] = bot.gameObject.AddComponent<Image>();
                // The top objects are siblings of the bottom buttons inside subcatBotParent.
                panels.subCat_Top[i] = Go("SubCatTop" + (i + 1), Journal["subcatBotParent"]);
                panels.subCat_TopImage[i] = panels.subCat_Top[i].AddComponent<Image>();
            }
            panels.equipmentTabs = new GameObject[3];
            for (int i = 0; i < 3; i++) panels.equipmentTabs[i] = Go("EquipmentPage" + (i + 1), Journal["equipmentPanel"]);
            panels.characterTabs = new GameObject[4];
            for (int i = 0; i < 4; i++) panels.characterTabs[i] = Go("CharacterPage" + (i + 1), Journal["characterPanel"]);
            // Pages by index: 0 story, 1 skills, 2 status, 3 factions and fact counts.
            foreach (CharStatSlot.CharSlotStoryType t in Enum.GetValues(typeof(CharStatSlot.CharSlotStoryType)))
                SheetSlot(panels.characterTabs[0], "Story" + t, CharStatSlot.CharSlotCategory.Story, true).typeIfStory = t;
            foreach (CharStatSlot.CharSlotSkillType t in Enum.GetValues(typeof(CharStatSlot.CharSlotSkillType)))
            {
                // Cast gives "SPELLCAST", with description "SKILL_SPELLCAST". A name such as
                // "WEAPONAXE" starts with "WEAPON", so Substring(6) gives the title "DAM_AXE" and
                // the description is "WEAPON_DAMAGE".
                string key = t == CharStatSlot.CharSlotSkillType.Cast ? "SPELLCAST" : t.ToString().ToUpper();
                bool weapon = key.StartsWith("WEAPON");
                SheetSlot(panels.characterTabs[1], "Skill" + t, CharStatSlot.CharSlotCategory.Skill, false,
                    weapon ? "DAM_" + key.Substring(6) : key, weapon ? "WEAPON_DAMAGE" : "SKILL_" + key).typeIfSkill = t;
            }
            foreach (CharStatSlot.CharSlotStatusType t in Enum.GetValues(typeof(CharStatSlot.CharSlotStatusType)))
                SheetSlot(panels.characterTabs[2], "Status" + t, CharStatSlot.CharSlotCategory.Status, false,
                    t.ToString().ToUpper(), "STAT_" + t.ToString().ToUpper()).typeIfStatus = t;
            // None and Player get no faction slot.
            foreach (Factions f in Enum.GetValues(typeof(Factions)))
                if (f != Factions.None && f != Factions.Player) SheetSlot(panels.characterTabs[3], "Faction" + f, CharStatSlot.CharSlotCategory.Faction, true).typeIfFaction = f;
            foreach ((string fact, string text) in new[] { ("totalPlayerKills", "KILLS"), ("TotalSummonKills", "SUMMON_KILLS") })
            {
                // Each fact slot stores the fact name it reads and the text ID of its label.
                CharStatSlot slot = SheetSlot(panels.characterTabs[3], "Fact" + fact, CharStatSlot.CharSlotCategory.FactStat, false);
                Set(slot, "factString", fact);
                Set(slot, "factTextID", text);
            }

            var rest = Journal["restPanel"].gameObject.AddComponent<RestPanel>();
            // DelusionDayNight is looked up at click time; while this UI is built, its manager has
            // not yet switched on.
            Func<DelusionDayNight> time = () => MonoSingleton<DelusionDayNight>.Instance;
            rest.dawnButton = Button("RestDawn", rest.transform, () => time().SleepUntilDawn());
            rest.noonButton = Button("RestNoon", rest.transform, () => time().SleepUntilNoon());
            rest.duskButton = Button("RestDusk", rest.transform, () => time().SleepUntilDusk());
            rest.nightButton = Button("RestNight", rest.transform, () => time().SleepUntilNight());
            rest.dawn = rest.dawnButton.gameObject.AddComponent<Image>();
            rest.noon = rest.noonButton.gameObject.AddComponent<Image>();
            rest.dusk = rest.duskButton.gameObject.AddComponent<Image>();
            rest.night = rest.nightButton.gameObject.AddComponent<Image>();
            Button("RestCancel", rest.transform, () => time().CancelRest());
        }

        // The sun (StarOrbit): the day/night clock runs while it is on. Not in BuildMain; scenes that need it add it.
        public virtual void BuildSky()
        {
            // Built inactive, filled, then switched on last, so StarOrbit starts with its fields
            // already set.
            GameObject sky = Go("StarOrbit", null, false);
            var orbit = sky.AddComponent<StarOrbit>();
            orbit.starParent = sky;
            orbit.star = Go("Star", sky.transform);
            orbit.mainLight = orbit.star.AddComponent<Light>();
            // The save identifier is fixed as "StarOrbit".
            Set(sky.AddComponent<SaveableObject>(), "uniqueIdentifier", "StarOrbit");
            sky.SetActive(true);
        }

        // A buff icon: cooldown slider and sprite; the journal's also feeds the tooltip.
        GameObject BuffIcon(string name, Transform parent, bool tooltip)
        {
            var icon = Add<BuffCooldownIcon>(name, parent);
            icon.cooldownSlider = Add<Slider>("Cooldown", icon.transform);
            icon.buffSprite = Add<Image>("Sprite", icon.transform);
            // Only journal icons get a tooltip, which is linked back to this icon and to Info.
            if (tooltip)
            {
                icon.tooltip = icon.gameObject.AddComponent<MouseOverTooltip>();
                icon.tooltip.infoContextual = Info;
                icon.tooltip.buffIcon = icon;
            }
            return icon.gameObject;
        }

        // A character sheet slot: image, name and amount texts, a button and its hover tooltip.
        CharStatSlot SheetSlot(GameObject page, string name, CharStatSlot.CharSlotCategory category, bool fromSlot,
            string titleKey = null, string descriptionKey = null)
        {
            Button b = Add<Button>(name, page.transform);
            Image image = Add<Image>("Image", b.transform);
            var slot = b.gameObject.AddComponent<CharStatSlot>();
            slot.charSlotType = category;
            Set(slot, "image", image);
            Set(slot, "nameText", Label("Name", b.transform));
            Set(slot, "amountText", Label("Amount", b.transform));
            Set(slot, "button", b);
            Set(slot, "infoContextual", Info);
            var tip = b.gameObject.AddComponent<MouseOverTooltip>();
            tip.infoContextual = Info;
            // Story and faction slots pass themselves to the tooltip; the others give it only the
            // two text keys.
            if (fromSlot) tip.charStatSlot = slot;
            tip.titleKey = titleKey;
            tip.descriptionKey = descriptionKey;
            return slot;
        }
    }
}

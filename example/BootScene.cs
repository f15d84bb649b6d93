/*
 * Builds the game's boot scene in code. Each manager component gets its own root object, created
 * inactive, whose fields are filled with new assets, text files and UI widgets before the root is
 * appended to Managers. BuildBoot runs every step in a fixed order. The helpers share state
 * through MenuCanvasRoot, HudCanvas, HudToggle, PanelCanvas, Journal and Info, which BuildCanvases
 * sets and every later UI step reads. Buttons are wired as listeners. Handlers on the save and
 * day/night managers look up the instance only when clicked.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using static Delusion.Example.Ui;

namespace Delusion.Example
{
    // The boot scene: one root per manager, built inactive and wired, switched on in the order below (a manager
    // finds another only once that one is on: each comes after those it looks up).
    public partial class GameHost
    {
        public AudioMixer Mixer;
        public Transform MenuCanvasRoot, HudCanvas, HudToggle, PanelCanvas;

        /// <summary>
        /// Creates an inactive root named after the type, e.g. "DelusionStats", and registers it in
        /// Managers at the current position before adding the component. Unity runs no startup
        /// callback on a component added to an inactive object, so the caller can fill its fields
        /// first.
        /// </summary>
        T Manager<T>() where T : MonoBehaviour
        {
            GameObject g = Go(typeof(T).Name, null, false);
            Managers.Add(g);
            return g.AddComponent<T>();
        }

        /// <summary>
        /// The order of the calls is the switch-on order, so a step that builds a manager must come
        /// after the managers it looks up. Several UI steps also depend on objects that earlier
        /// steps create.
        /// </summary>
        public virtual void BuildBoot(Scene scene)
        {
            Mixer = new AudioMixer { name = "DelusionMixer" };
            var eventSystem = Go("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            // One default navigation asset drives the UI input module and is later handed to
            // DelusionInput as defaultNavControls, so both use the same instance.
            var nav = new DefaultInputActions().asset;
            eventSystem.AddComponent<InputSystemUIInputModule>().actionsAsset = nav;

            var settings = Manager<DelusionSettings>();
            settings.mixer = Mixer;
            var grading = ScriptableObject.CreateInstance<PostProcessProfile>();
            grading.AddSettings<ColorGrading>();
            // The profile holds only a ColorGrading entry. postProcessVolume is read here, not
            // created, so the settings component must already provide it.
            settings.postProcessVolume.sharedProfile = grading;

            var text = Manager<DelusionTextFiles>();
            text.generalTextData_allLanguages = Text("generalTextData_allLanguages.txt");
            text.bookData_allLanguages = Text("bookData_allLanguages.txt");
            text.taskData_allLanguages = Text("taskData_allLanguages.txt");
            text.TextDB = Asset<TextDatabase>("TextDatabase.json");
            // Each tagged entry of the text database gets the file TextDB/<Tag>.txt; a tag
            // "Intro", for example, loads TextDB/Intro.txt.
            foreach (TagToTextSet set in text.TextDB.TaggedAssets) set.TxtAsset = Text(Path.Combine("TextDB", set.Tag + ".txt"));

            // Built by hand rather than through Manager<T> because PlayerInput and DelusionInput
            // must sit on one object. It is still added to Managers here, so it switches on after
            // the text files and before the note.
            var inputGo = Go("DelusionInput", null, false);
            Managers.Add(inputGo);
            var controls = Resources.Load<InputActionAsset>("Input/DelusionInputAsset");
            var playerInput = inputGo.AddComponent<PlayerInput>();
            playerInput.actions = controls;
            // PlayerInput starts on the "Player" map of the asset loaded from Resources, and
            // DelusionInput is given the same asset.
            playerInput.defaultActionMap = "Player";
            var input = inputGo.AddComponent<DelusionInput>();
            input.controls = controls;
            input.defaultNavControls = nav;
            input.playerInput = playerInput;

            BuildNote(Manager<DelusionNote>());
            FillSounds(Manager<DelusionAudio>());
            Manager<DelusionSteam>();
            BuildItemDatabase(Manager<DelusionItemDatabase>());
            // BuildCanvases must come before every step below that reads Journal, Info or the
            // canvas fields: stat bars, inventory and alchemy slots, dice labels, menus and the
            // character UI.
            BuildCanvases();

            BuildStats(Manager<DelusionStats>());

            BuildInventory(Manager<DelusionInventory>());

            Manager<DelusionEquipment>();
            Manager<DelusionTasks>();
            Manager<DelusionQuest>().QuestDatabase = Asset<QuestSystemDB>("QuestDatabase.json");
            var alchemy = Manager<DelusionAlchemy>();
            // The three alchemy slots are siblings in the journal's alchemy panel. Like every
            // Slot, they store the tooltip built in BuildCanvases.
            alchemy.slotItemA = Slot<SlotAlchemy>("AlchemySlotA", Journal["alchemyPanel"]);
            alchemy.slotItemB = Slot<SlotAlchemy>("AlchemySlotB", Journal["alchemyPanel"]);
            alchemy.slotItemEnd = Slot<SlotAlchemy>("AlchemySlotEnd", Journal["alchemyPanel"]);
            Manager<DelusionBuffs>();
            Manager<DelusionRegions>();
            Manager<RegionSceneManager>();

            var save = Manager<DelusionSave>();
            save.InitialFactsDB = Asset<InitialFacts>("InitialFactsDB.json");
            // The save icon sits on the Canvases root beside the three canvases and starts fully
            // transparent.
            var saveIcon = Add<SaveIcon>("SaveIcon", MenuCanvasRoot.parent);
            saveIcon.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            save.saveIconScript = saveIcon;

            BuildGui(Manager<DelusionGUI>());
            Manager<DelusionDayNight>();
            BuildMenuPanels(Manager<DelusionMenu>());
            // BuildOptions finds OptionsScreen/OptionsRoot under the menu canvas, so it must
            // follow BuildMenuPanels, which creates that path.
            BuildOptions(settings);
            BuildBooks(Manager<DelusionBooks>());
            BuildCharPanels(Manager<DelusionCharPanels>());
            // BuildCharacterUi fetches the stats, buffs and character-panel managers from
            // Managers, so it must run after all three are created.
            BuildCharacterUi();
            Manager<DelusionDialogueNEW>();
            var dice = Manager<DelusionDiceRoll>();
            // Both roll numbers are labels in rollPanel, which sits directly under PanelCanvas
            // rather than inside the journal.
            dice.requiredNumberText = Label("RequiredNumber", Journal["rollPanel"]);
            dice.resultNumberText = Label("ResultNumber", Journal["rollPanel"]);
            Manager<AirshipUpgradeSystem>();
            Manager<DelusionMusic>();

            BuildSceneControl(Manager<DelusionSceneControl>());
            Manager<DelusionPlayerActions>();
            var spell = Manager<DelusionPlayerSpell>();
            // The cast bar lives under HudToggle with the other HUD widgets.
            spell.castBarParent = Add<Image>("CastBar", HudToggle).gameObject;
            spell.spellEffects = spell.gameObject.AddComponent<SpellEffectActivator>();
            Manager<DelusionPlayerWeapons>();
            Manager<DelusionManager>();
            BuildCinematics(Manager<DelusionCinematics>());
            BuildDialogue();
            BuildItemUi();
            // The Canvases root is appended last, so the canvases, whose widgets call the
            // managers, switch on after all of them.
            Managers.Add(MenuCanvasRoot.parent.gameObject);
        }

        void BuildNote(DelusionNote note)
        {
            // The note and the console are separate children of the manager, each with its own
            // CanvasGroup and texts.
            note.noteFadeTime = 0.5f;
            note.noteStayTime = 3f;
            note.noteObject = Go("Note", note.transform);
            note.noteCanvasGroup = note.noteObject.AddComponent<CanvasGroup>();
            note.displaySprite = Add<Image>("NoteSprite", note.noteObject.transform);
            note.displayText = Label("NoteText", note.noteObject.transform);
            note.consoleObject = Go("Console", note.transform);
            note.consoleCanvasGroup = note.consoleObject.AddComponent<CanvasGroup>();
            note.consoleText = Label("ConsoleText", note.consoleObject.transform);
            note.errorText = Label("ErrorText", note.consoleObject.transform);
            note.consoleFactText = Label("ConsoleFactText", note.consoleObject.transform);
        }

        // Every sound box holds one blank clip named after it, so the game's sounds play (for their length).
        static void FillSounds(DelusionAudio audio)
        {
            // GetFields() without binding flags returns only public fields, so only public
            // AudioClipBox fields are filled. Each box's clip list is replaced, not extended.
            foreach (FieldInfo f in typeof(DelusionAudio).GetFields())
                if (f.FieldType == typeof(AudioClipBox)) ((AudioClipBox)f.GetValue(audio)).audioClips = new[] { Clip(f.Name) };
        }

        static void BuildItemDatabase(DelusionItemDatabase db)
        {
            db.database = ScriptableObject.CreateInstance<ItemDatabaseData>();
            db.database.name = "ItemDatabaseData";
            db.textDatabaseMaster = Text("textDatabaseMaster.txt");
            db.textItemDescriptions_English = Text("textItemDescriptions_English.txt");
            db.alchemyComboData = Text("alchemyComboData.txt");
            db.playerHouseUpgradeData = Text("playerHouseUpgradeData.txt");
            // Blank and whitespace-only lines are dropped and the rest trimmed, so "  Sword  "
            // becomes a Sprite named "Sword". The sprites keep file order, with no gaps for blank
            // lines.
            string[] names = File.ReadAllLines(Path.Combine(DataDir, "SpriteNames.txt"));
            db.iconSprites = Array.ConvertAll(Array.FindAll(names, n => n.Trim().Length > 0), n => new Sprite { name = n.Trim() });
            db.defaultSprite = new Sprite { name = "defaultSprite" };
        }

        // The GUI's three canvases (menus, journal panels, HUD), switched on after the managers their widgets call.
        void BuildCanvases()
        {
            // The root is created inactive, so none of the canvases under it switch on until the
            // root does, when Managers reaches it.
            Transform ui = Go("Canvases", null, false).transform;
            MenuCanvasRoot = Canvas("MenuCanvas", ui, false);
            MenuCanvasRoot.gameObject.AddComponent<MenuCanvas>();
            PanelCanvas = Canvas("GamePanelCanvas", ui, false);
            HudCanvas = Canvas("HUDCanvas", ui, false);
            HudToggle = Go("HUDToggle", HudCanvas).transform;
            Transform journal = Panel("journalContainer", PanelCanvas).transform;
            // "journalContainer" maps to the panel made above. Names in OutsideJournal go directly
            // under PanelCanvas and the rest under the container: "rollPanel" lands on
            // PanelCanvas, "inventoryPanel" inside the journal. The panels are all siblings; none
            // is nested in another.
            foreach (string name in JournalPanels)
                Journal[name] = name == "journalContainer" ? journal : Panel(name, Array.IndexOf(OutsideJournal, name) >= 0 ? PanelCanvas : journal).transform;
            // Info must exist before any Slot, BuffIcon or SheetSlot is built, because each one
            // stores it. It lives in sidePanel, which the loop has just created.
            Info = BuildInfo(Journal["sidePanel"]);
        }

        // The journal's panels (DelusionCharPanels' fields), by field name; the journal texts live under them.
        public readonly System.Collections.Generic.Dictionary<string, Transform> Journal = new System.Collections.Generic.Dictionary<string, Transform>();
        public InfoContextual Info;
        /// <summary>
        /// Creation order of the journal panels. sidePanel must be listed, because BuildInfo is
        /// placed in it.
        /// </summary>
        static readonly string[] JournalPanels = { "journalContainer", "mainTabs", "closePanelsTab", "mainPanel", "sidePanel",
            "subcatBotParent", "inventoryPanel", "itemPanel", "itemAcceptButton", "statsNotesPanel", "characterPanel", "equipmentPanel",
            "rollPanel", "speechPanel", "choicePanel", "itemPanelSeperate", "restPanel", "alchemyPanel", "airshipPanel", "booksPanel",
            "questNotePanel", "charCreatePanel", "mapPanel", "dialogueText", "dialogueChoices", "choiceArrows", "dialogueOptions" };
        /// <summary>
        /// The subset of JournalPanels placed directly on PanelCanvas. A name listed here but
        /// absent from JournalPanels has no effect.
        /// </summary>
        static readonly string[] OutsideJournal = { "rollPanel", "speechPanel", "choicePanel", "itemPanelSeperate", "restPanel", "booksPanel",
            "questNotePanel", "charCreatePanel", "dialogueText", "dialogueChoices", "choiceArrows", "dialogueOptions" };

        // The item / quest tooltip of the journal.
        static InfoContextual BuildInfo(Transform parent)
        {
            // The item part and the quest part are separate children of the tooltip, each with its
            // own texts.
            var info = Add<InfoContextual>("InfoContextual", parent);
            info.itemParent = Go("Item", info.transform);
            info.itemImage = Add<Image>("ItemImage", info.itemParent.transform);
            info.ItemNameText = Label("ItemName", info.itemParent.transform);
            info.ItemStatsText = Label("ItemStats", info.itemParent.transform);
            info.ItemDescriptionText = Add<TMPro.TextMeshProUGUI>("ItemDescription", info.itemParent.transform);
            info.itemUseButton = Button("UseItemButton", info.itemParent.transform, null).gameObject;
            info.questParent = Go("Quest", info.transform);
            info.questDescriptionText = Add<TMPro.TextMeshProUGUI>("QuestDescription", info.questParent.transform);
            return info;
        }

        // An item slot: Button and amount Text, the icon as first child (DelusionInventory blanks GetChild(0)), name.
        T Slot<T>(string name, Transform parent) where T : SlotBase
        {
            // The Button goes on a new object. Icon is created before the Name and Quest children,
            // which keeps it at child index 0.
            Button button = Add<Button>(name, parent);
            GameObject g = button.gameObject;
            Image icon = Add<Image>("Icon", g.transform);
            // The amount Text sits on the slot object itself, not on a child.
            Text amount = g.AddComponent<Text>();
            var slot = g.AddComponent<T>();
            Set(slot, "image", icon);
            Set(slot, "button", button);
            Set(slot, "amountText", amount);
            Set(slot, "canvasGroup", g.AddComponent<CanvasGroup>());
            Set(slot, "infoContextual", Info);
            GameObject nameParent = Go("Name", g.transform);
            Set(slot, "itemNameParent", nameParent);
            Set(slot, "itemName", Label("Text", nameParent.transform));
            // The quest name group starts inactive, while the item name group is active.
            GameObject questParent = Go("Quest", g.transform, false);
            Set(slot, "questNameParent", questParent);
            Set(slot, "questName", Label("Text", questParent.transform));
            // These slot fields are set to null by name; Set must find each of them on T.
            foreach (string unused in new[] { "coinAmtParent", "itemCost", "upgradeMatParent", "upgradeMatImage", "upgradeMatAmt" })
                Set(slot, unused, null);
            return slot;
        }

        // The HUD bars (health, mana, stamina) and the journal's stat texts and level-up buttons.
        void BuildStats(DelusionStats stats)
        {
            // A new CharacterStats instance. BuildCharacterUi later hands this same instance to
            // the lockpick and coin counters.
            stats.characterStats = ScriptableObject.CreateInstance<CharacterStats>();
            stats.characterStats.name = "CharacterStats";
            Transform bars = Go("Bars", HudToggle).transform;
            // Each tuple pairs a bar field with its text field. stamThresholdBar has null, so it
            // gets a slider but no label. Bar fields take the slider's GameObject.
            foreach ((string bar, string text) in new[] { ("healthBar", "healthText"), ("manaBar", "manaText"), ("staminaBar", "stamText"), ("stamThresholdBar", null) })
            {
                Slider slider = Add<Slider>(bar, bars);
                Set(stats, bar, slider.gameObject);
                if (text != null) Set(stats, text, Label(text, slider.transform));
            }
            var flash = Add<StaminaUI_FlashRed>("StaminaFlash", bars);
            flash.redFlash1 = Add<CanvasGroup>("RedFlash1", flash.transform);
            flash.redFlash2 = Add<CanvasGroup>("RedFlash2", flash.transform);
            // Both red flashes start fully transparent.
            flash.redFlash1.alpha = flash.redFlash2.alpha = 0f;
            Set(stats, "staminaFlashScript", flash);

            Transform panel = Journal["characterPanel"];
            foreach (string text in new[] { "coinsAmt", "delusionAmt", "glimmersNeeded", "lockpicksAmt" }) Set(stats, text, Label(text, panel));
            Set(stats, "glimmersBar", Add<Slider>("glimmersBar", panel));
            Set(stats, "delusionThresholds", new[] { 10, 20, 40, 80 });
            string[] core = { "Might", "Guile", "Wisdom", "Persona" };
            UnityEngine.Events.UnityAction[] levelUp = { stats.LevelUpMight, stats.LevelUpGuile, stats.LevelUpWisdom, stats.LevelUpPersona };
            var sliders = new Slider[4];
            var nums = new Text[4];
            var buttons = new Button[4];
            // Index i pairs core[i] with levelUp[i]. For i = 2 this makes WisdomSlider,
            // WisdomValue and a LevelUpWisdom button calling stats.LevelUpWisdom. The three arrays
            // share that order.
            for (int i = 0; i < 4; i++)
            {
                sliders[i] = Add<Slider>(core[i] + "Slider", panel);
                nums[i] = Label(core[i] + "Value", panel);
                buttons[i] = Button("LevelUp" + core[i], panel, levelUp[i]);
            }
            Set(stats, "coreStatSliders", sliders);
            Set(stats, "coreStatNums", nums);
            Set(stats, "coreStatLvlUpBtns", buttons);
            stats.summonUIParent = Add<SummonUIParent>("SummonUI", HudCanvas);
            // The summon template is a separate prefab object holding a SummonUI; only its parent
            // lives on the HUD canvas.
            GameObject summon = EngineLoop.NewPrefab("SummonUI");
            stats.summonUIParent.summonUIPrefab = summon.AddComponent<SummonUI>();
        }

        // The journal's item grids (12 slots, and 3 for the small grid), scroll buttons and bars, the tooltip.
        void BuildInventory(DelusionInventory inventory)
        {
            inventory.inventoryData = ScriptableObject.CreateInstance<InventoryData>();
            inventory.inventoryData.name = "InventoryData";
            Transform panel = Journal["inventoryPanel"];
            inventory.inventoryGridOfTwelve = Go("InventoryGrid", panel);
            inventory.inventoryGridOfThree = Go("SmallGrid", panel);
            // Slot counts come from the lengths of the component's preallocated arrays, so those
            // arrays must exist. Names run Slot0, Slot1, and so on.
            for (int i = 0; i < inventory.inventoryDisplaySlots.Length; i++)
                inventory.inventoryDisplaySlots[i] = Slot<SlotInventory>("Slot" + i, inventory.inventoryGridOfTwelve.transform).gameObject;
            for (int i = 0; i < inventory.smallGridDisplaySlots.Length; i++)
                inventory.smallGridDisplaySlots[i] = Slot<SlotInventory>("SmallSlot" + i, inventory.inventoryGridOfThree.transform).gameObject;
            // Element 0 of each array is read, so both arrays must hold at least one slot.
            inventory.firstSelected = inventory.inventoryDisplaySlots[0];
            inventory.firstSelectedSmallGrid = inventory.smallGridDisplaySlots[0];
            inventory.scrollUp = Button("ScrollUp", panel, inventory.ScrollUpList);
            inventory.scrollDown = Button("ScrollDown", panel, inventory.ScrollDownList);
            inventory.scrollBarObject = Add<Scrollbar>("Scrollbar", panel).gameObject;
            inventory.scrollBarFakeObject = Add<Scrollbar>("ScrollbarFake", panel).gameObject;
            inventory.coinsPanel = Panel("CoinsPanel", panel);
            inventory.noItemCancelBtn = Button("NoItemCancel", panel, null).gameObject;
            inventory.invCategoryTabsParent = Go("CategoryTabs", panel);
            // The category tabs likewise fill the preallocated invCategoryObjs array, named
            // Category0 upward.
            for (int i = 0; i < inventory.invCategoryObjs.Length; i++) inventory.invCategoryObjs[i] = Go("Category" + i, inventory.invCategoryTabsParent.transform);
            Set(inventory, "infoContextual", Info);
        }

        void BuildGui(DelusionGUI gui)
        {
            gui.menuCanvas = MenuCanvasRoot.gameObject;
            gui.gamePanelCanvas = PanelCanvas.gameObject;
            gui.hudCanvas = HudCanvas.gameObject;
            gui.hudToggle = HudToggle.gameObject;
            gui.scopeScreen = Panel("ScopeScreen", HudCanvas, true);
            gui.flashScript = Add<HUDFlashScript>("Flashes", HudCanvas);
            gui.flashScript.redFlashScreen = Add<CanvasGroup>("RedFlash", gui.flashScript.transform);
            gui.flashScript.whiteFlashScreen = Add<CanvasGroup>("WhiteFlash", gui.flashScript.transform);
            gui.flashScript.blackFlashScreen = Add<CanvasGroup>("BlackFlash", gui.flashScript.transform);
            // The red, white and black screens all start transparent. Without the true argument,
            // GetComponentsInChildren skips inactive children.
            foreach (CanvasGroup cg in gui.flashScript.GetComponentsInChildren<CanvasGroup>()) cg.alpha = 0f;
            gui.enemyHealthBar = Add<EnemyHealthBar>("EnemyHealthBar", HudCanvas);
            gui.enemyHealthBar.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            var use = Add<UseIconDisplay>("UseIcon", HudToggle);
            use.useIconIMG = Add<Image>("Icon", use.transform);
            use.useIcon = use.useIconIMG.gameObject;
            use.difficultyFramesIMG = Add<Image>("Frames", use.transform);
            use.difficultyFrames = use.difficultyFramesIMG.gameObject;
            use.difficultyGlow = Go("Glow", use.transform);
            use.text = Label("Key", use.transform);
            // With a null parent, the fade canvas sits outside the Canvases root, so its
            // activation does not depend on that root.
            gui.fadeCanvasScript = Add<FadeCanvas>("FadeCanvas", null);
            gui.fadeCanvasScript.fadeScreenCanvas = gui.fadeCanvasScript.gameObject;
            gui.fadeCanvasScript.faderCanvasGroup = gui.fadeCanvasScript.gameObject.AddComponent<CanvasGroup>();
            gui.fadeCanvasScript.faderCanvasGroup.alpha = 0f;
            gui.fadeCanvasScript.loadingArtwork = Panel("LoadingArtwork", gui.fadeCanvasScript.transform);
        }

        // The menu panels of the menu canvas, their buttons wired to the game's handlers as the inspector would.
        void BuildMenuPanels(DelusionMenu menu)
        {
            Transform root = MenuCanvasRoot;
            // DelusionSave is looked up when a button is clicked rather than now, because its
            // manager object is still inactive while the menus are built.
            Func<DelusionSave> save = () => MonoSingleton<DelusionSave>.Instance;
            // MenuCanvas was added to this canvas in BuildCanvases; Quit, ReturnTitle and
            // ResetControls are wired to it.
            var canvas = root.GetComponent<MenuCanvas>();

            menu.titleScreen = Panel("TitleScreen", root);
            Label("Title", menu.titleScreen.transform, null, "DELUSION");
            Button("PlayButton", menu.titleScreen.transform, menu.ActivateLoadScreen, "MENU_PLAY");
            Button("OptionsButton", menu.titleScreen.transform, menu.ActivateOptionsScreen, "MENU_OPTIONS");
            Button("ControlsButton", menu.titleScreen.transform, menu.ActivateControlScreen, "MENU_CONTROLS");
            Button("QuitButton", menu.titleScreen.transform, canvas.Quit, "MENU_QUIT");

            menu.loadScreen = Panel("LoadScreen", root);
            menu.demoLoadScreen = Panel("DemoLoadScreen", root);
            string[] slots = { "One", "Two", "Three" };
            // The play, erase and quick arrays are index-aligned with slots: index 1 builds
            // SlotTwo, EraseSlotTwo and QuickStartTwo.
            UnityEngine.Events.UnityAction[] play = { () => save().SaveSlotOne(), () => save().SaveSlotTwo(), () => save().SaveSlotThree() };
            UnityEngine.Events.UnityAction[] erase = { menu.ActivateConfirm_EraseSlot1, menu.ActivateConfirm_EraseSlot2, menu.ActivateConfirm_EraseSlot3 };
            UnityEngine.Events.UnityAction[] quick = { () => save().QuickSaveSlotOne(), () => save().QuickSaveSlotTwo(), () => save().QuickSaveSlotThree() };
            menu.saveSlotText = new Text[3];
            menu.eraseSaveButtons = new GameObject[3];
            menu.quickStartButtons = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                Button slot = Button("Slot" + slots[i], menu.loadScreen.transform, play[i]);
                // Passing true includes inactive children when finding the slot button's Text.
                menu.saveSlotText[i] = slot.GetComponentInChildren<Text>(true);
                menu.eraseSaveButtons[i] = Button("EraseSlot" + slots[i], menu.loadScreen.transform, erase[i], "MENU_ERASE").gameObject;
                menu.quickStartButtons[i] = Button("QuickStart" + slots[i], menu.loadScreen.transform, quick[i], "MENU_QUICKSTART").gameObject;
            }
            // Every Back button on these screens calls ActivateMenu(true).
            Button("Back", menu.loadScreen.transform, () => menu.ActivateMenu(true), "MENU_BACK");

            menu.difficultyScreen = Panel("DifficultyScreen", root);
            Label("Heading", menu.difficultyScreen.transform, "MENU_DIFFICULTY");
            Button("NormalMode", menu.difficultyScreen.transform, () => save().StartNormalMode(), "MENU_NORMAL");
            Button("HardMode", menu.difficultyScreen.transform, () => save().StartHardMode(), "MENU_HARD");
            Button("Back", menu.difficultyScreen.transform, () => menu.ActivateMenu(true), "MENU_BACK");

            menu.pauseScreen = Panel("PauseScreen", root);
            Label("Heading", menu.pauseScreen.transform, "MENU_PAUSED");
            Button("ResumeButton", menu.pauseScreen.transform, menu.DeactivateMenu, "MENU_RESUME");
            Button("OptionsButton", menu.pauseScreen.transform, menu.ActivateOptionsScreen, "MENU_OPTIONS");
            Button("ControlsButton", menu.pauseScreen.transform, menu.ActivateControlScreen, "MENU_CONTROLS");
            Button("ReturnTitleButton", menu.pauseScreen.transform, canvas.ReturnTitle, "MENU_RETURN_TITLE");
            Button("QuitButton", menu.pauseScreen.transform, canvas.Quit, "MENU_QUIT");

            menu.optionsScreen = Panel("OptionsScreen", root);
            menu.optionsRoot = Panel("OptionsRoot", menu.optionsScreen.transform);
            menu.optionsResolution = Panel("OptionsResolution", menu.optionsScreen.transform);
            Button("Back", menu.optionsScreen.transform, () => menu.ActivateMenu(true), "MENU_BACK");

            menu.controlScreen = Panel("ControlScreen", root);
            menu.menusBindingPanel = Panel("MenusBindings", menu.controlScreen.transform);
            menu.movementBindingPanel = Panel("MovementBindings", menu.controlScreen.transform);
            menu.actionsBindingPanel = Panel("ActionsBindings", menu.controlScreen.transform);
            menu.selectionBindingPanel = Panel("SelectionBindings", menu.controlScreen.transform);
            menu.airshipBindingPanel_1 = Panel("AirshipBindings1", menu.controlScreen.transform);
            menu.airshipBindingPanel_2 = Panel("AirshipBindings2", menu.controlScreen.transform);
            Button("ResetControlsButton", menu.controlScreen.transform, canvas.ResetControls, "MENU_RESET_CONTROLS");
            Button("Back", menu.controlScreen.transform, () => menu.ActivateMenu(true), "MENU_BACK");

            menu.blackPanel = Panel("BlackPanel", root);
            menu.confirmCanvas = Canvas("ConfirmCanvas", root).gameObject;
            menu.confirmScreen = Panel("ConfirmScreen", menu.confirmCanvas.transform);
            menu.confirmScreenText = Label("Message", menu.confirmScreen.transform);
            Button("Accept", menu.confirmScreen.transform, menu.AcceptConfirmScreen, "MENU_YES");
            Button("Cancel", menu.confirmScreen.transform, menu.CancelConfirmScreen, "MENU_NO");
            menu.confirmAmtScreen = Panel("ConfirmAmountScreen", menu.confirmCanvas.transform);
            Transform amt = menu.confirmAmtScreen.transform;
            menu.confirmAmtScreenText = Label("Message", amt);
            menu.confirmAmtText = Label("Amount", amt);
            menu.confirmAmtPriceText = Label("Price", amt);
            menu.confirmAmtSlider = Add<Slider>("AmountSlider", amt);
            // The amount slider starts at 1 and snaps to whole numbers. The new value is dropped,
            // since ChangeAmountSlider takes no argument.
            menu.confirmAmtSlider.minValue = 1;
            menu.confirmAmtSlider.wholeNumbers = true;
            menu.confirmAmtSlider.onValueChanged.AddListener(v => menu.ChangeAmountSlider());
            Button("Accept", amt, menu.AcceptConfirmScreen, "MENU_YES");
            Button("Cancel", amt, menu.CancelConfirmScreen, "MENU_NO");
        }

        // The options widgets (each calling OptionChanged), the language button and the resolution list (a prefab's copies).
        void BuildOptions(DelusionSettings settings)
        {
            // The local functions below capture root and settings, so every widget lands in
            // OptionsRoot.
            Transform root = MenuCanvasRoot.Find("OptionsScreen/OptionsRoot");
            Slider Widget(string name, float min, float max, bool whole = false)
            {
                var slider = Add<Slider>(name, root);
                slider.minValue = min;
                slider.maxValue = max;
                slider.wholeNumbers = whole;
                // Any change, whatever its value, calls OptionChanged.
                slider.onValueChanged.AddListener(v => settings.OptionChanged());
                return slider;
            }
            Toggle Check(string name)
            {
                var toggle = Add<Toggle>(name, root);
                toggle.onValueChanged.AddListener(v => settings.OptionChanged());
                return toggle;
            }
            // Ranges: look sensitivity 0.1–10, field of view 50–120 in whole steps, camera motion
            // and the three volumes 0–1, frame rate 30–240 in whole steps.
            settings.lookSensitivitySlider = Widget("LookSensitivity", 0.1f, 10f);
            settings.fieldOfViewSlider = Widget("FieldOfView", 50f, 120f, true);
            settings.cameraMotionSlider = Widget("CameraMotion", 0f, 1f);
            settings.musicVolumeSlider = Widget("MusicVolume", 0f, 1f);
            settings.effectsVolumeSlider = Widget("EffectsVolume", 0f, 1f);
            settings.voiceoverVolumeSlider = Widget("VoiceoverVolume", 0f, 1f);
            settings.frameRateSlider = Widget("FrameRate", 30f, 240f, true);
            settings.invertYToggle = Check("InvertY");
            settings.fullscreenToggle = Check("Fullscreen");
            settings.vSyncToggle = Check("VSync");
            settings.languageText = Button("LanguageButton", root, settings.ChangeLanguage).GetComponentInChildren<Text>(true);
            // The root resolution button is a RootMenuButton whose click calls ChooseResolution
            // directly.
            Button resolution = Button("ResolutionButton", root, null);
            settings.resolutionMenuButton = resolution.gameObject.AddComponent<ButtonResolution>();
            settings.resolutionMenuButton.resButtonType = ButtonResolution.ResolutionButtonType.RootMenuButton;
            settings.resolutionMenuButton.textField = resolution.GetComponentInChildren<Text>(true);
            resolution.onClick.AddListener(settings.resolutionMenuButton.ChooseResolution);
            settings.resolutionButtonParent = Go("ResolutionList", MenuCanvasRoot.Find("OptionsScreen/OptionsResolution")).transform;
            // The template for list entries is a prefab with a Button, a ButtonResolution and a
            // Text label. Its click target is named in a PersistentCall component instead of a
            // listener added here.
            GameObject prefab = EngineLoop.NewPrefab("ResolutionEntry");
            prefab.AddComponent<Button>();
            settings.resolutionButtonPrefab = prefab.AddComponent<ButtonResolution>();
            settings.resolutionButtonPrefab.textField = Label("Text", prefab.transform);
            prefab.AddComponent<PersistentCall>().method = "ChooseResolution";
        }

        void BuildBooks(DelusionBooks books)
        {
            books.mapUI = Add<MapUserInterface>("MapUI", Journal["mapPanel"]);
            // All three panels are in OutsideJournal, so they sit directly under PanelCanvas.
            Transform book = Journal["booksPanel"], note = Journal["questNotePanel"], create = Journal["charCreatePanel"];
            books.titleText = Add<TMPro.TextMeshProUGUI>("Title", book);
            books.page1 = Go("Page1", book);
            books.page2 = Go("Page2", book);
            books.page1_Text = Add<TMPro.TextMeshProUGUI>("Text", books.page1.transform);
            books.page2_Text = Add<TMPro.TextMeshProUGUI>("Text", books.page2.transform);
            books.page1_Num = Add<TMPro.TextMeshProUGUI>("Number", books.page1.transform);
            books.page2_Num = Add<TMPro.TextMeshProUGUI>("Number", books.page2.transform);
            books.btn_Exit = Button("BookExit", book, books.BookButtonExit);
            books.btn_Left = Button("BookLeft", book, books.BookButtonLeft);
            books.btn_Right = Button("BookRight", book, books.BookButtonRight);
            books.QuestNotePanel_Inner = Add<RectTransform>("Inner", note);
            books.QuestNotePanel_Words = Go("Words", books.QuestNotePanel_Inner);
            books.QuestNotePanel_Sprite = Go("Sprite", books.QuestNotePanel_Inner);
            books.questNote_Title = Add<TMPro.TextMeshProUGUI>("Title", books.QuestNotePanel_Words.transform);
            books.questNote_Text = Add<TMPro.TextMeshProUGUI>("Text", books.QuestNotePanel_Words.transform);
            // The quest note's exit reuses BookButtonExit.
            Button("QuestNoteExit", note, books.BookButtonExit);
            books.headerText = Add<TMPro.TextMeshProUGUI>("Header", create);
            books.charStoryBtn_1 = CharStory(1, create, books);
            books.charStoryBtn_2 = CharStory(2, create, books);
            books.charStoryBtn_3 = CharStory(3, create, books);
            books.charStoryBtn_4 = CharStory(4, create, books);
            books.charCreateBackBtn = Button("CharCreateBack", create, books.CharStoryBackBtn).gameObject;
        }

        // A backstory choice of character creation: its button calls the matching DelusionBooks handler.
        static ButtonCharCreation CharStory(int n, Transform parent, DelusionBooks books)
        {
            // n is 1-based: n = 3 picks click[2], CharCreateBtn_Three. An n outside 1–4 throws
            // IndexOutOfRangeException.
            UnityEngine.Events.UnityAction[] click = { books.CharCreateBtn_One, books.CharCreateBtn_Two, books.CharCreateBtn_Three, books.CharCreateBtn_Four };
            Button b = Add<Button>("CharStory" + n, parent);
            b.onClick.AddListener(click[n - 1]);
            var story = b.gameObject.AddComponent<ButtonCharCreation>();
            story.headerImage = Add<Image>("Image", b.transform);
            story.storyTitle = Add<TMPro.TextMeshProUGUI>("StoryTitle", b.transform);
            story.storyText = Add<TMPro.TextMeshProUGUI>("StoryText", b.transform);
            story.statTitle = Add<TMPro.TextMeshProUGUI>("StatTitle", b.transform);
            story.statText = Add<TMPro.TextMeshProUGUI>("StatText", b.transform);
            return story;
        }

        void BuildCharPanels(DelusionCharPanels panels)
        {
            // Each Journal entry is assigned, by its key, to the DelusionCharPanels field of that
            // name as a GameObject.
            foreach (var kv in Journal) Set(panels, kv.Key, kv.Value.gameObject);
            panels.debugSpawnPanel = Add<DebugSpawnPanel>("DebugSpawnPanel", PanelCanvas, false);
            panels.coinDisplay = Add<CoinDisplaySeperate>("CoinDisplay", PanelCanvas);
            panels.playerHousePanel = Add<PlayerHousePanel>("PlayerHousePanel", PanelCanvas, false);
            panels.libraryBookPanel = Add<LibraryBookPanel>("LibraryBookPanel", PanelCanvas, false);
        }

        void BuildSceneControl(DelusionSceneControl control)
        {
            // The load-screen canvas hangs under the scene-control manager's own object, so it
            // switches on with that manager.
            Transform load = Canvas("LoadScreenCanvas", control.transform, false);
            control.loadScreenCanvas = load.gameObject;
            control.faderCanvasGroup = load.gameObject.AddComponent<CanvasGroup>();
            control.loadingArtwork = Panel("LoadingArtwork", load);
            control.rotatingIcon = Panel("RotatingIcon", load);
            // The credit screen option sits on the menu canvas, not on the load screen.
            control.creditScreenOption = Add<CreditScreenOption>("CreditScreenOption", MenuCanvasRoot);
        }

        // Logos, then the intro video, then the title: the boot cinematic as its animator and video run it.
        void BuildCinematics(DelusionCinematics cine)
        {
            cine.mixer = Mixer;
            Transform canvas = Canvas("CinematicsCanvas", cine.transform, false);
            cine.CinematicsCanvas = canvas.GetComponent<Canvas>();
            var logos = Add<Animator>("StartupLogos", canvas, false);
            var c = new RuntimeAnimatorController();
            // Idle is the looping state set up first.
            c.AddState("Idle", 1f, loop: true);
            var complete = ScriptableObject.CreateInstance<CinematicComplete>();
            complete.cinematicType = CinematicComplete.CinematicType.StartupLogos;
            // CinematicStart carries a CinematicComplete marked StartupLogos.
            c.AddState("CinematicStart", 3f).AddBehaviour(complete);
            // At exit time 1, meaning one full pass of the state, the controller moves from
            // CinematicStart to Idle.
            c.AddTransition("CinematicStart", "Idle").ExitTime(1f);
            logos.runtimeAnimatorController = c;
            // Unscaled time keeps the logos animating regardless of Time.timeScale.
            logos.updateMode = AnimatorUpdateMode.UnscaledTime;
            cine.startupLogosAnim = logos;
            Transform video = Go("IntroVideo", canvas, false).transform;
            cine.videoPlayer = Add<VideoPlayer>("VideoPlayer", video, false);
            // The intro video is a clip named "IntroVideo" with length 4.
            cine.videoPlayer.clip = new VideoClip { name = "IntroVideo", length = 4 };
            Transform cutscenes = Go("DialogueCutscenes", cine.transform, false).transform;
            cine.dialogueCutscenesCanvas = Add<CanvasGroup>("DialogueCutscenesCanvas", cutscenes, false);
        }
    }
}

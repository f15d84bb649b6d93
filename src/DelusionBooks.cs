/*
 * Runs the in-game book reader, the quest-note popup, map-chart progress and the three-step
 * character backstory picker, and writes the results of each to the save as facts. A book opens
 * through StartBook. CalculateBookData then puts the same text into both page labels,
 * DelayedPageCheck counts the TMP pages one frame later, RefreshBook chooses the visible pair of
 * pages and CalculateBookButtons enables or disables navigation. The page, exit and menu inputs
 * from DelusionInput reach the left, right and exit handlers, which act only while the book panel
 * is the active panel. Character creation starts with a prelude note; closing it opens the Youth
 * screen. Each pick then stores a stat and moves on to Career, then Downfall, and then
 * EndCharacterCreation. Map landmarks become inventory items through AddMapMarker, and ChartHandIn
 * turns those items into coin and checks region and academy progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DelusionBooks : MonoSingleton<DelusionBooks>
{
	#region VARIABLES
	[Header("Book State")]
	public BookState currentBookState;
	/// <summary>
	/// Page shown on the left side (page1). Page 0 exists only for image books and is the
	/// title-and-image page; text pages start at 1. The navigation handlers clamp it to 0..99.
	/// </summary>
	public int currentBookPage = 1;
	/// <summary>
	/// Derived in RefreshBook as currentBookPage + 1 and shown on the right side (page2).
	/// </summary>
	private int nextBookPage;
	/// <summary>
	/// TMP page count of the current text. It is measured a frame after the text is set, so until
	/// DelayedPageCheck runs it still holds the previous book's count.
	/// </summary>
	public int currentPagesTotal = 1;
	
	[Header("TMP GUI Assignments")]
	public TextMeshProUGUI titleText;
	public TextMeshProUGUI page1_Text;
	public TextMeshProUGUI page2_Text;
	public TextMeshProUGUI page1_Num;
	public TextMeshProUGUI page2_Num;
	public TextMeshProUGUI questNote_Title;
	public TextMeshProUGUI questNote_Text;

	[Header("General GUI Assignments")]
	public GameObject doublePageBackImgs;
	public GameObject titleAndImagePage;
	public Image bookImage;
	public GameObject page1;
	public GameObject page2;
	public Button btn_Exit;
	public Button btn_Left;
	public Button btn_Right;
	public RectTransform QuestNotePanel_Inner;
	public GameObject QuestNotePanel_Words;
	public GameObject QuestNotePanel_Sprite;

	/// <summary>
	/// Book loaded by StartBook; every book method after that reads from it.
	/// </summary>
	private BookTextData currentBookData;
	/// <summary>
	/// Chooses a step of 2 or 1 in the navigation handlers and the end-of-book test for the right
	/// button.
	/// </summary>
	private bool doublePages;
	private bool hasImage;
	/// <summary>
	/// Mode asked for in StartBook. RefreshBook compares against it to switch an image book back to
	/// its image layout when the reader returns to the first page, because currentBookState changes
	/// to the text variant once the reader pages forward.
	/// </summary>
	private BookState startingBookState;
	/// <summary>
	/// Raised after every successful StartBook, after the book id has been added to the read list.
	/// </summary>
	public event System.Action RefreshLibrary;
	private bool bookHasLoaded;
	/// <summary>
	/// Prefix for Youth titles in GetStatTitle; skillMod is used for Career and Downfall titles.
	/// </summary>
	private string statMod = "+ 2 ";
	private string skillMod = "+ 20 ";

	[Header("Map Stuff")]
	public MapUserInterface mapUI;

	[Header("Character Creation")]
	public ButtonCharCreation charStoryBtn_1;
	public ButtonCharCreation charStoryBtn_2;
	public ButtonCharCreation charStoryBtn_3;
	public ButtonCharCreation charStoryBtn_4;
	public TextMeshProUGUI headerText;
	public GameObject charCreateBackBtn;
	/// <summary>
	/// When set, the next book exit calls DemoComplete and clears this flag, so it fires once.
	/// </summary>
	[HideInInspector]
	public bool demoFinalNoteActive;

	/// <summary>
	/// Inactive means no creation is running. Prelude covers the intro note. Youth, Career and
	/// Downfall are the three choice screens, in that order.
	/// </summary>
	public enum CharStoryStage
	{
		Inactive,
		Youth,
		Career,
		Downfall,
		Prelude
	}
	public CharStoryStage currentCharStoryStage;
	#endregion

	#region SETUP
	/// <summary>
	/// Page overflow mode makes TMP split long text into pages, so pageToDisplay can pick a single
	/// one. Both the page inputs and the panel inputs turn pages, and both inventory and menu close
	/// the book.
	/// </summary>
	public override void Init()
	{
		base.Init();
		page1_Text.overflowMode = TextOverflowModes.Page;
		page2_Text.overflowMode = TextOverflowModes.Page;
		currentCharStoryStage = CharStoryStage.Inactive;

		//Events
		MonoSingleton<DelusionInput>.Instance.PageLeft += BookButtonLeft;
		MonoSingleton<DelusionInput>.Instance.PanelLeft += BookButtonLeft;
		MonoSingleton<DelusionInput>.Instance.PageRight += BookButtonRight;
		MonoSingleton<DelusionInput>.Instance.PanelRight += BookButtonRight;
		MonoSingleton<DelusionInput>.Instance.Inventory += BookButtonExit;
		MonoSingleton<DelusionInput>.Instance.Menu += BookButtonExit;

		mapUI.CreateMapCompleteLists();
	}

	/// <summary>
	/// Removes the same six handlers that Init added. The Instance check skips this when the input
	/// singleton is not available at teardown.
	/// </summary>
	public override void OnDestroy()
	{
		if (MonoSingleton<DelusionInput>.Instance != null)
		{
			MonoSingleton<DelusionInput>.Instance.PageLeft -= BookButtonLeft;
			MonoSingleton<DelusionInput>.Instance.PanelLeft -= BookButtonLeft;
			MonoSingleton<DelusionInput>.Instance.PageRight -= BookButtonRight;
			MonoSingleton<DelusionInput>.Instance.PanelRight -= BookButtonRight;
			MonoSingleton<DelusionInput>.Instance.Inventory -= BookButtonExit;
			MonoSingleton<DelusionInput>.Instance.Menu -= BookButtonExit;
		}
	}
	#endregion

	#region NOTES
	/// <summary>
	/// Looks up the text keys through GetText and passes the results on, returning StartQuestNote's
	/// result.
	/// </summary>
	public bool StartSimpleQuestNote(string titleREF, string contentREF, bool isLarge, string spriteID)
	{
		string title = MonoSingleton<DelusionTextFiles>.Instance.GetText(titleREF);
		string content = MonoSingleton<DelusionTextFiles>.Instance.GetText(contentREF);

		return StartQuestNote(title, content, isLarge, spriteID);
	}

	/// <summary>
	/// Returns false and changes nothing unless the player is idle. Otherwise it sizes the panel,
	/// picks the word view or the sprite view, converts the strings with GenerateTMPTags, sets the
	/// QuestNote state, opens the GUI and fills the labels.
	/// </summary>
	public bool StartQuestNote(string titleString, string contentString, bool isLarge, string spriteID)
	{
		if (!MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
			return false;

		if (isLarge)
		{
			// Large notes are 1200x650 and regular notes are 900x450, set on the inner panel's
			// sizeDelta.
			QuestNotePanel_Inner.sizeDelta = new Vector2(1200, 650);
		}
		else
		{
			QuestNotePanel_Inner.sizeDelta = new Vector2(900, 450);
		}

		// Only null selects the word view; any other value, an empty string included, goes to the
		// sprite view and a sprite lookup.
		if (spriteID == null)
		{
			QuestNotePanel_Words.SetActive(true);
			QuestNotePanel_Sprite.SetActive(false);
		}
		else
		{
			QuestNotePanel_Words.SetActive(false);
			QuestNotePanel_Sprite.SetActive(true);
			QuestNotePanel_Sprite.GetComponent<Image>().sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteID);
		}

		titleString = MonoSingleton<DelusionTextFiles>.Instance.GenerateTMPTags(titleString);
		contentString = MonoSingleton<DelusionTextFiles>.Instance.GenerateTMPTags(contentString);

		// The state is set before ActivateQuestNote, so the GUI opens with the book already in
		// QuestNote mode.
		currentBookState = BookState.QuestNote;
		MonoSingleton<DelusionGUI>.Instance.ActivateQuestNote();
		questNote_Title.text = titleString;
		questNote_Text.text = contentString;
		return true;
	}

	/// <summary>
	/// Returns true only for a landmark that is new to the map list. Both refusals, not being near
	/// a landmark and the landmark already being mapped, show the same NOTE_MAP_NO note. On success
	/// it records the landmark, gives one chart item, refreshes the map UI, runs the Hallow check
	/// and triggers the first-map achievement and fact.
	/// </summary>
	public bool AddMapMarker()
	{
		if (MonoSingleton<DelusionRegions>.Instance.playerNearMapLandmark == false)
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_MAP_NO", false);
			return false;
		}

		string _location = MonoSingleton<DelusionRegions>.Instance.currentMapLandmark;
		if (MonoSingleton<DelusionStats>.Instance.CheckMapList(_location) == true)
		{
			//Map cartographer - this area has been mapped already
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_MAP_NO", false);
			return false;
		}

		MonoSingleton<DelusionStats>.Instance.AddToMapList(_location);
		MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconMap", "NOTE_MAP_UPDATED", true);

		// mapIsLandmark decides which item id AddChartItem creates.
		AddChartItem(MonoSingleton<DelusionRegions>.Instance.mapIsLandmark);
		RefreshMap();
		// The result is ignored here, but CheckHallowCharts still triggers mapHallow stage 20 once
		// all four Hallow maps are recorded.
		CheckHallowCharts();

		MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("33_MAP_1", "FirstMapMarker");

		return true;
	}

	/// <summary>
	/// Creates one Poor-rarity item, "mapLandmark" for landmarks and otherwise "mapChart", and
	/// stores it with a popup if it is new.
	/// </summary>
	private void AddChartItem(bool isLandmark)
	{
		string _id = "mapChart";
		if (isLandmark)
			_id = "mapLandmark";

		var _item = MonoSingleton<DelusionInventory>.Instance.CreateItem(_id, ItemRarity.Poor, 1);
		MonoSingleton<DelusionInventory>.Instance.StoreItem(_item, ItemPopupMode.PopupIfNew);
	}

	/// <summary>
	/// True only when the list is non-null, non-empty and every entry passes CheckIndividualID. The
	/// loop does not stop early. Example: ["hallowMid", null] with hallowMid recorded returns true;
	/// an empty list returns false.
	/// </summary>
	public bool CheckMapIDs(List<string> mapsToCheck)
	{
		bool _output = true;
		if (mapsToCheck == null) { return false; }
		if (mapsToCheck.Count < 1) { return false; }

		for (int i = 0; i < mapsToCheck.Count; i++)
		{
			if (CheckIndividualID(mapsToCheck[i]) == false)
				_output = false;
		}

		return _output;
	}

	private bool CheckIndividualID(string mapID)
	{
		// A null id counts as already mapped, so it never fails the whole check.
		if (mapID == null) { return true; }
		return MonoSingleton<DelusionStats>.Instance.CheckMapList(mapID);
	}

	// This is used to check region level actions, like world level story quests
	private List<string> ReturnHallowMapList()
	{
		List<string> _output = new List<string>();
		_output.Add("hallowMid");
		_output.Add("hallowWest");
		_output.Add("hallowEast");
		_output.Add("hallowSouth");
		return _output;
	}

	private int ChartRewardCalculate(int amount, int goldPerChart)
	{
		return amount * goldPerChart;
	}

	/// <summary>
	/// Pays for the whole stacks of both chart items, found at any rarity, and returns early if the
	/// player has neither. Charts pay 8 coins each and landmarks 4. Example: 3 charts and 2
	/// landmarks give 24 + 8 = 32 coins. The stacks are removed after payment, and then the region
	/// and academy checks run.
	/// </summary>
	public void ChartHandIn()
	{
		var _chartItem = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("mapChart");
		var _landmarkItem = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("mapLandmark");

		if (_chartItem == null && _landmarkItem == null) { return; }

		int _gold1 = 0;
		int _gold2 = 0;
		if (_chartItem != null)
			_gold1 = ChartRewardCalculate(_chartItem.amount, 8);
		if (_landmarkItem != null)
			_gold2 = ChartRewardCalculate(_landmarkItem.amount, 4);

		int _goldTotal = _gold1 + _gold2;

		MonoSingleton<DelusionStats>.Instance.ChangeCoin(_goldTotal, true);

		if (_chartItem != null)
			MonoSingleton<DelusionInventory>.Instance.RemoveItem(_chartItem, _chartItem.amount, true);
		if (_landmarkItem != null)
			MonoSingleton<DelusionInventory>.Instance.RemoveItem(_landmarkItem, _landmarkItem.amount, true);

		// These checks read the recorded map list and map count, not the items just removed, so
		// running them after removal does not change their results.
		CheckRegionCharts();
		CheckAcademyReccomendation();
		// The fact is cleared because the player no longer holds either item after the hand-in.
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("GotChartOrLandmark", false);
	}

	/// <summary>
	/// The Hallow check runs only while the ChartsHallowComplete fact is false. On completion it
	/// triggers mapHallow stage 30 and stores the fact. ChartsRegionComplete follows _trigger, so
	/// it is true only after a call in which Hallow completed, and false after every other call.
	/// </summary>
	private void CheckRegionCharts()
	{
		bool _trigger = false;

		bool _temp = true;
		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("ChartsHallowComplete", out _temp);
		if (_temp == false)
		{
			// CheckHallowCharts itself triggers stage 20 first, so on completion stage 20 and then
			// stage 30 fire within this one call.
			if (CheckHallowCharts() == true)
			{
				MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mapHallow", 30);
				MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsHallowComplete", true);
				_trigger = true;
			}
		}

		//Useful end of chain sector to set a value as true if EVERY region is complete:
		if (_trigger == true)
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsRegionComplete", true);
		else
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsRegionComplete", false);
	}

	/// <summary>
	/// Triggers mapHallow stage 20 each time it finds all four Hallow maps recorded and returns
	/// true; it returns false otherwise.
	/// </summary>
	private bool CheckHallowCharts()
	{
		if (CheckMapIDs(ReturnHallowMapList()) == true)
		{
			MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("mapHallow", 20);
			return true;
		}

		return false;
	}

	private bool CheckEndlessCharts()
	{
		return false;
	}

	private bool CheckClockworkCharts()
	{
		return false;
	}

	private void CheckSpecialCharts()
	{

	}

	/// <summary>
	/// The player qualifies for the academy stage when the academyEntry task is missing or its
	/// active stage id is below 40, and more than 3 maps are recorded. Example: task at stage 10
	/// with 4 maps triggers stage 40; 3 maps does not. ChartsForAcademy records whether this call
	/// triggered it.
	/// </summary>
	private void CheckAcademyReccomendation()
	{
		bool _trigger = false;

		// If we haven't given any official recommendation...
		bool _stageCheck = false;
		var _task = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("academyEntry");
		if (_task == null)
		{
			_stageCheck = true; //If there's no task, it's because the spell hasn't been purchased, but we should let them make a report anyway, just write this Q on a scrap of paper
		}
		else
		{
			//If the task isn't in the initial stage...
			if (_task.activeStage.stageID < 40)
			{
				//We will let them unlock it if they after they hand their first charts in
				_stageCheck = true;
			}
		}

		if (_stageCheck == true)
		{
			// ...and we have enough charts
			if (MonoSingleton<DelusionStats>.Instance.CheckMapCount() > 3)
			{
				// Give an academy recommendation note
				MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger("academyEntry", 40);
				_trigger = true;
			}
		}

		if (_trigger == true)
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsForAcademy", true);
		else
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("ChartsForAcademy", false);
	}

	public void RefreshMap()
	{
		mapUI.RefreshData();
	}

	public void ResetMap()
	{
		mapUI.DeactivateAll();
	}
	#endregion

	#region BOOK LIBRARY
	/// <summary>
	/// Returns false if idle is required and the player is busy, or if the book id finds no data.
	/// Otherwise it lays out the book, opens the GUI, adds the id to the read list once and raises
	/// RefreshLibrary.
	/// </summary>
	public bool StartBook(string bookID, BookState newBookState, bool needsIdle)
	{
		if (needsIdle == true)
		{
			if (!MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle())
				return false;
		}

		// Both fields start in the requested mode; later steps may change currentBookState to a
		// text variant, while startingBookState keeps the original.
		startingBookState = newBookState;
		currentBookState = newBookState;
		currentBookData = MonoSingleton<DelusionTextFiles>.Instance.ReturnBook(bookID);

		if (currentBookData == null)
		{
			return false;
		}

		// This also starts DelayedPageCheck. The RefreshBook below therefore runs with the
		// previous page total, and the coroutine calls RefreshBook again a frame later with the
		// measured count.
		CalculateBookData();

		// Only the four reader modes set up a layout; any other state, such as QuestNote, leaves
		// the panels as they were.
		switch (newBookState)
		{
			case BookState.SingleText:
				StartSingleText();
				break;
			case BookState.SingleImage:
				StartSingleImage();
				break;
			case BookState.DoubleText:
				StartDoubleText();
				break;
			case BookState.DoubleImage:
				StartDoubleImage();
				break;
		}

		RefreshBook();
		MonoSingleton<DelusionGUI>.Instance.ActivateBook();

		// The Contains check keeps each book id in the read list at most once, however often it is
		// opened.
		if (MonoSingleton<DelusionStats>.Instance.characterStats.booksReadList.Contains(bookID) == false)
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.booksReadList.Add(bookID);
		}
		bookHasLoaded = true;
		if (RefreshLibrary != null)
			RefreshLibrary();
		return true;
	}


	/// <summary>
	/// Derives doublePages and hasImage from the state and sets the start page: 0 for image books,
	/// whose first page is the picture, and 1 otherwise. Text-only books get their title in bold
	/// above the body. It then fills the sprite, title and both page labels, and schedules the page
	/// count.
	/// </summary>
	void CalculateBookData()
	{
		//SETUP DATA FIRST
		switch (currentBookState)
		{
			case BookState.SingleText:
				doublePages = false;
				hasImage = false;
				break;
			case BookState.SingleImage:
				doublePages = false;
				hasImage = true;
				break;
			case BookState.DoubleText:
				doublePages = true;
				hasImage = false;
				break;
			case BookState.DoubleImage:
				doublePages = true;
				hasImage = true;
				break;
		}

		//START PAGE 0 if it's a book with an image
		if (hasImage == true)
			currentBookPage = 0;
		else
			currentBookPage = 1;

		string _text = currentBookData.bookText;

		// Maps don't have titles
		if (hasImage == false && string.IsNullOrEmpty(currentBookData.bookTitle) == false)
			_text = "<b>" + currentBookData.bookTitle + "</b>" + "<br><br>" + currentBookData.bookText;

		Debug.Log("book state: " + currentBookState);
		Debug.Log("SETTING BOOK CURRENT PAGE TO: " + currentBookPage);

		//SETUP UI
		if (currentBookData.hasSprite == true)
			bookImage.sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(currentBookData.bookSpriteID);
		titleText.text = currentBookData.bookTitle;
		page1_Text.gameObject.SetActive(true);
		// Both labels hold the full text. Each shows a different slice through pageToDisplay,
		// which RefreshBook sets.
		page1_Text.text = _text;
		page2_Text.text = _text;

		// The TMP page count is only reliable after a layout pass, so the count is read a frame
		// later.
		StartCoroutine(DelayedPageCheck());
	}

	/// <summary>
	/// Waits one frame, forces a mesh rebuild and reads pageCount. In DoubleImage mode
	/// StartDoubleImage has turned off page1_Text, so it measures page2_Text, which holds the same
	/// text.
	/// </summary>
	IEnumerator DelayedPageCheck()
	{
		yield return 0;

		if (currentBookState != BookState.DoubleImage)
		{
			page1_Text.ForceMeshUpdate();
			currentPagesTotal = page1_Text.textInfo.pageCount;
		}
		else
		{
			page2_Text.ForceMeshUpdate();
			currentPagesTotal = page2_Text.textInfo.pageCount;
		}

		Debug.Log("currentPagesTotal = pageX_Text.textInfo.pageCount = " + currentPagesTotal);

		RefreshBook();
	}

	/// <summary>
	/// Single layout hides the second page and its backdrop. doublePages is left as
	/// CalculateBookData set it.
	/// </summary>
	void SetSingleLayout()
	{
		doublePageBackImgs.SetActive(false);
		page2.SetActive(false);
	}

	/// <summary>
	/// Also sets doublePages, so navigation steps by two whenever the double layout is in use.
	/// </summary>
	void SetDoubleLayout()
	{
		doublePageBackImgs.SetActive(true);
		doublePages = true;
		page2.SetActive(true);
	}

	/// <summary>
	/// The text modes hide the title-and-image page and show page1_Text; the image modes below do
	/// the reverse on the left side.
	/// </summary>
	void StartSingleText()
	{
		currentBookState = BookState.SingleText;
		SetSingleLayout();
		titleAndImagePage.SetActive(false);
		page1_Text.gameObject.SetActive(true);
	}

	/// <summary>
	/// A missing sprite only logs a warning; the image page still opens.
	/// </summary>
	void StartSingleImage()
	{
		if (currentBookData.hasSprite == false)
			Debug.LogWarning(currentBookData.bookID + " does not have a book sprite!");
		currentBookState = BookState.SingleImage;
		SetSingleLayout();
		titleAndImagePage.SetActive(true);
		page1_Text.gameObject.SetActive(false);
	}

	void StartDoubleText()
	{
		currentBookState = BookState.DoubleText;
		SetDoubleLayout();
		titleAndImagePage.SetActive(false);
		page1_Text.gameObject.SetActive(true);
	}

	void StartDoubleImage()
	{
		if (currentBookData.hasSprite == false)
			Debug.LogWarning(currentBookData.bookID + " does not have a book sprite!");
		currentBookState = BookState.DoubleImage;
		SetDoubleLayout();
		titleAndImagePage.SetActive(true);
		page1_Text.gameObject.SetActive(false);
	}

	/// <summary>
	/// Past page 1, the image modes switch to their text variants so both sides show text. On page
	/// 0 or 1, a book that started as an image book returns to its image mode. Example: a
	/// DoubleImage book with 5 pages opens at 0 with the picture on the left and page 1 on the
	/// right. Pressing right moves to page 2, becomes DoubleText and shows pages 2 and 3. Pressing
	/// left returns to 0 and restores DoubleImage.
	/// </summary>
	void RefreshBook()
	{
		// Make sure the first page starts off active
		page1.SetActive(true);

		if (currentBookPage > 1)
		{
			switch (currentBookState)
			{
				case BookState.SingleImage:
					StartSingleText();
					break;
				case BookState.DoubleImage:
					StartDoubleText();
					break;
			}
		}
		else
		{
			if (currentBookState == BookState.SingleText && startingBookState == BookState.SingleImage)
			{
				StartSingleImage();
			}
			else if (currentBookState == BookState.DoubleText && startingBookState == BookState.DoubleImage)
			{
				StartDoubleImage();
			}
		}

		// Page 0 is used only by image books, where page1_Text is hidden and the picture fills the
		// left side.
		page1_Text.pageToDisplay = currentBookPage;
		page1_Num.text = currentBookPage.ToString();
		// The image page shows no page number.
		if (currentBookPage == 0)
			page1_Num.gameObject.SetActive(false);
		else
			page1_Num.gameObject.SetActive(true);

		nextBookPage = currentBookPage + 1;

		// The right side is blanked once the next page goes past the total. Example: total 5 with
		// page 5 on the left gives next 6, so the right side is empty, although page2_Num still
		// reads 6.
		if (nextBookPage <= currentPagesTotal)
		{
			// The text is copied back because an earlier refresh may have blanked page2_Text.
			page2_Text.text = page1_Text.text;
			page2_Text.pageToDisplay = nextBookPage;
		}
		else
			page2_Text.text = "";

		page2_Num.text = nextBookPage.ToString();

		CalculateBookButtons();
	}

	/// <summary>
	/// Both arrows are hidden only in SingleImage mode. Left is enabled from page 2 upward. Right
	/// is disabled at the last page, or in double mode at total - 1, because the right side already
	/// shows the next page. Example with total 5 in double mode: right stays enabled at pages 1 and
	/// 3 and is disabled at page 4 or 5.
	/// </summary>
	void CalculateBookButtons()
	{
		Debug.Log("CHECKING BUTTONS");

		//VISIBILITY
		if (currentBookState == BookState.SingleImage)
		{
			btn_Left.gameObject.SetActive(false);
			btn_Right.gameObject.SetActive(false);
		}
		else
		{
			btn_Left.gameObject.SetActive(true);
			btn_Right.gameObject.SetActive(true);
		}

		//INTERACTABILITY	
		if (currentBookPage < 2)
		{
			btn_Left.interactable = false;
		}
		else
		{
			btn_Left.interactable = true;
		}

		if (doublePages == true)
		{
			int _check = (currentPagesTotal - 1);
			if (currentBookPage >= _check)
			{
				btn_Right.interactable = false;
			}
			else
			{
				btn_Right.interactable = true;
			}
		}
		else
		{
			if (currentBookPage >= currentPagesTotal)
			{
				btn_Right.interactable = false;
			}
			else
			{
				btn_Right.interactable = true;
			}
		}
	}

	/// <summary>
	/// Does nothing unless the book panel is active and the left arrow is interactable, so it obeys
	/// the same limits as the on-screen arrow. It steps back 2 pages in double mode and 1
	/// otherwise, clamps to 0..99 and redraws. Example: page 2 of a double image book goes to 0,
	/// which is the picture again.
	/// </summary>
	public void BookButtonLeft()
	{
		if (MonoSingleton<DelusionCharPanels>.Instance.activeCharPanel != DelusionCharPanels.ActiveCharacterPanel.book)
			return;

		if (btn_Left.interactable == false)
		{
			return;
		}
		else
		{
			if (doublePages == true)
				currentBookPage -= 2;
			else
				currentBookPage -= 1;

			currentBookPage = Mathf.Clamp(currentBookPage, 0, 99);
			RefreshBook();
		}
	}

	/// <summary>
	/// Same gates as the left handler, using the right arrow's interactable state that
	/// CalculateBookButtons set from the page total. It steps forward by 2 or 1 and clamps to at
	/// most 99.
	/// </summary>
	public void BookButtonRight()
	{
		if (MonoSingleton<DelusionCharPanels>.Instance.activeCharPanel != DelusionCharPanels.ActiveCharacterPanel.book)
			return;

		if (btn_Right.interactable == false)
		{
			return;
		}
		else
		{
			if (doublePages == true)
				currentBookPage += 2;
			else
				currentBookPage += 1;

			currentBookPage = Mathf.Clamp(currentBookPage, 0, 99);
			RefreshBook();
		}
	}

	/// <summary>
	/// Logs a warning and does nothing unless the book panel is active. It closes the GUI, then
	/// lets CharCreateNoteClosed move the prelude into the Youth screen, then finishes the demo if
	/// the final demo note was showing.
	/// </summary>
	public void BookButtonExit()
	{
		if (MonoSingleton<DelusionCharPanels>.Instance.activeCharPanel != DelusionCharPanels.ActiveCharacterPanel.book)
		{
			Debug.LogWarning("Trying to press [BOOK BUTTON EXIT] but we are not in book mode.");
			return;
		}

		Debug.Log("[Book Exit]");
		MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
		CharCreateNoteClosed();
		if (demoFinalNoteActive == true)
		{
			MonoSingleton<DelusionManager>.Instance.DemoComplete();
			demoFinalNoteActive = false;
		}
	}

	/// <summary>
	/// Closing the note during the Prelude opens the Youth choice screen; at any other stage the
	/// stage resets to Inactive.
	/// </summary>
	public void CharCreateNoteClosed()
	{
		if (currentCharStoryStage == CharStoryStage.Prelude)
		{
			CharacterCreateYouth();
		}
		else
		{
			currentCharStoryStage = CharStoryStage.Inactive;
		}
	}

	bool CheckIfStoryComplete()
	{
		// The backstory counts as done only when all three choices are non-None.
		if (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth == CharBackstoryStat.None
		|| MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer == CharBackstoryStat.None
		|| MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall == CharBackstoryStat.None)
		{
			return false;
		}

		return true;
	}
	#endregion

	#region CHARACTER CREATION
	/// <summary>
	/// Shows the demo intro as a word-only quest note. The result is not checked, so nothing
	/// appears if the player is not idle.
	/// </summary>
	public void StartDemo()
	{
		MonoSingleton<DelusionBooks>.Instance.StartQuestNote(MonoSingleton<DelusionTextFiles>.Instance.GetText("DEMO_START_TITLE"), MonoSingleton<DelusionTextFiles>.Instance.GetText("DEMO_START"), false, null);
	}

	/// <summary>
	/// Skips creation when the stored backstory already has all three choices. Otherwise the stage
	/// becomes Prelude before the note is requested, so the next book exit opens the Youth screen.
	/// </summary>
	public void StartCharCreation()
	{
		if (CheckIfStoryComplete() == true)
		{
			Debug.Log("Character creation already completed; skipping character creation.");
			currentCharStoryStage = CharStoryStage.Inactive;
		}
		else
		{
			currentCharStoryStage = CharStoryStage.Prelude;
			StartQuestNote(MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_PRELUDE_TITLE"), MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_PRELUDE"), false, null);
			MonoSingleton<DelusionAudio>.Instance.PlayVoiceover(MonoSingleton<DelusionAudio>.Instance.vo_GameStart);
		}
	}

	/// <summary>
	/// Only this stage opens the character-creation GUI; Career and Downfall reuse the open screen.
	/// The stage is set before the buttons are built, because the title, description and icon
	/// helpers read currentCharStoryStage. The back button is hidden because Youth is the first
	/// step.
	/// </summary>
	void CharacterCreateYouth()
	{
		headerText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_YOUTH");
		currentCharStoryStage = CharStoryStage.Youth;
		MonoSingleton<DelusionGUI>.Instance.ActivateCharCreation();
		GenerateCoreButtons();
		charCreateBackBtn.SetActive(false);
		MonoSingleton<DelusionAudio>.Instance.PlayVoiceover(MonoSingleton<DelusionAudio>.Instance.vo_Youth);
	}

	/// <summary>
	/// The Career buttons are built from the stored Youth choice, so that choice has to be stored
	/// before this runs.
	/// </summary>
	void CharacterCreateCareer()
	{
		headerText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_CAREER");
		currentCharStoryStage = CharStoryStage.Career;
		GenerateActiveButtons();
		charCreateBackBtn.SetActive(true);
		MonoSingleton<DelusionAudio>.Instance.PlayVoiceover(MonoSingleton<DelusionAudio>.Instance.vo_Career);
	}

	void CharacterCreateDownfall()
	{
		headerText.text = MonoSingleton<DelusionTextFiles>.Instance.GetText("CHAR_DOWNFALL");
		currentCharStoryStage = CharStoryStage.Downfall;
		GeneratePassiveButtons();
		charCreateBackBtn.SetActive(true);
		MonoSingleton<DelusionAudio>.Instance.PlayVoiceover(MonoSingleton<DelusionAudio>.Instance.vo_Downfall);
	}

	/// <summary>
	/// Applies the backstory effects, then refreshes the story modifiers, closes the GUI and writes
	/// the backstory facts from the three stored choices.
	/// </summary>
	public void EndCharacterCreation()
	{
		MonoSingleton<DelusionStats>.Instance.ApplyCharCreationDelusions();
		MonoSingleton<DelusionStats>.Instance.RefreshStoryModifiers();
		currentCharStoryStage = CharStoryStage.Inactive;
		MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
		SetCharacterFacts();
	}
	#endregion

	#region CHARACTER FACTS
	/// <summary>
	/// This method only ever sets facts to true; facts from an earlier call stay set. Example:
	/// Youth Guile, Career Wisdom and Downfall Persona set charUrchin, charAetherist and
	/// charDisgraced.
	/// </summary>
	public void SetCharacterFacts()
	{
		// The youth fact comes from the youth choice only. The career and downfall facts come from
		// the pair of that choice plus youth, which gives 16 combinations each. None choices set
		// no fact.
		switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
		{
			case CharBackstoryStat.Might:
				MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charBrawler", true);
				break;
			case CharBackstoryStat.Guile:
				MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charUrchin", true);
				break;
			case CharBackstoryStat.Wisdom:
				MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charApprentice", true);
				break;
			case CharBackstoryStat.Persona:
				MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charNoble", true);
				break;
		}

		switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer)
		{
			case CharBackstoryStat.Might:
				switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
				{
					case CharBackstoryStat.Might:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charSoldier", true);
						break;
					case CharBackstoryStat.Guile:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charMerc", true);
						break;
					case CharBackstoryStat.Wisdom:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charInquisitor", true);
						break;
					case CharBackstoryStat.Persona:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charAssassin", true);
						break;
				}
				break;
			case CharBackstoryStat.Guile:
				switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
				{
					case CharBackstoryStat.Might:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charMuscle", true);
						break;
					case CharBackstoryStat.Guile:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charThief", true);
						break;
					case CharBackstoryStat.Wisdom:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charLoreBroker", true);
						break;
					case CharBackstoryStat.Persona:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charFixer", true);
						break;
				}
				break;
			case CharBackstoryStat.Wisdom:
				switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
				{
					case CharBackstoryStat.Might:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charAdventurer", true);
						break;
					case CharBackstoryStat.Guile:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charAetherist", true);
						break;
					case CharBackstoryStat.Wisdom:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charScholar", true);
						break;
					case CharBackstoryStat.Persona:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charPolitician", true);
						break;
				}
				break;
			case CharBackstoryStat.Persona:
				switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
				{
					case CharBackstoryStat.Might:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charBattleCo", true);
						break;
					case CharBackstoryStat.Guile:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charNobleThief", true);
						break;
					case CharBackstoryStat.Wisdom:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charOccultist", true);
						break;
					case CharBackstoryStat.Persona:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charSocialite", true);
						break;
				}
				break;
		}

		switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall)
		{
			case CharBackstoryStat.Might:
				switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
				{
					case CharBackstoryStat.Might:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charTraumatised", true);
						break;
					case CharBackstoryStat.Guile:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charDeserter", true);
						break;
					case CharBackstoryStat.Wisdom:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charMiscast", true);
						break;
					case CharBackstoryStat.Persona:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charDealer", true);
						break;
				}
				break;
			case CharBackstoryStat.Guile:
				switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
				{
					case CharBackstoryStat.Might:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charBetrayed", true);
						break;
					case CharBackstoryStat.Guile:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charParanoid", true);
						break;
					case CharBackstoryStat.Wisdom:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charOutlawCaster", true);
						break;
					case CharBackstoryStat.Persona:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charCrimeLord", true);
						break;
				}
				break;
			case CharBackstoryStat.Wisdom:
				switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
				{
					case CharBackstoryStat.Might:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charRaider", true);
						break;
					case CharBackstoryStat.Guile:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charHunted", true);
						break;
					case CharBackstoryStat.Wisdom:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charAmbitious", true);
						break;
					case CharBackstoryStat.Persona:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charBookseller", true);
						break;
				}
				break;
			case CharBackstoryStat.Persona:
				switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
				{
					case CharBackstoryStat.Might:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charRigger", true);
						break;
					case CharBackstoryStat.Guile:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charDisgraced", true);
						break;
					case CharBackstoryStat.Wisdom:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charSkilledCaster", true);
						break;
					case CharBackstoryStat.Persona:
						MonoSingleton<DelusionSave>.Instance.Facts.SetFact("charMerchant", true);
						break;
				}
				break;
		}
	}

	/// <summary>
	/// Clears all four death facts and then sets exactly one. The brackets are 0 or fewer: none; 1
	/// to 10: few; 11 to 40: moderate; above 40: lots. Example: 25 deaths sets
	/// PlayerModerateDeaths; 40 deaths is still moderate.
	/// </summary>
	public void SetDeathFacts()
	{
		int v = 0;
		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("totalPlayerDeaths", out v);

		int highV = 40; // 40+ deaths is super high

		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerNoDeaths", false);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerFewDeaths", false);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerModerateDeaths", false);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerLotsaDeaths", false);

		if (v <= 0)
		{
			// No Deaths
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerNoDeaths", true);
		}
		else if (v <= 10)
		{
			// Few Deaths
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerFewDeaths", true);
		}
		else if (v > highV)
		{
			// Lots of Deaths
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerLotsaDeaths", true);
		}
		else
		{
			// Middle Amount Deaths
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerModerateDeaths", true);
		}

	}

	/// <summary>
	/// Stores the current EnticePower value as a fact, so it reflects the spell at the time of the
	/// call.
	/// </summary>
	public void SetEnticeFact()
	{
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerEnticeLevel", MonoSingleton<DelusionPlayerSpell>.Instance.EnticePower());
	}

	/// <summary>
	/// Clears four kill facts and sets one. The test order is 0 or fewer, then above 80, then below
	/// 15, then everything else, so 1 to 14 is few, 15 to 80 is normal and 81 or more is monster.
	/// It also stores the sum of the five summon kill facts.
	/// </summary>
	public void SetKillFacts()
	{
		int v = 0;
		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("totalPlayerKills", out v);

		int highV = 80; // 80+ kills is a lot of kills
		int lowV = 15; // Less than 15 is considered pacifist

		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerNoKills", false);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerMonsterKills", false);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerFewKills", false);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerNormalKills", false);

		if (v <= 0)
		{
			// No Kills
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerNoKills", true);
		}
		else if (v > highV)
		{
			// Monster Amount Kills
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerMonsterKills", true);
		}
		else if (v < lowV)
		{
			// Few Kills
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerFewKills", true);
		}
		else
		{
			// Normal Amount Kills
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerNormalKills", true);
		}

		// Example: caster 3, spider 2 and the other three at 0 store TotalSummonKills = 5.
		int totalSummonKills = 0;
		int summonKills = 0;

		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("summonCasterKills", out summonKills);
		totalSummonKills += summonKills;
		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("summonShieldKills", out summonKills);
		totalSummonKills += summonKills;
		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("summonSpiderKills", out summonKills);
		totalSummonKills += summonKills;
		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("summonArcherKills", out summonKills);
		totalSummonKills += summonKills;
		MonoSingleton<DelusionSave>.Instance.Facts.GetFact("summonSkeletonKills", out summonKills);
		totalSummonKills += summonKills;

		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("TotalSummonKills", totalSummonKills);
	}

	// SAVE STUFF + QUICK CREATE
	public void QuickCreateCharacter(CharBackstoryStat youth, CharBackstoryStat career, CharBackstoryStat downfall)
	{
		MonoSingleton<DelusionStats>.Instance.ResetDelusions();
		MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth = youth;
		MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer = career;
		MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall = downfall;
		StartCoroutine(QuickCharLogic());
	}

	/// <summary>
	/// Makes the same two calls, in the same order, as EndCharacterCreation.
	/// </summary>
	IEnumerator QuickCharLogic()
	{
		// DO this on the 2nd update, after delusion manager has already started and after everything everywhere has started
		yield return 0;
		MonoSingleton<DelusionStats>.Instance.ApplyCharCreationDelusions();
		MonoSingleton<DelusionStats>.Instance.RefreshStoryModifiers();
	}
	#endregion
	#region CHAR CREATION LOGIC
	/// <summary>
	/// Button one is Might, two is Guile, three is Wisdom and four is Persona, the same order as
	/// CharCreateBtn_One to Four. The stat title, description and icon come from the current stage,
	/// so the stage has to be set first.
	/// </summary>
	public void GenerateCoreButtons()
	{
		CreateButton(charStoryBtn_1, GetCoreStatStory(CharBackstoryStat.Might, true), GetCoreStatStory(CharBackstoryStat.Might, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Might),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Might),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Might));

		CreateButton(charStoryBtn_2, GetCoreStatStory(CharBackstoryStat.Guile, true), GetCoreStatStory(CharBackstoryStat.Guile, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Guile),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Guile),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Guile));

		CreateButton(charStoryBtn_3, GetCoreStatStory(CharBackstoryStat.Wisdom, true), GetCoreStatStory(CharBackstoryStat.Wisdom, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Wisdom),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Wisdom),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Wisdom));

		CreateButton(charStoryBtn_4, GetCoreStatStory(CharBackstoryStat.Persona, true), GetCoreStatStory(CharBackstoryStat.Persona, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Persona),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Persona),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Persona));
	}

	/// <summary>
	/// The story keys depend on the stored Youth choice through GetActiveSkillStory; the stat parts
	/// depend on the stage, as on the Youth screen.
	/// </summary>
	public void GenerateActiveButtons()
	{
		CreateButton(charStoryBtn_1, GetActiveSkillStory(CharBackstoryStat.Might, true), GetActiveSkillStory(CharBackstoryStat.Might, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Might),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Might),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Might));

		CreateButton(charStoryBtn_2, GetActiveSkillStory(CharBackstoryStat.Guile, true), GetActiveSkillStory(CharBackstoryStat.Guile, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Guile),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Guile),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Guile));

		CreateButton(charStoryBtn_3, GetActiveSkillStory(CharBackstoryStat.Wisdom, true), GetActiveSkillStory(CharBackstoryStat.Wisdom, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Wisdom),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Wisdom),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Wisdom));

		CreateButton(charStoryBtn_4, GetActiveSkillStory(CharBackstoryStat.Persona, true), GetActiveSkillStory(CharBackstoryStat.Persona, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Persona),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Persona),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Persona));
	}

	/// <summary>
	/// Works like the Career buttons but takes its story keys from GetPassiveSkillStory for the
	/// Downfall stage.
	/// </summary>
	public void GeneratePassiveButtons()
	{
		CreateButton(charStoryBtn_1, GetPassiveSkillStory(CharBackstoryStat.Might, true), GetPassiveSkillStory(CharBackstoryStat.Might, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Might),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Might),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Might));

		CreateButton(charStoryBtn_2, GetPassiveSkillStory(CharBackstoryStat.Guile, true), GetPassiveSkillStory(CharBackstoryStat.Guile, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Guile),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Guile),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Guile));

		CreateButton(charStoryBtn_3, GetPassiveSkillStory(CharBackstoryStat.Wisdom, true), GetPassiveSkillStory(CharBackstoryStat.Wisdom, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Wisdom),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Wisdom),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Wisdom));

		CreateButton(charStoryBtn_4, GetPassiveSkillStory(CharBackstoryStat.Persona, true), GetPassiveSkillStory(CharBackstoryStat.Persona, false),
		GetStatTitle(currentCharStoryStage, CharBackstoryStat.Persona),
		GetStatDescription(currentCharStoryStage, CharBackstoryStat.Persona),
		GetStatImage(currentCharStoryStage, CharBackstoryStat.Persona));
	}

	/// <summary>
	/// Index 0, 1 or 2 matches Youth, Career or Downfall; any other stage returns an empty string.
	/// Example: Guile at Career gives "IconLockpicks". A stat outside the four has no case here, so
	/// the entry stays null.
	/// </summary>
	public string GetStatImage(CharStoryStage storyStage, CharBackstoryStat statType)
	{
		string _output = "";

		string[] _statRefs = new string[3];
		switch (statType)
		{
			case CharBackstoryStat.Might:
				_statRefs[0] = "IconMight";
				_statRefs[1] = "IconDamage";
				_statRefs[2] = "IconArmour";
				break;
			case CharBackstoryStat.Guile:
				_statRefs[0] = "IconGuile";
				_statRefs[1] = "IconLockpicks";
				_statRefs[2] = "IconAgility";
				break;
			case CharBackstoryStat.Wisdom:
				_statRefs[0] = "IconMind";
				_statRefs[1] = "IconLore";
				_statRefs[2] = "IconCasting";
				break;
			case CharBackstoryStat.Persona:
				_statRefs[0] = "IconPersona";
				_statRefs[1] = "IconCharm";
				_statRefs[2] = "IconBuy";
				break;
		}

		switch (storyStage)
		{
			case CharStoryStage.Youth:
				_output = _statRefs[0];
				break;
			case CharStoryStage.Career:
				_output = _statRefs[1];
				break;
			case CharStoryStage.Downfall:
				_output = _statRefs[2];
				break;
		}

		return _output;
	}

	/// <summary>
	/// Returns text that is already localized and prefixed, unlike the other helpers, which return
	/// keys. Example: Might at Youth gives statMod followed by GetText("MIGHT"). Other stages
	/// return an empty string.
	/// </summary>
	public string GetStatTitle(CharStoryStage storyStage, CharBackstoryStat statType)
	{
		string _output = "";

		string[] _statRefs = new string[3];
		switch (statType)
		{
			case CharBackstoryStat.Might:
				_statRefs[0] = "MIGHT";
				_statRefs[1] = "ATTACK";
				_statRefs[2] = "DEFENCE";
				break;
			case CharBackstoryStat.Guile:
				_statRefs[0] = "GUILE";
				_statRefs[1] = "LOCKPICK";
				_statRefs[2] = "AGILITY";
				break;
			case CharBackstoryStat.Wisdom:
				_statRefs[0] = "WISDOM";
				_statRefs[1] = "LORE";
				_statRefs[2] = "SPELLCAST";
				break;
			case CharBackstoryStat.Persona:
				_statRefs[0] = "PERSONA";
				_statRefs[1] = "CHARM";
				_statRefs[2] = "BARTER";
				break;
			default:
				_statRefs[0] = "";
				_statRefs[1] = "";
				_statRefs[2] = "";
				break;
		}

		switch (storyStage)
		{
			case CharStoryStage.Youth:
				_output = statMod + MonoSingleton<DelusionTextFiles>.Instance.GetText(_statRefs[0]);
				break;
			case CharStoryStage.Career:
				_output = skillMod + MonoSingleton<DelusionTextFiles>.Instance.GetText(_statRefs[1]);
				break;
			case CharStoryStage.Downfall:
				_output = skillMod + MonoSingleton<DelusionTextFiles>.Instance.GetText(_statRefs[2]);
				break;
		}

		return _output;
	}

	/// <summary>
	/// Returns a text key, which CreateButton resolves. A stat outside the four falls back to the
	/// *_NULL key for that stage.
	/// </summary>
	public string GetStatDescription(CharStoryStage storyStage, CharBackstoryStat statType)
	{
		string _output = "";

		string[] _statRefs = new string[3];
		switch (statType)
		{
			case CharBackstoryStat.Might:
				_statRefs[0] = "STAT_MIGHT";
				_statRefs[1] = "SKILL_ATTACK";
				_statRefs[2] = "SKILL_DEFENCE";
				break;
			case CharBackstoryStat.Guile:
				_statRefs[0] = "STAT_GUILE";
				_statRefs[1] = "SKILL_LOCKPICK";
				_statRefs[2] = "SKILL_AGILITY";
				break;
			case CharBackstoryStat.Wisdom:
				_statRefs[0] = "STAT_WISDOM";
				_statRefs[1] = "SKILL_LORE";
				_statRefs[2] = "SKILL_SPELLCAST";
				break;
			case CharBackstoryStat.Persona:
				_statRefs[0] = "STAT_PERSONA";
				_statRefs[1] = "SKILL_CHARM";
				_statRefs[2] = "SKILL_BARTER";
				break;
			default:
				_statRefs[0] = "CHAR_YOUTH_NULL";
				_statRefs[1] = "CHAR_CAREER_NULL";
				_statRefs[2] = "CHAR_DOWNFALL_NULL";
				break;
		}

		switch (storyStage)
		{
			case CharStoryStage.Youth:
				_output = _statRefs[0];
				break;
			case CharStoryStage.Career:
				_output = _statRefs[1];
				break;
			case CharStoryStage.Downfall:
				_output = _statRefs[2];
				break;
		}

		return _output;
	}

	/// <summary>
	/// Adds "_T" to get the title key instead of the body key. Example: Wisdom with isTitle gives
	/// "CHAR_WISDOM_T".
	/// </summary>
	public string GetCoreStatStory(CharBackstoryStat typeToReturn, bool isTitle)
	{
		string _output = "";

		switch (typeToReturn)
		{
			case CharBackstoryStat.Might:
				_output = "CHAR_MIGHT";
				break;
			case CharBackstoryStat.Guile:
				_output = "CHAR_GUILE";
				break;
			case CharBackstoryStat.Wisdom:
				_output = "CHAR_WISDOM";
				break;
			case CharBackstoryStat.Persona:
				_output = "CHAR_PERSONA";
				break;
			default:
				_output = "CHAR_YOUTH_NULL";
				break;
		}

		if (isTitle)
			_output += "_T";

		return _output;
	}

	/// <summary>
	/// The row comes from the stored Youth choice and the column from typeToReturn. Example: Youth
	/// Persona, choice Guile, isTitle true gives "CHAR_PERSONA_PICK_T". An unknown choice falls
	/// back to column 0, and an unset Youth gives the CHAR_YOUTH_NULL key.
	/// </summary>
	public string GetActiveSkillStory(CharBackstoryStat typeToReturn, bool isTitle)
	{
		string[] _refString = new string[4];
		//What youthful upbringing did you have?
		switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
		{
			case CharBackstoryStat.Might:
				_refString[0] = "CHAR_MIGHT_DAM";
				_refString[1] = "CHAR_MIGHT_PICK";
				_refString[2] = "CHAR_MIGHT_LORE";
				_refString[3] = "CHAR_MIGHT_CHARM";
				break;
			case CharBackstoryStat.Guile:
				_refString[0] = "CHAR_GUILE_DAM";
				_refString[1] = "CHAR_GUILE_PICK";
				_refString[2] = "CHAR_GUILE_LORE";
				_refString[3] = "CHAR_GUILE_CHARM";
				break;
			case CharBackstoryStat.Wisdom:
				_refString[0] = "CHAR_WISDOM_DAM";
				_refString[1] = "CHAR_WISDOM_PICK";
				_refString[2] = "CHAR_WISDOM_LORE";
				_refString[3] = "CHAR_WISDOM_CHARM";
				break;
			case CharBackstoryStat.Persona:
				_refString[0] = "CHAR_PERSONA_DAM";
				_refString[1] = "CHAR_PERSONA_PICK";
				_refString[2] = "CHAR_PERSONA_LORE";
				_refString[3] = "CHAR_PERSONA_CHARM";
				break;
			default:
				_refString[0] = "CHAR_YOUTH_NULL";
				_refString[1] = "CHAR_YOUTH_NULL";
				_refString[2] = "CHAR_YOUTH_NULL";
				_refString[3] = "CHAR_YOUTH_NULL";
				break;
		}

		if (isTitle)
		{
			for (int i = 0; i < _refString.Length; i++)
			{
				_refString[i] += "_T";
			}
		}

		switch (typeToReturn)
		{
			case CharBackstoryStat.Might:
				return _refString[0];
			case CharBackstoryStat.Guile:
				return _refString[1];
			case CharBackstoryStat.Wisdom:
				return _refString[2];
			case CharBackstoryStat.Persona:
				return _refString[3];
			default:
				return _refString[0];
		}
	}

	/// <summary>
	/// Same row and column layout as GetActiveSkillStory, with the Downfall key set. Example: Youth
	/// Might, choice Wisdom, isTitle false gives "CHAR_MIGHT_CAST".
	/// </summary>
	public string GetPassiveSkillStory(CharBackstoryStat typeToReturn, bool isTitle)
	{
		string[] _refString = new string[4];
		switch (MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth)
		{
			case CharBackstoryStat.Might:
				_refString[0] = "CHAR_MIGHT_DEF";
				_refString[1] = "CHAR_MIGHT_AGI";
				_refString[2] = "CHAR_MIGHT_CAST";
				_refString[3] = "CHAR_MIGHT_BARTER";
				break;
			case CharBackstoryStat.Guile:
				_refString[0] = "CHAR_GUILE_DEF";
				_refString[1] = "CHAR_GUILE_AGI";
				_refString[2] = "CHAR_GUILE_CAST";
				_refString[3] = "CHAR_GUILE_BARTER";
				break;
			case CharBackstoryStat.Wisdom:
				_refString[0] = "CHAR_WISDOM_DEF";
				_refString[1] = "CHAR_WISDOM_AGI";
				_refString[2] = "CHAR_WISDOM_CAST";
				_refString[3] = "CHAR_WISDOM_BARTER";
				break;
			case CharBackstoryStat.Persona:
				_refString[0] = "CHAR_PERSONA_DEF";
				_refString[1] = "CHAR_PERSONA_AGI";
				_refString[2] = "CHAR_PERSONA_CAST";
				_refString[3] = "CHAR_PERSONA_BARTER";
				break;
			default:
				_refString[0] = "CHAR_YOUTH_NULL";
				_refString[1] = "CHAR_YOUTH_NULL";
				_refString[2] = "CHAR_YOUTH_NULL";
				_refString[3] = "CHAR_YOUTH_NULL";
				break;
		}

		if (isTitle)
		{
			for (int i = 0; i < _refString.Length; i++)
			{
				_refString[i] += "_T";
			}
		}

		switch (typeToReturn)
		{
			case CharBackstoryStat.Might:
				return _refString[0];
			case CharBackstoryStat.Guile:
				return _refString[1];
			case CharBackstoryStat.Wisdom:
				return _refString[2];
			case CharBackstoryStat.Persona:
				return _refString[3];
			default:
				return _refString[0];
		}
	}

	/// <summary>
	/// Resolves the story title, story text and stat description through GetText. statTitle is
	/// passed on unchanged because GetStatTitle has already localized it.
	/// </summary>
	void CreateButton(ButtonCharCreation button, string storyTitle, string storyText, string statTitle, string statText, string spriteRef)
	{
		storyTitle = MonoSingleton<DelusionTextFiles>.Instance.GetText(storyTitle);
		storyText = MonoSingleton<DelusionTextFiles>.Instance.GetText(storyText);
		statText = MonoSingleton<DelusionTextFiles>.Instance.GetText(statText);
		Sprite _sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteRef);

		button.UpdateImage(_sprite);
		button.UpdateText(storyTitle, storyText, statTitle, statText);
	}

	/// <summary>
	/// Steps back one stage and rebuilds that screen; from Youth or any other stage it does
	/// nothing. The earlier choice stays stored until the player picks again.
	/// </summary>
	public void CharStoryBackBtn()
	{
		switch (currentCharStoryStage)
		{
			case CharStoryStage.Career:
				CharacterCreateYouth();
				break;
			case CharStoryStage.Downfall:
				CharacterCreateCareer();
				break;
		}
	}

	/// <summary>
	/// Each of the four handlers sends a fixed stat, in the same order as the buttons built by the
	/// Generate methods.
	/// </summary>
	public void CharCreateBtn_One()
	{
		ProgressCharacterStoryLogic(CharBackstoryStat.Might);
	}

	public void CharCreateBtn_Two()
	{
		ProgressCharacterStoryLogic(CharBackstoryStat.Guile);
	}

	public void CharCreateBtn_Three()
	{
		ProgressCharacterStoryLogic(CharBackstoryStat.Wisdom);
	}

	public void CharCreateBtn_Four()
	{
		ProgressCharacterStoryLogic(CharBackstoryStat.Persona);
	}

	/// <summary>
	/// Stores the pick in the field for the current stage and opens the next stage; the Downfall
	/// pick ends creation. In the Prelude or Inactive stage only the page-turn sound plays.
	/// </summary>
	private void ProgressCharacterStoryLogic(CharBackstoryStat statToChoose)
	{
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.pageTurn);
		switch (currentCharStoryStage)
		{
			case CharStoryStage.Youth:
				MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth = statToChoose;
				CharacterCreateCareer();
				break;
			case CharStoryStage.Career:
				MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer = statToChoose;
				CharacterCreateDownfall();
				break;
			case CharStoryStage.Downfall:
				MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall = statToChoose;
				EndCharacterCreation();
				break;
		}
	}
	#endregion
}

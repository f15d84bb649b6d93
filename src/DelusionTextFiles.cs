/*
 * Loads all localised game text at Init. The legacy pipe-delimited menu, book and task tables are
 * parsed into per-language dictionaries for the current language. Entries from the TextDatabase
 * are then built into the static ParsedTagToText map, keyed by "<tag><row><Language>". The order
 * inside ParseAllData matters: the charm colour strings come from menu text and must exist before
 * GenerateTMPTags runs on task and TextDB text. Callers then read through GetText, the
 * GetTextByTags overloads, ReturnBook and ReturnTask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Declaration order is load-bearing: LoadTextDBAsset casts language column j to
/// (DelusionLanguage)(j - 1). Column 1 becomes English and column 2 becomes Voidspeak, so
/// reordering these values remaps every text column.
/// </summary>
public enum DelusionLanguage
{
    English,
    Voidspeak,
    Magna,
    Gracious,
    Ancient,
    Magi,
    Ascendant
}

public class DelusionTextFiles : MonoSingleton<DelusionTextFiles>
{
    #region General Data

    public string defaultTextToLoad = "menuText_en.json";

    [Header("General")]
    public TextAsset generalTextData_allLanguages;
    /// <summary>
    /// Menu key to text for the current language only; null until StartParsingGeneral runs with a
    /// non-null asset.
    /// </summary>
    private Dictionary<string, string> menuTextData;
    /// <summary>
    /// Raised after menu text is parsed and by RefreshText, so UI can re-read its strings.
    /// </summary>
    public event Action RefreshMenuText;

    [Header("Dialogue")]
    public TextAsset testDialogue;

    [Header("Books")]
    public TextAsset bookData_allLanguages;
    /// <summary>
    /// Book ID to parsed book; null until StartParsingBook runs.
    /// </summary>
    private Dictionary<string, BookTextData> bookTextData;


    [Header("Tasks")]
    public TextAsset taskData_allLanguages;
    /// <summary>
    /// Task ID to Task, with stages appended in row order by PullDataFromTasks.
    /// </summary>
    private Dictionary<string, Task> taskTextData;



    /// <summary>
    /// Set true only by StartParsingGeneral, once menu text has been parsed.
    /// </summary>
    private bool isReady;

    /// <summary>
    /// Coloured wrappers substituted for the @@, %% and &amp;&amp; markers by GenerateTMPTags. They
    /// are built in ParseAllData; a missing menu key yields null, which string concatenation treats
    /// as empty, leaving just the colour tags.
    /// </summary>
    private static string charmString;
    private static string successString;
    private static string failString;

    #endregion
    #region New Data

    [Header("Text Data", order = 0)]
    public TextDatabase TextDB;

    /// <summary>
    /// Filled by LoadTextDBAsset. For example, tag "NPC", row key "HELLO" and the English column
    /// give the key "&lt;NPC&gt;&lt;HELLO&gt;&lt;English&gt;".
    /// </summary>
    public static Dictionary<string, string> ParsedTagToText;
    public static Dictionary<string, Dictionary<string, string>> parsedTags;

    #endregion


    public override void Init()
    {
        base.Init();
        ParseAllData();
    }

    /// <summary>
    /// Order matters: menu text first, so GetText can build the charm strings before task
    /// descriptions and TextDB rows pass through GenerateTMPTags. ParsedTagToText is replaced
    /// rather than cleared, so a second call rebuilds it instead of throwing on duplicate Add keys.
    /// </summary>
    public void ParseAllData()
    {
        //Old Text Files
        StartParsingGeneral(generalTextData_allLanguages);

        charmString = "<#2190DE>" + GetText("CHARM_DIALOGUE") + " </color>";
        successString = "<#1AC666>" + GetText("CHARM_SUCCESS") + " </color>";
        failString = "<#FF251A>" + GetText("CHARM_FAIL") + " </color>";

        StartParsingBook(bookData_allLanguages);
        StartParsingTasks(taskData_allLanguages);

        //New Text Files - SOLE PARSE FUNCTIONALITY
        ParsedTagToText = new Dictionary<string, string>();
        for (int i = 0; i < TextDB.TaggedAssets.Count; i++)
        {
            LoadTextDBAsset(TextDB.TaggedAssets[i]);
        }
    }

    /// <summary>
    /// Row 0 is skipped and row 1 is read as the column header; data starts at row 2. In each data
    /// row, column 0 is the row key and each later column is one language. For example, with tag
    /// "NPC" the row "HELLO|Hi|Hai" adds "&lt;NPC&gt;&lt;HELLO&gt;&lt;English&gt;"="Hi" and
    /// "&lt;NPC&gt;&lt;HELLO&gt;&lt;Voidspeak&gt;"="Hai". A blank line splits to one field, so it
    /// adds nothing. A repeated key makes Add throw.
    /// </summary>
    private void LoadTextDBAsset(TagToTextSet txtAsset)
    {
        string tag = txtAsset.Tag;

        string[] textFileRows = txtAsset.TxtAsset.text.Split('\n');

        // Fewer than three rows means there is no data row after the two header rows.
        if (textFileRows.Length < 3)
        {
            Debug.LogError("Improper text file structure in: " + txtAsset.TxtAsset.name);
            return;
        }

        string[] dataColumns = textFileRows[1].Split('|');

        for (int i = 2; i < textFileRows.Length; i++)
        {
            string[] speechRows = textFileRows[i].Split('|');

            string str = "<" + tag + ">";
            str += "<" + speechRows[0] + ">";

            for (int j = 1; j < speechRows.Length; j++)
            {
                // A column past the last enum value casts to an undefined value whose ToString is
                // its number, so such a column gets a numeric language segment in its key.
                DelusionLanguage lang = (DelusionLanguage)(j - 1);
                string langName = lang.ToString();

                string key = str + "<" + langName + ">";

                string pString = speechRows[j];
                pString = GenerateTMPTags(pString);

                ParsedTagToText.Add(key, pString);
            }
        }
    }

    /// <summary>
    /// Applies each TextStyleSet in list order, so a later tag can match text produced by an
    /// earlier replacement. It then swaps the charm markers for the coloured strings, which must
    /// already be built by ParseAllData.
    /// </summary>
    public string GenerateTMPTags(string textString)
    {
        List<TextStyleSet> styleSets = TextDB.TaggedStyles;
        for (int i = 0; i < styleSets.Count; i++)
        {
            textString = textString.Replace(styleSets[i].Tag, styleSets[i].StyleStr);
        }

        //CHARM TAGS
        textString = textString.Replace("@@", charmString);
        textString = textString.Replace("%%", successString);
        textString = textString.Replace("&&", failString);

        return textString;
    }

    /// <summary>
    /// Tries the key exactly as given first, so fully qualified keys work. Otherwise it appends the
    /// current language. For example, "&lt;NPC&gt;&lt;HELLO&gt;" becomes
    /// "&lt;NPC&gt;&lt;HELLO&gt;&lt;English&gt;". If that is still missing, it logs and returns the
    /// extended key itself, so the raw tag shows in the UI rather than nothing.
    /// </summary>
    public string GetTextByTags(string tags)
    {
        if(string.IsNullOrEmpty(tags))
        {
            return "";
        }

        if(!ParsedTagToText.ContainsKey(tags))
        {
            string langTag = "<" + MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage.ToString() + ">";
            tags += langTag;
        }

        if (!ParsedTagToText.ContainsKey(tags))
        {
            Debug.LogError("Cannot find parsed text for tag: " + tags);
            return tags;
        }

        return ParsedTagToText[tags];
    }

    /// <summary>
    /// Static method to allow for the dialogue text to be retrieved without a monobehaviour reference
    /// </summary>
    public static string GetTextByTagsStatic(string tags, Dictionary<string, Dictionary<string, string>> dict)
    {
        if (string.IsNullOrEmpty(tags) || dict == null)
        {
            return "";
        }

        // "<NPC><HELLO>" splits into "", "NPC>" and "HELLO>". parts[1] trimmed gives "NPC", the
        // outer dictionary key.
        var parts = tags.Split('<');

        if (parts.Length < 2)
        {
            return "";
        }

        var npcTag = parts[1].TrimEnd('>');

        // Looks up the exact key first, then falls back to the English variant. If neither exists,
        // or the NPC is unknown, the input tags are returned unchanged.
        if (dict.ContainsKey(npcTag))
        {
            if (dict[npcTag].ContainsKey(tags))
            {
                return dict[npcTag][tags];
            }
            else if (dict[npcTag].ContainsKey($"{tags}<{DelusionLanguage.English}>"))
            {
                return dict[npcTag][$"{tags}<{DelusionLanguage.English}>"];
            }
        }

        return tags;
    }

    /// <summary>
    /// Allows for the dialogue to be retrieved without to add language at the end
    /// </summary>
    public string GetTextByTags(string npcTag, string textTag, string languageTag = null, string styleTag = null)
    {
        string tag = "<" + npcTag + ">";
        tag += "<" + textTag + ">";
        string lang = MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage.ToString();
        if (!string.IsNullOrEmpty(languageTag))
        {
            lang = languageTag;
        }
        tag += "<" + lang + ">";

        if (!string.IsNullOrEmpty(styleTag))
        {
            tag += "<" + styleTag + ">";
        }

        return GetTextByTags(tag);
    }

    #region Menu Text

    /// <summary>
    ///  Gets Text from Files for UI elements
    /// </summary>
    public string GetText(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogError("[TEXT FILES]: Using a null value to return text.");
            return "[NULL TEXT DATA]";
        }

        string s = null;
        if (menuTextData != null && menuTextData.ContainsKey(key))
        {
            s = menuTextData[key];
        }

        return s;
    }

    /// <summary>
    /// The count always sits between the two texts. For example, if the start text is "Found" and
    /// the plural text is "coins", a value of 3 gives "Found 3 coins". Any value of 1 or less,
    /// including 0 and negatives, uses the single key.
    /// </summary>
    public string GenerateStringForStackables(string startStringKey, int value, string singleKey, string pluralKey)
    {
        string startString = GetText(startStringKey);

        string key = "";
        if(value > 1)
        {
            key = GetText(pluralKey);
        }
        else
        {
            key = GetText(singleKey);
        }

        string generatedString = startString + " " + value + " " + key;

        return generatedString;
    }

    private void PullDataFromLanguageRow(string[] data, int rowNumber)
    {
        for (int i = 1; i < data.Length - 1; i++)
        {
            string[] dataPoints = data[i].Split('|');
            //Tag, English
            menuTextData.Add(dataPoints[0], dataPoints[rowNumber].Trim());
        }
    }

    /// <summary>
    /// The null check avoids invoking an event that has no subscribers.
    /// </summary>
    public void RefreshText()
    {
        if (RefreshMenuText != null)
        {
            RefreshMenuText();
        }
    }

    #endregion

    #region General

    /// <summary>
    /// A null asset returns early and leaves the existing menu data and isReady unchanged. Only
    /// English (column 1) and Voidspeak (column 2) have their own columns; every other language
    /// reads the English column. The dictionary is recreated so re-parsing does not hit duplicate
    /// keys.
    /// </summary>
    public void StartParsingGeneral(TextAsset textAsset)
    {
        if (textAsset == null)
        {
            return;
        }

        menuTextData = new Dictionary<string, string>();
        var text = textAsset.text.Split('\n');

        switch (MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage)
        {
            case DelusionLanguage.English:
                PullDataFromLanguageRow(text, 1);
                break;
            case DelusionLanguage.Voidspeak:
                PullDataFromLanguageRow(text, 2);
                break;
            default:
                PullDataFromLanguageRow(text, 1);
                break;
        }

        // Set before the event fires, so listeners that check GetIsReady see true.
        isReady = true;

        if (RefreshMenuText != null)
        {
            RefreshMenuText();
        }
    }

    /// <summary>
    /// The task title and stage description come from column 20 for English and 21 for Voidspeak;
    /// other languages fall back to column 20.
    /// </summary>
    public void StartParsingTasks(TextAsset textAsset)
    {
        if (textAsset == null)
        {
            return;
        }

        taskTextData = new Dictionary<string, Task>();
        var text = textAsset.text.Split('\n');

        switch (MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage)
        {
            case DelusionLanguage.English:
                PullDataFromTasks(text, 20);
                break;
            case DelusionLanguage.Voidspeak:
                PullDataFromTasks(text, 21);
                break;
            default:
                PullDataFromTasks(text, 20);
                break;
        }
    }

    /// <summary>
    /// Two passes over rows 2 to second-last. A row whose column 0 equals column 1 defines a task;
    /// any other row is a stage of the task named in column 1. Creating every task first lets a
    /// stage row appear before its task's row.
    /// </summary>
    private void PullDataFromTasks(string[] taskData, int descriptionLanguage)
    {
        for (int i = 2; i < taskData.Length - 1; i++)
        {
            string[] dataPoints = taskData[i].Split('|');

            // break, not continue: the first row with a blank column 0 or 1 ends task creation,
            // and later rows are ignored.
            if (string.IsNullOrEmpty(dataPoints[0].Trim()) || string.IsNullOrEmpty(dataPoints[1].Trim()))
            {
                break;
            }

            if (dataPoints[0].Trim() == dataPoints[1].Trim())
            {
                //New task handle
                Task taskToAdd = new Task();
                taskToAdd.taskID = dataPoints[0].Trim();
                taskToAdd.stages = new List<TaskStage>();

                // Column 19 is the sort number. Blank gives 10, but non-numeric text gives 0,
                // because a failed TryParse writes 0 over the preset 10.
                if(!string.IsNullOrEmpty(dataPoints[19].Trim()))
                {
                    int sortNum = 10;
                    int.TryParse(dataPoints[19].Trim(), out sortNum);
                    taskToAdd.sortNum = sortNum;
                }
                else
                {
                    taskToAdd.sortNum = 10;
                }

                taskToAdd.taskSpriteID = dataPoints[2].Trim();
                taskToAdd.taskTitle = dataPoints[descriptionLanguage].Trim();
                
                taskTextData.Add(taskToAdd.taskID, taskToAdd);
            }
        }

        //Add stages to tasks
        for (int i = 2; i < taskData.Length - 1; i++)
        {
            // The stage pass also stops at the first empty line or blank column 0.
            if (string.IsNullOrEmpty(taskData[i]))
            {
                break;
            }

            string[] dataPoints = taskData[i].Split('|');
            if (string.IsNullOrEmpty(dataPoints[0].Trim()))
            {
                break;
            }

            if (dataPoints[0].Trim() != dataPoints[1].Trim())
            {

                Task parentTask;
                // An unknown parent logs and returns, so every later stage row in the table is
                // left unparsed.
                if (!taskTextData.TryGetValue(dataPoints[1].Trim(), out parentTask))
                {
                    Debug.LogError("Could not find parent task for stage: " + dataPoints[0] + " with taskID: " + dataPoints[1]);
                    return;
                }

                TaskStage task = new TaskStage();
                // A non-numeric stage ID becomes 0.
                int.TryParse(dataPoints[0].Trim(), out task.stageID);
                task.stageDescription = dataPoints[descriptionLanguage].Trim();
                // Descriptions get TMP styles and charm markers here, so TextDB and the charm
                // strings must already be set.
                task.stageDescription = GenerateTMPTags(task.stageDescription);

                // Columns 3, 4 and 5 are flags: any non-blank text means true.
                if (string.IsNullOrEmpty(dataPoints[3].Trim()))
                {
                    task.canStartTask = false;
                }
                else
                {
                    task.canStartTask = true;
                }

                if (string.IsNullOrEmpty(dataPoints[4].Trim()))
                {
                    task.completesQuest = false;
                }
                else
                {
                    task.completesQuest = true;
                }

                if (string.IsNullOrEmpty(dataPoints[5].Trim()))
                {
                    task.ignoresStageHeirarchy = false;
                }
                else
                {
                    task.ignoresStageHeirarchy = true;
                }

                // Column 6 is a comma list of stage IDs; an entry that fails to parse is stored as
                // 0.
                if (!string.IsNullOrEmpty(dataPoints[6].Trim()))
                {
                    task.requiresActiveStage = new List<int>();
                    string[] stageReq = dataPoints[6].Split(',');
                    for (int k = 0; k < stageReq.Length; k++)
                    {
                        stageReq[k] = stageReq[k].Trim();
                        int.TryParse(stageReq[k], out int staegToAdd);
                        task.requiresActiveStage.Add(staegToAdd);
                    }
                }

                // Columns 7 and 8 are split on commas without trimming, so "a, b" stores " b" with
                // its leading space.
                if (!string.IsNullOrEmpty(dataPoints[7].Trim()))
                {
                    task.factsToSetTrue = new List<string>();
                    string[] factsToTrue = dataPoints[7].Split(',');
                    foreach (string t in factsToTrue)
                    {
                        task.factsToSetTrue.Add(t);
                    }
                }

                if (!string.IsNullOrEmpty(dataPoints[8].Trim()))
                {
                    task.factsToSetFalse = new List<string>();
                    string[] factsToFalse = dataPoints[8].Split(',');
                    foreach (string f in factsToFalse)
                    {
                        task.factsToSetFalse.Add(f);
                    }
                }

                if (!string.IsNullOrEmpty(dataPoints[9].Trim()))
                {
                    task.keyItemsNeeded = new List<string>();
                    string[] items = dataPoints[9].Split(',');
                    for (int k = 0; k < items.Length; k++)
                    {
                        items[k] = items[k].Trim();
                        task.keyItemsNeeded.Add(items[k]);
                    }
                }

                if (!string.IsNullOrEmpty(dataPoints[10].Trim()))
                {
                    task.itemsGiven = new List<string>();
                    string[] gifts = dataPoints[10].Split(',');
                    for (int k = 0; k < gifts.Length; k++)
                    {
                        gifts[k] = gifts[k].Trim();
                        task.itemsGiven.Add(gifts[k]);
                    }
                }

                // Column 11 maps 1 to Common through 5 to Void. Blank, unparsable or any other
                // number keeps Poor.
                task.itemRarity = ItemRarity.Poor;
                if (!string.IsNullOrEmpty(dataPoints[11].Trim()))
                {
                    int res = 0;
                    int.TryParse(dataPoints[11].Trim(), out res);

                    switch (res)
                    {
                        case 1:
                            task.itemRarity = ItemRarity.Common;
                            break;
                        case 2:
                            task.itemRarity = ItemRarity.Fine;
                            break;
                        case 3:
                            task.itemRarity = ItemRarity.Shroomweave;
                            break;
                        case 4:
                            task.itemRarity = ItemRarity.Clockwork;
                            break;
                        case 5:
                            task.itemRarity = ItemRarity.Void;
                            break;
                        default:
                            break;
                    }
                }

                // Columns 12 and 13 give coin and glimmers; blank leaves 0.
                if (!string.IsNullOrEmpty(dataPoints[12].Trim()))
                {
                    int.TryParse(dataPoints[12].Trim(), out int giveCoin);
                    task.coinGiven = giveCoin;
                }

                if (!string.IsNullOrEmpty(dataPoints[13].Trim()))
                {
                    int.TryParse(dataPoints[13].Trim(), out int giveGlim);
                    task.glimmersGiven = giveGlim;
                }

                // needsItem ends true only if both column 14 and column 15 are non-blank, because
                // a blank column 15 resets it below.
                if (!string.IsNullOrEmpty(dataPoints[14].Trim()))
                {
                    task.needsItem = true;
                }

                if (!string.IsNullOrEmpty(dataPoints[15].Trim()))
                {
                    task.itemsToRemove = new List<string>();
                    string[] remove = new string[4];
                    remove = dataPoints[15].Split(',');
                    for(int r = 0; r < remove.Length; r++)
                    {
                        remove[r] = remove[r].Trim();
                        task.itemsToRemove.Add(remove[r]);
                    }

                    // The first name in the removal list is also stored singly.
                    task.itemRemoved = task.itemsToRemove[0];
                }
                else
                {
                    task.needsItem = false;
                }

                task.removeItemHasRarity = false;
                task.removedRarity = ItemRarity.Poor;
                // Any non-blank column 16 sets removeItemHasRarity, even when the value maps back
                // to Poor.
                if (!string.IsNullOrEmpty(dataPoints[16].Trim()))
                {
                    task.removeItemHasRarity = true;
                    int id = 0;
                    int.TryParse(dataPoints[16].Trim(), out id);

                    switch (id)
                    {
                        case 1:
                            task.removedRarity = ItemRarity.Common;
                            break;
                        case 2:
                            task.removedRarity = ItemRarity.Fine;
                            break;
                        case 3:
                            task.removedRarity = ItemRarity.Shroomweave;
                            break;
                        case 4:
                            task.removedRarity = ItemRarity.Clockwork;
                            break;
                        case 5:
                            task.removedRarity = ItemRarity.Void;
                            break;
                        default:
                            break;
                    }
                }

                // Columns 17 and 18 are parallel comma lists paired by index. For example, "A,B"
                // with "5,-2" gives {A:5, B:-2}. If the counts differ, one error is logged per
                // faction name and the dictionary stays empty. A repeated faction name throws in
                // Add.
                if(!string.IsNullOrEmpty(dataPoints[17].Trim()) && !string.IsNullOrEmpty(dataPoints[18].Trim()))
                {
                    task.factionsToChange = new Dictionary<string, int>();
                    var factions = new List<String>();
                    var numbers = new List<int>();

                    var fact = dataPoints[17].Split(',');
                    for(int cf = 0; cf < fact.Length; cf++)
                    {
                        fact[cf] = fact[cf].Trim();
                        factions.Add(fact[cf]);
                    }

                    var numb = dataPoints[18].Split(','); 
                    for (int cn = 0; cn < numb.Length; cn++)
                    {
                        numb[cn] = numb[cn].Trim();
                        int num = 0;
                        int.TryParse(numb[cn], out num);
                        numbers.Add(num);
                    }

                    for(int k = 0; k < factions.Count; k++)
                    {
                        if(numbers.Count == factions.Count)
                        {
                            task.factionsToChange.Add(factions[k], numbers[k]);
                        }
                        else
                        {
                            Debug.LogError("Trying to parse Task Factions for " + task.stageID + " but the faction names and ints do not match up.");
                        }
                    }

                }                

                //task stages are read in order so we can just add each column after the first
                parentTask.stages.Add(task);
            }
        }
    }

    /// <summary>
    /// Every language currently reads title column 2 and text column 3.
    /// </summary>
    public void StartParsingBook(TextAsset textAsset)
    {
        if (textAsset == null)
        {
            return;
        }

        bookTextData = new Dictionary<string, BookTextData>();
        var text = textAsset.text.Split('\n');

        switch (MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage)
        {
            case DelusionLanguage.English:
                PullDataFromBook(text, 2, 3);
                break;
            case DelusionLanguage.Voidspeak:
                PullDataFromBook(text, 2, 3);
                break;
            default:
                PullDataFromBook(text, 2, 3);
                break;
        }
    }

    /// <summary>
    /// Rows 1 to second-last: column 0 is the ID and column 1 an optional sprite ID. A '#' in the
    /// text becomes a TMP &lt;br&gt; line break. A repeated book ID throws in Add.
    /// </summary>
    private void PullDataFromBook(string[] bookData, int titleColumn, int textColumn)
    {
        for (int i = 1; i < bookData.Length - 1; i++)
        {
            BookTextData textToUse = new BookTextData();
            string[] dataPoints = bookData[i].Split('|');

            textToUse.bookID = dataPoints[0].Trim();

            if (string.IsNullOrEmpty(dataPoints[1].Trim()))
            {
                textToUse.hasSprite = false;
            }
            else
            {
                textToUse.hasSprite = true;
                textToUse.bookSpriteID = dataPoints[1].Trim();
            }

            textToUse.bookTitle = dataPoints[titleColumn].Trim();
            textToUse.bookText = dataPoints[textColumn].Trim();

            textToUse.bookText = textToUse.bookText.Replace("#", "<br>");

            bookTextData.Add(textToUse.bookID, textToUse);
        }
    }
    #endregion


    /// <summary>
    /// Returns null when books were never parsed or when the ID is absent, since TryGetValue yields
    /// null for a missing class value.
    /// </summary>
    public BookTextData ReturnBook(string bookID)
    {
        BookTextData book;

        if(bookTextData != null)
        {
            bookTextData.TryGetValue(bookID, out book);
        }
        else
        {
            return null;
        }

        return book;
    }

    /// <summary>
    /// The ID is trimmed before lookup. The result is the cached instance, not a copy, so changes
    /// to it alter the shared entry; CloneTask gives a separate object.
    /// </summary>
    public Task ReturnTask(string taskID)
    {
        Task passedTask;
        if(!taskTextData.TryGetValue(taskID.Trim(), out passedTask))
        {
            Debug.LogError("Could not find taskID: " + taskID);
            return null;
        }

        return passedTask;
    }

    /// <summary>
    /// The order follows dictionary enumeration, not sortNum.
    /// </summary>
    public List<string> ReturnAllTaskIDs()
    {
        List<string> ids = new List<string>();
        foreach(KeyValuePair<string, Task> pair in taskTextData)
        {
            ids.Add(pair.Value.taskID);
        }

        return ids;
    }

    #region Utils

    public bool GetIsReady()
    {
        return isReady;
    }

    #endregion
}

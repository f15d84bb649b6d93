/*
 * Shows pop-up notifications one at a time and keeps on-screen debug consoles. Notes go into a
 * queue, and CheckQueue starts the next one only when none is showing. DisplayNotification then
 * chains NoteFadeOn, NoteStay and NoteFadeOff, and the last of these clears the flag and pulls the
 * next note. Fades and waits use unscaled time, so they run regardless of Time.timeScale. The
 * consoles are two rolling 11-line logs and an error list fed from Unity's log callback, which
 * Init hooks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Notification
{
    public Sprite noteSprite;
    public string noteText;
}

public class DelusionNote : MonoSingleton<DelusionNote>
{
    public GameObject noteObject;
    public CanvasGroup noteCanvasGroup;
    public Image displaySprite;
    public Text displayText;
    public float noteFadeTime;
    public float noteStayTime;
    public Sprite defaultSprite;
    public bool noteIsDisplaying;
    private Queue<Notification> noteQueue = new Queue<Notification>();
    private int charmValueNeeded;

    public GameObject consoleObject;
    public CanvasGroup consoleCanvasGroup;
    public Text consoleText;
    public Text errorText;
    public Text consoleFactText;
    /// <summary>
    /// Eleven slots: index 0 holds the newest line and index 10 the oldest shown.
    /// </summary>
    private string[] consoleStrings = new string[11];
    private string[] consoleFactStrings = new string[11];
    private List<string> consoleErrorStrings = new List<string>();

    private delegate void debug(string message);

    public override void Init()
    {
        base.Init();
        // Both panels start fully transparent; notes fade in from here.
        noteCanvasGroup.alpha = 0;
        consoleCanvasGroup.alpha = 0;
        Application.logMessageReceived += DebugLine;
    }

    //=================================================
    public void DebugLine(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Error)
        {
            ConsoleError(type.ToString() + ": " + logString);
        }
    }

    //=================================================
    public void DebugAndConsole(string newText)
    {
        ConsoleLine(newText);
        // This Debug.Log produces a Log-type message, which DebugLine does not copy into the error
        // list.
        Debug.Log(newText);
    }

    public void FactConsoleLine(string newText)
    {
        ConsoleLineLogic(newText, consoleFactStrings, consoleFactText);
    }

    public void ConsoleLine(string newText)
    {
        ConsoleLineLogic(newText, consoleStrings, consoleText);
    }

    /// <summary>
    /// Shifts the lines up one slot, puts the new text at index 0, and prints all 11 slots with the
    /// oldest at the top and the newest at the bottom. The shift runs from index 9 down to 0, so
    /// each value is copied upward before its slot is overwritten.
    /// </summary>
    public void ConsoleLineLogic(string newText, string[] queueString, Text output)
    {
        ConsoleMoveQueue(9, queueString);
        ConsoleMoveQueue(8, queueString);
        ConsoleMoveQueue(7, queueString);
        ConsoleMoveQueue(6, queueString);
        ConsoleMoveQueue(5, queueString);
        ConsoleMoveQueue(4, queueString);
        ConsoleMoveQueue(3, queueString);
        ConsoleMoveQueue(2, queueString);
        ConsoleMoveQueue(1, queueString);
        ConsoleMoveQueue(0, queueString);
        queueString[0] = newText;
        string newoutput = " - " + queueString[10] + "\n" +
                                 " - " + queueString[9] + "\n" +
                                 " - " + queueString[8] + "\n" +
                                 " - " + queueString[7] + "\n" +
                                 " - " + queueString[6] + "\n" +
                                 " - " + queueString[5] + "\n" +
                                 " - " + queueString[4] + "\n" +
                                 " - " + queueString[3] + "\n" +
                                 " - " + queueString[2] + "\n" +
                                 " - " + queueString[1] + "\n" +
                                 " - " + queueString[0];
        output.text = newoutput;
    }

    public void ConsoleError(string newText)
    {
        // With 11 entries stored, the oldest is removed before adding, so the list never holds
        // more than 11 lines; they print newest first.
        if (consoleErrorStrings.Count > 10)
        {
            consoleErrorStrings.RemoveAt(0);
        }
        consoleErrorStrings.Add(newText);
        StringBuilder sb = new StringBuilder();
        for (int i = consoleErrorStrings.Count - 1; i > -1; i--)
        {
            sb.AppendLine(consoleErrorStrings[i]);
        }
        errorText.text = sb.ToString();
    }

    /// <summary>
    /// Copies slot num into num+1. A null slot is turned into an empty string and not copied, so
    /// unused lines print blank.
    /// </summary>
    private void ConsoleMoveQueue(int num, string[] queueString)
    {
        num = Mathf.Clamp(num, 0, 9);
        int num2 = num + 1;
        if (queueString[num] != null)
        {
            queueString[num2] = queueString[num];
        }
        else
        {
            queueString[num] = "";
        }
    }

    //=================================================
    public void StartNewNote(Sprite newSprite, string newText, bool isStackable = true)
    {
        // Non-stackable notes are dropped while another note is showing instead of being queued.
        if (!isStackable && noteIsDisplaying)
        {
            return;
        }
        Notification newNote = CreateNotification(newSprite, newText);
        if (!noteQueue.Contains(newNote))
        {
            noteQueue.Enqueue(newNote);
        }
        CheckQueue();
    }

    public void CancelQueue()
    {
        noteQueue.Clear();
    }

    public void SetCharmInt(int charmNeeded)
    {
        // Stores one more than the argument, for example 4 gives 5. The charm and entice notes
        // print this stored number.
        charmValueNeeded = charmNeeded += 1;
    }

    //=================================================
    public void StartCharmNote(bool isSuccess, bool isStackable, bool isLuckyWin)
    {
        Sprite sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconCharm");
        string noteText = null;
        // A lucky win takes precedence over success or failure and also swaps the icon.
        if (isLuckyWin)
        {
            noteText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_LUCK");
            sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("perfume");
        }
        else
        {
            if (isSuccess)
            {
                noteText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_SUCCESS");
            }
            else
            {
                noteText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_FAIL");
            }
        }
        string needed = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_NEEDED");
        // For example, success text, needed text and a stored value of 5 give "<success> <needed>
        // 5.".
        string newText = noteText + " " + needed + " " + charmValueNeeded + ".";
        StartNewNote(sprite, newText, isStackable);
    }

    public void StartEnticeNote(bool isSuccess, bool isCertain)
    {
        Sprite sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconCharm");
        string noteText = null;
        if (isSuccess)
        {
            noteText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_SUCCESS");
        }
        else if (isCertain)
        {
            noteText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_FAIL");
        }
        else
        {
            noteText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CHARM_UNLUCKY");
        }
        string needed = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_NEEDED");
        string newText = noteText + " " + needed + " " + charmValueNeeded + ".";
        // Entice notes are always non-stackable, so they are skipped while another note is
        // visible.
        StartNewNote(sprite, newText, false);
    }

    public void StartSimpleNote(string spriteLookupRef, string textLookupRef, bool isStackable = false)
    {
        Sprite newSprite = null;
        // A null sprite key leaves the sprite null, and CreateNotification then substitutes
        // defaultSprite.
        if (spriteLookupRef != null)
        {
            newSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteLookupRef);
        }
        StartNewNote(newSprite, MonoSingleton<DelusionTextFiles>.Instance.GetText(textLookupRef), isStackable);
    }

    public void StartSimpleNoteDblString(string spriteLookupRef, string textLookupRef, string extraText, bool isStackable)
    {
        StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(spriteLookupRef), MonoSingleton<DelusionTextFiles>.Instance.GetText(textLookupRef) + " " + extraText, isStackable);
    }

    //=================================================
    private void CheckQueue()
    {
        if (noteQueue.Count > 0 && !noteIsDisplaying)
        {
            DisplayNotification(noteQueue.Dequeue());
        }
    }

    private Notification CreateNotification(Sprite newSprite, string newText)
    {
        Notification newNote = new Notification();
        if (newSprite != null)
        {
            newNote.noteSprite = newSprite;
        }
        else
        {
            newNote.noteSprite = defaultSprite;
        }
        newNote.noteText = newText;
        return newNote;
    }

    private void DisplayNotification(Notification note)
    {
        // Stops any fade or wait still running on this behaviour so two sequences cannot drive the
        // same canvas alpha.
        StopAllCoroutines();
        noteObject.SetActive(true);
        noteIsDisplaying = true;
        displaySprite.sprite = note.noteSprite;
        displayText.text = note.noteText;
        StartCoroutine(NoteFadeOn());
    }

    IEnumerator NoteFadeOn()
    {
        noteCanvasGroup.alpha = 0;
        // Alpha starts at 0, so the rate is 1/noteFadeTime per second. For example, a fade time of
        // 0.5 gives 2 units per second, reaching full opacity in about half a second.
        var fadeSpeed = Mathf.Abs(noteCanvasGroup.alpha - 1) / noteFadeTime;
        while (!Mathf.Approximately(noteCanvasGroup.alpha, 1))
        {
            noteCanvasGroup.alpha = Mathf.MoveTowards(noteCanvasGroup.alpha, 1, fadeSpeed * Time.unscaledDeltaTime);
            yield return null;
        }
        StartCoroutine(NoteStay());
    }

    IEnumerator NoteStay()
    {
        yield return new WaitForSecondsRealtime(noteStayTime);
        StartCoroutine(NoteFadeOff());
    }

    IEnumerator NoteFadeOff()
    {
        // The rate is taken from the alpha left by the fade-in, about 1, so the fade-out lasts
        // roughly noteFadeTime too.
        var fadeSpeed = Mathf.Abs(noteCanvasGroup.alpha - 0) / noteFadeTime;
        if (noteCanvasGroup != null)
        {
            while (!Mathf.Approximately(noteCanvasGroup.alpha, 0))
            {
                noteCanvasGroup.alpha = Mathf.MoveTowards(noteCanvasGroup.alpha, 0, fadeSpeed * Time.unscaledDeltaTime);
                yield return null;
            }
        }
        // Clearing the flag before CheckQueue lets the next queued note start at once.
        noteIsDisplaying = false;
        CheckQueue();
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Delusion.Example;
using UnityEngine;
using Xunit;

// Base of every test that runs the game: its own temp persistent data folder (saves and settings), set before the
// host boots, and removed afterwards. The stand-in world is reset by GameHost.Boot.
public abstract class HostTest : IDisposable
{
    protected readonly GameHost Host = new GameHost();
    protected readonly string DataPath;

    protected HostTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "delusion-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
    }

    public virtual void Dispose()
    {
        UnityEngine.EngineLoop.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    // After Host.NewGame: character creation through its buttons (the prelude note, then CharStory<n> for youth,
    // career and downfall), on into RUNNING in the main play scene. `pause` after each click, `settle` at the end.
    protected void CreateCharacter(string story = "123", float pause = 0.5f, float settle = 1f)
    {
        foreach (string b in new[] { "QuestNoteExit" }.Concat(story.Select(c => "CharStory" + c)))
        {
            Assert.True(GameHost.RunUntil(() => GameHost.FindClickable(b) != null, 10f) && GameHost.Click(b), b);
            GameHost.Wait(pause);
        }
        Assert.True(GameHost.RunUntil(() => Host.InGame, 10f));
        GameHost.Wait(settle);
    }

    // Pause, return to the title and accept: the game saves (the title's scene switch blocks another for 1 s).
    protected void ReturnToTitle()
    {
        GameHost.Wait(1f);
        GameHost.Press("Menu");
        Assert.True(GameHost.Click("ReturnTitleButton") && GameHost.Click("Accept"));
        Assert.True(GameHost.RunUntil(() => Host.AtTitle, 15f));
        GameHost.Wait(1.5f);
    }

    protected void ContinueSlotOne()
    {
        Assert.True(GameHost.Click("PlayButton") && GameHost.Click("SlotOne"));
        Assert.True(GameHost.RunUntil(() => Host.InGame, 30f));
        GameHost.Wait(2f);
    }

    protected void SaveAndContinue() { ReturnToTitle(); ContinueSlotOne(); }

    // Records the text of each note as it shows, across scene loads.
    protected static void WatchNotes(List<string> notes)
    {
        var w = Ui.Go("NoteWatch").AddComponent<NoteWatch>();
        w.notes = notes;
        UnityEngine.Object.DontDestroyOnLoad(w.gameObject);
    }
}

public class NoteWatch : MonoBehaviour
{
    public List<string> notes;
    bool shown;
    void LateUpdate()
    {
        DelusionNote n = MonoSingleton<DelusionNote>.Instance;
        if (n.noteIsDisplaying && (!shown || notes.Count == 0 || notes[notes.Count - 1] != n.displayText.text)) notes.Add(n.displayText.text);
        shown = n.noteIsDisplaying;
    }
}

using System;
using System.IO;
using Delusion.Example;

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
}

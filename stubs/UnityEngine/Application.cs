// Stand-in for UnityEngine.Application: data path, quit request, frame rate setting, log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        static bool quitDone;

        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        // Host: true once Application.Quit was called (the loop ran OnApplicationQuit and quitting at that frame's end).
        public static bool QuitRequested { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".delusion-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void Quit() => QuitRequested = true;

        internal static void ProcessQuit()
        {
            if (!QuitRequested || quitDone) return;
            quitDone = true;
            EngineLoop.OnApplicationQuit();
            quitting?.Invoke();
            PlayerPrefs.SaveIfLoaded();
        }

        internal static void RaiseLog(string text, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(text, stackTrace, type);
        }

        // World reset: handlers of the old world's objects are removed, others (a test's) kept.
        internal static void ResetState()
        {
            if (logMessageReceived != null)
                foreach (LogCallback d in logMessageReceived.GetInvocationList()) if (d.Target is Object) logMessageReceived -= d;
            if (quitting != null)
                foreach (Action d in quitting.GetInvocationList()) if (d.Target is Object) quitting -= d;
            QuitRequested = false;
            quitDone = false;
            targetFrameRate = -1;
        }
    }
}

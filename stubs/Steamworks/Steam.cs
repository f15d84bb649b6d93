// Stand-in for the Steamworks client (Facepunch API): sign-in always succeeds; this run's achievements are kept in memory and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamClient
    {
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            Debug.Log("[Steam] signed in (app " + appid + ")");
        }

        // Nothing arrives asynchronously here: every call has its result at once.
        public static void RunCallbacks() { }

        public static void Shutdown() { }
    }

    public static class SteamUserStats
    {
        internal static readonly HashSet<string> unlocked = new HashSet<string>();

        static SteamUserStats()
        {
            EngineLoop.OnReset += unlocked.Clear;
        }

        public static bool ResetAll(bool includeAchievements)
        {
            if (includeAchievements)
            {
                unlocked.Clear();
                Debug.Log("[Steam] all achievements cleared");
            }
            return true;
        }

        public static bool StoreStats() => true;

        public static bool RequestCurrentStats() => true;
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        public Achievement(string name) { Name = name; }

        public string Name { get; }

        public bool State => SteamUserStats.unlocked.Contains(Name);

        /// <summary>
        /// Any name is accepted and true is returned, while Facepunch returns false when Steam
        /// rejects the call, such as for a name the app does not define.
        /// </summary>
        public bool Trigger(bool apply = true)
        {
            if (SteamUserStats.unlocked.Add(Name)) Debug.Log("[Steam] achievement " + Name + " unlocked");
            if (apply) SteamUserStats.StoreStats();
            return true;
        }
    }
}

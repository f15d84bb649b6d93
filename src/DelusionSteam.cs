/*
 * Starts the Steam client when the singleton initializes, logs an achievement's current state
 * through the DelusionNote singleton, and shuts the client down on destroy; achievement checks
 * depend on Init having run first.
 */
using System;
using UnityEngine;

public class DelusionSteam : MonoSingleton<DelusionSteam>
{
    public override void Init()
    {
        try
        {
            Steamworks.SteamClient.Init(480u, false);
        }
        catch (Exception)
        {
            Debug.LogError("[STEAMWORKS]: Couldn't initialise Steam Client");
        }
        // This is a separate try block, so a failed stats request is silently ignored even after
        // the client has started.
        try
        {
            Steamworks.SteamUserStats.RequestCurrentStats();
        }
        catch (Exception)
        {
        }
    }

    public void CheckSteamAchievement(string achievementId)
    {
        Steamworks.Data.Achievement achievement = new Steamworks.Data.Achievement(achievementId);
        MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[ACHIEVEMENT]: " + achievementId + " CheckStatus: " + achievement.State.ToString());
    }

    public override void OnDestroy()
    {
        Steamworks.SteamClient.Shutdown();
    }
}

/*
 * Scene registry of Inspector-assigned spawn and respawn points. Start logs any missing lists or
 * defaults and registers this manager on DelusionPlayerActions. Most getters pick a point and fall
 * back to a default when none qualifies. Death respawn returns every active point, and crystal
 * lookup uses the first active crystal or one matching the stored last save point. Academy portals
 * are matched by type, and some getters branch on a save fact or DelusionManager.altStart.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPointManager : MonoBehaviour
{
    [Header("Spawn Points")]
    public Transform gameStartSpawn;
    public Transform altStartSpawn;
    public Transform beforeSwordSpawn;
    public Transform afterVelaSpawn;
    public Transform underlandsSpawn;
    public Transform underlandsCity;
    public Transform underlandsCradle;
    public Transform cradleSpawn;
    public Transform cradleSpawn2;
    public Transform returnFromCradle;

    [Header("Death Spawn Points")]
    public DeathRespawnPoint tutorialRespawnOne;
    public DeathRespawnPoint tutorialRespawnTwo;
    public DeathRespawnPoint oldChainedGodRespawn;
    public DeathRespawnPoint chainedGodRespawn;
    public DeathRespawnPoint demoRespawn;
    public List<DeathRespawnPoint> deathRespawnPoints;
    public DeathRespawnPoint defaultDeathSpawn;

    [Header("Crystal / Academy Spawn Points")]
    public List<CrystalSavePoint> crystalPoints;
    public CrystalSavePoint defaultCrystal;
    public List<TransitAcademyPortal> academyPortals;
    public TransitAcademyPortal defaultAcademyPortal;

    [Header("Debug Points - cheats only ")]
    public List<DeathRespawnPoint> debugRespawnPoints;

    [Header("Possibly to bne discontinued ")]
    public Transform quickStartSpawn;
    public Transform demoStartSpawn;
    public Transform demoStartSpawn_PlayerHouse;

    void Start()
    {
        // These checks only log. The defaults are still dereferenced later by the getters, which
        // throw if they are missing.
        if(deathRespawnPoints == null || deathRespawnPoints.Count < 1 || defaultDeathSpawn == null)
        {
            Debug.LogError("WARNING: Missing DeathRespawnPoints.");
        }

        if (crystalPoints == null || crystalPoints.Count < 1 || defaultCrystal == null)
        {
            Debug.LogError("WARNING: Missing  CrystalPoints.");
        }


        if (academyPortals == null || academyPortals.Count < 1 || defaultAcademyPortal == null)
        {
            Debug.LogWarning("WARNING: Missing  Academy Portals.");
        }

        // Registration happens only if the singleton exists when Start runs.
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.spawnPointManager = this;
        }
        else
        {
            Debug.LogError("Could not assign SavePointManager to DelusionPlayerActions");
        }

        PositionPlayerAtStart();
    }


    private void PositionPlayerAtStart()
    {
    }

    /// <summary>
    /// Returns every active point in list order, skipping null entries. When none is active the
    /// list holds just the default point, so it always has at least one element.
    /// </summary>
    internal List<Transform> GetDeathRespawnPos()
    {
        List<Transform> trans = new List<Transform>();

        foreach (DeathRespawnPoint deathSpawn in deathRespawnPoints)
        {
            if (deathSpawn != null && deathSpawn.PointActive())
            {
                trans.Add(deathSpawn.spawnPointTransform);
                continue;
            }
        }

        if(trans.Count < 1)
        {
            Debug.LogWarning("Could not find active death save point.");
            // Requires defaultDeathSpawn to be assigned.
            trans.Add(this.defaultDeathSpawn.spawnPointTransform);
        }

        return trans;
    }

    internal Transform GetQuickStartSpawn()
    {
        return this.quickStartSpawn;
    }

    internal Transform GetDefaultDeathSpawn()
    {
        return this.defaultDeathSpawn.spawnPointTransform;
    }

    internal Transform GetTutorialDeathSpawn()
    {
        // The second point is used only when the fact exists and is true. A missing fact falls
        // back to the first.
        if (MonoSingleton<DelusionSave>.instance.Facts.GetFact("SecondTutorialSpawnActive", out bool hasDiedInUnderlands) && hasDiedInUnderlands)
            return this.tutorialRespawnTwo.spawnPointTransform;
        else
            return this.tutorialRespawnOne.spawnPointTransform;
    }

    internal Transform GetAltStartSpawn()
    {
        return this.altStartSpawn;
    }

    internal Transform GetAfterVelaSpawn()
    {
        return this.afterVelaSpawn;
    }

    internal Transform GetDemoDeathSpawn()
    {
        return this.demoRespawn.spawnPointTransform;
    }

    internal Transform GetChainedGodDeathSpawn()
    {
        // Chooses between the two chained-god points by the manager's altStart flag.
        if(MonoSingleton<DelusionManager>.Instance.altStart)
            return this.chainedGodRespawn.spawnPointTransform;
        else
            return this.oldChainedGodRespawn.spawnPointTransform;
    }

    //used in crystal hub UI
    internal bool CanFindCrystalSpawn()
    {
        // Also returns true when any last save point ID is stored, without checking that it
        // matches a crystal in the list.
        foreach (CrystalSavePoint crystalPoint in crystalPoints)
        {
            if (crystalPoint != null && crystalPoint.pointActive)
            {
                return true;
            }
        }

        if (!string.IsNullOrEmpty(MonoSingleton<DelusionStats>.Instance.characterStats.lastSavePoint))
        {
            return true;
        }

        Debug.Log("no save pts found");

        return false;
    }

    /// <summary>
    /// Walks the list in order, returning a crystal that is active or whose ID equals the stored
    /// last save point. For [A inactive but matching, B active], A is returned because it comes
    /// first.
    /// </summary>
    internal Transform GetCrystalSpawnPos()
    {
        foreach (CrystalSavePoint crystalPoint in crystalPoints)
        {
            if (crystalPoint != null)
            {
                if (crystalPoint.pointActive)
                {
                    MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell - " + crystalPoint.crystalSaveID);
                    return crystalPoint.spawnPointTransform;
                }
                else
                {
                    if (CheckSavePointID(crystalPoint.crystalSaveID))
                    {
                        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell - " + crystalPoint.crystalSaveID);
                        return crystalPoint.spawnPointTransform;
                    }
                }
            }

        }

        // Falls back to defaultCrystal, which must be assigned.
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell - Could not find active crystal");
        Debug.LogWarning("Could not find active crystal save point.");
        return defaultCrystal.spawnPointTransform;
    }

    /// <summary>
    /// Picks the first crystal with an AirshipController on itself or a parent, active or not. If
    /// none exists, it uses the normal crystal lookup.
    /// </summary>
    internal Transform GetAirshipCrystal()
    {
        foreach (CrystalSavePoint crystalPoint in crystalPoints)
        {
            if (crystalPoint != null)
            {
                if (crystalPoint.GetComponentInParent<AirshipController>())
                {
                    MonoSingleton<DelusionNote>.Instance.ConsoleLine("Airship Return - " + crystalPoint.crystalSaveID);
                    return crystalPoint.spawnPointTransform;
                }
            }

        }

        return GetCrystalSpawnPos();
    }

    //if player interracts with a savepoint, ID is sent over. Check and set to player stats.
    private bool CheckSavePointID(string IDtoCheck)
    {
        // An empty stored ID matches nothing, even a crystal whose own ID is empty.
        if (string.IsNullOrEmpty(MonoSingleton<DelusionStats>.Instance.characterStats.lastSavePoint))
            return false;

        if (IDtoCheck == MonoSingleton<DelusionStats>.Instance.characterStats.lastSavePoint)
            return true;

        return false;
    }

    public void SetAcademyPortalFact(AcademyPortalType portalToGet)
    {
        // GetAcademySpawnPos matches on portal type alone and does not read this fact.
        string factString = portalToGet.ToString() + "_IsActive"; //ie 'SuspectCase_IsActive'
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factString, true);
    }

    /// <summary>
    /// Returns the first portal of the requested type, or the default portal when none matches.
    /// </summary>
    internal Transform GetAcademySpawnPos(AcademyPortalType portalToGet)
    {
        foreach (TransitAcademyPortal academyPortal in academyPortals)
        {
            if (academyPortal != null && academyPortal.academyPortalType == portalToGet)
            {
                return academyPortal.spawnPointTransform;
            }
        }

        Debug.LogWarning("Could not find active crystal save point.");
        return defaultAcademyPortal.spawnPointTransform;
    }
}

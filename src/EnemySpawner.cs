/*
 * Shows, hides and respawns one enemy object based on day, rest and player-death events, and
 * writes kill results into the save facts. Start checks the difficulty mode, makes sure the
 * RespawnTimer and QuestObject exist, sets the loot odds and subscribes the handlers. DayPassed
 * counts the timer down. PlayerRest, ActivateSpawner and RestoreState call CheckRespawn, which
 * either brings the enemy back through RespawnEnemy or keeps it hidden. EnemyKilled hides the
 * enemy, restarts the countdown and records facts. RespawnEnemy activates the object, then
 * DelayedRespawn resets the controller one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(QuestObject))]
[RequireComponent(typeof(SaveableObject))]
public class EnemySpawner : MonoBehaviour, ISaveable
{
    /// <summary>
    /// Found or added in Start; EnemyKilled calls CallKilled on it when it is set.
    /// </summary>
    private QuestObject QuestObjectRef;
    public GameObject enemyObject;

    /// <summary>
    /// Taken from enemyObject in Start, or in EffectiveLevel if it is still unset there; every
    /// controller call below depends on it.
    /// </summary>
    private EnemyController enemyController;

    [Header("Enemy Level")]
    public EnemyController.CombatantLevel myLevel;

    [Header("Difficulty Mode")]
    public DifficultyMode difficultyMode;

    [Header("If days set to 0, will always respawn on rest.")]
    public RespawnTimer respawn;

    [Tooltip("RespawnOnPlayerDeath will only work if the player dies in the same Region as the enemy. ")]
    public bool respawnsOnPlayerDeath;
    /// <summary>
    /// Start lowers this to at most 1 in hard mode, so 2 becomes 1 and 0 stays 0. EnemyKilled uses
    /// it as the new countdown, and CheckRespawn passes it to CheckIfDaysPassed.
    /// </summary>
    public int maxDaysUntilRespawn = 2;
    public bool canRespawn = true;
    public bool savesKillData = true; //for enemies that harm the player
    public bool setFactBool = true; //for an enemy that aids the player
    
    [Header("optional unique ID, will create fact - string + Killed")]
    public string optionalEnemyID;
    [Header("Facts")]
    public string setNormalFact; // to increase difficulty of fight after certain task
    
    [Header("optional task ID")]
    public SimpleTaskTrigger simpleTaskTrig;

    [Header("Item Drops")]
    public EnemyLootDrop enemyLoot;
    private bool spawnerActive = true; // variable is set to false when the spawner is set to inactive

    [Header("Summon Effect")]
    public SpellEffect summonEffect;

    /// <summary>
    /// Unity runs OnEnable before Start, so the first subscription happens in Start; this flag lets
    /// OnEnable resubscribe only on later re-enables, which avoids double handlers.
    /// </summary>
    private bool hasBeenInitialized = false;
    private void Awake()
    {
        spawnerActive = true; //Activate spawner on awake. Needed because Start() method ignored if object starts disabled, so if the spawn is disabled during loading, it doesn't actually disable, if Start() doesn't happen.
    }

    private void Start()
    {
        // A hard-mode-only spawner in normal mode hides its enemy and returns here. The flag stays
        // false, so neither Start nor OnEnable ever subscribes it to events.
        if (difficultyMode == DifficultyMode.HardMode && !MonoSingleton<DelusionManager>.Instance.CheckHardMode())
        {
            DisableEnemy();
            return;
        }

        if (MonoSingleton<DelusionManager>.Instance.CheckHardMode())
        {
            maxDaysUntilRespawn = Mathf.Min(maxDaysUntilRespawn, 1);
        }


        // The handlers and CaptureState all read respawn, so it must exist before the
        // subscriptions below.
        if (respawn == null)
            respawn = new RespawnTimer();

        if (QuestObjectRef == null)
        {
            QuestObjectRef = GetComponent<QuestObject>();
            if (QuestObjectRef == null)
            {
                QuestObjectRef = gameObject.AddComponent<QuestObject>();
            }
        }
        if (enemyObject == null)
        {
            Debug.LogError("[ERROR]: Enemy Spawner '"+gameObject.name+"' has no assigned Enemy Object");
        }
        else
        {
            enemyController = enemyObject.GetComponent<EnemyController>();
        }

        SetupLoot();

        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed += DayPassed;
            MonoSingleton<DelusionDayNight>.Instance.OnRest += PlayerRest;
        }

        // The death handler is only attached when respawnsOnPlayerDeath is set; OnDisable removes
        // it under the same condition.
        if(MonoSingleton<DelusionPlayerActions>.instance != null && respawnsOnPlayerDeath)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath += PlayerDied;
        }
        hasBeenInitialized = true;
    }

    private void OnEnable()
    {
        if (hasBeenInitialized)
        {
            // These mirror the removals in OnDisable, so disabling and re-enabling the object
            // keeps exactly one subscription of each handler.
            MonoSingleton<DelusionDayNight>.Instance.DayPassed += DayPassed;
            MonoSingleton<DelusionDayNight>.Instance.OnRest += PlayerRest;
            if (respawnsOnPlayerDeath)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath += PlayerDied;
            }
        }
        
    }

    private void OnDisable()
    {
        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed -= DayPassed;
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= PlayerRest;
        }

        if (MonoSingleton<DelusionPlayerActions>.instance != null && respawnsOnPlayerDeath)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath -= PlayerDied;
        }
    }

    //turn the spawner off, so the enemy wont respawn on rest. If it was toggled back on, the enemy will spawn, if it was waiting to.
    public void ActivateSpawner(bool isActive)
    {
        if (isActive)
        {
            spawnerActive = true;
            // An active timer means the enemy was present when the spawner was switched off.
            // Passing true re-shows and resets it even when canRespawn is false.
            if (respawn.IsActive())
            {
                RespawnEnemy(true);
            }
            else
            {
                CheckRespawn();
            }
        }
        else
        {
            spawnerActive = false;
            // The timer is left untouched here, unlike in DisableEnemy, so reactivation takes the
            // RespawnEnemy branch above.
            enemyObject.SetActive(false);
        }
    }

    private void PlayerRest()
    {
        CheckRespawn();
    }

    private void DayPassed()
    {
        // The guard stops the countdown at zero and freezes it while respawning is off.
        if(canRespawn && respawn.daysUntilRespawn > 0)
            respawn.ReduceDaysUntilSpawn();
    }

    public EnemyController.CombatantLevel EffectiveLevel()
    {
        EnemyController.CombatantLevel effectiveLevel = myLevel;


        if (MonoSingleton<DelusionManager>.Instance != null && MonoSingleton<DelusionManager>.Instance.CheckHardMode())
        {
            if (enemyController == null)
            {
                enemyController = enemyObject.GetComponent<EnemyController>();
            }
            if (!enemyController.excludeFromHardMode)
            {
                // Level_1 becomes Level_2, and both Level_2 and any other level become Level_3.
                effectiveLevel = myLevel == EnemyController.CombatantLevel.Level_1 ? EnemyController.CombatantLevel.Level_2 : (myLevel == EnemyController.CombatantLevel.Level_2 ? EnemyController.CombatantLevel.Level_3 : EnemyController.CombatantLevel.Level_3);
            }
        }

        return effectiveLevel;
    }

    public void CheckRespawn()
    {
        
        if (!spawnerActive) //Don't respawn if spawner is inactive
            return;

        // With the timer inactive and respawning allowed, the enemy returns once the days have
        // passed and otherwise stays hidden. With respawning off it stays hidden. With the timer
        // active, the enemy is already out and nothing changes.
        if (!respawn.IsActive() && canRespawn)
        {
            if (respawn.CheckIfDaysPassed(maxDaysUntilRespawn))
            {
                RespawnEnemy(false);
                
            }
            else
            {
                DisableEnemy();
            }
        }
        else if(!respawn.IsActive())
        {
            DisableEnemy();
        }
    }

    public void PlayerDied()
    {
        // This only acts when the enemy is currently absent, and it ignores canRespawn because the
        // override is true.
        if (respawnsOnPlayerDeath && !respawn.IsActive())
        {
            RespawnEnemy(true);
        }
    }

    public void EnemyKilled(bool killedByPlayer)
    {
        Debug.Log("[EnemyKilled]: By player?: "+killedByPlayer);

        if(enemyLoot != null)
            enemyLoot.SpawnItem();

        DisableEnemy();

        if (canRespawn)
        {
            // This runs after DisableEnemy, so the timer is inactive and holds a full countdown
            // for DayPassed to reduce.
            respawn.OverrideDaysUntilSpawn(maxDaysUntilRespawn);
        }

        if(QuestObjectRef)
            QuestObjectRef.CallKilled();

        if(simpleTaskTrig!= null)
            simpleTaskTrig.ActivateTask();

        // Only player kills count toward the kill totals, but the enemy-ID fact and setNormalFact
        // are written for any death.
        if(killedByPlayer)
            StoreKillData();

        StoreKillEnemyID();

        if (!string.IsNullOrEmpty(setNormalFact))
            MonoSingleton<DelusionSave>.instance.Facts.SetFact(setNormalFact, setFactBool);
    }

    private void SetupLoot()
    {
        if(enemyLoot == null)
            return;

        if (enemyLoot.rareDropScalesWithLevel)
        {
            // This uses myLevel, not EffectiveLevel. Level_3 gives 0.50, and the hard-mode halving
            // below turns that into 0.25.
            if(myLevel == EnemyController.CombatantLevel.Level_1)
            {
                enemyLoot.rareDropChance = 0f;
            }
            else if(myLevel == EnemyController.CombatantLevel.Level_2)
            {
                enemyLoot.rareDropChance = 0.25f;
            }
            else if (myLevel == EnemyController.CombatantLevel.Level_3)
            {
                enemyLoot.rareDropChance = 0.50f;
            }

            if (MonoSingleton<DelusionManager>.Instance.CheckHardMode())
            {
                enemyLoot.rareDropChance *= 0.5f;
            }
        }
    }

    public void DisableEnemy()
    {
        // An inactive timer is how CheckRespawn, PlayerDied and ActivateSpawner tell that the
        // enemy is absent.
        respawn.ToggleActivate(false);
        enemyObject.SetActive(false);
    }

    public void StoreKillData()
    {
        if (!savesKillData)
            return;

        if (MonoSingleton<DelusionSave>.Instance == null)
            return;

        // The variable named faction holds myCombatantType and the one named alliance holds
        // myFaction; each becomes a "<name>Killed" counter key.
        string faction = enemyController.myCombatantType.ToString();
        string alliance = enemyController.myFaction.ToString();
        int totalKills = 0;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("totalPlayerKills", out totalKills);

        int factionKills = 0;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(faction + "Killed", out factionKills);

        int allianceKills = 0;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(alliance + "Killed", out allianceKills);

        // Each counter is read, increased by one and written back, so a stored totalPlayerKills of
        // 4 becomes 5.
        totalKills++;
        factionKills++;
        allianceKills++;
  
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("totalPlayerKills", totalKills);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(faction + "Killed", factionKills);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(alliance + "Killed", allianceKills);
    }

    public void StoreKillEnemyID()
    {
        if (!savesKillData)
            return;

        if (!string.IsNullOrEmpty(optionalEnemyID))
        {
            // An ID of "Wolf01" produces the boolean fact "Wolf01Killed".
            string key = optionalEnemyID + "Killed";
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(key, true);
        } 
    }

    public void RespawnEnemy(bool overrideCanRespawn, System.Action onRespawn = null)
    {
        

        //Don't respawn if can't and not overriden, or if hard mode only and not in hard mode, otherwise respawn
        if(!canRespawn && !overrideCanRespawn)
        {
            return;
        }
        else if (difficultyMode == DifficultyMode.HardMode && !MonoSingleton<DelusionManager>.Instance.CheckHardMode())
        {
            return;
        }
        else
        {
            if (summonEffect != null)
            {
                summonEffect.StartEffect();
            }
            enemyObject.SetActive(true);
            // Marking the timer active records that the enemy is present, which CheckRespawn and
            // PlayerDied check.
            respawn.ToggleActivate(true);
        }

        // This is only reached when neither early return fired, so the controller reset always
        // follows an actual activation.
        StartCoroutine(DelayedRespawn(onRespawn));
    }

    IEnumerator DelayedRespawn(System.Action onRespawn = null)
    {
        // This waits one frame after SetActive(true) before calling into the controller.
        yield return 0;
        enemyController.Respawn();
        ResetController();

        // The caller's callback runs only after Respawn and the full reset have finished.
        onRespawn?.Invoke();
    }


    private void ResetController()
    {
        enemyController.myAnim.ResetAnimations();
        enemyController.combat.ResetCombat();
        enemyController.myStats.ResetStatsOnSpawn();
        enemyController.myDetector.ResetDetectionLists();
        enemyController.Restart();

    }

    object ISaveable.CaptureState()
    {
        // Returning null here means this object contributes no saved state, so only a timer that
        // CheckDefaultChanged reports as changed is stored.
        if (respawn == null)
            return null;

        if (!respawn.CheckDefaultChanged())
            return null;

        return respawn;
    }

    void ISaveable.RestoreState(object state)
    {
        // Any other state, including null, keeps the current timer. CheckRespawn then applies the
        // timer, so loading can hide or return the enemy at once.
        if (state is RespawnTimer)
        {
            respawn = (RespawnTimer)state;
        }

        CheckRespawn();
    }
}

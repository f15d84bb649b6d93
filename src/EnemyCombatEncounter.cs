/*
 * Switches a group of enemy spawners on when a region trigger enters and off when it leaves,
 * unless neverDisables is set. Spawners come from the inspector array or, when that is empty, from
 * children. Activation can be gated on a saved fact, either a true bool or an int at or above a
 * threshold.
 */
using UnityEngine;

public class EnemyCombatEncounter : MonoBehaviour
{

    public EnemySpawner[] enemiesToSpawn;

    public bool neverDisables;

    [Header("Only triggers on fact.")]
    public string factMustBeTrue;
    public int intEqualOrHigher;
    
    bool hasInitialized;

    private void Start() 
    {
        GetEnemySpawners();
        // hasInitialized is set only by a toggle that went through, so a trigger entry before
        // Start keeps its activation instead of being switched off here.
        if (hasInitialized == false)
        {
            ToggleEnemies(false);
        }
        
    }

    private void GetEnemySpawners()
    {
        if (enemiesToSpawn == null || enemiesToSpawn.Length == 0)
        {
            enemiesToSpawn = GetComponentsInChildren<EnemySpawner>();
        }
    }

    private void OnEnable() 
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RegionTrigger") == true )
        {
            GetEnemySpawners();
            ToggleEnemies(true);
        }
    }

    private void OnTriggerExit(Collider other) 
    {
        if (other.CompareTag("RegionTrigger") == true)
        {
            if (neverDisables == false)
            {
                GetEnemySpawners();
                ToggleEnemies(false);
            }
        }
    }

    void ToggleEnemies(bool isActive)
    {
        if (enemiesToSpawn == null)
        {
            GetEnemySpawners();
        }
        else if (enemiesToSpawn.Length < 0)
        {
            GetEnemySpawners();
        }

        // The gate only keeps spawners from switching on; switching off always goes ahead.
        if (isActive && CheckFact() == false)
        {
            return;
        }
        
        

        Debug.Log(this.gameObject.name + ": Toggling Enemies: " + isActive.ToString());
        foreach( EnemySpawner enemy in enemiesToSpawn)
        {
            enemy.ActivateSpawner(isActive);
        }
        hasInitialized = true;
    }

    bool CheckFact()
    {
        // No fact name means no gate.
        if(string.IsNullOrEmpty(factMustBeTrue))
        {
            return true;
        }
        
        // The bool lookup is tried first; only when it returns false is the fact read as an int,
        // so a threshold of 3 passes with 3 or 5 but not 2.
        if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factMustBeTrue, out bool outcome))
        {
            return outcome;
        }
        else if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factMustBeTrue, out int intOut))
        {
            if (intOut >= intEqualOrHigher)
            {
                return true;
            }
        }
        return false;
    }
}

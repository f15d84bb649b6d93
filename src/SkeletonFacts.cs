/*
 * Keeps save-file tallies for a summoned creature: a kill count, a death count, and whether its
 * last death came from buff damage. It hooks the EnemyController events on enable and unhooks them
 * on disable. A disabled and re-enabled object therefore keeps exactly one handler per event.
 */
using UnityEngine;

public class SkeletonFacts : MonoBehaviour
{
    /// <summary>
    /// Fact names are serialized fields, so other summons can keep separate tallies.
    /// </summary>
    public string killsFact = "summonSkeletonKills";
    public string deathsFact = "summonSkeletonDeaths";
    public string lastKilledByFact = "summonSkeletonLastKiller";
    public string lastDiedToBuffDamageFact = "summonSkeletonDiedOfBuffDamage";

	private void OnEnable()
	{
		EnemyController enemyController = GetComponent<EnemyController>();
        enemyController.onKill += OnKill;
        enemyController.onDeath += OnDeath;
    }

    private void OnDisable()
    {
        EnemyController enemyController = GetComponent<EnemyController>();
        enemyController.onKill -= OnKill;
        enemyController.onDeath -= OnDeath;
    }

    private void OnKill()
    {
        int fact;
        // Read-modify-write: adds one to the stored count.
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(killsFact, out fact);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(killsFact, fact + 1);
    }

    private void OnDeath(EnemyController killer, bool isBuffDamage)
    {
        int fact;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(deathsFact, out fact);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(deathsFact, fact + 1);
        // Overwritten on every death, so it describes only the latest one.
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(lastDiedToBuffDamageFact, isBuffDamage);
    }
}

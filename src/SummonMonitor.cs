/*
 * Gives each summon an entry in the summon UI and refreshes its bar and debuff icons every frame.
 * The entry is removed when the summon is disabled. Initialize must run before the first Update,
 * since summonUI is only set there.
 */
using UnityEngine;

public class SummonMonitor : MonoBehaviour
{
    public string idPrefix = "skeleton";
    public string summonName;
    public Sprite uiSprite;
    public bool isCharm;
    public int charmMax = 1;

    /// <summary>
    /// Shared by all instances, so successive Initialize calls get ids "skeleton0", "skeleton1" and
    /// so on with the default prefix.
    /// </summary>
    private static int index;

    private int thisIndex;
    private SummonUI summonUI;
    private EnemyStats stats;

    public void Initialize()
    {
        // The id is kept per instance so OnDisable removes the same entry it created.
        thisIndex = index;
        stats = GetComponent<EnemyStats>();
        summonUI = MonoSingleton<DelusionStats>.Instance.summonUIParent.NewSummon(uiSprite, $"{idPrefix}{thisIndex}", summonName, isCharm);
        index++;
    }

    private void Update()
    {
        // Charm summons fill the bar from the charm value out of charmMax instead of health.
        if (isCharm)
            summonUI.SetHealth(stats.isCharmed, charmMax);
        else
            summonUI.SetHealth(stats.currentHealth, stats.maxHealth);
        // A positive debuff value turns the icon on.
        summonUI.SetBurnDebuff(stats.isBurned > 0);
        summonUI.SetPoisonDebuff(stats.isPoisoned > 0);
        summonUI.SetSlowDebuff(stats.isSlowed > 0);
    }

    private void OnDisable()
    {
        // Outside play mode, removal is skipped and the summon UI is not touched.
        if (!Application.isPlaying) return;
        MonoSingleton<DelusionStats>.Instance.summonUIParent.RemoveSummon($"{idPrefix}{thisIndex}");
    }
}

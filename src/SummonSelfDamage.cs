/*
 * Drains a summon's health once per second, doing less damage the stronger the player's casting
 * stat, or charm when useCharm is set. The loop starts in Awake.
 */
using System.Collections;
using UnityEngine;

public class SummonSelfDamage : MonoBehaviour
{
    /// <summary>
    /// Default keys run from 1 at a stat of 0 to 0 at a stat of 100; stats past 100 clamp to 0.
    /// </summary>
    public AnimationCurve damageVsSpellcast = new AnimationCurve(new Keyframe(0, 1), new Keyframe(100, 0));
    public float multiplier = 10;
    public bool useCharm;

    private EnemyStats stats;

    private void Awake()
    {
        stats = GetComponent<EnemyStats>();
        StartCoroutine(Tick());
    }

    private IEnumerator Tick()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            int casting = useCharm ? MonoSingleton<DelusionStats>.Instance.characterStats.charm.GetValue() : MonoSingleton<DelusionStats>.Instance.characterStats.casting.GetValue();
            // Example: casting 50 evaluates to 0.5, times 10 gives 5. The int cast truncates, so
            // 3.7 becomes 3.
            float damage = damageVsSpellcast.Evaluate(casting) * multiplier;
            stats.EnemyTakesBuffDamage((int)damage);
        }
    }
}

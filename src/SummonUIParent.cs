using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HUD list of the player's summons: one SummonUI entry per living summon, keyed by its id.
/// </summary>
public class SummonUIParent : MonoBehaviour
{
    public SummonUI summonUIPrefab;
    private Dictionary<string, SummonUI> summons = new Dictionary<string, SummonUI>();

    public SummonUI NewSummon(Sprite icon, string id, string displayName, bool isCharm)
    {
        SummonUI summonUI = Instantiate(summonUIPrefab, transform);
        summonUI.Setup(icon, displayName, isCharm);
        summons[id] = summonUI;
        return summonUI;
    }

    public void RemoveSummon(string id)
    {
        if (summons.TryGetValue(id, out SummonUI summonUI))
        {
            summons.Remove(id);
            Destroy(summonUI.gameObject);
        }
    }
}

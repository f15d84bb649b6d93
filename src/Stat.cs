/*
 * Computes the player's derived stats. A Stat adds its own base value to a scaled core stat read
 * through DelusionStats, and GetValue then adds its modifiers and buff values. GetValueNoBuffs
 * keeps only the base, the unbuffed core stat and character-creation modifiers. StatCore is the
 * core stat itself; when buffs are counted, its value shifts with the curse, fatigue and luck
 * flags on DelusionStats. Each Stat owns its modifier and buff lists, which are changed by
 * reference, by source or by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class Stat
{
    /// <summary>
    /// Chooses which of the four core stats on DelusionStats.characterStats feeds this stat.
    /// </summary>
    public ParentCoreStat parentCoreStat;

    [SerializeField]
    private int baseValue = 1;  // starting point

    // wearables, temporary stat changes.
    [SerializeField]
    private List<StatModifier> statModifiers = new List<StatModifier>();
    
    // from expedition buffs etc.
    [SerializeField]
    private List<Buff> statBuffs = new List<Buff>();
    
    /// <summary>
    /// Each point of the parent core stat adds this many points to the value.
    /// </summary>
    [SerializeField]
    private int coreStatMultiplier = 1;


    public Stat(int startingValue, ParentCoreStat coreStat, int coreStatMult)
    {
        baseValue = startingValue;
        parentCoreStat = coreStat;
        coreStatMultiplier = coreStatMult;
    }

    /// <summary>
    /// Scaling is ignored here: character-creation modifiers add their modValue flat. For example,
    /// base 1, core 3, multiplier 2 and one creation modifier of 1 give 1 + 6 + 1 = 8.
    /// </summary>
    public int GetValueNoBuffs()
    {
        int finalValue = baseValue;
        finalValue += (GetCoreStat(false) * coreStatMultiplier);

        for (int i = 0; i < statModifiers.Count; i++)
        {
            var modifier = statModifiers[i];

            if (modifier.modType == StatModifier.StatModType.CharacterCreation)
            {
                finalValue += modifier.modValue;
            }
        }

        return finalValue;
    }

    /// <summary>
    /// Every modifier counts here, whatever its modType, unlike in GetValueNoBuffs.
    /// </summary>
    public int GetValue()
    {
        int finalValue = baseValue;

        int coreStatVal = GetCoreStat(true) * coreStatMultiplier;
        finalValue += coreStatVal;

        // Returns early when there is nothing to add; the result is the same as running the empty
        // loops.
        if (statModifiers.Count == 0 && statBuffs.Count == 0) return finalValue;

        // add the various modifiers to the starting core stat. modifiers calculated last.
        for (int i = 0; i < statModifiers.Count; i++)
        {
            var modifier = statModifiers[i];
            switch (modifier.scaling)
            {
                case StatModifier.StatModScaling.Constant:
                    finalValue += modifier.modValue;
                    break;
                case StatModifier.StatModScaling.Linear:
                    // Linear modifiers are a percentage of the scaled core stat, using integer
                    // division. A core of 6 with modValue 50 adds 3, while modValue 10 adds 0
                    // because 60/100 truncates.
                    finalValue += (coreStatVal * modifier.modValue) / 100;
                    break;
                // Any other scaling is skipped.
                default:
                    continue;
            }
        }
        for(int i = 0; i < statBuffs.Count; i++)
        {
            var buff = statBuffs[i];
            // Buffs add their buffValue flat, with no scaling.
            finalValue += buff.buffValue;
        }

        return finalValue;
    }

	/// <summary>
	/// Returns 1 when characterStats is null, and also for a parentCoreStat outside the four cases.
	/// </summary>
	[SerializeField]
	private int GetCoreStat(bool useBuffs)
    {
        int coreStat = 1;
        if (MonoSingleton<DelusionStats>.Instance.characterStats == null)
        {
            Debug.LogError("Character Stats Scriptable Object is NULL");
            return 1;
        }
        switch (this.parentCoreStat)
        {
            case ParentCoreStat.Strength:
                coreStat = MonoSingleton<DelusionStats>.Instance.characterStats.might.GetValue(useBuffs);
                break;
            case ParentCoreStat.Guile:
                coreStat = MonoSingleton<DelusionStats>.Instance.characterStats.guile.GetValue(useBuffs);
                break;
            case ParentCoreStat.Wisdom:
                coreStat = MonoSingleton<DelusionStats>.Instance.characterStats.wisdom.GetValue(useBuffs);
                break;
            case ParentCoreStat.Persona:
                coreStat = MonoSingleton<DelusionStats>.Instance.characterStats.persona.GetValue(useBuffs);
                break;
        }
        return coreStat;
    }

    public void AddModifier(StatModifier modifier)
    {
        if (modifier == null)
        {
            Debug.LogWarning("Modifier is null!");
            return;
        }

        statModifiers.Add(modifier);
    }

    public void AddBuff(Buff buff)
    {
        statBuffs.Add(buff);
    }

    public void RemoveBuff(Buff buff)
    {
        statBuffs.Remove(buff);
    }

    public void RemoveAllBuffs()
    {
        statBuffs.Clear();
    }

    public void RemoveModifier(StatModifier modifier)
    {
        if (modifier == null)
        {
            Debug.LogWarning("Modifier is null!");
            return;
        }

        statModifiers.Remove(modifier);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet visited; object.Equals also
    /// matches two null sources. Returns whether anything was removed.
    /// </summary>
    public bool RemoveAllModifiersFromSource(object thisSource)
    {
        bool didRemove = false;

        for (int i = statModifiers.Count - 1; i >= 0; i--)
        {
            if (object.Equals(statModifiers[i].source, thisSource))
            {
                didRemove = true;
                statModifiers.RemoveAt(i);
            }
        }

        return didRemove;
    }

    /// <summary>
    /// Also walks backwards, so removing an entry does not skip the one after it.
    /// </summary>
    public void RemoveAllModsOfType(StatModifier.StatModType type)
    {
        for (int i = statModifiers.Count - 1; i >= 0; i--)
        {
            if (statModifiers[i].modType == type)
            {
                statModifiers.RemoveAt(i);
                statModifiers.TrimExcess();
            }
        }
    }

    public enum ParentCoreStat
    {
        Strength,
        Guile,
        Wisdom,
        Persona
    }
}

[System.Serializable]
public class StatCore
{
    [SerializeField]
    private int baseValue = 1;

    public StatCore(int startingValue)
    {
        baseValue = startingValue;
    }

    public void ResetStat()
	{
        baseValue = 1;
	}

    /// <summary>
    /// Curse and fatigue each take 1 and luck adds 1, then the result is clamped to 1..100, so base
    /// 1 while cursed and fatigued still gives 1. With useBuffs false, the raw base is returned
    /// unclamped.
    /// </summary>
    public int GetValue(bool useBuffs = true)
    {
        int finalValue = baseValue;

        if (useBuffs)
        {
            if (MonoSingleton<DelusionStats>.Instance.playerIsCursed)
            {
                finalValue -= 1;
            }
            if (MonoSingleton<DelusionStats>.Instance.playerIsFatigued)
            {
                finalValue -= 1;
            }
            if (MonoSingleton<DelusionStats>.Instance.playerIsLucky)
            {
                finalValue += 1;
            }
            finalValue = Mathf.Clamp(finalValue, 1, 100);
        }

        return finalValue;
    }

    /// <summary>
    /// Caps the base at 10 when raising it; the constructor sets the base without this cap.
    /// </summary>
    public void IncreaseCoreStat()
    {
        baseValue++;
        baseValue = Mathf.Clamp(baseValue, 1, 10);
        Debug.Log(this + "increased to " + baseValue);
    }
}

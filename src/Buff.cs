/*
 * Describes one timed or permanent effect on a stat or ability, and registers itself with the
 * DelusionBuffs singleton as it is constructed, so creating a Buff is also the act of applying it.
 */
using UnityEngine;

[System.Serializable]
public class Buff
{
    public enum AbilityBuff
    {
        None,
        Regen,
        Fade,
        Poison,
        PoisonedWeapons,
        Fatigue,
        Curse,
        RevealTruth,
        Luck,
        Drunk,
        RegenPotion,
        Agility_SpeedOnly
    }

    public enum BuffQuality
    {
        Weak,
        Standard,
        Fine
    }
    public string buffName;
    public string buffSpriteID;
    public int buffValue;
    /// <summary>
    /// The constructor sets both to the same value, so a new buff starts with a full countdown.
    /// </summary>
    public float buffMaxCountdown, buffCountdown;
    public bool infiniteTimer;
    public bool canBeDispelled; //this includes flasks. Normally negative buffs, but some positive buffs can't be dispelled either. i.e. the shadow hat.
    public bool canStack;

    public AbilityBuff abilityBuff;
    public BuffQuality buffQuality;

    public SkillType statType;

    //constructor

    public Buff(string buffName, string buffSpriteID, int buffValue, float maxCountdown, bool infiniteTimer, AbilityBuff abBuff, BuffQuality buffQuality, SkillType statType, bool canBeDispelled, bool canStack)
    {
        this.buffName = buffName;
        this.buffSpriteID = buffSpriteID;
        this.buffValue = buffValue;
        this.buffMaxCountdown = maxCountdown;
        this.buffCountdown = maxCountdown;
        this.abilityBuff = abBuff;
        this.buffQuality = buffQuality;
        this.statType = statType;
        this.canBeDispelled = canBeDispelled;
        this.infiniteTimer = infiniteTimer;
        this.canStack = canStack;
        

        // Registration runs only after every field is assigned, so AddBuff sees a complete buff. A
        // false result only logs a message, and the buff object is still returned to the caller
        // either way.
        if(!MonoSingleton<DelusionBuffs>.Instance.AddBuff(this))
        {
            Debug.Log("Failed to add buff");
        }
        else
        {
            Debug.Log("Adding Buff: " + buffName);
        }

        

    }
}

/*
 * Creates the game's buffs and debuffs by building Buff objects with fixed names, icon keys and
 * flags. It removes some of them by name through the DelusionBuffs singleton, and maps buff names
 * to text keys. Each Apply method discards the Buff it builds, so whatever effect or tracking
 * follows depends on the Buff constructor. The name strings tie the parts together: the first Buff
 * argument in each Apply method is the string BuffContextTextRef switches on. Where a Remove
 * method exists, it passes that same string to RemoveBuffByName, so renaming a buff means changing
 * every place it appears.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Holds no state; every method acts only through Buff construction and the shared singletons, so
/// any instance behaves the same.
/// </summary>
public class BuffsDatabase
{

    /// <summary>
    /// Turns a skill into a buff. The switch picks an upper-case suffix that serves as the buff's
    /// name, its context-text id and its text key, plus an icon key; for example SkillType.Lore
    /// gives "LORE" and "buffLore". A skill outside the twelve listed cases logs an error and
    /// returns before any Buff or note is made.
    /// </summary>
    public void AddGenericSkillBuff(SkillType skillType, int skillAmt, float timer, 
    bool createNotification)
    {
        Debug.Log(skillType.ToString() + skillAmt + timer + createNotification.ToString());
        // strBase only feeds the log line below; the buff itself is named by the suffix alone.
        string strBase = "GenericBuff";
        string strSuffix = "";
        // This default icon is replaced by every case that reaches the Buff constructor, since the
        // default case returns early.
        string strImage = "smallSpeed";

        switch(skillType)
        {
            case SkillType.Health:
                strSuffix = "HEALTH";
                strImage = "buffHealth";
                break;
            case SkillType.Agility:
                strSuffix = "AGILITY";
                strImage = "buffAgility";
                break;
            case SkillType.Regen:
                strSuffix = "REGEN";
                strImage = "buffRegen";
                break;
            case SkillType.Casting:
                strSuffix = "SPELLCAST";
                strImage = "buffCast";
                break;
            case SkillType.Damage:
                strSuffix = "ATTACK";
                strImage = "buffDamage";
                break;
            case SkillType.Lockpick:
                strSuffix = "LOCKPICK";
                strImage = "buffPick";
                break;
            case SkillType.Charm:
                strSuffix = "CHARM";
                strImage = "buffCharm";
                break;
            case SkillType.Lore:
                strSuffix = "LORE";
                strImage = "buffLore";
                break;
            case SkillType.Defence:
                strSuffix = "DEFENCE";
                strImage = "buffArmour";
                break;
            case SkillType.Barter:
                strSuffix = "BARTER";
                strImage = "buffBarter";
                break;
            case SkillType.Mana:
                strSuffix = "MANA";
                strImage = "buffMana";
                break;
            case SkillType.Stamina:
                strSuffix = "STAMINA";
                strImage = "buffStamina";
                break;
            default:
                Debug.LogError("trying to add buff but wrong skill given");
                return;
        }
        Debug.Log(strBase + strSuffix);
        // The suffix doubles as the name BuffContextTextRef looks up, so each suffix here needs a
        // matching case there.
        new Buff(strSuffix, strImage, skillAmt, timer, false, 
        Buff.AbilityBuff.None, Buff.BuffQuality.Standard, skillType, true, false);
        
        if(createNotification)
        {
            // The same suffix is the text key for the display name, and the icon key fetches the
            // sprite, so the note shows the name and icon of the buff just made.
            string buffName = MonoSingleton<DelusionTextFiles>.Instance.GetText(strSuffix);
            Sprite buffSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(strImage);
            // The note reads the NOTE_SIMPLE_BUFF text, then a space, then the buff name.
            string buffNoteText = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_SIMPLE_BUFF") + " "
            + buffName;

            MonoSingleton<DelusionNote>.Instance.StartNewNote(buffSprite, buffNoteText, false);
        }
    }

    /// <summary>
    /// Builds the Fatigue debuff with an amount of 1 and a timer of 0f, passing true where other
    /// methods pass isInfinite. It then sets the stamina threshold to half through DelusionStats.
    /// </summary>
    public void ApplyFatigue()
    {
        new Buff("Fatigue", "debuffFatigue", 1, 0f, true,
        Buff.AbilityBuff.Fatigue, Buff.BuffQuality.Standard, SkillType.None, false, false);

        MonoSingleton<DelusionStats>.Instance.SetThresholdToHalfStam();
    }

    /// <summary>
    /// Removes by the same "Fatigue" name that ApplyFatigue gives the Buff.
    /// </summary>
    public void RemoveFatigue()
    {
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName(("Fatigue"));
    }

    /// <summary>
    /// isInfinite is passed twice: once directly, and once negated into the flag after the skill. A
    /// timed curse therefore passes false then true, and an endless one true then false. The same
    /// pattern recurs in the other Apply methods that take isInfinite.
    /// </summary>
    public void ApplyCurse(float timer, bool isInfinite)
    {
        new Buff("Curse", "debuffCurse", 1, timer, isInfinite,
        Buff.AbilityBuff.Curse, Buff.BuffQuality.Standard, SkillType.None, !isInfinite, false);
    }

    public void RemoveCurse()
    {
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName(("Curse"));
        Debug.Log("[BUFFS - REMOVING CURSE]");
    }

    /// <summary>
    /// Unlike curse and luck, the amount slot carries the caller's damage value rather than a fixed
    /// 1.
    /// </summary>
    public void ApplyPoison(int damage, float timer, bool isInfinite)
    {
        new Buff("Poison", "debuffPoison", damage, timer, isInfinite,
        Buff.AbilityBuff.Poison, Buff.BuffQuality.Standard, SkillType.None, !isInfinite, false);
    }

    public void RemovePoison()
    {
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName(("Poison"));
    }

    /// <summary>
    /// RemoveLuck further down removes this buff by the same "Luck" name.
    /// </summary>
    public void ApplyLuck(float timer, bool isInfinite)
    {
        new Buff("Luck", "buffLuck", 1, timer, isInfinite,
        Buff.AbilityBuff.Luck, Buff.BuffQuality.Standard, SkillType.None, !isInfinite, false);
    }

    public void ApplyRested(float timer, bool isInfinite)
    {
        Debug.Log("RESTED NEEDS IMPLEMENTING.");
    }

    /// <summary>
    /// Pairs the RegenPotion ability flag with SkillType.Regen. Its name "RegenBuff" keeps it apart
    /// from the generic "REGEN" buff in BuffContextTextRef.
    /// </summary>
    public void ApplyRegenBuff(int buffValue, float timer, bool isInfinite)
    {
        new Buff("RegenBuff", "buffRegen", buffValue, timer, isInfinite,
        Buff.AbilityBuff.RegenPotion, Buff.BuffQuality.Standard, SkillType.Regen, !isInfinite, false);
    }

    public void ApplyCastBuff(int buffValue, float timer, bool isInfinite)
    {
        new Buff("CastBuff", "buffCast", buffValue, timer, isInfinite,
        Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.Casting, !isInfinite, false);
    }

    /// <summary>
    /// Uses the icon key "buffDefence", while the generic Defence buff uses "buffArmour".
    /// </summary>
    public void ApplyDefenceBuff(int buffValue, float timer, bool isInfinite)
    {
        new Buff("DefenceBuff", "buffDefence", buffValue, timer, isInfinite,
        Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.Defence, !isInfinite, false);
    }

    public void RemoveLuck()
    {
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName(("Luck"));
    }

    /// <summary>
    /// Timed only: it always passes false in the infinite slot and true in the flag after the
    /// skill, the same as a timed buff from the isInfinite methods.
    /// </summary>
    public void ApplyRegenHeal(int healing, float timer)
    {
        new Buff("RegenHeal", "smallHeal", healing, timer, false, 
        Buff.AbilityBuff.Regen, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    /// <summary>
    /// Shares the smallHeal icon with RegenHeal but carries no ability flag or skill; its own name
    /// gives it separate context text.
    /// </summary>
    public void ApplyAllyBuff(int value, float timer)
    {
        new Buff("AllyBuff", "smallHeal", value, timer, false, 
        Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    /// <summary>
    /// The enemy debuff duration travels in the int slot other methods use for an amount, and the
    /// player buff duration in the timer slot. Both trailing flags are false, unlike the other
    /// timed buffs.
    /// </summary>
    public void ApplyPoisonedWeapons(int enemyDebuffDuration, float playerBuffDuration)
    {
        new Buff("Poisoned Weapons", "buffPoison", enemyDebuffDuration, playerBuffDuration, false, 
        Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.None, false, false);
    }

    public void ApplyAgility(int amount, float timer)
    {
        new Buff("Speed Spell", "smallSpeed", amount, timer, false, 
        Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.Agility, true, false);
    }

    /// <summary>
    /// Shares the "Speed Spell" name and icon with ApplyAgility, so both get the same context text.
    /// They differ only in passing the Agility_SpeedOnly flag with no skill, instead of no flag
    /// with SkillType.Agility.
    /// </summary>
    public void ApplyAgility_SpeedOnly(int amount, float timer)
    {
        new Buff("Speed Spell", "smallSpeed", amount, timer, false, 
        Buff.AbilityBuff.Agility_SpeedOnly, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    /// <summary>
    /// RemoveTruth removes this buff through the "Reveal Truth" name.
    /// </summary>
    public void ApplyTruth(float timer, bool isInfinite)
    {
        new Buff("Reveal Truth", "buffTruth", 1, timer, isInfinite,
        Buff.AbilityBuff.RevealTruth, Buff.BuffQuality.Standard, SkillType.Agility, !isInfinite, false);
    }

    public void ApplyFade(float timer)
    {
        new Buff("Fade Spell", "smallFade", 1, timer, false,
        Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    /// <summary>
    /// With no arguments this gives a drunk buff of amount 1 and a timer of 45.
    /// </summary>
    public void ApplyDrunk(int amount = 1, float timer = 45f)
    {
        new Buff("Drunk", "BuffDrunk", amount, timer, false,
        Buff.AbilityBuff.Drunk, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    public void RemoveTruth()
    {
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName("Reveal Truth");
    }

    /// <summary>
    /// Maps a buff name to a text key for either its title or its body. The match is exact and
    /// case-sensitive: generic skill buffs are found by their upper-case suffix, and the rest by
    /// their mixed-case names. For example, "LORE" with isTitle true gives "BUFF_LORE_TITLE". An
    /// unknown name logs an error and returns null, so callers get a null key.
    /// </summary>
    internal string BuffContextTextRef(string buffID, bool isTitle)
    {
        switch(buffID)
        {
            case "HEALTH":
                if(isTitle)
                    return "BUFF_HEALTH_TITLE";
                else
                    return "BUFF_HEALTH";
            case "AGILITY":
                if(isTitle)
                    return "BUFF_AGILITY_TITLE";
                else
                    return "BUFF_AGILITY";
            case "REGEN":
                if(isTitle)
                    return "BUFF_REGEN_TITLE";
                else
                    return "BUFF_REGEN";
            case "SPELLCAST":
                if(isTitle)
                    return "BUFF_SPELLCAST_TITLE";
                else
                    return "BUFF_SPELLCAST";
            case "ATTACK":
                if(isTitle)
                    return "BUFF_ATTACK_TITLE";
                else
                    return "BUFF_ATTACK";
            case "LOCKPICK":
                if(isTitle)
                    return "BUFF_LOCKPICK_TITLE";
                else
                    return "BUFF_LOCKPICK";
            case "CHARM":
                if(isTitle)
                    return "BUFF_CHARM_TITLE";
                else
                    return "BUFF_CHARM";
            case "BARTER":
                if(isTitle)
                    return "BUFF_BARTER_TITLE";
                else
                    return "BUFF_BARTER";
            case "LORE":
                if(isTitle)
                    return "BUFF_LORE_TITLE";
                else
                    return "BUFF_LORE";
            case "DEFENCE":
                if(isTitle)
                    return "BUFF_DEFENCE_TITLE";
                else
                    return "BUFF_DEFENCE";
            case "MANA":
                if(isTitle)
                    return "BUFF_MANA_TITLE";
                else
                    return "BUFF_MANA";
            case "STAMINA":
                if(isTitle)
                    return "BUFF_STAMINA_TITLE";
                else
                    return "BUFF_STAMINA";
            case "Fatigue":
                if(isTitle)
                    return "BUFF_FATIGUE_TITLE";
                else
                    return "BUFF_FATIGUE";
            case "Curse":
                if(isTitle)
                    return "BUFF_CURSE_TITLE";
                else
                    return "BUFF_CURSE";
            // Poison is the only entry whose keys use the DEBUFF_ prefix.
            case "Poison":
                if(isTitle)
                    return "DEBUFF_POISON_TITLE";
                else
                    return "DEBUFF_POISON";
            case "Luck":
                if(isTitle)
                    return "BUFF_LUCK_TITLE";
                else
                    return "BUFF_LUCK";
            case "RegenBuff":
                if(isTitle)
                    return "BUFF_REGENBUFF_TITLE";
                else
                    return "BUFF_REGENBUFF";
            case "CastBuff":
                if(isTitle)
                    return "BUFF_CASTBUFF_TITLE";
                else
                    return "BUFF_CASTBUFF";
            // The key is shortened to DEFBUFF rather than spelling out the buff name.
            case "DefenceBuff":
                if(isTitle)
                    return "BUFF_DEFBUFF_TITLE";
                else
                    return "BUFF_DEFBUFF";
            case "RegenHeal":
                if(isTitle)
                    return "BUFF_REGENHEAL_TITLE";
                else
                    return "BUFF_REGENHEAL";
            case "Poisoned Weapons":
                if(isTitle)
                    return "BUFF_POISONWPN_TITLE";
                else
                    return "BUFF_POISONWPN";
            case "AllyBuff":
                if(isTitle)
                    return "BUFF_ALLYBUFF_TITLE";
                else
                    return "BUFF_ALLYBUFF";
            case "Speed Spell":
                if(isTitle)
                    return "BUFF_SPEED_TITLE";
                else
                    return "BUFF_SPEED";
            case "Reveal Truth":
                if(isTitle)
                    return "BUFF_TRUTH_TITLE";
                else
                    return "BUFF_TRUTH";
            case "Fade Spell":
                if(isTitle)
                    return "BUFF_FADE_TITLE";
                else
                    return "BUFF_FADE";
            case "Drunk":
                if(isTitle)
                    return "BUFF_DRUNK_TITLE";
                else
                    return "BUFF_DRUNK";
            default:
                Debug.LogError("Could not find contextual text for this buff ID: " + buffID);
                return null;
        }
    }
}

using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill rolls on a six-sided die. The difficulty and the skill give the number the die must reach;
/// the lockpick roll shows both dice on the roll panel and reports the result through
/// OnDiceRollComplete.
/// </summary>
public class DelusionDiceRoll : MonoSingleton<DelusionDiceRoll>
{
    public Events.DiceRollComplete OnDiceRollComplete = new Events.DiceRollComplete();

    [Header("Roll Panel")]
    public Text requiredNumberText;
    public Text resultNumberText;
    public float rollTime = 1.5f;
    public float resultTime = 1f;

    [Header("Charm Luck")]
    // With the perfume worn, a failed charm check still succeeds when the die shows at least this.
    public DiceNumber luckyNumber = DiceNumber.five;

    private bool rollInProgress;

    /// <summary>
    /// False, with a note, when no roll can start (one is running, or no picks are left).
    /// </summary>
    public bool StartLockpickRoll(SkillDifficulty difficulty)
    {
        if (rollInProgress)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemLockpicks", "NOTE_NOT_IDLE", false);
            return false;
        }
        if (MonoSingleton<DelusionStats>.Instance.characterStats.picks <= 0)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemLockpicks", "NOTE_NO_PICKS", false);
            return false;
        }

        rollInProgress = true;
        StartCoroutine(LockpickRoll(Roll(difficulty)));
        return true;
    }

    public bool CharmLuckySuccess()
    {
        if (!MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("perfume"))
        {
            return false;
        }
        return (DiceNumber)Random.Range(0, 6) >= luckyNumber;
    }

    private IEnumerator LockpickRoll(DiceResult result)
    {
        requiredNumberText.text = ((int)result.requiredNumber + 1).ToString();
        resultNumberText.text = "";
        MonoSingleton<DelusionGUI>.Instance.ToggleCharPanelCanvas(DelusionGUI.GamePanelState.activeRoll);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.lockpickStart);

        yield return new WaitForSeconds(rollTime);

        resultNumberText.text = ((int)result.resultNumber + 1).ToString();
        if (result.isSuccess)
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.lockpickSucceed);
        }
        else
        {
            // A failed pick breaks.
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.lockpickFail);
            MonoSingleton<DelusionStats>.Instance.ChangePicks(-1);
        }

        yield return new WaitForSeconds(resultTime);

        // The panel closes before the listeners run, so they find the game running again.
        MonoSingleton<DelusionGUI>.Instance.ToggleCharPanelCanvas(DelusionGUI.GamePanelState.inactive);
        rollInProgress = false;
        OnDiceRollComplete.Invoke(result.isSuccess);
    }

    /// <summary>
    /// The lockpick skill needed for each difficulty (as the lore check uses) sets the number to reach:
    /// 3 when the skill equals it, one more per 10 points short and one less per 10 points over,
    /// kept between 2 and 6. For example lockpick 5 against medium (30) needs a 6.
    /// </summary>
    private DiceResult Roll(SkillDifficulty difficulty)
    {
        Stat skill = MonoSingleton<DelusionStats>.Instance.characterStats.lockpick;

        int needed = 0;
        switch (difficulty)
        {
            case SkillDifficulty.veryEasy:
                needed = 5;
                break;
            case SkillDifficulty.easy:
                needed = 15;
                break;
            case SkillDifficulty.medium:
                needed = 30;
                break;
            case SkillDifficulty.hard:
                needed = 50;
                break;
            case SkillDifficulty.brutal:
                needed = 70;
                break;
        }

        int requiredFace = Mathf.Clamp(3 + Mathf.CeilToInt((needed - skill.GetValue()) / 10f), 2, 6);
        DiceNumber required = (DiceNumber)(requiredFace - 1);
        DiceNumber result = (DiceNumber)Random.Range(0, 6);
        bool isSuccess = result >= required;
        return new DiceResult(required, result, isSuccess, !isSuccess && (int)result == (int)required - 1);
    }
}

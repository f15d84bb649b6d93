using UnityEngine;

/// <summary>
/// Lore seal. Using it with enough lore skill starts the lore cast, which costs mana by difficulty;
/// when the cast finishes the seal opens and its door, if any, rechecks its seals.
/// </summary>
[RequireComponent(typeof(LoreStats))]
public class LoreTrigger : UsableBase
{
    [HideInInspector]
    public DoorsUltimate doorMaster; // set by the door
    public LoreStats loreStats;
    [Tooltip("Animator bool \"active\" shows the unsealed look.")]
    public Animator anim;

    private void Awake()
    {
        loreStats = GetComponent<LoreStats>();
    }

    public override void PlayerUse()
    {
        base.PlayerUse();
        if (!loreStats.isSealed)
            return;

        if (MonoSingleton<DelusionStats>.Instance.CheckLoreSkill(loreStats.skillDifficulty))
        {
            int manaCost = MonoSingleton<DelusionStats>.Instance.CheckLoreManaNeeded(loreStats.skillDifficulty);
            MonoSingleton<DelusionPlayerActions>.Instance.StartLore(manaCost, this);
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconLore", "NOTE_LORE_FAIL", false);
        }
    }

    /// <summary>
    /// Called when the lore cast completes.
    /// </summary>
    public override void ActivateObject()
    {
        base.ActivateObject();
        Activation(true);
        if (doorMaster != null)
        {
            doorMaster.CheckTriggers();
        }
    }

    /// <summary>
    /// Sets the seal open (true) or closed (false) and shows it; also used to restore the look on
    /// load.
    /// </summary>
    public void Activation(bool isOn)
    {
        loreStats.isSealed = !isOn;
        anim.SetBool("active", isOn);
    }
}

/*
 * Pays out a charm's rewards when Success is called and shows a note when Fail is called. Success
 * first asks CheckFactID whether the save fact named by charmFactID is still unset. If it is,
 * Success grants glimmers, coin, an item, a task stage and a success note, then sets the fact so
 * later calls only log. An empty charmFactID skips both the read and the write, so such a charm
 * pays out every time.
 */
using UnityEngine;

public class CharCharm : MonoBehaviour
{

    [Header("Charm Fact")]
    public string charmFactID;
    public int GlimmersGiven;
    public int CoinGiven;
    public string itemGiven;
    public ItemRarity itemGivenRarity;

    [Header("Task Updated")]
    public string taskID;
    public int taskStage;

    [Header("Charm Rewards")]
    public bool popupsActive = true;
   
    /// <summary>
    /// Returns true when the charm may still pay out: either it has no fact, or that fact has not
    /// been set by a success yet.
    /// </summary>
    bool CheckFactID()
    {
        if(string.IsNullOrEmpty(charmFactID))
        {
            return true;
        }
        else
        {
            bool factIsPass;
            // GetFact writes the stored flag into factIsPass, and the result is inverted so that a
            // fact already set blocks the payout.
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact(charmFactID, out factIsPass);
            return !factIsPass;
        }
    }

    /// <summary>
    /// Marks the charm as passed, and does nothing for an empty ID, which matches CheckFactID's
    /// repeatable case.
    /// </summary>
    void SetFactID()
    {
        if(string.IsNullOrEmpty(charmFactID))
        {
            return;
        }
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(charmFactID, true);
    }

    public void Success()
    {
        Debug.Log("Charm Success! (1)");
        if (CheckFactID())
        {
            Debug.Log("Charm Success! (2)");
            // Each reward is optional: zero or negative amounts and empty IDs are skipped.
            if (GlimmersGiven > 0)
            {
                MonoSingleton<DelusionStats>.Instance.IncreaseGlimmers(GlimmersGiven, popupsActive, true);
            }
            if (CoinGiven > 0)
            {
                MonoSingleton<DelusionStats>.Instance.ChangeCoin(CoinGiven, popupsActive);
            }
            if (!string.IsNullOrEmpty(itemGiven))
            {
                ItemInstance item = MonoSingleton<DelusionInventory>.Instance.CreateItem(itemGiven, itemGivenRarity);
                MonoSingleton<DelusionInventory>.Instance.StoreItem(item, ItemPopupMode.ForceNote, 0, true);
            }
            if(!string.IsNullOrEmpty(taskID))
            {
                MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger(taskID, taskStage, true);
            }
            if (popupsActive)
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconCharm", "NOTE_CHARM_SUCCESS", true);
            }
            // The fact is set only after every reward has been handed out, so a second Success in
            // the same save pays nothing.
            SetFactID();
        }
        else
        {
            Debug.Log("Charm cannot succeed, it's already been passed.");
        }
        
    }

    public void Fail()
    {
        Debug.Log("Charm Fail!");
        if (popupsActive)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconCharm", "NOTE_CHARM_FAIL", false);
        }
    }
}

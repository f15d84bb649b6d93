/*
 * Keeps required quest stages in line with the player's progress. CheckQuests is the entry point:
 * a quick-started game is given the opening stages, a save point, coins, picks and a starter
 * inventory, while a normal game has its main and mentor chains repaired; both then run the
 * character check, which also runs on every task update while enabled. That check advances the
 * main quest to stage 60 once all three character tasks are complete.
 */
using UnityEngine;

public class QuestEssentialChecker : MonoBehaviour
{
    public CrystalSavePoint quickStartSavePt;


    private void OnEnable()
    {
        MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += CheckQuestsOnUpdated;
    }

    private void OnDisable()
    {
        // The singleton is only touched in play mode.
        if (Application.isPlaying)
            MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= CheckQuestsOnUpdated;
    }

    public void CheckQuests()
    {
        if (MonoSingleton<DelusionManager>.instance.quickStartingGame)
        {
            QuickStart();
        }
        else
        {
            CheckMainTask();
        }

        CheckQuestsOnUpdated();
    }

    public void CheckQuestsOnUpdated()
    {
        CheckCharactersQuest();
    }

    private void CheckMainTask()
    {
        // Both tasks are fetched by id from the player's task list; null means the player does not
        // have that task.
        Task mainTask = MonoSingleton<DelusionTasks>.instance.GetPlayerTask("mainQuest");
        Task mentorTask = MonoSingleton<DelusionTasks>.instance.GetPlayerTask("charMentor");

        if (mainTask != null)
        {
            Debug.Log("[QuestEssentialChecker]: MainQuestFound");
            // Reaching main stage 40 without a mentor task starts the mentor chain at stage 10.
            if (mainTask.activeStage.stageID >= 40)
                if (mentorTask == null)
                {
                    MonoSingleton<DelusionTasks>.instance.TaskStageTrigger("charMentor", 10, true);
                }
        }
        else
        {
            Debug.Log("[QuestEssentialChecker]: MainQuest NOT Found");
        }

        // mentorTask was read before that trigger, so a mentor task started above is not seen
        // until the next call.
        if (mentorTask != null)
        {
            Debug.Log("[QuestEssentialChecker]: mentorQuest");
            // Mentor stage 20 or later triggers charEndless stage 10 on each call, with no check
            // here for an existing task.
            if (mentorTask.activeStage.stageID >= 20)
            {
                MonoSingleton<DelusionTasks>.instance.TaskStageTrigger("charEndless", 10, true);
            }
        }
        else
        {
            Debug.Log("[QuestEssentialChecker]: mentorQuest NOT Found");
        }
    }

    private void CheckCharactersQuest()
    {
        Task mainTask = MonoSingleton<DelusionTasks>.instance.GetPlayerTask("mainQuest");
        // From main stage 60 on, the check stops early so that stage is not triggered again.
        if (mainTask != null && mainTask.activeStage.stageID >= 60)
        {
            return;
        }

        Task task1 = MonoSingleton<DelusionTasks>.instance.GetPlayerTask("charEmberian");
        Task task2 = MonoSingleton<DelusionTasks>.instance.GetPlayerTask("charEndless");
        Task task3 = MonoSingleton<DelusionTasks>.instance.GetPlayerTask("cwkFrost");
        int k = 0;
        if (task1 != null && task1.isComplete)
        {
            k++;
        }
        if (task2 != null && task2.isComplete)
        {
            k++;
        }
        if (task3 != null && task3.isComplete)
        {
            k++;
        }
        // k counts completed tasks among the three; a missing task counts as incomplete, so only
        // all three complete reach 3.
        if (k >= 3)
        {
            MonoSingleton<DelusionTasks>.instance.TaskStageTrigger("mainQuest", 60, false);
        }
    }

    private void QuickStart()
    {
        MonoSingleton<DelusionTasks>.instance.TaskStageTrigger("mainQuest", 40, true);
        MonoSingleton<DelusionTasks>.instance.TaskStageTrigger("charMentor", 10, true);
        // The quick-start save point is forced active alongside the jump to main stage 40 and the
        // mentor start.
        quickStartSavePt.OverrideActive(true);

        MonoSingleton<DelusionStats>.instance.ChangeCoin(25, false, false);

        // Every starter item is created at Poor rarity with its stack count first, then stored in
        // the block below with the ForceNote popup mode.
        ItemInstance journal = MonoSingleton<DelusionInventory>.instance.CreateItem("journal", ItemRarity.Poor, 1);

        ItemInstance sword = MonoSingleton<DelusionInventory>.instance.CreateItem("sword", ItemRarity.Poor, 1);

        ItemInstance herbRed = MonoSingleton<DelusionInventory>.instance.CreateItem("herbRed", ItemRarity.Poor, 2);
        ItemInstance herbBlue = MonoSingleton<DelusionInventory>.instance.CreateItem("herbBlue", ItemRarity.Poor, 2);
        ItemInstance herbYellow = MonoSingleton<DelusionInventory>.instance.CreateItem("herbYellow", ItemRarity.Poor, 2);
        ItemInstance ore = MonoSingleton<DelusionInventory>.instance.CreateItem("ore", ItemRarity.Poor, 2);

        ItemInstance potionHealth = MonoSingleton<DelusionInventory>.instance.CreateItem("potionHealth", ItemRarity.Poor, 4);
        ItemInstance potionMana = MonoSingleton<DelusionInventory>.instance.CreateItem("potionMana", ItemRarity.Poor, 2);
        ItemInstance potionStamina = MonoSingleton<DelusionInventory>.instance.CreateItem("potionStamina", ItemRarity.Poor, 1);

        ItemInstance projectile = MonoSingleton<DelusionInventory>.instance.CreateItem("throwableKnife", ItemRarity.Poor, 12);
        ItemInstance ammo = MonoSingleton<DelusionInventory>.instance.CreateItem("ammo", ItemRarity.Poor, 10);

        MonoSingleton<DelusionStats>.instance.ChangePicks(4);
        MonoSingleton<DelusionInventory>.instance.StoreItem(journal, ItemPopupMode.ForceNote, 0, true);
        MonoSingleton<DelusionInventory>.instance.StoreItem(sword, ItemPopupMode.ForceNote, 0, true);

        MonoSingleton<DelusionInventory>.instance.StoreItem(ore, ItemPopupMode.ForceNote, 0, true);
        MonoSingleton<DelusionInventory>.instance.StoreItem(herbRed, ItemPopupMode.ForceNote, 0, true);
        MonoSingleton<DelusionInventory>.instance.StoreItem(herbBlue, ItemPopupMode.ForceNote, 0, true);
        MonoSingleton<DelusionInventory>.instance.StoreItem(herbYellow, ItemPopupMode.ForceNote, 0, true);
        MonoSingleton<DelusionInventory>.instance.StoreItem(potionHealth, ItemPopupMode.ForceNote, 0, true);
        MonoSingleton<DelusionInventory>.instance.StoreItem(potionMana, ItemPopupMode.ForceNote, 0, true);
        MonoSingleton<DelusionInventory>.instance.StoreItem(potionStamina, ItemPopupMode.ForceNote, 0, true);

        MonoSingleton<DelusionInventory>.instance.StoreItem(projectile, ItemPopupMode.ForceNote, 0, true);
        MonoSingleton<DelusionInventory>.instance.StoreItem(ammo, ItemPopupMode.ForceNote, 0, true);
    }
}

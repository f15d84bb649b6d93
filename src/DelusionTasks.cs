/*
 * Tracks the player's quests as clones of the task definitions held by DelusionTextFiles, moves
 * them through numbered stages and applies each stage's side effects. TaskStageTrigger is the
 * entry point: it checks a requested stage against both the definition and the player's copy.
 * StartTask or UpdateTask then records the stage, and TaskUpdated applies facts, rewards, item
 * removal, faction changes and achievement checks before raising OnTaskUpdated. Progress is saved
 * as id/stage pairs by GetPersistentTaskData and rebuilt by RestoreTask, which re-derives facts
 * and key items from the definition but grants no stage rewards. usesQuestNoteScreen is set by
 * each trigger and read later in the same call chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DelusionTasks : MonoSingleton<DelusionTasks>
{
	/// <summary>
	/// Tasks the player has started, held as clones of the root definitions so that stage changes
	/// never touch the shared definitions. Searches in this class are linear, by taskID.
	/// </summary>
	public readonly TaskData playerTasks = new TaskData();

	/// <summary>
	/// Guard set only while StoreItem runs, so a nested call made during storing returns at once
	/// instead of giving the items twice.
	/// </summary>
	private bool isAdding;

	/// <summary>
	/// Guard set while RemoveItem or RemoveMultipleItems runs. RemoveItem returns silently when it
	/// is set; RemoveMultipleItems logs an error instead.
	/// </summary>
	private bool isRemoving;

	/// <summary>
	/// Copied from the hasPopup argument of the most recent TaskStageTrigger call and read by
	/// CalculateItemsAndRewards further down the same chain, so each trigger overwrites the
	/// previous value.
	/// </summary>
	private bool usesQuestNoteScreen;

	[HideInInspector]
	public string completeString = "Complete";

	/// <summary>
	/// Snapshot of id/stage pairs taken by MysteriousBugBackupTaskData.
	/// MysteriousBugRevertTaskDisappearance uses it to re-add any task that is no longer in
	/// playerTasks.
	/// </summary>
	private PersistentTaskDataList mysteriousBugHack = new PersistentTaskDataList
	{
		list = new List<PersistentTaskData>()
	};

	/// <summary>
	/// Raised after every task stage update and by TriggerTaskUpdate_NoQuest. Restore and refresh
	/// do not raise it.
	/// </summary>
	public event Action OnTaskUpdated;

	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Empties both the live task list and the backup snapshot, so a later revert has nothing to
	/// restore.
	/// </summary>
	public void Restart()
	{
		playerTasks.taskDataList.Clear();
		mysteriousBugHack.list.Clear();
	}

	/// <summary>
	/// Copies the current id/stage pairs into a new list, so later changes to playerTasks do not
	/// alter the snapshot.
	/// </summary>
	public void MysteriousBugBackupTaskData()
	{
		mysteriousBugHack.list = new List<PersistentTaskData>(GetPersistentTaskData().list);
	}

	/// <summary>
	/// Restores only the snapshot entries whose id is missing from playerTasks. Tasks that are
	/// still present keep their current stage even if the snapshot holds an older one.
	/// </summary>
	public void MysteriousBugRevertTaskDisappearance()
	{
		for (int i = 0; i < mysteriousBugHack.list.Count; i++)
		{
			if (playerTasks.taskDataList.Find((Task x) => x.taskID == mysteriousBugHack.list[i].id) == null)
			{
				Debug.Log("disappearing tasks bug: restored " + mysteriousBugHack.list[i].id);
				RestoreTask(mysteriousBugHack.list[i]);
			}
		}
	}

	/// <summary>
	/// Reduces each non-null player task to its id and active stage ID. isComplete is not stored;
	/// on restore it is rebuilt from whether the saved stage completes the quest.
	/// </summary>
	public PersistentTaskDataList GetPersistentTaskData()
	{
		List<PersistentTaskData> persistentTasks = new List<PersistentTaskData>();
		for (int i = 0; i < playerTasks.taskDataList.Count; i++)
		{
			Task task = playerTasks.taskDataList[i];
			if (task != null)
			{
				persistentTasks.Add(new PersistentTaskData
				{
					id = task.taskID,
					stage = task.activeStage.stageID
				});
			}
		}
		return new PersistentTaskDataList
		{
			list = persistentTasks
		};
	}

	/// <summary>
	/// Skips ids that are already in playerTasks, so loading the same list twice adds no
	/// duplicates.
	/// </summary>
	public void RestoreFromPersistentTaskData(PersistentTaskDataList dataList)
	{
		foreach (PersistentTaskData item in dataList.list)
		{
			if (playerTasks.taskDataList.Find((Task x) => x.taskID == item.id) == null)
			{
				RestoreTask(item);
			}
		}
	}

	/// <summary>
	/// Rebuilds a task from its root definition: clone, then fresh stage clones, then the active
	/// stage cloned for the saved ID. Facts and missing key items for that stage are re-applied,
	/// the task is completed quietly if that stage completes the quest, and achievements are
	/// rechecked. No rewards, note or OnTaskUpdated event are produced. An id that is not in the
	/// definitions is logged and dropped.
	/// </summary>
	private void RestoreTask(PersistentTaskData item)
	{
		string id = item.id;
		int stage = item.stage;
		Task task = MonoSingleton<DelusionTextFiles>.Instance.ReturnTask(id);
		if (task != null)
		{
			Task task2 = task.CloneTask();
			playerTasks.taskDataList.Add(task2);
			task2.stages = task.CloneTaskStages();
			task2.activeStage = task.CloneActiveStage(stage);
			SetTaskFacts(task2.activeStage);
			CheckKeyItems(task2.activeStage);
			CheckStageCompletesTaskBugfix(task2);
			CheckIfTaskIsAchievement(task2);
		}
		else
		{
			Debug.LogError("Could not find task in root task data: " + item.id);
		}
	}

	/// <summary>
	/// Replaces each player task's stages with fresh clones from the definitions while keeping its
	/// current stage ID and isComplete flag. Facts, key items and the completion check are then
	/// re-run, as in RestoreTask, but achievements are not rechecked.
	/// </summary>
	public void RefreshTasksFromDataCore()
	{
		Debug.LogWarning("REFRESHING PLAYER TASK DATA FROM ROOT. Player Task Count = " + playerTasks.taskDataList.Count);
		for (int i = 0; i < playerTasks.taskDataList.Count; i++)
		{
			Debug.Log("[TASK DATA REFRESH]: " + playerTasks.taskDataList[i].taskID);
			int stageID = playerTasks.taskDataList[i].activeStage.stageID;
			Task task = MonoSingleton<DelusionTextFiles>.Instance.ReturnTask(playerTasks.taskDataList[i].taskID);
			if (task != null)
			{
				// The old list is emptied before the reference is replaced with the new clones.
				playerTasks.taskDataList[i].stages.Clear();
				playerTasks.taskDataList[i].stages = task.CloneTaskStages();
				playerTasks.taskDataList[i].activeStage = task.CloneActiveStage(stageID);
				SetTaskFacts(playerTasks.taskDataList[i].activeStage);
				CheckKeyItems(playerTasks.taskDataList[i].activeStage);
				CheckStageCompletesTaskBugfix(playerTasks.taskDataList[i]);
			}
			else
			{
				Debug.LogError("Could not find task in root task data: " + playerTasks.taskDataList[i].taskID);
			}
		}
	}

	/// <summary>
	/// Keeps isComplete consistent with the active stage. A task loaded or refreshed at a
	/// completing stage is marked complete without showing the "quest finished" note.
	/// </summary>
	private void CheckStageCompletesTaskBugfix(Task task)
	{
		if (task.activeStage == null)
		{
			Debug.LogError("Task '" + task.taskID + "' Active Stage is NULL");
		}
		else if (task.activeStage.completesQuest && !task.isComplete)
		{
			CompleteTask(task, task.activeStage.stageID, discreetly: true);
		}
	}

	/// <summary>
	/// Returns the player's own copy, not the definition, or null if the task has not been started.
	/// </summary>
	public Task GetPlayerTask(string newTaskID)
	{
		if (playerTasks != null)
		{
			for (int i = 0; i < playerTasks.taskDataList.Count; i++)
			{
				if (playerTasks.taskDataList[i].taskID == newTaskID)
				{
					return playerTasks.taskDataList[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search of the task's stage list by stageID. A null task or a missing stage is logged
	/// and gives null, which callers treat as "cannot trigger".
	/// </summary>
	public TaskStage GetStage(Task taskToSearch, int newStageID)
	{
		if (taskToSearch != null)
		{
			for (int i = 0; i < taskToSearch.stages.Count; i++)
			{
				if (taskToSearch.stages[i].stageID == newStageID)
				{
					return taskToSearch.stages[i];
				}
			}
		}
		Debug.LogError("TaskStage " + newStageID + " not found in " + (taskToSearch != null ? taskToSearch.taskID : "null"));
		return null;
	}

	/// <summary>
	/// Validates and applies a stage change. The checks run in order: the stage must exist in the
	/// definition; an unstarted task can only begin at a stage marked canStartTask; a completed
	/// task is rejected; a needsItem stage needs its itemRemoved in the inventory;
	/// ignoresStageHeirarchy bypasses the ordering rules; a non-empty requiresActiveStage list must
	/// contain the current stage ID; otherwise the new ID must be strictly higher. Example: with
	/// active stage 30, stage 20 or 30 is rejected and stage 40 advances.
	/// </summary>
	public bool TaskStageTrigger(string newTaskID, int newStageID, bool hasPopup = false)
	{
		MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[QUEST] Task Triggered. Attempting to set " + newTaskID + " to " + newStageID);
		usesQuestNoteScreen = hasPopup;
		Task task = MonoSingleton<DelusionTextFiles>.Instance.ReturnTask(newTaskID);
		// The stage is looked up in the root definition, not the player's copy. GetStage tolerates
		// a null task, so the combined null check below covers both lookups.
		TaskStage stage = GetStage(task, newStageID);
		if (stage == null || task == null)
		{
			return false;
		}
		Task playerTask = GetPlayerTask(newTaskID);
		if (playerTask == null)
		{
			if (stage.canStartTask)
			{
				return StartTask(task, newStageID);
			}
			Debug.LogWarning("TASK NOT TRIGGERED: " + newTaskID + " stage " + newStageID + " is not active & stage is not set to start Tasks.");
			return false;
		}
		if (playerTask.isComplete)
		{
			Debug.LogWarning("TASK NOT TRIGGERED: " + newTaskID + " stage " + newStageID + " bc the task is already complete");
			return false;
		}
		TaskStage activeStage = playerTask.activeStage;
		// The item check uses the single itemRemoved field through GetRequiredItem, even for
		// stages that list several items to remove.
		if (stage.needsItem && GetRequiredItem(stage) == null)
		{
			Debug.LogWarning("TASK NOT TRIGGERED: " + newTaskID + " stage " + newStageID + " couldn't progress bc Required Item not found!");
			return false;
		}
		if (stage.ignoresStageHeirarchy)
		{
			return UpdateTask(playerTask, newStageID);
		}
		if (stage.requiresActiveStage != null)
		{
			bool requiredStageActive = false;
			// An empty requiresActiveStage list imposes no requirement and falls through to the
			// ordering rule below.
			if (stage.requiresActiveStage.Count > 0)
			{
				if (activeStage == null)
				{
					Debug.LogWarning("TASK NOT TRIGGERED: " + newTaskID + " stage " + newStageID + " task requires a specific stage, but activeStage is null.");
					return false;
				}
				foreach (int requiredStageID in stage.requiresActiveStage)
				{
					if (requiredStageID == activeStage.stageID)
					{
						requiredStageActive = true;
					}
				}
				if (requiredStageActive)
				{
					return UpdateTask(playerTask, newStageID);
				}
				Debug.LogWarning("TASK NOT TRIGGERED: " + newTaskID + " stage " + newStageID + " task requires specific stage, but activeStage does not match (active stage ID# = " + activeStage.stageID + ")");
				return false;
			}
		}
		if (activeStage == null)
		{
			return UpdateTask(playerTask, newStageID);
		}
		if (newStageID > activeStage.stageID)
		{
			return UpdateTask(playerTask, newStageID);
		}
		Debug.LogWarning("TASK NOT TRIGGERED: " + newTaskID + " stage " + newStageID + " new stage is LOWER than active stage in heirarchy. (active stage ID# = " + activeStage.stageID + ")");
		return false;
	}

	/// <summary>
	/// Clones the definition and adds it to playerTasks before TaskUpdated runs, so handlers of
	/// OnTaskUpdated already see the new task. After the stage update, the task ID fact is written
	/// twice: first as true, then as the starting stage number. A "quest started" note is shown.
	/// Unlike UpdateTask, nothing is saved here.
	/// </summary>
	private bool StartTask(Task rootTask, int newStageID)
	{
		Task task = rootTask.CloneTask();
		// The stage is resolved from the clone's own stages, so the player's copy holds its own
		// stage object.
		task.activeStage = GetStage(task, newStageID);
		playerTasks.taskDataList.Add(task);
		TaskUpdated(task, task.activeStage);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact(rootTask.taskID, true);
		MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[NEW QUEST START] taskTitle: " + rootTask.taskID + " newStageID: " + newStageID);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact(rootTask.taskID, newStageID);
		string newText = MonoSingleton<DelusionTextFiles>.Instance.GetText("QUEST_STARTED") + " " + rootTask.taskTitle;
		MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(rootTask.taskSpriteID), newText, true);
		return true;
	}

	/// <summary>
	/// CompleteTask runs before TaskUpdated, so a final stage still grants its rewards. The
	/// stage-number fact that TaskUpdated writes comes after the false written by CompleteTask.
	/// Exactly one note is shown, either "finished" or "updated", and the game is saved unless
	/// debug mode is on.
	/// </summary>
	private bool UpdateTask(Task playerTask, int newStageID)
	{
		MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[QUEST ADVANCED] - Updating Task: " + playerTask.taskID + " to stage " + newStageID);
		playerTask.activeStage = GetStage(playerTask, newStageID);
		if (playerTask.activeStage.completesQuest)
		{
			CompleteTask(playerTask, newStageID);
		}
		else
		{
			string newText = MonoSingleton<DelusionTextFiles>.Instance.GetText("QUEST_UPDATED") + " " + playerTask.taskTitle;
			MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(playerTask.taskSpriteID), newText, true);
		}
		TaskUpdated(playerTask, playerTask.activeStage);
		if (!MonoSingleton<DelusionManager>.Instance.debugMode)
		{
			MonoSingleton<DelusionSave>.Instance.Save();
		}
		return true;
	}

	/// <summary>
	/// Applies the active stage's payload in this order: items given, glimmers, coin, the optional
	/// quest-note popup, item removal, then faction changes. Removal uses the itemsToRemove list
	/// only when it holds two or more entries. With one or zero entries it falls back to the single
	/// itemRemoved field, and only when that field is not empty.
	/// </summary>
	private void CalculateItemsAndRewards(Task playerTask)
	{
		if (playerTask.activeStage.itemsGiven != null && playerTask.activeStage.itemsGiven.Count > 0)
		{
			StoreItem(playerTask.activeStage);
		}
		if (playerTask.activeStage.glimmersGiven > 0)
		{
			MonoSingleton<DelusionStats>.Instance.IncreaseGlimmers(playerTask.activeStage.glimmersGiven, true, true);
		}
		if (playerTask.activeStage.coinGiven > 0)
		{
			MonoSingleton<DelusionStats>.Instance.ChangeCoin(playerTask.activeStage.coinGiven, true);
		}
		if (usesQuestNoteScreen)
		{
			MonoSingleton<DelusionBooks>.Instance.StartQuestNote(playerTask.taskTitle, playerTask.activeStage.stageDescription, false, null);
		}
		if (playerTask.activeStage.itemsToRemove != null)
		{
			Debug.Log("[QUEST] Task '" + playerTask.taskID + "' stage #" + playerTask.activeStage.stageID + "is attempting to remove " + playerTask.activeStage.itemsToRemove.Count + " item(s)...");
			if (playerTask.activeStage.itemsToRemove.Count > 1)
			{
				RemoveMultipleItems(playerTask.activeStage);
			}
			else if (!string.IsNullOrEmpty(playerTask.activeStage.itemRemoved))
			{
				RemoveItem(playerTask.activeStage);
			}
		}
		if (playerTask.activeStage.factionsToChange != null)
		{
			ChangeFactions(playerTask.activeStage);
		}
	}

	/// <summary>
	/// With discreetly set, the note is skipped but the same facts are written: the task ID fact
	/// becomes false and the ID plus completeString becomes true.
	/// </summary>
	private void CompleteTask(Task playerTask, int newStageID, bool discreetly = false)
	{
		if (!discreetly)
		{
			string newText = MonoSingleton<DelusionTextFiles>.Instance.GetText("QUEST_FINISHED") + " " + playerTask.taskTitle;
			MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(playerTask.taskSpriteID), newText, true);
		}
		playerTask.isComplete = true;
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact(playerTask.taskID, false);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact(playerTask.taskID + completeString, true);
	}

	/// <summary>
	/// Writes a false completion fact for every defined task ID whose GetFact lookup returns false.
	/// IDs for which it returns true are left untouched, so existing completions are kept.
	/// </summary>
	public void AddTaskCompleteFacts()
	{
		foreach (string taskID in MonoSingleton<DelusionTextFiles>.Instance.ReturnAllTaskIDs())
		{
			string completeFact = taskID + completeString;
			if (!MonoSingleton<DelusionSave>.Instance.Facts.GetFact(completeFact, out bool isData))
			{
				MonoSingleton<DelusionSave>.Instance.Facts.SetFact(completeFact, false);
			}
		}
	}

	/// <summary>
	/// Shared by StartTask and UpdateTask. The stage's facts are applied before rewards, so
	/// anything reacting to those facts sees them first; the listeners are notified last.
	/// </summary>
	private void TaskUpdated(Task playerTask, TaskStage stage)
	{
		SetTaskFacts(stage);
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact(playerTask.taskID, playerTask.activeStage.stageID);
		CalculateItemsAndRewards(playerTask);
		CheckIfTaskIsAchievement(playerTask);
		if (this.OnTaskUpdated != null)
		{
			this.OnTaskUpdated();
		}
	}

	/// <summary>
	/// Lets callers refresh region state and OnTaskUpdated listeners without changing any task.
	/// </summary>
	public void TriggerTaskUpdate_NoQuest()
	{
		MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[TRIGGER TASK - NO QUEST]");
		MonoSingleton<DelusionRegions>.Instance.TriggerRegionEvent();
		if (this.OnTaskUpdated != null)
		{
			this.OnTaskUpdated();
		}
	}

	/// <summary>
	/// True facts are written before false ones, so a fact listed in both ends up false.
	/// </summary>
	private void SetTaskFacts(TaskStage stage)
	{
		if (stage == null)
		{
			return;
		}
		if (stage.factsToSetTrue != null)
		{
			foreach (string fact in stage.factsToSetTrue)
			{
				MonoSingleton<DelusionSave>.Instance.Facts.SetFact(fact, true);
			}
		}
		if (stage.factsToSetFalse == null)
		{
			return;
		}
		foreach (string fact in stage.factsToSetFalse)
		{
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact(fact, false);
		}
	}

	/// <summary>
	/// Ensures the stage's key items are held. Each name is trimmed, and any item not found by the
	/// Poor-rarity inventory check is created as one Poor-rarity item and stored with a forced
	/// note. Items the player already has are not duplicated.
	/// </summary>
	private void CheckKeyItems(TaskStage stage)
	{
		if (stage == null)
		{
			return;
		}
		if (stage.keyItemsNeeded != null && stage.keyItemsNeeded.Count > 0)
		{
			foreach (string item in stage.keyItemsNeeded)
			{
				if (!MonoSingleton<DelusionInventory>.Instance.CheckItemInInventory(item.Trim(), ItemRarity.Poor, false))
				{
					ItemInstance itemToStore = MonoSingleton<DelusionInventory>.Instance.CreateItem(item.Trim(), ItemRarity.Poor, 1);
					MonoSingleton<DelusionInventory>.Instance.StoreItem(itemToStore, ItemPopupMode.ForceNote, 1, false);
				}
			}
		}
	}

	/// <summary>
	/// Matches the exact removedRarity only when removeItemHasRarity is set; otherwise any rarity
	/// of itemRemoved matches.
	/// </summary>
	private ItemInstance GetRequiredItem(TaskStage stage)
	{
		if (stage.removeItemHasRarity)
		{
			return MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(stage.itemRemoved, stage.removedRarity);
		}
		return MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(stage.itemRemoved);
	}

	/// <summary>
	/// Returns null for an empty list. Otherwise there is one entry per listed ID, and an entry is
	/// null when that item is not held. RemoveMultipleItems skips those null entries.
	/// </summary>
	private List<ItemInstance> GetMultipleReqdItems(TaskStage stage)
	{
		List<ItemInstance> requiredItems = new List<ItemInstance>();
		if (stage.itemsToRemove.Count < 1)
		{
			return null;
		}
		for (int i = 0; i < stage.itemsToRemove.Count; i++)
		{
			Debug.Log("[TRY REMOVE ITEM] - " + stage.itemsToRemove[i].ToString());
			if (stage.removeItemHasRarity)
			{
				requiredItems.Add(MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(stage.itemsToRemove[i], stage.removedRarity));
			}
			else
			{
				requiredItems.Add(MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(stage.itemsToRemove[i]));
			}
		}
		return requiredItems;
	}

	/// <summary>
	/// Removes one unit, except for a stackable KEY item, where the whole stack goes. Example: a
	/// stackable key item held ×3 is removed ×3, while a non-key item held ×3 drops to ×2.
	/// </summary>
	private void RemoveItem(TaskStage stage)
	{
		if (isRemoving || stage.itemRemoved == null)
		{
			return;
		}
		isRemoving = true;
		ItemInstance requiredItem = GetRequiredItem(stage);
		if (requiredItem != null)
		{
			int amountToRemove = 1;
			if (requiredItem.item.itemCategory == ItemCategory.KEY && requiredItem.item.isStackable)
			{
				amountToRemove = requiredItem.amount;
			}
			MonoSingleton<DelusionInventory>.Instance.RemoveItem(requiredItem, amountToRemove, true);
			MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[QUEST] An item has been removed successfully:" + requiredItem.ReturnItemName());
		}
		else
		{
			Debug.LogWarning("[QUEST] Error: Task system FAILED to remove item bc itemToRemove == null. Maybe the ItemID is mispelled in the task .csv? Or maybe DelusionTasks.GetRequiredItem failed bc of another error");
		}
		isRemoving = false;
	}

	/// <summary>
	/// Each listed item is removed on its own by the same amount rule as RemoveItem. Missing items
	/// are skipped, so the others are still removed.
	/// </summary>
	private void RemoveMultipleItems(TaskStage stage)
	{
		if (isRemoving)
		{
			Debug.LogError("[QUEST] Error: Task system's attempt to remove items FAILED: DelusionTasks.isRemoving is already true, meaning that another remove item even it happening rn -- or never terminated");
			return;
		}
		if (stage.itemsToRemove == null)
		{
			Debug.LogError("[QUEST] Error: Task system's attempt to remove items FAILED bc itemsToRemove is null");
			return;
		}
		isRemoving = true;
		List<ItemInstance> multipleReqdItems = GetMultipleReqdItems(stage);
		if (multipleReqdItems != null)
		{
			if (multipleReqdItems.Count > 0)
			{
				foreach (ItemInstance item in multipleReqdItems)
				{
					if (item != null)
					{
						int amountToRemove = 1;
						if (item.item.itemCategory == ItemCategory.KEY && item.item.isStackable)
						{
							amountToRemove = item.amount;
						}
						MonoSingleton<DelusionInventory>.Instance.RemoveItem(item, amountToRemove, true);
						MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[QUEST] An item has been removed successfully:" + item.ReturnItemName());
					}
				}
			}
			else
			{
				Debug.LogError("[QUEST] Error: Task system FAILED to remove item bc itemsToRemove.Count = 0. Maybe DelusionTasks.GetMultipleReqdItems failed bc of another error?");
			}
		}
		else
		{
			Debug.LogError("[QUEST] Error: Task system FAILED to remove item bc itemsToRemove = null. Maybe DelusionTasks.GetMultipleReqdItems failed bc of another error?");
		}
		isRemoving = false;
	}

	/// <summary>
	/// Gives one item per listed ID at the stage's itemRarity, each shown with a forced note. The
	/// "deedAirship" ID also flags the airship system to warp.
	/// </summary>
	private void StoreItem(TaskStage stage)
	{
		if (isAdding || stage.itemsGiven.Count <= 0)
		{
			return;
		}
		isAdding = true;
		foreach (string item in stage.itemsGiven)
		{
			ItemInstance itemToStore = MonoSingleton<DelusionInventory>.Instance.CreateItem(item, stage.itemRarity, 1);
			MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[QUEST] Player has been given a reward: " + itemToStore.ReturnItemName());
			MonoSingleton<DelusionInventory>.Instance.StoreItem(itemToStore, ItemPopupMode.ForceNote, 0, true);
			if (item == "deedAirship")
			{
				Debug.Log("airship detected");
				MonoSingleton<AirshipUpgradeSystem>.instance.needsToWarpAirship = true;
			}
		}
		isAdding = false;
	}

	/// <summary>
	/// Each key is parsed as a Factions name, and its value is passed as the allegiance change.
	/// Names that fail to parse are logged and skipped without stopping the rest.
	/// </summary>
	private void ChangeFactions(TaskStage stage)
	{
		if (stage.factionsToChange == null)
		{
			return;
		}
		if (stage.factionsToChange.Count < 1)
		{
			return;
		}
		foreach (KeyValuePair<string, int> item in stage.factionsToChange)
		{
			Factions result = Factions.None;
			if (Enum.TryParse<Factions>(item.Key, out result))
			{
				MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(result, item.Value);
			}
			else
			{
				Debug.LogError("Task Faction Change: Could not parse faction string " + item.Key);
			}
		}
	}

	/// <summary>
	/// Evaluates a condition against the player's copy of a task. The order is: not started gives
	/// activeIfTaskNotStarted; completed with alwaysOffIfCompleted gives false; alwaysOnIfActive
	/// gives true; a stage listed in stagesWhenInactive gives false and overrides stagesWhenActive;
	/// then the thresholds, where 0 disables each. Example: with activeBeforeStage 50 and stage 30
	/// the result is true; with activeOnAndAfterStage 50 and stage 50 it is also true. Anything
	/// else falls back to activeByDefault.
	/// </summary>
	public bool CheckTask(TaskConditions taskCnd)
	{
		if (string.IsNullOrEmpty(taskCnd.taskToCheck))
		{
			// A missing task name is only logged. The lookup still runs and finds no task.
			Debug.LogError(base.gameObject.name + "is checking a task, but has no task entered");
		}
		Task playerTask = GetPlayerTask(taskCnd.taskToCheck);
		if (playerTask == null)
		{
			if (taskCnd.activeIfTaskNotStarted)
			{
				return true;
			}
			return false;
		}
		if (taskCnd.alwaysOffIfCompleted && playerTask.isComplete)
		{
			return false;
		}
		if (taskCnd.alwaysOnIfActive)
		{
			return true;
		}
		bool activeStageListed = false;
		bool inactiveStageListed = false;
		if (playerTask.activeStage != null)
		{
			activeStageListed = CheckActiveStage(taskCnd.stagesWhenActive, playerTask);
			inactiveStageListed = CheckActiveStage(taskCnd.stagesWhenInactive, playerTask);
		}
		if (activeStageListed && !inactiveStageListed)
		{
			return true;
		}
		if (inactiveStageListed)
		{
			return false;
		}
		if (taskCnd.activeBeforeStage > 0 && playerTask.activeStage.stageID < taskCnd.activeBeforeStage)
		{
			return true;
		}
		if (taskCnd.activeOnAndAfterStage > 0 && playerTask.activeStage.stageID >= taskCnd.activeOnAndAfterStage)
		{
			return true;
		}
		return taskCnd.activeByDefault;
	}

	/// <summary>
	/// True when any listed ID equals the task's active stage ID. An empty array gives false.
	/// </summary>
	public bool CheckActiveStage(int[] intArray, Task taskToCheck)
	{
		foreach (int stageID in intArray)
		{
			if (stageID == taskToCheck.activeStage.stageID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Maps a task ID and its active stage to achievement triggers. Cases written with == fire only
	/// at that exact stage. Cases written with &gt;= fire at that stage and at any later one each
	/// time this runs, so a threshold is still met after a restore. The _OnceOnly calls pair two
	/// alternative outcomes under one shared key.
	/// </summary>
	private void CheckIfTaskIsAchievement(Task playerTask)
	{
		int stageID = playerTask.activeStage.stageID;
		DelusionManager manager = MonoSingleton<DelusionManager>.Instance;
		switch (playerTask.taskID)
		{
		case "mainQuest":
			if (stageID == 40)
			{
				manager.TriggerSteamAchievement("01_MQ_BL");
			}
			if (stageID == 110)
			{
				manager.TriggerSteamAchievement("07_MQ_CRADLE");
			}
			if (stageID == 140)
			{
				manager.TriggerSteamAchievement("09_MQ_FINAL");
			}
			break;
		case "charMentor":
			if (stageID == 20)
			{
				manager.TriggerSteamAchievement("02_MQ_BASALT");
			}
			break;
		case "underlands":
			if (stageID >= 10)
			{
				manager.TriggerSteamAchievement("06_MQ_UNDERLANDS");
			}
			break;
		case "charEmberian":
			if (stageID >= 110)
			{
				manager.TriggerSteamAchievement("03_MQ_EMBERIAN");
			}
			break;
		case "charEndless":
			if (stageID >= 90)
			{
				manager.TriggerSteamAchievement("04_MQ_DUCHESS");
			}
			break;
		case "cwkFrost":
			if (stageID >= 110)
			{
				manager.TriggerSteamAchievement("05_MQ_FROST");
			}
			break;
		case "charCaer":
			if (stageID >= 70)
			{
				manager.TriggerSteamAchievement("21_SQ_CAER");
			}
			break;
		case "ignaviusTea":
			if (stageID >= 20)
			{
				manager.TriggerSteamAchievement("30_SQ_TEA");
			}
			break;
		case "paeguthCargo":
			if (stageID >= 50)
			{
				manager.TriggerSteamAchievement("60_SQ_ARTEFACT");
			}
			break;
		case "castle":
			if (stageID >= 50)
			{
				manager.TriggerSteamAchievement("61_SQ_CASTLE");
			}
			break;
		case "flesh":
			if (stageID == 80 || stageID == 100)
			{
				manager.TriggerSteamAchievement("62_SQ_FLESH");
			}
			break;
		case "wyrm":
			if (stageID >= 30)
			{
				manager.TriggerSteamAchievement("63_SQ_WYRM");
			}
			break;
		case "academyEntry":
			if (stageID >= 50)
			{
				manager.TriggerSteamAchievement("64_SQ_ERUDITE");
			}
			break;
		case "academyGod":
			if (stageID >= 50)
			{
				manager.TriggerSteamAchievement("65_SQ_ACADEMY_GOD");
			}
			break;
		case "academyPortals":
			if (stageID >= 30)
			{
				manager.TriggerSteamAchievement("66_SQ_PORTALS");
			}
			break;
		case "cwkSkiff":
			if (stageID >= 50)
			{
				manager.TriggerSteamAchievement("67_SQ_SKIFF");
			}
			break;
		case "cwkMissing":
			if (stageID >= 150)
			{
				manager.TriggerSteamAchievement("68_SQ_MISSING");
			}
			break;
		case "pwyllMercs":
			if (stageID == 60 || stageID == 80)
			{
				manager.TriggerSteamAchievement("59_SQ_ROTTEN");
			}
			break;
		case "godWarIsle":
			if (stageID >= 30)
			{
				manager.TriggerSteamAchievement("70_SQ_DRANGORG");
			}
			break;
		case "cradle":
			if (stageID == 80)
			{
				manager.TriggerSteamAchievement_OnceOnly("11_MQ_VELA_PASSIVE", "VelaEnd_Achievement");
			}
			else if (stageID == 82)
			{
				manager.TriggerSteamAchievement_OnceOnly("10_MQ_VELA_KILL", "VelaEnd_Achievement");
			}
			break;
		case "godHunt":
			if (stageID == 70)
			{
				manager.TriggerSteamAchievement_OnceOnly("14_SQ_HALLOW_UNION", "Hallow_AreaQ_Achievement");
				Debug.Log("[ACHIEVEMENT]: 14_SQ_HALLOW_UNION");
			}
			else if (stageID == 85)
			{
				manager.TriggerSteamAchievement_OnceOnly("15_SQ_HALLOW_PAEG", "Hallow_AreaQ_Achievement");
				Debug.Log("[ACHIEVEMENT]: 15_SQ_HALLOW_PAEG");
			}
			break;
		case "endless":
			if (stageID == 110)
			{
				manager.TriggerSteamAchievement_OnceOnly("16_SQ_ENDL_QUEEN", "Endless_AreaQ_Achievement");
			}
			else if (stageID == 130)
			{
				manager.TriggerSteamAchievement_OnceOnly("17_SQ_ENDL_ENTOMB", "Endless_AreaQ_Achievement");
			}
			break;
		case "cwkMadness":
			if (stageID == 210)
			{
				manager.TriggerSteamAchievement_OnceOnly("18_SQ_CWK_APHRA", "CWK_AreaQ_Achievement");
			}
			else if (stageID == 215 || stageID == 220)
			{
				manager.TriggerSteamAchievement_OnceOnly("19_SQ_CWK_BETRAY", "CWK_AreaQ_Achievement");
			}
			break;
		case "pwyllShroom":
			if (stageID == 90)
			{
				manager.TriggerSteamAchievement_OnceOnly("20_SQ_PWYLL_SACR", "Pwyll_AreaQ_Achievement");
			}
			else if (stageID == 110)
			{
				manager.TriggerSteamAchievement_OnceOnly("21_SQ_PWYLL_SAVE", "Pwyll_AreaQ_Achievement");
			}
			break;
		case "highConfessor":
			if (stageID == 35)
			{
				manager.TriggerSteamAchievement_OnceOnly("22_SQ_GODLET_KILLED", "HighC_QuestAchievement");
			}
			else if (stageID == 50)
			{
				manager.TriggerSteamAchievement_OnceOnly("23_SQ_GODLET_SPARED", "HighC_QuestAchievement");
			}
			break;
		}
	}

	/// <summary>
	/// Serializable shapes used to save and load task progress as id and stage-number pairs.
	/// </summary>
	[Serializable]
	public class PersistentTaskDataList
	{
		public List<PersistentTaskData> list;
	}

	[Serializable]
	public struct PersistentTaskData
	{
		public string id;

		public int stage;
	}
}

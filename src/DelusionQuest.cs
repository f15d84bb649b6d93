/*
 * Turns database entries into live Quest objects and tracks them in ActiveQuests. ActivateQuest
 * looks a quest up by ID, builds a Quest, hooks its completion and update events, raises
 * OnQuestStarted and appends it. ActivateQuestByTitle does the same by title but raises no start
 * event. When a quest's NotifyCompleted fires, OnQuestCompleted raises OnQuestFinished, unhooks
 * the quest, saves an ID_COMPLETED fact and drops it from the list. Init routes this class's own
 * start and finish events to the Notify methods, which show notes.
 */
using System.Collections.Generic;
using UnityEngine;

// Main quest manager - retrieving and looking for quests for other scripts //
// essentially make notifications for other interactable classes
public class DelusionQuest : MonoSingleton<DelusionQuest> {
	public QuestSystemDB QuestDatabase;
	public List<Quest> ActiveQuests = new List<Quest>();

	/// <summary>
	/// Fact events that SubQuest instances subscribe to in order to complete on fact conditions.
	/// </summary>
	internal FactUpdatedEvent FactUpdated = new FactUpdatedEvent();
	internal FactUpdatedEvent FactItemAdded = new FactUpdatedEvent();
	internal FactUpdatedEvent FactItemRemoved = new FactUpdatedEvent();
	internal FactIntStateEvent FactIntState = new FactIntStateEvent();
	internal FactBoolStateEvent FactBoolState = new FactBoolStateEvent();

	public event QuestEvent OnQuestStarted;
	public event QuestEvent OnQuestFinished;

	/// <summary>
	/// Must run before ActivateQuest for the QUEST_STARTED note to appear.
	/// </summary>
	public override void Init() {
		base.Init();
		OnQuestStarted += this.NotifyQuestStarted;
		OnQuestFinished += this.NotifyQuestFinished;
	}

	public void ActivateQuest(string ID)
	{
		// Unity's object comparison to false catches both an unassigned and a destroyed database
		// asset.
		if (QuestDatabase == false) {
			Debug.LogError("Quest Database is not attached!");
			return;
		}
		
		QuestData questData = QuestDatabase.GetQuestData(ID);

		if (questData == null) {
			Debug.LogError("Cannot find quest with ID: "+ID);
			return;
		}

		bool _check;
		// A completed quest only logs a warning and is still activated; activating an ID twice
		// gives two entries in ActiveQuests.
		if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(ID + "_COMPLETED", out _check)) {
			if (_check) {
				Debug.LogWarning("Quest with ID: " + ID + " already completed!");
			}
		}  
		
		Debug.Log("Activating quest with ID: "+ID);
		Quest newQuest = new Quest(questData);
		newQuest.Active = true;
		newQuest.NotifyCompleted += this.OnQuestCompleted;
		newQuest.OnQuestUpdated += this.NotifyQuestUpdated;

		// After Init this handler list always holds NotifyQuestStarted.
		if(OnQuestStarted != null)
			OnQuestStarted(newQuest.GetData().ID);
		

		ActiveQuests.Add(newQuest);
	}
	
	public void ActivateQuestByTitle(string QuestTitle)
	{
		if (QuestDatabase == false) {
			Debug.LogError("Quest Database is not attached!");
			return;
		}
		
		QuestData questData = QuestDatabase.GetQuestDataByTitle(QuestTitle);

		if (questData == null) {
			Debug.LogError("Cannot find quest with Title: "+QuestTitle);
			return;
		}

		bool _check;
		// Completion is tracked by ID even when the quest is found by title, so both paths share
		// the same fact.
		var questID = questData.ID;
		if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(questID + "_COMPLETED", out _check)) {
			if (_check) {
				Debug.LogWarning("Quest with ID: " + questID + " already completed!");
			}
		}  
		
		Debug.Log("Activating quest with ID: "+questID);
		Quest newQuest = new Quest(questData);
		newQuest.Active = true;
		newQuest.NotifyCompleted += this.OnQuestCompleted;
		newQuest.OnQuestUpdated += this.NotifyQuestUpdated;
		

		// No OnQuestStarted here, so quests activated by title show no QUEST_STARTED note.
		ActiveQuests.Add(newQuest);
	}

	private void OnQuestCompleted() // Check for quest completion and remove quest from list
	{
		Quest completedQuest = null;

		// Scans in activation order, so the earliest-added completed quest is the one finished.
		for (int x = 0; x < ActiveQuests.Count; x++) {
			if (ActiveQuests[x].Active && ActiveQuests[x].Completed) {
				completedQuest = ActiveQuests[x];
				break; // only ONE quest gets completed at a time
			}
		}

		if (completedQuest != null) {
			if(OnQuestFinished != null)
				OnQuestFinished(completedQuest.GetData().ID);

			// QuestBase raises NotifyCompleted before OnQuestUpdated, so unhooking here means a
			// finishing quest shows QUEST_FINISHED but not QUEST_UPDATED.
			completedQuest.OnQuestUpdated -= this.NotifyQuestUpdated;
			completedQuest.NotifyCompleted -= this.OnQuestCompleted;
			// e.g. ID "Q1" stores fact "Q1_COMPLETED" = true, which ActivateQuest checks on later
			// activations.
			MonoSingleton<DelusionSave>.Instance.Facts.SetFact(completedQuest.GetData().ID + "_COMPLETED", true);
			ActiveQuests.Remove(completedQuest);
		}
	}
	
	/// <summary>
	/// Returns the most recently added quest's info, or an empty QuestInfo when none are active.
	/// </summary>
	public QuestInfo GetLatestQuestInfo() 
	{
		if (ActiveQuests.Count == 0)
			return new QuestInfo();
		return ActiveQuests[ActiveQuests.Count - 1].GetCurrentInfo();
	}
	
	public List<QuestInfo> GetAllQuestInfos() 
	{
		List<QuestInfo> allInfos = new List<QuestInfo>();
		for (int i = 0; i < ActiveQuests.Count; i++)
			allInfos.Add(ActiveQuests[i].GetCurrentInfo());
		return allInfos;
	}

	public void NotifyQuestStarted(string ID)
	{
		// IDs are looked up again in the database, and unknown IDs produce no note.
		var quest_data = QuestDatabase.GetQuestData(ID);
		if (quest_data == null)
			return;
		MonoSingleton<DelusionNote>.Instance.StartSimpleNoteDblString(quest_data.SpriteRefStr, "QUEST_STARTED", quest_data.Title, true);
	}

	public void NotifyQuestUpdated(string ID)
	{
		var quest_data = QuestDatabase.GetQuestData(ID);
		if (quest_data == null)
			return;
		MonoSingleton<DelusionNote>.Instance.StartSimpleNoteDblString(quest_data.SpriteRefStr, "QUEST_UPDATED", quest_data.Title, true);
	}

	public void NotifyQuestFinished(string ID)
	{
		var quest_data = QuestDatabase.GetQuestData(ID);
		if (quest_data == null)
			return;
		MonoSingleton<DelusionNote>.Instance.StartSimpleNoteDblString(quest_data.SpriteRefStr, "QUEST_FINISHED", quest_data.Title, true);
	}
}

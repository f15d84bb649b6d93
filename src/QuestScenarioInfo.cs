/*
 * Value-type scenario record holding completion, a description and a list of sub-quests.
 */
using System.Collections.Generic;

public struct QuestScenarioInfo
{
	public bool Completed;

	public string Description;

	public List<SubQuestInfo> subQuests;
}

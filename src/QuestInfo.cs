/*
 * Value-type summary of a quest, holding its main scenario and a list of branching scenarios.
 */
using System.Collections.Generic;

public struct QuestInfo
{
	public bool Completed;

	public string Title;

	public string Description;

	public string SpriteRefStr;

	public QuestScenarioInfo MainScenario;

	/// <summary>
	/// Null in a default-constructed struct; assign a list before adding to it.
	/// </summary>
	public List<QuestScenarioInfo> BranchingScenarios;
}

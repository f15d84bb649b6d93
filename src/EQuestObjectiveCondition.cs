/// <summary>
/// Objective conditions: three comparisons followed by Add and Remove, with values 0 through 4.
/// </summary>
public enum EQuestObjectiveCondition
{
	Equal,
	More,
	Less,
	Add,
	Remove
}

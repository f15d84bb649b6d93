/// <summary>
/// Delegate type for a quest callback that takes no arguments and returns nothing.
/// </summary>
public delegate void QuestAction();

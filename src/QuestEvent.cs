/// <summary>
/// Delegate type that takes a quest ID string and returns nothing.
/// </summary>
public delegate void QuestEvent(string questID);

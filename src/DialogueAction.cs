/// <summary>
/// Delegate type for a dialogue callback that takes no arguments and returns nothing.
/// </summary>
public delegate void DialogueAction();

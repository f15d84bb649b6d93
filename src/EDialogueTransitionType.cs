/// <summary>
/// Three dialogue transition kinds; Input is value 0 and so the default.
/// </summary>
public enum EDialogueTransitionType
{
	Input,
	Time,
	Branch
}

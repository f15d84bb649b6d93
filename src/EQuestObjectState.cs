/// <summary>
/// Two object state changes; Activate is value 0 and so the default.
/// </summary>
public enum EQuestObjectState
{
	Activate,
	Deactivate
}

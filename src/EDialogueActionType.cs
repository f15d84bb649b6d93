/// <summary>
/// Dialogue action kinds; None is value 0 and so the default.
/// </summary>
public enum EDialogueActionType
{
	None,
	SetFact,
	CallOnPlayer,
	CallOnSpeaker,
	EndDialogue,
	RefreshHiddenChoices
}

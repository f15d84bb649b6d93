/// <summary>
/// Four quest kinds; Kill is value 0 and so the default.
/// </summary>
public enum EQuestType
{
	Kill,
	Approach,
	Use,
	Talk
}

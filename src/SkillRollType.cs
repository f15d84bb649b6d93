/// <summary>
/// Three skill roll kinds; lockpick is value 0 and so the default.
/// </summary>
public enum SkillRollType
{
	lockpick,
	lore,
	charm
}

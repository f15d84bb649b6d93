/// <summary>
/// Two difficulty modes; NormalMode is value 0 and so the default.
/// </summary>
public enum DifficultyMode
{
	NormalMode,
	HardMode
}

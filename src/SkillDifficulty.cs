/// <summary>
/// Skill difficulties; veryEasy comes last at 4, so the numbers do not follow difficulty.
/// </summary>
public enum SkillDifficulty
{
	easy,
	medium,
	hard,
	brutal,
	veryEasy
}

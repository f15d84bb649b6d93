/// <summary>
/// Skiff states in declared order, from Disabled (0) to Exit (5).
/// </summary>
public enum SkiffState
{
	Disabled,
	Enter,
	Wait,
	Travel,
	Deboard,
	Exit
}

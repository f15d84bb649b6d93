/// <summary>
/// Five sub blend modes; Add is value 0 and so the default.
/// </summary>
public enum MommySubBlendMode
{
	Add,
	AddIgnoreOverride,
	OverrideSync,
	OverrideFromStart,
	Silence
}

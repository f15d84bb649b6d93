/// <summary>
/// Selects position, rotation or scale; Position is 0 and so the default.
/// </summary>
public enum TransformType
{
	Position,
	Rotation,
	Scale
}

/// <summary>
/// Four item animation kinds; item is value 0 and so the default.
/// </summary>
public enum ItemAnimationType
{
	item,
	spell,
	weapon,
	equipmentOut
}

/// <summary>
/// Interaction icon kinds; None is 0 and so the default.
/// </summary>
public enum UseIconDisplayMode
{
	None,
	Use,
	Bed,
	Lock,
	Lore,
	Talk,
	Door,
	Teleport,
	Dock
}

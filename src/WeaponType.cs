/// <summary>
/// Four weapon kinds; Sword is value 0 and so the default.
/// </summary>
public enum WeaponType
{
	Sword,
	Dagger,
	Greatsword,
	Bow
}

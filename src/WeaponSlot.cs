/// <summary>
/// Two weapon slots whose numbers, 0 and 1, match their suffixes.
/// </summary>
public enum WeaponSlot
{
	slot0,
	slot1
}

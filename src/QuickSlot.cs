/// <summary>
/// Four quick slots, slot0 to slot3, whose numbers match their suffixes.
/// </summary>
public enum QuickSlot
{
	slot0,
	slot1,
	slot2,
	slot3
}

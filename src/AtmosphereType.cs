/// <summary>
/// Eleven ambient atmosphere kinds, whose implicit values run from 0 (Wind) to 10 in declared
/// order.
/// </summary>
public enum AtmosphereType
{
	Wind,
	Indoor,
	IndoorCastle,
	IndoorBusy,
	IndoorMechanical,
	Cave,
	MagicDark,
	MagicLight,
	Sewer,
	CreatureIslandExt,
	CreatureIslandInt
}

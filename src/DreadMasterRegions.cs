/*
 * Serializable top-level region list with None as value 0; each member's implicit value follows
 * its position, so inserting a member renumbers every member after it.
 */
using System;

[Serializable]
public enum DreadMasterRegions
{
	None,
	Hallowshire,
	Endless,
	Clockwork,
	Starting,
	Underlands,
	VelaShip,
	MushroomIsle,
	ObservatoryIsle,
	DemoIsle,
	WikkanIsle,
	MinesHallow,
	MinesEndless,
	MinesClockwork,
	PlayerHouse,
	DungeonEmberian,
	DungeonEndless,
	DungeonClockwork,
	DesertIsland,
	GodWarIsland,
	CreatureIsland,
	Cradle,
	TinyIslands,
	CombatTestQuestionMark,
	CombatTestFortress
}

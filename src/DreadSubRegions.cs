/*
 * Serializable sub-region list with None as value 0; values follow declared order, so inserting a
 * member renumbers every member after it.
 */
using System;

[Serializable]
public enum DreadSubRegions
{
	None,
	HallowTown,
	EndlessTown,
	ClockworkTown,
	HallowCastle,
	PaeguthRuins,
	BigOlSphere,
	Pwyll_Tutorial,
	Pwyll_BlindingLight,
	Pwyll_Town,
	endgame_GodWarMech,
	endgame_CrashedEmberianShip,
	/// <summary>
	/// These two share names with members of DreadMasterRegions but not numbers:
	/// CombatTestQuestionMark is 12 here and 23 there, so casting one enum to the other by value
	/// does not pair same-named members.
	/// </summary>
	CombatTestQuestionMark,
	CombatTestFortress,
	EmberianHideout,
	DuchessIsland,
	UnderlandsCity,
	ClockworkRuins,
	ClockworkCorrupt,
	EndlessExIsle,
	UnderlandsCradle,
	Creature_Town,
	Creature_Intestines
}

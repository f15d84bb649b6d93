/*
 * Serializable faction list with None (0) then Player (1), so an unset field reads as None.
 */
using System;

[Serializable]
public enum Factions
{
	None,
	Player,
	Union,
	Outlaw,
	Wikkan,
	DarkStar,
	EndlessRoyal,
	EndlessCadaver,
	ClockworkLoyal,
	ClockworkRebel,
	Emberian,
	DeathGod,
	Goblin,
	Undead,
	Machine,
	Vierme,
	Crystal,
	RottenOnions,
	CreatureSettler,
	Denizen
}

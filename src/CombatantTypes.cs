/*
 * Serializable combatant kinds; Human is value 0 and so the default.
 */
using System;

[Serializable]
public enum CombatantTypes
{
	Human,
	Beast,
	Undead,
	Machine
}

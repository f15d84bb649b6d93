/*
 * Serializable times of day in declared order: Dawn (0), Noon, Dusk and Night.
 */
using System;

[Serializable]
public enum TypeOfDay
{
	Dawn,
	Noon,
	Dusk,
	Night
}

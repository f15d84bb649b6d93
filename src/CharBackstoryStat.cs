/*
 * Serializable backstory stat choice; None is value 0, so an unset field reads as None.
 */
using System;

[Serializable]
public enum CharBackstoryStat
{
	None,
	Might,
	Guile,
	Wisdom,
	Persona
}

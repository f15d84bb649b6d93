/*
 * Serializable three-way craft check result; NotPossible is value 0 and so the default.
 */
using System;

[Serializable]
public enum CraftPossible
{
	NotPossible,
	NotEnoughMats,
	Possible
}

/*
 * Serializable save slots; None is 0, so Save1 to Save3 equal their numbers.
 */
using System;

[Serializable]
public enum SaveSlot
{
	None,
	Save1,
	Save2,
	Save3
}

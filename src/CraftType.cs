/*
 * Serializable crafting modes; None is value 0, so an unset field reads as None.
 */
using System;

[Serializable]
public enum CraftType
{
	None,
	Craft,
	Weave,
	CraftArmour
}

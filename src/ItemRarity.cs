/*
 * Serializable rarity tiers in declared order, from Poor (0) to Emberian (6).
 */
using System;

[Serializable]
public enum ItemRarity
{
	Poor,
	Common,
	Fine,
	Shroomweave,
	Clockwork,
	Void,
	Emberian
}

/*
 * Serializable sell categories: None (0) first, then nine goods categories.
 */
using System;

[Serializable]
public enum SellCategory
{
	None,
	Combat,
	Clothing,
	Alchemy,
	Potions,
	Drink,
	Loot,
	Accessory,
	Ring,
	Crafting
}

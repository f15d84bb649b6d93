/*
 * Serializable skill list: None (0) first, then fifteen kinds ending with Attributes, Skills and
 * Stats.
 */
using System;

[Serializable]
public enum SkillType
{
	None,
	Health,
	Agility,
	Regen,
	Casting,
	Damage,
	Lockpick,
	Charm,
	Lore,
	Defence,
	Barter,
	Mana,
	Stamina,
	Attributes,
	Skills,
	Stats
}

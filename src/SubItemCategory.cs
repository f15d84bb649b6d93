/*
 * Serializable item subcategories; Hull, Sails and Cabin come after the wearable and usable kinds.
 */
using System;

[Serializable]
public enum SubItemCategory
{
	None,
	Weapon,
	Head,
	Body,
	Useable,
	Spell,
	Accessory,
	Ring,
	Hull,
	Sails,
	Cabin
}

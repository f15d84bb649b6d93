/*
 * Serializable top-level item categories, from EQUIPMENT (0) to AIRSHIP (5).
 */
using System;

[Serializable]
public enum ItemCategory
{
	EQUIPMENT,
	ACCESSORY,
	USEABLE,
	SPELL,
	KEY,
	AIRSHIP
}

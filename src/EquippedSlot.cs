/// <summary>
/// Equipment slots with None first; Useable5–6 and Spell5–6 come after Ring2, so the slots of a
/// group do not have consecutive numbers.
/// </summary>
public enum EquippedSlot
{
	None,
	Weapon1,
	Weapon2,
	Head,
	Body,
	Useable1,
	Useable2,
	Useable3,
	Useable4,
	Spell1,
	Spell2,
	Spell3,
	Spell4,
	Accessory1,
	Accessory2,
	Ring1,
	Ring2,
	Useable5,
	Useable6,
	Spell5,
	Spell6
}

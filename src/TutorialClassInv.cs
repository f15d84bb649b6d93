/*
 * A usable object that switches the player to a preset class. It clears buffs, replaces the whole
 * inventory with this object's item list, re-equips, and builds a backstory from classStat.
 */
using UnityEngine;

public class TutorialClassInv : UsableBase
{
	public ItemInstance[] classInventory;

	public CharBackstoryStat classStat;

	public override void PlayerUse()
	{
		base.PlayerUse();
		ActivateObject();
		AddInventory(classInventory);
	}

	void AddInventory(ItemInstance[] inventoryToAdd)
	{
		DelusionPlayerWeapons.Instance.InstantHolster();

		DelusionStats.Instance.characterStats.simpleBuffs.Clear();
		// The old list is emptied, not merged; the database refresh runs before the inventory
		// refresh and the re-equip.
		DelusionInventory.Instance.inventoryData.inventoryDataList.Clear();
		DelusionInventory.Instance.inventoryData.inventoryDataList.AddRange(inventoryToAdd);
		DelusionInventory.Instance.RefreshAllItemsFromDatabase();
		DelusionInventory.Instance.RefreshInventory();
		
		DelusionEquipment.Instance.ReEquipAllItems();
		
		SetBackstory();
	}
	
	void SetBackstory()
	{
		// All three backstory choices take the same stat; a classStat outside these four sets no
		// backstory.
		switch (classStat)
		{
			case CharBackstoryStat.Might:
				DelusionBooks.Instance.QuickCreateCharacter(CharBackstoryStat.Might, CharBackstoryStat.Might,
					CharBackstoryStat.Might);
				return;
			case CharBackstoryStat.Guile:
				DelusionBooks.Instance.QuickCreateCharacter(CharBackstoryStat.Guile, CharBackstoryStat.Guile,
					CharBackstoryStat.Guile);
				return;
			case CharBackstoryStat.Wisdom:
				DelusionBooks.Instance.QuickCreateCharacter(CharBackstoryStat.Wisdom, CharBackstoryStat.Wisdom,
					CharBackstoryStat.Wisdom);
				return;
			case CharBackstoryStat.Persona:
				DelusionBooks.Instance.QuickCreateCharacter(CharBackstoryStat.Persona, CharBackstoryStat.Persona,
					CharBackstoryStat.Persona);
				return;
		}
	}
	
	
	
	public override void ActivateObject()
	{
		base.ActivateObject();
	}
}

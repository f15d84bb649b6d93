/*
 * An inventory UI slot bound to one equipment position. Using the slot opens the inventory's
 * equipment selection, filtered to the root tab and sub-category that fit that position. The
 * alternate action unequips the position. The background image is shown only while the slot holds
 * no item.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotEquipment : SlotBase
{
	public EquippedSlot equipSlot;
	private DelusionInventory.ActiveInventoryCategory rootCategory;

	private SubItemCategory subCategory;

	public GameObject backgroundImage;
	/// <summary>
	/// When false, OnUse does nothing, but OnAlternate still unequips the slot.
	/// </summary>
	public bool usable = true;
	public override void OnItemChange()
	{
		base.OnItemChange();
		// backgroundImage is null-checked on both branches, so a slot without one just skips the
		// toggle.
		if (itemInst != null && backgroundImage != null)
		{
			backgroundImage.SetActive(false);
		}
		else
		{
			if (backgroundImage != null)
			{
				backgroundImage.SetActive(true);
			}
		}
	}
	public override void OnUse()
	{
		if (!usable)
		{
			return;
		}
		// The categories are recomputed on every use, so a change to equipSlot takes effect before
		// the selection opens.
		CalulateCategories();
		MonoSingleton<DelusionInventory>.Instance.StartEquipmentSelection(this.equipSlot, this.rootCategory, this.subCategory);
	}
	public override void OnAlternate()
	{
		CalulateCategories();
		MonoSingleton<DelusionEquipment>.Instance.UnequipItem(this.equipSlot);
	}

	/// <summary>
	/// Maps the slot to a root inventory tab and a sub-category; for example, Ring2 maps to
	/// accessories and Ring, and Useable1 to Useable6 map to useables and Useable. For None and any
	/// unlisted slot, both fields keep their previous values.
	/// </summary>
	private void CalulateCategories()
	{
		switch (this.equipSlot)
		{
		case EquippedSlot.Weapon1:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.equipment;
			this.subCategory = SubItemCategory.Weapon;
			return;
		case EquippedSlot.Weapon2:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.equipment;
			this.subCategory = SubItemCategory.Weapon;
			return;
		case EquippedSlot.Head:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.equipment;
			this.subCategory = SubItemCategory.Head;
			return;
		case EquippedSlot.Body:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.equipment;
			this.subCategory = SubItemCategory.Body;
			return;
		case EquippedSlot.Useable1:
		case EquippedSlot.Useable2:
		case EquippedSlot.Useable3:
		case EquippedSlot.Useable4:
		case EquippedSlot.Useable5:
		case EquippedSlot.Useable6:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.useables;
			this.subCategory = SubItemCategory.Useable;
			return;
		case EquippedSlot.Spell1:
		case EquippedSlot.Spell2:
		case EquippedSlot.Spell3:
		case EquippedSlot.Spell4:
		case EquippedSlot.Spell5:
		case EquippedSlot.Spell6:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.spells;
			this.subCategory = SubItemCategory.Spell;
			return;
		case EquippedSlot.Accessory1:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.accessories;
			this.subCategory = SubItemCategory.Accessory;
			return;
		case EquippedSlot.Accessory2:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.accessories;
			this.subCategory = SubItemCategory.Accessory;
			return;
		case EquippedSlot.Ring1:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.accessories;
			this.subCategory = SubItemCategory.Ring;
			return;
		case EquippedSlot.Ring2:
			this.rootCategory = DelusionInventory.ActiveInventoryCategory.accessories;
			this.subCategory = SubItemCategory.Ring;
			return;
		case EquippedSlot.None:
			break;
		default:
			return;
		}
	}
}

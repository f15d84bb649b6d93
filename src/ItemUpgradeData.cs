/*
 * Holds fixed upgrade material presets as ItemUpgradeMats objects created when the class is
 * constructed; DelusionItemDatabase keeps one instance in itemUpgradeData. Weapon and armour
 * presets use "ore" while clothing and hat presets use "thread", and each field differs by rarity
 * and amount.
 */
using System;

public class ItemUpgradeData
{
	/// <summary>
	/// Placeholder form: noItem is true and ID, rarity and amount keep their defaults.
	/// </summary>
	public ItemUpgradeMats itemNull = new ItemUpgradeMats(true);

    public ItemUpgradeMats weaponCommon = new ItemUpgradeMats("ore", ItemRarity.Poor, 3);
	public ItemUpgradeMats weaponFine = new ItemUpgradeMats("ore", ItemRarity.Common, 3);
	public ItemUpgradeMats weaponEmberian = new ItemUpgradeMats("ore", ItemRarity.Fine, 3);
    /// <summary>
    /// The Cheap and Expensive variants differ from the base presets only in amount, 2 and 4
    /// against 3.
    /// </summary>
    public ItemUpgradeMats weaponCommonCheap = new ItemUpgradeMats("ore", ItemRarity.Poor, 2);
    public ItemUpgradeMats weaponFineCheap = new ItemUpgradeMats("ore", ItemRarity.Common, 2);
    public ItemUpgradeMats weaponEmberianCheap = new ItemUpgradeMats("ore", ItemRarity.Fine, 2);
    public ItemUpgradeMats weaponCommonExpensive = new ItemUpgradeMats("ore", ItemRarity.Poor, 4);
    public ItemUpgradeMats weaponFineExpensive = new ItemUpgradeMats("ore", ItemRarity.Common, 4);
    public ItemUpgradeMats weaponEmberianExpensive = new ItemUpgradeMats("ore", ItemRarity.Fine, 4);
    /// <summary>
    /// These three rarities each require a single unit.
    /// </summary>
    public ItemUpgradeMats weaponShroom = new ItemUpgradeMats("ore", ItemRarity.Shroomweave, 1);
    public ItemUpgradeMats weaponClockwork = new ItemUpgradeMats("ore", ItemRarity.Clockwork, 1);
    public ItemUpgradeMats weaponVoid = new ItemUpgradeMats("ore", ItemRarity.Void, 1);

    public ItemUpgradeMats armourCommon = new ItemUpgradeMats("ore", ItemRarity.Poor, 3);
	public ItemUpgradeMats armourFine = new ItemUpgradeMats("ore", ItemRarity.Common, 3);
	public ItemUpgradeMats armourEmberian = new ItemUpgradeMats("ore", ItemRarity.Fine, 3);

	public ItemUpgradeMats clothingCommon = new ItemUpgradeMats("thread", ItemRarity.Poor, 2);
	public ItemUpgradeMats clothingFine = new ItemUpgradeMats("thread", ItemRarity.Common, 2);
	public ItemUpgradeMats hatsCommon = new ItemUpgradeMats("thread", ItemRarity.Poor, 2);
	public ItemUpgradeMats hatsFine = new ItemUpgradeMats("thread", ItemRarity.Common, 2);
}

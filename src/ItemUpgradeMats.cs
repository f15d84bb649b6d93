/// <summary>
/// Holds one upgrade material requirement of item ID, rarity and amount, or an empty slot marked by
/// noItem.
/// </summary>
public class ItemUpgradeMats
{
	public bool noItem;
	public string itemID;
	public ItemRarity rarity;
	public int amount;

	public ItemUpgradeMats(string id, ItemRarity rare, int amt)
	{
		itemID = id;
		rarity = rare;
		amount = amt;
	}

	public ItemUpgradeMats(bool isNullItem)
	{
		noItem = true;
	}
}

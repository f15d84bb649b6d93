/*
 * Loads the item catalogue, alchemy combinations and house upgrade costs from pipe-separated text
 * assets into the shared database asset, then answers lookups against them. Init runs the steps in
 * a fixed order: sprites are indexed by name, then the language text is read into name and
 * description tables, and then the master item rows are read, because each item takes its names
 * and descriptions from those tables by ID. Each text parser splits on newlines, skips the first
 * two lines and the last one, and ignores rows whose first column is empty. GetItem passes the
 * stored item through CloneItemIdentical instead of returning the dictionary entry itself, and
 * ReturnSprite falls back to defaultSprite for empty or unknown keys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class DelusionItemDatabase : MonoSingleton<DelusionItemDatabase>
{
	/// <summary>
	/// Upgrade material presets built in code by ItemUpgradeData's field initialisers rather than
	/// read from a text asset.
	/// </summary>
	[HideInInspector]
	public ItemUpgradeData itemUpgradeData = new ItemUpgradeData();

	[Header("DATABASE FILES")]
	public ItemDatabaseData database;
	/// <summary>
	/// Master item table: column 0 ID, 1 category, 2 sub-category, 3 sprite IDs, 4 stats, 5
	/// stackable flag, 6 buy values, 7 cast time, 8 not-sellable flag, 9 alchemy flag, 10 rarity
	/// flag, 11 sell category, 12 to 14 skill modifier.
	/// </summary>
	public TextAsset textDatabaseMaster;
	/// <summary>
	/// Language table: column 0 is the item ID, followed by seven name/description pairs in columns
	/// 1 to 14.
	/// </summary>
	public TextAsset textItemDescriptions_English;
	public TextAsset alchemyComboData;
	public TextAsset playerHouseUpgradeData;

	/// <summary>
	/// Keyed by Sprite.name; when two arrays hold the same name, the first one added wins.
	/// </summary>
	public Dictionary<string, Sprite> itemSpriteDict = new Dictionary<string, Sprite>();
	/// <summary>
	/// Each value has seven slots filled from the language table; a slot whose description column
	/// is empty stays null.
	/// </summary>
	public Dictionary<string, string[]> itemDescriptionDict = new Dictionary<string, string[]>();
	public Dictionary<string, string[]> itemNameDict = new Dictionary<string, string[]>();

	[Header("Default Null Sprite")]
	public Sprite defaultSprite;

	[Header("Icon Sprites")]
	public Sprite[] iconSprites;

	[Header("Emblem Sprites")]
	public Sprite[] emblemSprites;

	[Header("Weapon Sprites")]
	public Sprite[] weaponSprites;

	[Header("Armour Sprites")]
	public Sprite[] armourSprites;

	[Header("Accessory Sprites")]
	public Sprite[] accessorySprites;

	[Header("Useable Sprites")]
	public Sprite[] useableSprites;

	[Header("Spell Sprites")]
	public Sprite[] spellSprites;

	[Header("Key Sprites")]
	public Sprite[] keySprites;

	[Header("Factions / Quests")]
	public Sprite[] factionSprites;

	[Header("Big Illustrations")]
	public Sprite[] illuSprites;

	/// <summary>
	/// Buffer reused by BuildItemDescription; it is reset at the start of each call and copied out
	/// with ToString before returning.
	/// </summary>
	private readonly StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Order matters: ParseLanguageData fills the name and description tables before the item rows
	/// look IDs up in them.
	/// </summary>
	public override void Init()
	{
		base.Init();
		GenerateSpriteDictionary();
		ParseLanguageData();
		ParseAlchemyComboData(alchemyComboData);
		ParsePlayerHouseData(playerHouseUpgradeData);
	}

    private IEnumerator DelayedParse()
    {
		yield return 1;
	}

	private void ParseLanguageData()
    {
		// Every language value, including the default, currently reads the English description
		// asset.
		switch (MonoSingleton<DelusionSettings>.Instance.settings.currentLanguage)
		{
			case DelusionLanguage.English:
				ParseItemData(textDatabaseMaster, textItemDescriptions_English);
				break;
			default:
				ParseItemData(textDatabaseMaster, textItemDescriptions_English);
				break;
		}
	}

	/// <summary>
	/// The arrays are added in this order, and AddSprite keeps the first sprite for a name, so a
	/// weapon sprite named like an icon sprite hides the icon.
	/// </summary>
	void GenerateSpriteDictionary()
	{
		itemSpriteDict.Clear();

		foreach (var item in weaponSprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in armourSprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in accessorySprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in useableSprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in spellSprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in keySprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in iconSprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in emblemSprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in illuSprites)
		{
			AddSprite(item.name, item);
		}

		foreach (var item in factionSprites)
		{
			AddSprite(item.name, item);
		}

		Debug.Log("itemSpriteDictionary generated with " + itemSpriteDict.Count + " values.");
	}

	private void AddSprite(string spriteName, Sprite spriteToAdd)
	{
		// Duplicate names are dropped silently instead of letting Dictionary.Add throw.
		if (!itemSpriteDict.ContainsKey(spriteName))
		{
			itemSpriteDict.Add(spriteName, spriteToAdd);
		}
	}

    #region ParseItem
    /// <summary>
    /// Rebuilds the database dictionary and debug list from the two assets; the language table is
    /// read first because every item row fetches its names and descriptions from it by ID.
    /// </summary>
    public void ParseItemData(TextAsset textDatabase, TextAsset textDescriptions)
    {
		database.itemDatabaseDictionary.Clear();
		database.itemDEBUG_List.Clear();

		var databaseLines = textDatabase.text.Split('\n');
		var descriptionLines = textDescriptions.text.Split('\n');


		// Starting at 2 skips the two header lines; stopping one short drops the empty element
		// Split leaves after a trailing newline, so the file needs that final newline or its last
		// row is lost.
		for (int i = 2; i < descriptionLines.Length - 1; i++)
		{
			// Each row needs at least 15 columns or indexing throws; Trim also removes a trailing
			// carriage return on files saved with CRLF endings.
			var lineSplit = descriptionLines[i].Split('|');
			if (!string.IsNullOrEmpty(lineSplit[0]))
			{
				var descriptionKey = lineSplit[0].Trim();

				// Slot k takes its name from column 2k+1 and its description from column 2k+2, so
				// slot 3 reads columns 7 and 8.
				string[] names = new string[7];
				string[] descriptions = new string[7];

				names[0] = lineSplit[1].Trim();
				names[1] = lineSplit[3].Trim();
				names[2] = lineSplit[5].Trim();
				names[3] = lineSplit[7].Trim();
				names[4] = lineSplit[9].Trim();
				names[5] = lineSplit[11].Trim();
				names[6] = lineSplit[13].Trim();

				// Empty description columns leave the slot null, whereas an empty name column
				// stores an empty string.
				if (!string.IsNullOrEmpty(lineSplit[2]))
				{
					descriptions[0] = BuildItemDescription(lineSplit[2]);
				}

				if (!string.IsNullOrEmpty(lineSplit[4]))
				{
					descriptions[1] = BuildItemDescription(lineSplit[4]);
				}

				if (!string.IsNullOrEmpty(lineSplit[6]))
				{
					descriptions[2] = BuildItemDescription(lineSplit[6]);
				}

				if (!string.IsNullOrEmpty(lineSplit[8]))
				{
					descriptions[3] = BuildItemDescription(lineSplit[8]);
				}

				if (!string.IsNullOrEmpty(lineSplit[10]))
				{
					descriptions[4] = BuildItemDescription(lineSplit[10]);
				}

				if (!string.IsNullOrEmpty(lineSplit[12]))
				{
					descriptions[5] = BuildItemDescription(lineSplit[12]);
				}

				if (!string.IsNullOrEmpty(lineSplit[14]))
				{
					descriptions[6] = BuildItemDescription(lineSplit[14]);
				}

				// Dictionary.Add throws ArgumentException if the language table repeats an ID.
				itemNameDict.Add(descriptionKey, names);
				itemDescriptionDict.Add(descriptionKey, descriptions);
			}
		}


		// Same header, trailing-line and empty-first-column rules as the language table.
		for (int i = 2; i < databaseLines.Length - 1; i++)
		{
			var lineSplit = databaseLines[i].Split('|');
			if (!string.IsNullOrEmpty(lineSplit[0]))
			{
				var newItem = new Item();
				// Stored untrimmed, so it matches the trimmed language key only if the ID column
				// has no surrounding whitespace.
				newItem.itemID = lineSplit[0];

				// Sub-category is read before category because the category switch overrides it
				// for Useable, Spell and Key; a Key item with sub-category Weapon ends up None.
				switch (lineSplit[2].Trim())
				{
					case "None":
						newItem.subItemCategory = SubItemCategory.None;
						// usableEquip is set only here and in the Useable sub-category case, so
						// category Useable with sub-category None gives a Useable item whose
						// usableEquip is false.
						newItem.usableEquip = false;
						break;
					case "Weapon":
					newItem.subItemCategory = SubItemCategory.Weapon;
						break;
					case "Head":
						newItem.subItemCategory = SubItemCategory.Head;
						break;
					case "Body":
						newItem.subItemCategory = SubItemCategory.Body;
						break;
					case "Useable":
						newItem.subItemCategory = SubItemCategory.Useable;
						newItem.usableEquip = true;
						break;
					case "Spell":
						newItem.subItemCategory = SubItemCategory.Spell;
						break;
					case "Accessory":
						newItem.subItemCategory = SubItemCategory.Accessory;
						break;
					case "Ring":
						newItem.subItemCategory = SubItemCategory.Ring;
						break;
					case "Sails":
						newItem.subItemCategory = SubItemCategory.Sails;
						break;
					case "Hull":
						newItem.subItemCategory = SubItemCategory.Hull;
						break;
					case "Cabin":
						newItem.subItemCategory = SubItemCategory.Cabin;
						break;
					default:
						newItem.subItemCategory = SubItemCategory.None;
						Debug.LogWarning(newItem.itemID + " had incorrect sub-category when being parsed.");
						break;
				}


				// An unknown category falls back to KEY and logs a warning.
				switch (lineSplit[1].Trim())
				{
					case "Equipment":
						newItem.itemCategory = ItemCategory.EQUIPMENT;
						break;
					case "Accessory":
						newItem.itemCategory = ItemCategory.ACCESSORY;
						break;
					case "Useable":
						newItem.itemCategory = ItemCategory.USEABLE;
						newItem.subItemCategory = SubItemCategory.Useable;
						break;
					case "Spell":
						newItem.itemCategory = ItemCategory.SPELL;
						newItem.subItemCategory = SubItemCategory.Spell;
						break;
					case "Key":
						newItem.itemCategory = ItemCategory.KEY;
						newItem.subItemCategory = SubItemCategory.None;
						break;
					case "Airship":
						newItem.itemCategory = ItemCategory.AIRSHIP;
						break;
					default:
						newItem.itemCategory = ItemCategory.KEY;
						Debug.LogWarning(newItem.itemID + " had incorrect category when being parsed.");
						break;
				}

				// Comma-separated sprite names, each trimmed so they can match the names stored in
				// itemSpriteDict.
				newItem.spriteIDs = lineSplit[3].Split(',');
				for (int x = 0; x < newItem.spriteIDs.Length; x++)
				{
					newItem.spriteIDs[x] = newItem.spriteIDs[x].Trim();
				}

				// Values are parsed straight into statValues; a failed parse writes 0,
				// int.TryParse's default style accepts padding such as " 12", and more entries
				// than the array holds throws.
				var splitString = lineSplit[4].Split(',');
				for (int x = 0; x < splitString.Length; x++)
				{
					splitString[x].Trim();
					int.TryParse(splitString[x], out newItem.statValues[x]);
				}

				
				// Any later slot that is 0 copies slot 0, so "10" fills every slot with 10 and
				// "10,,15" gives 10, 10, 15; an explicit 0 after slot 0 is replaced too.
				for (int x = 1; x < newItem.statValues.Length; x++)
				{
					if (newItem.statValues[x] == 0)
					{
						newItem.statValues[x] = newItem.statValues[0];
					}
				}
				

				// Any text at all, even a single space, marks the item stackable.
				if (string.IsNullOrEmpty(lineSplit[5]))
				{
					newItem.isStackable = false;
				}
				else
				{
					newItem.isStackable = true;
				}
				
				// Buy values follow the same parse and zero-fill rule as stats; an empty column
				// sets every slot to 5.
				if (!string.IsNullOrEmpty(lineSplit[6]))
				{
					var splitString2 = lineSplit[6].Split(',');
					for (int x = 0; x < splitString2.Length; x++)
					{
						splitString2[x].Trim();
						int.TryParse(splitString2[x], out newItem.buyValues[x]);
					}


					for (int x = 1; x < newItem.buyValues.Length; x++)
					{
						if (newItem.buyValues[x] == 0)
						{
							newItem.buyValues[x] = newItem.buyValues[0];
						}
					}
				}
				else
                {
					for (int x = 0; x < newItem.buyValues.Length; x++)
					{
						newItem.buyValues[x] = 5;
					}
				}

				if (!string.IsNullOrEmpty(lineSplit[7].Trim()))
				{
					// Invariant culture makes "1.5" parse on any system locale; a bad value logs
					// an error and becomes 1, while an empty column leaves castTime untouched.
					if (!float.TryParse(lineSplit[7], NumberStyles.Float, CultureInfo.InvariantCulture, out newItem.castTime))
					{
						Debug.LogError("Can't parse cast time for " + newItem.itemID);
						newItem.castTime = 1;
					}
				}

				// Inverted flag: an empty column means sellable, and any text marks the item as
				// not sellable.
				if (string.IsNullOrEmpty(lineSplit[8].Trim()))
				{
					newItem.isSellable = true;
				}
				else
				{
					newItem.isSellable = false;
				}

				if (string.IsNullOrEmpty(lineSplit[9].Trim()))
				{
					newItem.isAlchemyIngredient = false;
				}
				else
				{
					newItem.isAlchemyIngredient = true;
				}

				if (string.IsNullOrEmpty(lineSplit[10].Trim()))
				{
					newItem.hasRarity = false;
				}
				else
				{
					newItem.hasRarity = true;
				}

				// Unknown names and empty columns both give SellCategory.None.
				if (!string.IsNullOrEmpty(lineSplit[11].Trim()))
				{
					switch (lineSplit[11].Trim())
					{
						case "Combat":
							newItem.sellCategory = SellCategory.Combat;
							break;
						case "Clothing":
							newItem.sellCategory = SellCategory.Clothing;
							break;
						case "Alchemy":
							newItem.sellCategory = SellCategory.Alchemy;
							break;
						case "Potions":
							newItem.sellCategory = SellCategory.Potions;
							break;
						case "Drink":
							newItem.sellCategory = SellCategory.Drink;
							break;
						case "Loot":
							newItem.sellCategory = SellCategory.Loot;
							break;
						case "Accessory":
							newItem.sellCategory = SellCategory.Accessory;
							break;
						case "Ring":
							newItem.sellCategory = SellCategory.Ring;
							break;
						case "Crafting":
							newItem.sellCategory = SellCategory.Crafting;
							break;
						default:
							newItem.sellCategory = SellCategory.None;
							break;
					}
				} else
                {
					newItem.sellCategory = SellCategory.None;
				}

				if(!string.IsNullOrEmpty(lineSplit[12].Trim()))
				{
					// Text containing "None" anywhere, like an empty column, leaves skillModifier,
					// skillModAmount and skillModMultiplier untouched.
					if (lineSplit[12].Trim().Contains("None"))
					{

					}
					else
					{
						switch (lineSplit[12].Trim())
						{
							case "Agility":
								newItem.skillModifier = SkillType.Agility;
								break;
							case "Attributes":
								newItem.skillModifier = SkillType.Attributes;
								break;
							case "Barter":
								newItem.skillModifier = SkillType.Barter;
								break;
							case "Casting":
								newItem.skillModifier = SkillType.Casting;
								break;
							case "Charm":
								newItem.skillModifier = SkillType.Charm;
								break;
							case "Damage":
								newItem.skillModifier = SkillType.Damage;
								break;
							case "Defence":
								newItem.skillModifier = SkillType.Defence;
								break;
							case "Health":
								newItem.skillModifier = SkillType.Health;
								break;
							case "Lockpick":
								newItem.skillModifier = SkillType.Lockpick;
								break;
							case "Lore":
								newItem.skillModifier = SkillType.Lore;
								break;
							case "Mana":
								newItem.skillModifier = SkillType.Mana;
								break;
							case "Regen":
								newItem.skillModifier = SkillType.Regen;
								break;
							case "Skills":
								newItem.skillModifier = SkillType.Skills;
								break;
							case "Stamina":
								newItem.skillModifier = SkillType.Stamina;
								break;
							case "Stats":
								newItem.skillModifier = SkillType.Stats;
								break;
							default:
								newItem.skillModifier = SkillType.None;
								break;
						}

						// An unrecognised skill name ends here with zero amount and multiplier;
						// columns 13 and 14 are read only for recognised skills.
						if (newItem.skillModifier == SkillType.None)
						{
							newItem.skillModAmount = 0;
							newItem.skillModMultiplier = 0;
						}
						else
						{
							// A bad amount logs an error and falls back to 10, and a bad
							// multiplier falls back to 3.
							if (!int.TryParse(lineSplit[13], out newItem.skillModAmount))
							{
								Debug.LogError("Can't parse Skill Mod Amount for " + newItem.itemID);
								newItem.skillModAmount = 10;
							}
							if (!float.TryParse(lineSplit[14], NumberStyles.Float, CultureInfo.InvariantCulture, out newItem.skillModMultiplier))
							{
								Debug.LogError("Can't parse Skill Multiplier for " + newItem.itemID);
								newItem.skillModMultiplier = 3;
							}
						}
					}
				}

				// The arrays are shared by reference with itemNameDict and itemDescriptionDict; a
				// missing ID logs an error and leaves the field null.
				if (!itemNameDict.TryGetValue(newItem.itemID, out newItem.itemNames))
				{
					Debug.LogError("Cannot find itemID for the 'name' in language text asset: " + newItem.itemID);
				}

				if (!itemDescriptionDict.TryGetValue(newItem.itemID, out newItem.itemDescriptions))
				{
					Debug.LogError("Cannot find itemID for the 'description' in language text asset: " + newItem.itemID);
				}

				// The debug list receives the same instance that goes into the dictionary.
				database.itemDatabaseDictionary.Add(newItem.itemID, newItem);
				database.itemDEBUG_List.Add(newItem);
			}
		}
	}
	#endregion

	/// <summary>
	/// Each row needs six columns: three item-ID/rarity pairs, where the second and third pairs
	/// also pass whether their rarity column was empty.
	/// </summary>
	private void ParseAlchemyComboData(TextAsset textDatabase)
	{
		database.alchemyMasterComboList.Clear();

		var databaseLines = textDatabase.text.Split('\n');

		for (int i = 2; i < databaseLines.Length - 1; i++)
		{
			var lineSplit = databaseLines[i].Split('|');
			if (!string.IsNullOrEmpty(lineSplit[0]))
			{
				var newCombo = new AlchemyCombo(lineSplit[0].Trim(), ConvertStringToRarity(lineSplit[1].Trim()),
												lineSplit[2].Trim(), ConvertStringToRarity(lineSplit[3].Trim()), CheckIfAcceptsAnyRarity(lineSplit[3].Trim()),
												lineSplit[4].Trim(), ConvertStringToRarity(lineSplit[5].Trim()), CheckIfAcceptsAnyRarity(lineSplit[5].Trim()));
				database.alchemyMasterComboList.Add(newCombo);
			}
		}
	}

    /// <summary>
    /// An empty string gives Poor; otherwise the integer is cast without a range check, so "2"
    /// gives (ItemRarity)2 and unparsable text gives (ItemRarity)0.
    /// </summary>
    private ItemRarity ConvertStringToRarity(string rarityNumber)
    {
		if (string.IsNullOrEmpty(rarityNumber))
        {
			return ItemRarity.Poor;
        }

		int parsedRaritynum = 0;
		int.TryParse(rarityNumber, out parsedRaritynum);

		return (ItemRarity)parsedRaritynum;
    }

	/// <summary>
	/// Callers pass trimmed text, so a column holding only whitespace also counts as accepting any
	/// rarity.
	/// </summary>
	private bool CheckIfAcceptsAnyRarity(string rarityNumber)
    {
		if (string.IsNullOrEmpty(rarityNumber))
        {
			return true;
		}

		return false;
    }

	/// <summary>
	/// Each row gives house ID, column 1, level, upgrade value, then three material triples of ID,
	/// rarity and amount in columns 4-6, 7-9 and 10-12; it needs 13 columns.
	/// </summary>
	private void ParsePlayerHouseData(TextAsset textDatabase)
	{
		database.playerHouseUpgradeData.Clear();

		var databaseLines = textDatabase.text.Split('\n');

		for (int i = 2; i < databaseLines.Length - 1; i++)
		{
			var lineSplit = databaseLines[i].Split('|');
			if (!string.IsNullOrEmpty(lineSplit[0]))
			{
				int houseLevel = 0;
				if (!string.IsNullOrEmpty(lineSplit[2]))
				{
					// An empty or unparsable number stays 0.
					int.TryParse(lineSplit[2].Trim(), out houseLevel);
				}

				int houseUpgradeValue = 0;
				if (!string.IsNullOrEmpty(lineSplit[3]))
				{
					int.TryParse(lineSplit[3].Trim(), out houseUpgradeValue);
				}

				int upgradeAmount_1 = 0;
				int upgradeAmount_2 = 0;
				int upgradeAmount_3 = 0;
				if (!string.IsNullOrEmpty(lineSplit[6]))
				{
					int.TryParse(lineSplit[6].Trim(), out upgradeAmount_1);
				}
				if (!string.IsNullOrEmpty(lineSplit[9]))
				{
					int.TryParse(lineSplit[9].Trim(), out upgradeAmount_2);
				}
				if (!string.IsNullOrEmpty(lineSplit[12]))
				{
					int.TryParse(lineSplit[12].Trim(), out upgradeAmount_3);
				}

				ItemUpgradeMats upgradeMats_1;
				// An empty material ID column becomes a noItem placeholder, and its rarity and
				// amount columns are ignored.
				if (string.IsNullOrEmpty(lineSplit[4]))
				{
					upgradeMats_1 = new ItemUpgradeMats(true);
				} else
                {
					upgradeMats_1 = new ItemUpgradeMats(lineSplit[4].Trim(), ConvertStringToRarity(lineSplit[5].Trim()), upgradeAmount_1);
				}

				ItemUpgradeMats upgradeMats_2;
				if (string.IsNullOrEmpty(lineSplit[7]))
				{
					upgradeMats_2 = new ItemUpgradeMats(true);
				}
				else
				{
					upgradeMats_2 = new ItemUpgradeMats(lineSplit[7].Trim(), ConvertStringToRarity(lineSplit[8].Trim()), upgradeAmount_2);
				}

				ItemUpgradeMats upgradeMats_3;
				if (string.IsNullOrEmpty(lineSplit[10]))
				{
					upgradeMats_3 = new ItemUpgradeMats(true);
				}
				else
				{
					upgradeMats_3 = new ItemUpgradeMats(lineSplit[10].Trim(), ConvertStringToRarity(lineSplit[11].Trim()), upgradeAmount_3);
				}

				// Always three entries, with placeholders holding the position of empty slots.
				var upgradeMatsArray = new ItemUpgradeMats[] { upgradeMats_1, upgradeMats_2, upgradeMats_3 };

				var newUpgradeData = new PlayerHouseUpgradeMats(lineSplit[0].Trim(), lineSplit[1].Trim(), houseLevel, houseUpgradeValue, upgradeMatsArray);

				database.playerHouseUpgradeData.Add(newUpgradeData);
			}
		}
	}

	/// <summary>
	/// Each '#' starts a new paragraph separated by a blank line, so "Sharp blade # Burns" becomes
	/// "Sharp blade", two newlines, then "Burns"; trimming each part also strips a trailing
	/// carriage return.
	/// </summary>
	private string BuildItemDescription(string itemDescription)
	{
		var descriptionSplit = itemDescription.Split('#');
		sb.Length = 0;
		sb.Append(descriptionSplit[0].Trim());

		for (int i = 1; i < descriptionSplit.Length; i++)
		{
			sb.AppendLine();
			sb.AppendLine();
			sb.Append(descriptionSplit[i].Trim());
		}

		return sb.ToString();
	}

	public Sprite ReturnSprite(string key)
	{
		Sprite sprite;

		// An empty key returns the default sprite without logging, while an unknown key logs an
		// error first.
		if (string.IsNullOrEmpty(key))
		{
			return defaultSprite;
		}

		if (itemSpriteDict.TryGetValue(key, out sprite))
		{
			return sprite;
		}
		else
		{
			Debug.LogError("Cannot find Sprite: " + key);
			return defaultSprite;
		}
	}

	/// <summary>
	/// Returns null after logging when the ID is unknown, so callers must check the result.
	/// </summary>
	public Item GetItem(string itemID)
	{
		Item tempStoredItem;
		Item itemToReturn = new Item();

		if (database.itemDatabaseDictionary.TryGetValue(itemID, out tempStoredItem))
		{
			itemToReturn = itemToReturn.CloneItemIdentical(tempStoredItem);

			return itemToReturn;
		}
		else
		{
			Debug.LogError("Cannot find Item in database: " + itemID);
			return null;
		}
	}

    /// <summary>
    /// Linear scan with exact string comparison; matches come back in file order, and an unknown
    /// house gives an empty list.
    /// </summary>
    public List<PlayerHouseUpgradeMats> GetPlayerHouseUpgrades(string houseID)
    {
		var listToReturn = new List<PlayerHouseUpgradeMats>();

		for (int i = 0; i < database.playerHouseUpgradeData.Count; i++)
        {
			if (database.playerHouseUpgradeData[i].houseID == houseID)
            {
				listToReturn.Add(database.playerHouseUpgradeData[i]);
			}
        }

		return listToReturn;
    }

    /// <summary>
    /// Array fields such as names, sprite IDs, buy values and stats are assigned by reference, so
    /// both items share them; skill modifier fields are not copied.
    /// </summary>
    private void RefreshItemFromDatabase(Item newItem, Item databaseItem)
	{
		newItem.itemID = databaseItem.itemID;
		newItem.itemNames = databaseItem.itemNames;
		newItem.itemCategory = databaseItem.itemCategory;
		newItem.subItemCategory = databaseItem.subItemCategory;
		newItem.sellCategory = databaseItem.sellCategory;
		newItem.spriteIDs = databaseItem.spriteIDs;
		newItem.itemDescriptions = databaseItem.itemDescriptions;
		newItem.isStackable = databaseItem.isStackable;
		newItem.isSellable = databaseItem.isSellable;
		newItem.hasRarity = databaseItem.hasRarity;
		newItem.usableEquip = databaseItem.usableEquip;
		newItem.isAlchemyIngredient = databaseItem.isAlchemyIngredient;
		newItem.buyValues = databaseItem.buyValues;
		newItem.castTime = databaseItem.castTime;
		newItem.statValues = databaseItem.statValues;
	}
}

/*
 * Item definitions. ItemSO is an editor-created asset with single values. Item is the serializable
 * runtime record, with seven-slot arrays for names, sprites, descriptions, buy values and stats,
 * and CloneItemIdentical copies a database item into an existing instance.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "NewItem", menuName = "ItemSOs/New Item", order = 1)]
public class ItemSO : ScriptableObject
{
    public string itemName = "New Item";
    public string itemDescriptionBase = "";
    public ItemCategory itemCategory;

    public SubItemCategory subItemCategory;

    public bool isSellable = true;

    public bool isStackable;

    public int sellValue;

    public int spawnChance;

    public int damage;

    public int armour;
}

[System.Serializable]
public class Item
{
    #region physdata

    public string itemID = "Null_Item";

    public string[] itemNames = new string[7];

    public ItemCategory itemCategory;

    public SubItemCategory subItemCategory;

    public SellCategory sellCategory;


    /// <summary>
    /// Backing store exposed through the spriteIDs property, which returns and replaces the array
    /// itself.
    /// </summary>
    private string[] SpriteIDs = new string[7];

    public string[] spriteIDs
    {
        get
        {
            return SpriteIDs;
        }
        set
        {
            SpriteIDs = value;
        }
    }

    public string[] itemDescriptions = new string[7];

    public bool isStackable;

    public bool isSellable = true;

    public bool hasRarity = true;

    public int[] buyValues = new int[7];

    public bool usableEquip;

    public bool isAlchemyIngredient;

    public float castTime;

    public int[] statValues = new int[7];

    public SkillType skillModifier;

    public int skillModAmount;

    public float skillModMultiplier;

    #endregion

    /// <summary>
    /// Overwrites this item with the database item's values and returns this. The name, sprite,
    /// description, buy and stat arrays are copied.
    /// </summary>
    public Item CloneItemIdentical(Item databaseItem)
    {
        this.itemID = databaseItem.itemID;

        this.itemNames = (string[])databaseItem.itemNames.Clone();

        this.itemCategory = databaseItem.itemCategory;

        this.subItemCategory = databaseItem.subItemCategory;

        this.sellCategory = databaseItem.sellCategory;
     
        this.spriteIDs = (string[])databaseItem.spriteIDs.Clone();

        this.itemDescriptions = (string[])databaseItem.itemDescriptions.Clone();

        this.isStackable = databaseItem.isStackable;

        this.isSellable = databaseItem.isSellable;

        this.hasRarity = databaseItem.hasRarity;
     
        this.usableEquip = databaseItem.usableEquip;

        this.isAlchemyIngredient = databaseItem.isAlchemyIngredient;

        this.buyValues = (int[])databaseItem.buyValues.Clone();

        this.castTime = databaseItem.castTime;

        this.statValues = (int[])databaseItem.statValues.Clone();

        this.skillModifier = databaseItem.skillModifier;

        this.skillModAmount = databaseItem.skillModAmount;

        this.skillModMultiplier = databaseItem.skillModMultiplier;

        return this;
    }


}

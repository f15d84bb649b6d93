/*
 * Drives one tooltip panel with two layouts: an item layout under itemParent, and a text layout
 * under questParent that serves both quests and general title-and-description tooltips. Every Show
 * method first calls HideTooltip, which blanks all texts, hides the image and turns both layouts
 * off; it then enables one layout and fills it. ItemNameText is the title field in both layouts.
 * ShowTooltip also remembers the item so UseItemButton can act on it later. Unless isAlwaysActive
 * is set, the panel deactivates itself in Awake.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using XNode;

public class InfoContextual : MonoBehaviour
{
    public bool isAlwaysActive;

    public InfoContextType infoContextType;

    public ItemInstance itemInstance;

    public GameObject itemParent;
    public Image itemImage;
    public Text ItemNameText;
    public Text ItemStatsText;
    public TextMeshProUGUI ItemDescriptionText;
    public GameObject itemUseButton;

    public GameObject questParent;
    public TextMeshProUGUI questDescriptionText;

    protected Color normalColour = Color.white;
    protected Color disabledColour = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// Reused by BuildItemStats, which clears it by setting Length to 0 at the start of each build.
    /// </summary>
    private readonly StringBuilder sb = new StringBuilder();

    #region unity functions

    private void Awake()
    {
        if (!isAlwaysActive)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each time the panel is enabled, it starts blank with both layouts hidden.
    /// </summary>
    private void OnEnable()
    {
        HideTooltip();
    }

    /// <summary>
    /// A null item leaves the panel as it was. itemImage, ItemNameText, ItemStatsText and
    /// ItemDescriptionText are used without null checks and must be assigned. The description goes
    /// through GenerateTMPTags before it reaches the TextMeshPro field.
    /// </summary>
    public void ShowTooltip(ItemInstance itemInst)
    {
        if (itemInst == null)
        {
            return;
        }

        HideTooltip();

        if (this.itemParent != null)
        {
            this.itemParent.SetActive(true);
        }

        if (this.questParent != null)
        {
            this.questParent.SetActive(false);
        }

        this.itemInstance = itemInst;

        this.itemImage.sprite = itemInst.ReturnItemSprite();
        this.itemImage.color = this.normalColour;

        this.ItemNameText.text = itemInst.ReturnItemName();
        this.ItemStatsText.text = BuildItemStats(itemInst);
        this.ItemDescriptionText.text = MonoSingleton<DelusionTextFiles>.Instance.GenerateTMPTags(BuildItemDescription(itemInst));
    }

    /// <summary>
    /// Leaves itemInstance unchanged, so it still refers to the last item shown. task.activeStage,
    /// ItemNameText and questDescriptionText must not be null.
    /// </summary>
    public void ShowQuestTooltip(Task task)
    {
        if (task == null)
        {
            return;
        }

        HideTooltip();

        if (this.itemParent != null)
        {
            this.itemParent.SetActive(false);
        }

        if (this.questParent != null)
        {
            this.questParent.SetActive(true);
        }

        this.ItemNameText.text = task.taskTitle;
        this.questDescriptionText.text = MonoSingleton<DelusionTextFiles>.Instance.GenerateTMPTags(task.activeStage.stageDescription);
    }

    /// <summary>
    /// Uses the quest layout. A null or empty title or description leaves that field empty, as
    /// HideTooltip left it.
    /// </summary>
    public void ShowGeneralTooltip(string title, string description)
    {
        HideTooltip();

        if (this.itemParent != null)
        {
            this.itemParent.SetActive(false);
        }

        if (this.questParent != null)
        {
            this.questParent.SetActive(true);
        }

        if (!string.IsNullOrEmpty(title))
        {
            this.ItemNameText.text = title;
        }

        if (!string.IsNullOrEmpty(description))
        {
            this.questDescriptionText.text = MonoSingleton<DelusionTextFiles>.Instance.GenerateTMPTags(description);
        }
    }

    private string BuildItemDescription(ItemInstance itemInst)
    {
        string description = itemInst.ReturnItemDescription();

        return description;
    }

    private string GetText(string key)
    {
        return MonoSingleton<DelusionTextFiles>.Instance.GetText(key);
    }
    #endregion

    #region functions

    /// <summary>
    /// Acts on the last item passed to ShowTooltip, because HideTooltip never clears itemInstance.
    /// A missing item, an item not marked usableEquip, or a false result from UseItemFromInv shows
    /// the NOTE_CANT_USE note.
    /// </summary>
    public void UseItemButton()
    {
        bool success = false;

        if (this.itemInstance != null)
        {
            if (this.itemInstance.item.usableEquip)
            {
                success = MonoSingleton<DelusionPlayerActions>.Instance.UseItemFromInv(this.itemInstance);
            }
        }

        if (!success)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconDeleteStone", "NOTE_CANT_USE", false);
        }
    }

    /// <summary>
    /// Builds up to three lines: rarity for KEY items, armour for Body or Head items or damage for
    /// weapons, and a modifier line when skillModifier is set. For example, a weapon with stat
    /// value 12 and a Lore modifier of 3 gives "12 " plus the DAMAGE text and a newline, then "+ 3
    /// " plus the LORE text and a newline.
    /// </summary>
    private string BuildItemStats(ItemInstance itemInst)
    {
        this.sb.Length = 0;

        if (itemInst.item.itemCategory == ItemCategory.KEY) // key items
        {
            switch (itemInst.rarity)
            {
                case ItemRarity.Poor:
                    this.sb.Append(GetText("POOR"));
                    break;
                case ItemRarity.Common:
                    this.sb.Append(GetText("COMMON"));
                    break;
                case ItemRarity.Fine:
                    this.sb.Append(GetText("FINE"));
                    break;
                case ItemRarity.Shroomweave:
                    this.sb.Append(GetText("SHROOMWEAVE"));
                    break;
                case ItemRarity.Clockwork:
                    this.sb.Append(GetText("CLOCKWORK"));
                    break;
                case ItemRarity.Void:
                    this.sb.Append(GetText("VOIDSTEEL"));
                    break;
            }

            // The newline is added even for a rarity with no case, which leaves an empty line.
            this.sb.AppendLine();
        }
        
        if (itemInst.item.subItemCategory == SubItemCategory.Body || itemInst.item.subItemCategory == SubItemCategory.Head) //armor statistic
        {
            this.sb.Append(itemInst.ReturnStatValue() + " " + GetText("ARMOUR"));
            this.sb.AppendLine();
        }

        if (itemInst.item.subItemCategory == SubItemCategory.Weapon) //weapon statistic
        {
            this.sb.Append(itemInst.ReturnStatValue() + " " + GetText("DAMAGE"));
            this.sb.AppendLine();
        }

        if (itemInst.item.skillModifier != SkillType.None)
        {
            switch (itemInst.item.skillModifier)
            {
                case SkillType.Health:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("HEALTH"));                   
                    break;
                case SkillType.Mana:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("MANA"));                   
                    break;
                case SkillType.Stamina:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("STAMINA"));                    
                    break;
                case SkillType.Agility:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("AGILITY"));                   
                    break;
                case SkillType.Regen:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("REGEN"));                 
                    break;
                case SkillType.Casting:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("SPELLCAST"));                  
                    break;
                case SkillType.Damage:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("ATTACK"));                   
                    break;
                case SkillType.Lockpick:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("LOCKPICK"));                    
                    break;
                case SkillType.Charm:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("CHARM"));                    
                    break;
                case SkillType.Lore:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("LORE"));                   
                    break;
                case SkillType.Defence:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("DEFENCE"));                   
                    break;
                case SkillType.Barter:
                    this.sb.Append("+ " + itemInst.ReturnMajorStatMod() + " " + GetText("BARTER"));                   
                    break;

                // A skill with no case appends nothing, but the AppendLine below still adds an
                // empty line.
                default:                   
                    break;
            }

            this.sb.AppendLine();
        }

        return this.sb.ToString();
    }

    /// <summary>
    /// Checks each reference for null before using it, so a partly wired panel can still be
    /// cleared. itemInstance is left as it is.
    /// </summary>
    public void HideTooltip()
    {
        if (this.itemImage != null)
        {
            this.itemImage.sprite = null;
        }

        if (this.itemImage != null)
        {
            this.itemImage.color = this.disabledColour;
        }

        if (this.ItemNameText != null)
        {
            this.ItemNameText.text = "";
        }

        if (this.ItemStatsText != null)
        {
            this.ItemStatsText.text = "";
        }

        if (this.ItemDescriptionText != null)
        {
            this.ItemDescriptionText.text = "";
        }

        if (this.questDescriptionText != null)
        {
            this.questDescriptionText.text = "";
        }

        if (this.itemParent != null)
        {
            this.itemParent.SetActive(false);
        }

        if (this.questParent != null)
        {
            this.questParent.SetActive(false);
        }
    }
    #endregion

    #region enums

    public enum InfoContextType
    {
        inventoryItem,
        statsAndNotes,
        questContent,
    }
    #endregion
}

/*
 * Fills one character-panel slot with a value read from the game's singleton services and keeps
 * the text for its tooltip. charSlotType picks one setter in RefreshValues, and that setter reads
 * only its matching typeIf or fact field. It writes the slot's name, amount, image and colours,
 * and stores contextTitle and contextString for ShowTooltip to pass to InfoContextual.
 * RefreshValues runs whenever the object is enabled, and after Start has subscribed it, every time
 * DelusionStats raises OnStatsRefreshed. Text keys become display text through GetText, which
 * yields an empty string for a null or empty key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharStatSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// Chooses which setter RefreshValues calls; each typeIf field below matters only for the
    /// category that reads it.
    /// </summary>
    public CharSlotCategory charSlotType;
    public CharSlotStatType typeIfStat;
    public CharSlotSkillType typeIfSkill;
    public CharSlotStoryType typeIfStory;
    public CharSlotStatusType typeIfStatus;
    public Factions typeIfFaction;

    [SerializeField]
    protected Image image = null;
    [SerializeField]
    protected Slider slider = null;
    [SerializeField]
    protected Text nameText = null;
    [SerializeField]
    protected Text amountText = null;
    [SerializeField]
    protected Button button = null;
    [SerializeField]
    protected InfoContextual infoContextual = null;
    [SerializeField]
    protected Sprite nullSprite = null;

    /// <summary>
    /// badColour, goodColour and normalColour mark a value below, above or equal to its unbuffed
    /// base, and also poor, good or neutral faction standing.
    /// </summary>
    protected Color normalColour = Color.white;
    protected Color badColour = Color.red;
    protected Color goodColour = Color.yellow;
    /// <summary>
    /// Zero alpha hides whatever Image it is applied to.
    /// </summary>
    protected Color disabledColour = new Color(1f, 1f, 1f, 0f);
    protected Color transparentColour = new Color(255f, 255f, 255f, 100f);

    /// <summary>
    /// Tooltip title and body, written by the setters and read by ShowTooltip and by the arrays
    /// that SetStory and SetFaction return. A setter that skips one of them leaves its old value in
    /// place; before any setter runs, both are null.
    /// </summary>
    protected string contextTitle;
    protected string contextString;

    /// <summary>
    /// Key looked up in the save's fact store by SetFactStat; factTextID is the text key for the
    /// slot label and the tooltip title.
    /// </summary>
    [SerializeField]
    protected string factString;
    [SerializeField]
    protected string factTextID;

    /// <summary>
    /// When true, OnDisable calls OnPointerExit so a slot hidden under the pointer still goes
    /// through its exit handling.
    /// </summary>
    protected bool isPointerOver = false;

    #region unity start functions
    /// <summary>
    /// Unity runs Start after the first OnEnable, so the first refresh comes from OnEnable and
    /// later ones come from the stats event.
    /// </summary>
    public void Start()
    {
        //subscribe to stat refreshes
        MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed += RefreshValues;
    }

    public void OnDestroy()
    {
        // Skips the unsubscribe when the stats singleton no longer returns an instance.
        if (MonoSingleton<DelusionStats>.Instance != null)
        {
            //unsubscribe from stat refreshes
            MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed -= RefreshValues;
        }
    }

    /// <summary>
    /// Gives the slot its values the first time it appears, before Start has subscribed it, and
    /// again every time it is shown.
    /// </summary>
    public void OnEnable()
    {
        //run whenever it appears
        RefreshValues();
    }

    private void NullifyValues()
    {
        this.contextTitle = "";
        this.contextString = "";

        if (this.amountText != null)
        {
            this.amountText.text = "";
        }
    }

    /// <summary>
    /// Public so it can serve as the event handler. CoreStat leads to SetCoreStat, whose body is
    /// empty, so those slots keep what the scene gave them.
    /// </summary>
    public void RefreshValues()
    {
        switch(this.charSlotType)
        {
            case CharSlotCategory.CoreStat:
                                
                SetCoreStat();

                break;
            case CharSlotCategory.Skill:

                SetSkillStat();

                break;
            case CharSlotCategory.Story:

                SetStory();

                break;
            case CharSlotCategory.Status:

                SetStatus();

                break;
            case CharSlotCategory.Faction:

                SetFaction();

                break;
            case CharSlotCategory.FactStat:

                SetFactStat();

                break;
        }
    }

    private void SetNullSprite()
    {
        this.image.sprite = nullSprite;
        this.image.color = disabledColour;
    }

    /// <summary>
    /// Returns the two story text keys, the first used as name and tooltip title and the second as
    /// tooltip body. Outside the CHARPANELS game state it returns two nulls and touches no UI.
    /// </summary>
    public string[] SetStory()
    {
        Sprite sprite = null;
        string[] storyReturn = new string[2];

        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.CHARPANELS)
        {
            return storyReturn;
        }

        CharBackstoryStat charStat = CharBackstoryStat.None;
        DelusionBooks.CharStoryStage charStage = DelusionBooks.CharStoryStage.Inactive;




        // Each stage pairs a stat from characterStats with a different DelusionBooks lookup: Youth
        // uses core stat stories, Career uses active skill stories and Downfall uses passive skill
        // stories. The sprite depends on both the stage and the stat.
        switch (this.typeIfStory)
        {
            case CharSlotStoryType.StoryYouth:

                charStage = DelusionBooks.CharStoryStage.Youth;
                charStat = MonoSingleton<DelusionStats>.Instance.characterStats.charStoryYouth;
                sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(MonoSingleton<DelusionBooks>.Instance.GetStatImage(charStage, charStat));               

                //the positive and negative versions
                storyReturn[0] = MonoSingleton<DelusionBooks>.Instance.GetCoreStatStory(charStat, true);
                storyReturn[1] = MonoSingleton<DelusionBooks>.Instance.GetCoreStatStory(charStat, false);
                break;

            case CharSlotStoryType.StoryCareer:

                charStage = DelusionBooks.CharStoryStage.Career;
                charStat = MonoSingleton<DelusionStats>.Instance.characterStats.charStoryCareer;
                sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(MonoSingleton<DelusionBooks>.Instance.GetStatImage(charStage, charStat));

                storyReturn[0] = MonoSingleton<DelusionBooks>.Instance.GetActiveSkillStory(charStat, true);
                storyReturn[1] = MonoSingleton<DelusionBooks>.Instance.GetActiveSkillStory(charStat, false);
                break;

            case CharSlotStoryType.StoryDownfall:

                charStage = DelusionBooks.CharStoryStage.Downfall;
                charStat = MonoSingleton<DelusionStats>.Instance.characterStats.charStoryDownfall;
                sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(MonoSingleton<DelusionBooks>.Instance.GetStatImage(charStage, charStat));

                storyReturn[0] = MonoSingleton<DelusionBooks>.Instance.GetPassiveSkillStory(charStat, true);
                storyReturn[1] = MonoSingleton<DelusionBooks>.Instance.GetPassiveSkillStory(charStat, false);
                break;
        }

        // With an unmatched typeIfStory both keys stay null, so GetText gives empty name and
        // tooltip text, and the image sprite is set to null.
        SetStoryValues(storyReturn[0], storyReturn[1], sprite);

        return storyReturn;
    }

    /// <summary>
    /// Builds "current / max" text for the three pools. If the current value is fractional, the int
    /// cast truncates it toward zero, so 37.8 with a max of 50 shows "37 / 50". Regen shows only
    /// its stat value. Status slots set neither a name nor a colour.
    /// </summary>
    private void SetStatus()
    {
        int statAmount = 0;
        string display = "";

        switch (this.typeIfStatus)
        {
            case CharSlotStatusType.Health:   

                statAmount = (int)MonoSingleton<DelusionStats>.Instance.characterStats.currentHealth;
                display = statAmount.ToString() + " / " + MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.GetValue().ToString();           
                SetStatusValues("HEALTH", "STAT_HEALTH", display);

                break;

            case CharSlotStatusType.Mana: 
                statAmount = (int)MonoSingleton<DelusionStats>.Instance.characterStats.currentMana;
                display = statAmount.ToString() + " / " + MonoSingleton<DelusionStats>.Instance.characterStats.maxMana.GetValue().ToString();               
                SetStatusValues("MANA", "STAT_MANA", display);

                break;

            case CharSlotStatusType.Stamina: 
                statAmount = (int)MonoSingleton<DelusionStats>.Instance.characterStats.currentStamina;
                display = statAmount.ToString() + " / " + MonoSingleton<DelusionStats>.Instance.characterStats.maxStamina.GetValue().ToString();               
                SetStatusValues("STAMINA", "STAT_STAMINA", display);

                break;

            case CharSlotStatusType.Regen: 

                display = MonoSingleton<DelusionStats>.Instance.characterStats.regen.GetValue().ToString();               
                SetStatusValues("REGEN", "STAT_REGEN", display);

                break;
        }
    }

    /// <summary>
    /// Returns the tooltip title and body after refreshing the faction. If the faction does not
    /// exist, SetFactionValues changes nothing, so the array repeats whatever contextTitle and
    /// contextString already held.
    /// </summary>
    public string[] SetFaction()
    {
        string[] returnArray = new string[2];

        SetFactionValues(typeIfFaction);

        returnArray[0] = contextTitle;
        returnArray[1] = contextString;

        return returnArray;
    }
    #endregion

    #region functions
    private void SetCoreStat()
    {       
    }

    /// <summary>
    /// Weapon slots go through SetWeaponDamage with a zero-based equipment slot; every other skill
    /// maps a pair of text keys to its Stat in characterStats.
    /// </summary>
    private void SetSkillStat()
    {
        switch (this.typeIfSkill)
        {
            case CharSlotSkillType.Armour:

                SetSkillValues("ARMOUR", "SKILL_ARMOUR", MonoSingleton<DelusionStats>.Instance.characterStats.armour);
                break;

            case CharSlotSkillType.Weapon1:

                SetWeaponDamage(0);
                break;

            case CharSlotSkillType.Weapon2:

                SetWeaponDamage(1);
                break;

            case CharSlotSkillType.Attack:

                SetSkillValues("ATTACK", "SKILL_ATTACK", MonoSingleton<DelusionStats>.Instance.characterStats.damage);
                break;

            case CharSlotSkillType.Defence:

                SetSkillValues("DEFENCE", "SKILL_DEFENCE", MonoSingleton<DelusionStats>.Instance.characterStats.defence);
                break;

            case CharSlotSkillType.Lockpick:

                SetSkillValues("LOCKPICK", "SKILL_LOCKPICK", MonoSingleton<DelusionStats>.Instance.characterStats.lockpick);
                break;

            case CharSlotSkillType.Agility:

                SetSkillValues("AGILITY", "SKILL_AGILITY", MonoSingleton<DelusionStats>.Instance.characterStats.agility);
                break;

            case CharSlotSkillType.Lore:

                SetSkillValues("LORE", "SKILL_LORE", MonoSingleton<DelusionStats>.Instance.characterStats.lore);
                break;

            case CharSlotSkillType.Cast:

                SetSkillValues("SPELLCAST", "SKILL_SPELLCAST", MonoSingleton<DelusionStats>.Instance.characterStats.casting);
                break;

            case CharSlotSkillType.Charm:

                SetSkillValues("CHARM", "SKILL_CHARM", MonoSingleton<DelusionStats>.Instance.characterStats.charm);
                break;

            case CharSlotSkillType.Barter:

                SetSkillValues("BARTER", "SKILL_BARTER", MonoSingleton<DelusionStats>.Instance.characterStats.barter);
                break;

        }
    }

    private void SetAmountText(int value)
    {
        if (this.amountText != null)
        {
            this.amountText.text = value.ToString();
        }
    }

    /// <summary>
    /// Returns an empty string for a null or empty key without asking DelusionTextFiles.
    /// </summary>
    private string GetText(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return "";
        }

        return MonoSingleton<DelusionTextFiles>.Instance.GetText(key);
    }

    /// <summary>
    /// Slot 1 gets the DAM_2 title and any other slot gets DAM_1. An empty slot, or an item whose
    /// ID is empty or Null_Item, shows nullSprite in transparentColour with no amount. Otherwise
    /// the item's sprite is shown, and the amount is the item's stat value passed through
    /// CalculateFullWeaponDamage. The tooltip text is set in every case.
    /// </summary>
    private void SetWeaponDamage(int slot)
    {
        ItemInstance itemInst = MonoSingleton<DelusionEquipment>.Instance.ReturnWeaponFromSlot(slot);

        if (slot == 1) 
        {
            contextTitle = GetText("DAM_2");
        }
        else
        {
            contextTitle = GetText("DAM_1");
        }
              
        contextString = GetText("WEAPON_DAMAGE");
        
        if (itemInst == null)
        {
            if (this.image != null)
            {
                this.image.sprite = nullSprite;
                this.image.color = transparentColour;
            }

            if (this.amountText != null)
            {
                this.amountText.text = "";
            }
        }
        else
        {
            //check it's not a blank item
            if (string.IsNullOrEmpty(itemInst.item.itemID) || itemInst.item.itemID == "Null_Item")
            {
                if (this.image != null)
                {
                    this.image.sprite = nullSprite;
                    this.image.color = transparentColour;
                }

                if (this.amountText != null)
                {
                    this.amountText.text = "";
                }
            }
            else
            {
                if (this.image != null)
                {
                    this.image.sprite = itemInst.ReturnItemSprite();
                }

                int stat = MonoSingleton<DelusionStats>.Instance.CalculateFullWeaponDamage(itemInst.ReturnStatValue());

                SetAmountText(stat);
            }
        }
    }

    /// <summary>
    /// stat must not be null, because GetValue is called on it directly. The amount is then
    /// coloured against its unbuffed value.
    /// </summary>
    private void SetSkillValues(string title, string context, Stat stat)
    {
        contextTitle = GetText(title);
        contextString = GetText(context);

        SetAmountText(stat.GetValue());

        if (this.amountText != null)
        {
            BuffColouredText(stat, amountText);
        }
    }

    /// <summary>
    /// Compares the buffed value with the unbuffed one: 8 against a base of 10 turns the text red,
    /// 12 against 10 turns it yellow, and 10 against 10 leaves it white.
    /// </summary>
    private void BuffColouredText(Stat stat, Text text)
    {
        if (stat.GetValue() < stat.GetValueNoBuffs())
        {
            text.color = badColour;
        }
        else if (stat.GetValue() > stat.GetValueNoBuffs())
        {
            text.color = goodColour;
        }
        else
        {
            text.color = normalColour;
        }
    }

    /// <summary>
    /// Status values arrive already formatted, so no colouring happens here.
    /// </summary>
    private void SetStatusValues(string title, string context, string value)
    {
        contextTitle = GetText(title);
        contextString = GetText(context);

        if (this.amountText != null)
        {
            this.amountText.text = value;
        }
    }

    /// <summary>
    /// title is used twice, as label text and as tooltip title, both through GetText; context
    /// becomes the tooltip body. The sprite is assigned even when it is null.
    /// </summary>
    private void SetStoryValues(string title, string context, Sprite newSprite)
    {
        Debug.Log("setting story values: nameText.text" + title);

        if (this.nameText != null)
        {
            this.nameText.text = GetText(title);
        }

        contextTitle = GetText(title);
        contextString = GetText(context);

        if (this.image != null)
        {
            this.image.sprite = newSprite;
        }

        
    }

    /// <summary>
    /// The faction name and description strings from DelusionRegions are treated as text keys and
    /// resolved through GetText, while the reputation text is shown as given. The amount colour
    /// follows reputation: Hated and Enemy get badColour, Friendly and Loved get goodColour, and
    /// any other standing gets normalColour.
    /// </summary>
    private void SetFactionValues(Factions faction)
    {
        // A missing faction returns before any UI or tooltip field is touched.
        if (!MonoSingleton<DelusionRegions>.Instance.CheckFactionExists(faction))
        {
            return;
        }

        string name = MonoSingleton<DelusionRegions>.Instance.GetFactionString(faction, false);
        string desc = MonoSingleton<DelusionRegions>.Instance.GetFactionString(faction, false, true);
        string repText = MonoSingleton<DelusionRegions>.Instance.GetFactionRepAsString(faction); 

        if (this.nameText != null)
        {
            this.nameText.text = GetText(name);
        }

        if (this.amountText != null)
        {
            this.amountText.text = repText;

            //set colour
            FactionReputations rep = MonoSingleton<DelusionRegions>.Instance.CheckFactionReputation(faction);

            switch (rep)
            {
                case FactionReputations.Hated:
                    this.amountText.color = badColour;
                    break;

                case FactionReputations.Enemy:
                    this.amountText.color = badColour;
                    break;

                case FactionReputations.Friendly:
                    this.amountText.color = goodColour;
                    break;

                case FactionReputations.Loved:
                    this.amountText.color = goodColour;
                    break;

                default:
                    this.amountText.color = normalColour;
                    break;
            }
        }

        contextTitle = GetText(name);
        contextString = GetText(desc);
    }

    /// <summary>
    /// Shows the count stored for factString, or "0" when GetFact reports the fact missing. Only
    /// the tooltip title is set; contextString keeps whatever it held.
    /// </summary>
    private void SetFactStat()
    {
        if (this.nameText != null)
        {           
            this.nameText.text = GetText(this.factTextID);
        }

        int factCount = 0;

        if (this.amountText != null)
        {
            if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(this.factString, out factCount))
            {
                this.amountText.text = factCount.ToString();
            }
            else
            {
                this.amountText.text = "0";
            }           
        }

        contextTitle = GetText(this.factTextID);
    }

    /// <summary>
    /// Fills unassigned references in the editor. image comes from the first child's Image, and
    /// GetChild(0) throws if there are no children. amountText is whichever Text is found first on
    /// this object or below it, which need not be the amount label. button comes from this object.
    /// </summary>
    protected virtual void OnValidate()
    {
        if (image == null)
        {
            image = gameObject.transform.GetChild(0).gameObject.GetComponent<Image>();
        }

        if (amountText == null)
        {
            amountText = gameObject.GetComponentInChildren<Text>();
        }

        if (button == null)
        {
            button = gameObject.GetComponent<Button>();
        }
    }

    protected virtual void OnDisable()
    {
        if (isPointerOver)
        {
            OnPointerExit(null);
        }
    }

    public virtual void OnItemChange()
    {
    }

    #endregion

    #region other funcs
    /// <summary>
    /// Hands the cached title and body to InfoContextual, and does nothing when no InfoContextual
    /// is assigned.
    /// </summary>
    private void ShowTooltip()
    {
        if (infoContextual == null)
        {
            return;
        }

       infoContextual.ShowGeneralTooltip(this.contextTitle, this.contextString);
    }
    #endregion

    #region interface implementation

    /// <summary>
    /// One value per slot kind; RefreshValues has a case for each.
    /// </summary>
    public enum CharSlotCategory
    {
        CoreStat,
        Skill,
        Story,
        Status,
        Faction,
        FactStat
    }

    public enum CharSlotStatType
    {
        Delusions,
        Might,
        Guile,
        Wisdom,
        Persona
    }

    public enum CharSlotSkillType
    {
        Armour,
        Weapon1,
        Weapon2,
        Attack,
        Defence,
        Lockpick,
        Agility,
        Lore,
        Cast,
        Charm,
        Barter
    }

    public enum CharSlotStoryType
    {
        StoryYouth,
        StoryCareer,
        StoryDownfall
    }

    public enum CharSlotStatusType
    {
        Health,
        Mana,
        Stamina,
        Regen
    }

    /// <summary>
    /// These event handlers have empty bodies, so pointer and selection events make no change to
    /// the slot.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }
    #endregion


}

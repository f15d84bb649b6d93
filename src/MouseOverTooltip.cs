/*
 * Supplies title and description text to an InfoContextual tooltip when this UI element is
 * hovered, clicked or selected, and hides the tooltip on deselect. Text is recomputed on enable
 * and whenever the text-file singleton raises RefreshMenuText, but only while the game is in the
 * CHARPANELS state. A buff icon takes priority over a stat slot, which takes priority over the two
 * localization keys.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class MouseOverTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerClickHandler
{
    public InfoContextual infoContextual;
    public string titleKey;
    public string descriptionKey;
    string titleStr;
    string descriptionStr;

    /// <summary>
    /// Either of these replaces the key-based text entirely, because RefreshText returns right
    /// after handling it.
    /// </summary>
    [Header("Warning: assigning these will override other values.")]
    public CharStatSlot charStatSlot;
    public BuffCooldownIcon buffIcon;


    // LifeCycle -------------------

    void Start()
    {
        // Subscribes here and unsubscribes in OnDestroy so a destroyed tooltip is not called back
        // on later text refreshes; both sides tolerate a missing singleton.
        if(MonoSingleton<DelusionTextFiles>.Instance != null)
            MonoSingleton<DelusionTextFiles>.Instance.RefreshMenuText += RefreshText;
    }

    private void OnDestroy()
    {
        if (MonoSingleton<DelusionTextFiles>.Instance != null)
            MonoSingleton<DelusionTextFiles>.Instance.RefreshMenuText -= RefreshText;
    }

    private void OnEnable()
    {
        if (infoContextual != null)
        {
            RefreshText();
        }
    }

    // Methods ------------------

    void RefreshText()
    {
        // Outside the character panels the previous strings are kept unchanged, so a stale or null
        // title can be shown.
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.CHARPANELS)
            return;

        if (buffIcon != null)
        {
            CalculateBuffSlot();
            return;
        }

        if (charStatSlot != null)
        {
            CalculateCharStatSlot();
            return;
        }

        if (!string.IsNullOrEmpty(titleKey))
        {
            titleStr = GetString(titleKey);
        }
        if (!string.IsNullOrEmpty(descriptionKey))
        {
            descriptionStr = GetString(descriptionKey);
        }
    }

    public void CalculateBuffSlot()
    {
        titleStr = buffIcon.titleText;
        descriptionStr = buffIcon.infoText;
    }

    void CalculateCharStatSlot()
    {
        // Starting from an empty array means a slot that yields fewer than two strings leaves the
        // current title and description as they were.
        string[] strings = new string[0];

        // story
        if (charStatSlot.charSlotType == CharStatSlot.CharSlotCategory.Story)
        {
            strings = charStatSlot.SetStory();

            // Story slots return text keys that still need lookup, while faction slots return
            // final text that is used as is.
            if (strings.Length > 1)
            {
                titleStr = GetString(strings[0]);
                descriptionStr = GetString(strings[1]);
                return;
            }
        }
        // faction
        else if (charStatSlot.charSlotType == CharStatSlot.CharSlotCategory.Faction)
        {
            strings = charStatSlot.SetFaction();

            // for  factions, the strings are already generated.
            if (strings.Length > 1)
            {
                titleStr = strings[0];
                descriptionStr = strings[1];
            }
        }        
    }

    /// <summary>
    /// Returns null instead of an empty string when a key is missing, after logging an error, so
    /// the tooltip receives null for that field.
    /// </summary>
    string GetString(string key)
    {
        string str = MonoSingleton<DelusionTextFiles>.Instance.GetText(key);
        if (string.IsNullOrEmpty(str)) {
            Debug.LogError("Error - MouseOverTooltip.GetString can't get tooltip text string with key: " + key);
            return null;
        }

        return str;
    }

    void ShowTooltipData()
    {
        // Passes whatever the last RefreshText stored, which may be null when a key was missing.
        infoContextual.ShowGeneralTooltip(titleStr, descriptionStr);        
    }
    void HideTooltipData()
    {
        infoContextual.HideTooltip();
    }

    // EventSystem Handler Callbacks --------------------------

    public void OnSelect(BaseEventData eventData)
    {
        ShowTooltipData();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        HideTooltipData();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ShowTooltipData();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowTooltipData();
    }

    /// <summary>
    /// Leaving with the pointer does not hide the tooltip; only OnDeselect calls HideTooltipData.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
    }
}

/*
 * Fills one buff icon for a buff ID. The title and info text come from DelusionBuffs (called with
 * true, then false), the slider shows the cooldown against its maximum, and the sprite is
 * replaced.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuffCooldownIcon : MonoBehaviour
{
    public Slider cooldownSlider;
    public Image buffSprite;
    public string titleText;
    public string infoText;
    public MouseOverTooltip tooltip;

    public void UpdateIcon(string buffID, float sliderMax, float sliderCurrent, Sprite newSprite)
    {
        titleText = MonoSingleton<DelusionBuffs>.Instance.GetBuffContextText(buffID, true);
        infoText = MonoSingleton<DelusionBuffs>.Instance.GetBuffContextText(buffID, false);
        cooldownSlider.maxValue = sliderMax;
        cooldownSlider.value = sliderCurrent;
        buffSprite.sprite = newSprite;
        // The tooltip is optional. When one is set, it gets a reference back to this icon before
        // its slot is recalculated.
        if (tooltip != null) 
        {
            tooltip.buffIcon = this;
            tooltip.CalculateBuffSlot(); 
        }

    }

}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One summon's HUD entry: icon, name, a bar (health, or charm left for a charmed creature) and
/// debuff icons.
/// </summary>
public class SummonUI : MonoBehaviour
{
    public Image icon;
    public Text nameText;
    public Slider healthSlider;
    public GameObject charmIcon;
    public GameObject burnIcon;
    public GameObject poisonIcon;
    public GameObject slowIcon;

    public void Setup(Sprite iconSprite, string displayName, bool isCharm)
    {
        icon.sprite = iconSprite;
        nameText.text = displayName;
        charmIcon.SetActive(isCharm);
    }

    public void SetHealth(int current, int max)
    {
        healthSlider.maxValue = max;
        healthSlider.value = current;
    }

    public void SetBurnDebuff(bool isOn)
    {
        burnIcon.SetActive(isOn);
    }

    public void SetPoisonDebuff(bool isOn)
    {
        poisonIcon.SetActive(isOn);
    }

    public void SetSlowDebuff(bool isOn)
    {
        slowIcon.SetActive(isOn);
    }
}

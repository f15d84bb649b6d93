/*
 * Holds a character-creation button's header image and four TextMeshPro labels, and overwrites
 * them on request. UpdateText writes its four strings to the labels in argument order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ButtonCharCreation : MonoBehaviour
{
    public Image headerImage;
    public TextMeshProUGUI storyTitle;
    public TextMeshProUGUI storyText;
    public TextMeshProUGUI statTitle;
    public TextMeshProUGUI statText;

    public void UpdateImage(Sprite newSprite)
    {
        headerImage.sprite = newSprite;
    }

    public void UpdateText(string title, string story, string stat, string desc)
    {
        storyTitle.text = title;
        storyText.text = story;
        statTitle.text = stat;
        statText.text = desc;
    }
}

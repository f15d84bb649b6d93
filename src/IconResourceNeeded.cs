/*
 * Shows one required resource as an icon with a current/needed count, such as 2/5. A highlight is
 * visible only when requirementsMet is true, and hiding sets the container alpha to 0 without
 * deactivating the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconResourceNeeded : MonoBehaviour
{
    public CanvasGroup containerGroup;
    public CanvasGroup selectedImage;
    public Image itemImage;
    public Text itemText;

    public void DisableIcon()
    {
        containerGroup.alpha = 0;
    }

    public void EnableIcon(Sprite newSprite, int newValue, int currentValue, bool requirementsMet)
    {
        containerGroup.alpha = 1;

        // A null sprite keeps the image that was assigned before.
        if (newSprite != null)
        {
            itemImage.sprite = newSprite;
        }

        itemText.text = currentValue.ToString() + "/" + newValue.ToString();

        if (requirementsMet)
        {
            selectedImage.alpha = 1;
        }
        else
        {
            selectedImage.alpha = 0;
        }
    }
}

/*
 * EnableFlashes shows two red overlays at full alpha. Update then lowers each one by the frame
 * time, so both fade out in about one second.
 */
using UnityEngine;

public class StaminaUI_FlashRed : MonoBehaviour
{
    public CanvasGroup redFlash1;
    public CanvasGroup redFlash2;

    void Update()
    {
        ReduceAlpha(redFlash1);
        ReduceAlpha(redFlash2);
    }

    void ReduceAlpha(CanvasGroup alphaGroup)
    {
        if (alphaGroup.alpha > 0)
        {
            alphaGroup.alpha -= Time.deltaTime;
        }
    }

    public void EnableFlashes()
    {
        redFlash1.gameObject.SetActive(true);
        redFlash1.alpha = 1;
        redFlash2.gameObject.SetActive(true);
        redFlash2.alpha = 1;
    }
}

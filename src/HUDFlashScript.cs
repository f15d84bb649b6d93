/*
 * Fades full-screen HUD overlays. The red and white flashes jump to full alpha when enabled, then
 * fade by the frame time, so from 1 they reach 0 in about one second. The black overlay fades in
 * while the player is crouched and fades out otherwise, at the same rate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUDFlashScript : MonoBehaviour
{
    public CanvasGroup redFlashScreen;
    public CanvasGroup whiteFlashScreen;
    public CanvasGroup blackFlashScreen;

    private bool delayWhiteFlash;

    void Update()
    {
        if (redFlashScreen.alpha > 0)
        {
            redFlashScreen.alpha -= Time.deltaTime;
        }

        // While delayWhiteFlash is set, the white overlay holds at full alpha. DelayedWhiteFlash
        // sets it for 0.5 seconds, after which the normal fade resumes.
        if(whiteFlashScreen.alpha > 0 && !delayWhiteFlash)
        {
            whiteFlashScreen.alpha -= Time.deltaTime;
        }

        // Crouch state is read every frame from the DelusionPlayerActions singleton, so that
        // instance must exist while this runs.
        if (DelusionPlayerActions.Instance.isCrouched && blackFlashScreen.alpha < 1)
        {
            blackFlashScreen.alpha += Time.deltaTime;
        }
        else if (!DelusionPlayerActions.Instance.isCrouched && blackFlashScreen.alpha > 0)
        {
            blackFlashScreen.alpha -= Time.deltaTime;
        }
    }

    public void EnableRedFlash()
    {
        redFlashScreen.gameObject.SetActive(true);
        redFlashScreen.alpha = 1;
    }

    public void EnableWhiteFlash()
    {
        whiteFlashScreen.gameObject.SetActive(true);
        whiteFlashScreen.alpha = 1;
    }

    IEnumerator DelayedWhiteFlash()
    {
        whiteFlashScreen.alpha = 1;
        delayWhiteFlash = true;
        yield return new WaitForSeconds(0.5f);
        delayWhiteFlash = false;
    }
}

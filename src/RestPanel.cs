/*
 * Each time the rest panel is enabled, it resets all four rest-time buttons to usable and their
 * images to full alpha. It then disables the button for the current time of day and dims its image
 * to half alpha, so the player cannot rest until the time it already is.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestPanel : MonoBehaviour
{
    public Button dawnButton;
    public Button noonButton;
    public Button duskButton;
    public Button nightButton;

    public Image dawn;
    public Image noon;
    public Image dusk;
    public Image night;

    private void OnEnable()
    {
        DisableCurrentTimeBtn();
    }

    // sets the button disable for the current rest time.
    private void DisableCurrentTimeBtn()
    {
        // The reset comes first so a button disabled on an earlier opening becomes usable again.
        EnableAllButtons();

        // Noon, Dusk and Night have their own cases; every other value, Dawn included, falls to
        // default and disables the dawn button.
        switch (DelusionDayNight.Instance.typeOfDay)
        {
            case TypeOfDay.Noon:
                // Disabling the Button component stops it taking clicks, and the dimmed image
                // shows that it is unavailable.
                noonButton.enabled = false;
                SetAlpha(noon, 0.5f);
                break;
            case TypeOfDay.Dusk:
                duskButton.enabled = false;
                SetAlpha(dusk, 0.5f);
                break;
            case TypeOfDay.Night:
                nightButton.enabled = false;
                SetAlpha(night, 0.5f);
                break;
            default:
                dawnButton.enabled = false;
                SetAlpha(dawn, 0.5f);
                break;
        }
    }

    private void EnableAllButtons()
    {
        dawnButton.enabled = true;
        noonButton.enabled = true;
        duskButton.enabled = true;
        nightButton.enabled = true;
        SetAlpha(dawn, 1f);
        SetAlpha(noon, 1f);
        SetAlpha(dusk, 1f);
        SetAlpha(night, 1f);
    }

    // sets the alpha of the current selected sprite
    void SetAlpha(Image image, float alpha)
    {
        // Alpha is kept within 0 to 1, so for example 1.5 becomes 1.
        alpha = Mathf.Clamp(alpha, 0f, 1f);

        Color tmpColor = image.color;
        tmpColor.a = alpha;
        image.color = tmpColor;
    }
}

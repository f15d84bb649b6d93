/*
 * A resolution button in one of two roles. As a selector, it applies its stored Resolution through
 * the settings singleton and labels itself "width x height". As the root menu entry, it opens the
 * resolution screen instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonResolution : MonoBehaviour
{
    public ResolutionButtonType resButtonType;
    public Text textField;
    public Resolution resolution;

    void OnEnable()
    {
    }

    public void GenerateText()
    {
        Debug.Log(resolution.ToString());
        // For example, a width of 1920 and a height of 1080 give "1920 x 1080".
        string newText = resolution.width + " x " + resolution.height;
        textField.text = newText;
    }

    public void ChooseResolution()
    {
        // Any type other than ResolutionSelector, currently only RootMenuButton, opens the
        // selector screen.
        if (resButtonType == ResolutionButtonType.ResolutionSelector)
        {
            // Switch Resolution
            MonoSingleton<DelusionSettings>.Instance.SetResolution(resolution);
        }
        else
        {
            // Open Resolution Selector
            MonoSingleton<DelusionMenu>.Instance.ActivateResolutionScreen();
        }
    }

    public enum ResolutionButtonType
    {
        ResolutionSelector,
        RootMenuButton
    }
}

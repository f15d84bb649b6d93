/*
 * Fills the Text component on this object with the localised string for key. This happens on
 * start, on each enable, and whenever DelusionTextFiles raises RefreshMenuText.
 * LocalisedMenuTextData and LocalisationMenuItem hold key and value pairs in serializable form.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LocalisedMenuText : MonoBehaviour
{
    public string key;

    void Start()
    {
        if (MonoSingleton<DelusionTextFiles>.Instance != null)
        {
            MonoSingleton<DelusionTextFiles>.Instance.RefreshMenuText += RefreshText;
        }

        RefreshText();
    }

    private void OnEnable()
    {
        RefreshText();
    }

    void OnDestroy()
    {
        if (MonoSingleton<DelusionTextFiles>.Instance != null)
        {
            MonoSingleton<DelusionTextFiles>.Instance.RefreshMenuText -= RefreshText;
        }
    }

    private void RefreshText()
    {
        var textField = GetComponent<Text>();
        // When no text exists for the key, the label keeps whatever it already shows.
        if (MonoSingleton<DelusionTextFiles>.Instance.GetText(key) != null)
        {
            textField.text = MonoSingleton<DelusionTextFiles>.Instance.GetText(key);
        }
    }
}

#region Serializable Objects

[Serializable]
public class LocalisedMenuTextData
{
    public LocalisationMenuItem[] menuTextItems;
}

[Serializable]
public class LocalisationMenuItem
{
    public string key;
    public string value;
}

#endregion

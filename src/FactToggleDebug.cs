/*
 * Debug usable that flips a named boolean fact in the save data. Both start-up and each use read
 * the stored value into factValue, and a use then inverts it, writes it back and logs it to the
 * console.
 */
using UnityEngine;

// toggles a fact bool when used.
public class FactToggleDebug : UsableBase
{
    public string factToToggle;
    public bool factValue;

    public override void OnStart()
    {
        base.OnStart();
        CheckFactBool();
    }

    public override void PlayerUse()
    {
        base.PlayerUse();
        ActivateObject();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        ToggleFact();
    }

    private void ToggleFact()
    {
        // Re-reading first makes the flip depend on the saved fact rather than on a stale
        // inspector value.
        CheckFactBool();
        factValue = !factValue;
        DelusionSave.Instance.Facts.SetFact(factToToggle, factValue);
        DelusionNote.Instance.ConsoleLine("factToToggle: " + factValue);
    }

    private void CheckFactBool()
    {
        DelusionSave.Instance.Facts.GetFact(factToToggle, out factValue);
    }
}

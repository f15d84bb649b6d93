/*
 * Accept resets all input overrides through the input singleton before closing; cancel only closes
 * the screen.
 */
using UnityEngine;

public class ConfirmPanel_ResetControls : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_RESET");
    }

    public override void OnCancel()
    {
        base.OnCancel();
    }

    public override void OnAccept()
    {
        MonoSingleton<DelusionInput>.Instance.ResetAllOverrides();
        base.OnAccept();
    }
}

/*
 * Return-to-title confirmation. Accept saves unless debugMode is set, calls ReturnToTitle, and
 * then closes the screen.
 */
using UnityEngine;

public class ConfirmPanel_ReturnToTitle : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_TITLE");
    }

    public override void OnAccept()
    {
        if (!MonoSingleton<DelusionManager>.Instance.debugMode)
        {
            MonoSingleton<DelusionSave>.Instance.Save();
        }

        MonoSingleton<DelusionManager>.Instance.ReturnToTitle();
        base.OnAccept();
    }
}

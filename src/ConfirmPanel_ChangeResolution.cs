/*
 * Resolution confirmation. Cancel calls RevertResolution and accept calls KeepResolution, each
 * before the base closes the screen.
 */
using UnityEngine;

public class ConfirmPanel_ChangeResolution : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_RESOLUTION");
    }

    public override void OnCancel()
    {
        MonoSingleton<DelusionSettings>.Instance.RevertResolution();
        base.OnCancel();
    }

    public override void OnAccept()
    {
        MonoSingleton<DelusionSettings>.Instance.KeepResolution();
        base.OnAccept();
    }
}

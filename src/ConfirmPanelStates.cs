/*
 * Base for confirm-dialog states. OnStart sets a default localized prompt that subclasses replace,
 * and both cancel and accept close the confirm screen by default.
 */
using UnityEngine;

public abstract class ConfirmPanelStates
{
    public string messageText;

    public virtual void OnStart()
    {
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_SURE");
    }

    public virtual void OnCancel()
    {
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
    }

    public virtual void OnAccept()
    {
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
    }
}

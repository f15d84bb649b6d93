/*
 * Quit confirmation that saves before calling Application.Quit. In the editor Application.Quit has
 * no effect, so the log and screen close still run there.
 */
using UnityEngine;

public class ConfirmPanel_QuitGame : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_QUIT");
    }

    public override void OnCancel()
    {
        base.OnCancel();
    }

    public override void OnAccept()
    {
        MonoSingleton<DelusionSave>.Instance.Save();
        Application.Quit();
        Debug.Log("Quitting the game");

        base.OnAccept();
    }
}

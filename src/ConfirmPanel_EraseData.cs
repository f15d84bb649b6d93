/*
 * Confirms erasing the save slot given to the constructor. OnStart picks the localized prompt for
 * that slot.
 */
using UnityEngine;

public class ConfirmPanel_EraseData : ConfirmPanelStates
{
    private SaveSlot eraseSlot;

    public ConfirmPanel_EraseData(SaveSlot slot)
    {
        eraseSlot = slot;
    }

    public override void OnStart()
    {
        base.OnStart();
        // This placeholder stays only for slots other than Save1 to Save3, which also log an error
        // below.
        messageText = "Erase Data? [Warning: No Slot]";

        switch (eraseSlot)
        {
            case SaveSlot.Save1:
                messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_ERASE_ONE");
                break;

            case SaveSlot.Save2:
                messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_ERASE_TWO");
                break;

            case SaveSlot.Save3:
                messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_ERASE_THREE");
                break;

            default:
                Debug.LogError("Slot is NONE");
                break;
        }
    }

    public override void OnAccept()
    {
        // Order matters here: the slot is erased, then the load screen opens, and only then does
        // the confirm screen close.
        MonoSingleton<DelusionSave>.Instance.EraseData(eraseSlot);
        MonoSingleton<DelusionMenu>.Instance.ActivateLoadScreen();
        base.OnAccept();
    }
}

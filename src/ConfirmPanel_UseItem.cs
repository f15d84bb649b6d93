/*
 * Journal-item confirmation. The prompt key comes from itemToUseFromJournalNote, and accept calls
 * ConfirmJournalItem before the screen closes.
 */
using UnityEngine;

public class ConfirmPanel_UseItem : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();

        string textRef = MonoSingleton<DelusionInventory>.Instance.itemToUseFromJournalNote;

        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText(textRef);
    }

    public override void OnCancel()
    {
        base.OnCancel();
    }

    public override void OnAccept()
    {
        MonoSingleton<DelusionInventory>.Instance.ConfirmJournalItem();
        base.OnAccept();
    }
}

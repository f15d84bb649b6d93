/*
 * Single-item buy confirmation. The prompt joins localized text with the current price, e.g.
 * "[CONFIRM_BUY] 50 [NOTE_COIN?]". Accept closes the screen, then calls FinishBuyItem with false.
 */
using UnityEngine;

public class ConfirmPanel_Buy : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_BUY") + " " + 
            MonoSingleton<DelusionInventory>.Instance.currentPrice + " " + MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_COIN?");
    }

    public override void OnAccept()
    {
        base.OnAccept();
        MonoSingleton<DelusionInventory>.Instance.FinishBuyItem(false);
    }
}

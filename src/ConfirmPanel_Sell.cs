/*
 * Single-item sell confirmation. The prompt joins localized text with the current price; accept
 * closes the screen and calls FinishSellItem with false.
 */
using UnityEngine;

public class ConfirmPanel_Sell : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_SELL") + " " + 
            MonoSingleton<DelusionInventory>.Instance.currentPrice + " " + MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_COIN?");
    }

    public override void OnAccept()
    {
        base.OnAccept();
        MonoSingleton<DelusionInventory>.Instance.FinishSellItem(false);
    }
}

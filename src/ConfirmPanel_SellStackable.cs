/*
 * Multi-sell confirmation. Unlike the stackable buy, accept runs no check before closing and
 * calling FinishSellItem with true.
 */
using UnityEngine;

public class ConfirmPanel_SellStackable : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_SELL_MULTI");
    }

    public override void OnAccept()
    {
        base.OnAccept();
        MonoSingleton<DelusionInventory>.Instance.FinishSellItem(true);
    }
}

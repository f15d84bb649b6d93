/*
 * Multi-buy confirmation. Accept first checks CanAffordStackableAmount.
 */
using UnityEngine;

public class ConfirmPanel_BuyStackable : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_BUY_MULTI");
    }

    public override void OnAccept()
    {
        // If the player cannot afford it, only a no-coin note is shown; base.OnAccept is skipped,
        // so the confirm screen stays open.
        if (MonoSingleton<DelusionInventory>.Instance.CanAffordStackableAmount())
        {
            base.OnAccept();
            MonoSingleton<DelusionInventory>.Instance.FinishBuyItem(true);
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCoins", "NOTE_NO_COIN", false);
        }
    }
}

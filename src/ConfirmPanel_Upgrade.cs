/*
 * Upgrade confirmation. The prompt appends the name of tempUpgradedItem and "?", so that item must
 * be set before OnStart runs.
 */
using UnityEngine;

public class ConfirmPanel_Upgrade : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();
        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("CONFIRM_UPGRADE") +
            " " + MonoSingleton<DelusionInventory>.Instance.tempUpgradedItem.ReturnItemName() + "?";
    }

    public override void OnAccept()
    {
        base.OnAccept();
        MonoSingleton<DelusionInventory>.Instance.FinishUpgradeSelection();
    }
}

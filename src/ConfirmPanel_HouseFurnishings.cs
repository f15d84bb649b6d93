/*
 * Furnishing confirmation. The prompt depends on the player-house panel's pendingFurnishUpgrade,
 * and accept closes the screen before calling UpgradeFurniture.
 */
using UnityEngine;

public class ConfirmPanel_HouseFurnishings : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();

        // The four named states each have their own text; any other FurnishState value falls
        // through to the generic furnishing prompt.
        switch (MonoSingleton<DelusionCharPanels>.Instance.GetPlayerHousePanelScript().pendingFurnishUpgrade)
        {
            case FurnishState.union:
                messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("HOUSE_CONFIRM_UNION");
                break;
            case FurnishState.outlaw:
                messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("HOUSE_CONFIRM_OUTLAW");
                break;
            case FurnishState.endless:
                messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("HOUSE_CONFIRM_ENDLESS");
                break;
            case FurnishState.clockwork:
                messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("HOUSE_CONFIRM_CWK");
                break;

            default:
                messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText("HOUSE_CONFIRM_FURNISH");
                break;
        }
    }

    public override void OnAccept()
    {
        base.OnAccept();
        // The panel is fetched again at accept time, so the upgrade uses its state at that moment.
        MonoSingleton<DelusionCharPanels>.Instance.GetPlayerHousePanelScript().UpgradeFurniture();
    }
}

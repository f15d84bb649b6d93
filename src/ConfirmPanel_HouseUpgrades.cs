/*
 * House-section confirmation. The panel's pendingSectionUpgradeText is used as a text-file key for
 * the prompt, and accept closes the screen before calling UpgradeHouseSection.
 */
using UnityEngine;

public class ConfirmPanel_HouseUpgrades : ConfirmPanelStates
{
    public override void OnStart()
    {
        base.OnStart();

        PlayerHousePanel playerHousePanel = MonoSingleton<DelusionCharPanels>.Instance.GetPlayerHousePanelScript();

        messageText = MonoSingleton<DelusionTextFiles>.Instance.GetText(playerHousePanel.pendingSectionUpgradeText);
    }

    public override void OnAccept()
    {
        base.OnAccept();
        MonoSingleton<DelusionCharPanels>.Instance.GetPlayerHousePanelScript().UpgradeHouseSection();
    }
}

/*
 * Refreshes DelusionTextFiles text on start, and forwards return-to-title, reset-controls and quit
 * requests to DelusionMenu, which opens the matching confirmation.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCanvas : MonoBehaviour
{
    void Start()
    {
        MonoSingleton<DelusionTextFiles>.Instance.RefreshText();
    }

    public void ReturnTitle()
    {
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirm_ReturnTitle();
    }

    public void ResetControls()
    {
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirm_ResetControls();
    }

    public void Quit()
    {
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirm_Quit();    
    }
}

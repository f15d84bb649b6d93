/*
 * Starts the credits by fading to the credits scene, then closes the menu canvas and the scope
 * screen.
 */
using UnityEngine;

public class CreditScreenOption : MonoBehaviour
{
    public void RollCredits()
    {
        DelusionSceneControl sceneControl = MonoSingleton<DelusionSceneControl>.instance;
        sceneControl.FadeAndLoadScene(sceneControl.creditsScene);
        MonoSingleton<DelusionGUI>.Instance.ToggleMenuCanvas(DelusionGUI.MenuState.inactive, false);
        MonoSingleton<DelusionGUI>.Instance.ToggleScopeScreen(false);
    }
}

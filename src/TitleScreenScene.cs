/*
 * On title scene start, resets the GUI and the game manager, reloads settings, and refreshes the
 * menu text one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem.UI;

public class TitleScreenScene : MonoBehaviour
{
    // LifeCycle Methods ------------------------------

    void Start()
    {
        MonoSingleton<DelusionGUI>.Instance.Restart();
        MonoSingleton<DelusionManager>.Instance.GameReset();

        MonoSingleton<DelusionSettings>.Instance.LoadSettings(); // normally happens at start, so need to call here

        StartCoroutine(DelayedRefresh());
    }

    IEnumerator DelayedRefresh()
    {
        // Waits one frame so the other objects' Start methods have run before the text refresh.
        yield return 1;
        MonoSingleton<DelusionTextFiles>.Instance.RefreshText();
    }
}

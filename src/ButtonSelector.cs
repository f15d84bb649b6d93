/*
 * Gives this button gamepad focus when nothing usable is selected. It reacts to gamepad direction
 * input and, while a gamepad is active, to GUI changes. It becomes the EventSystem selection only
 * when the current selection is null or inactive, and only when the current menu and
 * confirm-screen state allow this kind of button. Handlers are added on enable and removed on
 * disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSelector : MonoBehaviour
{
    public bool isMenuButton;
    public bool isConfirmButton;

    /// <summary>
    /// Start removes any copy added by OnEnable before subscribing, so SelectMe is held once;
    /// unsubscribing in OnDisable removes it.
    /// </summary>
    void Start()
    {
        MonoSingleton<DelusionInput>.Instance.GamepadDirectionsMoved -= SelectMe;
        MonoSingleton<DelusionInput>.Instance.GamepadDirectionsMoved += SelectMe;
    }

    void OnEnable()
    {
        MonoSingleton<DelusionInput>.Instance.GamepadDirectionsMoved += SelectMe;
        MonoSingleton<DelusionGUI>.Instance.OnGUIChange += GUIChanged;
        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 the DefaultSelect call
        // after it does not run until time resumes.
        StartCoroutine(DelayedSelect());
    }

    IEnumerator DelayedSelect()
    {
        yield return new WaitForSeconds(0.1f);
        DefaultSelect();
    }

    private void OnDisable()
    {
        // Was having null refs when leaving game, so now check these properties first
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.GamepadDirectionsMoved -= SelectMe;
        }

        if (MonoSingleton<DelusionGUI>.Instance != null)
        {
            MonoSingleton<DelusionGUI>.Instance.OnGUIChange -= GUIChanged;
        }
    }

    /// <summary>
    /// Both checks apply together. Under an open menu a button needs isMenuButton, and under the
    /// confirm screen it needs isConfirmButton. A confirm button shown over an open menu therefore
    /// needs both flags.
    /// </summary>
    private bool CheckIfApplicable()
    {
        if (MonoSingleton<DelusionGUI>.Instance.menuState != DelusionGUI.MenuState.inactive)
        {
            if (!isMenuButton)
            {
                return false;
            }
        }

        if (MonoSingleton<DelusionMenu>.Instance.confirmScreenActive)
        {
            if (!isConfirmButton)
            {
                return false;
            }
        }

        return true;
    }

    private void GUIChanged()
    {
        // GUI changes move focus only while a gamepad is active; direction events call SelectMe
        // directly without this check.
        if (!MonoSingleton<DelusionInput>.Instance.CheckGamepadActive())
        {
            return;
        }

        SelectMe();
    }

    private void SelectMe()
    {
        if (!CheckIfApplicable())
        {
            return;
        }

        // Never takes focus from an active selected object; it only fills an empty or hidden
        // selection. The activeInHierarchy check on this object keeps a hidden button from being
        // selected.
        if (EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.activeInHierarchy)
        {
            if (gameObject.activeInHierarchy)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    private void DefaultSelect()
    {
    }
}

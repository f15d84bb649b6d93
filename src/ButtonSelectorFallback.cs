/*
 * A fallback focus target. It selects itself only when a watched button was the last or current
 * selection and the selection is now empty or inactive, for example after the watched button's
 * panel closes. Update records the last non-null selection every frame. The same menu and
 * confirm-screen gating as ButtonSelector decides whether this object may take focus at all.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSelectorFallback : MonoBehaviour
{
    public bool isMenuButton;
    public bool isConfirmButton;

    public GameObject buttonToWatch;
    /// <summary>
    /// Overwritten every frame by Update with the last non-null selection, so any value set in the
    /// inspector does not last.
    /// </summary>
    public GameObject lastSelectedGameObject;

    /// <summary>
    /// Subscribes in both Start and OnEnable; Start removes any earlier subscription first so each
    /// handler runs once per event.
    /// </summary>
    void Start()
    {
        MonoSingleton<DelusionInput>.Instance.GamepadDirectionsMoved -= SelectMe;
        MonoSingleton<DelusionInput>.Instance.GamepadDirectionsMoved += SelectMe;
        MonoSingleton<DelusionGUI>.Instance.OnGUIChange -= GUIChanged;
        MonoSingleton<DelusionGUI>.Instance.OnGUIChange += GUIChanged;
    }

    /// <summary>
    /// Adds both handlers again; on the first enable, Start then removes one copy of each.
    /// </summary>
    void OnEnable()
    {
        MonoSingleton<DelusionInput>.Instance.GamepadDirectionsMoved += SelectMe;
        MonoSingleton<DelusionGUI>.Instance.OnGUIChange += GUIChanged;
    }

    private void OnDisable()
    {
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
    /// Null selections are skipped, so the record still names the watched button after the
    /// EventSystem clears its selection.
    /// </summary>
    private void Update()
    {
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        }
    }

    private void GUIChanged()
    {
        if (!MonoSingleton<DelusionInput>.Instance.CheckGamepadActive())
        {
            return;
        }

        SelectMe();
    }

    /// <summary>
    /// Returns early when a menu is open and this is not a menu button, or when the confirm screen
    /// is up and this is not a confirm button.
    /// </summary>
    private void SelectMe()
    {
        // CHECK APPLICABLE

        if (MonoSingleton<DelusionGUI>.Instance.menuState != DelusionGUI.MenuState.inactive)
        {
            if (!isMenuButton)
            {
                return;
            }
        }

        if (MonoSingleton<DelusionMenu>.Instance.confirmScreenActive)
        {
            if (!isConfirmButton)
            {
                return;
            }
        }

        // SELECT ME

        if (lastSelectedGameObject == buttonToWatch || EventSystem.current.currentSelectedGameObject == buttonToWatch)
        {
            // For example, if the watched button was selected and then became inactive,
            // lastSelectedGameObject still equals it and the current selection is inactive, so
            // this object takes focus. If the watched button is still selected and active, nothing
            // changes.
            if (EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.activeInHierarchy)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }
}

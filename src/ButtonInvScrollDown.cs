using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Scrolls the inventory down when this button is selected and down is pressed.
/// </summary>
public class ButtonInvScrollDown : MonoBehaviour
{
    private float buttonTimer = 0;
    public bool isDialogueBtn;
    bool selectedLastFrame; //state of button last frame

    void Start()
    {
        MonoSingleton<DelusionInput>.Instance.DirectionMovedDown += OnMove;
        MonoSingleton<DelusionInput>.Instance.UIDownInstant += MoveInstant;
    }

    private void OnDestroy()
    {
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.DirectionMovedDown -= OnMove;
            MonoSingleton<DelusionInput>.Instance.UIDownInstant -= MoveInstant;
        }
    }

    /// <summary>
    /// The timer counts real time, so it still runs while the game is paused.
    /// </summary>
    void Update()
    {

        //I put this here because OnDSelect is weird and doesnt work at the loading/startup frames.
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        { buttonTimer += Time.unscaledDeltaTime; }
        if (EventSystem.current.currentSelectedGameObject != gameObject)
        { buttonTimer = 0; }
        // Recorded after the timer update; MoveInstant needs the button already selected in the
        // previous frame so the press that selected it does not also scroll.
        selectedLastFrame = EventSystem.current.currentSelectedGameObject == gameObject;

    }

    //added this function in case the action is called a the exact frame we are on, otherwise this
    //segment of the code wont't be called until next frame, causing a delay
    void MoveInstant()
    {
        if (EventSystem.current.currentSelectedGameObject == gameObject && selectedLastFrame)
        {
            ScrollLogic();
        }
    }

    public void OnMove()
    {
        // Held input scrolls only after 0.3 s of selection, and the timer resets after each
        // scroll, giving at most one scroll per 0.3 s.
        if (buttonTimer < 0.3f) { return; }

        if (EventSystem.current.currentSelectedGameObject == gameObject && MonoSingleton<DelusionInventory>.Instance.scrollDownPossible)
        {
            ScrollLogic();
        }
    }

    /// <summary>
    /// Resetting the timer here is what limits repeated scrolling.
    /// </summary>
    void ScrollLogic()
    {
        if (MonoSingleton<DelusionInventory>.Instance.scrollDownPossible)
        {
            MonoSingleton<DelusionInventory>.Instance.ScrollDownList();
            buttonTimer = 0;
        }
    }
}

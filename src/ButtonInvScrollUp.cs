using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Scroll-up twin of ButtonInvScrollDown with the same timing rules.
/// </summary>
public class ButtonInvScrollUp : MonoBehaviour
{
    private float buttonTimer = 0;
    public bool isDialogueBtn;
    bool selectedLastFrame; //state of button last frame


    void Start()
    {
        MonoSingleton<DelusionInput>.Instance.DirectionMovedUp += OnMove;
        MonoSingleton<DelusionInput>.Instance.UIUpInstant += MoveInstant;
    }

    private void OnDestroy()
    {
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.DirectionMovedUp -= OnMove;
            MonoSingleton<DelusionInput>.Instance.UIUpInstant -= MoveInstant;
        }
    }

    void Update()
    {
        //I put this here because OnDSelect is weird and doesnt work at the loading/startup frames.
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        { buttonTimer += Time.unscaledDeltaTime; }
        if (EventSystem.current.currentSelectedGameObject != gameObject)
        { buttonTimer = 0; }
        selectedLastFrame = EventSystem.current.currentSelectedGameObject == gameObject;

    }

    public void OnMove()
    {
        // Same 0.3 s gate as scrolling down; the scrollUpPossible check is done in ScrollLogic.
        if (buttonTimer < 0.3f) { return; }

        if (EventSystem.current.currentSelectedGameObject != gameObject) { return; }

        ScrollLogic();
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

    void ScrollLogic()
    {
        if (MonoSingleton<DelusionInventory>.Instance.scrollUpPossible)
        {
            MonoSingleton<DelusionInventory>.Instance.ScrollUpList();
            buttonTimer = 0;
        }
    }
}

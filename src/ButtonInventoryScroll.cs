/*
 * Scrolls the DelusionInventory list when direction input arrives while this button is selected.
 * The UI select and deselect handlers set buttonIsSelected, Update counts frames held from that
 * flag, and canScrollPage decides which DelusionInput direction events are hooked up. A move
 * scrolls only after 50 selected frames and only when the inventory reports scrolling possible
 * that way.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XNode;

public class ButtonInventoryScroll : MonoBehaviour, ISelectHandler, IDeselectHandler{

    Button thisButton;
    public bool buttonIsSelected = false;
    Navigation defaultNav;
    Navigation disabledNav;
    /// <summary>
    /// Counts frames, not seconds. At 60 fps the 50-frame wait lasts about 0.83 s; at 120 fps it
    /// lasts half that.
    /// </summary>
    public float buttonTimer = 0;
    public CanScrollPage canScrollPage;
    public enum CanScrollPage
    {
        CanScrollUp,
        CanScrollDown,
        CanScrollBoth,
    }

    void Start()
    {
        thisButton = this.gameObject.GetComponent<Button>();
        Subscribe();

        defaultNav = thisButton.navigation;
        disabledNav.mode = Navigation.Mode.None;
    }

    void Update()
    {
        if (buttonIsSelected) { buttonTimer += 1; }
        if (!buttonIsSelected) { buttonTimer = 0; }
    }
    private void OnEnable()
    {
        // OnEnable runs before Start; Subscribe removes any existing registration first, so each
        // handler is registered once, and OnDisable removes it.
        Subscribe();
    }

    /// <summary>
    /// Removing the handlers on disable stops a hidden button from reacting to direction input. The
    /// null check covers the input singleton being destroyed first.
    /// </summary>
    private void OnDisable()
    {
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            UnSubscribe();
        }
    }

    void OnDestroy()
    {
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            UnSubscribe();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        buttonIsSelected = true;
    }

    public void OnDeselect(BaseEventData data)
    {
        buttonIsSelected = false;
    }

    public void OnMoveUp()
    {
        // The timer is not reset after a scroll. Once the button has been selected for 50 frames,
        // every later up event can scroll again.
        if (buttonTimer < 50) { return; }
        // The CanScrollUp and CanScrollBoth settings pass here.
        if (EventSystem.current.currentSelectedGameObject == gameObject && buttonIsSelected && (canScrollPage == CanScrollPage.CanScrollUp || canScrollPage == CanScrollPage.CanScrollBoth) && MonoSingleton<DelusionInventory>.Instance.scrollUpPossible == true)
        {
            MonoSingleton<DelusionInventory>.Instance.ScrollUpList();
        }
    }

    public void OnMoveDown()
    {
        if (buttonTimer < 50) { return; }
        // Mirrors OnMoveUp for the down direction, with the CanScrollDown or CanScrollBoth
        // settings and scrollDownPossible.
        if (EventSystem.current.currentSelectedGameObject == gameObject && buttonIsSelected && (canScrollPage == CanScrollPage.CanScrollDown || canScrollPage == CanScrollPage.CanScrollBoth) && MonoSingleton<DelusionInventory>.Instance.scrollDownPossible == true) 
        {
            MonoSingleton<DelusionInventory>.Instance.ScrollDownList();
        }
    }

    void Subscribe()
    {
        // Subscribe and UnSubscribe both choose handlers from the current canScrollPage. Handlers
        // added under one setting are removed only while the field still holds that setting.
        UnSubscribe();
        switch (canScrollPage)
        {
            case CanScrollPage.CanScrollUp:
                MonoSingleton<DelusionInput>.Instance.DirectionMovedUp += OnMoveUp;
                break;
            case CanScrollPage.CanScrollDown:
                MonoSingleton<DelusionInput>.Instance.DirectionMovedDown += OnMoveDown;
                break;
            case CanScrollPage.CanScrollBoth:
                MonoSingleton<DelusionInput>.Instance.DirectionMovedUp +=OnMoveUp ;
                MonoSingleton<DelusionInput>.Instance.DirectionMovedDown += OnMoveDown;
                break;
        }
        
    }
    void UnSubscribe()
    {
        // Each removal checks the input singleton first, because this runs from Subscribe as well
        // as from OnDisable and OnDestroy.
        switch (canScrollPage)
        {
            case CanScrollPage.CanScrollUp:
                if (MonoSingleton<DelusionInput>.Instance != null) { MonoSingleton<DelusionInput>.Instance.DirectionMovedUp -= OnMoveUp; }
                break;
            case CanScrollPage.CanScrollDown:
                if (MonoSingleton<DelusionInput>.Instance != null) { MonoSingleton<DelusionInput>.Instance.DirectionMovedDown -= OnMoveDown; }
                break;
            case CanScrollPage.CanScrollBoth:
                if (MonoSingleton<DelusionInput>.Instance != null) { MonoSingleton<DelusionInput>.Instance.DirectionMovedUp -= OnMoveUp; }
                if (MonoSingleton<DelusionInput>.Instance != null) { MonoSingleton<DelusionInput>.Instance.DirectionMovedDown -= OnMoveDown; }
                break;
        }

    }
}

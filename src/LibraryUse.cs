/*
 * Opening the library raises a book animation, forces the player's look onto lookTarget and shows
 * the library panel. Closing any GUI runs GUIExit, which closes the book and releases the look
 * only if this book opened it.
 */
using UnityEngine;

public class LibraryUse : UsableBase
{
    public BookState bookState;
    public Animator bookAnim;

    public Transform lookTarget;

    private bool bookIsActive;
    private bool hasBeenInitialized;

    public override void OnStart()
    {
        base.OnStart();
        MonoSingleton<DelusionGUI>.Instance.OnGUIExit += GUIExit;
        hasBeenInitialized = true;
    }

    private void OnEnable()
    {
        // The first subscription is made in OnStart, so this only resubscribes after OnStart has
        // run once.
        if (hasBeenInitialized)
            MonoSingleton<DelusionGUI>.Instance.OnGUIExit += GUIExit;
    }

    private void OnDisable()
    {
        if (MonoSingleton<DelusionGUI>.Instance != null)
            MonoSingleton<DelusionGUI>.Instance.OnGUIExit -= GUIExit;
    }

    // ---

    public override void PlayerUse()
    {
        base.PlayerUse();
        ActivateObject();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        StartBookOpen();
        StartLibraryUI();
    }

    // ---

    private void StartLibraryUI()
    {
        MonoSingleton<DelusionGUI>.Instance.ActivateLibraryPanel();
    }


    // ---

    private void GUIExit()
    {
        // Any GUI exit raises the event, so only a book opened here reacts.
        if (bookIsActive)
        {
            bookIsActive = false;
            bookAnim.SetBool("open", false);
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        }
    }

    private void StartBookOpen()
    {
        bookIsActive = true;
        bookAnim.SetBool("open", true);
        bookAnim.Play("open");

        MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);
    }
}

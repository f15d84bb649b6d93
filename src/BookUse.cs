/*
 * Opens a book when the player uses this object. It asks DelusionBooks to start the book, and only
 * on success plays the open animation and forces the player's view onto lookTarget. When the book
 * GUI exits, GUIExit closes the animation and releases the forced look, but only if this instance
 * is the one that opened the book.
 */
using UnityEngine;

public class BookUse : UsableBase {
    public string bookID;
    public BookState bookState;
    public Animator bookAnim;
    public Transform lookTarget;
    bool bookIsActive;
    bool hasBeenInitialized;

    public override void OnStart() {
        base.OnStart();
        DelusionGUI.Instance.OnGUIExit += GUIExit;
        hasBeenInitialized = true;
    }
    void OnEnable() {
        // Before OnStart has subscribed, this is skipped, so the handler is added once at setup
        // and added again only when re-enabling after OnDisable removed it.
        if(hasBeenInitialized)
            DelusionGUI.Instance.OnGUIExit += GUIExit;
    }
    void OnDisable() {
        if(DelusionGUI.Instance != null) {
            DelusionGUI.Instance.OnGUIExit -= GUIExit;
        }
    }

    public override void PlayerUse() {
        base.PlayerUse();
        LanguageCheck();
    }
    void LanguageCheck() {
        if(DelusionBooks.Instance.StartBook(bookID, bookState, true)) {
            ActivateObject();
        }
    }

    void GUIExit() {
        if(bookIsActive) {
            bookIsActive = false;
            if(bookAnim != null)
                bookAnim.SetBool("open", false);
            DelusionManager.Instance.CancelPlayerForcedLook();
        }
    }

    void StartBookOpen() {
        bookIsActive = true;
        if(bookAnim != null) {
            bookAnim.SetBool("open", true);
            bookAnim.Play("open");
        }
        DelusionManager.Instance.PlayerForcedLook(lookTarget);

    }

    public override void ActivateObject() {
        base.ActivateObject();
        StartBookOpen();
    }
}

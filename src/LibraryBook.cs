/*
 * Shows or hides the objects in bookToEnable depending on whether DelusionStats lists bookID. The
 * check runs on start and again whenever DelusionBooks raises RefreshLibrary. For an owned book,
 * an optional title label is filled from DelusionTextFiles, and an optional button opens the book
 * through DelusionBooks with this book's ID and state.
 */
using UnityEngine;
using UnityEngine.UI;

public class LibraryBook : MonoBehaviour
{
    [SerializeField]
    public string bookID;
    public BookState bookState = BookState.DoubleImage;
    public GameObject[] bookToEnable;

    [Header("Optional UI")]
    public Button bookUIBtn;
    public Text bookTitle;

    void Start()
    {
        MonoSingleton<DelusionBooks>.Instance.RefreshLibrary += RefreshBookData;
        RefreshBookData();

        if (bookUIBtn != null)
        {
            bookUIBtn.onClick.AddListener(OnBookBtnClick);
        }
    }

    void OnDestroy()
    {
        // Unsubscribes only while a DelusionBooks instance is still available.
        if (MonoSingleton<DelusionBooks>.Instance != null)
        {
            MonoSingleton<DelusionBooks>.Instance.RefreshLibrary -= RefreshBookData;
        }
    }

    private void OnEnable()
    {
    }

    private void OnBookBtnClick()
    {
        MonoSingleton<DelusionBooks>.Instance.StartBook(bookID, bookState, false);
    }

    /// <summary>
    /// Checks to see if this book is owned by the player
    /// </summary>
    public bool CheckThisBook()
    {
        return MonoSingleton<DelusionStats>.Instance.CheckBookList(bookID);
    }

    /// <summary>
    /// Turn this book on depending on if the player has it
    /// </summary>
    public void RefreshBookData()
    {
        // Returning early after enabling means the disable call below runs only for books the
        // player does not have; their title label is left as it was.
        if(CheckThisBook())
        {
            MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(bookToEnable, true);

            if (bookTitle != null)
            {
                bookTitle.text = GetTitleString();
            }
            return;
        }

        MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(bookToEnable, false);
    }

    private string GetTitleString()
    {
        BookTextData currentBook = MonoSingleton<DelusionTextFiles>.Instance.ReturnBook(bookID);
        if (currentBook != null)
        {
            return currentBook.bookTitle;
        }
        else
        {
            // Used when DelusionTextFiles has no data for bookID.
            return "[NULL BOOK TITLE]";
        }
    }
}

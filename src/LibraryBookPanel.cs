/*
 * Each time the panel is enabled, it shows and refreshes the listed book entries the player owns
 * and hides the rest.
 */
using UnityEngine;

public class LibraryBookPanel : MonoBehaviour
{
    [SerializeField]
    public LibraryBook[] bookButtons;

    void OnEnable()
    {
        RefreshAllBookButtons();
    }

    public void RefreshAllBookButtons()
    {
        foreach (LibraryBook b in bookButtons)
        {
            if (b.CheckThisBook())
            {
                b.gameObject.SetActive(true);
                b.RefreshBookData();
            }
            else
            {
                b.gameObject.SetActive(false);
            }
        }
    }
}

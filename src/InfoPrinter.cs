/*
 * Shows one page object at a time together with a printer animation, choosing the page by index.
 * QueuePage prints at once when the printer is idle; otherwise it stores the page and sets
 * endPrint, and PaperDisposed prints the stored page afterwards. PaperPrinted clears the print
 * flags once printing ends.
 */
using UnityEngine;

public class InfoPrinter : MonoBehaviour
{
    [Header("Assign.")]
    public GameObject[] infoPages;
    public Animator infoAnimation;

    [Header("Constant Print.")]
    public bool constantPrint;
    public int defaultPrint = 1;

    [Header("Animation Type.")]
    public bool quickAnimations;
    public bool bouncesOnIdle;

    private int nextPage;
    private bool isQueued;

    private void Start()
    {
        infoAnimation.SetBool("canBounce", bouncesOnIdle);
        if (!constantPrint)
            DisableAllPages();
    }

    private void OnEnable()
    {
        if (constantPrint)
        {
            PrintPageInstant(defaultPrint);
        }
    }

    public void PrintPageOnlyOnce(int page)
    {
        // Ignored unless the current clip is printer_idle, so a running print is not interrupted.
        if (GetAnimName() == "printer_idle")
            PrintPage(page, false);
    }

    public void PrintPageInstant(int page)
    {
        PrintPage(page, true);
    }

    public void QueuePage(int page)
    {
        if (GetAnimName() == "printer_idle")
        {
            isQueued = false;
            PrintPageInstant(page);
        }
        else
        {
            isQueued = true;
            nextPage = page;
            infoAnimation.SetBool("endPrint", true);
        }
    }

    public void PaperDisposed()
    {
        // if queued up...
        if (isQueued)
            PrintPage(nextPage, true);

        infoAnimation.SetBool("endPrint", false);
        isQueued = false;
    }

    public void PaperPrinted()
    {
        infoAnimation.SetBool("printSlow", false);
        infoAnimation.SetBool("printQuick", false);
    }

    private void DisableAllPages()
    {
        foreach (GameObject go in infoPages)
        {
            go.SetActive(false);
        }
    }

    private string GetAnimName()
    {
        // Name of the first clip playing on layer 0, or NULL_ANIM when none is.
        AnimatorClipInfo[] eyyy = infoAnimation.GetCurrentAnimatorClipInfo(0);
        if (eyyy != null && eyyy.Length > 0)
            return eyyy[0].clip.name;
        else
            return "NULL_ANIM";
    }

    private void PrintPage(int page, bool instant)
    {
        // Valid pages run from 0 to Length - 1, e.g. with three pages only 0, 1 and 2 print.
        if (page < 0 || infoPages.Length <= page)
        {
            Debug.LogError("INFO-PRINTER - wrong int given!");
            return;
        }

        DisableAllPages();

        infoPages[page].SetActive(true);

        PlayPrintAnim(instant);
    }

    private void PlayPrintAnim(bool instant)
    {
        // Instant prints jump straight to a state, while non-instant ones set a flag;
        // quickAnimations picks the quick or slow variant of each.
        if (instant && quickAnimations)
            infoAnimation.Play("printer_quickPrint");
        else if (!instant && quickAnimations)
            infoAnimation.SetBool("printQuick", true);
        else if (instant && !quickAnimations)
            infoAnimation.Play("printer_printing");
        else
            infoAnimation.SetBool("printSlow", true);
    }
}

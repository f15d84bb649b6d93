/*
 * Builds three-column credits from a text asset and scrolls them. A line containing '#' is split
 * at its first '#' into left and right columns; any other line goes to the centre. All three Text
 * components get the same number of lines, so rows stay aligned. scrollAmt moves the block from
 * its start position up to the start plus 1200 plus the text's preferred height.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditTextHandler : MonoBehaviour
{
    public float scrollAmt;

    public TextAsset creditsEng;
    public Text txtL;
    public Text txtR;
    private Text txtC;

    private Vector3 posZero;
    private Vector3 posOne;
    private Transform tr;

    private string rawString;
    private string[] rawLines;
    private string[] centerLines;
    private string[] leftLines;
    private string[] rightLines;

    public static CreditTextHandler instance;

    void Awake()
    {
        // Registers the instance, then deactivates itself at once; the helper re-enables it.
        // posZero is captured once, here, as the scroll start.
        instance = this;
        tr = transform;
        txtC = GetComponent<Text>();

        gameObject.SetActive(false);

        posZero = tr.localPosition;   
    }

    void OnEnable()
    {
        SetText();
        tr.localPosition = posZero;
        // Height is measured after SetText fills the text. For example, a height of 3000 puts the
        // end position 4200 units above the start.
        float height = LayoutUtility.GetPreferredHeight(tr as RectTransform);
        posOne = posZero + new Vector3(0, 1200 + height, 0);   
    }

    void Update()
    {
        // Vector3.Lerp clamps scrollAmt to 0–1, so larger or negative values hold the block at an
        // end.
        tr.localPosition = Vector3.Lerp(posZero, posOne, scrollAmt);
    }

    private void SetText()
    {
        rawString = creditsEng.text;
        rawLines = rawString.Split('\n');
        centerLines = new string[rawLines.Length];
        leftLines = new string[rawLines.Length];
        rightLines = new string[rawLines.Length];

        for (int i = 0; i < rawLines.Length; i++)
        {
            string s = rawLines[i];

            // For example, "Role#Name" gives a left column of "Role", a right column of "Name" and
            // a blank centre. Any later '#' stays in the right text.
            if (s.Contains("#"))
            {
                Debug.Log("'" + s + "' contains #");

                centerLines[i] = "";

                int foundAt = s.IndexOf("#");

                rightLines[i] = s.Substring(foundAt + 1);

                leftLines[i] = s.Substring(0, foundAt);
            }
            else
            {
                Debug.Log("'" + s + "' doesn't contain # and is centered");

                centerLines[i] = s;
                leftLines[i] = "";
                rightLines[i] = "";
            }
        }

        // Blank entries keep each column's line count equal to rawLines, so matching rows line up.
        txtC.text = string.Join("\n", centerLines);
        txtL.text = string.Join("\n", leftLines);
        txtR.text = string.Join("\n", rightLines);
    }
}

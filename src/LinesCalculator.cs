/*
 * Holds the scene's LineManager rows and exposes itself through the static _Instance. Awake picks
 * the row order and numbers and colours each row. It also sets each row's unlock level, starts the
 * row's checks, totals the per-second earnings of rows whose index is a GameMaster.levelsInfo key,
 * and shows that total in perSecTxt. Later calls recompute the total, push new multipliers to the
 * rows' line controls, or switch all-shot mode on rows in view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LinesCalculator : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; before then it does not refer to this instance.
    /// </summary>
    public static LinesCalculator _Instance;
    [SerializeField] public List<LineManager> lines;

    [SerializeField] public List<LineManager> orderOne, orderTwo;

    public BigInteger earningPerSec = new BigInteger();

    [SerializeField] public TextMeshProUGUI perSecTxt;

    [SerializeField] public GameObject multiUpgradeBtn;

    public int coeficient = 1;
    public int nukeCoeficient = 1;

    public int multiCount = 0;
    public BigInteger multiUpgradePrice;

    public bool reload = true;

    public bool allShot = false;

    /// <summary>
    /// Setting this to false also clears allShot on every row in view and on the last row.
    /// </summary>
    public bool AllShot
    {
        get
        {
            return allShot;
        }
        set
        {
            allShot = value;

            if (allShot == false)
                SetAllLineControl(-1, false);
        }
    }

    [SerializeField] public Color evenColor, oddColor;

    [SerializeField] public GameObject randomUAButtonPrefab, allOneUAButtonPrefab;

    private void Awake()
    {
        _Instance = this;

        int left = 1;
        int right = 1;

        // GunsOrder 1 or 2 replaces lines with the matching list; any other value keeps the
        // serialized list unreversed.
        if (ABTest_Save._Instance.IsGunOrder == true)
        {
            switch (ABTest_Save._Instance.GunsOrder)
            {
                case 1:
                    lines = orderOne;

                    for (int i = 0; i < lines.Count; i++)
                    {
                        // Each row moved to sibling index 1 lands above those moved before it, so
                        // the hierarchy shows the list in reverse below the first child.
                        lines[i].transform.SetSiblingIndex(1);
                    }
                    break;

                case 2:
                    lines = orderTwo;

                    for (int i = 0; i < lines.Count; i++)
                    {
                        lines[i].transform.SetSiblingIndex(1);
                    }
                    break;

                default:
                    break;
            }
        }
        else
        {
            lines.Reverse();

        }

        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].lineNumber = i;

            if (i % 2 == 0)
                lines[i].GetComponent<Image>().color = evenColor;
            else
                lines[i].GetComponent<Image>().color = oddColor;

            if (i == 0)
                lines[i].levelToOpen = 0;
            else
            {
                left += right;
                right += 2;

                lines[i].levelToOpen = left;
            }

            // This replaces the value set just above: row 0 opens at 0, row 1 at 2, row 4 at
            // (4-1)*5 = 15.
            if (i == 0)
                lines[i].levelToOpen = 0;
            else if (i == 1)
                lines[i].levelToOpen = 2;
            else
                lines[i].levelToOpen = (i - 1) * 5;

            lines[i].StartChecking();

            // Only rows whose index is a levelsInfo key add to the total.
            if (GameMaster.levelsInfo.ContainsKey(i) == true)
            {
                earningPerSec += lines[i].earningPerSec;
            }
        }

        perSecTxt.text = GameController._Instance.GetNumber(earningPerSec.ToString()) + "/s";

        // Moves the panel by 257 units per levelsInfo entry beyond the first; three entries give y
        // = -514.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(257 * (GameMaster.levelsInfo.Count - 1)));
    }

    public void CheckEarningPerSec()
    {
        // Reset first so repeated calls don't add onto the previous total.
        earningPerSec = 0;

        for (int i = 0; i < lines.Count; i++)
        {
            if (GameMaster.levelsInfo.ContainsKey(i) == true)
            {
                earningPerSec += lines[i].earningPerSec;
            }
        }

        perSecTxt.text = GameController._Instance.GetNumber(earningPerSec.ToString()) + "/s";
    }

    public void CheckAllLines()
    {
        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].StartChecking();
        }
    }

    /// <summary>
    /// Stores the multiplier, then asks each unlocked row's line control to refresh its shown
    /// earning.
    /// </summary>
    public void CheckAllEarningsToShow(int val)
    {
        coeficient = val;

        // Walks levelsInfo.Count rows, which must not exceed lines.Count or indexing fails.
        for (int i = 0; i < GameMaster.levelsInfo.Count; i++)
        {
            lines[i].lineControll.CheckEarningToShow();
        }
    }

    public void CheckAllEarningsNuclearedToShow(int val)
    {
        nukeCoeficient = val;

        for (int i = 0; i < GameMaster.levelsInfo.Count; i++)
        {
            lines[i].lineControll.CheckEarningToShow();
        }
    }

    public void SetAllLineControl(int lineNumber, bool shoot)
    {
        for (int i = 0; i < lines.Count; i++)
        {
            // Passing -1, as the AllShot setter does, skips no row.
            if (i == lineNumber)
                continue;

            // The last row is included even when it is out of view.
            if (lines[i].isInView == true || i == lines.Count - 1)
            {
                if (shoot == true)
                {
                    // Only switching on sets tmpRate; switching off leaves it unchanged.
                    lines[i].lineControll.tmpRate = 5;
                    lines[i].lineControll.allShot = true;
                }
                else
                {
                    lines[i].lineControll.allShot = false;
                }
            }
        }
    }
}

/*
 * Drives a settings panel that shows and toggles the vibration flag kept in GameMaster, edits
 * colors as six digit hex text, and swaps between two top panel layouts. OnEnable reads the
 * current colors of the first two lines, the active top bar and the old money bar into the input
 * fields, and ChangeColor parses the edited text back and applies it. ChangeTopPanel also repoints
 * the GameController and LinesCalculator text, button and bar references, so later updates reach
 * the panel on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class SettingController : MonoBehaviour
{
    //Button
    public Sprite vibrateOn;
    public Sprite vibrateOff;
    public Image sp;
    public Color onColor, offColor;
    public Image button;

    //Input field => background color
    public InputField first, second, topBar, topBarMoney;

    //at top of the screen, the bg img
    [Header("Top Panel Old")]
    public GameObject topPanelOld;
    public Image topBGOld;
    public Image topBGMoneyOld;
    public TextMeshProUGUI mainTextOld;
    public TextMeshProUGUI perSecTextOld;
    public TextMeshProUGUI levelTextOld;
    public Button levelUpBtnOld;
    public Image levelBarOld;

    [Header("Top Panel New")]
    public GameObject topPanelNew;
    public Image topBGNew;
    public TextMeshProUGUI mainTextNew;
    public TextMeshProUGUI perSecTextNew;
    public TextMeshProUGUI levelTextNew;
    public Button levelUpBtnNew;
    public Image levelBarNew;

    //string value
    string firstColor = "FFFFFF", secondColor = "FFFFFF", topBarColor = "FFFFFF", topBarMoneyColor = "FFFFFF";

    //cheats
    [Header("Cheat Panel")]
    public GameObject cheats;

    //on enable
    private void OnEnable()
    {
        if (GameMaster.vibration)
        {
            sp.sprite = vibrateOn;
            button.color = onColor;
        }
        else
        {
            sp.sprite = vibrateOff;
            button.color = offColor;
        }

        //get base color and update inputField value
        firstColor = ColorUtility.ToHtmlStringRGB(LinesCalculator._Instance.lines[0].GetComponent<Image>().color);
        first.text = firstColor;
        secondColor = ColorUtility.ToHtmlStringRGB(LinesCalculator._Instance.lines[1].GetComponent<Image>().color);
        second.text = secondColor;
        // The top bar field shows the color of whichever top panel is active.
        if(topPanelNew.activeInHierarchy)
        {
            topBarColor = ColorUtility.ToHtmlStringRGB(topBGNew.color);
            topBar.text = topBarColor;
        }
        else
        {
            topBarColor = ColorUtility.ToHtmlStringRGB(topBGOld.color);
            topBar.text = topBarColor;
        }

        // The money bar field always reads the old panel, even when the new one is active.
        topBarMoneyColor = ColorUtility.ToHtmlStringRGB(topBGMoneyOld.color);
        topBarMoney.text = topBarMoneyColor;

        //check if cheats is open for debug
        if (ABTest_3_Save._Instance.TEST_ON_OR_OFF)
            cheats.SetActive(true);
        else
            cheats.SetActive(false);
    }

    /// <summary>
    /// Flips the vibration flag, updates the sprite and button color to match, then calls Save on
    /// GameMaster.
    /// </summary>
    public void ToggleSetting()
    {
        if (GameMaster.vibration)
        {
            GameMaster.vibration = false;
            sp.sprite = vibrateOff;
            button.color = offColor;

        }
        else
        {
            GameMaster.vibration = true;
            sp.sprite = vibrateOn;
            button.color = onColor;
        }

        GameMaster._Instance.Save();
    }

    public void ChangeColor()
    {
        Color tmp = new Color();

        // TryParseHtmlString needs the '#' to read hex, so it is added here; for example FF0000
        // becomes #FF0000, which parses as red. Text that fails to parse leaves that color
        // unchanged.
        firstColor = "#" + first.text;
        secondColor = "#" + second.text;
        topBarColor = "#" + topBar.text;
        topBarMoneyColor = "#" + topBarMoney.text;

        if(topPanelNew.activeInHierarchy)
        {
            if (ColorUtility.TryParseHtmlString(topBarColor, out tmp))
                topBGNew.color = tmp;

        }
        else
        {
            // The money bar color is applied only while the old panel is active.
            if (ColorUtility.TryParseHtmlString(topBarColor, out tmp))
                topBGOld.color = tmp;
            if (ColorUtility.TryParseHtmlString(topBarMoneyColor, out tmp))
                topBGMoneyOld.color = tmp;
        }


        for (int i = 0; i < LinesCalculator._Instance.lines.Count; i++)
        {
            if (i % 2 == 0)
            {
                if (ColorUtility.TryParseHtmlString(firstColor, out tmp))
                    LinesCalculator._Instance.lines[i].GetComponent<Image>().color = tmp;
            }
            else
            {
                if (ColorUtility.TryParseHtmlString(secondColor, out tmp))
                    LinesCalculator._Instance.lines[i].GetComponent<Image>().color = tmp;

            }
        }
    }

    public void ChangeTopPanel()
    {
        // Only whether the old panel is active decides the direction, so each call switches to the
        // other layout.
        if(topPanelOld.activeInHierarchy)
        {
            topPanelOld.SetActive(false);
            topPanelNew.SetActive(true);

            //update datas references
            GameController._Instance.mainMoneyTxt = mainTextNew;
            LinesCalculator._Instance.perSecTxt = perSecTextNew;
            GameController._Instance.levelTxt = levelTextNew;
            GameController._Instance.levelUpBtn = levelUpBtnNew;
            GameController._Instance.levelBar = levelBarNew;
        }
        else
        {
            topPanelOld.SetActive(true);
            topPanelNew.SetActive(false);

            GameController._Instance.mainMoneyTxt = mainTextOld;
            LinesCalculator._Instance.perSecTxt = perSecTextOld;
            GameController._Instance.levelTxt = levelTextOld;
            GameController._Instance.levelUpBtn = levelUpBtnOld;
            GameController._Instance.levelBar = levelBarOld;
        }
    }
}

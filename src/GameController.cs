using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Singleton of the game scene: holds the money (kept in GameMaster.money as text), the level bar
/// and the level-ups, and hands analytics events on to Tenjin and Amplitude.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController _Instance;

    /// <summary>
    /// Raised on every change of money, so each line can enable what it can now afford.
    /// </summary>
    public static event Action moneyChecker;

    public BigInteger money;

    /// <summary>
    /// Multiplies shot interval and reload time; 1 is normal, lower is faster.
    /// </summary>
    public float furryPower = 1;
    public float gameTimer;
    public GameObject flameParticle;

    [Header("Top Panel")]
    public TextMeshProUGUI mainMoneyTxt;
    public TextMeshProUGUI levelTxt;
    public Button levelUpBtn;
    public Image levelBar;

    private static readonly string[] units = { "", "K", "M", "B", "T" };

    void Awake()
    {
        _Instance = this;
        money = new BigInteger(GameMaster.money);
    }

    void Start()
    {
        // The paid level-up button belongs to the PonctualLevelUp test group.
        levelUpBtn.gameObject.SetActive(ABTest_Save._Instance.PonctualLevelUp);
        levelTxt.text = "Level " + GameMaster.level;
        ShowMoney();
        CheckLevelBar();
        TenjinConnect();
    }

    void Update()
    {
        gameTimer += Time.deltaTime;
    }

    /// <summary>
    /// With levelBarFill the amount also fills the level bar, twice as fast in the
    /// LevelUp2TimesFaster group.
    /// </summary>
    public void AddMoney(BigInteger amount, bool levelBarFill = true)
    {
        money += amount;
        if (levelBarFill)
        {
            BigInteger fill = ABTest_Save._Instance.LevelUp2TimesFaster ? amount * 2 : amount;
            GameMaster.levelCounter = (new BigInteger(GameMaster.levelCounter) + fill).ToString();
            CheckLevelBar();
        }
        ShowMoney();
    }

    public void SpendMoney(BigInteger amount)
    {
        money -= amount;
        ShowMoney();
    }

    private void ShowMoney()
    {
        GameMaster.money = money.ToString();
        mainMoneyTxt.text = GetNumber(GameMaster.money);
        if (moneyChecker != null)
            moneyChecker();
    }

    /// <summary>
    /// Short display of a whole number given as text: below 1000 as it is, else its first three
    /// digits with a unit, cut and not rounded. "1234" gives "1.23K", "45600000" gives "45.6M",
    /// "100000" gives "100K". After T the units run aa, ab, ... az, ba.
    /// </summary>
    public string GetNumber(string number)
    {
        if (number.StartsWith("-"))
            return "-" + GetNumber(number.Substring(1));
        if (number.Length <= 3)
            return number;

        int group = (number.Length - 1) / 3;
        int head = number.Length - group * 3;
        string decimals = number.Substring(head, 3 - head).TrimEnd('0');
        int letters = group - units.Length;
        string unit = letters < 0 ? units[group] : "" + (char)('a' + letters / 26) + (char)('a' + letters % 26);
        return number.Substring(0, head) + (decimals.Length > 0 ? "." + decimals : "") + unit;
    }

    /// <summary>
    /// The level-up reward is one minute of the current income. With set the level also advances:
    /// the bar empties, the next level needs twice as much, and rows that open at the new level
    /// offer their buy button.
    /// </summary>
    public BigInteger LevelUp(bool set = false)
    {
        if (set)
        {
            GameMaster.level++;
            GameMaster.levelCounter = "0";
            GameMaster.amountToNextLevel = (new BigInteger(GameMaster.amountToNextLevel) * 2).ToString();
            levelTxt.text = "Level " + GameMaster.level;
            CheckLevelBar();
            LinesCalculator._Instance.CheckAllLines();
            AmplitudeLogEvent("level_up", new Dictionary<string, object> { { "level", GameMaster.level } });

            // Tutorial steps 2 and 4 end at the next level-up.
            if (GameMaster.tutLevel == 2 || GameMaster.tutLevel == 4)
                Tutorial._Instance.CheckNextTutorial(1, true);
            GameMaster._Instance.Save();
        }
        return LinesCalculator._Instance.earningPerSec * 60;
    }

    /// <summary>
    /// A full bar levels up through the gift panel; otherwise the bar shows how full it is.
    /// </summary>
    public void CheckLevelBar()
    {
        BigInteger counter = new BigInteger(GameMaster.levelCounter);
        BigInteger next = new BigInteger(GameMaster.amountToNextLevel);
        if (counter >= next)
        {
            WindowManager._Instance.ShowGiftPanel(true, true);
        }
        else
        {
            levelBar.fillAmount = (float)(counter * 1000 / next) / 1000f;
        }
    }

    public void TenjinConnect()
    {
        SDKBundleManager.Instance.tenjinManager.ConnectTenjin();
    }

    public void TenjinEvent(string eventName)
    {
        SDKBundleManager.Instance.tenjinManager.SendEvent(eventName);
    }

    public void AmplitudeLogEvent(string eventName, Dictionary<string, object> eventParams = null)
    {
        Amplitude.Instance.logEvent(eventName, eventParams);
    }

    /// <summary>
    /// Money earned by shots is kept in memory; it is written when the game goes to the background
    /// or quits.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
            GameMaster._Instance.Save();
    }

    void OnApplicationQuit()
    {
        GameMaster._Instance.Save();
    }
}

/*
 * Runs one shooting line: it decides whether the line is locked or bought, prices its rate, reload
 * and earning upgrades, writes the resulting timing and per-shot earning into its LineController,
 * and keeps buttons and the upgrade panel in step with money. Per-line progress lives in
 * GameMaster.levelsInfo and GameMaster.prestigeLevel, both keyed by lineNumber, and money lives in
 * GameController, so prices must be recomputed after any level or prestige change. StartChecking
 * has to run first: it sets customMulti and, for a bought line, calls the three price methods,
 * which write rateTime, reloadTime and earning before GetEarningPerSec reads them. The paid
 * single-level upgrades spend, raise the level, clamp at 100, reprice, recompute income, refresh
 * the LinesCalculator total and save. Ten-level offers share one button, price and count on
 * LinesCalculator across all lines.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LineManager : MonoBehaviour
{
	[Header("Game Objects")]
	public LineClass line;
	public LineController lineControll;
	public GameObject lockHolder;
	public GameObject unLockHolder;

	[Header("Buttons")]
	public GameObject upgradeBtnHolder;
	public Button upgradeBtn;
	public GameObject threeButtonsHolder;
	public Button rateBtn;
	public Button reloadBtn;
	public Button priceBtn;
	public Button lockBtn;
	public Button multiRateBtn;
	public Button multiReloadBtn;
	public Button multiPriceBtn;

	[Header("Texts")]
	public TextMeshProUGUI rateTxt;
	public TextMeshProUGUI reloadTxt;
	public TextMeshProUGUI priceTxt;
	public TextMeshPro lockText;

	public TextMeshProUGUI multiRateTxt;
	public TextMeshProUGUI multiReloadTxt;
	public TextMeshProUGUI multiPriceTxt;

	public TextMeshProUGUI earningButtonLevelTxt;
	public TextMeshProUGUI reloadingButtonLevelTxt;
	public TextMeshProUGUI ratingButtonLevelTxt;


	[Header("Variables")]
	public int lineNumber = 1;
	/// <summary>
	/// The lock button appears only once GameMaster.level reaches this value; below it the lock
	/// text shows the required level instead.
	/// </summary>
	public int levelToOpen = 1;

	/// <summary>
	/// Set by SetUnlockPrice while the line is locked; compared with money by CheckButtons and
	/// BuyLine.
	/// </summary>
	public BigInteger unlockPrice = new BigInteger();
	/// <summary>
	/// Cache of the last GetEarningPerSec result.
	/// </summary>
	public BigInteger earningPerSec = new BigInteger();

	/// <summary>
	/// Base amounts, each multiplied by 10^lineNumber before use; for lineNumber 2 the first reload
	/// level costs 25 * 100 = 2500.
	/// </summary>
	private BigInteger perSecBase = new BigInteger("5");
	private BigInteger rateBase = new BigInteger("5");
	private BigInteger reloadBase = new BigInteger("25");
	private BigInteger priceBase = new BigInteger("250");
	/// <summary>
	/// Cost of the next single level, refreshed by the CheckFor*Price methods when set is true;
	/// only ratePrice includes the prestige multiplier.
	/// </summary>
	public BigInteger ratePrice;
	public BigInteger reloadPrice;
	public BigInteger earningPrice;

	public bool isInView = true;
	/// <summary>
	/// Timing ranges in seconds. Each level lowers the time by (max - min) / 100 from max at level
	/// 1, so level 100 gives 1.3 - 0.0115 * 99 = 0.1615 for rate and 0.6 - 0.0045 * 99 = 0.1545 for
	/// reload; the min itself is not reached.
	/// </summary>
	private float rateMax = 1.3f;
	private float rateMin = 0.15f;
	private float reloadMax = 0.6f;
	private float reloadMin = 0.15f;

	/// <summary>
	/// Set by ShowUpgradePanel; while true, CheckButtons also toggles the panel's upgrade button.
	/// </summary>
	public bool upgradePanelOpen;

	/// <summary>
	/// Multiplier on per-shot earning: 3 for lineNumber 1 and 1 for any other line. It stays 0
	/// until StartChecking runs, so per-shot earning computed before that is 0.
	/// </summary>
	private int customMulti;

	/// <summary>
	/// Its isVisible is copied to isInView every frame.
	/// </summary>
	public Renderer checker;

	/// <summary>
	/// Paired with OnDisable so only enabled lines react to money changes.
	/// </summary>
	private void OnEnable()
	{
		GameController.moneyChecker += CheckButtons;
	}
	private void OnDisable()
	{
		GameController.moneyChecker -= CheckButtons;
	}

	/// <summary>
	/// Picks the button layout from the A/B flags: one combined upgrade button or three buttons;
	/// when the reload button is hidden, the price button is moved into its position so no gap is
	/// left.
	/// </summary>
	private void Start()
	{
		if (ABTest_Save._Instance.OneUpgradeButton)
		{
			threeButtonsHolder.SetActive(false);
			upgradeBtnHolder.SetActive(true);
		}
		else
		{
			if (ABTest_Save._Instance.NoReloadButton)
			{
				threeButtonsHolder.SetActive(true);
				upgradeBtnHolder.SetActive(false);
				reloadBtn.gameObject.SetActive(false);
				priceBtn.transform.position = reloadBtn.transform.position;
			}
			else
			{
				threeButtonsHolder.SetActive(true);
				upgradeBtnHolder.SetActive(false);
			}
		}
	}
	private void Update()
	{
		isInView = checker.isVisible;
	}

	/// <summary>
	/// Recomputes which buttons current money can pay for. The three upgrade checks run only while
	/// the bought-line holder is active, and each also needs its level below 100. The rate check
	/// doubles as the combined button's state: when affordable it hides child 0, labels child 1
	/// "UPGRADE" and stops the pulse; when not, child 0 shows only once prestige is complete.
	/// Prices come from the cached fields, so StartChecking or an upgrade must have set them first.
	/// </summary>
	public void CheckButtons()
	{

		if (unLockHolder.activeInHierarchy)
		{
			if (GameController._Instance.money >= ratePrice && GameMaster.levelsInfo[lineNumber].rateLevel < 100)
			{
				rateBtn.interactable = true;
				upgradeBtn.transform.GetChild(0).gameObject.SetActive(false);
				upgradeBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "UPGRADE";
				UpgradeButtonHeartBeat(false);
				if (upgradePanelOpen)
				{
					WindowManager._Instance.upgradeBtn.interactable = true;
				}
			}
			else
			{
				rateBtn.interactable = false;
				if (IsPrestigeComplete())
				{
					upgradeBtn.transform.GetChild(0).gameObject.SetActive(true);
				}
				else
				{
					upgradeBtn.transform.GetChild(0).gameObject.SetActive(false);
				}
				if (upgradePanelOpen)
				{
					WindowManager._Instance.upgradeBtn.interactable = false;
				}
			}

			if (GameController._Instance.money >= reloadPrice && GameMaster.levelsInfo[lineNumber].reloadLevel < 100)
			{
				reloadBtn.interactable = true;
			}
			else
			{
				reloadBtn.interactable = false;
			}

			if (GameController._Instance.money >= earningPrice && GameMaster.levelsInfo[lineNumber].earningLevel < 100)
			{
				priceBtn.interactable = true;
			}
			else
			{
				priceBtn.interactable = false;
			}
		}

		// Checked separately, so a locked line's buy button still follows money once it is
		// visible.
		if (lockBtn.gameObject.activeInHierarchy)
		{
			if (GameController._Instance.money >= unlockPrice)
			{
				lockBtn.interactable = true;
			}
			else
			{
				lockBtn.interactable = false;
			}
		}
	}


	/// <summary>
	/// Builds the line's state from saved data; for a bought line the levelsInfo and prestigeLevel
	/// entries must already exist.
	/// </summary>
	public void StartChecking()
	{
		switch (lineNumber)
		{
			case 1:
				customMulti = 3;
				break;
			default:
				customMulti = 1;
				break;
		}
		// Earning, rate and reload are priced before GetEarningPerSec because each writes the
		// LineController value (earning, rateTime, reloadTime) that the income formula reads.
		if (GameMaster.levelsInfo.ContainsKey(lineNumber))
		{
			lockHolder.SetActive(false);
			unLockHolder.SetActive(true);

			CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
			CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
			CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel);
			GetEarningPerSec();
		}
		else
		{
			lockHolder.SetActive(true);
			// The unlock price is set before lockText formats it.
			SetUnlockPrice();
			unLockHolder.SetActive(false);
			if (levelToOpen <= GameMaster.level)
			{
				lockBtn.gameObject.SetActive(true);
				lockText.text = GameController._Instance.GetNumber(unlockPrice.ToString());
			}
			else
			{
				lockBtn.gameObject.SetActive(false);
				lockText.text = "Level " + levelToOpen.ToString();
			}
		}
	}

	private void SetUnlockPrice()
	{

		switch (lineNumber)
		{
			case 1:
				unlockPrice = new BigInteger("200");
				break;
			case 2:
				unlockPrice = new BigInteger("45000");
				break;
			case 3:
				unlockPrice = new BigInteger("800000");
				break;
			default:
				unlockPrice = 10325000 * Pow(10, lineNumber - 4);
				break;
		}
	}

	/// <summary>
	/// Does nothing when money is short. The prestige entry is added before StartChecking because
	/// CheckForRatePrice multiplies by GameMaster.prestigeLevel[lineNumber], and the levelsInfo
	/// entry is added first so StartChecking takes the bought branch. An existing prestige entry is
	/// left as it is.
	/// </summary>
	public void BuyLine()
	{
		if (GameController._Instance.money >= unlockPrice)
		{

			if (!GameMaster.prestigeLevel.ContainsKey(lineNumber))
			{
				GameMaster.prestigeLevel.Add(lineNumber, 1);
			}

			GameController._Instance.AmplitudeLogEvent("shelf_bought", new Dictionary<string, object>() {
			{"number",lineNumber}
			});
			GameMaster.levelsInfo.Add(lineNumber, new LineClass());
			StartChecking();
			GameController._Instance.SpendMoney(unlockPrice);
			// The LinesCalculator total is refreshed after the new line's income has been
			// computed.
			LinesCalculator._Instance.CheckEarningPerSec();

			// At tutorial step 3, buying a line advances the tutorial.
			if (GameMaster.tutLevel == 3)
			{
				Tutorial._Instance.CheckNextTutorial(1, true);
			}

			GameMaster._Instance.Save();
		}
	}

	public BigInteger GetEarningPerSec()
	{
		// Income per second is shots per cycle times earning per shot, divided by the cycle length
		// in whole seconds. CeilToInt rounds the cycle up and the BigInteger division drops any
		// remainder, so the value is a floor. Example: 10 bullets, 1 per shot, earning 180 (the
		// line multiplier is already in it) give 1800. A cycle of 0.5*10+0.6 = 5.6s rounds up to
		// 6, which gives 300.
		earningPerSec = ((lineControll.bulletCount * lineControll.bulletShootAtSameTimeCount) * lineControll.earning) / Mathf.CeilToInt((lineControll.rateTime * lineControll.bulletCount) + lineControll.reloadTime);
		return earningPerSec;
	}

	/// <summary>
	/// Returns the cost of raising rate from the given level, summed step by step: level 1 costs 5
	/// * 10^n and each later step i adds 17 * 10^n + 25 * 10^n * max(i - 1, 0). For lineNumber 1:
	/// 50, then 50 + 170 = 220, then 220 + 170 + 250 = 640; level 0 gives 0. The result is
	/// multiplied by the prestige level whether or not set is true. With set false only the level
	/// label changes, which lets the ten-level preview price future levels; the label always shows
	/// the stored level, not the argument.
	/// </summary>
	public BigInteger CheckForRatePrice(int level, bool set = true)
	{
		BigInteger multiForPriceBase = 17 * Pow(10, lineNumber);
		BigInteger diffFromBase = 25 * Pow(10, lineNumber);
		BigInteger returnRateValue = 0;
		ratingButtonLevelTxt.text = "LVL <size=130%>" + "<b>" + GameMaster.levelsInfo[lineNumber].rateLevel;
		for (int i = 0; i < level; i++)
		{
			BigInteger tempLevel = (i + 1) - 2 <= 0 ? 0 : (i + 1) - 2;
			if (i == 0)
			{
				BigInteger baseMulti = Pow(10, lineNumber);
				returnRateValue = rateBase * baseMulti;
			}
			else
			{
				returnRateValue += multiForPriceBase + (diffFromBase * tempLevel);
			}
		}
		if (set)
		{
			// With set true the price is stored, the text shows MAX or the price, and
			// RateTimeValue writes the new fire interval to the LineController.
			ratePrice = returnRateValue * GameMaster.prestigeLevel[lineNumber];
			if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
			{
				rateTxt.text = "MAX";
				CheckForPrestige();
			}
			else
			{
				rateTxt.text = GameController._Instance.GetNumber(ratePrice.ToString());
			}
			RateTimeValue();
		}
		returnRateValue = returnRateValue * GameMaster.prestigeLevel[lineNumber];
		return returnRateValue;
	}


	/// <summary>
	/// Same pattern without the prestige multiplier: level 1 costs 25 * 10^n and step i adds 50 *
	/// 10^n * i, so lineNumber 1 gives 250, 750, 1750. With set true it stores reloadPrice and
	/// updates the reload time through ReloadTimeValue.
	/// </summary>
	public BigInteger CheckForReloadPrice(int level, bool set = true)
	{

		BigInteger multiForBase = new BigInteger("50");
		BigInteger lineScale = Pow(10, lineNumber);
		multiForBase = multiForBase * lineScale;
		BigInteger reloadPriceBase = reloadBase * lineScale;
		BigInteger returnReloadValue = 0;
		reloadingButtonLevelTxt.text = "LVL <size=130%>" + "<b>" + GameMaster.levelsInfo[lineNumber].reloadLevel;
		for (int i = 0; i < level; i++)
		{
			if (i == 0)
			{
				returnReloadValue = reloadPriceBase;
			}
			else
			{
				returnReloadValue += multiForBase * i;
			}
		}
		if (set)
		{
			reloadPrice = returnReloadValue;
			if (GameMaster.levelsInfo[lineNumber].reloadLevel >= 100)
			{
				reloadTxt.text = "MAX";
			}
			else
			{
				reloadTxt.text = GameController._Instance.GetNumber(reloadPrice.ToString());
			}

			ReloadTimeValue();
		}
		return returnReloadValue;

	}

	/// <summary>
	/// Level 1 costs 250 * 10^n and step i adds 100 * 10^n * i, so lineNumber 1 gives 2500, 3500,
	/// 5500. With set true it stores earningPrice and writes the per-shot earning for the stored
	/// level to the LineController.
	/// </summary>
	public BigInteger CheckForEarningPrice(int level, bool set = true)
	{
		BigInteger multiForBase = new BigInteger("100");
		BigInteger lineScale = Pow(10, lineNumber);
		multiForBase = multiForBase * lineScale;
		BigInteger earningPriceBase = priceBase * lineScale;
		BigInteger returnEarningValue = 0;


		earningButtonLevelTxt.text = "LVL <size=130%>" + "<b>" + GameMaster.levelsInfo[lineNumber].earningLevel;

		for (int i = 0; i < level; i++)
		{

			if (i == 0)
			{
				returnEarningValue = earningPriceBase;
			}
			else
			{
				returnEarningValue += multiForBase * i;
			}
		}

		if (set)
		{
			earningPrice = returnEarningValue;

			if (GameMaster.levelsInfo[lineNumber].earningLevel >= 100)
			{
				priceTxt.text = "MAX";
			}
			else
			{
				priceTxt.text = GameController._Instance.GetNumber(earningPrice.ToString());
			}

			GetPerShotEarningValue(GameMaster.levelsInfo[lineNumber].earningLevel);
		}

		return returnEarningValue;
	}

	/// <summary>
	/// Prices a ten-level rate purchase by summing the next prices from the current level, stopping
	/// at the first sum money can't cover or when a level would reach 98. A full ten therefore
	/// needs rate level 88 or lower and ends at 98 at most. The shared LinesCalculator button is
	/// hidden and its price zeroed first, so only the latest preview from any line is shown, and
	/// the button reappears only when all ten fit.
	/// </summary>
	private void CheckForMultiRatePrice()
	{
		int upgradeCount = 0;
		BigInteger currentPrice = new BigInteger();
		LinesCalculator._Instance.multiUpgradePrice = 0;
		if (LinesCalculator._Instance.multiUpgradeBtn != null)
		{
			LinesCalculator._Instance.multiUpgradeBtn.SetActive(false);
		}
		for (int i = 0; i < 10; i++)
		{
			if (GameMaster.levelsInfo[lineNumber].rateLevel + i >= 98)
			{
				break;
			}
			currentPrice += CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel + i, false);
			if (currentPrice <= GameController._Instance.money)
			{
				LinesCalculator._Instance.multiUpgradePrice = currentPrice;
				upgradeCount++;
			}
			else
			{
				break;
			}
		}
		if (upgradeCount == 10)
		{
			LinesCalculator._Instance.multiCount = upgradeCount;
			LinesCalculator._Instance.multiUpgradeBtn = multiRateBtn.gameObject;
			LinesCalculator._Instance.multiUpgradeBtn.SetActive(true);
			multiRateTxt.text = "x" + upgradeCount + "\n" + GameController._Instance.GetNumber(LinesCalculator._Instance.multiUpgradePrice.ToString());
		}
	}

	/// <summary>
	/// Same as the rate preview with a bound of 99, so a full ten needs reload level 89 or lower
	/// and ends at 99 at most; reload prices carry no prestige multiplier.
	/// </summary>
	private void CheckForMultiReloadPrice()
	{
		int upgradeCount = 0;
		BigInteger currentPrice = new BigInteger();
		LinesCalculator._Instance.multiUpgradePrice = 0;
		if (LinesCalculator._Instance.multiUpgradeBtn != null)
		{
			LinesCalculator._Instance.multiUpgradeBtn.SetActive(false);
		}
		for (int i = 0; i < 10; i++)
		{
			if (GameMaster.levelsInfo[lineNumber].reloadLevel + i >= 99)
			{
				break;
			}
			currentPrice += CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel + i, false);
			if (currentPrice <= GameController._Instance.money)
			{
				LinesCalculator._Instance.multiUpgradePrice = currentPrice;
				upgradeCount++;
			}
			else
			{
				break;
			}
		}
		if (upgradeCount == 10)
		{
			LinesCalculator._Instance.multiCount = upgradeCount;
			LinesCalculator._Instance.multiUpgradeBtn = multiReloadBtn.gameObject;
			LinesCalculator._Instance.multiUpgradeBtn.SetActive(true);
			multiReloadTxt.text = "x" + upgradeCount + "\n" + GameController._Instance.GetNumber(LinesCalculator._Instance.multiUpgradePrice.ToString());
		}
	}

	/// <summary>
	/// Same as the reload preview for earning levels, with the same bound of 99.
	/// </summary>
	private void CheckForMultiEarningPrice()
	{
		int upgradeCount = 0;
		BigInteger currentPrice = new BigInteger();
		LinesCalculator._Instance.multiUpgradePrice = 0;
		if (LinesCalculator._Instance.multiUpgradeBtn != null)
		{
			LinesCalculator._Instance.multiUpgradeBtn.SetActive(false);
		}
		for (int i = 0; i < 10; i++)
		{
			if (GameMaster.levelsInfo[lineNumber].earningLevel + i >= 99)
			{
				break;
			}
			currentPrice += CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel + i, false);
			if (currentPrice <= GameController._Instance.money)
			{
				LinesCalculator._Instance.multiUpgradePrice = currentPrice;
				upgradeCount++;
			}
			else
			{
				break;
			}
		}
		if (upgradeCount == 10)
		{
			LinesCalculator._Instance.multiCount = upgradeCount;
			LinesCalculator._Instance.multiUpgradeBtn = multiPriceBtn.gameObject;
			LinesCalculator._Instance.multiUpgradeBtn.SetActive(true);
			multiPriceTxt.text = "x" + upgradeCount + "\n" + GameController._Instance.GetNumber(LinesCalculator._Instance.multiUpgradePrice.ToString());
		}
	}

	/// <summary>
	/// Linear fire interval: level 1 gives 1.3s and level 50 gives 1.3 - 0.0115 * 49 = 0.7365s.
	/// allowToShoot is false only at level 1.
	/// </summary>
	public void RateTimeValue()
	{
		float multiForBase = (rateMax - rateMin) / 100;
		multiForBase = rateMax - (multiForBase * (GameMaster.levelsInfo[lineNumber].rateLevel - 1));
		lineControll.rateTime = multiForBase;
		if (GameMaster.levelsInfo[lineNumber].rateLevel == 1)
		{
			lineControll.allowToShoot = false;
		}
		else
		{
			lineControll.allowToShoot = true;
		}
	}

	/// <summary>
	/// Per-shot earning times customMulti, also written to the LineController. lineNumber 0 gets 5
	/// plus 1 per level; other lines start at 5 * 10^n and add a tenth of that per level, so
	/// lineNumber 1 at level 10 gives 50 + 5 * 9 = 95, times 3 = 285. Prestige is not applied here,
	/// unlike the panel version.
	/// </summary>
	public BigInteger GetPerShotEarningValue(int level)
	{
		BigInteger earningValueBase = perSecBase * Pow(10, lineNumber);
		BigInteger returnValue;
		if (lineNumber == 0)
			returnValue = perSecBase + (level - 1);
		else
		{
			returnValue = earningValueBase / 10;
			returnValue = earningValueBase + (returnValue * (level - 1));
		}


		lineControll.earning = returnValue * customMulti;
		lineControll.CheckEarningToShow();
		return returnValue * customMulti;
	}

	/// <summary>
	/// Level 1 gives 0.6s and each level removes 0.0045s, so level 21 gives 0.51s.
	/// </summary>
	public void ReloadTimeValue()
	{
		float multiForBase = (reloadMax - reloadMin) / 100;
		multiForBase = reloadMax - (multiForBase * (GameMaster.levelsInfo[lineNumber].reloadLevel - 1));
		lineControll.reloadTime = multiForBase;
	}

	/// <summary>
	/// Repeated multiplication; an exponent of 0 or less returns 1.
	/// </summary>
	private BigInteger Pow(BigInteger big, int pow)
	{
		BigInteger value = 1;
		if (pow == 0)
		{
			return 1;
		}
		for (int i = 0; i < pow; i++)
		{
			value *= big;
		}
		return value;
	}

	/// <summary>
	/// Raises earning by count levels for the cached earningPrice. At level 100 or more it only
	/// refreshes the display, clamps the level to 100 and spends nothing. After a purchase the
	/// price is recomputed for the new level before income, and the ten-level preview is refreshed
	/// unless the cap was hit.
	/// </summary>
	public void EarningButton(int count = 1)
	{
		if (GameMaster.levelsInfo[lineNumber].earningLevel >= 100)
		{
			priceBtn.interactable = false;
			priceTxt.text = "MAX";
			CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
			GetEarningPerSec();
			if (GameMaster.levelsInfo[lineNumber].earningLevel > 100)
			{
				GameMaster.levelsInfo[lineNumber].earningLevel = 100;
			}
			return;
		}
		if (GameController._Instance.money >= earningPrice)
		{
			VibrationManager._instance.Vibrate(TapticModel.light);
			// Killing earlier tweens and resetting the scale keeps rapid taps from compounding the
			// punch.
			Go.killAllTweensWithTarget(earningButtonLevelTxt.transform);
			earningButtonLevelTxt.transform.localScale = Vector3.one;
			Go.to(earningButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch));
			GameController._Instance.SpendMoney(earningPrice);
			GameMaster.levelsInfo[lineNumber].earningLevel += count;
			if (GameMaster.levelsInfo[lineNumber].earningLevel > 100)
			{
				GameMaster.levelsInfo[lineNumber].earningLevel = 100;
			}
			CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
			GetEarningPerSec();
			LinesCalculator._Instance.CheckEarningPerSec();

			if (GameMaster.levelsInfo[lineNumber].earningLevel >= 100)
			{
				priceBtn.interactable = false;
				priceTxt.text = "MAX";
			}
			else
			{
				CheckForMultiEarningPrice();
			}

			GameMaster._Instance.Save();
		}
	}

	/// <summary>
	/// Same flow as EarningButton for reload level and reloadPrice.
	/// </summary>
	public void ReloadButton(int count = 1)
	{
		if (GameMaster.levelsInfo[lineNumber].reloadLevel >= 100)
		{
			reloadBtn.interactable = false;
			reloadTxt.text = "MAX";
			CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel);
			GetEarningPerSec();
			if (GameMaster.levelsInfo[lineNumber].reloadLevel > 100)
			{
				GameMaster.levelsInfo[lineNumber].reloadLevel = 100;
			}
			return;
		}
		if (GameController._Instance.money >= reloadPrice)
		{
			VibrationManager._instance.Vibrate(TapticModel.light);
			Go.killAllTweensWithTarget(reloadingButtonLevelTxt.transform);
			reloadingButtonLevelTxt.transform.localScale = Vector3.one;
			Go.to(reloadingButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch));
			GameController._Instance.SpendMoney(reloadPrice);

			GameMaster.levelsInfo[lineNumber].reloadLevel += count;
			if (GameMaster.levelsInfo[lineNumber].reloadLevel > 100)
			{
				GameMaster.levelsInfo[lineNumber].reloadLevel = 100;
			}
			CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel);
			GetEarningPerSec();
			LinesCalculator._Instance.CheckEarningPerSec();

			if (GameMaster.levelsInfo[lineNumber].reloadLevel >= 100)
			{
				reloadBtn.interactable = false;
				reloadTxt.text = "MAX";
			}
			else
			{
				CheckForMultiReloadPrice();
			}

			GameMaster._Instance.Save();
		}
	}

	/// <summary>
	/// Same flow for rate, plus the tutorial step for lineNumber 0 at rate level 1 and
	/// CheckForPrestige at the cap so the combined button reads RESET or MAX.
	/// </summary>
	public void RateButton(int count = 1)
	{
		if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
		{
			rateBtn.interactable = false;
			rateTxt.text = "MAX";
			CheckForPrestige();
			CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
			GetEarningPerSec();
			if (GameMaster.levelsInfo[lineNumber].rateLevel > 100)
			{
				GameMaster.levelsInfo[lineNumber].rateLevel = 100;
			}
			return;
		}
		if (GameController._Instance.money >= ratePrice)
		{
			VibrationManager._instance.Vibrate(TapticModel.light);
			if (GameMaster.levelsInfo[lineNumber].rateLevel == 1 && lineNumber == 0 && GameMaster.tutLevel == 1)
			{
				Tutorial._Instance.CheckNextTutorial(1, false);
			}
			Go.killAllTweensWithTarget(ratingButtonLevelTxt.transform);
			ratingButtonLevelTxt.transform.localScale = Vector3.one;
			Go.to(ratingButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch));
			CheckButtons();
			GameController._Instance.SpendMoney(ratePrice);

			GameMaster.levelsInfo[lineNumber].rateLevel += count;
			if (GameMaster.levelsInfo[lineNumber].rateLevel > 100)
			{
				GameMaster.levelsInfo[lineNumber].rateLevel = 100;
			}
			CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
			GetEarningPerSec();
			LinesCalculator._Instance.CheckEarningPerSec();

			if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
			{
				rateBtn.interactable = false;
				rateTxt.text = "MAX";
				CheckForPrestige();
			}
			else
			{
				CheckForMultiRatePrice();
			}
			GameMaster._Instance.Save();
		}
	}

	/// <summary>
	/// Buys the ten levels priced by CheckForMultiEarningPrice. There is no money check here; it
	/// relies on the shared button being shown only when the preview found all ten affordable, and
	/// that preview's bound keeps the level at 99 or below without a clamp. The preview runs again
	/// at the end to offer the next batch.
	/// </summary>
	public void MultiEarningButton()
	{
		VibrationManager._instance.Vibrate(TapticModel.light);
		GameController._Instance.SpendMoney(LinesCalculator._Instance.multiUpgradePrice);
		GameMaster.levelsInfo[lineNumber].earningLevel += LinesCalculator._Instance.multiCount;
		CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
		GetEarningPerSec();
		LinesCalculator._Instance.CheckEarningPerSec();
		CheckForMultiEarningPrice();
	}

	/// <summary>
	/// Same as MultiEarningButton for reload.
	/// </summary>
	public void MultiReloadButton()
	{
		VibrationManager._instance.Vibrate(TapticModel.light);
		GameController._Instance.SpendMoney(LinesCalculator._Instance.multiUpgradePrice);
		GameMaster.levelsInfo[lineNumber].reloadLevel += LinesCalculator._Instance.multiCount;
		CheckForReloadPrice(GameMaster.levelsInfo[lineNumber].reloadLevel);
		GetEarningPerSec();
		LinesCalculator._Instance.CheckEarningPerSec();
		CheckForMultiReloadPrice();
	}

	/// <summary>
	/// Same for rate; the preview bound keeps the rate level at 98 or below.
	/// </summary>
	public void MultiRateButton()
	{
		VibrationManager._instance.Vibrate(TapticModel.light);
		GameController._Instance.SpendMoney(LinesCalculator._Instance.multiUpgradePrice);
		GameMaster.levelsInfo[lineNumber].rateLevel += LinesCalculator._Instance.multiCount;
		CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
		GetEarningPerSec();
		LinesCalculator._Instance.CheckEarningPerSec();
		CheckForMultiRatePrice();
	}

	/// <summary>
	/// Combined-button path: when money covers ratePrice it raises earning by one and then rate by
	/// one for ratePrice. Earning goes first because EarningButtonUpgrade checks rateLevel for its
	/// cap; run after, the step that takes rate to 100 would skip the earning level. The panel
	/// texts are refreshed either way.
	/// </summary>
	public void UpgradeButton()
	{

		if (GameController._Instance.money >= ratePrice)
		{
			EarningButtonUpgrade();
			RateButtonUpgrade();

		}
		SetUpgradePanelTexts();
	}

	/// <summary>
	/// Earning step for the combined button: it spends nothing, and its cap check and MAX labels
	/// follow rateLevel rather than earningLevel.
	/// </summary>
	public void EarningButtonUpgrade()
	{
		if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
		{
			priceBtn.interactable = false;
			priceTxt.text = "MAX";
			CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
			GetEarningPerSec();
			if (GameMaster.levelsInfo[lineNumber].earningLevel > 100)
			{
				GameMaster.levelsInfo[lineNumber].earningLevel = 100;
			}
			return;
		}
		VibrationManager._instance.Vibrate(TapticModel.light);
		Go.killAllTweensWithTarget(earningButtonLevelTxt.transform);
		earningButtonLevelTxt.transform.localScale = Vector3.one;
		Go.to(earningButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch));
		GameMaster.levelsInfo[lineNumber].earningLevel++;
		if (GameMaster.levelsInfo[lineNumber].earningLevel > 100)
		{
			GameMaster.levelsInfo[lineNumber].earningLevel = 100;
		}
		CheckForEarningPrice(GameMaster.levelsInfo[lineNumber].earningLevel);
		GetEarningPerSec();
		LinesCalculator._Instance.CheckEarningPerSec();

		if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
		{
			priceBtn.interactable = false;
			priceTxt.text = "MAX";
		}
	}

	/// <summary>
	/// Rate step for the combined button, like RateButton but with no money check of its own, since
	/// UpgradeButton has already compared money with ratePrice.
	/// </summary>
	public void RateButtonUpgrade()
	{
		if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
		{
			rateBtn.interactable = false;
			rateTxt.text = "MAX";
			CheckForPrestige();
			CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
			GetEarningPerSec();
			if (GameMaster.levelsInfo[lineNumber].rateLevel > 100)
			{
				GameMaster.levelsInfo[lineNumber].rateLevel = 100;
			}
			return;
		}
		VibrationManager._instance.Vibrate(TapticModel.light);
		if (GameMaster.levelsInfo[lineNumber].rateLevel == 1 && lineNumber == 0 && GameMaster.tutLevel == 1)
		{
			Tutorial._Instance.CheckNextTutorial(1, false);
		}
		Go.killAllTweensWithTarget(ratingButtonLevelTxt.transform);
		ratingButtonLevelTxt.transform.localScale = Vector3.one;
		Go.to(ratingButtonLevelTxt.transform, 1f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch));
		CheckButtons();
		GameController._Instance.SpendMoney(ratePrice);

		GameMaster.levelsInfo[lineNumber].rateLevel++;
		if (GameMaster.levelsInfo[lineNumber].rateLevel > 100)
		{
			GameMaster.levelsInfo[lineNumber].rateLevel = 100;
		}
		CheckForRatePrice(GameMaster.levelsInfo[lineNumber].rateLevel);
		GetEarningPerSec();
		LinesCalculator._Instance.CheckEarningPerSec();

		if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
		{
			rateBtn.interactable = false;
			rateTxt.text = "MAX";
			CheckForPrestige();
		}

		GameMaster._Instance.Save();
	}

	/// <summary>
	/// Setting the flag lets later CheckButtons calls drive the panel's upgrade button.
	/// </summary>
	public void ShowUpgradePanel()
	{
		if (GameMaster.levelsInfo[lineNumber].rateLevel == 1 && lineNumber == 0 && GameMaster.tutLevel == 1)
		{
			Tutorial._Instance.CheckNextTutorial(1, false);
		}
		upgradePanelOpen = true;
		SetUpgradePanelTexts();
		WindowManager._Instance.ShowUpgradePanel(this);
	}
	/// <summary>
	/// Fills the panel with current and next values. Rate is shown as shots per minute, 60 /
	/// interval: level 1 gives 60 / 1.3 = 46.2 and level 2 gives 60 / 1.2885 = 46.6. Earning values
	/// include prestige. The panel buttons are hidden first, then one state is shown: a payable
	/// upgrade; at the cap, a disabled MAX button once prestige is complete, otherwise the reset
	/// button with its info; or the price on a disabled button.
	/// </summary>
	public void SetUpgradePanelTexts()
	{
		float currentValue = 60 / RateTimeValueForPanel(GameMaster.levelsInfo[lineNumber].rateLevel);
		WindowManager._Instance.rateTxtNow.text = currentValue.ToString("0.0") + "<size=50%>/min";

		currentValue = 60 / RateTimeValueForPanel(GameMaster.levelsInfo[lineNumber].rateLevel + 1);
		WindowManager._Instance.rateTxtNext.text = currentValue.ToString("0.0") + "<size=50%>/min";

		WindowManager._Instance.priceTxtNow.text = GameController._Instance.GetNumber(GetPerShotEarningValueForPanel(GameMaster.levelsInfo[lineNumber].earningLevel).ToString());
		WindowManager._Instance.priceTxtNext.text = GameController._Instance.GetNumber(GetPerShotEarningValueForPanel(GameMaster.levelsInfo[lineNumber].earningLevel + 1).ToString());

		// The name is read from the "GunName" child of the LineController's object.
		WindowManager._Instance.nameAndLevel.text = lineControll.transform.Find("GunName").GetComponent<TextMeshPro>().text;
		WindowManager._Instance.nameAndLevel.text += "\n<size=150%>" + "Level " + GameMaster.levelsInfo[lineNumber].rateLevel;

		WindowManager._Instance.upgradeBtn.gameObject.SetActive(false);
		WindowManager._Instance.resetBtn.gameObject.SetActive(false);
		WindowManager._Instance.resetInfoTxt.gameObject.SetActive(false);

		if (GameController._Instance.money >= ratePrice && GameMaster.levelsInfo[lineNumber].rateLevel < 100)
		{
			WindowManager._Instance.upgradeBtn.gameObject.SetActive(true);
			WindowManager._Instance.upgradeBtnTxt.text = GameController._Instance.GetNumber(ratePrice.ToString());
			WindowManager._Instance.upgradeBtn.interactable = true;
		}
		else if (GameMaster.levelsInfo[lineNumber].rateLevel >= 100)
		{
			WindowManager._Instance.rateTxtNext.text = "MAX";
			WindowManager._Instance.priceTxtNext.text = "MAX";
			if (IsPrestigeComplete())
			{
				WindowManager._Instance.upgradeBtn.gameObject.SetActive(true);
				WindowManager._Instance.upgradeBtnTxt.text = "MAX";
				WindowManager._Instance.upgradeBtn.interactable = false;
			}
			else
			{
				WindowManager._Instance.resetBtn.gameObject.SetActive(true);
				WindowManager._Instance.resetInfoTxt.gameObject.SetActive(true);
				WindowManager._Instance.resetInfoTxt.text = "You will earn x" + (GameMaster.prestigeLevel[lineNumber] + 1) + " more money per shoot";
			}
		}
		else
		{
			WindowManager._Instance.upgradeBtn.gameObject.SetActive(true);
			WindowManager._Instance.upgradeBtnTxt.text = GameController._Instance.GetNumber(ratePrice.ToString());
			WindowManager._Instance.upgradeBtn.interactable = false;
		}

		if (ABTest_Save._Instance.prestige_enabled)
		{
			WindowManager._Instance.prestigeHolder.SetActive(true);
			// Prestige entries start at 1 in BuyLine, so a fresh line shows x 0.
			WindowManager._Instance.prestigeNumber.text = "x " + (GameMaster.prestigeLevel[lineNumber] - 1);
		}
		else
		{
			WindowManager._Instance.prestigeHolder.SetActive(false);
		}

	}
	/// <summary>
	/// Same formula as RateTimeValue for any level, with no effect on the LineController.
	/// </summary>
	public float RateTimeValueForPanel(int level)
	{
		float multiForBase = (rateMax - rateMin) / 100;
		multiForBase = rateMax - (multiForBase * (level - 1));
		return multiForBase;
	}

	/// <summary>
	/// Same as GetPerShotEarningValue but multiplied by the prestige level and with no side
	/// effects, so the panel can show the next level without changing the line.
	/// </summary>
	public BigInteger GetPerShotEarningValueForPanel(int level)
	{
		BigInteger earningValueBase = perSecBase * Pow(10, lineNumber);
		BigInteger returnValue;
		if (lineNumber == 0)
			returnValue = perSecBase + (level - 1);
		else
		{
			returnValue = earningValueBase / 10;
			returnValue = earningValueBase + (returnValue * (level - 1));
		}
		return returnValue * customMulti * GameMaster.prestigeLevel[lineNumber];
	}

	/// <summary>
	/// Once prestige has reached the cap the combined button reads MAX and stops pulsing; otherwise
	/// it reads RESET and pulses.
	/// </summary>
	private void CheckForPrestige()
	{
		if (GameMaster.prestigeLevel[lineNumber] >= GetMaxPrestige())
		{
			upgradeBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "MAX";
			UpgradeButtonHeartBeat(false);
		}
		else
		{
			upgradeBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "RESET";
			UpgradeButtonHeartBeat(true);
		}
	}

	/// <summary>
	/// Old tweens are killed and the scale reset first so repeated calls never stack pulses; with
	/// heart true it scales to 1.1 and back in 0.2s legs without end.
	/// </summary>
	private void UpgradeButtonHeartBeat(bool heart)
	{
		Go.killAllTweensWithTarget(upgradeBtn.transform);
		upgradeBtn.transform.localScale = Vector3.one;
		if (heart)
		{
			Go.to(upgradeBtn.transform, 0.2f, new GoTweenConfig().scale(1.1f).setIterations(-1, GoLoopType.PingPong).setEaseType(GoEaseType.SineIn));
		}
	}

	public bool IsPrestigeComplete()
	{
		return GameMaster.prestigeLevel[lineNumber] >= GetMaxPrestige();
	}

	/// <summary>
	/// Prestige cap from the A/B flags. With prestige off the cap is 1, the starting value, so
	/// prestige counts as complete at once; the limited setting gives 4, three steps above the
	/// start.
	/// </summary>
	private int GetMaxPrestige()
	{
		if (ABTest_Save._Instance.prestige_enabled)
		{
			if (ABTest_Save._Instance.prestige_limited_to_3)
			{
				return 4;
			}
			else
			{
				return 10000;
			}
		}
		else
		{
			return 1;
		}
	}

	/// <summary>
	/// Returns the prestige level minus 1, clamped to 3, or 0 when the colored-targets flag is off;
	/// prestige 1 to 4 map to 0 to 3, and prestige 6 also gives 3.
	/// </summary>
	public int GetMainSiblNumber()
	{
		int myPrestigeLevel = GameMaster.prestigeLevel[lineNumber] - 1;
		if (myPrestigeLevel >= 3)
		{
			myPrestigeLevel = 3;
		}
		if (!ABTest_Save._Instance.colored_targets_for_prestige)
		{
			myPrestigeLevel = 0;
		}
		return myPrestigeLevel;
	}
}

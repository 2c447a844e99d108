/*
 * Opens and closes the game's popups. Each Show method activates a panel and calls
 * WindowBoolean(true, …) to record the panel's name, and each Close method deactivates it and
 * clears that record. Escape goes through ClosePanelByName, which closes some recorded panels or
 * opens the exit panel when none is recorded. Offer buttons go straight to a rewarded ad instead
 * of a panel when the InstantRVBonus A/B flag is set. The class also decides whether to ask for
 * GDPR consent, based on region.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class WindowManager : MonoBehaviour
{
	public static WindowManager _Instance;

	/// <summary>
	/// Holds only the most recently opened window. Opening a second window overwrites it, and
	/// closing any window clears it.
	/// </summary>
	private string windowName = string.Empty;

	public GameObject furryModePanel, noReloadModePanel, allShotPanel, settingPanel, pushNotifPanel, nuclearPanel, ratePanel, double15minPanel, exitPanel, rvBonusPanel;

	public GameObject GDPRPanel;
	public TextMeshProUGUI GDPRTitle, GDPRBody, GDPRLink;

	public GameObject giftPanel;
	public TextMeshProUGUI giftMoneyTxt;
	
	public GameObject timePanel;
	public TextMeshProUGUI timeMoneyTxt;

	/// <summary>
	/// Set by ShowGiftPanel so that CloseGiftPanel can tell crate gifts apart.
	/// </summary>
	private bool isCrate;
	public bool windowIsOpen;

	public TextMeshProUGUI rateUsTxt;

	[Header("Upgrade Button")]
	public GameObject upgradePanel;
	public Button upgradeBtn;
	public Button resetBtn;
	public TextMeshProUGUI resetInfoTxt;
	public TextMeshProUGUI upgradeBtnTxt;
	public TextMeshProUGUI rateTxtNow, rateTxtNext, priceTxtNow, priceTxtNext, nameAndLevel;
	public LineManager currentLM;
	public GameObject prestigeHolder;
	public TextMeshProUGUI prestigeNumber;

	// RV
	public TextMeshProUGUI rvBonusMoney;
	public TextMeshProUGUI rvBonusText;
	public List<Image> adIcons;
	public Sprite videoIcon;
	public Sprite adIcon;


	private void Awake()
	{
		_Instance = this;
		// Count 0 re-shows the current tutorial step without advancing it. This requires
		// Tutorial._Instance to be assigned already.
		Tutorial._Instance.CheckNextTutorial(0, true);

		for (int i = 0; i < adIcons.Count; i++)
		{
			// The A/B flag picks one sprite for every listed ad icon.
			adIcons[i].sprite = ABTest_Save._Instance.rvADIcon ? adIcon : videoIcon;
		}
	}

	private void Update()
	{
		// On Android, Unity reports the back button as Escape.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ClosePanelByName();
		}
	}

	public void ShowUpgradePanel(LineManager lm)
	{
		currentLM = lm;
		upgradePanel.SetActive(true);
		WindowBoolean(true, false, "upgrade");
	}

	public void UpgradePressed()
	{
		currentLM.UpgradeButton();

		// Closes the panel once rateLevel reaches 100, since no further upgrade is offered.
		if (GameMaster.levelsInfo[currentLM.lineNumber].rateLevel >= 100)
		{
			CloseUpgradePanel();
		}
	}

	public void PrestigePresses()
	{
		// Closing first is safe because currentLM stays set for the lines below.
		CloseUpgradePanel();
		GameMaster.prestigeLevel[currentLM.lineNumber]++;
		// Prestige resets earning and rate to 0 and reload to 1. UpgradeButton and CheckButtons
		// then refresh the line from those values.
		GameMaster.levelsInfo[currentLM.lineNumber].earningLevel = 0;
		GameMaster.levelsInfo[currentLM.lineNumber].rateLevel = 0;
		GameMaster.levelsInfo[currentLM.lineNumber].reloadLevel = 1;
		currentLM.UpgradeButton();
		currentLM.CheckButtons();

		currentLM.lineControll.target.ChangeSiblColorByPrestige();
	}

	public void CloseUpgradePanel()
	{
		currentLM.upgradePanelOpen = false;
		upgradePanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	/// <summary>
	/// Pressing an offer takes it off, so the offer countdown runs again.
	/// </summary>
	private void OfferTaken()
	{
		PowerUpsHandler._Instance.allowToCount = true;
		PowerUpsHandler._Instance.buttonShows = false;
	}

	public void ShowFurryPanel()
	{
		OfferTaken();
		// With InstantRVBonus the ad plays at once under the key "furry" and no panel or window
		// state is set. The other offer methods follow the same pattern with their own keys.
		if (ABTest_Save._Instance.InstantRVBonus)
		{
			AdvertisementManager._Instance.ShowReward("furry");
		}
		else
		{
			furryModePanel.SetActive(true);
			WindowBoolean(true, false, "furry");
		}
	}

	public void CloseFurryPanel()
	{
		furryModePanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowAllShotPanel()
	{
		OfferTaken();
		if (ABTest_Save._Instance.InstantRVBonus)
		{
			AdvertisementManager._Instance.ShowReward("rage");
		}
		else
		{
			allShotPanel.SetActive(true);
			WindowBoolean(true, false, "allShot");
		}
	}

	public void CloseAllShotPanel()
	{
		allShotPanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowExit()
	{
		exitPanel.SetActive(true);
		WindowBoolean(true, false, "exit");
	}

	public void CloseExit()
	{
		exitPanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowRVBonus(string money, string desc)
	{
		// When popupAfterRV is off, nothing is shown and no window state changes.
		if (ABTest_Save._Instance.popupAfterRV)
		{
			WindowManager._Instance.rvBonusPanel.SetActive(true);
			// Rich-text size tags show "Added!" at normal size above the money at 180%.
			rvBonusMoney.text = "<size=100%>Added!</size>\n<size=180%>" + money;
			rvBonusText.text = desc;
			WindowBoolean(true, false, "rv");
		}
	}

	public void CloseRVBonus()
	{
		WindowManager._Instance.rvBonusPanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowNuclearPanel()
	{
		OfferTaken();
		if (ABTest_Save._Instance.InstantRVBonus)
		{
			AdvertisementManager._Instance.ShowReward("nuclear");
		}
		else
		{
			nuclearPanel.SetActive(true);
			WindowBoolean(true, false, "nuclear");
		}
	}

	public void CloseNuclearPanel()
	{
		nuclearPanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowNoReloadPanel()
	{
		OfferTaken();
		if (ABTest_Save._Instance.InstantRVBonus)
		{
			AdvertisementManager._Instance.ShowReward("noMercy");
		}
		else
		{
			noReloadModePanel.SetActive(true);
			WindowBoolean(true, false, "noReload");
		}
	}

	public void CloseNoReloadPanel()
	{
		noReloadModePanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowSetting()
	{
		settingPanel.SetActive(true);
		WindowBoolean(true, false, "setting");
	}

	public void CloseSetting()
	{
		settingPanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowRating()
	{
		ratePanel.SetActive(true);
		WindowBoolean(true, false, "rating");
	}

	public void CloseRating()
	{
		ratePanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void Show15minPanel()
	{
		double15minPanel.SetActive(true);
		WindowBoolean(true, false, "15min");
	}

	public void Close15minPanel()
	{
		double15minPanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowGiftPanelButton()
	{
		OfferTaken();
		if (ABTest_Save._Instance.InstantRVBonus)
		{
			AdvertisementManager._Instance.ShowReward("bonus");
		}
		else
		{
			ShowGiftPanel(false);
		}
	}

	public void ShowGiftPanel(bool showSquare, bool set = false, bool crate = false)
	{
		// Credits the money before the panel opens. The set flag is passed only to this LevelUp
		// call, while the displayed amount comes from LevelUp() with its default argument.
		GameController._Instance.AddMoney(GameController._Instance.LevelUp(set), false);
		giftPanel.SetActive(true);
		giftMoneyTxt.text = GameController._Instance.GetNumber(GameController._Instance.LevelUp().ToString());
		isCrate = crate;
		WindowBoolean(true, showSquare, "gift");
	}

	public void CloseGiftPanel()
	{
		giftPanel.SetActive(false);
		// Non-crate gifts end with an interstitial and a rating check; crate gifts skip both. The
		// flag is then reset so the next gift starts as non-crate.
		if (!isCrate)
		{
			AdvertisementManager._Instance.ShowInterstitialAd();
			RatingManager._Instance.CheckRating();
		}
		isCrate = false;
		WindowBoolean(false, false, string.Empty);
	}

	public void ShowTimePanel(BigInteger money)
	{
		GameController._Instance.AddMoney(money);
		timePanel.SetActive(true);
		timeMoneyTxt.text = GameController._Instance.GetNumber(money.ToString());
		// Passes showSquare as true, so the square video is requested with this panel.
		WindowBoolean(true, true, "time");
	}

	public void CloseTimePanel()
	{
		timePanel.SetActive(false);
		// State is cleared before the push prompt opens so that windowName ends as "notif".
		// pushAsked is set first, so the prompt appears only on the first close.
		WindowBoolean(false, false, string.Empty);
		if (!GameMaster.pushAsked)
		{
			GameMaster.pushAsked = true;
			ShowPushNotifPanel();
		}
	}

	public void ShowPushNotifPanel()
	{
		pushNotifPanel.SetActive(true);
		WindowBoolean(true, false, "notif");
	}

	public void ExitTheGame()
	{
		Application.Quit();
	}

	public void RegisterPush()
	{
		// Only records the opt-in and saves; the panel stays open until ClosePushNotifPanel.
		GameMaster.notifIsEnable = true;
		GameMaster._Instance.Save();
	}

	public void ClosePushNotifPanel()
	{
		pushNotifPanel.SetActive(false);
		WindowBoolean(false, false, string.Empty);
	}

	/// <summary>
	/// Region codes compared exactly with PreciseLocale.GetRegion(). Both "UK" and "GB" are listed
	/// so that either form matches.
	/// </summary>
	static string[] gdpr_zones =
		new string[]
		{
			"AT", "BE", "BG", "CH", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FR", "GR", "HR", "HU", "IE", "IT", "LT", "LU", "LV", "MT", "NL", "PL", "PT", "RO", "SE", "SI",
			"SK", "UK", "GB"
		};

	private void ShowGDPR()
	{
		WindowBoolean(true, false, "gdpr");
		GDPRPanel.SetActive(true);
		// Picks French, German, Italian or Spanish text by language code, and falls back to
		// English.
		if (PreciseLocale.GetLanguage() == "fr")
		{
			GDPRTitle.text = "Importante mise à jour de la politique de confidentialité";
			GDPRBody.text = "Nous avons mis à jour notre politique de confidentialité et nos conditions de service pour être en conformité avec le règlement général sur la protection des données de l'UE (GDPR).\nVous trouverez plus d'informations ici:";
			GDPRLink.text = "Politique de confidentialité et conditions";
		}
		else if (PreciseLocale.GetLanguage() == "de")
		{
			GDPRTitle.text = "Wichtige Aktualisierungen der Richtlinien";
			GDPRBody.text = "Wir haben unsere Datenschutzrichtlinien und Nutzungsbedingungen aktualisiert, damit sie der EU-Datenschutz-Grundverordnung (DSGVO) entsprechen.\nMehr Informationen dazu hier:";
			GDPRLink.text = "Datenschutzrichtlinien und Geschäftsbedingungen";
		}
		else if (PreciseLocale.GetLanguage() == "it")
		{
			GDPRTitle.text = "Aggiornamenti importanti della Policy";
			GDPRBody.text = "Abbiamo aggiornato la nostra policy sulla privacy e le nostre condizioni, in conformità con il Regolamento generale sulla protezione dei dati (GDPR).Per maggiori informazioni, consulta questa pagina:";
			GDPRLink.text = "Informativa sulla privacy e termini";
		}
		else if (PreciseLocale.GetLanguage() == "es")
		{
			GDPRTitle.text = "Importantes actualizaciones de nuestra política";
			GDPRBody.text = "Hemos actualizado nuestra política y nuestras condiciones de servicio, para asegurar el cumplimiento de las leyes de protección de datos (RGPD).\nMás información en:";
			GDPRLink.text = "Política de privacidad y condiciones de servicio";
		}
		else
		{
			GDPRTitle.text = "Important Policy Updates";
			GDPRBody.text = "We have updated our privacy policy and terms of service to be in compliance with EU’s General Data Protection Regulation (GDPR).\nMore information may be found here:";
			GDPRLink.text = "Privacy Policy and terms";
		}
	}

	public void CloseGDPR()
	{
		GDPRPanel.SetActive(false);
		// Closing counts as the answer, and the answer is saved immediately.
		GameMaster.GDPRAnswer = true;
		WindowBoolean(false, false, string.Empty);

		GameMaster._Instance.Save();
	}

	public void OpenURL()
	{
		Application.OpenURL("https://privacy.example/");
	}

	public static bool ShouldAskConsent()
	{
		// A stored agreed_gdpr of 1 suppresses the prompt regardless of region.
		if (PlayerPrefs.GetInt("agreed_gdpr", 0) == 1) return false;

		var region = PreciseLocale.GetRegion();
		// Example: "DE" is at index 6, so the method returns true; "US" gives -1, so it returns
		// false.
		return Array.IndexOf(gdpr_zones, region) >= 0;
	}

	private void WindowBoolean(bool set, bool showSquare, string name)
	{
		if (set)
		{
			windowIsOpen = true;
			windowName = name;
			// The square video is requested only when asked for, but closing always calls
			// CloseSquareVideo.
			if (showSquare) ExampleAppScript._Instance.OnSquareVideoCall();
		}
		else
		{
			windowIsOpen = false;
			windowName = string.Empty;
			ExampleAppScript._Instance.CloseSquareVideo();
		}
	}

	/// <summary>
	/// Escape closes only the upgrade, setting, exit and rv windows; other recorded names do
	/// nothing. With no window recorded, Escape opens the exit panel. For example, pressing Escape
	/// twice from the exit panel closes it and then opens it again.
	/// </summary>
	private void ClosePanelByName()
	{
		switch (windowName)
		{
			case "upgrade":
				CloseUpgradePanel();
				break;
			case "furry":
				break;
			case "allShot":
				break;
			case "nuclear":
				break;
			case "noReload":
				break;
			case "setting":
				CloseSetting();
				break;
			case "exit":
				CloseExit();
				break;
			case "rating":
				break;
			case "15min":
				break;
			case "gift":
				break;
			case "time":
				break;
			case "notif":
				break;
			case "gdpr":
				break;
			case "rv":
				CloseRVBonus();
				break;
			default:
				ShowExit();
				break;
		}
	}
}

/// <summary>
/// Ad formats with fixed numeric values.
/// </summary>
public enum AdType
{
	INTERSTITIAL = 0,
	REWARDEDVIDEO = 1,
	BANNER = 2,
}

/*
 * Runs the timed power-ups (furry, no-reload, all-shot, nuclear and double coin), offline earnings
 * and random power-up offers. Starting a mode sets a local flag and the matching GameMaster flag,
 * changes a setting on GameController or LinesCalculator and stamps powerUpsStartTime. Each frame,
 * Update checks the clock against that stamp, updates the PowerUpTimers display and undoes the
 * setting when time runs out. The four timed modes share one stamp, so starting one restarts the
 * countdown of any that is still running. When nothing is active, Update counts toward an offer
 * and sets one pre-flag. CheckTargetSprite then turns it into powerNumber, and ShowPowerUpButton
 * shows the matching button.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PowerUpsHandler : MonoBehaviour
{
    public static PowerUpsHandler _Instance;
	/// <summary>
	/// Set by ShowPowerUpButton; while it is true, Update resets its offer timer instead of
	/// counting.
	/// </summary>
	public bool buttonShows;
    private bool isDouble;
    private bool isDouble15min;
    public GameObject doubleBtn;
    public GameObject doubleTimer;
    public TextMeshProUGUI doubleTimerTxt;
    public GameObject doubleHolder;
    /// <summary>
    /// Start of the current double-coin period; Update measures 5 or 15 minutes from this value,
    /// not from powerUpsStartTime.
    /// </summary>
    private System.DateTime doubleCoin = new System.DateTime();
    private bool isFurry;
    private bool isDoubleFurry;
    private bool isNoReload;
    private bool isDoubleNoReload;
    private bool isAllShot;
    private bool isDoubleAllShot;
    private bool isNucleared;
    private bool isDoubleNucleared;
    /// <summary>
    /// Offer flags: Update's random pick sets at most one, and CheckTargetSprite clears it when it
    /// hands out the sprite.
    /// </summary>
    public bool preFurry;
    public bool preGifted;
	public bool preNoReload;
	public bool preAllShooting;
	public bool preNuclear;

	public Sprite allShotSprite;
	public Sprite nuclearSprite;
	public Sprite noReloadSprite;
	public Sprite dollarSprite;
	public Sprite furrySprite;
	public Sprite defaultSprite;

	public GameObject furryButton;
	public GameObject dollarButton;
	public GameObject noReloadButton;
	public GameObject allShotButton;
	public GameObject nuclearButton;

    /// <summary>
    /// Shared start stamp for furry, no-reload, all-shot and nuclear; each mode's remaining time is
    /// its duration minus the time since this stamp.
    /// </summary>
    public System.DateTime powerUpsStartTime = new System.DateTime();
    /// <summary>
    /// Set in Awake, so StartCheck measures the saved double-coin time from the moment this object
    /// woke.
    /// </summary>
    private System.DateTime current = new System.DateTime();

    public PowerUpTimers furryShowTime;
    public PowerUpTimers noReloadShowTime;
    public PowerUpTimers allShotShowTime;
    public PowerUpTimers nuclearShowTime;
    
    /// <summary>
    /// Seconds counted while no timed mode is active and no offer button shows; reset to 0
    /// otherwise.
    /// </summary>
    private float timer;
    /// <summary>
    /// The first offer comes after 30 s by default; after each pick this becomes 40 s.
    /// </summary>
    public float timeToShowPowerUp = 30;
    /// <summary>
    /// Cleared once an offer is picked; nothing in this class sets it back to true.
    /// </summary>
    public bool allowToCount = true;
    /// <summary>
    /// While true, Update returns at once, which freezes camera shake, countdowns and offer
    /// counting.
    /// </summary>
    public bool inInterstitial;

	private int powerUpRandom;
	/// <summary>
	/// -1 until CheckTargetSprite consumes a flag; 0 to 4 then choose the button in
	/// ShowPowerUpButton.
	/// </summary>
	private int powerNumber = -1;

    /// <summary>
    /// Offline earnings worked out by CheckTimeMoney; startTimeMoney keeps the amount the time
    /// panel offered, and GetTimeMoney pays from it.
    /// </summary>
    public BigInteger timeMoney = new BigInteger();
    public BigInteger startTimeMoney = new BigInteger();

	public ParticleSystem sparks;
	public GameObject redScreen;
	private float tapticTimer;
	/// <summary>
	/// Rest size of the camera, read in Start; the nuclear shake moves around it, and the camera
	/// eases back to it afterwards.
	/// </summary>
	private float orthoSize = 10;
    void Awake()
    {
        _Instance = this;
        current = System.DateTime.Now;
        if (Application.isEditor)
        {
            // With runInBackground off, the editor pauses when its window loses focus, as a device
            // does.
            Application.runInBackground = false;
        }
    }
    // Use this for initialization
    void Start()
    {
        StartCheck();
		orthoSize = Camera.main.orthographicSize;
    }

    private void StartCheck()
    {
        // Every timed mode is cleared here, so none resumes after a restart; only double coin is
        // restored from its saved stamp.
        System.TimeSpan doubleTime = new System.TimeSpan(0, 0, 0);

        GameMaster.isFurry = false;
        GameMaster.isDoubleFurry = false;
        GameMaster.isNoReload = false;
        GameMaster.isDoubleNoReload = false;
        GameMaster.isAllShot = false;
        GameMaster.isDoubleAllShot = false;
        GameMaster.isNucleared = false;
        GameMaster.isDoubleNucleared = false;
        GameMaster.powerUpModeTimer = System.DateTime.Now;

        if (GameMaster.isDoubleCoin)
	        doubleTime = new System.TimeSpan(0,5,0);
        else if (GameMaster.isDoubleCoin15min)
            doubleTime = new System.TimeSpan(0, 15, 0);

		// Remaining time = duration − (wake time − saved start). For example, a 15-minute boost
		// saved 10 minutes ago leaves 5 minutes and resumes; one saved 20 minutes ago gives −5
		// minutes and clears both flags.
		doubleTime -= current - GameMaster.doubleCoinTimer;
		if (doubleTime.TotalSeconds >= 0) 
		{
			if(GameMaster.isDoubleCoin)
				StartDoubleCoin(false);
            else if(GameMaster.isDoubleCoin15min)
                StartDoubleCoin15min(false);
			// StartDoubleCoin(false) set the local stamp to now, so it is moved back to the saved
			// start; otherwise the boost would restart at full length.
			doubleCoin = GameMaster.doubleCoinTimer;
		}
        else
        {
            GameMaster.isDoubleCoin = false;
            GameMaster.isDoubleCoin15min = false;
        }

        CheckTimeMoney();
    }

    private void CheckTimeMoney() 
    {
        // When the stored money string is "0", no offline earnings are worked out.
        if (GameMaster.money == "0")
            return;

        System.TimeSpan subTime = System.DateTime.Now - GameMaster.currentTime;

        // Offline time is capped at 48 hours, which is 172800 seconds. Three days away pays 172800
        // × earningPerSec, while 2 hours away pays 7200 × earningPerSec.
        if ((float)subTime.TotalHours > 48) 
        {
            timeMoney = 172800 * LinesCalculator._Instance.earningPerSec;
        }
        else
        {
            timeMoney = Mathf.FloorToInt((float)subTime.TotalSeconds) * LinesCalculator._Instance.earningPerSec; 
        }


        // The panel appears only after at least 30 minutes away. A shorter absence still sets
        // timeMoney, but startTimeMoney and the panel are left unchanged.
        if (timeMoney > 0 && subTime.TotalMinutes >= 30)
        {
			startTimeMoney = timeMoney;
            WindowManager._Instance.ShowTimePanel(timeMoney);
        }
    }

    // Update is called once per frame
    void Update()
    {
		if (inInterstitial)
			return;

		if (isNucleared || isDoubleNucleared) 
		{
			// Each frame the camera eases toward a size jittered by ±0.5 and a position jittered
			// by ±0.4 at rate 15·deltaTime, which makes it shake. Outside nuclear mode it eases
			// back to orthoSize and the origin at rate deltaTime.
			Camera.main.orthographicSize = Mathf.Lerp (Camera.main.orthographicSize, orthoSize + Random.Range (-0.5f, 0.5f), Time.deltaTime * 15);
			Camera.main.transform.position = Vector3.Lerp (Camera.main.transform.position, new Vector3 (Random.Range (-0.4f, 0.4f), Random.Range (-0.4f, 0.4f), 0), Time.deltaTime * 15);
			tapticTimer += Time.deltaTime;
			// Every 0.2 s one of six vibration patterns is picked; the integer Random.Range
			// excludes its upper bound, so it returns 0 to 5.
			if (tapticTimer >= 0.2f) 
			{
                tapticTimer = 0;

                switch (Random.Range (0, 6)) {
				case 0:
					VibrationManager._instance.Vibrate (TapticModel.light);
					break;
				case 1:
					VibrationManager._instance.Vibrate (TapticModel.medium);
					break;
				case 2:
					VibrationManager._instance.Vibrate (TapticModel.heavy);
					break;
				case 3:
					VibrationManager._instance.Vibrate (TapticModel.error);
					break;
				case 4:
					VibrationManager._instance.Vibrate (TapticModel.success);
					break;
				case 5:
					VibrationManager._instance.Vibrate (TapticModel.warning);
					break;
				}
			}
		} 
		else 
		{
			Camera.main.orthographicSize = Mathf.Lerp (Camera.main.orthographicSize, orthoSize, Time.deltaTime);
			Camera.main.transform.position = Vector3.Lerp (Camera.main.transform.position, Vector3.zero, Time.deltaTime);
		}


        current = System.DateTime.Now;
        // Stored every frame; CheckTimeMoney later measures time away from this last value.
        GameMaster.currentTime = current;

        if (isFurry || isDoubleFurry)
        {
            // Furry lasts 2 minutes in both forms; single and double differ only in the furryPower
            // set by FurryMode.
            System.TimeSpan furryTime = new System.TimeSpan(0, 2, 0);
            // For example, a mode started 130 s ago gives −10 s, which ends the mode and resets
            // furryPower to 1.
            furryTime -= current - powerUpsStartTime;
            if (furryTime.TotalSeconds >= 0)
            {
                furryShowTime.SetTime(furryTime, 120);
                
            }
            else
            {
                isFurry = false;
                isDoubleFurry = false;
                GameMaster.isFurry = false;
                GameMaster.isDoubleFurry = false;
                GameController._Instance.furryPower = 1;
                furryShowTime.gameObject.SetActive(false);
            }
        }

        if (isDouble || isDouble15min)
        {
            System.TimeSpan doubleTime = new System.TimeSpan();

			// 5 minutes for the plain boost and 15 for the 15-minute one; the first matching flag
			// wins.
			if(isDouble)
				doubleTime = new System.TimeSpan(0,5,0);
            else if(isDouble15min)
                doubleTime = new System.TimeSpan(0, 15, 0);

            doubleTime -= current - doubleCoin;
            if (doubleTime.TotalSeconds >= 0)
            {
                doubleTimerTxt.text = doubleTime.ToString().Split('.')[0];
            }
            else
            {
                EndDoubleCoin();
            }
        }

        if (isNoReload || isDoubleNoReload)
        {
            // Single lasts 60 s and double 180 s; fullSeconds scales the fill so it falls from 1
            // to 0 over that span.
            System.TimeSpan noReloadTime = new System.TimeSpan(0, 0, 0);
            float fullSeconds = 0;
            if (isNoReload)
            {
                noReloadTime = new System.TimeSpan(0, 1, 0);
                fullSeconds = 60f;
            }
            else
            {
                noReloadTime = new System.TimeSpan(0, 3, 0);
                fullSeconds = 180f;
            }
            noReloadTime -= current - powerUpsStartTime;
            if (noReloadTime.TotalSeconds >= 0)
            {
                noReloadShowTime.SetTime(noReloadTime, fullSeconds);
            }
            else
            {
                isNoReload = false;
                isDoubleNoReload = false;
                GameMaster.isNoReload = false;
                GameMaster.isDoubleNoReload = false;
                LinesCalculator._Instance.reload = true;
                noReloadShowTime.gameObject.SetActive(false);
            }
        }


        if (isAllShot || isDoubleAllShot)
        {
            // Same timing as no-reload: 60 s single or 180 s double, and expiry turns
            // LinesCalculator.AllShot off.
            System.TimeSpan allShotTime = new System.TimeSpan(0, 0, 0);
            float fullSeconds = 0;
            if (isAllShot)
            {
                allShotTime = new System.TimeSpan(0, 1, 0);
                fullSeconds = 60f;
            }
            else
            {
                allShotTime = new System.TimeSpan(0, 3, 0);
                fullSeconds = 180f;
            }
            allShotTime -= current - powerUpsStartTime;
            if (allShotTime.TotalSeconds >= 0)
            {
                allShotShowTime.SetTime(allShotTime, fullSeconds);
            }
            else
            {
                isAllShot = false;
                isDoubleAllShot = false;
                GameMaster.isAllShot = false;
                GameMaster.isDoubleAllShot = false;
                LinesCalculator._Instance.AllShot = false;
				allShotShowTime.gameObject.SetActive(false);
            }
        }

        if (isNucleared || isDoubleNucleared)
        {
            // 10 s single or 30 s double. Expiry undoes each change Nucleared made: reload,
            // earnings multiplier, furryPower, sparks and red screen.
            System.TimeSpan nuclearTime = new System.TimeSpan(0, 0, 0);
            float fullSeconds = 0;
            if (isNucleared)
            {
                nuclearTime = new System.TimeSpan(0, 0, 10);
                fullSeconds = 10f;
            }
            else
            {
                nuclearTime = new System.TimeSpan(0, 0, 30);
                fullSeconds = 30f;
            }
            nuclearTime -= current - powerUpsStartTime;
            if (nuclearTime.TotalSeconds >= 0)
            {
                nuclearShowTime.SetTime(nuclearTime, fullSeconds);
            }
            else
            {
                isNucleared = false;
                isDoubleNucleared = false;
                GameMaster.isNucleared = false;
                GameMaster.isDoubleNucleared = false;
                LinesCalculator._Instance.reload = true;

                LinesCalculator._Instance.CheckAllEarningsNuclearedToShow(1);

                GameController._Instance.furryPower = 1;
                
				nuclearShowTime.gameObject.SetActive(false);
				sparks.Stop (true);
				redScreen.SetActive (false);
            }
        }

		if (allowToCount) 
		{
			// Counting uses the GameMaster flags, not the local ones, and any active mode or a
			// visible offer button resets the timer.
			if (!GameMaster.isDoubleNucleared && !GameMaster.isNucleared && !GameMaster.isFurry && !GameMaster.isDoubleFurry && !GameMaster.isAllShot && !GameMaster.isDoubleAllShot && !GameMaster.isNoReload && !GameMaster.isDoubleNoReload && !buttonShows) {
				timer += Time.deltaTime;
				if (timer >= timeToShowPowerUp) {
					timer = 0;
					timeToShowPowerUp = 40;
					// An offer is picked only when online, or whenever the InstantRVBonus test
					// flag is off.
					if (AdvertisementManager._Instance.CheckConnection () || !ABTest_Save._Instance.InstantRVBonus) {
						// With either test flag on, the range is 0 to 3, so choice 4 (no-reload)
						// can't come up.
						if (ABTest_Save._Instance.NoReloadButton || ABTest_Save._Instance.OneUpgradeButton) 
						{
							powerUpRandom = Random.Range (0, 4);
						} else {
							powerUpRandom = Random.Range (0, 5);
						}

						if (powerUpRandom == 0) {
							preFurry = true;
							allowToCount = false;
						} else if (powerUpRandom == 1) {
							preGifted = true;
							allowToCount = false;
						} else if (powerUpRandom == 2) {
							preAllShooting = true;
							allowToCount = false;
						} else if (powerUpRandom == 3) {
							preNuclear = true;
							allowToCount = false;
						} else if (powerUpRandom == 4) {
							preNoReload = true;
							allowToCount = false;
						}
							
					}

				}
			} else {
				timer = 0;
			}
		}
    }

    /// <summary>
    /// This one-argument overload always writes the GameMaster flags and powerUpModeTimer. The
    /// two-argument overload below sets only the local flags, and writes powerUpModeTimer only when
    /// set is true.
    /// </summary>
    public void FurryMode(bool doubleFurry = false)
    {
        if (doubleFurry)
        {
            isDoubleFurry = true;
            GameMaster.isDoubleFurry = true;
            GameController._Instance.furryPower = 0.15f;
        }
        else
        {
            isFurry = true;
            GameMaster.isFurry = true;
            GameController._Instance.furryPower = 0.5f;
        }
        // This resets the shared stamp, so any other timed mode still running also restarts its
        // countdown from now.
        powerUpsStartTime = System.DateTime.Now;
        GameMaster.powerUpModeTimer = powerUpsStartTime;
        furryShowTime.gameObject.SetActive(true);

        WindowManager._Instance.CloseFurryPanel();
    }

    public void FurryMode(bool doubleFurry = false, bool set = false)
    {
        if (doubleFurry)
        {
            isDoubleFurry = true;
            GameController._Instance.furryPower = 0.15f;
        }
        else
        {
            isFurry = true;
            GameController._Instance.furryPower = 0.5f;
        }
        powerUpsStartTime = System.DateTime.Now;
        if (set)
            GameMaster.powerUpModeTimer = powerUpsStartTime;
        furryShowTime.gameObject.SetActive(true);

        WindowManager._Instance.CloseFurryPanel();
    }

    /// <summary>
    /// Both NoReload overloads set the GameMaster flags; they differ only in whether
    /// powerUpModeTimer is written.
    /// </summary>
    public void NoReload(bool doubleReload = false)
    {
        if (doubleReload)
        {
            isDoubleNoReload = true;
            GameMaster.isDoubleNoReload = true;
            LinesCalculator._Instance.reload = false;
        }
        else
        {
            isNoReload = true;
            GameMaster.isNoReload = true;
            LinesCalculator._Instance.reload = false;
        }
        powerUpsStartTime = System.DateTime.Now;
        GameMaster.powerUpModeTimer = powerUpsStartTime;
        
        noReloadShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseNoReloadPanel();
    }

    public void NoReload(bool doubleReload = false, bool set = false)
    {
        if (doubleReload)
        {
            isDoubleNoReload = true;
            GameMaster.isDoubleNoReload = true;
            LinesCalculator._Instance.reload = false;
        }
        else
        {
            isNoReload = true;
            GameMaster.isNoReload = true;
            LinesCalculator._Instance.reload = false;
        }
        powerUpsStartTime = System.DateTime.Now;
        if (set)
            GameMaster.powerUpModeTimer = powerUpsStartTime;
        
        noReloadShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseNoReloadPanel();
    }

    public void AllShot(bool doubleShot = false)
    {
        // Calling AllShot(x) picks this overload, since it needs no default filled; it forwards
        // with set true.
        AllShot(doubleShot, true);
    }

    public void AllShot(bool doubleShot = false, bool set = false)
    {
        if (doubleShot)
        {
            isDoubleAllShot = true;
            GameMaster.isDoubleAllShot = true;
            LinesCalculator._Instance.AllShot = true;
        }
        else
        {
            isAllShot = true;
            GameMaster.isAllShot = true;
            LinesCalculator._Instance.AllShot = true;
        }
        powerUpsStartTime = System.DateTime.Now;
        if(set)
            GameMaster.powerUpModeTimer = powerUpsStartTime;
        allShotShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseAllShotPanel();
    }

    public void Nucleared(bool doubleNuc = false)
    {
        Nucleared(doubleNuc, true);
    }

    /// <summary>
    /// Turns reload off, shows earnings at 10×, sets furryPower to 0.15 and starts the sparks and
    /// red screen; Update undoes all of these when the 10 or 30 s run out.
    /// </summary>
    public void Nucleared(bool doubleNuc, bool set = false)
    {
        if (!doubleNuc)
        {
            GameMaster.isNucleared = true;
            isNucleared = true;
        }
        else
        {
            isDoubleNucleared = true;
            GameMaster.isDoubleNucleared = true;
        }
        powerUpsStartTime = System.DateTime.Now;
        if (set)
            GameMaster.powerUpModeTimer = powerUpsStartTime;
        LinesCalculator._Instance.reload = false;
        LinesCalculator._Instance.CheckAllEarningsNuclearedToShow(10);

        GameController._Instance.furryPower = 0.15f;

        sparks.Play(true);
        redScreen.SetActive (true);

        nuclearShowTime.gameObject.SetActive(true);
        WindowManager._Instance.CloseNuclearPanel();
    }

    private float TimeDiff(System.DateTime first, System.DateTime second)
    {
        return System.Math.Abs((float)(first - second).TotalSeconds);
    }

	/// <summary>
	/// Checks the flags in a fixed order (furry, gifted, no-reload, all-shot, nuclear) and consumes
	/// only the first one set, recording its index in powerNumber. With no flag set it returns the
	/// target's sprite, or defaultSprite when target is null.
	/// </summary>
	public Sprite CheckTargetSprite(TargetObject target = null)
	{
		if (preFurry) 
		{
			powerNumber = 0;
			preFurry = false;
			return furrySprite;
		}

		if (preGifted) 
		{
			powerNumber = 1;
			preGifted = false;
			return dollarSprite;
		}

		if (preNoReload) 
		{
			powerNumber = 2;
			preNoReload = false;
			return noReloadSprite;
		}

		if (preAllShooting) 
		{
			powerNumber = 3;
			preAllShooting = false;
			return allShotSprite;
		}

		if (preNuclear) 
		{
			powerNumber = 4;
			preNuclear = false;
			return nuclearSprite;
		}

		if (target == null)
			return defaultSprite;

		return target.mainSprite;
	}

	public void ShowPowerUpButton()
	{		
		// powerNumber keeps its last value after this call, so calling again without a new pick
		// shows the same button again.
		buttonShows = powerNumber >= 0;
		switch (powerNumber) 
		{
		case 0: furryButton.SetActive (true); break;
		case 1: dollarButton.SetActive (true); break;
		case 2: noReloadButton.SetActive (true); break;
		case 3: allShotButton.SetActive (true); break;
		case 4: nuclearButton.SetActive (true); break;
		default: break;
		}
	}
    public void GiveGift()
    {
        // The player is paid twice the LevelUp value, while the bonus panel shows three times that
        // value.
        BigInteger bonusMoney = GameController._Instance.LevelUp() * 2;
        BigInteger giftWithoutDoubleIncome = GameController._Instance.LevelUp() * 3;
        GameController._Instance.AddMoney(bonusMoney);
        WindowManager._Instance.CloseGiftPanel();
        WindowManager._Instance.ShowRVBonus(GameController._Instance.GetNumber(giftWithoutDoubleIncome.ToString()), "Bonus Earning");
    }
    public void StartDoubleCoin(bool set = true)
    {
        // Passing set false keeps GameMaster.doubleCoinTimer unchanged, which is how StartCheck
        // resumes a saved boost.
        doubleCoin = System.DateTime.Now;
        if (set)
            GameMaster.doubleCoinTimer = doubleCoin;
        isDouble = true;
        GameMaster.isDoubleCoin = true;
        doubleBtn.SetActive(false);
        doubleTimer.SetActive(true);
        doubleTimerTxt.text = "01:00:00";
        // Earnings are shown at 2×, and the holder slides to x = −150 over 0.5 s.
        LinesCalculator._Instance.CheckAllEarningsToShow(2);
        Go.to(doubleHolder.transform, 0.5f, new GoTweenConfig().anchoredPosition(new Vector2(-150, 0), false).setEaseType(GoEaseType.BackEaseIn));
    }

    public void StartDoubleCoin15min(bool set = true)
    {
        doubleCoin = System.DateTime.Now;
        if (set)
            GameMaster.doubleCoinTimer = doubleCoin;
        // Clearing the 5-minute flags makes Update's first-match check measure 15 minutes.
        isDouble = false;
        GameMaster.isDoubleCoin = false;
        isDouble15min = true;
        GameMaster.isDoubleCoin15min = true;
        doubleBtn.SetActive(false);
        doubleTimer.SetActive(true);
        doubleTimerTxt.text = "01:00:00";
        LinesCalculator._Instance.CheckAllEarningsToShow(2);
        Go.to(doubleHolder.transform, 0.5f, new GoTweenConfig().anchoredPosition(new Vector2(-150, 0), false).setEaseType(GoEaseType.BackEaseIn));
    }

    public void EndDoubleCoin()
    {
        isDouble = false;
        isDouble15min = false;
        GameMaster.isDoubleCoin = false;
        GameMaster.isDoubleCoin15min = false;
        // Resets the earnings multiplier to 1 and slides the holder back to x = 0.
        LinesCalculator._Instance.coeficient = 1;
        doubleBtn.SetActive(true);
        doubleTimer.SetActive(false);
        doubleTimerTxt.text = string.Empty;
        LinesCalculator._Instance.CheckAllEarningsToShow(1);
        Go.to(doubleHolder.transform, 0.6f, new GoTweenConfig().anchoredPosition(new Vector2(0, 0), false).setEaseType(GoEaseType.ExpoIn));
    }

    public void GetTimeMoney(bool doubleM) 
    {
        // Only when doubleM is true does this add anything: twice startTimeMoney, while the panel
        // reports three times it. When doubleM is false the panel just closes.
        BigInteger bonusMoney = startTimeMoney * 2; 
        BigInteger timeMoneyWithoutDoubleIncome = startTimeMoney * 3;
        if (doubleM)
            GameController._Instance.AddMoney(bonusMoney, true);
        WindowManager._Instance.CloseTimePanel();

        if(doubleM)
            WindowManager._Instance.ShowRVBonus(GameController._Instance.GetNumber(timeMoneyWithoutDoubleIncome.ToString()),"Offline Earning");
    }

	/// <summary>
	/// On regaining focus, offline earnings are measured from the currentTime stored in the last
	/// Update, gameTimer is reset and session_start is logged. On losing focus, session_end is
	/// logged with the time accumulated since then.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			CheckTimeMoney ();
			GameController._Instance.TenjinConnect ();
			GameController._Instance.gameTimer = 0;
			GameController._Instance.AmplitudeLogEvent("session_start");
		}
		else
		{
			GameController._Instance.AmplitudeLogEvent ("session_end", new Dictionary<string, object>
				{
					{ "time", GameController._Instance.gameTimer }
				});
		}
	}
}

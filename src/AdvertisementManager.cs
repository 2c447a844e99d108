/*
 * Runs one persistent ad controller that sets up interstitial and rewarded video units, pauses the
 * game while an ad shows, and gives the reward the player asked for. Start may take unit IDs from
 * GPJSON and then initialises the ads manager. Update counts down the interstitial cooldown and,
 * once a second, sets the registered buttons to whether a rewarded video is loaded. ShowReward
 * stores a mode string, and the SDK's reward event runs OnCompleteRewardedShow, which applies that
 * mode's reward and clears it. Each pause (timeScale 0 plus InterstitialTimeManage(true)) is
 * undone by a not-ready, show-failed, reward, close, failure or dismiss path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;

public class AdvertisementManager : MonoBehaviour
{
	private const string APPLOVIN_SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";
	public float resetTimerForRewarded = 50;
	/// <summary>
	/// Seconds before the first interstitial may show; Start copies it into interstitialCheck.
	/// </summary>
	public float resetTimerForInterstitial = 40;
	/// <summary>
	/// CheckConnection sets these buttons interactable only while a rewarded video is loaded.
	/// </summary>
	public List<Button> buttons = new List<Button>();
	public static AdvertisementManager _Instance;
	bool IsPreloadingRewardedVideo;
	/// <summary>
	/// Reward source set by ShowReward and read by the switch in OnCompleteRewardedShow, which then
	/// resets it to empty.
	/// </summary>
	string modeString = string.Empty;
	float counter;
	/// <summary>
	/// Seconds left before another interstitial may show; it can go negative, and any value of 0 or
	/// less counts as ready.
	/// </summary>
	float interstitialCheck;
	/// <summary>
	/// Collects seconds until it reaches 1, then CheckConnection runs and it restarts from 0.
	/// </summary>
	float buttonsCheck;
	DateTime adStartTime = new DateTime();
	DateTime powerUpsStartTimeAtAd;
	/// <summary>
	/// Set by the loaded event and cleared by the failed event; ShowInterstitialAd will not show
	/// without it.
	/// </summary>
	bool interstitialIsReady = false;
	/// <summary>
	/// Only index 0 of each unit array is used, and Start may overwrite it.
	/// </summary>
	private string[] _interstitialAdUnits = new string[] { "YOUR_INTERSTITIAL_AD_UNIT_ID" };
	private string[] _rewardedVideoAdUnits = new string[] { "YOUR_REWARDED_VIDEO_AD_UNIT_ID" };
	private string[] _bannerAdUnits = new string[] { string.Empty };

	void Awake()
	{
		if(_Instance == null)
			_Instance = this;
	}

	void OnEnable()
	{
		// The first enabled instance persists across scenes; a later one destroys its own
		// GameObject, and its OnDisable removes the handlers it adds below.
		if(_Instance == null || _Instance == this)
		{
			DontDestroyOnLoad(gameObject);
			_Instance = this;
		}
		else if(_Instance != this)
		{
			Destroy(gameObject);
		}

		// Each subscription here has a matching removal in OnDisable.
		MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
		MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
		MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
		MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
		
		MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
		MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
		MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;

		MoPubManager.OnSdkInitializedEvent += Initialize;
	}

	void OnDisable()
	{
		MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
		MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
		MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
		MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoLoadedEvent;
		
		MoPubManager.OnInterstitialDismissedEvent -= OnInterstitialDismissedEvent;
		MoPubManager.OnInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
		MoPubManager.OnInterstitialFailedEvent -= OnInterstitialFailedEvent;

		MoPubManager.OnSdkInitializedEvent -= Initialize;
	}
	#region Start ADs
	public void Start()
	{
		// Must run before InitializeAdsWith, which receives these arrays.
		if(ABTest_3_Save._Instance.TEST_ON_OR_OFF)
		{
			_interstitialAdUnits [ 0 ] = GPJSON._Instance.fsUnit;
			_rewardedVideoAdUnits [ 0 ] = GPJSON._Instance.rvUnit;
		}

		SDKBundleManager.Instance.adsManager.InitializeAdsWith(_interstitialAdUnits, _bannerAdUnits, _rewardedVideoAdUnits, false);
		
		// With the default 40, no interstitial shows until 40 seconds of game time have passed.
		interstitialCheck = resetTimerForInterstitial;

		// Sets the buttons at once instead of waiting for the first one-second tick.
		CheckConnection();
	}

	void Initialize (string ev) 
	{
	}
	#endregion

	void Update()
	{
		// Time.deltaTime is 0 while timeScale is 0, so the cooldown does not run down during a
		// paused ad.
		interstitialCheck -= Time.deltaTime;
		buttonsCheck += Time.deltaTime;
		if(buttonsCheck >= 1)
		{
			CheckConnection();
			buttonsCheck = 0;
		}
	}

	#region Check Connection
	/// <summary>
	/// Returns whether unit 0 has a rewarded video and copies that flag to each button; with an
	/// empty list it only returns the flag.
	/// </summary>
	public bool CheckConnection()
	{
		bool check = IsRewardedLoaded();

		Debug.Log("ERAAAAAASE MEEEEEEEEEE!!!");

		for(int i = 0; i < buttons.Count; i++)
		{
			buttons [ i ].interactable = check;
		}
		
		return check;
	}
	#endregion

	#region Reward Base Ad
	/// <summary>
	/// An unknown mod matches no case in the reward switch, so it gives nothing but is still
	/// logged.
	/// </summary>
	public void ShowReward(string mod)
	{
		modeString = mod;
		ShowRewardBaseAd();
	}

	/// <summary>
	/// The game pauses while the video plays, and no interstitial follows it for GPJSON's interval.
	/// </summary>
	private void ShowRewardBaseAd()
	{
		if(!GPJSON._Instance.rewardedVideoCanShow)
			return;

		// A rewarded video sets the cooldown to GPJSON's interval rather than the usual frequency.
		interstitialCheck = GPJSON._Instance.time_interval_after_rewarded_video;
		Time.timeScale = 0;
		InterstitialTimeManage(true);
		ShowRewardedVideo();
	}

	public bool IsRewardedLoaded()
	{
		return MoPubAndroid.HasRewardedVideo(_rewardedVideoAdUnits[0]);
	}
	#endregion

	#region RewardPopup
	private void ShowRewardedVideo()
	{
		PreloadOrShowRewardedInterstitial();
	}

	/// <summary>
	/// Runs from the reward event, so closing a video without earning the reward only resumes the
	/// game.
	/// </summary>
	private void OnCompleteRewardedShow()
	{
		GameMaster.rvCount++;
		// FloorToInt keeps whole hours: 24.9 hours gives 24 and still counts, 25.0 does not.
		if(Mathf.FloorToInt((float)(DateTime.Now - GameMaster.firstStartTime).TotalHours) <= 24)
		{
			if(GameMaster.rvCount == 1)
				GameController._Instance.TenjinEvent("1st_rewarded");
			else if(GameMaster.rvCount == 3)
				GameController._Instance.TenjinEvent("3rd_rewarded");
		}
		switch(modeString)
		{
		case "bonus":
			PowerUpsHandler._Instance.GiveGift();
			break;
		case "offline":
			PowerUpsHandler._Instance.GetTimeMoney(true);
			break;
		case "furry":
			PowerUpsHandler._Instance.FurryMode(true);
			break;
		case "noMercy":
			PowerUpsHandler._Instance.NoReload(true);
			break;
		// 5min doubles coins and may open the 15-minute panel, which the 15min reward closes.
		case "5min":
			PowerUpsHandler._Instance.StartDoubleCoin(true);
			if(ABTest_Save._Instance.Passive15min)
			{
				WindowManager._Instance.Show15minPanel();
			}
			break;
		case "15min":
			PowerUpsHandler._Instance.StartDoubleCoin15min(true);
			WindowManager._Instance.Close15minPanel();
			break;
		case "rage":
			PowerUpsHandler._Instance.AllShot(true);
			break;
		case "nuclear":
			PowerUpsHandler._Instance.Nucleared(true);
			break;
		case "ponctual":
			// Sets the counter to the amount needed for the next level, then lets CheckLevelBar
			// act on it.
			GameMaster.levelCounter = GameMaster.amountToNextLevel;
			GameController._Instance.CheckLevelBar();
			break;
		case "prestige":
			WindowManager._Instance.PrestigePresses();
			break;
		}

		if(modeString != string.Empty && modeString != null)
			GameController._Instance.AmplitudeLogEvent("rewarded_shown", new Dictionary<string, object>{{"source", modeString}});
		
		modeString = string.Empty;

		// The closed event calls this again later; the second call moves nothing because
		// inInterstitial is already false.
		Time.timeScale = 1;
		InterstitialTimeManage(false);
	}
	#endregion

	#region ShowInterstitial
	/// <summary>
	/// Shows only when GPJSON allows it, once the first delay has passed and the time since the
	/// last interstitial or rewarded video has run out; the game pauses while it shows.
	/// </summary>
	public void ShowInterstitialAd()
	{
		// Time.time is also scaled time, so paused seconds do not count toward the first delay.
		if(!GPJSON._Instance.interstitialCanShow || !interstitialIsReady || interstitialCheck > 0 || Time.time < GPJSON._Instance.time_delay_before_first_interstitial)
			return;

		interstitialCheck = GPJSON._Instance.frequency;
		Time.timeScale = 0;
		InterstitialTimeManage(true);
		// If the ads manager cannot show, the pause is undone at once but the cooldown stays
		// reset.
		if(!SDKBundleManager.Instance.adsManager.ShowInterstitial(_interstitialAdUnits [ 0 ]))
		{
			Time.timeScale = 1;
			InterstitialTimeManage(false);
		}
	}

	/// <summary>
	/// Pauses the power-ups while an ad shows; when it ends, their shared start time moves on by
	/// the time the ad took, so the ad does not eat into them. A power-up that the ad's reward
	/// started meanwhile has a new start time and is not moved.
	/// </summary>
	private void InterstitialTimeManage(bool start)
	{
		if(start)
		{
			adStartTime = DateTime.Now;
			powerUpsStartTimeAtAd = PowerUpsHandler._Instance.powerUpsStartTime;
		}
		else if(PowerUpsHandler._Instance.inInterstitial && PowerUpsHandler._Instance.powerUpsStartTime == powerUpsStartTimeAtAd)
			PowerUpsHandler._Instance.powerUpsStartTime += DateTime.Now - adStartTime;

		PowerUpsHandler._Instance.inInterstitial = start;
	}
	#endregion

	#region Preload Or Show Rewarded Interstitial
	public void PreloadOrShowRewardedInterstitial()
	{
		// When the unit is not ready, the pause set by ShowRewardBaseAd is undone and no reward
		// follows.
		if(SDKBundleManager.Instance.adsManager.IsPlacementReady(_rewardedVideoAdUnits [ 0 ], AdType.REWARDEDVIDEO))
		{
			SDKBundleManager.Instance.adsManager.ShowRewardedVideo(_rewardedVideoAdUnits[0]);
		}
		else
		{
			IsPreloadingRewardedVideo = true;
			Time.timeScale = 1;
			InterstitialTimeManage(false);
		}
	}

	#endregion

	#region Events
	void OnInterstitialDismissedEvent(string adUnitId)
	{
		Debug.Log("OnInterstitialDismissedEvent: " + adUnitId);
		
		Time.timeScale = 1;
		InterstitialTimeManage(false);
	}

	void OnInterstitialLoadedEvent(string adUnitId)
	{
		Debug.Log("OnInterstitialLoadedEvent: " + adUnitId);
		interstitialIsReady = true;
	}

	void OnInterstitialFailedEvent(string adUnitId, string error)
	{
		Debug.Log("\n\n\nInterStitialError: " + error + "\n\n\n");
		// ShowInterstitialAd stays blocked until a later loaded event.
		interstitialIsReady = false;
	}

	void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
	{
		Debug.Log("OnRewardedVideoReceivedRewardEvent for ad unit id " + adUnitId + " currency:" + label + " amount:" + amount);
		OnCompleteRewardedShow();
	}

	void OnRewardedVideoClosedEvent(string adUnitId)
	{
		Debug.Log("OnRewardedVideoClosedEvent: " + adUnitId);
		Time.timeScale = 1;
		InterstitialTimeManage(false);
	}

	void OnRewardedVideoFailedEvent(string adUnitId, string error)
	{
		Debug.Log("\n\n\nRewardError: " + error + "\n\n\n");
		Time.timeScale = 1;
		InterstitialTimeManage(false);
	}

	/// <summary>
	/// A loaded video reaches the buttons through the one-second CheckConnection poll, not here.
	/// </summary>
	void OnRewardedVideoLoadedEvent(string adUnitId)
	{
		Debug.Log("\n\n ========== Load Rewarded ========== \n\n");
	}
	#endregion
}

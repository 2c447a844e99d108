/*
 * Wraps the MoPub Android SDK for three ad kinds: interstitials, banners and rewarded videos.
 * InitializeAdsWith stores the unit arrays, then subscribes handlers to MoPubManager events before
 * starting the SDK. Once the SDK reports it is initialized, every configured unit is requested or
 * created. Load callbacks add a unit id to the matching ready list, while expiry, dismissal,
 * clicks, closing or playback failure remove it and request it again, so the lists follow what can
 * be shown now. Show methods check those lists, and optional lifecycle objects receive the
 * forwarded events.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AdsManager  {
    /// <summary>
    /// Unit id arrays supplied by InitializeAdsWith; in test mode SDKInitialized replaces them with
    /// merged copies that include the test popup's units.
    /// </summary>
    private string[] InterstitialsUnits;
    private string[] BannersUnits;
    private string[] RVsUnits;

    /// <summary>
    /// When true, SDKInitialized appends the units from MoPubTestPopup before anything is loaded.
    /// </summary>
    private bool networksTest;

    /// <summary>
    /// Unit ids whose ad has loaded and has not since been consumed or expired; an id appears at
    /// most once because ReadyUnit rejects duplicates.
    /// </summary>
    private List<string> InterstitialsReadyUnits = new List<string>();
    private List<string> BannersReadyUnits = new List<string>();
    private List<string> RVsReadyUnits = new List<string>();

    /// <summary>
    /// Optional listeners; each forward is skipped while the matching field is null.
    /// </summary>
    public MoPubBannerLifecycle BannerCallbacks;
    public MoPubInterstitialLifecycle InterCallbacks;
    public MoPubRVLifecycle RVCallbacks;

    #region INITIALIZING
    //***************** INITIALIZING *********************
    private void InitializeMoPub(string adUnit)
    {
        // Subscriptions are made before InitializeSdk so the handlers are in place when the SDK
        // starts reporting; each call adds another subscription to every event.
        MoPubManager.OnSdkInitializedEvent += SDKInitialized;

        MoPubManager.OnAdLoadedEvent += OnAdLoaded;
        MoPubManager.OnAdFailedEvent += OnAdFailed;
        MoPubManager.OnAdClickedEvent += OnAdClicked;
        MoPubManager.OnAdExpandedEvent += OnAdExpanded;
        MoPubManager.OnAdCollapsedEvent += OnAdCollapsed;

        MoPubManager.OnInterstitialLoadedEvent += OnInterLoaded;
        MoPubManager.OnInterstitialFailedEvent += OnInterFailedLoading;
        MoPubManager.OnInterstitialExpiredEvent += OnInterExpired;
        MoPubManager.OnInterstitialShownEvent += OnInterShown;
        MoPubManager.OnInterstitialDismissedEvent += OnInterDismissed;
        MoPubManager.OnInterstitialClickedEvent += OnInterClicked;

        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
        MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpired;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplication;

        MoPubAndroid.InitializeSdk(adUnit);
    }

    private void LoadInterstitialsUnits(string[] interUnits)
    {
        // Requests every entry of the stored InterstitialsUnits field.
        RefreshInterstitialsUnits();
    }

    private void LoadBannerUnits(string[] bannerUnits)
    {
        for (int i = 0; i < bannerUnits.Length; ++i)
        {
            // Empty strings are skipped, so a slot in the banner array can be left blank; every
            // other unit is created at the bottom centre.
            if (bannerUnits[i] != string.Empty)
                CreateBanner(bannerUnits[i], MoPubBase.AdPosition.BottomCenter);
        }
    }

    private void LoadRVUnits(string[] rvUnits)
    {
        RefreshRVsUnits();
    }
    #endregion

    #region MoPubCallBacks
    private void SDKInitialized(string state)
    {
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();

        // Test units are appended after the configured ones, and the merged arrays replace the
        // fields, so later refresh loops use them too.
        if (networksTest)
        {
            List<string> interUnits = new List<string>();
            List<string> bannerUnits = new List<string>();
            List<string> rvsUnits = new List<string>();

            interUnits.AddRange(InterstitialsUnits);
            interUnits.AddRange(MoPubTestPopup.InterstitialsUnits());

            bannerUnits.AddRange(BannersUnits);
            bannerUnits.AddRange(MoPubTestPopup.BannerUnits());

            rvsUnits.AddRange(RVsUnits);
            rvsUnits.AddRange(MoPubTestPopup.RVUnits());

            InterstitialsUnits = interUnits.ToArray();
            BannersUnits = bannerUnits.ToArray();
            RVsUnits = rvsUnits.ToArray();
        }

        // Loading starts only here, after the SDK reports initialization.
        LoadInterstitialsUnits(InterstitialsUnits);
        LoadBannerUnits(BannersUnits);
        LoadRVUnits(RVsUnits);
    }

    public void GrantGDPR()
    {
        MoPubAndroid.PartnerApi.GrantConsent();
    }
    #endregion





    #region PUBLIC METHODS
    //*************************** PUBLIC METHODS ********************************
    public void InitializeAdsWith(string[] interstitials, string[] banners, string[] rvs, bool networksTest = false)
    {
        InterstitialsUnits = interstitials;
        BannersUnits = banners;
        RVsUnits = rvs;
        this.networksTest = networksTest;

        // The first rewarded-video unit is the one handed to the SDK for initialization, so rvs
        // needs at least one entry.
        InitializeMoPub(rvs[0]);
    }

    /// <summary>
    /// Scans the ready list for the type; an AdType outside the three cases yields a null container
    /// and a false result. Example: after OnInterLoaded("a"), IsPlacementReady("a", INTERSTITIAL)
    /// stays true until that unit expires, is dismissed or is clicked.
    /// </summary>
    public bool IsPlacementReady(string placement, AdType type)
    {
        List<string> container = ContainerForType(type);

        if (container != null)
        {
            for (int i = 0; i < container.Count; i++)
            {
                if (container[i] == placement)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns whether the unit was present; removing the first match is enough because ReadyUnit
    /// keeps ids unique.
    /// </summary>
    private bool UnreadyUnit(string unit, List<string> container)
    {
        return container.Remove(unit);
    }

    /// <summary>
    /// Returns false when the id is already listed, so a repeated load callback still leaves a
    /// single entry.
    /// </summary>
    private bool ReadyUnit(string unit, List<string> container)
    {
        if (container.Contains(unit))
            return false;

        container.Add(unit);
        return true;
    }

    private bool IsUnitReady(string unit, List<string> container)
    {
        return container.Contains(unit);
    }

    private List<string> ContainerForType(AdType type)
    {
        List<string> container = null;

        switch (type)
        {
            case AdType.INTERSTITIAL:
                container = InterstitialsReadyUnits;
                break;
            case AdType.REWARDEDVIDEO:
                container = RVsReadyUnits;
                break;
            case AdType.BANNER:
                container = BannersReadyUnits;
                break;
        }

        return container;
    }
    #endregion

    #region Banners
    #region PUBLIC METHODS
    public bool ShowBanner(string placementId, MoPubBase.AdPosition adPosition)
    {
        CreateBanner(placementId, adPosition);
        // Returns true without consulting BannersReadyUnits, so the show call is made even before
        // the banner's load callback arrives.
        MoPubAndroid.ShowBanner(placementId, true);
        return (true);
    }
    #endregion

    #region PRIVATE METHODS
    private void CreateBanner(string adUnitId, MoPubBase.AdPosition adPosition)
    {
        // Don't create banner if already created
        if (IsUnitReady(adUnitId, BannersReadyUnits)) { return; }

        MoPubAndroid.CreateBanner(adUnitId, adPosition);
    }
    #endregion

    #region MoPub CALLBACKS
    private void OnAdLoaded(string adUnitId, float height)
    {
        // This is the only banner handler that changes the list; once a banner is listed,
        // CreateBanner skips it from then on.
        ReadyUnit(adUnitId, BannersReadyUnits);
        if (BannerCallbacks != null)
        {
            BannerCallbacks.BannerLoaded(adUnitId);
        }
    }

    private void OnAdFailed(string adUnitId, string errorMsg)
    {
        // A banner failure is only forwarded; no retry is made here.
        if (BannerCallbacks != null)
        {
            BannerCallbacks.BannerLoadFailed(adUnitId);
        }
    }

    private void OnAdClicked(string adUnitId)
    {
        if (BannerCallbacks != null)
        {
            BannerCallbacks.BannerClicked(adUnitId);
        }
    }

    private void OnAdExpanded(string adUnitId) { }

    private void OnAdCollapsed(string adUnitId) { }
    #endregion
    #endregion

    #region Interstitials
    #region PUBLIC METHODS
    public bool ShowInterstitial(string placementId)
    {
        // A unit nobody asked for yet (one of the test popup's) is requested first.
        RequestInterstitial(placementId);
        // If the unit was not ready, the request just made is still pending, so false is returned
        // and the caller can try again later.
        if (!IsUnitReady(placementId, InterstitialsReadyUnits))
            return (false);

        MoPubAndroid.ShowInterstitialAd(placementId);
        return (true);
    }
    #endregion

    #region PRIVATE METHODS
    private void RefreshInterstitialsUnits()
    {
        for (int i = 0; i < InterstitialsUnits.Length; ++i)
        {
            RequestInterstitial(InterstitialsUnits[i]);
        }
    }

    private void RequestInterstitial(string interUnit)
    {
        // Units already in the ready list are not requested again, which is why the consuming
        // callbacks remove a unit before re-requesting it.
        if (IsUnitReady(interUnit, InterstitialsReadyUnits)) { return; }

        MoPubAndroid.RequestInterstitialAd(interUnit, string.Empty, string.Empty);
    }
    #endregion

    #region MoPub CALLBACKS
    private void OnInterLoaded(string interUnit)
    {
        ReadyUnit(interUnit, InterstitialsReadyUnits);

        if (InterCallbacks != null)
        {
            InterCallbacks.InterstitialLoaded(interUnit);
        }
    }

    private void OnInterFailedLoading(string interUnit, string errorCode)
    {
        // The unit was never marked ready, so the guard lets this retry through immediately.
        RequestInterstitial(interUnit);

        // Resets game time to normal speed on failure, just as the shown and dismissed paths do.
        Time.timeScale = 1;
    }

    private void OnInterExpired(string interUnit)
    {
        // Removal must come first, because RequestInterstitial returns early for listed units and
        // no new ad would be fetched.
        UnreadyUnit(interUnit, InterstitialsReadyUnits);
        RequestInterstitial(interUnit);
    }

    private void OnInterShown(string interUnit)
    {

        // Showing does not remove the unit; that happens on dismissal or a click.
        if (InterCallbacks != null)
        {
            InterCallbacks.InterstitialShown(interUnit);
        }

        Time.timeScale = 1;
    }

    private void OnInterDismissed(string interUnit)
    {
		UnreadyUnit (interUnit, InterstitialsReadyUnits);
		RequestInterstitial(interUnit);
        if (InterCallbacks != null)
        {
            InterCallbacks.InterstitialDismissed(interUnit);
        }

        Time.timeScale = 1;
    }

    private void OnInterClicked(string interUnit)
    {
        // A click also consumes the ad, so the unit is unlisted and requested afresh.
        UnreadyUnit(interUnit, InterstitialsReadyUnits);
        RequestInterstitial(interUnit);

        if (InterCallbacks != null)
        {
            InterCallbacks.InterstitialClicked(interUnit);
        }
    }
    #endregion
    #endregion

    #region RVs
    #region PUBLIC METHODS
    public bool ShowRewardedVideo(string placementId)
    {
        // A unit nobody asked for yet (one of the test popup's) is requested first.
        RequestRV(placementId);
        // If the unit was not ready, the request just made is still pending, so false is returned.
        if (!IsUnitReady(placementId, RVsReadyUnits))
            return (false);

        MoPubAndroid.ShowRewardedVideo(placementId);
        return (true);
    }
    #endregion

    #region PRIVATE METHODS
    private void RefreshRVsUnits()
    {
        for (int i = 0; i < RVsUnits.Length; ++i)
        {
            RequestRV(RVsUnits[i]);
        }
    }

    private void RequestRV(string rvUnit)
    {
        // Listed units are skipped, so consuming callbacks unlist a unit before calling this.
        if (IsUnitReady(rvUnit, RVsReadyUnits)) { return; }

        MoPubAndroid.RequestRewardedVideo(rvUnit);
    }
    #endregion

    #region MoPub CALLBACKS
    private void OnRewardedVideoLoaded(string adUnitId)
    {
        ReadyUnit(adUnitId, RVsReadyUnits);
        if (RVCallbacks != null)
        {
            RVCallbacks.RewardedVideoLoaded(adUnitId);
        }
    }

    private void OnRewardedVideoFailed(string adUnitId, string errorMsg)
    {
        // A failed load was never listed, so this retry is issued at once.
        RequestRV(adUnitId);

        Time.timeScale = 1;
    }

    private void OnRewardedVideoExpired(string adUnitId)
    {
        // Unlisting first lets RequestRV fetch a replacement instead of returning early.
        UnreadyUnit(adUnitId, RVsReadyUnits);
        RequestRV(adUnitId);
    }

    private void OnRewardedVideoShown(string adUnitId)
    {
        // Game time is not reset here; that happens on reward, close, failure to play or leaving
        // the app.
        if (RVCallbacks != null)
        {
            RVCallbacks.RewardedVideoShown(adUnitId);
        }
    }

    private void OnRewardedVideoFailedToPlay(string adUnitId, string error)
    {
		UnreadyUnit (adUnitId, RVsReadyUnits);
		RequestRV(adUnitId);
		
        if (RVCallbacks != null)
        {
            RVCallbacks.RewardedVideoFailedToPlay(adUnitId);
        }

        Time.timeScale = 1;
    }

    private void OnRewardedVideoReceivedReward(string adUnitId, string json, float value)
    {
        // Listeners receive only the unit id; the reward json and value are not passed on.
        if (RVCallbacks != null)
        {
            RVCallbacks.RewardedVideoRewardReceived(adUnitId);
        }

        Time.timeScale = 1;
    }

    private void OnRewardedVideoClosed(string adUnitId)
    {
		// Closing consumes the video, so the unit is unlisted and a new one requested.
		UnreadyUnit (adUnitId, RVsReadyUnits);
		RequestRV(adUnitId);
		
        if (RVCallbacks != null)
        {
            RVCallbacks.RewardedVideoClosed(adUnitId);
        }

        Time.timeScale = 1;

    }

    private void OnRewardedVideoLeavingApplication(string adUnitId)
    {
        // Leaving the app is treated like a close: the unit is unlisted and requested again.
        UnreadyUnit(adUnitId, RVsReadyUnits);
        RequestRV(adUnitId);

        if (RVCallbacks != null)
        {
            RVCallbacks.RewardedVideoLeavingApplication(adUnitId);
        }

        Time.timeScale = 1;
    }
    #endregion
    #endregion
}

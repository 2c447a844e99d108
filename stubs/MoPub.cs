// Stand-in for the MoPub ads SDK (MoPubManager, MoPubAndroid, MoPubBase, Version): no network and
// no ad. Each requested unit loads at once (unless noFill is set: then it fails on the next
// frame, as a network answer would), and showing a loaded unit
// raises the events a real ad would: interstitial shown then dismissed; rewarded video shown,
// reward, closed; a held video that expires is dropped and reported. The project's own code
// decides everything else.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Version
{
    public abstract string Number { get; }
}

public class MoPubBase
{
    public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }
}

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent, OnAdExpandedEvent, OnAdCollapsedEvent;
    public static event Action<string> OnInterstitialLoadedEvent, OnInterstitialShownEvent, OnInterstitialDismissedEvent,
        OnInterstitialExpiredEvent, OnInterstitialClickedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent, OnRewardedVideoExpiredEvent, OnRewardedVideoShownEvent,
        OnRewardedVideoClosedEvent, OnRewardedVideoLeavingApplicationEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent, OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    internal static void SdkInitialized(string unit) { OnSdkInitializedEvent?.Invoke(unit); }
    internal static void AdLoaded(string unit) { OnAdLoadedEvent?.Invoke(unit, 50f); }
    internal static void InterstitialLoaded(string unit) { OnInterstitialLoadedEvent?.Invoke(unit); }
    internal static void InterstitialFailed(string unit) { Engine.Later(() => OnInterstitialFailedEvent?.Invoke(unit, "NO_FILL")); }

    internal static void InterstitialShown(string unit)
    {
        OnInterstitialShownEvent?.Invoke(unit);
        OnInterstitialDismissedEvent?.Invoke(unit);
    }

    internal static void RewardedVideoLoaded(string unit) { OnRewardedVideoLoadedEvent?.Invoke(unit); }
    internal static void RewardedVideoExpired(string unit) { OnRewardedVideoExpiredEvent?.Invoke(unit); }
    internal static void RewardedVideoFailed(string unit) { Engine.Later(() => OnRewardedVideoFailedEvent?.Invoke(unit, "NO_FILL")); }

    internal static void RewardedVideoShown(string unit)
    {
        OnRewardedVideoShownEvent?.Invoke(unit);
        OnRewardedVideoReceivedRewardEvent?.Invoke(unit, "", 1f);
        OnRewardedVideoClosedEvent?.Invoke(unit);
    }
}

public class MoPubAndroid : MoPubBase
{
    public class PartnerApiType
    {
        public void GrantConsent() { Debug.Log("MoPub: consent granted"); }
    }

    public static readonly PartnerApiType PartnerApi = new PartnerApiType();

    /// <summary>Set by a test to make every request fail as having no ad to show.</summary>
    public static bool noFill;
    private static readonly HashSet<string> interstitials = new HashSet<string>(), videos = new HashSet<string>();

    public static void InitializeSdk(string anyAdUnitId) { MoPubManager.SdkInitialized(anyAdUnitId); }

    public static void CreateBanner(string adUnitId, AdPosition position) { MoPubManager.AdLoaded(adUnitId); }

    public static void ShowBanner(string adUnitId, bool shouldShow) { Debug.Log("MoPub: banner " + adUnitId + (shouldShow ? " shown" : " hidden")); }

    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        if (noFill) { MoPubManager.InterstitialFailed(adUnitId); return; }
        interstitials.Add(adUnitId);
        MoPubManager.InterstitialLoaded(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!interstitials.Remove(adUnitId)) return;
        Debug.Log("MoPub: interstitial " + adUnitId + " shown");
        MoPubManager.InterstitialShown(adUnitId);
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        if (noFill) { videos.Remove(adUnitId); MoPubManager.RewardedVideoFailed(adUnitId); return; }
        videos.Add(adUnitId);
        MoPubManager.RewardedVideoLoaded(adUnitId);
    }

    /// <summary>Called by a test: every loaded rewarded video expires, as an ad held too long does.</summary>
    public static void ExpireRewardedVideos()
    {
        foreach (string unit in new List<string>(videos)) { videos.Remove(unit); MoPubManager.RewardedVideoExpired(unit); }
    }

    public static bool HasRewardedVideo(string adUnitId) { return videos.Contains(adUnitId); }

    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!videos.Remove(adUnitId)) return;
        Debug.Log("MoPub: rewarded video " + adUnitId + " shown");
        MoPubManager.RewardedVideoShown(adUnitId);
    }
}

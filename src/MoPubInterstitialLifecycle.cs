/// <summary>
/// Callback contract for an interstitial ad's lifecycle, with one method for each stage: loaded,
/// shown, clicked and dismissed. Each method receives the interstitial id, so one listener can
/// serve several interstitials. Unlike the banner contract, it has no load-failure callback.
/// </summary>
public interface MoPubInterstitialLifecycle
{
    //=========================================================================
    void InterstitialLoaded(string interId);
    //=========================================================================

    //=========================================================================
    void InterstitialShown(string interId);
    //=========================================================================

    //=========================================================================
    void InterstitialClicked(string interId);
    //=========================================================================

    //=========================================================================
    void InterstitialDismissed(string interId);
    //=========================================================================
}

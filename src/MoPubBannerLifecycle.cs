/// <summary>
/// Callback contract for a banner ad's lifecycle. Implementers get the banner id when a banner
/// loads, is clicked or fails to load, so one listener can tell several banners apart.
/// </summary>
public interface MoPubBannerLifecycle
{
    //=========================================================================
    void BannerLoaded(string bannerId);
    //=========================================================================

    //=========================================================================
    void BannerClicked(string bannerId);
    //=========================================================================

    //=========================================================================
    void BannerLoadFailed(string bannerId);
    //=========================================================================
}

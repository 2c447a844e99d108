/*
 * Holds one ad unit for a test list cell and, when TestAd runs, asks the shared ads manager to
 * show that unit in the way its type calls for.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoPubPopupCell : MonoBehaviour
{
    //scene reference
    [SerializeField] private Text adUnitName;
    [SerializeField] private Button testButton;

    //local variable
    private string adUnit;
    private AdType adType;

    /// <summary>
    /// Must run before TestAd; until then adUnit is null.
    /// </summary>
    public void SetAdUnitInfos(string adUnitName, string adUnit, AdType adType)
    {
        this.adUnit = adUnit;
        this.adUnitName.text = adUnitName;
        this.adType = adType;
    }


    public void TestAd()
    {
        // A type outside these three cases does nothing.
        switch(adType)
        {
            case AdType.BANNER:
                Debug.Log("show banner");
                // Banners are placed at the bottom center.
                SDKBundleManager.Instance.adsManager.ShowBanner(adUnit, MoPubBase.AdPosition.BottomCenter);
                break;

            case AdType.INTERSTITIAL:
                Debug.Log("show inter");
                SDKBundleManager.Instance.adsManager.ShowInterstitial(adUnit);
                break;

            case AdType.REWARDEDVIDEO:
                Debug.Log("show rv");
                SDKBundleManager.Instance.adsManager.ShowRewardedVideo(adUnit);
                break;
        }
    }
}

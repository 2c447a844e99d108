/*
 * Holds ad and rating-popup settings with Inspector defaults, which both A/B test loaders
 * overwrite from the remote JSON. Awake keeps one persistent instance; since Awake runs before any
 * Start for objects in the same loaded scene, _Instance is set before those loaders use it.
 */
using UnityEngine;

public class GPJSON : MonoBehaviour
{
    public static GPJSON _Instance;

    [Header("Ads")]
    public bool interstitialCanShow = true;
    public float time_interval_after_rewarded_video = 50;
    public float time_delay_before_first_interstitial = 40;
    public float frequency = 10;

    public bool rewardedVideoCanShow = true;

    [Header("Custom_Ad_Units")]
    [HideInInspector]
    public string fsUnit = "YOUR_FULLSCREEN_AD_UNIT_ID";
    [HideInInspector]
    public string rvUnit = "YOUR_REWARDED_AD_UNIT_ID";

    [Header("Rating")]
    public int display_1_when_user_reaches_level = 5;
    public int display_2_when_user_reaches_level = 10;
    public int display_3_when_user_reaches_level = 15;

    public float time_delay_before_rating_popup_can_appear = 120;
    public int hours_frequency = 8;

    private void Awake()
    {
        if (_Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _Instance = this;
        }
        else if (_Instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Reads fixed positions: "level_up" is [can show, interval after rewarded, first delay,
    /// frequency] and "rating" is [three levels, popup delay, hours]; every field below is
    /// replaced, the ad unit IDs are not.
    /// </summary>
    public void SetAllvariables(SimpleJSON.JSONNode n)
    {
        interstitialCanShow = n["ads"]["interstitials"]["level_up"][0].AsBool;
        time_interval_after_rewarded_video = n["ads"]["interstitials"]["level_up"][1].AsFloat;
        time_delay_before_first_interstitial = n["ads"]["interstitials"]["level_up"][2].AsFloat;
        frequency = n["ads"]["interstitials"]["level_up"][3].AsFloat;

        rewardedVideoCanShow = n["ads"]["rewarded"]["all_rewardeds"][0].AsBool;

        display_1_when_user_reaches_level = n["rating"][0].AsInt;
        display_2_when_user_reaches_level = n["rating"][1].AsInt;
        display_3_when_user_reaches_level = n["rating"][2].AsInt;        
        time_delay_before_rating_popup_can_appear = n["rating"][3].AsFloat;
        hours_frequency = n["rating"][4].AsInt;
    }
}

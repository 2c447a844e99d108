/*
 * Asks the player for a rating in up to three stages, which need a connection, a minimum time
 * since launch, level thresholds and a gap in hours since the last ask; all limits come from
 * GPJSON. The stage count, last ask time and rated flag live on GameMaster and are saved after
 * each stage.
 */
using UnityEngine;

public class RatingManager : MonoBehaviour {
    public static RatingManager _Instance;
    void Start()
    {
        // _Instance is set in Start, so a call before this object's Start runs finds it null.
        _Instance = this;
    }

    public void CheckRating()
    {
        if (GameMaster.isRated || !AdvertisementManager._Instance.CheckConnection())
            return;
        
        // Time.time counts seconds since this launch, so the delay starts over at each launch.
        if (Time.time >= GPJSON._Instance.time_delay_before_rating_popup_can_appear)
        {
            if (GameMaster.rateQuestionCount == 0)
            {
                if (GameMaster.level >= GPJSON._Instance.display_1_when_user_reaches_level)
                {
                    WindowManager._Instance.ShowRating();
                    WindowManager._Instance.rateUsTxt.text = "Do you like Gun Idle?";
                    GameMaster.rateQuestionCount++;
                    GameMaster.lastRateQuestion = System.DateTime.Now;
                    GameMaster._Instance.Save();
                }
            }
            else if (GameMaster.rateQuestionCount == 1)
            {
                if (GameMaster.level >= GPJSON._Instance.display_2_when_user_reaches_level)
                {
                    // Hours are floored, so 1.9 hours counts as 1 against hours_frequency.
                    int subTime = Mathf.FloorToInt((float)(System.DateTime.Now - GameMaster.lastRateQuestion).TotalHours);
                    if (subTime >= GPJSON._Instance.hours_frequency)                    
                    {
                        WindowManager._Instance.ShowRating();
                        WindowManager._Instance.rateUsTxt.text = "Do you want to rate it 5 stars?";
                        GameMaster.rateQuestionCount++;
                        GameMaster.lastRateQuestion = System.DateTime.Now;
                        GameMaster._Instance.Save();
                    }
                }
            }
            else
            {
                // The third stage shows no question; it calls RateGame directly, which marks the
                // game as rated and closes the rating window.
                if (GameMaster.level >= GPJSON._Instance.display_3_when_user_reaches_level)
                {
                    int subTime = Mathf.FloorToInt((float)(System.DateTime.Now - GameMaster.lastRateQuestion).TotalHours);
                    if (subTime >= GPJSON._Instance.hours_frequency)
                    {
                        RateGame();
                        GameMaster.rateQuestionCount++;
                        GameMaster.isRated = true;
                        GameMaster._Instance.Save();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Once isRated is saved, CheckRating returns at its first check from then on.
    /// </summary>
    public void RateGame()
    {
        Debug.Log("Rated");
        GameMaster.isRated = true;
        GameMaster._Instance.Save();
        WindowManager._Instance.CloseRating();
    }
}

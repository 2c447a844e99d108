/*
 * Drives the reward side of the game through the console and the frame loop: power-up offers and
 * their timers, doubled coins across restarts, offline pay, rewarded videos, interstitial spacing,
 * rating prompts, the square promo video and the ad test popup. Timers are tested by backdating
 * start times in static fields or on the handler, then running a short step or restarting on the
 * same save folder. Count and the Play log let the tests check what was shown or sent.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Power-up offers and timers, doubled coins, offline money, rewarded videos, interstitials,
/// rating prompts, the cross-promo video and the ad-network test popup.</summary>
public class RewardTests
{
    private static void Give(string amount) { GameController._Instance.AddMoney(new BigInteger(amount), false); }

    /// <summary>
    /// Counts the log lines that contain the given text.
    /// </summary>
    private static int Count(Play play, string line) { return play.Log.Count(l => l.Contains(line)); }

    [Fact]
    public void AnOfferRidesATargetItsButtonShowsWhenShotDownAndTheCycleRunsAgain()
    {
        Play play = new Play(beforeStart: Play.Returning);
        PowerUpsHandler powerUps = PowerUpsHandler._Instance;
        GameObject[] buttons = { powerUps.furryButton, powerUps.dollarButton, powerUps.noReloadButton, powerUps.allShotButton, powerUps.nuclearButton };
        Give("5");
        play.Do("call Pistol/Unlocked/Buttons/Rate onClick");
        // After 31 s of automatic shooting the offer counter has stopped and no offer button is
        // on.
        play.Run(31);
        Assert.False(powerUps.allowToCount);
        Assert.DoesNotContain(buttons, b => b.activeSelf);

        play.Run(30);
        // 30 s later exactly one of the five offer buttons is on.
        GameObject offer = Assert.Single(buttons, b => b.activeSelf);
        Assert.True(powerUps.buttonShows);
        // Clicking the offer hides it and lets the counter run again.
        play.Do("call " + offer.name + " onClick");
        Assert.False(offer.activeSelf);
        Assert.True(powerUps.allowToCount);
        Assert.False(powerUps.buttonShows);

        // Escape and every close call clear whatever panel the offer opened, since the test does
        // not know which offer came up.
        play.Do("key escape");
        foreach (string close in new[] { "CloseFurryPanel", "CloseGiftPanel", "CloseNoReloadPanel", "CloseAllShotPanel", "CloseNuclearPanel" })
            play.Do("call WindowManager " + close);
        // 41 s later the counter has stopped again, ready for the next offer.
        play.Run(41);
        Assert.False(powerUps.allowToCount);
    }

    [Fact]
    public void EachPowerUpRunsForItsTimeThenUndoesItsEffect()
    {
        Play play = new Play();
        PowerUpsHandler powerUps = PowerUpsHandler._Instance;
        LinesCalculator lines = LinesCalculator._Instance;
        // The helper backdates the power-up start by the given seconds and runs one short step, so
        // a timer's end can be tested without waiting.
        Action<double> after = seconds => { powerUps.powerUpsStartTime = DateTime.Now.AddSeconds(-seconds); play.Run(0.1f); };

        // Furry sets furryPower to 0.5. It is still on at 119 s and over by 121 s.
        powerUps.FurryMode(false);
        play.Run(0.1f);
        Assert.Equal(0.5f, GameController._Instance.furryPower);
        Assert.StartsWith("00:0", powerUps.furryShowTime.text.text);
        after(119);
        Assert.True(powerUps.furryShowTime.gameObject.activeSelf);
        after(121);
        Assert.Equal(1f, GameController._Instance.furryPower);
        Assert.False(powerUps.furryShowTime.gameObject.activeSelf);

        // No reload holds until at least 170 s and is over by 181 s.
        powerUps.NoReload(true);
        after(170);
        Assert.False(lines.reload);
        after(181);
        Assert.True(lines.reload);

        Give("200");
        GameMaster.level = 2;
        play.Do("call Revolver BuyLine");
        LineController revolver = play.Row("Revolver").lineControll;
        // All shot spreads from the touched Pistol to the Revolver row and clears everywhere by 61
        // s.
        powerUps.AllShot(false);
        play.Do("call Pistol/Unlocked/Controller OnTouchGun");
        play.Run(0.5f);
        Assert.True(lines.allShot);
        Assert.True(revolver.allShot);
        after(61);
        Assert.False(lines.allShot);
        Assert.False(revolver.allShot);
        Assert.False(GameMaster.isAllShot);

        // Nuclear multiplies the shown earning by 10, so +5 becomes +50 and back. It is over by 11
        // s.
        powerUps.Nucleared(false);
        Assert.Equal(10, lines.nukeCoeficient);
        Assert.True(powerUps.redScreen.activeSelf);
        Assert.Equal("+50", play.Row("Pistol").lineControll.earningToShow);
        after(11);
        Assert.Equal(1, lines.nukeCoeficient);
        Assert.False(powerUps.redScreen.activeSelf);
        Assert.Equal("+5", play.Row("Pistol").lineControll.earningToShow);
        // None of the timer endings may log an exception.
        Assert.DoesNotContain(play.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void DoubledCoinsDoubleEarningsForFiveOrFifteenMinutesAcrossARestart()
    {
        Play play = new Play();
        // The video doubles the coefficient and the shown earning, +5 to +10, and hides the offer
        // button.
        play.Do("call AdvertisementManager ShowReward 5min");
        Assert.Equal(2, LinesCalculator._Instance.coeficient);
        Assert.False(PowerUpsHandler._Instance.doubleBtn.activeSelf);
        Assert.Equal("+10", play.Row("Pistol").lineControll.earningToShow);

        // The doubling survives a restart, and the timer shows four minutes and change left.
        play = play.Restart();
        Assert.Equal(2, LinesCalculator._Instance.coeficient);
        Assert.True(PowerUpsHandler._Instance.doubleTimer.activeSelf);
        play.Run(0.1f);
        Assert.StartsWith("00:04:", PowerUpsHandler._Instance.doubleTimerTxt.text);

        // Backdated by 6 minutes, the 5-minute doubling has ended by the restart.
        GameMaster.doubleCoinTimer = DateTime.Now.AddMinutes(-6);
        play = play.Restart();
        Assert.Equal(1, LinesCalculator._Instance.coeficient);
        Assert.False(GameMaster.isDoubleCoin);

        PowerUpsHandler._Instance.StartDoubleCoin15min();
        // Backdated by 10 minutes, the 15-minute doubling is still on after the restart.
        GameMaster.doubleCoinTimer = DateTime.Now.AddMinutes(-10);
        play = play.Restart();
        Assert.Equal(2, LinesCalculator._Instance.coeficient);
        Assert.True(GameMaster.isDoubleCoin15min);
        // Backdating the private start time by 16 minutes ends the running doubling on the next
        // frame and brings the offer button back.
        PowerUpsHandler._Instance.GetType().GetField("doubleCoin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(PowerUpsHandler._Instance, DateTime.Now.AddMinutes(-16));
        play.Run(0.1f);
        Assert.Equal(1, LinesCalculator._Instance.coeficient);
        Assert.True(PowerUpsHandler._Instance.doubleBtn.activeSelf);
    }

    [Fact]
    public void OfflineTimePaysIncomeUpToTwoDaysAndTheFirstCloseAsksForPushes()
    {
        Play play = new Play();
        Give("10");
        // Two hours away pays 21600, shown as 21.6K.
        GameMaster.currentTime = DateTime.Now.AddHours(-2);
        play = play.Restart();
        Assert.Equal("21600", PowerUpsHandler._Instance.startTimeMoney.ToString());
        Assert.True(play.Active("timePanel"));
        Assert.Equal("21.6K", WindowManager._Instance.timeMoneyTxt.text);
        BigInteger before = GameController._Instance.money;
        // A huge level target keeps the payout from causing a level-up.
        GameMaster.amountToNextLevel = "1000000000";

        // The video doubles the offline pay to 43200. The first close then asks to allow push
        // notifications.
        play.Do("call AdvertisementManager ShowReward offline");
        Assert.Equal(before + 43200, GameController._Instance.money);
        Assert.False(play.Active("timePanel"));
        Assert.True(play.Active("pushNotifPanel"));
        play.Do("call WindowManager RegisterPush");
        Assert.True(GameMaster.notifIsEnable);

        // 100 hours pays 518400, which is 48 hours at the 10800 an hour of the two-hour case, so
        // the pay stops at two days.
        GameMaster.currentTime = DateTime.Now.AddHours(-100);
        play = play.Restart();
        Assert.Equal("518400", PowerUpsHandler._Instance.startTimeMoney.ToString());
        // Once push notifications are on, the panel is not asked again.
        play.Do("call PowerUpsHandler GetTimeMoney false");
        Assert.False(play.Active("pushNotifPanel"));

        // Twenty minutes away is too short for the offline panel.
        GameMaster.currentTime = DateTime.Now.AddMinutes(-20);
        play = play.Restart();
        Assert.False(play.Active("timePanel"));
    }

    [Fact]
    public void EachRewardedVideoGrantsItsReward()
    {
        Play play = new Play();
        ABTest_Save._Instance.Passive15min = true;
        Func<string, string> reward = mode => play.Do("call AdvertisementManager ShowReward " + mode);

        // furry sets furryPower to 0.15, below the 0.5 of the power-up's own offer.
        reward("furry");
        Assert.Equal(0.15f, GameController._Instance.furryPower);
        reward("noMercy");
        Assert.True(GameMaster.isDoubleNoReload);
        reward("rage");
        Assert.True(GameMaster.isDoubleAllShot);
        // The third video sends its analytics event.
        Assert.Contains("Tenjin event: 3rd_rewarded", play.Log);
        reward("nuclear");
        Assert.True(GameMaster.isDoubleNucleared);
        reward("5min");
        Assert.True(GameMaster.isDoubleCoin);
        // After the 5-minute video the 15-minute offer panel opens, and taking that offer closes
        // it.
        Assert.True(play.Active("double15minPanel"));
        reward("15min");
        Assert.True(GameMaster.isDoubleCoin15min);
        Assert.False(play.Active("double15minPanel"));

        BigInteger money = GameController._Instance.money;
        GameMaster.amountToNextLevel = "1000000000";
        reward("bonus");
        // bonus pays twice the value LevelUp returns.
        Assert.Equal(money + GameController._Instance.LevelUp() * 2, GameController._Instance.money);
        reward("ponctual");
        // ponctual raises the level and doubles the level target.
        Assert.Equal(2, GameMaster.level);
        Assert.Equal("2000000000", GameMaster.amountToNextLevel);

        GameMaster.levelsInfo[0].rateLevel = 100;
        Give("1000");
        play.Do("call Pistol ShowUpgradePanel");
        // The prestige video resets the capped row like the reset button does.
        reward("prestige");
        Assert.Equal(2, GameMaster.prestigeLevel[0]);

        // All nine videos are counted. None of them leaves the game paused or stuck in an
        // interstitial.
        Assert.Equal(9, GameMaster.rvCount);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PowerUpsHandler._Instance.inInterstitial);
    }

    [Fact]
    public void RewardButtonsAreOnOnlyWhileAVideoIsLoaded()
    {
        Play play = new Play();
        Assert.All(AdvertisementManager._Instance.buttons, b => Assert.True(b.interactable));

        // With no fill, every reward button turns off within 1.1 s, and a show request grants
        // nothing and leaves time running.
        MoPubAndroid.noFill = true;
        play.Do("call AdvertisementManager ShowReward furry");
        play.Run(1.1f);
        Assert.All(AdvertisementManager._Instance.buttons, b => Assert.False(b.interactable));
        play.Do("call AdvertisementManager ShowReward rage");
        Assert.False(GameMaster.isDoubleAllShot);
        Assert.Equal(1f, Time.timeScale);

        // With fill back, the buttons return within 1.1 s and stay on after expired videos are
        // loaded again.
        MoPubAndroid.noFill = false;
        play.Run(1.1f);
        Assert.True(AdvertisementManager._Instance.buttons[0].interactable);
        MoPubAndroid.ExpireRewardedVideos();
        play.Run(1.1f);
        Assert.True(AdvertisementManager._Instance.buttons[0].interactable);
        play.Do("call AdvertisementManager ShowReward rage");
        Assert.True(GameMaster.isDoubleAllShot);
    }

    [Fact]
    public void AnInterstitialFollowsAGiftOnlyAfterItsDelays()
    {
        Play play = new Play(beforeStart: Play.Returning);
        const string shown = "MoPub: interstitial YOUR_FULLSCREEN_AD_UNIT_ID shown";
        Action gift = () => { play.Do("call WindowManager ShowGiftPanelButton"); play.Do("call WindowManager CloseGiftPanel"); };
        // The first gift comes too early for an interstitial.
        gift();
        Assert.Equal(0, Count(play, shown));

        // After 41 s a gift brings one interstitial, and an immediate second gift brings none.
        play.Run(41);
        gift();
        Assert.Equal(1, Count(play, shown));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PowerUpsHandler._Instance.inInterstitial);
        gift();
        Assert.Equal(1, Count(play, shown));

        play.Run(11);
        // A rewarded video pushes the next interstitial back, so 11 s later there is none and 51 s
        // after that there is one.
        play.Do("call AdvertisementManager ShowReward furry");
        gift();
        Assert.Equal(1, Count(play, shown));
        play.Run(51);
        gift();
        Assert.Equal(2, Count(play, shown));
    }

    [Fact]
    public void RatingPromptsComeAtTheirLevelsAfterTheDelayThenEveryEightHours()
    {
        Play play = new Play(beforeStart: Play.Returning);
        // At level 3 the first question waits for 57 s of play before the gift close shows it.
        GameMaster.level = 3;
        play.Do("call WindowManager CloseGiftPanel");
        Assert.False(play.Active("ratePanel"));
        play.Run(57);
        play.Do("call WindowManager CloseGiftPanel");
        Assert.True(play.Active("ratePanel"));
        Assert.Equal("Do you like Gun Idle?", WindowManager._Instance.rateUsTxt.text);
        play.Do("call WindowManager CloseRating");

        // At level 6 the second question needs 8 hours since the last one, so 9 hours back lets it
        // show.
        GameMaster.level = 6;
        play.Do("call WindowManager CloseGiftPanel");
        Assert.False(play.Active("ratePanel"));
        GameMaster.lastRateQuestion = DateTime.Now.AddHours(-9);
        play.Do("call WindowManager CloseGiftPanel");
        Assert.Equal("Do you want to rate it 5 stars?", WindowManager._Instance.rateUsTxt.text);
        play.Do("call WindowManager CloseRating");

        // The third question at level 9 marks the game as rated after three prompts, and this
        // survives a restart.
        GameMaster.level = 9;
        GameMaster.lastRateQuestion = DateTime.Now.AddHours(-9);
        play.Do("call WindowManager CloseGiftPanel");
        Assert.True(GameMaster.isRated);
        Assert.Equal(3, GameMaster.rateQuestionCount);
        play.Restart();
        Assert.True(GameMaster.isRated);
    }

    [Fact]
    public void TheSquareVideoShowsWithTheLevelGiftAndItsClickOpensTheStore()
    {
        Play play = new Play();
        ExampleAppScript crossPromo = ExampleAppScript._Instance;
        // The level-up gift brings the square video up at full size, playing.
        GameController._Instance.AddMoney(80);
        play.Run(1);
        Assert.True(crossPromo.squareGroup.gameObject.activeSelf);
        Assert.Equal(1f, crossPromo.squareGroup.transform.localScale.x);
        Assert.Equal("Promoted App", crossPromo.squareAppName.text);
        Assert.True(crossPromo.squareVideo.isPlaying);

        // Clicking the video opens the store link, and closing the gift hides it.
        play.Do("call SquareVideo onClick");
        Assert.Contains("OpenURL: https://store.example/promoted-app", play.Log);
        play.Do("call WindowManager CloseGiftPanel");
        Assert.False(crossPromo.squareGroup.gameObject.activeSelf);
    }

    [Fact]
    public void TheAdNetworkTestPopupListsEveryUnitAndShowsOne()
    {
        Play play = new Play();
        // Opening the popup lists 23 cells under popupContent.
        play.Do("call AdNetworkPopup SetActive true");
        play.Run(0.1f);
        GameObject[] cells = Engine.Objects.Where(o => o.name == "AdNetworkCell").ToArray();
        Assert.Equal(23, cells.Length);
        Assert.All(cells, c => Assert.Equal("popupContent", c.transform.parent.gameObject.name));

        // The first cell's test button shows an interstitial.
        play.Do("call AdNetworkCell/testButton onClick");
        Assert.Contains("MoPub: interstitial YOUR_ADCOLONY_INTER_AD_UNIT_ID shown", play.Log);
        // The rewarded test video plays without changing furryPower, since no reward mode was set
        // for it.
        GameObject rv = cells.First(c => c.transform.Find("adUnitName").GetComponent<UnityEngine.UI.Text>().text == "Admob_RV");
        rv.transform.Find("testButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Contains("MoPub: rewarded video YOUR_ADMOB_RV_AD_UNIT_ID shown", play.Log);
        Assert.Equal(0.0f, GameController._Instance.furryPower - 1f);
        // The banner test button loads its placement.
        GameObject banner = cells.First(c => c.transform.Find("adUnitName").GetComponent<UnityEngine.UI.Text>().text == "Vungle_Banner");
        banner.transform.Find("testButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(SDKBundleManager.Instance.adsManager.IsPlacementReady("YOUR_VUNGLE_BANNER_AD_UNIT_ID", AdType.BANNER));

        // Closing the popup removes every cell.
        play.Do("call AdNetworkPopup/Close onClick");
        play.Run(0.1f);
        Assert.DoesNotContain(Engine.Objects, o => o.name == "AdNetworkCell");
    }
}

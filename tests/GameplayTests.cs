/*
 * Drives the rows of guns through the console and the frame loop: shooting and reloading, touch
 * and all-shot firing, upgrades with their caps and x10 offers, prestige resets, buying rows, the
 * tutorial steps, settings and the back key. Each test builds its own Play and reads static save
 * fields, row components and shown texts. Funds come from Give, which skips the level bar so no
 * level-up or gift panel gets in the way. A Play built with Play.Returning gets the three-button
 * rows that the Rate, Reload and Earning button paths need.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Shooting, touching, upgrades, prestige, rows, tutorial, settings, the back key.</summary>
public class GameplayTests
{
    private static void Give(string amount) { GameController._Instance.AddMoney(new BigInteger(amount), false); }

    /// <summary>
    /// Returns the index of the one active child of a target, which the tests treat as its colour.
    /// Assert.Single fails if no child or more than one child is active.
    /// </summary>
    private static int ShownColour(GameObject target)
    {
        Assert.Single(Enumerable.Range(0, target.transform.childCount), i => target.transform.GetChild(i).gameObject.activeSelf);
        return Enumerable.Range(0, target.transform.childCount).First(i => target.transform.GetChild(i).gameObject.activeSelf);
    }

    [Fact]
    public void AGunShootsEarnsShowsItsEarningAndReloadsAfterItsMagazine()
    {
        Play play = new Play(beforeStart: Play.Returning);
        Give("5");
        // The 5 pays for the first Rate upgrade. After that the gun fires on its own until its
        // magazine runs out.
        play.Do("call Pistol/Unlocked/Buttons/Rate onClick");
        LineController gun = play.Row("Pistol").lineControll;
        // The cap of 1000 frames keeps the loop finite if the gun never starts a reload.
        for (int frame = 0; frame < 1000 && !gun.reloading; frame++) Engine.Step(GameHost.FrameTime);

        Assert.True(gun.reloadHolder.activeSelf);
        // From 0 money at +5 a shot, the 50 means ten shots came before the reload.
        Assert.Equal("50", GameMaster.money);
        Assert.Equal("+5", play.Get<TextMeshPro>("Pistol/Unlocked/Controller/Targets/Earning").text);
        // The first target is hidden and the next one is shown.
        Assert.True(gun.target.targets[1].activeSelf);
        Assert.False(gun.target.targets[0].activeSelf);
        play.Run(0.2f);
        Assert.Equal(1.1f, gun.gun.transform.localScale.x, 3);
        Assert.Equal(0f, play.Get<Transform>("Pistol/Unlocked/Controller/Gun/Barrel").localEulerAngles.z, 3);

        // One second later the reload is over, the holder is hidden and the reload bar is back at
        // a scale of 62.
        play.Run(1);
        Assert.False(gun.reloading);
        Assert.False(gun.reloadHolder.activeSelf);
        Assert.Equal(62f, gun.reloadBar.transform.localScale.x);
    }

    [Fact]
    public void TouchShootsFasterAndAllShotMakesEveryRowShoot()
    {
        Play play = new Play(beforeStart: Play.Returning);
        // No Rate upgrade has been bought here. Holding the gun for 2 s earns 25, which is five
        // shots at +5.
        play.Do("call Pistol/Unlocked/Controller OnTouchGun");
        play.Run(2);
        play.Do("call Pistol/Unlocked/Controller OnReleaseGun");
        Assert.Equal("25", GameMaster.money);
        // The unchanged 25 shows that the row stops firing once released.
        play.Run(5);
        Assert.Equal("25", GameMaster.money);

        // Level 2 makes the Revolver row buyable, and 200 is its price.
        GameMaster.level = 2;
        Give("200");
        play.Do("call Revolver BuyLine");
        // The Revolver row's two guns shoot in turn, a shot paying what the row earns.
        LineController revolver = play.Row("Revolver").lineControll;
        play.Do("call Revolver/Unlocked/Controller OnTouchGun");
        List<int> shots = new List<int>();
        // The particles are stopped before each step, so a playing particle afterwards marks the
        // gun that fired in that frame. The loop ends at four shots or 100 frames.
        for (int frame = 0; frame < 100 && shots.Count < 4; frame++)
        {
            revolver.doubleGun.ForEach(g => g.gunShotParticle.Stop());
            Engine.Step(GameHost.FrameTime);
            int shot = revolver.doubleGun.FindIndex(g => g.gunShotParticle.isPlaying);
            if (shot >= 0) shots.Add(shot);
        }
        Assert.Equal(new[] { 0, 1, 0, 1 }, shots);
        Assert.Equal("+" + revolver.earning, revolver.target.earningText.text);
        play.Do("call Revolver/Unlocked/Controller OnReleaseGun");
        // AllShot(false) arms the power-up. Touching the Pistol then sets allShot on the Revolver
        // row too, and releasing the Pistol clears it.
        PowerUpsHandler._Instance.AllShot(false);
        play.Do("call Pistol/Unlocked/Controller OnTouchGun");
        play.Run(1);
        Assert.True(revolver.allShot);
        Assert.Equal("+150", revolver.target.earningText.text);
        play.Do("call Pistol/Unlocked/Controller OnReleaseGun");
        Assert.False(revolver.allShot);
    }

    [Fact]
    public void UpgradesRaiseLevelsAtTheirPricesAndTheX10OfferAppearsWhenTenAreAffordable()
    {
        Play play = new Play(beforeStart: Play.Returning);
        LineManager pistol = play.Row("Pistol");
        Give("100000");
        // Each button is clicked once, raising each of the three levels from 1 to 2.
        foreach (string button in new[] { "Rate", "Reload", "Earning" }) play.Do("call Pistol/Unlocked/Buttons/" + button + " onClick");

        Assert.Equal(new[] { 2, 2, 2 }, new[] { GameMaster.levelsInfo[0].rateLevel, GameMaster.levelsInfo[0].reloadLevel, GameMaster.levelsInfo[0].earningLevel });
        // 100000 - 99720 = 280 is spent on the three first upgrades.
        Assert.Equal("99720", GameMaster.money);
        Assert.Equal(1.2885f, pistol.lineControll.rateTime, 4);
        Assert.Equal(0.5955f, pistol.lineControll.reloadTime, 4);
        Assert.Equal("6", pistol.lineControll.earning.ToString());
        // priceTxt carries the next earning price, which reads MAX at the cap in the next test.
        Assert.Equal("350", pistol.priceTxt.text);

        // Ten earning levels from level 2 cost 24500 together. 99720 covers that, so the offer
        // shows.
        Assert.True(pistol.multiPriceBtn.gameObject.activeSelf);
        Assert.Equal("x10\n24.5K", pistol.multiPriceTxt.text);
        // 99720 - 24500 = 75220, and earning goes from 2 to 12.
        play.Do("call Pistol/Unlocked/Buttons/EarningX10 onClick");
        Assert.Equal(12, GameMaster.levelsInfo[0].earningLevel);
        Assert.Equal("75220", GameMaster.money);
    }

    [Fact]
    public void UpgradesStopAtLevel100AndTheX10OfferNeedsTenLevelsBelowTheCap()
    {
        Play play = new Play();
        LineManager pistol = play.Row("Pistol");
        // Reload and earning sit one below the cap of 100, and rate sits ten below it.
        GameMaster.levelsInfo[0].reloadLevel = GameMaster.levelsInfo[0].earningLevel = 99;
        GameMaster.levelsInfo[0].rateLevel = 90;
        // StartChecking is called after the levels are set, so the row works from the new values.
        pistol.StartChecking();
        Give("100000000");
        play.Do("call Pistol ReloadButton");
        play.Do("call Pistol EarningButton");
        play.Do("call Pistol RateButton");
        Assert.Equal(new[] { "MAX", "MAX" }, new[] { pistol.reloadTxt.text, pistol.priceTxt.text });
        // Rate at 91 is only nine below the cap, so there is no x10 rate offer.
        Assert.False(pistol.multiRateBtn.gameObject.activeSelf);
        string money = GameMaster.money;

        // Presses at the cap cost nothing and change no level.
        play.Do("call Pistol ReloadButton");
        play.Do("call Pistol EarningButton");
        Assert.Equal(money, GameMaster.money);
        Assert.Equal(new[] { 91, 100, 100 }, new[] { GameMaster.levelsInfo[0].rateLevel, GameMaster.levelsInfo[0].reloadLevel, GameMaster.levelsInfo[0].earningLevel });
        Assert.False(pistol.reloadBtn.interactable);
    }

    [Fact]
    public void TheCombinedButtonBuysRateWithAFreeEarningLevelFromTheUpgradePanel()
    {
        Play play = new Play();
        LineManager pistol = play.Row("Pistol");
        // A new player gets the single Upgrade button instead of the three-button set.
        Assert.True(pistol.upgradeBtnHolder.activeSelf);
        Assert.False(pistol.threeButtonsHolder.activeSelf);

        Give("1000");
        play.Do("call Pistol/Unlocked/Upgrade/Button onClick");
        // The show command prints the scene texts. At rate level 1 the panel reads 46.2 a minute.
        Assert.Contains("WindowManager/upgradePanel/rateTxtNow: 46.2/min", play.Do("show"));
        Assert.Equal("5", WindowManager._Instance.upgradeBtnTxt.text);
        // The panel button buys one rate level for 5 and also raises earning by one level for
        // free: 1000 - 5 = 995.
        play.Do("call upgradePanel/upgradeBtn onClick");

        Assert.Equal(2, GameMaster.levelsInfo[0].rateLevel);
        Assert.Equal(2, GameMaster.levelsInfo[0].earningLevel);
        Assert.Equal("995", GameMaster.money);
        Assert.Equal("22", WindowManager._Instance.upgradeBtnTxt.text);
    }

    [Fact]
    public void PrestigeAtRate100ResetsTheRowForABiggerMultiplierUpToItsCap()
    {
        Play play = new Play();
        // These flags turn on the reset offer and the coloured targets that go with prestige.
        ABTest_Save._Instance.prestige_enabled = ABTest_Save._Instance.prestige_limited_to_3 = ABTest_Save._Instance.colored_targets_for_prestige = true;
        LineManager pistol = play.Row("Pistol");
        GameMaster.levelsInfo[0].rateLevel = 99;
        pistol.StartChecking();
        Give("1000000000");
        // Rate goes from 99 to 100 and shows MAX. A second press below is free and changes
        // nothing.
        play.Do("call Pistol RateButton");
        Assert.Equal("MAX", pistol.rateTxt.text);
        string money = GameMaster.money;
        play.Do("call Pistol RateButton");
        Assert.Equal(money, GameMaster.money);
        Assert.Equal(100, GameMaster.levelsInfo[0].rateLevel);

        // At rate 100 the upgrade panel offers the reset. Pressing it raises prestige to 2, puts
        // all three levels back to 1 and shows target colour 1.
        play.Do("call Pistol ShowUpgradePanel");
        Assert.True(WindowManager._Instance.resetBtn.gameObject.activeSelf);
        Assert.Equal("You will earn x2 more money per shoot", WindowManager._Instance.resetInfoTxt.text);
        play.Do("call upgradePanel/resetBtn onClick");

        Assert.Equal(2, GameMaster.prestigeLevel[0]);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { GameMaster.levelsInfo[0].rateLevel, GameMaster.levelsInfo[0].reloadLevel, GameMaster.levelsInfo[0].earningLevel });
        Assert.Equal("10", pistol.rateTxt.text);
        Assert.Equal(1, ShownColour(pistol.lineControll.target.targets[0]));

        // At prestige 4 with rate capped, the reset button is hidden and the upgrade text reads
        // MAX.
        GameMaster.prestigeLevel[0] = 4;
        GameMaster.levelsInfo[0].rateLevel = 100;
        pistol.SetUpgradePanelTexts();
        Assert.False(WindowManager._Instance.resetBtn.gameObject.activeSelf);
        Assert.Equal("MAX", WindowManager._Instance.upgradeBtnTxt.text);
        Assert.Equal(3, pistol.GetMainSiblNumber());
    }

    [Fact]
    public void ARowIsBoughtAtItsPriceAndLaterRowsCostTenfold()
    {
        Play play = new Play();
        LineManager revolver = play.Row("Revolver");
        Give("200");
        // Below level 2 the buy button is off screen, so the console refuses the call.
        Assert.Contains("button Revolver/Locked/Buy is not on screen", play.Do("call Revolver/Locked/Buy onClick"));
        GameMaster.level = 2;
        // CheckAllLines brings the row locks up to date with the new level.
        LinesCalculator._Instance.CheckAllLines();
        // 200 - 1 leaves 199, one short of the price. The button stays off and no levels entry
        // exists for row 1.
        GameController._Instance.SpendMoney(new BigInteger("1"));
        Assert.Contains("is not interactable", play.Do("call Revolver/Locked/Buy onClick"));
        Assert.False(GameMaster.levelsInfo.ContainsKey(1));
        Give("1");
        // With exactly 200 the purchase empties the money and opens the row at prestige 1.
        play.Do("call Revolver/Locked/Buy onClick");

        Assert.Equal("0", GameMaster.money);
        Assert.True(revolver.unLockHolder.activeSelf);
        Assert.False(revolver.lockHolder.activeSelf);
        Assert.Equal(1, GameMaster.prestigeLevel[1]);
        Assert.Equal("103/s", LinesCalculator._Instance.perSecTxt.text);
        // With false these return the price at the given level as a number, and the cast to int
        // compares it.
        Assert.Equal(640, (int)revolver.CheckForRatePrice(3, false));
        Assert.Equal(1750, (int)revolver.CheckForReloadPrice(3, false));
        Assert.Equal(3500, (int)revolver.CheckForEarningPrice(2, false));

        // At level 20 rows three to six show their prices, from 45K up to 103M.
        GameMaster.level = 20;
        LinesCalculator._Instance.CheckAllLines();
        Assert.Equal(new[] { "45K", "800K", "10.3M", "103M" }, LinesCalculator._Instance.lines.Skip(2).Select(l => l.lockText.text));
    }

    [Fact]
    public void TheTutorialWalksFromTouchToRateToTheSecondRowAndEnds()
    {
        Play play = new Play();
        Tutorial tutorial = Tutorial._Instance;
        // At step 0 the first hint hangs on the Pistol gun. A 0.1 s touch moves to step 1, and the
        // hint moves to the upgrade button.
        Assert.Same(play.Row("Pistol").lineControll.gun.transform, tutorial.firstTut.transform.parent);
        play.Do("call Pistol/Unlocked/Controller OnTouchGun");
        play.Run(0.1f);
        play.Do("call Pistol/Unlocked/Controller OnReleaseGun");
        Assert.Equal(1, GameMaster.tutLevel);
        Assert.Same(play.Row("Pistol").upgradeBtn.transform, tutorial.secondTutUpgrade.transform.parent);

        play.Do("call Pistol/Unlocked/Upgrade/Button onClick");
        // Buying rate moves the tutorial to step 2, and the level-up from 80 income moves it to
        // step 3 on the Revolver buy button.
        play.Do("call upgradePanel/upgradeBtn onClick");
        Assert.Equal(2, GameMaster.tutLevel);
        Assert.Equal(2, GameMaster.levelsInfo[0].rateLevel);
        GameController._Instance.AddMoney(80);
        Assert.Equal(3, GameMaster.tutLevel);
        Assert.Same(play.Row("Revolver").lockBtn.transform, tutorial.fourthTut.transform.parent);
        Give("200");
        // Buying the row moves to step 4. The next level-up at 160 ends the tutorial at step 5
        // with both hints hidden.
        play.Do("call Revolver/Locked/Buy onClick");
        Assert.Equal(4, GameMaster.tutLevel);
        Assert.True(tutorial.fifthTut.activeSelf);
        GameController._Instance.AddMoney(160);
        Assert.Equal(5, GameMaster.tutLevel);
        Assert.False(tutorial.fifthTut.activeSelf);
        Assert.False(tutorial.fourthTut.activeSelf);
    }

    [Fact]
    public void SettingsToggleVibrationRecolourRowsAndSwapTheTopPanel()
    {
        Play play = new Play();
        play.Do("call WindowManager ShowSetting");
        SettingController settings = play.Get<SettingController>("SettingPanel");
        Assert.Equal("E6E6E6", settings.first.text);
        // With vibration turned off, a heavy vibration writes nothing to the cleared log.
        play.Do("call SettingPanel ToggleSetting");
        play.Log.Clear();
        VibrationManager._instance.Vibrate(TapticModel.heavy);
        Assert.Empty(play.Log);

        // ChangeColor reads the hex text of the first field, so FF0000 paints the row image pure
        // red.
        settings.first.text = "FF0000";
        play.Do("call SettingPanel ChangeColor");
        Assert.Equal(new Color(1, 0, 0), play.Row("Pistol").GetComponent<UnityEngine.UI.Image>().color);
        // After the swap, money shows on the new top panel.
        play.Do("call SettingPanel ChangeTopPanel");
        Give("7");
        Assert.Equal("7", play.Get<TextMeshProUGUI>("TopPanelNew/Money").text);

        // The vibration setting is still off after a restart on the same save folder.
        play.Restart();
        Assert.False(GameMaster.vibration);
    }

    [Fact]
    public void TheBackKeyOpensTheExitPanelClosesWhatItMayAndExitQuits()
    {
        Play play = new Play();
        // Escape opens the exit panel, and a second escape closes it.
        play.Do("key escape");
        Assert.True(play.Active("exitPanel"));
        play.Do("key escape");
        Assert.False(play.Active("exitPanel"));

        // With the upgrade panel open, escape closes that panel instead.
        play.Do("call Pistol ShowUpgradePanel");
        play.Do("key escape");
        Assert.False(play.Active("upgradePanel"));
        // The level-up opens the gift panel. Escape leaves it open and does not open the exit
        // panel over it.
        GameController._Instance.AddMoney(80);
        play.Do("key escape");
        Assert.True(play.Active("giftPanel"));
        Assert.False(play.Active("exitPanel"));

        string money = GameMaster.money;
        // Exiting asks the engine to quit and keeps the money, which a new Play on the same folder
        // reads back.
        play.Do("call WindowManager ExitTheGame");
        Assert.True(Engine.QuitRequested);
        new Play(play.Folder);
        Assert.Equal(money, GameMaster.money);
    }

    [Fact]
    public void TheUaButtonsRecolourTheTargetsOfTheirRow()
    {
        Play play = new Play();
        TartgetsClass targets = play.Row("Pistol").lineControll.target;
        // Each seed gives another random draw. AllOne must leave the row with a single colour, and
        // Random must leave one active child per target.
        for (int seed = 0; seed < 5; seed++)
        {
            Random.InitState(seed);
            play.Do("call Pistol/Unlocked/Controller/AllOneUAButton onClick");
            Assert.Single(targets.targets.Select(ShownColour).Distinct());
            play.Do("call Pistol/Unlocked/Controller/RandomUAButton onClick");
            targets.targets.ForEach(t => ShownColour(t));
        }
        // The Revolver row was never touched and keeps colour 0.
        Assert.Equal(0, ShownColour(play.Row("Revolver").lineControll.target.targets[0]));
    }
}

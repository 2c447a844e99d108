/*
 * xUnit tests that start the game through the Play harness and check start-up behaviour: saves
 * that survive a restart, single copies of persistent managers, the consent screens chosen by
 * culture, remote settings and AB test draws, row setup and analytics dispatch. Each test reads
 * the text lines Play collects in Log and the files it writes under Folder. Remote writes a
 * settings JSON into a new temp folder and hands back its file URI for remoteRoot. Drawn also
 * seeds ABTest_2.dat with firstCheck true before start. When a test builds a second Play, static
 * instances such as ABTest_Save._Instance are read after that newer start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Save and load, the consent screen and splash, remote settings, row order, analytics.</summary>
public class StartTests
{
    [Fact]
    public void SaveAndLoadKeepMoneyAndLevelsOverARestart()
    {
        // The beforeStart hook runs before the game starts, so the game loads as Play.Returning
        // prepares it.
        Play play = new Play(beforeStart: Play.Returning);
        GameController._Instance.AddMoney(500, false);
        play.Do("call Pistol/Unlocked/Buttons/Rate onClick");
        // Restart starts again from the same Folder, so only what was saved carries over.
        Play again = play.Restart();

        // Checks both the static GameMaster fields and the redrawn UI text after the restart, so
        // the data must be saved and also shown again.
        Assert.Equal("495", GameMaster.money);
        Assert.Equal(2, GameMaster.levelsInfo[0].rateLevel);
        Assert.Equal("495", again.Get<TMPro.TextMeshProUGUI>("TopPanel/Money").text);
        Assert.Contains("Lines/Pistol/Unlocked/Buttons/Rate/Level: LVL 2", again.Do("show"));
    }

    [Fact]
    public void ASecondCopyOfAPersistentManagerDestroysItselfAndLoadsNothing()
    {
        Play play = new Play();
        GameMaster master = GameMaster._Instance;
        AdvertisementManager ads = AdvertisementManager._Instance;
        GameController._Instance.AddMoney(500, false);

        // Adds a second GameMaster and AdvertisementManager next to the running ones. The ads
        // singleton is checked at once, and the copies only after Run lets a frame pass.
        GameMaster masterCopy = new GameObject("GameMaster").AddComponent<GameMaster>();
        AdvertisementManager adsCopy = new GameObject("AdvertisementManager").AddComponent<AdvertisementManager>();
        Assert.Same(ads, AdvertisementManager._Instance);
        play.Run(0.1f);

        // Money still reading 500 shows the copy did not load saved data over the live value.
        Assert.Equal("500", GameMaster.money);
        Assert.Same(master, GameMaster._Instance);
        // Unity's overloaded == returns true for a destroyed object, which is how the destroyed
        // copies are detected.
        Assert.True(masterCopy == null);
        Assert.True(adsCopy == null);
    }

    [Fact]
    public void OutsideTheEuTheSplashGoesStraightToTheGame()
    {
        Play play = new Play();
        Assert.NotNull(GameController._Instance);
        Assert.False(SDKBundleManager.Instance.gdprInstance.GDPRBody.activeSelf);
        // With the default culture no consent screen shows and consent is still passed on, as the
        // MoPub log line shows.
        Assert.Contains("MoPub: consent granted", play.Log);
    }

    [Fact]
    public void InTheEuTheConsentScreenWaitsInItsLanguageAndTheClickStartsTheGame()
    {
        // A French culture makes the newer consent screen appear. It shows French text, and no
        // GameController exists until the player clicks.
        Play play = new Play(culture: "fr-FR");
        GDPRController gdpr = SDKBundleManager.Instance.gdprInstance;
        Assert.True(gdpr.GDPRBody.activeSelf);
        Assert.Equal("Importante mise à jour de la politique de confidentialité", gdpr.title.text);
        Assert.Null(GameController._Instance);

        play.Do("call GDPRController HandleClick");
        // Four seconds of play time let the game scene load after the click.
        play.Run(4);

        Assert.NotNull(GameController._Instance);
        Assert.False(gdpr.GDPRBody.activeSelf);
        Assert.Contains("MoPub: consent granted", play.Log);
        // The stored agreed_gdpr flag is why ShouldAskConsent returns false afterwards.
        Assert.Equal(1, PlayerPrefs.GetInt("agreed_gdpr"));
        Assert.False(GDPRController.ShouldAskConsent());
    }

    [Fact]
    public void TheOlderGdprPanelAsksInTheEuAndItsCloseLoadsTheGame()
    {
        Play play = new Play(culture: "de-DE");
        // The older GDPR panel is built by hand. Its fields are set before go.SetActive(true), so
        // the component finds them when it becomes active.
        GameObject go = Scenes.Obj("GDPR", null, false);
        GDPR gdpr = go.AddComponent<GDPR>();
        gdpr.GDPRPanel = Scenes.Obj("Panel", go.transform, false);
        gdpr.GDPRTitle = Scenes.New<TMPro.TextMeshProUGUI>("Title", gdpr.GDPRPanel.transform);
        gdpr.GDPRBody = Scenes.New<TMPro.TextMeshProUGUI>("Body", gdpr.GDPRPanel.transform);
        gdpr.GDPRLink = Scenes.New<TMPro.TextMeshProUGUI>("Link", gdpr.GDPRPanel.transform);
        go.SetActive(true);
        Assert.True(gdpr.GDPRPanel.activeSelf);
        Assert.Equal("Wichtige Aktualisierungen der Richtlinien", gdpr.GDPRTitle.text);

        gdpr.CloseGDPR();
        // Six seconds let the game load after CloseGDPR.
        play.Run(6);

        Assert.True(GameMaster.GDPRAnswer);
        Assert.NotNull(GameController._Instance);
    }

    [Fact]
    public void RemoteSettingsReachGpjsonAndARemoteUnitReplacesTheTestUnits()
    {
        Play play = new Play(beforeStart: Play.Returning);
        // A returning player's GPJSON values come from the remote settings, and the loaded
        // interstitial uses the YOUR_FULLSCREEN unit.
        Assert.Equal(3, GPJSON._Instance.display_1_when_user_reaches_level);
        Assert.Equal(20f, GPJSON._Instance.time_delay_before_first_interstitial);
        Assert.False(ABTest_Save._Instance.InstantRVBonus);
        Assert.Contains("OnInterstitialLoadedEvent: YOUR_FULLSCREEN_AD_UNIT_ID", play.Log);

        // A new player takes ABTest_3_Save's own settings and the test JSON's ad units.
        Play fresh = new Play();
        // GPJSON._Instance now belongs to the fresh start, which uses the TEST ad units.
        Assert.Equal("TEST_REWARDED_AD_UNIT_ID", GPJSON._Instance.rvUnit);
        Assert.Contains("OnInterstitialLoadedEvent: TEST_FULLSCREEN_AD_UNIT_ID", fresh.Log);
        Assert.True(ABTest_Save._Instance.InstantRVBonus);
        Assert.Contains("\"setABTest\":true", File.ReadAllText(Path.Combine(fresh.Folder, "ABTest_3.dat")));
    }

    /// <summary>
    /// Passed as the file argument to Remote in place of its default settings path.
    /// </summary>
    private const string TestSettings = "ad/android/app/gun_idle/gun_idle_test.json";

    private static string Remote(string abTests, string file = "ad/ios/app/sri2.json")
    {
        // The GUID in "N" format gives each call its own folder, so tests never share settings
        // files.
        string root = Path.Combine(Path.GetTempPath(), "gunidle-remote-" + Guid.NewGuid().ToString("N"));
        // Creates the nested folders of the settings path under the root.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
        // The ads, rating and ABTest_User_Chance parts are fixed. abTests is pasted into the
        // ab_tests object without escaping, so callers must pass valid JSON members.
        File.WriteAllText(Path.Combine(root, file),
            "{\"ads\":{\"interstitials\":{\"level_up\":[true,30,20,10]},\"rewarded\":{\"all_rewardeds\":[true]}},\"rating\":[3,6,9,60,8]," +
            "\"ABTest_User_Chance\":[100],\"ab_tests\":{" + abTests + "}}");
        // The game reads settings from a file URI of the root rather than from a plain path.
        return new Uri(root).AbsoluteUri;
    }

    private static Play Drawn(string abTests)
    {
        // The seeded firstCheck flag lets the weighted draw run on this start.
        return new Play(remoteRoot: Remote(abTests), beforeStart: dir =>
            File.WriteAllText(Path.Combine(dir, "ABTest_2.dat"), "{\"firstCheck\":true}"));
    }

    [Fact]
    public void TheWeightedDrawPutsANewPlayerInTheOnlyWeightedGroupOnce()
    {
        // InstantRVBonus is the only group that is on and has a weight above zero, because
        // PonctualLevelUp has weight 0 and Reference is off. The draw therefore always picks it.
        Play play = Drawn("\"enabled\":true,\"InstantRVBonus\":[true,5],\"PonctualLevelUp\":[true,0],\"Reference\":[false,9]");
        play.Run(1);

        Assert.True(ABTest_Save._Instance.InstantRVBonus);
        Assert.False(ABTest_Save._Instance.PonctualLevelUp);
        Assert.False(ABTest_Save._Instance.reference);
        Assert.Contains("FB event: ABTest_InstantRVBonus", play.Log);
        Assert.Contains("\"setABTest\":true", File.ReadAllText(Path.Combine(play.Folder, "ABTest_2.dat")));

        // With enabled false no group is set and no ABTest event is sent, yet setABTest is still
        // saved as true.
        Play off = Drawn("\"enabled\":false,\"InstantRVBonus\":[true,5]");
        Assert.False(ABTest_Save._Instance.InstantRVBonus);
        Assert.DoesNotContain(off.Log, l => l.StartsWith("FB event: ABTest_"));
        Assert.Contains("\"setABTest\":true", File.ReadAllText(Path.Combine(off.Folder, "ABTest_2.dat")));
    }

    [Fact]
    public void ANewPlayerIsDrawnIntoAnEnabledCaseAndTheReferenceTakesTheDefaultValues()
    {
        // Popup is the only enabled case with a positive weight, so it is drawn and saved as
        // caseName. It turns on the popup after a rewarded video and the ad icon.
        Play play = new Play(remoteRoot: Remote("\"DefaultValues\":[false,false],\"Popup\":[true,1,true,true],\"Off\":[false,9,false,true],\"Reference\":[true,0,false,false]", TestSettings));
        Assert.True(ABTest_Save._Instance.popupAfterRV);
        Assert.Contains("\"caseName\":\"Popup\"", File.ReadAllText(Path.Combine(play.Folder, "ABTest_3.dat")));
        play.Do("call AdvertisementManager ShowReward bonus");
        Assert.True(play.Active("rvBonusPanel"));
        Assert.All(AdvertisementManager._Instance.buttons, b => Assert.Equal("adIcon", b.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite.name));

        // A drawn Reference case keeps the video icon and shows no popup, even though its own
        // flags are true.
        Play reference = new Play(remoteRoot: Remote("\"DefaultValues\":[false,false],\"Reference\":[true,1,true,true]", TestSettings));
        Assert.All(AdvertisementManager._Instance.buttons, b => Assert.Equal("videoIcon", b.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite.name));
        reference.Do("call AdvertisementManager ShowReward bonus");
        Assert.False(reference.Active("rvBonusPanel"));

        // When no case is enabled, caseName is saved empty and both flags stay false, even though
        // DefaultValues are true.
        Play none = new Play(remoteRoot: Remote("\"DefaultValues\":[true,true],\"Popup\":[false,1,true,true]", TestSettings));
        Assert.False(ABTest_Save._Instance.popupAfterRV || ABTest_Save._Instance.rvADIcon);
        Assert.Contains("\"caseName\":\"\"", File.ReadAllText(Path.Combine(none.Folder, "ABTest_3.dat")));
    }

    [Fact]
    public void TheGunsOrderGroupReordersTheRows()
    {
        Play play = Drawn("\"enabled\":true,\"GunsOrder\":{\"on\":true,\"weight\":1,\"1st_Order\":[1],\"2nd_Order\":[0]}");
        // The order value 1 comes from 1st_Order. The rows only move after the restart.
        Assert.Equal(1, ABTest_Save._Instance.GunsOrder);
        play.Restart();

        LinesCalculator lines = LinesCalculator._Instance;
        // After reordering, Revolver sits in row 0 with lineNumber 0, unlocked and with the even
        // colour.
        Assert.Equal("Revolver", lines.lines[0].name);
        Assert.Equal(0, lines.lines[0].lineNumber);
        Assert.True(lines.lines[0].unLockHolder.activeSelf);
        Assert.Equal(lines.evenColor, lines.lines[0].GetComponent<UnityEngine.UI.Image>().color);
    }

    [Fact]
    public void AMalformedAbFileIsRewrittenAndTheGameStillStarts()
    {
        // A broken ABTest_2.dat does not stop start-up and is rewritten with firstCheck true.
        Play play = new Play(beforeStart: dir => File.WriteAllText(Path.Combine(dir, "ABTest_2.dat"), "{not json"));
        Assert.NotNull(GameController._Instance);
        Assert.Contains("\"firstCheck\":true", File.ReadAllText(Path.Combine(play.Folder, "ABTest_2.dat")));
    }

    [Fact]
    public void RowsAreSetUpBottomToTopWithTheirOpeningLevelsAndColours()
    {
        Play play = new Play();
        LinesCalculator lines = LinesCalculator._Instance;
        Assert.Equal(Scenes.Guns, lines.lines.Select(l => l.name));
        // Row 2 opens at level 5, which is where its "Level 5" lock text comes from. Row 1 opens
        // at level 2, and its lock button is hidden at start.
        Assert.Equal(new[] { 0, 2, 5, 10, 15, 20 }, lines.lines.Select(l => l.levelToOpen));
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, lines.lines.Select(l => l.lineNumber));
        Assert.Equal(lines.oddColor, lines.lines[1].GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal("Level 5", lines.lines[2].lockText.text);
        Assert.False(lines.lines[1].lockBtn.gameObject.activeSelf);
        Assert.Equal(0f, lines.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal("3/s", lines.perSecTxt.text);
    }

    [Fact]
    public void AnalyticsReachFacebookAfterItsInitTenjinWithItsKeyAndAmplitude()
    {
        Play play = new Play();
        FBAManager fb = new FBAManager();
        // Forces FB.IsInitialized to false through reflection, so the events that follow wait
        // until the init during Run sends them.
        typeof(Facebook.Unity.FB).GetProperty("IsInitialized").SetValue(null, false);
        fb.CheckActivation();
        fb.TrackEvent("early");
        fb.TrackEvent("with_params", new System.Collections.Generic.Dictionary<string, object> { { "a", 1 } });
        Assert.DoesNotContain(play.Log, l => l.Contains("early"));
        play.Run(0.1f);
        Assert.Contains("FB event: early", play.Log);
        Assert.Contains("FB event: with_params {a=1}", play.Log);

        GameController._Instance.AddMoney(200, false);
        GameMaster.level = 2;
        // 200 money and level 2 let the second row, Revolver, be bought. That logs shelf_bought
        // with number 1.
        play.Do("call Revolver BuyLine");
        play.Do("call AdvertisementManager ShowReward furry");
        Assert.Contains("Amplitude event: shelf_bought {number=1}", play.Log);
        Assert.Contains("Tenjin event: 1st_rewarded", play.Log);
        Assert.Contains("Tenjin: opt-in", play.Log);

        play.Do("focus false");
        Assert.Contains(play.Log, l => l.StartsWith("Amplitude event: session_end {time="));
        // Clearing the log makes sure the check below only sees what the return to focus logged,
        // with lines starting with ERA filtered out.
        play.Log.Clear();
        play.Do("focus true");
        Assert.Equal(new[] { "Tenjin: connect", "Tenjin: connect", "Amplitude event: session_start" }, play.Log.Where(l => !l.StartsWith("ERA")).Take(3));
    }
}

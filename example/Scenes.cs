using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.CrossPromo;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The two scenes of the game, built in code the way the Unity scenes hold them: scene 0 is the
/// splash with the persistent managers, scene 1 the game. Objects are made in the order the
/// scripts' comments require, references a scene would leave to the art are filled with blank
/// objects, and the values a scene sets (magazine sizes, rows, prefabs) are set here.
/// </summary>
public static class Scenes
{
    /// <summary>The guns of the rows, top to bottom as the inspector lists them, with their magazines.</summary>
    public static readonly string[] Guns = { "Pistol", "Revolver", "Shotgun", "Rifle", "Sniper", "Minigun" };
    private static readonly int[] Magazines = { 10, 6, 8, 30, 5, 60 };

    public static void Register()
    {
        Engine.RegisterScene(0, BuildSplash);
        Engine.RegisterScene(1, BuildGame);
        Engine.RegisterResource("SDKBundle/NETWORKS/AdNetworkCell", Engine.Prefab("AdNetworkCell", go =>
        {
            MoPubPopupCell cell = go.AddComponent<MoPubPopupCell>();
            Fill(cell);
            go.transform.Find("testButton").GetComponent<Button>().onClick.AddListener(cell.TestAd);
        }));
    }

    private static void BuildSplash()
    {
        // ABTest_3_Save reads ABTest_Save._Instance in its Start, so ABTest_Save starts first.
        New<ABTest_Save>("ABTest_Save");
        New<ABTest_3_Save>("ABTest_3_Save");
        New<GPJSON>("GPJSON");
        New<FBManager>("FBManager");
        SDKBundleManager sdk = New<SDKBundleManager>("SDKBundleManager");
        GDPRController gdpr = New<GDPRController>("GDPRController", sdk.transform);
        gdpr.GDPRBody = Obj("GDPRBody", gdpr.transform, false);
        Transform texts = Obj("Texts", gdpr.GDPRBody.transform, false).transform;
        gdpr.title = New<Text>("Title", texts);
        gdpr.description = New<Text>("Description", texts);
        gdpr.link = New<Text>("Link", texts);
        Fill(gdpr);
        sdk.gdprInstance = gdpr;
        New<SplashManager>("SplashManager");
    }

    private static void BuildGame()
    {
        // GameMaster loads the save before GameController reads it; in scene 0 its first save
        // would make every new player look like one who played before.
        New<GameMaster>("GameMaster");
        New<Camera>("Main Camera");

        GameController game = New<GameController>("GameController");
        game.flameParticle = Engine.Prefab("Flame", go => go.AddComponent<ParticleSystem>());

        // The top panel, in its old and new looks; the game starts on the old one.
        SettingController settings = New<SettingController>("SettingPanel");
        settings.topPanelOld = Obj("TopPanel", null);
        settings.topPanelNew = Obj("TopPanelNew", null, false);
        foreach (bool old in new[] { true, false })
        {
            Transform panel = (old ? settings.topPanelOld : settings.topPanelNew).transform;
            Image bg = New<Image>("Background", panel);
            TextMeshProUGUI money = New<TextMeshProUGUI>("Money", panel), perSec = New<TextMeshProUGUI>("PerSecond", panel), level = New<TextMeshProUGUI>("Level", panel);
            Button levelUp = New<Button>("LevelUpButton", panel);
            levelUp.onClick.AddListener(() => AdvertisementManager._Instance.ShowReward("ponctual"));
            Image bar = New<Image>("LevelBar", panel);
            if (old)
            {
                settings.topBGOld = bg; settings.topBGMoneyOld = New<Image>("MoneyBackground", panel);
                settings.mainTextOld = money; settings.perSecTextOld = perSec; settings.levelTextOld = level;
                settings.levelUpBtnOld = levelUp; settings.levelBarOld = bar;
            }
            else
            {
                settings.topBGNew = bg; settings.mainTextNew = money; settings.perSecTextNew = perSec;
                settings.levelTextNew = level; settings.levelUpBtnNew = levelUp; settings.levelBarNew = bar;
            }
        }
        game.mainMoneyTxt = settings.mainTextOld;
        game.levelTxt = settings.levelTextOld;
        game.levelUpBtn = settings.levelUpBtnOld;
        game.levelBar = settings.levelBarOld;

        // Rows are made before LinesCalculator, whose Awake sets them up; the inspector lists
        // them bottom to top, and LinesCalculator reverses the list.
        GameObject linesRoot = Obj("Lines", null);
        List<LineManager> rows = Guns.Select((gun, i) => Row(gun, Magazines[i], linesRoot.transform)).ToList();
        LinesCalculator lines = linesRoot.AddComponent<LinesCalculator>();
        lines.lines = Enumerable.Reverse(rows).ToList();
        lines.orderOne = new[] { 1, 0, 2, 3, 4, 5 }.Select(i => rows[i]).ToList();
        lines.orderTwo = new[] { 2, 1, 0, 3, 4, 5 }.Select(i => rows[i]).ToList();
        lines.perSecTxt = settings.perSecTextOld;
        lines.evenColor = new Color(0.9f, 0.9f, 0.9f);
        lines.oddColor = new Color(0.8f, 0.85f, 0.9f);
        lines.randomUAButtonPrefab = Engine.Prefab("RandomUAButton", go => UAButton(go).random = true);
        lines.allOneUAButtonPrefab = Engine.Prefab("AllOneUAButton", go => UAButton(go));

        // Tutorial wakes before WindowManager, whose Awake shows the current step.
        Tutorial tutorial = New<Tutorial>("Tutorial");
        tutorial.fingerPrefab = Engine.Prefab("Finger", go => go.AddComponent<SpriteRenderer>());
        Fill(tutorial);
        Hide(tutorial.thirdTut, tutorial.fifthTut);

        WindowManager windows = New<WindowManager>("WindowManager");
        Fill(windows,
            "giftMoneyTxt:giftPanel", "timeMoneyTxt:timePanel", "rateUsTxt:ratePanel", "rvBonusMoney:rvBonusPanel", "rvBonusText:rvBonusPanel",
            "GDPRTitle:GDPRPanel", "GDPRBody:GDPRPanel", "GDPRLink:GDPRPanel",
            "upgradeBtn:upgradePanel", "upgradeBtnTxt:upgradeBtn", "resetBtn:upgradePanel", "resetInfoTxt:upgradePanel",
            "rateTxtNow:upgradePanel", "rateTxtNext:upgradePanel", "priceTxtNow:upgradePanel", "priceTxtNext:upgradePanel",
            "nameAndLevel:upgradePanel", "prestigeHolder:upgradePanel", "prestigeNumber:prestigeHolder");
        settings.transform.SetParent(windows.settingPanel.transform, false);
        Fill(settings);
        GameObject[] panels = { windows.furryModePanel, windows.noReloadModePanel, windows.allShotPanel, windows.settingPanel, windows.pushNotifPanel,
            windows.nuclearPanel, windows.ratePanel, windows.double15minPanel, windows.exitPanel, windows.rvBonusPanel, windows.GDPRPanel, windows.giftPanel,
            windows.timePanel, windows.upgradePanel };
        Titled(panels);
        Hide(panels);

        AdvertisementManager ads = New<AdvertisementManager>("AdvertisementManager");
        ads.buttons.AddRange(new[] { settings.levelUpBtnOld, settings.levelUpBtnNew });
        windows.upgradeBtn.onClick.AddListener(windows.UpgradePressed);
        windows.resetBtn.onClick.AddListener(() => ads.ShowReward("prestige"));
        PowerUpsHandler powerUps = New<PowerUpsHandler>("PowerUpsHandler");
        Fill(powerUps, "doubleBtn:doubleHolder", "doubleTimer:doubleHolder", "doubleTimerTxt:doubleTimer");
        Hide(powerUps.furryButton, powerUps.dollarButton, powerUps.noReloadButton, powerUps.allShotButton, powerUps.nuclearButton, powerUps.doubleTimer,
            powerUps.redScreen, powerUps.furryShowTime.gameObject, powerUps.noReloadShowTime.gameObject, powerUps.allShotShowTime.gameObject, powerUps.nuclearShowTime.gameObject);

        Titled(powerUps.furryButton, powerUps.dollarButton, powerUps.noReloadButton, powerUps.allShotButton, powerUps.nuclearButton, powerUps.doubleBtn);

        // The power-up offers: each button opens its panel, whose button plays the rewarded video.
        Offer(powerUps.furryButton, windows.furryModePanel, ads, "furry", () => windows.ShowFurryPanel());
        Offer(powerUps.dollarButton, windows.giftPanel, ads, "bonus", () => windows.ShowGiftPanelButton());
        Offer(powerUps.noReloadButton, windows.noReloadModePanel, ads, "noMercy", () => windows.ShowNoReloadPanel());
        Offer(powerUps.allShotButton, windows.allShotPanel, ads, "rage", () => windows.ShowAllShotPanel());
        Offer(powerUps.nuclearButton, windows.nuclearPanel, ads, "nuclear", () => windows.ShowNuclearPanel());
        Offer(null, windows.double15minPanel, ads, "15min", null);
        Offer(null, windows.timePanel, ads, "offline", null);
        Button doubleCoins = powerUps.doubleBtn.AddComponent<Button>();
        doubleCoins.onClick.AddListener(() => ads.ShowReward("5min"));
        ads.buttons.Add(doubleCoins);
        // Each reward button carries the icon that the A/B case draws as an ad or a video.
        windows.adIcons.AddRange(ads.buttons.Select(b => New<Image>("Icon", b.transform)));

        New<RatingManager>("RatingManager");

        ExampleAppScript crossPromo = New<ExampleAppScript>("ExampleAppScript");
        crossPromo.crosspromo = New<GPCManager>("CrossPromo", crossPromo.transform);
        crossPromo.squareGroup = New<Button>("SquareVideo", null);
        crossPromo.squareVideo = New<VideoPlayer>("Video", crossPromo.squareGroup.transform);
        crossPromo.squareVideo.gameObject.AddComponent<RawImage>();
        crossPromo.squareVideo.gameObject.AddComponent<AudioSource>();
        Fill(crossPromo, "squareTitle:squareGroup", "squareAppName:squareGroup", "squareButton:squareGroup");
        Hide(crossPromo.squareGroup.gameObject);

        New<VibrationManager>("VibrationManager");
        Fill(New<CameraScript>("CameraScript"));
        MoPubTestPopup popup = New<MoPubTestPopup>("AdNetworkPopup");
        Fill(popup);
        New<Button>("Close", popup.transform).onClick.AddListener(popup.ClosePopup);
        Hide(popup.gameObject);
    }

    /// <summary>
    /// One row: its LineManager with the lock and upgrade buttons, and its LineController with
    /// the gun, the targets and the reload bar.
    /// </summary>
    private static LineManager Row(string gun, int magazine, Transform parent)
    {
        GameObject row = Obj(gun, parent);
        row.AddComponent<Image>();
        LineManager lm = row.AddComponent<LineManager>();
        lm.checker = New<SpriteRenderer>("Checker", row.transform);
        lm.unLockHolder = Obj("Unlocked", row.transform, false);

        // The gun runs only once the row is owned, under the holder that StartChecking shows.
        LineController lc = New<LineController>("Controller", lm.unLockHolder.transform);
        lm.lineControll = lc;
        lc.lManager = lm;
        New<TextMeshPro>("GunName", lc.transform).text = gun;
        lc.gun = NewGun("Gun", magazine, lc.transform);
        // The Revolver row is a pair of revolvers shooting in turn; the first stands as its gun.
        lc.isDoubleGun = gun == "Revolver";
        lc.doubleGun = lc.isDoubleGun ? new List<Gun> { lc.gun, NewGun("Gun2", magazine, lc.transform) } : new List<Gun>();
        lc.bulletsParticle = New<ParticleSystem>("Bullets", lc.transform);
        lc.reloadHolder = Obj("Reload", lc.transform, false);
        lc.reloadBar = Obj("Bar", lc.reloadHolder.transform);

        TartgetsClass targets = New<TartgetsClass>("Targets", lc.transform);
        targets.lManager = lm;
        targets.targets = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            GameObject target = Obj("Target" + i, targets.transform, i == 0);
            TargetObject to = target.AddComponent<TargetObject>();
            to.multiplier = i == 2 ? 2 : 1;
            to.mainSprite = new Sprite { name = "target" };
            target.AddComponent<SpriteRenderer>().sprite = to.mainSprite;
            for (int v = 0; v < 4; v++) New<SpriteRenderer>("Colour" + v, target.transform).gameObject.SetActive(v == 0);
            targets.targets.Add(target);
        }
        targets.earningText = New<TextMeshPro>("Earning", targets.transform);
        targets.earningText.gameObject.AddComponent<EarningTextAnim>();
        lc.target = targets;

        lm.lockHolder = Obj("Locked", row.transform);
        lm.lockBtn = New<Button>("Buy", lm.lockHolder.transform);
        lm.lockBtn.onClick.AddListener(lm.BuyLine);
        lm.lockText = New<TextMeshPro>("Price", lm.lockHolder.transform);

        lm.threeButtonsHolder = Obj("Buttons", lm.unLockHolder.transform);
        lm.rateBtn = Upgrade("Rate", lm.threeButtonsHolder.transform, out lm.rateTxt, out lm.ratingButtonLevelTxt, () => lm.RateButton());
        lm.reloadBtn = Upgrade("Reload", lm.threeButtonsHolder.transform, out lm.reloadTxt, out lm.reloadingButtonLevelTxt, () => lm.ReloadButton());
        lm.priceBtn = Upgrade("Earning", lm.threeButtonsHolder.transform, out lm.priceTxt, out lm.earningButtonLevelTxt, () => lm.EarningButton());
        lm.multiRateBtn = Upgrade("RateX10", lm.threeButtonsHolder.transform, out lm.multiRateTxt, out _, lm.MultiRateButton);
        lm.multiReloadBtn = Upgrade("ReloadX10", lm.threeButtonsHolder.transform, out lm.multiReloadTxt, out _, lm.MultiReloadButton);
        lm.multiPriceBtn = Upgrade("EarningX10", lm.threeButtonsHolder.transform, out lm.multiPriceTxt, out _, lm.MultiEarningButton);
        Hide(lm.multiRateBtn.gameObject, lm.multiReloadBtn.gameObject, lm.multiPriceBtn.gameObject);

        lm.upgradeBtnHolder = Obj("Upgrade", lm.unLockHolder.transform, false);
        lm.upgradeBtn = New<Button>("Button", lm.upgradeBtnHolder.transform);
        lm.upgradeBtn.onClick.AddListener(lm.ShowUpgradePanel);
        Obj("Max", lm.upgradeBtn.transform, false);
        New<TextMeshProUGUI>("Label", lm.upgradeBtn.transform).text = "UPGRADE";
        return lm;
    }

    /// <summary>A gun with its magazine and its recoil, swing and muzzle-flash animations.</summary>
    private static Gun NewGun(string name, int magazine, Transform parent)
    {
        Gun g = New<Gun>(name, parent);
        g.bulletCount = magazine;
        // Each animation has its own transform: one kills every tween of its transform.
        ScaleScript recoil = g.gameObject.AddComponent<ScaleScript>();
        recoil.startScale = Vector3.one;
        recoil.endScale = new Vector3(1.1f, 0.9f, 1);
        recoil.speed = 0.05f;
        RotatorScript kick = New<RotatorScript>("Barrel", g.transform);
        kick.rotMeasure = 8;
        kick.speed = 0.05f;
        kick.iterationCount = 2;
        ColorScript muzzle = New<SpriteRenderer>("Muzzle", kick.transform).gameObject.AddComponent<ColorScript>();
        muzzle.startColor = Color.white;
        muzzle.endColor = new Color(1, 1, 1, 0);
        muzzle.speed = 0.1f;
        g.gunAnims = new List<AnimationClass> { recoil, kick, muzzle };
        Fill(g);
        return g;
    }

    private static Button Upgrade(string name, Transform parent, out TextMeshProUGUI price, out TextMeshProUGUI level, UnityEngine.Events.UnityAction press)
    {
        Button b = New<Button>(name, parent);
        b.onClick.AddListener(press);
        price = New<TextMeshProUGUI>("Price", b.transform);
        level = New<TextMeshProUGUI>("Level", b.transform);
        return b;
    }

    /// <summary>A UA test button: a tap recolours the targets of the row it is made in.</summary>
    private static UAInvisibleButton UAButton(GameObject go)
    {
        UAInvisibleButton ua = go.AddComponent<UAInvisibleButton>();
        go.AddComponent<Button>().onClick.AddListener(ua.ChangeSibls);
        return ua;
    }

    /// <summary>
    /// An offer button opens its panel; the panel's Watch button plays the rewarded video for the
    /// mode, and is on only while a video is loaded.
    /// </summary>
    private static void Offer(GameObject offerButton, GameObject panel, AdvertisementManager ads, string mode, Action open)
    {
        if (offerButton != null)
            offerButton.AddComponent<Button>().onClick.AddListener(() => { offerButton.SetActive(false); open(); });
        Button watch = New<Button>("Watch", panel.transform);
        watch.onClick.AddListener(() => ads.ShowReward(mode));
        ads.buttons.Add(watch);
    }

    public static GameObject Obj(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T New<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>A window or button gets a title naming it, where the art would show what it is.</summary>
    private static void Titled(params GameObject[] objects)
    {
        foreach (GameObject go in objects) New<TextMeshProUGUI>("Title", go.transform).text = go.name;
    }

    private static void Hide(params GameObject[] objects)
    {
        foreach (GameObject go in objects) go.SetActive(false);
    }

    private static readonly Type[] Blankable =
    {
        typeof(GameObject), typeof(Transform), typeof(Sprite), typeof(UnityEngine.UI.Graphic), typeof(Button), typeof(InputField),
        typeof(ParticleSystem), typeof(Renderer), typeof(AudioSource), typeof(PowerUpTimers)
    };

    /// <summary>
    /// Fills every inspector reference of b still empty with a blank object named after the field,
    /// made under b's object or, for "field:other", under the object of the field other. Empty
    /// lists become empty lists.
    /// </summary>
    public static void Fill(MonoBehaviour b, params string[] placements)
    {
        Dictionary<string, string> under = placements.Select(p => p.Split(':')).ToDictionary(p => p[0], p => p[1]);
        List<string> order = under.Keys.ToList();
        FieldInfo[] fields = b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)))
            .OrderBy(f => order.IndexOf(f.Name)).ThenBy(f => f.FieldType == typeof(GameObject) ? 0 : 1).ToArray();
        foreach (FieldInfo f in fields)
        {
            if (f.GetValue(b) != null || f.Name == "flame") continue;
            if (typeof(IList).IsAssignableFrom(f.FieldType) && f.FieldType.IsGenericType)
            {
                f.SetValue(b, Activator.CreateInstance(f.FieldType));
                continue;
            }
            if (!Blankable.Any(t => t.IsAssignableFrom(f.FieldType))) continue;
            if (f.FieldType == typeof(Sprite))
            {
                f.SetValue(b, new Sprite { name = f.Name });
                continue;
            }
            Transform parent = b.transform;
            if (under.TryGetValue(f.Name, out string owner))
            {
                object o = fields.First(x => x.Name == owner).GetValue(b);
                parent = o is GameObject g ? g.transform : ((Component)o).transform;
            }
            GameObject blank = Obj(f.Name, parent);
            object value = f.FieldType == typeof(GameObject) ? blank
                : typeof(Transform).IsAssignableFrom(f.FieldType) ? blank.transform
                : blank.AddComponent(f.FieldType);
            if (value is MonoBehaviour inner) Fill(inner);
            f.SetValue(b, value);
        }
    }
}

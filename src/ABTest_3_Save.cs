/*
 * Decides, once per install, which remote-configured case a new player gets and passes the
 * resulting feature flags to the ABTest_Save singleton. Start picks one of two remote JSON
 * addresses from TEST_ON_OR_OFF, keeps one persistent instance, reloads /ABTest_3.dat, then routes
 * control: if ABTest_Save already has its own save file, ABTest_Save takes over through
 * StartChecking; a player who already has idleGun.dat only gets ad settings through ABTest_Save;
 * anyone else runs CheckWebJSon here. CheckWebJSon draws a case from "ab_tests" on first contact,
 * persists it and hands the parsed root to GPJSON. ABTest_Save._Instance and GPJSON._Instance must
 * be assigned before these paths run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Flat record written and read with JsonUtility; ABTest_Save also writes its own file with this
/// type, filling only part of it.
/// </summary>
[System.Serializable]
class ABTestData
{
    public string caseName;
    public bool reference;
    public bool All;
    public bool LevelUp2TimesFaster;
    public bool PonctualLevelUp;
    public bool Passive15min;
    public bool OneUpgradeButton;
    public bool NoReloadButton;
    public bool InstantRVBonus;
    public bool IsGunOrder;
    public int GunsOrder;
    public bool prestige_enabled;
    public bool colored_targets_for_prestige;
    public bool prestige_limited_to_3;
    public bool target_variety;
    public bool popupAfterRV;
    public bool rvADIcon;
    public bool playedBefore;
    public bool setABTest;
    public bool firstCheck;
}

public class ABTest_3_Save : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Start; later copies destroy themselves.
    /// </summary>
    public static ABTest_3_Save _Instance;

    public bool done = false;
    /// <summary>
    /// Parsed root of the last fetch, read by SetAllvariables, SetCases and SetCaseReference.
    /// </summary>
    SimpleJSON.JSONNode n;

    public bool reference;
    public bool All;

    public bool LevelUp2TimesFaster = true;
    public bool PonctualLevelUp = true;
    public bool Passive15min = true;
    public bool OneUpgradeButton = true;
    public bool NoReloadButton = true;
    public bool InstantRVBonus = true;

    public bool IsGunOrder;
    public int GunsOrder;

    public bool prestige_enabled = true;
    public bool colored_targets_for_prestige = true;
    public bool prestige_limited_to_3 = true;
    public bool target_variety = false;

    public bool popupAfterRV;
    public bool rvADIcon;

    /// <summary>
    /// Persisted bookkeeping for Start: firstCheck makes the idleGun.dat probe run once, and
    /// setABTest marks that a case was drawn.
    /// </summary>
    public bool playedBefore;
    public bool setABTest;
    public bool firstCheck;

    string url = string.Empty;
    string fileName = "/ABTest_3.dat";

    /// <summary>
    /// Picks the test JSON address in Start and, in CheckWebJSon, lets custom_ads_units replace
    /// GPJSON's ad unit IDs.
    /// </summary>
    public bool TEST_ON_OR_OFF = true;
    public string caseName = string.Empty;

    void Start()
    {
        if (TEST_ON_OR_OFF)
        {
            Debug.Log("AH");
            url = "http://ads.example/ad/android/app/gun_idle/gun_idle_test.json";
        }
        else
        {
            Debug.Log("AS");
            url = "http://ads.example/ad/android/app/gun_idle/gun_idle.json";
        }

        // A duplicate destroys itself and returns before touching files, so it never repeats the
        // routing below.
        if (_Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _Instance = this;
        }
        else if (_Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Loading first lets firstCheck and setABTest from an earlier run decide the steps below.
        if (IsFileExists())
        {
            Load();
        }

        // playedBefore stays as loaded after the first check; firstCheck reaches disk only through
        // the Save on the new-player path.
        if(!firstCheck)
        {
            if (IsGameMasterFileExists())
            {
                playedBefore = true;
            }
            firstCheck = true;
        }

        // Once ABTest_Save has written its own file, its stored assignment wins and this object
        // does nothing more.
        if (ABTest_Save._Instance.IsFileExists())
        {
            ABTest_Save._Instance.StartChecking();
        }
        else
        {
            // Players who had the game before this test get ABTest_Save's all-off defaults and
            // only the ads and rating refresh, never a draw.
            if (playedBefore)
            {
                ABTest_Save._Instance.SetDefaults();
                ABTest_Save._Instance.StartCoroutine("CheckWebGPJSon");
            }
            else
            {
                // A case drawn in an earlier run is pushed to ABTest_Save at once, before any
                // network reply.
                if (setABTest)
                {
                    SetMainVariables();
                }

                // Saving before the fetch records firstCheck and playedBefore even if the request
                // never completes.
                Save();
                StartCoroutine("CheckWebJSon");
            }
        }
    }

    bool IsGameMasterFileExists()
    {
        return File.Exists(Application.persistentDataPath + "/idleGun.dat");
    }

    IEnumerator CheckWebJSon()
    {
        // Gives ABTest_Save usable flags while the request is pending.
        SetMainVariables();      

        using (WWW www = new WWW(url))
        {
            yield return www;

            string json = www.text;
            n = SimpleJSON.JSON.Parse(json);
            // A failed request or unparseable text leaves no root or no "ads" node, so done is
            // false and remote values are not applied.
            done = n != null && n["ads"] != null;

            // An earlier draw is kept; the reply only refreshes the ads settings below.
            if (setABTest)
            {
                SetMainVariables();
            }
            else
            {
                // Reset first so a drawn case only changes popupAfterRV and rvADIcon on top of the
                // defaults.
                SetDefaults();

                // SetAllvariables sets setABTest, so this draw is saved and not repeated; on
                // failure setABTest stays false and the next launch draws again.
                if (done)
                {
                    SetAllvariables();
                    SetMainVariables();
                    Save();
                }
                else
                {
                    SetMainVariables();
                    Save();
                }
            }

            if (done)
            {
                // Ad and rating settings are applied on every successful fetch, whether or not a
                // case was drawn this time.
                GPJSON._Instance.SetAllvariables(n);

                if(TEST_ON_OR_OFF)
                {
                    // Element 0 becomes the fullscreen unit and element 1 the rewarded unit, in
                    // test mode only.
                    if(n["custom_ads_units"] != null)
                    {
                        GPJSON._Instance.fsUnit = (string)n["custom_ads_units"][0];
                        GPJSON._Instance.rvUnit = (string)n["custom_ads_units"][1];
                    }
                }
            }
        }
    }

    /// <summary>
    /// caseName, reference, All and the bookkeeping flags stay in this object; only feature flags
    /// are copied.
    /// </summary>
    void SetMainVariables()
    {
        ABTest_Save._Instance.LevelUp2TimesFaster = LevelUp2TimesFaster;
        ABTest_Save._Instance.PonctualLevelUp = PonctualLevelUp;
        ABTest_Save._Instance.Passive15min = Passive15min;
        ABTest_Save._Instance.OneUpgradeButton = OneUpgradeButton;
        ABTest_Save._Instance.NoReloadButton = NoReloadButton;
        ABTest_Save._Instance.InstantRVBonus = InstantRVBonus;

        ABTest_Save._Instance.IsGunOrder = IsGunOrder;
        ABTest_Save._Instance.GunsOrder = GunsOrder;

        ABTest_Save._Instance.prestige_enabled = prestige_enabled;
        ABTest_Save._Instance.colored_targets_for_prestige = colored_targets_for_prestige;
        ABTest_Save._Instance.prestige_limited_to_3 = prestige_limited_to_3;

        ABTest_Save._Instance.target_variety = target_variety;

        ABTest_Save._Instance.popupAfterRV = popupAfterRV;
        ABTest_Save._Instance.rvADIcon = rvADIcon;
    }

    public bool IsFileExists()
    {
        return File.Exists(Application.persistentDataPath + fileName);
    }

    /// <summary>
    /// Overwrites the whole file; also stores caseName, the prestige flags, target_variety,
    /// popupAfterRV and rvADIcon.
    /// </summary>
    public void Save()
    {
        ABTestData data = new ABTestData();
        data.caseName = caseName;
        data.reference = reference;
        data.All = All;
        data.LevelUp2TimesFaster = LevelUp2TimesFaster;
        data.PonctualLevelUp = PonctualLevelUp;
        data.Passive15min = Passive15min;
        data.OneUpgradeButton = OneUpgradeButton;
        data.NoReloadButton = NoReloadButton;
        data.InstantRVBonus = InstantRVBonus;
        data.GunsOrder = GunsOrder;
        data.IsGunOrder = IsGunOrder;

        data.prestige_enabled = prestige_enabled;
        data.colored_targets_for_prestige = colored_targets_for_prestige;
        data.prestige_limited_to_3 = prestige_limited_to_3;

        data.popupAfterRV = popupAfterRV;
        data.rvADIcon = rvADIcon;

        data.playedBefore = playedBefore;
        data.setABTest = setABTest;
        data.firstCheck = firstCheck;
        data.target_variety = target_variety;

        File.WriteAllText(Application.persistentDataPath + fileName, JsonUtility.ToJson(data));
    }

    public void Load()
    {
        // Resetting first means an unreadable file leaves the defaults, not older in-memory
        // values.
        SetDefaults();

        if (File.Exists(Application.persistentDataPath + fileName))
        {
            ABTestData data = null;
            try
            {
                data = JsonUtility.FromJson<ABTestData>(File.ReadAllText(Application.persistentDataPath + fileName));
            }
            catch (System.ArgumentException)
            {
            }
            // JsonUtility throws ArgumentException on malformed text, which leaves data null here,
            // so the method returns with only the defaults.
            if (data == null)
                return;

            // A key missing from the file comes back as false or 0 and replaces the default set
            // above.
            caseName = data.caseName;
            reference = data.reference;
            All = data.All;
            LevelUp2TimesFaster = data.LevelUp2TimesFaster;
            PonctualLevelUp = data.PonctualLevelUp;
            Passive15min = data.Passive15min;
            OneUpgradeButton = data.OneUpgradeButton;
            NoReloadButton = data.NoReloadButton;
            InstantRVBonus = data.InstantRVBonus;
            GunsOrder = data.GunsOrder;
            IsGunOrder = data.IsGunOrder;

            prestige_enabled = data.prestige_enabled;
            colored_targets_for_prestige = data.colored_targets_for_prestige;
            prestige_limited_to_3 = data.prestige_limited_to_3;

            playedBefore = data.playedBefore;
            setABTest = data.setABTest;

            firstCheck = data.firstCheck;

            target_variety = data.target_variety;

            popupAfterRV = data.popupAfterRV;
            rvADIcon = data.rvADIcon;
        }
    }

    /// <summary>
    /// Marks the player assigned and draws one case of "ab_tests" by weight, as ABTest_Save draws
    /// its groups: every entry but DefaultValues is [enabled, weight, popupAfterRV, rvADIcon]. With
    /// no enabled case the defaults stay.
    /// </summary>
    void SetAllvariables()
    {
        // Set before the draw, so an "ab_tests" with no enabled case still counts as assigned and
        // is not redrawn.
        setABTest = true;

        // One ticket per weight unit of each enabled case, e.g. weights 1 and 3 give a 1/4 and a
        // 3/4 chance.
        List<string> tickets = new List<string>();
        // DefaultValues is skipped because it holds only the Reference values, not an enabled flag
        // and weight.
        foreach (string _caseName in n["ab_tests"].Keys)
        {
            if (_caseName != "DefaultValues" && n["ab_tests"][_caseName][0].AsBool)
            {
                for (int i = 0; i < n["ab_tests"][_caseName][1].AsInt; i++)
                    tickets.Add(_caseName);
            }
        }

        if (tickets.Count > 0)
        {
            string drawn = tickets[Random.Range(0, tickets.Count)];
            // Reference takes its flags from DefaultValues; any other case reads them from its own
            // entry.
            if (drawn == "Reference")
            {
                SetCaseReference(drawn);
            }
            else
            {
                SetCases(drawn);
            }
        }
    }

    void SetCases(string _caseName)
    {
        // E.g. an entry [true, 2, true, false] sets popupAfterRV true and rvADIcon false.
        popupAfterRV = n["ab_tests"][_caseName][2].AsBool;
        rvADIcon = n["ab_tests"][_caseName][3].AsBool;

        caseName = _caseName;
    }

    void SetCaseReference(string _caseName)
    {
        // DefaultValues is laid out as [popupAfterRV, rvADIcon], with no enabled or weight slots.
        popupAfterRV = n["ab_tests"]["DefaultValues"][0].AsBool;
        rvADIcon = n["ab_tests"]["DefaultValues"][1].AsBool;

        caseName = _caseName;
    }

    /// <summary>
    /// Turns on the six gameplay flags and the prestige flags and turns off gun order,
    /// target_variety and the two ad UI flags; case and bookkeeping fields are left alone.
    /// </summary>
    void SetDefaults()
    {
        LevelUp2TimesFaster = true;
        PonctualLevelUp = true;
        Passive15min = true;
        OneUpgradeButton = true;
        NoReloadButton = true;
        InstantRVBonus = true;
        IsGunOrder = false;
        GunsOrder = 0;
        prestige_enabled = true;
        colored_targets_for_prestige = true;
        prestige_limited_to_3 = true;
        target_variety = false;

        popupAfterRV = false;
        rvADIcon = false;
    }
}

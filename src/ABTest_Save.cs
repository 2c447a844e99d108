/*
 * Holds the gameplay feature flags and, for a player with no earlier assignment, draws one feature
 * group from the remote "ab_tests" config by weight. ABTest_3_Save drives it: StartChecking
 * reloads /ABTest_2.dat, records once whether idleGun.dat already existed, then either only
 * refreshes ad and rating settings through CheckWebGPJSon or runs CheckWebJSon, which draws,
 * applies GPJSON settings and saves. ABTest_3_Save also writes flags straight into the public
 * fields and calls SetDefaults here. A player outside the user-chance gate, or one who played
 * before, has the six feature flags and gun order off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

[System.Serializable]
class ABTestData_2
{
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
    public bool playedBefore;
    public bool setABTest;
    public bool firstCheck;
}

public class ABTest_Save : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start by the first instance; ABTest_3_Save reaches this object only through it.
    /// </summary>
    public static ABTest_Save _Instance;

    public bool done = false;
    /// <summary>
    /// Root of the last parsed reply, read by SetAllvariables and SetAllTrue.
    /// </summary>
    SimpleJSON.JSONNode n;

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
    public bool target_variety = false;
    public bool popupAfterRV;
    public bool rvADIcon;

    public bool playedBefore;
    public bool setABTest;
    public bool firstCheck;

    string url = "http://ads.example/ad/ios/app/sri2.json";
    /// <summary>
    /// Kept under Application.persistentDataPath; its presence makes ABTest_3_Save hand control to
    /// StartChecking.
    /// </summary>
    string fileName = "/ABTest_2.dat";

    /// <summary>
    /// Group weights, overwritten from "ab_tests" only when that group is enabled; otherwise they
    /// keep their last value, initially 1, and add no tickets.
    /// </summary>
    [HideInInspector]
    public int levelUpFaster_cohort = 1;
    [HideInInspector]
    public int ponctualLevelup_cohort = 1;
    [HideInInspector]
    public int passive15min_cohort = 1;
    [HideInInspector]
    public int oneUpgradeButton_cohort = 1;
    [HideInInspector]
    public int noReload_cohort = 1;
    [HideInInspector]
    public int instantRV_cohort = 1;
    [HideInInspector]
    public int gunsOrder_cohort = 1;
    [HideInInspector]
    public int all_cohort = 1;
    [HideInInspector]
    public int ref_cohort = 1;

    void Start()
    {
        // Only the first instance is kept across scene loads; later copies are destroyed.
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
    /// Entry point called by ABTest_3_Save; needs _Instance and GPJSON._Instance assigned.
    /// </summary>
    public void StartChecking()
    {
        if (IsFileExists())
        {
            Load();
        }

        // Records whether idleGun.dat existed and saves at once, so this probe never repeats.
        if (!firstCheck)
        {
            if (IsGameMasterFileExists())
            {
                playedBefore = true;
            }
            firstCheck = true;

            Save();
        }

        // Earlier players never join a group: flags are cleared in memory and only ads and rating
        // settings are fetched.
        if (playedBefore)
        {
            SetDefaults();
            StartCoroutine("CheckWebGPJSon");
        }
        else
        {
            // An assigned player keeps the flags Load restored; only remote ad settings are
            // refreshed.
            if (setABTest && IsFileExists())
            {
                StartCoroutine("CheckWebGPJSon");
            }
            else
            {
                // No assignment yet: fetch, draw and save.
                StartCoroutine("CheckWebJSon");
            }
        }
    }

    bool IsGameMasterFileExists()
    {
        return File.Exists(Application.persistentDataPath + "/idleGun.dat");
    }

    public IEnumerator CheckWebJSon()
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            string json = www.text;
            n = SimpleJSON.JSON.Parse(json);
            done = n != null && n["ads"] != null;

            if (done)
            {
                // The draw runs before Save so the chosen group and setABTest reach disk together.
                SetAllvariables();
                GPJSON._Instance.SetAllvariables(n);
                Save();
            }
            else
            {
                // On failure the flags are cleared and saved with setABTest unchanged, so an
                // unassigned player is drawn again on the next launch.
                SetDefaults();
                Save();
            }
        }        
    }

    /// <summary>
    /// Fetches the same config but applies only GPJSON settings; flags and the save file are
    /// untouched.
    /// </summary>
    public IEnumerator CheckWebGPJSon()
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            string json = www.text;
            n = SimpleJSON.JSON.Parse(json);
            done = n != null && n["ads"] != null;

            if (done)
            {
                GPJSON._Instance.SetAllvariables(n);
            }
        }
    }

    /// <summary>
    /// Clears the six feature flags and gun order; prestige, target_variety, the ad UI flags,
    /// reference and All keep their values.
    /// </summary>
    public void SetDefaults()
    {
        LevelUp2TimesFaster = false;
        PonctualLevelUp = false;
        Passive15min = false;
        OneUpgradeButton = false;
        NoReloadButton = false;
        InstantRVBonus = false;
        IsGunOrder = false;
        GunsOrder = 0;
    }

    /// <summary>
    /// Used by the All group: positions 2 to 7 of its "All" entry give the six flags in the order
    /// below, and its "GunOrder" object gives [enabled, order].
    /// </summary>
    void SetAllTrue()
    {
        All = true;
        LevelUp2TimesFaster = n["ab_tests"]["All"][2].AsBool;
        PonctualLevelUp = n["ab_tests"]["All"][3].AsBool;
        Passive15min = n["ab_tests"]["All"][4].AsBool;
        OneUpgradeButton = n["ab_tests"]["All"][5].AsBool;
        NoReloadButton = n["ab_tests"]["All"][6].AsBool;
        InstantRVBonus = n["ab_tests"]["All"][7].AsBool;

        IsGunOrder = n["ab_tests"]["All"]["GunOrder"][0].AsBool;

        GunsOrder = n["ab_tests"]["All"]["GunOrder"][1].AsInt;
        // Clamps the order to 0..2: e.g. 5 becomes 2 and -1 becomes 0.
        if (GunsOrder >= 3)
        {
            GunsOrder = 2;
        }
        else if (GunsOrder < 0)
        {
            GunsOrder = 0;
        }
    }

    /// <summary>
    /// Weighted draw: each enabled group adds its weight in tickets, and one ticket is picked
    /// uniformly.
    /// </summary>
    void SetAllvariables()
    {
        // Integer overload: values 0 to 99, stored as float.
        float random_chance = Random.Range(0, 100);

        // The first child of "ab_tests" acts as a master switch and ABTest_User_Chance[0] as a
        // cut-off: with 30, draws 0 to 30 pass, 31 in 100. Excluded players are marked assigned
        // with defaults and log no event.
        if (!n["ab_tests"][0].AsBool || random_chance > n["ABTest_User_Chance"][0].AsFloat)
        {
            SetDefaults();
            setABTest = true;
            return;
        }

        // Invariant: sum equals tickets.Count while weights are non-negative; a negative weight
        // lowers sum without removing tickets, which skews the draw.
        int sum = 0;
        // Each enabled group with weight w adds w copies of its code; e.g. LevelUp2TimesFaster
        // weight 2 and Reference weight 1 give [0, 0, 8], so code 0 wins two times in three.
        List<int> tickets = new List<int>();

        if (n["ab_tests"]["LevelUp2TimesFaster"][0].AsBool)
        {
            levelUpFaster_cohort = n["ab_tests"]["LevelUp2TimesFaster"][1].AsInt;

            sum += levelUpFaster_cohort;
            // Zero or negative weights add no tickets.
            if (levelUpFaster_cohort > 0)
            {
                for (int i = 0; i < levelUpFaster_cohort; i++)
                    tickets.Add(0);
            }
        }

        if (n["ab_tests"]["PonctualLevelUp"][0].AsBool)
        {
            ponctualLevelup_cohort = n["ab_tests"]["PonctualLevelUp"][1].AsInt;

            sum += ponctualLevelup_cohort;
            if (ponctualLevelup_cohort > 0)
            {
                for (int i = 0; i < ponctualLevelup_cohort; i++)
                    tickets.Add(1);
            }
        }

        if (n["ab_tests"]["Passive15min"][0].AsBool)
        {
            passive15min_cohort = n["ab_tests"]["Passive15min"][1].AsInt;

            sum += passive15min_cohort;
            if (passive15min_cohort > 0)
            {
                for (int i = 0; i < passive15min_cohort; i++)
                    tickets.Add(2);
            }
        }

        if (n["ab_tests"]["OneUpgradeButton"][0].AsBool)
        {
            oneUpgradeButton_cohort = n["ab_tests"]["OneUpgradeButton"][1].AsInt;

            sum += oneUpgradeButton_cohort;
            if (oneUpgradeButton_cohort > 0)
            {
                for (int i = 0; i < oneUpgradeButton_cohort; i++)
                    tickets.Add(3);
            }
        }

        if (n["ab_tests"]["NoReloadButton"][0].AsBool)
        {
            noReload_cohort = n["ab_tests"]["NoReloadButton"][1].AsInt;

            sum += noReload_cohort;
            if (noReload_cohort > 0)
            {
                for (int i = 0; i < noReload_cohort; i++)
                    tickets.Add(4);
            }
        }

        if (n["ab_tests"]["InstantRVBonus"][0].AsBool)
        {
            instantRV_cohort = n["ab_tests"]["InstantRVBonus"][1].AsInt;

            sum += instantRV_cohort;
            if (instantRV_cohort > 0)
            {
                for (int i = 0; i < instantRV_cohort; i++)
                    tickets.Add(5);
            }
        }

        if (n["ab_tests"]["GunsOrder"][0].AsBool)
        {
            gunsOrder_cohort = n["ab_tests"]["GunsOrder"][1].AsInt;

            sum += gunsOrder_cohort;
            if (gunsOrder_cohort > 0)
            {
                for (int i = 0; i < gunsOrder_cohort; i++)
                    tickets.Add(6);
            }
        }

        if (n["ab_tests"]["All"][0].AsBool)
        {
           all_cohort = n["ab_tests"]["All"][1].AsInt;

            sum += all_cohort;
            if (all_cohort > 0)
            {
                for (int i = 0; i < all_cohort; i++)
                    tickets.Add(7);
            }
        }

        if (n["ab_tests"]["Reference"][0].AsBool)
        {
            ref_cohort = n["ab_tests"]["Reference"][1].AsInt;

            sum += ref_cohort;
            if (ref_cohort > 0)
            {
                for (int i = 0; i < ref_cohort; i++)
                    tickets.Add(8);
            }
        }


        // With sum 0 no group is drawn; flags stay as they are and only setABTest is set below.
        if (sum > 0)
        {
            // Exclusive upper bound: ticket runs 0 to sum - 1.
            int ticket = Random.Range(0, sum);

            // Each case turns on its flag and logs a join event through FBManager._Instance; the
            // other flags keep their current values.
            switch (tickets[ticket])
            {
                case 0:
                    LevelUp2TimesFaster = true;
                    FBManager._Instance.LogJoin_ABTestEvent("ABTest_LevelUp2TimesFaster");
                    break;
                case 1:
                    PonctualLevelUp = true;
                    FBManager._Instance.LogJoin_ABTestEvent("ABTest_PonctualLevelUp");
                    break;
                case 2:
                    Passive15min = true;
                    FBManager._Instance.LogJoin_ABTestEvent("ABTest_Passive15min");
                    break;
                case 3:
                    OneUpgradeButton = true;
                    FBManager._Instance.LogJoin_ABTestEvent("ABTest_OneUpgradeButton");
                    break;
                case 4:
                    NoReloadButton = true;
                    FBManager._Instance.LogJoin_ABTestEvent("ABTest_NoReloadButton");
                    break;
                case 5:
                    InstantRVBonus = true;
                    FBManager._Instance.LogJoin_ABTestEvent("ABTest_InstantRVBonus");
                    break;
                case 6:
                    IsGunOrder = true;
                    // The list is reused for a second weighted draw from 1st_Order[0] and
                    // 2nd_Order[0]; weights 1 and 3 give order 2 three times in four.
                    tickets.Clear();

                    int firstsum = n["ab_tests"]["GunsOrder"]["1st_Order"][0].AsInt;
                    for (int i = 0; i < firstsum; i++)
                    {
                        tickets.Add(0);
                    }

                    int secondsum = n["ab_tests"]["GunsOrder"]["2nd_Order"][0].AsInt;
                    for (int i = 0; i < secondsum; i++)
                    {
                        tickets.Add(1);
                    }

                    int gunOrder_sum = firstsum + secondsum;

                    int orderTicket = Random.Range(0, gunOrder_sum);

                    // If the index falls outside the list, e.g. both weights 0, the check gives
                    // -1: IsGunOrder stays true and GunsOrder is unchanged.
                    switch (orderTicket >= 0 && orderTicket < tickets.Count ? tickets[orderTicket] : -1)
                    {
                        case 0:
                            GunsOrder = 1;
                            FBManager._Instance.LogJoin_ABTestEvent("ABTest_GunsOrder_1");
                            break;
                        case 1:
                            GunsOrder = 2;
                            FBManager._Instance.LogJoin_ABTestEvent("ABTest_GunsOrder_2");
                            break;
                        default:
                            break;
                    }
                    break;
                case 7:
                    SetAllTrue();
                    FBManager._Instance.LogJoin_ABTestEvent("ABTest_All");
                    break;
                case 8:
                    // The reference group clears the feature flags and logs the neutral event.
                    reference = true;
                    SetDefaults();
                    FBManager._Instance.LogJoin_ABTestEvent("ABTest_neutral");
                    break;
                default:
                    break;
            }
        }

        // Reached for every draw result, including sum 0, so the player counts as assigned.
        setABTest = true;
    }

    public bool IsFileExists()
    {
        return File.Exists(Application.persistentDataPath + fileName);
    }

    /// <summary>
    /// Overwrites any earlier file; ABTestData fields not assigned here are written with their
    /// initial values.
    /// </summary>
    public void Save()
    {
        ABTestData data = new ABTestData();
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
        data.playedBefore = playedBefore;
        data.setABTest = setABTest;
        data.firstCheck = firstCheck;

        File.WriteAllText(Application.persistentDataPath + fileName, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// No reset comes first: a missing or malformed file leaves the in-memory fields unchanged.
    /// </summary>
    public void Load()
    {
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
            // Malformed JSON raises ArgumentException in JsonUtility, caught above, leaving data
            // null.
            if (data == null)
                return;

            // Only these fields are restored; prestige, target_variety and the ad UI flags are not
            // read back.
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
            playedBefore = data.playedBefore;
            setABTest = data.setABTest;
            firstCheck = data.firstCheck;
        }
    }
}

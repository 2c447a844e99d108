/*
 * Holds the game's persistent state in static fields and writes them to one binary file under the
 * persistent data path. Awake keeps a single instance alive across scene loads and destroys later
 * copies; the surviving instance creates the file on first launch, loads it, then fills defaults
 * into anything left empty, such as level 0, no line info, an empty money string or an empty
 * prestige map. Save and Load copy each field through PlayerData, a serializable snapshot, so a
 * field added here must be added in PlayerData, Save and Load to persist.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using OblaRia;
using UnityEngine;

public class GameMaster : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static GameMaster _Instance;

    /// <summary>
    /// Money and progress are kept as decimal strings; LineController parses money in base 10 into
    /// a BigInteger.
    /// </summary>
    public static string money = "0";
    public static string levelCounter = "0";
    public static string amountToNextLevel = "80";
    public static int level;
    public static int tutLevel = 0;
    public static bool vibration = true;
    public static bool GDPRAnswer = false;
    public static bool pushAsked = false;
    /// <summary>
    /// Maps a line number to its prestige level; LineController reads it by line number on every
    /// shot, so each line in use needs an entry.
    /// </summary>
    public static Dictionary<int, int> prestigeLevel = new Dictionary<int, int>();
    public static bool notifIsEnable = false;

    //Variables to save
    public static bool ABTestSet = false;
    public static string ABTestMode = "normal";
    public static float easyMultiplyer = 1;
    public static float normalMultiplyer = 1;
    public static float hardMultiplyer = 1;
    public static float defaultMultiplyer = 1;

    public static int amplitudeLogger = 0;
    /// <summary>
    /// Takes the time when the class is first used; Load replaces it with the saved value.
    /// </summary>
    public static DateTime currentTime = System.DateTime.Now;
    public static DateTime firstStartTime;

    //Power Ups
    public static DateTime doubleCoinTimer;
    public static DateTime powerUpModeTimer;
    public static bool isFurry = false;
    public static bool isDoubleFurry = false;
    public static bool isDoubleCoin = false;
    public static bool isDoubleCoin15min = false;
    public static bool isNoReload = false;
    public static bool isDoubleNoReload = false;
    public static bool isAllShot = false;
    public static bool isDoubleAllShot = false;
    public static bool isNucleared = false;
    public static bool isDoubleNucleared = false;

    public static bool noAds = false;

    /// <summary>
    /// Per-line upgrade levels keyed by line number; Awake seeds key 0 when the map is empty.
    /// </summary>
    public static Dictionary<int, LineClass> levelsInfo = new Dictionary<int, LineClass>();

    public static bool tenjinEvent = false;
    public static int rvCount = 0;
    public static int rateQuestionCount = 0;
    public static bool isRated = false;
    public static DateTime lastRateQuestion;

    /// <summary>
    /// Appended to Application.persistentDataPath, so the leading slash serves as the path
    /// separator.
    /// </summary>
    private string fileName = "/idleGun.dat";

    //Achievements
    public static List<string> achieved = new List<string>();
    public static List<string> retryToAchieve = new List<string>();

    private bool saving = false;
    /// <summary>
    /// True while the device reaches the internet over a local network or carrier data.
    /// </summary>
    public bool CheckConnection()
    {

        bool connectionType = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;

        bool state = Application.internetReachability != NetworkReachability.NotReachable;

        return state && connectionType;
    }

    private void Awake()
    {
        // The first instance survives scene loads; any later one is destroyed and returns before
        // touching saved data, so only the surviving instance loads.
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

        // First launch: with no file yet, the first-start time and the event flag are set and
        // saved at once, and the Load below reads them back.
        if (!IsFileExists())
        {
            tenjinEvent = true;
            firstStartTime = System.DateTime.Now;
            Save();
        }

        Load();

        // A level of 0 means none was stored, so play starts at level 1.
        if (level == 0)
        {
            level = 1;
        }

        if (levelsInfo.Count == 0)
        {
            levelsInfo.Add(0, new LineClass());
            levelsInfo[0].rateLevel = 1;
            levelsInfo[0].reloadLevel = 1;
            levelsInfo[0].earningLevel = 1;
        }

        if (money.Length == 0)
        {
            money = "0";
        }
        // While no rate question has been asked, the reference time is reset to now on every
        // launch.
        if (rateQuestionCount == 0)
        {
            lastRateQuestion = System.DateTime.Now;
        }

        // A null or empty prestige map gets level 1 for keys 0 up to levelsInfo.Count minus 1; for
        // example three line entries give keys 0, 1 and 2.
        if (prestigeLevel == null)
        {
            prestigeLevel = new Dictionary<int, int>();
            for (int i = 0; i < levelsInfo.Count; i++)
            {
                prestigeLevel[i] = 1;
            }
        }
        else if (prestigeLevel.Count == 0)
        {
            for (int i = 0; i < levelsInfo.Count; i++)
            {
                prestigeLevel[i] = 1;
            }
        }

    }


    /// <summary>
    /// Snapshots the statics into a new PlayerData and overwrites the file with it.
    /// </summary>
    public void Save()
    {
        if (saving)
            return;

        BinaryFormatter bf = new BinaryFormatter();
        // File.Create truncates any existing save, so an exception before Close leaves a partial
        // file; the using closes it all the same.
        using FileStream file = File.Create(Application.persistentDataPath + fileName);
        PlayerData data = new PlayerData();

        data.money = GameMaster.money;
        data.level = GameMaster.level;
        data.rvCount = GameMaster.rvCount;
        data.levelCounter = GameMaster.levelCounter;
        data.amountToNextLevel = GameMaster.amountToNextLevel;
        // Dictionaries are assigned by reference, so the formatter writes their contents as they
        // are at this moment.
        data.levelsInfo = GameMaster.levelsInfo;
        data.currentTime = GameMaster.currentTime;
        data.doubleCoinTimer = GameMaster.doubleCoinTimer;
        // The snapshot names this field furryModeTimer; Load maps it back to powerUpModeTimer.
        data.furryModeTimer = GameMaster.powerUpModeTimer;
        data.isFurry = GameMaster.isFurry;
        data.isDoubleFurry = GameMaster.isDoubleFurry;
        data.isDoubleCoin = GameMaster.isDoubleCoin;
        data.isDoubleCoin15min = GameMaster.isDoubleCoin15min;
        data.tutLevel = GameMaster.tutLevel;
        data.isNoReload = GameMaster.isNoReload;
        data.isDoubleNoReload = GameMaster.isDoubleNoReload;
        data.isAllShot = GameMaster.isAllShot;
        data.isDoubleAllShot = GameMaster.isDoubleAllShot;
        data.vibration = GameMaster.vibration;
        data.GDPRAnswer = GameMaster.GDPRAnswer;
        data.ABTestSet = GameMaster.ABTestSet;
        data.ABTestMode = GameMaster.ABTestMode;
        data.easyMultiplyer = GameMaster.easyMultiplyer;
        data.normalMultiplyer = GameMaster.normalMultiplyer;
        data.hardMultiplyer = GameMaster.hardMultiplyer;
        data.defaultMultiplyer = GameMaster.defaultMultiplyer;
        data.amplitudeLogger = GameMaster.amplitudeLogger;
        data.pushAsked = GameMaster.pushAsked;
        data.isNucleared = GameMaster.isNucleared;
        data.isDoubleNucleared = GameMaster.isDoubleNucleared;
        data.firstStartTime = GameMaster.firstStartTime;
        data.tenjinEvent = GameMaster.tenjinEvent;
        data.rateQuestionCount = GameMaster.rateQuestionCount;
        data.isRated = GameMaster.isRated;
        data.lastRateQuestion = GameMaster.lastRateQuestion;
        data.prestigeLevel = GameMaster.prestigeLevel;
        data.notifIsEnable = GameMaster.notifIsEnable;

        bf.Serialize(file, data);
        file.Close();

        saving = false;
    }

    public bool IsFileExists()
    {
        return File.Exists(Application.persistentDataPath + fileName);
    }

    /// <summary>
    /// Does nothing when the file is missing, leaving the static defaults in place.
    /// </summary>
    public void Load()
    {
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Open);
            // The cast requires the file to hold a PlayerData; a corrupt file or any other type
            // throws here.
            PlayerData data = (PlayerData)bf.Deserialize(file);
            file.Close();

            GameMaster.money = data.money;
            GameMaster.level = data.level;
            GameMaster.rvCount = data.rvCount;
            GameMaster.levelCounter = data.levelCounter;
            GameMaster.amountToNextLevel = data.amountToNextLevel;
            // The statics are replaced by the deserialized dictionaries, so references taken to
            // the old ones before Load no longer see changes.
            GameMaster.levelsInfo = data.levelsInfo;
            GameMaster.currentTime = data.currentTime;
            GameMaster.doubleCoinTimer = data.doubleCoinTimer;
            GameMaster.powerUpModeTimer = data.furryModeTimer;
            GameMaster.isFurry = data.isFurry;
            GameMaster.isDoubleFurry = data.isDoubleFurry;
            GameMaster.isDoubleCoin = data.isDoubleCoin;
            GameMaster.isDoubleCoin15min = data.isDoubleCoin15min;
            GameMaster.tutLevel = data.tutLevel;
            GameMaster.isDoubleAllShot = data.isDoubleAllShot;
            GameMaster.isAllShot = data.isAllShot;
            GameMaster.isDoubleNoReload = data.isDoubleNoReload;
            GameMaster.isNoReload = data.isNoReload;
            GameMaster.vibration = data.vibration;
            GameMaster.GDPRAnswer = data.GDPRAnswer;
            GameMaster.ABTestSet = data.ABTestSet;
            GameMaster.ABTestMode = data.ABTestMode;
            GameMaster.easyMultiplyer = data.easyMultiplyer;
            GameMaster.normalMultiplyer = data.normalMultiplyer;
            GameMaster.hardMultiplyer = data.hardMultiplyer;
            GameMaster.defaultMultiplyer = data.defaultMultiplyer;
            GameMaster.amplitudeLogger = data.amplitudeLogger;
            GameMaster.pushAsked = data.pushAsked;
            GameMaster.isNucleared = data.isNucleared;
            GameMaster.isDoubleNucleared = data.isDoubleNucleared;
            GameMaster.firstStartTime = data.firstStartTime;
            GameMaster.tenjinEvent = data.tenjinEvent;
            GameMaster.rateQuestionCount = data.rateQuestionCount;
            GameMaster.isRated = data.isRated;
            GameMaster.lastRateQuestion = data.lastRateQuestion;
            GameMaster.prestigeLevel = data.prestigeLevel;
            GameMaster.notifIsEnable = data.notifIsEnable;

        }
    }


}

/// <summary>
/// Serializable snapshot of GameMaster's statics; Save and Load copy fields one by one, so names
/// here need not match GameMaster's, and LineClass must also be serializable for levelsInfo to be
/// written.
/// </summary>
[System.Serializable]

class PlayerData
{
    public string money;
    public string levelCounter = "0";
    public string amountToNextLevel = "0";
    public int level;
    public int rvCount;
    public DateTime firstStartTime;
    public DateTime currentTime = System.DateTime.Now;
    public float easyMultiplyer = 1;
    public float normalMultiplyer = 1;
    public float hardMultiplyer = 1;
    public float defaultMultiplyer = 1;
    public DateTime doubleCoinTimer;
    public DateTime furryModeTimer;
    public bool isFurry = false;
    public bool isDoubleFurry = false;
    public bool isDoubleCoin = false;
    public bool isDoubleCoin15min = false;
    public bool isNoReload = false;
    public bool isDoubleNoReload = false;
    public bool isAllShot = false;
    public bool isDoubleAllShot = false;
    public bool isNucleared = false;
    public bool isDoubleNucleared = false;
    public int tutLevel;
    public bool vibration;
    public bool GDPRAnswer;
    public bool ABTestSet;
    public string ABTestMode;
    public int amplitudeLogger;
    public bool pushAsked;
    public bool tenjinEvent;
    public int rateQuestionCount;
    public bool isRated;
    public DateTime lastRateQuestion;
    public Dictionary<int, int> prestigeLevel = new Dictionary<int, int>();
    public bool notifIsEnable;

    public Dictionary<int, LineClass> levelsInfo = new Dictionary<int, LineClass>();
}

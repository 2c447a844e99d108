using UnityEngine;

/// <summary>
/// Scene-side entry to the Facebook events; hands them on to the SDK bundle's FBAManager, which
/// queues them until the SDK is ready.
/// </summary>
public class FBManager : MonoBehaviour
{
    public static FBManager _Instance;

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

    public void LogJoin_ABTestEvent(string testName)
    {
        SDKBundleManager.Instance.fbManager.TrackEvent(testName);
    }
}

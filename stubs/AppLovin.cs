// Stand-in for the AppLovin SDK: records the key and logs its initialisation.
using UnityEngine;

public static class AppLovin
{
    private static string sdkKey;
    public static void SetSdkKey(string key) { sdkKey = key; }
    public static void InitializeSdk() { Debug.Log("AppLovin: initialized with key " + sdkKey); }
}

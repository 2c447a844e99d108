// Stand-in for the Tenjin attribution SDK (Tenjin.getInstance, BaseTenjin): no network; what it is
// given is written to the log.
using System.Collections.Generic;
using UnityEngine;

public class BaseTenjin
{
    internal string apiKey;
    public void Connect() { Debug.Log("Tenjin: connect"); }
    public void OptIn() { Debug.Log("Tenjin: opt-in"); }
    public void SendEvent(string eventName) { Debug.Log("Tenjin event: " + eventName); }
    public void SendEvent(string eventName, string eventValue) { Debug.Log("Tenjin event: " + eventName + " = " + eventValue); }
}

public static class Tenjin
{
    private static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    public static BaseTenjin getInstance(string apiKey)
    {
        if (!instances.TryGetValue(apiKey, out BaseTenjin t)) instances[apiKey] = t = new BaseTenjin { apiKey = apiKey };
        return t;
    }
}

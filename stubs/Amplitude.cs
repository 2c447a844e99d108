// Stand-in for the Amplitude analytics SDK: no network; each event and its properties are written
// to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
    private static Amplitude instance;
    public static Amplitude Instance { get { return instance ?? (instance = new Amplitude()); } }

    public void logEvent(string evt, IDictionary<string, object> properties = null)
    {
        string details = properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        Debug.Log("Amplitude event: " + evt + details);
    }
}

// Stand-in for the Facebook SDK (Facebook.Unity.FB): no network. Init finishes on the next frame,
// so events sent before then are queued by the caller; app events are written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            Engine.Later(() => { IsInitialized = true; onInitComplete(); });
        }

        public static void ActivateApp() { Debug.Log("FB: app activated"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string details = parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
            Debug.Log("FB event: " + logEvent + details);
        }
    }
}

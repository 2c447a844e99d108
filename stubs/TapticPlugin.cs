// Stand-in for the TapticPlugin device calls (TapticManager): there is no vibration motor here, so
// each haptic is written to the log. Its enums live in src/TapticPlugin/Taptic.cs.
using UnityEngine;

namespace TapticPlugin
{
    public static class TapticManager
    {
        public static void Impact(System.Enum impact) { Debug.Log("Taptic: impact " + impact); }
        public static void Notification(System.Enum notification) { Debug.Log("Taptic: notification " + notification); }
    }
}

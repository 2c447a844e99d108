#if (UNITY_IPHONE || UNITY_EDITOR) && !NO_HAPTIC_IPHONE
#endif
using UnityEngine;

namespace TapticPlugin
{
    public enum ImpactFeedback
    {
        Light,
        Midium,
        Heavy,
    }

    public enum NotificationFeedback
    {
        Success,
        Warning,
        Error,
    }
}

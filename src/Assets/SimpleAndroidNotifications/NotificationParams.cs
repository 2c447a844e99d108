using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// Plain data holder with public, unchecked fields. Sound, Vibrate and Light start true. Every
    /// other field starts at its type's default: Id 0, Delay zero, null strings, and a
    /// SmallIconColor of all-zero components.
    /// </summary>
    public class NotificationParams
    {
        /// <summary>
        /// Notification id
        /// </summary>
        public int Id;
        /// <summary>
        /// Delay before notification show
        /// </summary>
        public TimeSpan Delay;
        /// <summary>
        /// Notification title
        /// </summary>
        public string Title;
        /// <summary>
        /// Notification text
        /// </summary>
        public string Message;


        //-------------ANDROID-------------------

        /// <summary>
        /// Notification text in the status bar for Android
        /// </summary>
        public string Ticker;
        /// <summary>
        /// Notification small icon
        /// </summary>
        public NotificationIcon SmallIcon;
        /// <summary>
        /// Notification small icon color
        /// </summary>
        public Color SmallIconColor;
        /// <summary>
        /// Notification large icon
        /// </summary>
        public string LargeIcon;
        /// <summary>
        /// Speaker sounds allowed or not (by default = true)
        /// </summary>
        public bool Sound = true;
        /// <summary>
        /// Notification should vibrate (by default = true)
        /// </summary>
        public bool Vibrate = true;
        /// <summary>
        /// To flash a light, if there is one (by default = true)
        /// </summary>
        public bool Light = true;
    }
}

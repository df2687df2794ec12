// Stand-in for DevToDev's push notifications: keeps the settings and handlers the game gives it; no push
// ever arrives, so the handlers are never called.
using System;
using System.Collections.Generic;

namespace DevToDev
{
    public static class PushManager
    {
        public static Action<IDictionary<string, string>> PushReceived;
        public static Action<PushMessage, ActionButton> PushOpened;
        public static Action<string> PushTokenFailed;
        public static Action<string> PushTokenReceived;
        public static DTDNotificationOptions PushNotificationsOptions;
        public static string FirebaseSenderId;
        public static bool PushNotificationsEnabled;
        public static string CustomSmallIcon;
        public static string CustomLargeIcon;
    }

    [Flags]
    public enum DTDNotificationOptions { Badge = 1, Sound = 2, Alert = 4, Provisional = 8 }

    public class PushMessage { }

    public class ActionButton { }
}

// Stand-in for the Android device's notification centre (Unity.Notifications.Android): keeps the registered
// channels and the scheduled notifications, which tests read. Nothing is ever shown, so no notification is
// ever "displayed".
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public static class AndroidNotificationCenter
    {
        /// <summary>Registered channels by id; registering an id again replaces its channel.</summary>
        public static readonly Dictionary<string, AndroidNotificationChannel> Channels = new Dictionary<string, AndroidNotificationChannel>();

        /// <summary>Scheduled notifications by the id SendNotification returned.</summary>
        public static readonly Dictionary<int, (AndroidNotification Notification, string ChannelId)> Scheduled =
            new Dictionary<int, (AndroidNotification, string)>();

        static int _lastId;

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel) => Channels[channel.Id] = channel;

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            Scheduled[++_lastId] = (notification, channelId);
            return _lastId;
        }

        public static void CancelNotification(int id) => Scheduled.Remove(id);

        public static void CancelAllDisplayedNotifications() { }

        public static void CancelAllScheduledNotifications() => Scheduled.Clear();

        public static void CancelAllNotifications() => Scheduled.Clear();
    }
}

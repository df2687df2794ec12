// Stand-in for Unity's Android notifications (Unity.Notifications.Android): a notification and its channel
// are plain data holders, kept by the device stand-in AndroidNotificationCenter.
using System;

namespace Unity.Notifications.Android
{
    public struct AndroidNotification
    {
        public string Title;
        public string Text;
        public string SmallIcon;
        public string LargeIcon;
        public DateTime FireTime;
    }

    public struct AndroidNotificationChannel
    {
        public string Id;
        public string Name;
        public string Description;
        public Importance Importance;

        public AndroidNotificationChannel(string id, string name, string description, Importance importance)
        {
            Id = id;
            Name = name;
            Description = description;
            Importance = importance;
        }
    }

    public enum Importance { High }
}

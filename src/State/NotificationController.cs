/*
 * Schedules Android local notifications when the app loses focus and cancels them all when it
 * regains focus. It keeps the ids of sent notifications in saved state so they can be cancelled
 * later. During Init it registers its channel and subscribes to State_AppFocus, which
 * GameState.OnAppFocus fires after notifying the controllers. The lives notification is timed from
 * the number of missing lives and the configured restore time, and all texts come from
 * LocaleController.
 */
using EvbeRo.Utils;
using System;
using System.Xml;
using Unity.Notifications.Android;
using EvbeRo.State.Notifications;
using EvbeRo.Configs;
using EvbeRo.Events;

namespace EvbeRo.State
{
    public class NotificationController : StateController<NotificationController>
    {
        AndroidNotificationChannel channel;
        Notifications.State _state = new Notifications.State();

        /// <summary>
        /// Every notification here is sent on this channel id, which Init registers.
        /// </summary>
        string channelId = "turbo_channel";

        string iconSmall = "icon_small";
        string iconLarge = "icon_large";

        public NotificationController(GameState owner) : base(owner) { }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        /// <summary>
        /// Clearing here removes anything still scheduled from earlier, both by stored id and
        /// through the cancel-all calls.
        /// </summary>
        public override void Init()
        {
            channel = new AndroidNotificationChannel(channelId, "Game Notification Channel", "Notifications", Importance.High);
            AndroidNotificationCenter.RegisterNotificationChannel(channel);
            ResetNotifications();

            EventManager.Subscribe<State_AppFocus>(this, SendNotifications);
        }

        private void SendNotifications(State_AppFocus e)
        {
            // Gaining focus, or push being disabled in analytics, cancels everything; scheduling
            // happens only on losing focus.
            if (e.Focus || !StateController<AnalyticsController>.Instance.PushEnabled)
            {
                ResetNotifications();
                return;
            }

            // Once all levels are finished, nothing new is scheduled and the state is not saved.
            if (StateController<ProgressController>.Instance.IsLevelsEnded())
                return;

            SendLivesNotification();

            // Saves so that the new notification ids persist.
            Owner.Save();
        }

        private void ResetNotifications()
        {
            // Cancels the stored ids one by one, then clears the list and cancels every displayed
            // and scheduled notification as well.
            _state.SendedNotifications.ForEach(i => AndroidNotificationCenter.CancelNotification(i));

            _state.SendedNotifications.Clear();
            AndroidNotificationCenter.CancelAllDisplayedNotifications();
            AndroidNotificationCenter.CancelAllScheduledNotifications();
            AndroidNotificationCenter.CancelAllNotifications();
        }

        private void SendLivesNotification()
        {
            // Counts a full restore interval per missing life. For example, 3 missing lives with
            // an 1800 s restore time give 5400 s, and full lives give 0.
            int seconds = (GeneralConfigs.MaxLives - StateController<LivesController>.Instance.Lives) * GeneralConfigs.LiveRestoreTime;
            // For example, one missing life with a 300 s restore time is skipped.
            if (seconds < 600) //10min
                return;

            var notification = new AndroidNotification();
            notification.Title = StateController<LocaleController>.Instance.Trans("Notification.Title");
            notification.Text = StateController<LocaleController>.Instance.Trans("Notification.Lives");
            notification.SmallIcon = iconSmall;
            notification.LargeIcon = iconLarge;
            notification.FireTime = DateTime.UtcNow.AddSeconds(seconds);
            _state.SendedNotifications.Add(AndroidNotificationCenter.SendNotification(notification, channelId));
        }

        private void Send10HoursNotification()
        {
            var info = StateController<ConfsController>.Instance.FindLocationInfo(StateController<ProgressController>.Instance.LevelId);

            var notification = new AndroidNotification();
            notification.Title = StateController<LocaleController>.Instance.Trans("Notification.Title");

            // NotifOrder alternates between 0 and 1, so the key switches between
            // Notification.TenHours0 and Notification.TenHours1 on each call. The argument is the
            // translated notifier name for the current level's location.
            notification.Text = StateController<LocaleController>.Instance.TransFormat("Notification.TenHours" + _state.NotifOrder, new object[1]
                {StateController<LocaleController>.Instance.Trans(string.Format("Notification.Notifier.{0}", info.Name))}
                );
            _state.NotifOrder = (_state.NotifOrder + 1) % 2;
            notification.SmallIcon = iconSmall;
            notification.LargeIcon = iconLarge;
            notification.FireTime = DateTime.UtcNow.AddHours(10);
            _state.SendedNotifications.Add(AndroidNotificationCenter.SendNotification(notification, channelId));
        }

        private void Send2DaysNotification()
        {
            var notification = new AndroidNotification();
            notification.Title = StateController<LocaleController>.Instance.Trans("Notification.Title");
            notification.Text = StateController<LocaleController>.Instance.Trans("Notification.TwoDays");
            notification.SmallIcon = iconSmall;
            notification.LargeIcon = iconLarge;
            notification.FireTime = DateTime.UtcNow.AddDays(2);
            _state.SendedNotifications.Add(AndroidNotificationCenter.SendNotification(notification, channelId));
        }


        public void SendDebugNotification(string text)
        {
            // Flipped first, so the logged ten-hour text shows the variant that the next ten-hour
            // call would use.
            _state.NotifOrder = (_state.NotifOrder + 1) % 2;
     
            var notification = new AndroidNotification();
            notification.Title = StateController<LocaleController>.Instance.Trans("Notification.Title");
            notification.Text = string.IsNullOrEmpty(text) ? StateController<LocaleController>.Instance.Trans("Notification.Debug") : text;

            var info = StateController<ConfsController>.Instance.FindLocationInfo(StateController<ProgressController>.Instance.LevelId);

            UnityEngine.Debug.LogFormat("{0} {1} ", _state.NotifOrder
                , StateController<LocaleController>.Instance.TransFormat("Notification.TenHours" + _state.NotifOrder, new object[1]
                  { StateController<LocaleController>.Instance.Trans(string.Format("Notification.Notifier.{0}", info.Name)) })
                );

            notification.SmallIcon = iconSmall;
            notification.LargeIcon = iconLarge;
            // Fires after three seconds; an empty text uses the Notification.Debug translation
            // instead.
            notification.FireTime = DateTime.UtcNow.AddSeconds(3);
            _state.SendedNotifications.Add(AndroidNotificationCenter.SendNotification(notification, channelId));
            Owner.Save();
        }

    }
}

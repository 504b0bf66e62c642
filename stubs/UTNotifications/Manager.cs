// Stand-in for UTNotifications: local notifications are kept in Scheduled for the host to read, not shown.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public int id;
    }

    public class LocalNotification
    {
        public int id;
        public DateTime triggerDateTime;
        public string title;
        public string text;
    }

    public class Manager
    {
        public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);

        public static Manager Instance { get; } = new Manager();

        private readonly List<LocalNotification> scheduled = new List<LocalNotification>();

        public event OnNotificationsReceivedHandler OnNotificationsReceived;

        public IReadOnlyList<LocalNotification> Scheduled => scheduled;

        /// <summary>
        /// Initialize and the two checks below are fixed to true here, while UTNotifications sets
        /// up and asks the platform.
        /// </summary>
        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false) => true;

        public bool NotificationsAllowed() => true;

        public bool NotificationsEnabled() => true;

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
        {
            CancelNotification(id);
            scheduled.Add(new LocalNotification { id = id, triggerDateTime = triggerDateTime, title = title, text = text });
        }

        public void CancelNotification(int id) => scheduled.RemoveAll(n => n.id == id);

        public void CancelAllNotifications() => scheduled.Clear();
    }
}

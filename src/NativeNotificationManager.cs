/*
 * Generic singleton base that wraps the UTNotifications manager for local notification scheduling.
 * Initialize must run before anything else works: it stores the manager, cancels notifications as
 * soon as they are received, initializes the plugin and clears pending ones. Subclasses decide
 * when to call Initialize and what CheckForNotifications schedules; that scheduling runs when the
 * app pauses, and everything pending is cancelled on resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class NativeNotificationManager<T> : Singleton<T> where T : MonoBehaviour
{
    /// <summary>
    /// Unix epoch in UTC; EpochToLocalDateTime adds seconds to it, so 86400 becomes 2 January 1970
    /// UTC before local conversion.
    /// </summary>
    private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        
    protected UTNotifications.Manager Manager;

    public bool IsInitialized { get; private set; }

    public void Initialize()
    {
        // Later calls re-run scheduling, but only while the platform allows notifications and they
        // are enabled.
        if (IsInitialized)
        {
            if (Manager.NotificationsAllowed() && Manager.NotificationsEnabled())
            {
                CheckForNotifications();
            }
            return;
        }
        IsInitialized = true;

        Debug.Log("Initializing notifications");
        Manager = UTNotifications.Manager.Instance;

        Manager.OnNotificationsReceived += (IList<UTNotifications.ReceivedNotification> receivedNotifications) =>
        {
            foreach (var notification in receivedNotifications)
            {
                Manager.CancelNotification(notification.id);
            }
        };

        Manager.Initialize(true, 0, false);

        // Reset notification list on startup
        Log("Canceling all notifications");
        Manager.CancelAllNotifications();
    }

    public abstract bool CheckIfNotificationsShouldBeEnabled();

    protected abstract void CheckForNotifications();

    /// <summary>
    /// Manager is null until Initialize runs, so pause events before that do nothing.
    /// </summary>
    protected void OnApplicationPause(bool isPaused)
    {
        // if we aren't initialized, don't check for notifications
        if (Manager == null || !Manager.NotificationsAllowed() || !Manager.NotificationsEnabled())
        {
            return;
        }

        if (isPaused)
        {
            CheckForNotifications();
        }
        else
        {
            Log("Canceling all notifications");
            Manager.CancelAllNotifications();
        }
    }

    protected static void Log(object message, UnityEngine.Object context = null)
    {
        Debug.Log(string.Format("NativeNotifications: {0}", message), context);
    }

    /// <summary>
    /// Converts unix epoch seconds to local date time.
    /// </summary>
    /// <param name="epochSeconds">Unix epoch time in seconds.</param>
    protected static DateTime EpochToLocalDateTime(long epochSeconds)
    {
        // Adds seconds to the UTC epoch, then converts the result to local time.
        return EPOCH.AddSeconds(epochSeconds).ToLocalTime();
    }
}

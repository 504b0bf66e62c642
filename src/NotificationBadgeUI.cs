/*
 * Shows a badge with the number of pending notifications for a set of flag topics, and falls back
 * to a second set of topics when the main set has none. On enable it subscribes to the
 * collection's notify stream and recounts at once. Each notification whose topic lies inside
 * either mask triggers a full recount over every enum value. The subscription handle is disposed
 * on disable and before each new subscription, so only one is live.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;

public class NotificationBadgeUI : MonoBehaviour
{
    [NotNull] [SerializeField] private Transform root = null;

    [NotNull] [SerializeField] private Transform main_notification_icon = null;
    [NotNull] [SerializeField] private Transform sub_notification_icon = null;
    [NotNull] [SerializeField] private TextMeshProUGUI amount = null;

    [NotNull] [SerializeField] private NotificationBadgeTopic topics;
    [NotNull] [SerializeField] private NotificationBadgeTopic subTopics;

    [NotNull] [SerializeField] private NotificationCollection notificationCollection = null;

    private IDisposable disposable;

    private void OnEnable()
    {
        disposable?.Dispose();

        disposable = notificationCollection.OnNotify
            .AsObservable()
            .Subscribe(evt =>
            {
                OnNotify(evt);
            });

        UpdateNotification();
    }

    private void OnDisable()
    {
        disposable?.Dispose();
    }

    private void OnNotify(NotificationBadgeTopic topic)
    {
        // Ignores a topic unless all of its bits lie within the main mask or the sub mask, so a
        // combined topic only partly covered by a mask is skipped.
        if ((topics & topic) != topic && (subTopics & topic) != topic)
        {
            return;
        }

        UpdateNotification();
    }

    private void UpdateNotification()
    {
        var count = 0;
        var subCount = 0;

        // Sums the count of every enum value whose bits all lie within each mask, so one value can
        // add to both totals. A zero value, if the enum has one, matches any mask.
        foreach (NotificationBadgeTopic eTopic in Enum.GetValues(typeof(NotificationBadgeTopic)))
        {
            if ((eTopic & topics) == eTopic)
            {
                count += notificationCollection.GetTopicCount(eTopic);
            }

            if ((eTopic & subTopics) == eTopic)
            {
                subCount += notificationCollection.GetTopicCount(eTopic);
            }
        }

        // The main count takes priority: the sub icon and sub count show only when the main count
        // is zero. When both are zero the whole badge is hidden.
        if (count > 0)
        {
            root.gameObject.SetActive(true);
            main_notification_icon.gameObject.SetActive(true);
            sub_notification_icon.gameObject.SetActive(false);
            amount.text = count.ToString();

            return;
        }

        if (count == 0 && subCount > 0)
        {
            root.gameObject.SetActive(true);
            main_notification_icon.gameObject.SetActive(false);
            sub_notification_icon.gameObject.SetActive(true);
            amount.text = subCount.ToString();

            return;
        }

        root.gameObject.SetActive(false);
    }
}

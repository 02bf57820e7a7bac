// Stand-in for the local-notifications plugin: nothing is shown; the scheduled notifications are kept
// in a list (Scheduled) and printed, and CancelAllNotifications empties the list.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotificationManager
{
    private static readonly List<NotificationParams> _scheduled = new List<NotificationParams>();
    private static int _lastId;

    public static IReadOnlyList<NotificationParams> Scheduled => _scheduled;

    public static void Init()
    {
    }

    public static int Send(TimeSpan delay, string title, string message, Color smallIconColor,
                           bool escapePauses = false, List<int> categories = null)
    {
        return SendCustom(new NotificationParams
        {
            Id = ++_lastId,
            Delay = delay,
            Title = title,
            Message = message
        });
    }

    public static int SendCustom(NotificationParams notification)
    {
        _scheduled.Add(notification);
        Debug.Log($"[Notification #{notification.Id}] in {notification.Delay}: {notification.Title} - {notification.Message}");
        return notification.Id;
    }

    public static void CancelAllNotifications()
    {
        if (_scheduled.Count > 0)
            Debug.Log($"[Notification] {_scheduled.Count} cancelled");
        _scheduled.Clear();
    }
}

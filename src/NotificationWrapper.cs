/*
 * Keeps Android local notifications for the time the app is out of focus. AddNotification only
 * stores requests in PlayerGlobalSettings.Instance.notifications. Losing focus cancels all
 * notifications, schedules each stored entry still ahead and deletes past ones. Gaining focus or
 * Awake cancels them all again. Every send registers the channel first.
 */
using System;
using System.Collections.Generic;
using Unity.Notifications.Android;
using UnityEngine;

public class NotificationWrapper : MonoBehaviour
{
    private void Awake()
    {
        // Clears anything still scheduled; stored entries come back when focus is next lost.
        this.CancelAllLocalNotifications();
    }

    internal void TestNotification()
    {
        // Sends directly ten seconds ahead without touching the stored list.
        ScheduleNotification(System.DateTime.Now.AddSeconds(10), "test");
    }

    private void AndroidNotification(DateTime time, string message)
    {
        // Don't forget to call this method before scheduling a notification!
        RegisterChannel();

        AndroidNotification notification = new AndroidNotification
        {
            Title = "RagDoll Rage",
            Text = message,
            FireTime = time,
            SmallIcon = ("small"),
            LargeIcon = ("large"),
        };
        // The channel id has to match the one RegisterChannel registers.
        AndroidNotificationCenter.SendNotification(notification, "channel_id");
    }

    private void RegisterChannel()
    {
        AndroidNotificationChannel channel = new AndroidNotificationChannel
        {
            Id = "channel_id",
            Name = "RagDoll Rage",
            Importance = Importance.High,
            Description = "Notifications"
        };
        AndroidNotificationCenter.RegisterNotificationChannel(channel);
    }

    /// <summary>
    /// Stored entries with the same message and a time at or before the new one are removed, so a
    /// repeated message keeps one entry. Example: X stored for 10:05, AddNotification(30, X) at
    /// 10:00 stores 10:30 and drops 10:05. An X stored for 11:00 would stay.
    /// </summary>
    internal void AddNotification(int minutes, string message)
    {
        NotificationSettings settings = new NotificationSettings();
        settings.time = DateTime.Now.AddMinutes(minutes);
        settings.message = message;

        // Matches are collected first and removed after the loop, because removing inside the
        // index loop would skip the next entry.
        List<NotificationSettings> notifications = new List<NotificationSettings>();

        for (int i = 0; i < PlayerGlobalSettings.Instance.notifications.Count; i++)
            if (PlayerGlobalSettings.Instance.notifications[i].message.Equals(message) && PlayerGlobalSettings.Instance.notifications[i].time <= settings.time)
                notifications.Add(PlayerGlobalSettings.Instance.notifications[i]);

        for (int i = 0; i < notifications.Count; i++)
            PlayerGlobalSettings.Instance.notifications.Remove(notifications[i]);

        PlayerGlobalSettings.Instance.notifications.Add(settings);
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
    }

    private void CancelAllLocalNotifications()
    {
        AndroidNotificationCenter.CancelAllNotifications();
    }

    private void ScheduleNotification(DateTime time, string message)
    {
        AndroidNotification(time, message);
    }

    private void ReEnableNotifications()
    {
        CancelAllLocalNotifications();

        List<NotificationSettings> notifications = new List<NotificationSettings>();

        for (int i = 0; i < PlayerGlobalSettings.Instance.notifications.Count; i++)
        {
            // Past-due entries are dropped rather than shown; the rest are scheduled.
            if (PlayerGlobalSettings.Instance.notifications[i].time <= DateTime.Now)
                notifications.Add(PlayerGlobalSettings.Instance.notifications[i]);
            else
                ScheduleNotification(PlayerGlobalSettings.Instance.notifications[i].time, PlayerGlobalSettings.Instance.notifications[i].message);
        }

        for (int i = 0; i < notifications.Count; i++)
            PlayerGlobalSettings.Instance.notifications.Remove(notifications[i]);

        PlayerGlobalSettings.Instance.SaveToDefaultPath();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
            CancelAllLocalNotifications();
        else
            ReEnableNotifications();
    }
}

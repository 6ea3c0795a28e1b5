// Stand-in for Unity Mobile Notifications on Android (Unity.Notifications.Android): no device. Registered channels
// and scheduled notifications are kept in AndroidNotificationCenter's public lists (for tests to read) and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public enum Importance { None = 0, Low = 2, Default = 3, High = 4 }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }
        public AndroidNotificationChannel(string id, string name, string description, Importance importance)
        {
            Id = id; Name = name; Description = description; Importance = importance;
        }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
        public string SmallIcon { get; set; }
        public string LargeIcon { get; set; }
        public AndroidNotification(string title, string text, DateTime fireTime) : this()
        {
            Title = title; Text = text; FireTime = fireTime;
        }
    }

    public static class AndroidNotificationCenter
    {
        public static readonly List<AndroidNotificationChannel> Channels = new List<AndroidNotificationChannel>();
        public static readonly List<(int id, string channel, AndroidNotification notification)> Scheduled = new List<(int, string, AndroidNotification)>();
        static int nextId;

        static AndroidNotificationCenter() { Engine.Resetting += () => { Channels.Clear(); Scheduled.Clear(); nextId = 0; }; }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            Channels.RemoveAll(c => c.Id == channel.Id);
            Channels.Add(channel);
            Debug.Log("Notifications: channel " + channel.Id + " registered");
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            int id = ++nextId;
            // Nothing is shown at FireTime in this stub, unlike on a device; the entry only waits
            // in Scheduled until CancelAllNotifications or an engine reset clears it.
            Scheduled.Add((id, channelId, notification));
            Debug.Log("Notifications: #" + id + " \"" + notification.Text + "\" on " + channelId + " at " + notification.FireTime);
            return id;
        }

        public static void CancelAllNotifications() => Scheduled.Clear();
    }
}

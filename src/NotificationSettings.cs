using System;
using UnityEngine;

// One queued reminder: the message and when it fires. The time is kept as ticks, since JsonUtility
// does not save DateTime fields.
[Serializable]
public class NotificationSettings
{
    public string message;
    [SerializeField] long ticks;

    public DateTime time { get { return new DateTime(ticks); } set { ticks = value.Ticks; } }
}

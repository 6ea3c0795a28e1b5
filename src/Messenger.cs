/*
 * One dictionary of named delegates, shared by Messenger and every Messenger<T>. AddListener
 * combines a handler into the name's delegate, RemoveListener takes it out and deletes the name
 * once no handler is left, and Broadcast invokes whatever the name holds.
 */
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);

/// <summary>
/// Global messages by name: listeners are added and removed by name, Broadcast calls each listener of that name.
/// </summary>
public static class Messenger
{
    /// <summary>
    /// Shared by every Messenger&lt;T&gt;, so one name keeps one signature; adding a handler of
    /// another signature under it throws InvalidCastException.
    /// </summary>
    internal static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler)
    {
        eventTable.TryGetValue(eventType, out var d);
        // TryGetValue leaves d null for a new name, and null plus the handler is just the handler;
        // adding the same handler twice makes it run twice.
        eventTable[eventType] = (Callback)d + handler;
    }

    public static void RemoveListener(string eventType, Callback handler)
    {
        if (!eventTable.TryGetValue(eventType, out var d)) return;
        d = (Callback)d - handler;
        if (d == null) eventTable.Remove(eventType); else eventTable[eventType] = d;
    }

    public static void Broadcast(string eventType)
    {
        // as yields null for a delegate of another signature, so that broadcast does nothing.
        if (eventTable.TryGetValue(eventType, out var d)) (d as Callback)?.Invoke();
    }
}

public static class Messenger<T>
{
    /// <summary>
    /// Every T reads the same table, so a name is unique across all argument types.
    /// </summary>
    static Dictionary<string, Delegate> eventTable => Messenger.eventTable;

    public static void AddListener(string eventType, Callback<T> handler)
    {
        eventTable.TryGetValue(eventType, out var d);
        eventTable[eventType] = (Callback<T>)d + handler;
    }

    public static void RemoveListener(string eventType, Callback<T> handler)
    {
        if (!eventTable.TryGetValue(eventType, out var d)) return;
        d = (Callback<T>)d - handler;
        if (d == null) eventTable.Remove(eventType); else eventTable[eventType] = d;
    }

    public static void Broadcast(string eventType, T arg1)
    {
        if (eventTable.TryGetValue(eventType, out var d)) (d as Callback<T>)?.Invoke(arg1);
    }
}

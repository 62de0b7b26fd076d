/*
 * Keeps one multicast delegate per event name in a static table shared by the whole game.
 * AddListener folds each handler into that name's delegate, and Broadcast calls it only when its
 * stored type matches the argument types given. Cleanup empties the table.
 */
using System;
using System.Collections.Generic;

public static class Messenger
{
    static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    static void Add(string eventType, Delegate handler)
    {
        Delegate d;
        // A missing key leaves d null, and Delegate.Combine(null, handler) gives the handler
        // alone, so the first listener needs no special case.
        eventTable.TryGetValue(eventType, out d);
        // Combining a handler of another delegate type than the one already stored throws, so each
        // event name keeps one signature.
        eventTable[eventType] = Delegate.Combine(d, handler);
    }

    public static void AddListener(string eventType, Callback handler)
    {
        Add(eventType, handler);
    }

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        Add(eventType, handler);
    }

    public static void AddListener<T, U>(string eventType, Callback<T, U> handler)
    {
        Add(eventType, handler);
    }

    public static void Broadcast(string eventType)
    {
        Delegate d;
        // A delegate of another signature under this name makes the broadcast do nothing rather
        // than throw.
        if (eventTable.TryGetValue(eventType, out d) && d is Callback)
        {
            ((Callback)d)();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d) && d is Callback<T>)
        {
            ((Callback<T>)d)(arg1);
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d) && d is Callback<T, U>)
        {
            ((Callback<T, U>)d)(arg1, arg2);
        }
    }

    public static void Cleanup()
    {
        eventTable.Clear();
    }
}

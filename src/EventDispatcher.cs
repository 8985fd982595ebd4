using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game scene's events (pause and resume) for the games that listen to them. One lives in the
/// scene; Instance is null without it.
/// </summary>
public class EventDispatcher : MonoBehaviour
{
    public static EventDispatcher Instance { get; private set; }

    readonly Dictionary<EventID, Action<object>> listeners = new Dictionary<EventID, Action<object>>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void RegisterListener(EventID eventID, Action<object> callback)
    {
        listeners.TryGetValue(eventID, out var current);
        listeners[eventID] = current + callback;
    }

    public void PostEvent(EventID eventID, object param = null)
    {
        Debug.Log("event " + eventID);
        if (listeners.TryGetValue(eventID, out var callback)) callback?.Invoke(param);
    }
}

public enum EventID
{
    None,
    OnPause,
    OnUnPause
}

public static class EventDispatcherExtension
{
    public static void PostEvent(this MonoBehaviour sender, EventID eventID, object param = null)
    {
        if (EventDispatcher.Instance) EventDispatcher.Instance.PostEvent(eventID, param);
    }
}

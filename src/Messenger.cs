using System.Collections.Generic;

/// <summary>
/// String-keyed event bus of parameterless handlers.
/// </summary>
public static class Messenger
{
    private static Dictionary<string, List<System.Action>> m_listeners = new Dictionary<string, List<System.Action>>();

    public static void AddListener(string eventName, System.Action handler)
    {
        List<System.Action> list;
        if (!m_listeners.TryGetValue(eventName, out list))
        {
            list = new List<System.Action>();
            m_listeners[eventName] = list;
        }
        list.Add(handler);
    }

    public static void RemoveListener(string eventName, System.Action handler)
    {
        List<System.Action> list;
        if (m_listeners.TryGetValue(eventName, out list))
            list.Remove(handler);
    }

    /// <summary>
    /// Runs over a copy, so a handler may add or remove listeners. A handler whose object was
    /// destroyed without removing it (a scene change) is dropped instead of called.
    /// </summary>
    public static void DispatchEvent(string eventName)
    {
        List<System.Action> list;
        if (!m_listeners.TryGetValue(eventName, out list))
            return;
        foreach (System.Action handler in list.ToArray())
        {
            UnityEngine.Object owner = handler.Target as UnityEngine.Object;
            if (handler.Target is UnityEngine.Object && owner == null)
                list.Remove(handler);
            else
                handler();
        }
    }
}

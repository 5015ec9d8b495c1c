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
    /// Runs over a copy, so a handler may add or remove listeners.
    /// </summary>
    public static void DispatchEvent(string eventName)
    {
        List<System.Action> list;
        if (!m_listeners.TryGetValue(eventName, out list))
            return;
        foreach (System.Action handler in list.ToArray())
            handler();
    }
}

using UnityEngine.EventSystems;

public static class InputUtil
{
    /// <summary>
    /// True while a UGUIDrag drag is in progress (set by UGUIDrag).
    /// </summary>
    public static bool isOnUI;

    public static bool CheckMouseOnUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}

using UnityEngine;

/// <summary>
/// One full-screen input blocker under the Canvas; a scene change takes it down with the Canvas.
/// </summary>
public class BlockLayer : MonoBehaviour
{
    private static BlockLayer m_current;

    /// <summary>
    /// While a layer is up, Show keeps it and cancels a pending delayed Remove.
    /// </summary>
    public static void Show(string prefab)
    {
        if (m_current != null)
        {
            m_current.CancelInvoke();
            m_current.transform.SetAsLastSibling();
            return;
        }
        Transform layer = BasePopUp.CreateOnCanvas(prefab);
        layer.SetAsLastSibling();
        m_current = layer.GetComponent<BlockLayer>();
    }

    public static void Remove(float delay = 0f)
    {
        if (m_current == null)
            return;
        if (delay > 0f)
            m_current.Invoke("Take", delay);
        else
            m_current.Take();
    }

    void Take()
    {
        if (m_current == this) m_current = null;
        Destroy(gameObject);
    }
}

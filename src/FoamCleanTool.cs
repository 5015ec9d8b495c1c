using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Wipes the foam while dragged over its colliders (the face): each new cell of cellSize world
/// units thins it, and coverCells cells clear it and raise onComplete once.
/// </summary>
public class FoamCleanTool : BaseTool
{
    public SpriteRenderer foam;
    public float cellSize = 0.4f;
    public int coverCells = 6;
    public UnityEvent<FoamCleanTool> onComplete = new UnityEvent<FoamCleanTool>();

    HashSet<long> m_cells = new HashSet<long>();
    bool m_complete;

    void Update()
    {
        if (m_complete || !Rub(m_cells, cellSize))
            return;
        float left = 1f - Mathf.Clamp01((float)m_cells.Count / coverCells);
        if (foam)
        {
            Color c = foam.color;
            c.a = Mathf.Min(c.a, left);
            foam.color = c;
        }
        if (left <= 0)
        {
            m_complete = true;
            if (foam)
                foam.gameObject.SetActive(false);
            onComplete.Invoke(this);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Spreads foam while dragged over its colliders (the face): each new cell of cellSize world units
/// thickens the foam, and coverCells cells raise onComplete once.
/// </summary>
public class FoamTool : BaseTool
{
    public SpriteRenderer foam;
    public float cellSize = 0.4f;
    public int coverCells = 6;
    public UnityEvent<FoamTool> onComplete = new UnityEvent<FoamTool>();

    HashSet<long> m_cells = new HashSet<long>();
    bool m_complete;

    void Update()
    {
        if (!Rub(m_cells, cellSize))
            return;
        if (foam)
        {
            foam.gameObject.SetActive(true);
            Color c = foam.color;
            c.a = Mathf.Clamp01((float)m_cells.Count / coverCells);
            foam.color = c;
        }
        if (!m_complete && m_cells.Count >= coverCells)
        {
            m_complete = true;
            onComplete.Invoke(this);
        }
    }

    /// <summary>
    /// Forgets the covered cells, so the face can be foamed and completed again.
    /// </summary>
    public void ResetStatus()
    {
        m_cells.Clear();
        m_complete = false;
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level 1 UI: the dress-up level's bar, buttons and hand tip, plus turning the tools' drags off
/// and on while the magnifier is up.
/// </summary>
public class SpaPageUIController : DressupUIController
{
    /// <summary>
    /// Drags that ToolCanTouch(false) turned off, so that true turns back on only these.
    /// </summary>
    private List<UGUIDrag> m_frozenDrags = new List<UGUIDrag>();

    public void ToolCanTouch(bool canTouch)
    {
        if (canTouch)
        {
            foreach (UGUIDrag drag in m_frozenDrags)
                if (drag) drag.enabled = true;
            m_frozenDrags.Clear();
            return;
        }
        foreach (UGUIDrag drag in firstBar.GetComponentsInChildren<UGUIDrag>(true))
        {
            if (!drag.enabled)
                continue;
            drag.enabled = false;
            m_frozenDrags.Add(drag);
        }
    }
}

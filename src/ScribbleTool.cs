using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A brush: while dragged it paints into painterCanvas at the drag target, and raises onComplete
/// once when completeRatio of the canvas is painted.
/// </summary>
public class ScribbleTool : BaseTool
{
    public RenderTexturePainter painterCanvas;
    // Shown while the brush is dragged.
    public GameObject draggingTip;
    public float completeRatio = 0.4f;
    public UnityEvent<ScribbleTool> onComplete = new UnityEvent<ScribbleTool>();

    bool m_complete;

    void Update()
    {
        if (!drager || !drager.isDragging || !painterCanvas || !painterCanvas.isInited)
            return;
        painterCanvas.Drawing(Camera.main.WorldToScreenPoint(drager.dragTarget.position));
        if (!m_complete && painterCanvas.PaintedRatio() >= completeRatio)
        {
            m_complete = true;
            onComplete.Invoke(this);
        }
    }

    protected override void OnToolBegin()
    {
        if (draggingTip)
            draggingTip.SetActive(true);
    }

    protected override void OnToolEnd()
    {
        if (draggingTip)
            draggingTip.SetActive(false);
        if (painterCanvas)
            painterCanvas.EndDraw();
    }
}

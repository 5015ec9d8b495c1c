/*
 * Tracks a left-button press that starts on this object's own 2D collider, then, while the button
 * is held, finds the colliders in the layer mask under the pointer and sends a hover or hover-out
 * message to this GameObject. Update detects the press and routes held and released frames to
 * OnPointerMoveHandler and OnPointerUpHandler, with m_isDown as the state linking them. The
 * default hover receiver, OnHoverSprite, records a matching collider from the colliders list and
 * raises the UnityEvent. Start fills in the camera default that the handlers use.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;


public class MySpriteTouch : MonoBehaviour
{
    public LayerMask layerMask;
    [SerializeField]
    protected UnityEvent m_onHoverCollisions = new UnityEvent();
    public Collider2D[] colliders;

    bool m_isDown;
    float m_touchTimeDelta;
    Collider2D m_currentCollider;
    /// <summary>
    /// 识别成功的碰撞器
    /// </summary>
    public Collider2D currentCollider { get { return m_currentCollider; } }

    public UnityEvent onHoverCollisionsEvt { get { return m_onHoverCollisions; } }

    [Tooltip("如果为null，则使用mainCamera.")]
    public Camera rayCastCamera;
    public Transform dragTarget;
    [Tooltip("射线检测的深度(-raycastDepth,raycastDepth)")]
    public float raycastDepth = 100;
    public bool checkOnUGUI = true;
    public string onHoverMethodName = "OnHoverSprite";
    public string onHoverOutMethodName = "OnHoverOut";

    /// <summary>
    /// 鼠标在目标上
    /// </summary>
    public void OnPointerMoveHandler()
    {
        // Only colliders whose z lies between -raycastDepth and raycastDepth are tested.
        Collider2D[] collider2Ds = Physics2D.OverlapPointAll(rayCastCamera.ScreenToWorldPoint(Input.mousePosition), layerMask, -raycastDepth, raycastDepth);
        if (collider2Ds != null && collider2Ds.Length > 0)
        {
            // With DontRequireReceiver, nothing is raised if no component here has a method of
            // that name; the overlap array is passed as the argument.
            gameObject.SendMessage(onHoverMethodName, collider2Ds,SendMessageOptions.DontRequireReceiver);
        }else{
            gameObject.SendMessage(onHoverOutMethodName,SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnPointerUpHandler()
    {
        m_isDown = false;
    }

    void Start()
    {
        if (!rayCastCamera)
        {
            rayCastCamera = Camera.main;
        }
        if (!dragTarget)
            dragTarget = transform;
    }

    void Update()
    {
        if (!isActiveAndEnabled)
            return;

        // All pointer handling is skipped while two or more touches are active.
        if (Input.touchCount < 2)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (!m_isDown)
                {
                    if (InputUtil.isOnUI)
                    {
                        return;
                    }
                    if (checkOnUGUI && InputUtil.CheckMouseOnUI())
                        return;

                    RaycastHit2D[] hits = Physics2D.RaycastAll(rayCastCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0, layerMask);
                    if (hits != null && hits.Length > 0)
                    {
                        foreach (RaycastHit2D h in hits)
                        {
                            // The press registers only when this GameObject itself is among the
                            // hits; hits on other objects in the mask are ignored.
                            if (h.collider.gameObject == gameObject)
                            {
                                m_isDown = true;
                                break;
                            }
                        }
                    }
                }
            }
            else if (m_isDown)
            {
                // After a valid press, every frame with the button held repeats the overlap test,
                // so hover messages are sent each frame, not only on change.
                if (Input.GetMouseButton(0))
                {
                    OnPointerMoveHandler();
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    OnPointerUpHandler();
                }
            }
        }
    }

    protected virtual void OnHoverSprite(Collider2D[] hoverObjs)
    {
        // With a null or empty colliders list, nothing is recorded and the event never fires.
        if (colliders != null && colliders.Length > 0)
        {
            bool hit = false;
            foreach (var hoverObj in hoverObjs)
            {
                foreach (var item in colliders)
                {
                    if (hoverObj == item)
                    {
                        // Only the first match, in hoverObjs order, is stored; when nothing
                        // matches, m_currentCollider keeps its earlier value.
                        if (!hit)
                            m_currentCollider = hoverObj;
                        hit = true;
                    }
                }
            }
            if (hit)
            {
                m_onHoverCollisions.Invoke();
            }
        }
    }
}

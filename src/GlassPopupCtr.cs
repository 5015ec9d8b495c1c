/*
 * Shows and hides a popup that scales in and out with DOTween. While it is open, a two-finger
 * pinch on a selected sprite triggers a pop effect on the spa view. Touch callbacks from
 * SpriteLayerInputManager select a sprite only if it is a direct child of spriteContainer. Update
 * then watches the distance between two touches and, once it has shrunk enough, triggers the pop,
 * blocks input and closes the popup after a delay. OnShow turns multi-touch on, and OnClose
 * re-enables tool touches and zooms the view back in.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class GlassPopupCtr : MonoBehaviour
{
    private Vector2 m_prePos;
    private GameObject m_SelectedSprite;
    public Transform spriteContainer;
    /// <summary>
    /// Finger distance captured on the first two-finger frame. It is not updated afterwards, so a
    /// pinch is always measured from where it started.
    /// </summary>
    private float m_LastDistance;
    /// <summary>
    /// True once m_LastDistance holds a starting distance for the current pinch; it is reset
    /// whenever the selection is dropped.
    /// </summary>
    private bool m_firstTouch;

    void Awake()
    {
       
    }

    void Update()
    {
        if (Input.touchCount == 2 && m_SelectedSprite)
        {
            Touch[] touches = Input.touches;
            Touch firstTouch = touches[0];
            Touch secondTouch = touches[1];
            float curDistance = Vector3.Distance(firstTouch.position, secondTouch.position);

            if (!m_firstTouch)
            {
                m_LastDistance = curDistance;
                m_firstTouch = true;
                Debug.Log("mutitouch---------------first " + m_LastDistance);
            }
            // Fires when the fingers have closed by more than 25 pixels from the start, e.g. 300
            // to 270 gives 30. Clearing the selection stops this block from running again until a
            // new sprite is pressed.
            if (m_LastDistance - curDistance > 25f)
            {
                m_SelectedSprite = null;
                m_LastDistance = 0;
                m_firstTouch = false;
                SpaPageManager.Instance.viewController.PimpleBoom();
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Oncomplete());
            }

        }

        // On device, lifting every finger drops the selection, so the next pinch starts fresh.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount == 0 && m_SelectedSprite)
            {
                CheckValidSprite();
                m_SelectedSprite = null;
                m_firstTouch = false;
            }
        }
    }

    void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
    }

    void OnClickNone(SpriteLayerInputManager.TouchEvent evt)
    {
    }

    void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        // Only takes a new selection when none is held, so a second finger landing on another
        // sprite does not replace the first.
        if (!m_SelectedSprite && 
            m_SelectedSprite != evt.pressObject &&
            evt.pressObject.transform.parent == spriteContainer)
        {
            m_SelectedSprite = evt.pressObject;
            Debug.Log("mutitouch---------------down");
        }
    }

    void OnUp(SpriteLayerInputManager.TouchEvent evt)
    {
        if (m_SelectedSprite && 
            m_SelectedSprite == evt.pressObject &&
            evt.pressObject.transform.parent == spriteContainer)
        {
            m_SelectedSprite = null;
            Debug.Log("mutitouch---------------up");
        }
    }

    void OnMove(SpriteLayerInputManager.TouchEvent evt)
    {
        if (m_SelectedSprite && 
            m_SelectedSprite == evt.pressObject &&
            evt.pressObject.transform.parent == spriteContainer)
        {
        }
    }

    void CheckValidSprite()
    {
        if (m_SelectedSprite)
        {

        }
    }

    public void OnShow()
    {
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
		SpaPageManager.Instance.uiController.ToolCanTouch(false);
        this.gameObject.SetActive(true);
        BlockLayer.Show("BlockLayer2");
        // Each interval matches the 0.3 s scale tween, so the second callback runs after the popup
        // has finished growing.
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(delegate() {
            this.gameObject.GetComponent<Transform>().DOScale(Vector3.one, 0.3f);
        });
        seq.AppendInterval(0.3f);
        seq.AppendCallback(delegate() {
            BlockLayer.Remove(0f);
            Input.multiTouchEnabled = true;
        });
        seq.Play();
    }

    public void OnClose()
    {
        m_firstTouch = false;
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(delegate() {
            this.gameObject.GetComponent<Transform>().DOScale(Vector3.zero, 0.3f);
        });
        seq.AppendInterval(0.3f);
        seq.AppendCallback(delegate() {
            SpaPageManager.Instance.uiController.ToolCanTouch(true);
            SpaPageManager.Instance.viewController.ZoomIn();
            this.gameObject.SetActive(false);
            BlockLayer.Remove(0f);
        });
        seq.Play();
    }

    IEnumerator Oncomplete()
    {
        // Multi-touch stays off during the wait, so no new pinch can start before the popup
        // closes; OnShow turns it back on.
        Input.multiTouchEnabled = false;
        yield return new WaitForSeconds(0.7f);
        OnClose();
    }
}

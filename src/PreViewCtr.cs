/*
 * Drives an intro sequence. The phone slides in, and a hand hint shows a left swipe. Two left
 * swipes push two photos off screen, then typed diary text plays and the next story begins. Update
 * compares the press and release mouse positions and, while input is unlocked, counts each
 * leftward swipe in m_step. m_touchEnable locks input during the photo tweens. It is cleared only
 * after the first push, so after the second swipe it stays locked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PreViewCtr : BaseView
{
    [Space]
    public SpriteRenderer pic1;
    [Space]
    public SpriteRenderer pic2;
    [Space]
    public SpriteRenderer bg;
    public Text preText;
    
    public Vector3 preVec;
    public Vector3 lastVec;

    public Transform handTip;
    public Transform phone;

    /// <summary>
    /// True blocks swipe handling; it is set when a swipe is accepted and cleared only when
    /// PushPhoto1's tween completes.
    /// </summary>
    public bool m_touchEnable;
    public int m_step;
    public void Init()
    {
 
    }
    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    public void StartGame()
    {
        phone.DOLocalMoveX(0, 0.4f).OnComplete(()=> {
            ShowHand();
        });
    }

    public void ShowHand()
    {
        if(handTip)
        {
            handTip.DOKill();
            handTip.gameObject.SetActive(true);
            // Starts from a fixed world position, then tweens its local position leftward three
            // times with restarting loops, acting out the swipe gesture.
            handTip.transform.position = new Vector2(0.87f, 0.36f);    
            handTip.DOLocalMove(new Vector2(-1.17f, 0.36f), 1.6f).SetLoops(3,LoopType.Restart);   
        }
    }

    void Update()
    {
        // Frames with two or more touches are ignored; a mouse or single touch registers through
        // the mouse button calls.
        if (Input.touchCount < 2)
        {
            if (Input.GetMouseButtonDown(0) && !m_touchEnable)
            {
                handTip.gameObject.SetActive(false);
                preVec = Input.mousePosition;
            }


            if (Input.GetMouseButtonUp(0) && !m_touchEnable)
            {
                lastVec = Input.mousePosition;
                // Only a leftward drag counts: pressing at x 500 and releasing at x 300 gives 200
                // > 0. A tap with equal x is ignored and leaves input unlocked.
                if (preVec.x - lastVec.x > 0)
                {
                    m_touchEnable = true;
                    m_step++;
                    // Step 1 pushes the first photo; any other step goes to PushPhoto2.
                    if (m_step == 1)
                    {
                        PushPhoto1();
                    }
                    else
                    {
                        PushPhoto2();
                    }
                }
            }
        }
    }

    public void PushPhoto1()
    {
        AudioManager.Instance.PlaySoundEffect("UI/hd_fx_sys_popup", 1);
        pic1.transform.DOLocalMoveX(-3.87f,0.5f);
        // Photo 1 slides out while photo 2 slides to near center. Input unlocks and the hint
        // reappears only when photo 2 has arrived.
        pic2.transform.DOLocalMoveX(-0.03f, 0.5f).OnComplete(()=> {
            m_touchEnable = false;
            ShowHand();
        });
    }

    public void PushPhoto2()
    {
        AudioManager.Instance.PlaySoundEffect("UI/hd_fx_sys_popup", 1);
        // Once photo 2 has left, the background shows and the text sequence starts; the hint is
        // killed at once, without waiting for the tween.
        pic2.transform.DOLocalMoveX(-3.87f, 0.5f).OnComplete(() => {
            StartCoroutine(StartAnim());
            bg.gameObject.SetActive(true);
        });

        if (handTip)
        {
            handTip.DOKill();
            handTip.gameObject.SetActive(false);
        }
    }

    public IEnumerator StartAnim()
    {
        yield return new WaitForSeconds(0.5f);

        preText.gameObject.SetActive(true);
        preText.text = string.Empty;
        AudioManager.Instance.PlayMusic("UI/Type", 1, true, true);
        // Each line types over the same number of seconds the coroutine then waits. The looping
        // typing sound therefore stops as the next line begins, while the voice clip plays
        // alongside.
        preText.DOText("Today is the best day in my life. Today is my first date with Nate. And I made a new friend, Katie. ", 7.5f).OnComplete(() =>
        {

            AudioManager.Instance.StopMusicByPath("UI/Type");
        });
        AudioManager.Instance.PlaySoundEffect("Preview/preview-1", 1);
        yield return new WaitForSeconds(7.5f);
        preText.text = string.Empty;
        AudioManager.Instance.PlayMusic("UI/Type", 1, true, true);
        preText.DOText("And I don’t have to be intimidated by Regina anymore. I feel great being the new Serena. ", 6.5f).OnComplete(() =>
        {

            AudioManager.Instance.StopMusicByPath("UI/Type");
        });
        AudioManager.Instance.PlaySoundEffect("Preview/preview-2", 1);
        yield return new WaitForSeconds(6.5f);
        // After both lines, 0.5 + 7.5 + 6.5 = 14.5 seconds in, the manager's next story coroutine
        // starts on this view.
        StartCoroutine(StagePageManager.Instance.ShowNextStory());

    }
}

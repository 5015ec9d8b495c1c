/*
 * Plays a five-line opening dialogue. StartStory slides Serena in, then ShowAnim shows the line
 * chosen by m_index with her animation and a voiced speech bubble. Each Next press advances the
 * index and calls ShowAnim again. After the fifth line, or on Skip, control passes to
 * SpaPageManager.StartSpa. Init must run after preloading, since it reads the loaded skeleton
 * texture.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SpaPageStoryController : BaseView
{
    public TalkUIController talkUIController;
    public AudioClip bgm;
    public Transform btnSkip;
    public Animator serenaAnim;
    public Material serenaMat;

    int m_index = 0;
    string m_talkText;
    string m_talkVoPath;
    bool m_serenaTalk;
    string m_serenaAnim;
    /// <summary>
    /// Wait before the bubble appears; only the first line sets it, and Next resets it to 0.
    /// </summary>
    float delayTime = 0f;

    public void Init()
    {
        m_index = 0;
        delayTime = 0f;
        serenaMat.mainTexture = loadedTexture2D["Level1/skeleton.png"];
    }

    public void StartStory()
    {
        // ShowAnim starts after the 0.32 s slide, so the first line plays once Serena is in place.
        serenaAnim.GetComponent<Transform>().DOLocalMoveX(-8.08f, 0.32f).OnComplete(delegate {
            StartCoroutine(ShowAnim());
        });        
    }

    public void HideSerena()
    {
        serenaAnim.GetComponent<Transform>().DOLocalMoveX(2, 0.32f);
    }

    public IEnumerator ShowAnim()
    {

        yield return new WaitForEndOfFrame();
        // Serena's lines (indexes 0, 2 and 4) go in the left bubble, and the other speaker's lines
        // (1 and 3) go in the right.
        switch (m_index)
        {
            case 0:
                m_serenaAnim = "hi nate";
                m_talkText = "Hi, Nate!";
                m_talkVoPath = "Level1/Hi,Nate";
                m_serenaTalk = true;
                delayTime = 1.1f;
                break;
            case 1:
                m_serenaAnim = "daiji";
                m_talkText = "Hi, Serena. Tonight is the school’s annual Prom Party night. I want to invite you to the party as my date. Care to join?";
                m_talkVoPath = "Level1/nate1";
                m_serenaTalk = false;
                break;
            case 2:
                m_serenaAnim = "see you night";
                m_talkText = "Sure Nate. See you tonight.";
                m_talkVoPath = "Level1/sure";
                m_serenaTalk = true;
                break;
            case 3:
                m_serenaAnim = "daiji";
                m_talkText = "Really? Great! It’ll be fun.";
                m_talkVoPath = "Level1/nate2";
                m_serenaTalk = false;
                break;
            case 4:
                m_serenaAnim = "see you night";
                m_talkText = "Ok, Nate. See you then.";
                m_talkVoPath = "Level1/see you then";
                m_serenaTalk = true;
                break;
        }

        serenaAnim.Play(m_serenaAnim);
        yield return new WaitForSeconds(delayTime);
        talkUIController.gameObject.SetActive(true);

        if (m_serenaTalk)
        {
            talkUIController.ShowLeft(m_talkText, m_talkVoPath, false);
        }
        else
        {
            talkUIController.ShowRight(m_talkText, m_talkVoPath, true);
        }

        talkUIController.ShowNextBtn();

        // A new handler is added for every line; Next takes the handlers off before running them,
        // so each line's handler runs once.
        talkUIController.onNext += delegate()
        {
            talkUIController.StopSound();
            talkUIController.Hide();
            talkUIController.btnNext.gameObject.SetActive(false);
            m_index++;
            delayTime = 0f;

            // Index 4 is the last line, so its Next makes 5 and ends the dialogue instead of
            // calling ShowAnim.
            if (m_index == 5)
            {
                talkUIController.gameObject.SetActive(false);
                StartCoroutine(SpaPageManager.Instance.StartSpa());
            }
            else
            {
                StartCoroutine(ShowAnim());
            }
        };
    }

    /// <summary>
    /// Skipping ends the dialogue and starts the spa steps, as the last line's Next does.
    /// </summary>
    public void OnClickSkip()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // Kills any tween still running on the button before it shrinks. Switching off raycasts
        // blocks a second tap during the 0.75 s shrink.
        btnSkip.DOKill();
        btnSkip.GetComponent<Graphic>().raycastTarget = false;
        btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(delegate
        {
            Destroy(btnSkip.gameObject);
        });
        // Stopping coroutines here and in the talk UI, then destroying the talk UI, keeps a
        // pending line or onNext handler from running after the skip.
        StopAllCoroutines();
        talkUIController.StopAllCoroutines();
        talkUIController.StopSound();
        Destroy(talkUIController.gameObject);
        // Started on the manager because this component's coroutines were just stopped and
        // StartSpa destroys this component.
        SpaPageManager.Instance.StartCoroutine(SpaPageManager.Instance.StartSpa());
    }

    void OnDisable()
    {

    }
}

/*
 * Drives the stage level's three scenes in a fixed order. Init and ChangeCloth apply saved
 * decoration choices. ShowSerene starts the first dialogue, and its Next handlers advance m_index
 * until the phone is offered. OnHoverPhone counts phone drops in m_Step to choose the first or
 * second photo sequence. PhotoComplete_1 and PhotoComplete_2 slide the background and swap
 * character sets, and OnHoverHands counts cups until Cheers opens the queen popup. Both dialogue
 * coroutines share m_index and the m_* line fields, so ShowScreen2 resets m_index before the
 * second dialogue.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class StagePageViewController : BaseView
{
    [Space(10)]
    public SpriteRenderer bg;

    public SpriteRenderer table;
    public SpriteRenderer word;
    public SpriteRenderer decoration;
    public SpriteRenderer[] lightSp;
    public SpriteRenderer[] stageBg;

    public Transform container;

    public Transform drinks;
    public Transform cake;
    // 背景左右移动偏移位置
    public float[] offsetPos;

    // 灯光动画
    public Animator lightRAnim;

    public Animator lightLAnim;

    // 舞台动画
    public Animator stageAnim;

    public Animator serenaAnim1;
    public Animator nateAnim1;

    public Animator serenaAnim2;
    public Animator nateAnim2;
    public Animator katieAnim2;

    public Animator serenaAnim3;
    public Animator nateAnim3;
    public Animator katieAnim3;

    public TalkUIController talkUIController;
    // 拍照闪光
    public Transform glassLight;
    public Material serenaMat1;
    public Material serenaMat2;
    public Material nateMat1;
    public Material nateMat2;
    public Material katieMat1;
    public Material katieMat2;

    public Transform s1_serena;
    public Transform handTip;
    // 背景位置
    private enum kTypeBgSide
    {
        /// <summary>
        /// The values start at 1, but MoveBg maps sides to offsetPos by branch, not by number:
        /// kLeft uses offsetPos[0], kMiddle [1] and kRight [2].
        /// </summary>
        kLeft = 1,
        kMiddle,
        kRight
    }

    private bool m_doAnimation;
    private kTypeBgSide m_bgside;    // 背景位置

    private string m_AmodelAnim;
    private string m_BmodelAnim;
    private string m_talkText;
    private string m_talkVoPath;
    /// <summary>
    /// Current line within the running dialogue; Story_1 reads 0 to 2 and Story_2 reads 0 to 4.
    /// </summary>
    private int m_index;
    private bool m_Atalk;
    /// <summary>
    /// Counts phone drops: the first drop runs TakePhoto and every later one runs TakePhoto2.
    /// </summary>
    private int m_Step;

    // 结尾使用
    private int m_cupCount;

    static TweenCallback kk;

    /// <summary>
    /// Keys with a stored value of 0 or less are skipped, so the scene keeps its default art for
    /// those parts.
    /// </summary>
    public void Init()
    {
        m_bgside = kTypeBgSide.kLeft;

        // 装饰， 灯光， 舞台背景， 桌子， 字
        var clothes = new string[] { DataManger.Lv4_deco, DataManger.Lv4_light, DataManger.Lv4_stagebg, DataManger.Lv4_table, DataManger.Lv4_word };
        for (int i = 0; i < clothes.Length; i++)
        {
            if (DataManger.instance.getDataForKey(clothes[i]) > 0)
            {
                ChangeCloth(clothes[i], DataManger.instance.getDataForKey(clothes[i]));
                Debug.Log(clothes[i] + "  ------------- " + DataManger.instance.getDataForKey(clothes[i]));
            }
            else
            {
            }
        }
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();

        // Material textures are set on the assigned Material assets, so every renderer sharing one
        // of them shows the change.
        bg.sprite = loadedSprite["Level4/bg.jpg"];

        serenaMat1.mainTexture = loadedTexture2D["Level5/serenaMat1.png"];
        serenaMat2.mainTexture = loadedTexture2D["Level5/serenaMat2.png"];
        nateMat1.mainTexture = loadedTexture2D["Level5/nateMat1.png"];
        nateMat2.mainTexture = loadedTexture2D["Level5/nateMat2.png"];
        katieMat1.mainTexture = loadedTexture2D["Level5/katieMat1.png"];
        katieMat2.mainTexture = loadedTexture2D["Level5/katieMat2.png"];
    }

    /// <summary>
    /// For most keys the key string is both the folder under Level4 and the name of the scene
    /// object whose sprite is replaced; for example, with index 3 the sprite comes from
    /// Level4/{key}/3.png. Light and stage background take their own branches.
    /// </summary>
    public void ChangeCloth(string s, int index)
    {
        if (s != DataManger.Lv4_light && s != DataManger.Lv4_stagebg)
        {
            // GameObject.Find needs an active object named exactly like the key, or GetComponent
            // is called on null.
            StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/{0}/{1}.png", s, index), GameObject.Find(s).GetComponent<SpriteRenderer>()));
        }

        if (s == DataManger.Lv4_light)
        {
            // Only lightSp[0] is loaded; the callback copies its sprite to lightSp[1] so both
            // lights match, and saves the index under the light key.
            StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/light/{0}.png", index), lightSp[0], (Texture2D obj) =>
            {
                lightSp[1].sprite = lightSp[0].sprite;
                DataManger.instance.SaveDataForKey(DataManger.Lv4_light, index);
            }));
        }

        if (s == DataManger.Lv4_stagebg)
        {
            // The stage background has two halves, both loaded from the index folder: index 2
            // gives stagebg/2/bg1.png and stagebg/2/bg2.png.
            StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/stagebg/{0}/bg1.png", index), stageBg[0]));
            StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/stagebg/{0}/bg2.png", index), stageBg[1]));
        }
    }

    /// <summary>
    /// Callers set m_bgside first; this only turns it into a target X. offsetPos needs at least
    /// three entries.
    /// </summary>
    public void MoveBg()
    {
        bool move = false;
        float pos = 0.0f;

        if (m_bgside == kTypeBgSide.kLeft)
        {
            m_bgside = kTypeBgSide.kLeft;
            pos = offsetPos[0];
            move = true;
        }
        else if (m_bgside == kTypeBgSide.kMiddle)
        {
            m_bgside = kTypeBgSide.kMiddle;
            pos = offsetPos[1];
            move = true;
        }
        else if (m_bgside == kTypeBgSide.kRight)
        {
            m_bgside = kTypeBgSide.kRight;
            pos = offsetPos[2];
            move = true;
        }

        if (move)
        {
            // The block layer covers input during the 0.3 second slide and is removed when the
            // tween completes.
            BlockLayer.Show("BlockLayer2");
            bg.GetComponent<Transform>().DOLocalMoveX(pos, 0.3f).OnComplete(delegate
            {
                BlockLayer.Remove();
            });
        }
    }

    // 出现Serena
    public IEnumerator ShowSerene()
    {
        serenaAnim1.GetComponent<Transform>().gameObject.SetActive(true);
        serenaAnim1.Play("01");
        // The wait gives the entrance animation time to play before the first line appears.
        yield return new WaitForSeconds(2.8f);

        StartCoroutine(Story_1());
    }

    /// <summary>
    /// Each pass shows one line, chosen by m_index, and plays Serena's (A) and Nate's (B) clips.
    /// When m_Atalk is true the line appears on the left; otherwise it appears on the right. Each
    /// Next press re-enters this coroutine until m_index reaches 3.
    /// </summary>
    public IEnumerator Story_1()
    {
        yield return new WaitForEndOfFrame();

        switch (m_index)
        {
            case 0:
                m_AmodelAnim = "04";
                m_BmodelAnim = "01";
                m_talkText = "Serena, you're finally here!";
                m_talkVoPath = "Level5/nate3";
                m_Atalk = false;
                break;
            case 1:
                m_AmodelAnim = "02";
                m_BmodelAnim = "04";
                m_talkText = "Yes, I am here.";
                m_talkVoPath = "Level5/yes，I'm here";
                m_Atalk = true;
                break;
            case 2:
                m_AmodelAnim = "04";
                m_BmodelAnim = "02";
                m_talkText = "Serena, you look beautiful.";
                m_talkVoPath = "Level5/nate4";
                m_Atalk = false;
                break;
        }

        this.talkUIController.gameObject.SetActive(true);
        if (m_Atalk)
        {
            talkUIController.ShowLeft(m_talkText, m_talkVoPath);
        }
        else
        {
            talkUIController.ShowRight(m_talkText, m_talkVoPath);
        }
        serenaAnim1.Play(m_AmodelAnim);
        nateAnim1.Play(m_BmodelAnim);



        talkUIController.ShowNextBtn();
        // Each call adds this line's handler to onNext; Next takes the handlers off before running
        // them, so each runs once.
        talkUIController.onNext += () =>
        {
            talkUIController.StopSound();
            talkUIController.Hide();
            talkUIController.btnNext.gameObject.SetActive(false);
            m_index++;
            // After the third line the dialogue ends and the phone is shown for the drag that
            // leads to OnHoverPhone.
            if (m_index == 3)
            {

                talkUIController.gameObject.SetActive(false);

                StagePageManager.Instance.uiController.ShowPhone();
                if (handTip)
                {
                    handTip.gameObject.SetActive(true);
                    handTip.localPosition = new Vector2(-4.32f, -1.47f);
                    // The hint moves from its start point to the phone target every 1.2 seconds
                    // and keeps repeating until a later DOKill.
                    handTip.DOLocalMove(new Vector2(-5.61f, -0.14f), 1.2f).SetLoops(-1);
                }
            }
            else
            {
                StartCoroutine(Story_1());
            }
        };
    }

    /// <summary>
    /// Timing: Nate's clip starts, the flash grows 0.3 seconds later with the camera sound, and 0.2
    /// seconds after that the shrink tween starts and is awaited. The flash is then hidden, and
    /// after one more second the photo popup opens under glassLight.
    /// </summary>
    public IEnumerator TakePhoto()
    {
        yield return new WaitForEndOfFrame();

        nateAnim1.Play("03");
        yield return new WaitForSeconds(0.30f);
        glassLight.gameObject.SetActive(true);
        glassLight.DOScale(200, 0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/button_camera");
        yield return new WaitForSeconds(0.2f);
        yield return glassLight.DOScale(10, 1f).WaitForCompletion();
        glassLight.gameObject.SetActive(false);
        yield return new WaitForSeconds(1f);

        BasePopUp.Show<PhotopopupCtr>("photopopup", glassLight.transform);
    }

    /// <summary>
    /// Starts the move to the middle background and the scene 2 setup together; ShowScreen2 waits
    /// 0.8 seconds so the 0.3 second slide ends first.
    /// </summary>
    public void PhotoComplete_1()
    {
        m_bgside = kTypeBgSide.kMiddle;
        MoveBg();
        StartCoroutine(ShowScreen2());
    }


    public IEnumerator ShowScreen2()
    {
        yield return new WaitForSeconds(0.8f);

        // Scene 1 characters are destroyed, so their animators cannot be used again after this
        // point.
        Destroy(serenaAnim1.gameObject);
        Destroy(nateAnim1.gameObject);

        serenaAnim2.GetComponent<Transform>().gameObject.SetActive(true);
        serenaAnim2.Play("dazhaohu2");

        nateAnim2.GetComponent<Transform>().gameObject.SetActive(true);
        nateAnim2.Play("dazhaohu2");

        katieAnim2.Play("dazhaohu2");
        yield return new WaitForSeconds(6.2f);

        // Story_1 left m_index at 3; the second dialogue must start from 0.
        m_index = 0;

        // From here the right speaker portrait shows Katie.
        this.talkUIController.rightTxt.GetComponent<Image>().sprite = loadedSprite["Level5/katie.png"];

        StartCoroutine(Story_2());
    }

    /// <summary>
    /// Same loop as Story_1, but with Serena as A and Katie as B across five lines. It stops at
    /// m_index 5 and offers the phone again for the second photo.
    /// </summary>
    public IEnumerator Story_2()
    {
        yield return new WaitForEndOfFrame();

        switch (m_index)
        {
            case 0:
                m_AmodelAnim = "daiji";
                m_BmodelAnim = "animation";
                m_talkText = "Wow, Serena. You look amazing in the dress, I’ve never seen it before. ";
                m_talkVoPath = "Level5/katie1-1";
                m_Atalk = false;
                break;
            case 1:
                m_AmodelAnim = "daiji";
                m_BmodelAnim = "animation2";
                m_talkText = "Oh I'm Katie btw. Nice to meet you! ";
                m_talkVoPath = "Level5/katie1-2";
                m_Atalk = false;
                break;
            case 2:
                m_AmodelAnim = "animation";
                m_BmodelAnim = "animation4";
                m_talkText = "Thanks, Katie. Yes this dress is very special, I made it myself!";
                m_talkVoPath = "Level5/serena1";
                m_Atalk = true;
                break;
            case 3:
                m_AmodelAnim = "daiji";
                m_BmodelAnim = "animation3";
                m_talkText = "Are you kidding? You're so talented! Let’s take a selfie, I need to post this dress on instagram!";
                m_talkVoPath = "Level5/katie2";
                m_Atalk = false;
                break;
            case 4:
                m_AmodelAnim = "animation2";
                m_BmodelAnim = "daiji";
                m_talkText = "Sure. No problem.";
                m_talkVoPath = "Level5/serena2";
                m_Atalk = true;
                break;
        }
        talkUIController.gameObject.SetActive(true);
        if (m_Atalk)
        {
            talkUIController.ShowLeft(m_talkText, m_talkVoPath);
        }
        else
        {
            talkUIController.ShowRight(m_talkText, m_talkVoPath);
        }
        serenaAnim2.Play(m_AmodelAnim);
        katieAnim2.Play(m_BmodelAnim);


        talkUIController.ShowNextBtn();
        talkUIController.onNext += () =>
        {
            talkUIController.StopSound();
            talkUIController.Hide();
            talkUIController.btnNext.gameObject.SetActive(false);
            m_index++;
            if (m_index == 5)
            {
                talkUIController.gameObject.SetActive(false);

                StagePageManager.Instance.uiController.ShowPhone();
                if (handTip)
                {
                    // Kills the looping tween left over from Story_1 before the hint starts its
                    // new path; otherwise both tweens would drive the hint.
                    handTip.DOKill();
                    handTip.gameObject.SetActive(true);
                    handTip.localPosition = new Vector2(3.06f, -1.42f);
                    handTip.DOLocalMove(new Vector2(1.75f, 0.67f), 1.2f).SetLoops(-1);
                }
            }
            else
            {
                StartCoroutine(Story_2());
            }
        };
    }

    /// <summary>
    /// The phone is sent back and dragging is locked for 0.7 seconds. The phone is then hidden and
    /// dragging is enabled again, while the photo sequence starts at once.
    /// </summary>
    public void OnHoverPhone(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.drager.BackPosition();
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.7f);
        seq.AppendCallback(() =>
        {
            StagePageManager.Instance.uiController.HidePhone();
            tool.SetDragEnable(true);
        });
        seq.Play();

        m_Step++;
        if (m_Step == 1)
        {
            StartCoroutine(TakePhoto());
        }
        else
        {
            StartCoroutine(TakePhoto2());
        }
    }

    /// <summary>
    /// Serena walks right for 4.3 seconds, matching her tween's duration, and Katie waves. The
    /// flash is moved to a fixed world position before the same flash and popup timing as
    /// TakePhoto.
    /// </summary>
    public IEnumerator TakePhoto2()
    {
        yield return new WaitForEndOfFrame();

        serenaAnim2.Play("paizhao");
        serenaAnim2.GetComponent<Transform>().DOLocalMoveX(1.99f, 4.3f);
        yield return new WaitForSeconds(4.3f);

        katieAnim2.Play("dazhaohu3");
        yield return new WaitForSeconds(1.3f);

        glassLight.position = new Vector3(2.66f, 1.7f, 0);
        glassLight.gameObject.SetActive(true);
        glassLight.DOScale(200, 0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/button_camera");
        yield return new WaitForSeconds(0.2f);
        yield return glassLight.DOScale(10, 1f).WaitForCompletion();
        glassLight.gameObject.SetActive(false);
        yield return new WaitForSeconds(1f);
        PhotopopupCtr ctr = BasePopUp.Show<PhotopopupCtr>("photopopup", glassLight.transform);
        // Set right after Show, so the popup sees photoIndex 2 only after it has been created.
        ctr.photoIndex = 2;
    }

    /// <summary>
    /// Mirrors PhotoComplete_1: slides to the right background, then clears scene 2 and shows the
    /// plate of cups.
    /// </summary>
    public void PhotoComplete_2()
    {
        m_bgside = kTypeBgSide.kRight;
        MoveBg();
        StartCoroutine(ShowScreen3());
    }


    public IEnumerator ShowScreen3()
    {
        yield return new WaitForSeconds(0.8f);

        Destroy(serenaAnim2.gameObject);
        Destroy(nateAnim2.gameObject);
        Destroy(katieAnim2.gameObject);

        StagePageManager.Instance.uiController.ShowPlate();
    }


    /// <summary>
    /// Each dropped cup plays the matching character's clip by object name, then the cup is
    /// removed. Cheers starts on the third call, whichever cups made those calls.
    /// </summary>
    public void OnHoverHands(CollisionTriggerTool tool)
    {
        m_cupCount++;

        tool.SetDragEnable(false);
        StagePageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
        StagePageManager.Instance.togetherParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        // A name outside these three plays no clip but still counts toward m_cupCount.
        if (tool.name == "s_cup")
        {
            serenaAnim3.Play("animation4");
        }
        else if (tool.name == "k_cup")
        {
            katieAnim3.Play("animation4");
        }
        else if (tool.name == "n_cup")
        {
            nateAnim3.Play("animation4");
        }

        // Unity's Destroy takes effect after the current update, so tool and its fields can still
        // be read in the lines that follow.
        Destroy(tool.drager);
        Destroy(tool.currentCollider);
        Destroy(tool);
        Destroy(tool.gameObject);


        if (m_cupCount == 3)
        {
            StartCoroutine(Cheers());
            StagePageManager.Instance.uiController.HidePlate();
        }
    }


    /// <summary>
    /// All three characters play their clip together, and the two named cheer sounds overlap. A
    /// shared cheer follows 0.5 seconds later, and the queen popup opens one second after that.
    /// </summary>
    public IEnumerator Cheers()
    {
        yield return new WaitForSeconds(1.5f);

        serenaAnim3.Play("animation");
        katieAnim3.Play("animation");
        nateAnim3.Play("animation");
        AudioManager.Instance.PlaySoundEffect("Level5/cheers-Katie");
        AudioManager.Instance.PlaySoundEffect("Level5/cheers-Serena");
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("Level5/cheers");
        yield return new WaitForSeconds(1f);

        // The popup is parented under the object named Canvas, which must exist at this point.
        BasePopUp.Show<QueenPopupController>("QueenPopup", GameObject.Find("Canvas").GetComponent<Transform>());
    }
}

/*
 * Plays a three-page intro story, then loads the map page. Each page swaps the background,
 * narration text image and voice track on fixed timers. ShowPage1 leads to ShowPage2, then
 * ShowPage3, then loading. A page's setup runs inside its background-load callback, so it switches
 * only after that image arrives. m_Step records the shown page, so Skip can stop the running
 * timers and jump to the next page.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class StoryPageManager : GamePageManager {
    [Space]
    public SpriteRenderer bg;
    public Transform gameView;
    public Transform popBox;
    public Transform page2;
    public RawImage text;
    public Image btnSkip;
    public Animator page1Anim;
    public Animator page2Anim1;
    public Animator page2Anim2;
    public Animator page3Anim;
    public Transform[] pages;

    public Material page1AnimMat;
    public Material page2SereneMat;
    public Material page2ElainMat;
    public Material page3AnimMat;
    
    private Texture m_page1Tex;
    private Texture m_page2Tex;
    private Texture m_page3Tex;
    /// <summary>
    /// Page now shown, 1 to 3. It changes only inside the load callbacks, which also guard
    /// ShowPage2 and ShowPage3 from showing a page twice.
    /// </summary>
    private int m_Step = 1;
    private Texture m_currTex;
    /// <summary>
    /// The narration last started, kept so a page change or skip can stop it by path.
    /// </summary>
    private string m_soundPath;

    protected override void Init() {
        // The skip button starts hidden, and page 2 stays inactive until the page-2 background has
        // loaded.
        btnSkip.transform.localScale = Vector3.zero;
        bg.sprite = BasePageManager.loadedSprite["StoryPage/bg1.png"];
        page1AnimMat.mainTexture = BasePageManager.loadedTexture2D["StoryPage/page1.png"];
        page2SereneMat.mainTexture = BasePageManager.loadedTexture2D["StoryPage/page2_1.png"];
        page2ElainMat.mainTexture = BasePageManager.loadedTexture2D["StoryPage/page2_2.png"];
        page3AnimMat.mainTexture = BasePageManager.loadedTexture2D["StoryPage/page3.png"];
        page2.gameObject.SetActive(false);
    }

    protected override void PreLoadComplete() {
        base.PreLoadComplete();
    }
    protected override void OnLoadingRemoved() {
        // The story starts only after the loading screen is gone.
        ModuleManager.Instance.EnterModule("comb1.0_story");
        StartCoroutine(ShowPage1());
    }

    private IEnumerator ShowPage1() {
        m_Step = 1;
        ShowSkip();
        ShowPopBox();
        page1Anim.Play("01");
        text.gameObject.SetActive(true);
        StartCoroutine(LoadSpriteAndReplace("StoryPage/story1_1.png", text));
        m_soundPath = "Story/story1-1";
        AudioManager.Instance.PlayMusic(m_soundPath);
        // Page 1 lasts 5.5 + 3.5 + 7 + 0.5 = 16.5 s before page 2 begins.
        yield return new WaitForSeconds(5.5f);
        StartCoroutine(LoadSpriteAndReplace("StoryPage/story1_2.png", text));
        m_soundPath = "Story/story1-2";
        AudioManager.Instance.PlayMusic(m_soundPath);
        yield return new WaitForSeconds(3.5f);
        StartCoroutine(LoadSpriteAndReplace("StoryPage/story1_3.png", text));
        m_soundPath = "Story/story1-3";
        AudioManager.Instance.PlayMusic(m_soundPath);
        yield return new WaitForSeconds(7);
        HidePopBox();
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(ShowPage2());
    }
    private void ShowPopBox() {
        // The text box slides to local Y 124 to show and -134 to hide; the true argument snaps
        // positions to whole numbers.
        popBox.DOLocalMoveY(124, 0.5f, true);
    }
    private void HidePopBox() {
        // Hiding happens only while the box's world X is positive.
        if (popBox.position.x > 0) {
            popBox.DOLocalMoveY(-134, 0.5f, true);
        }
    }
    private void ShowSkip() {
        btnSkip.gameObject.SetActive(true);
        btnSkip.DOKill();
        // The button ignores taps until its pop-in tween completes, so a skip cannot fire
        // mid-animation.
        btnSkip.raycastTarget = false;
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack)
            .OnComplete(()=>{btnSkip.raycastTarget = true;});
    }
    private void HideSkipAndText() {
        btnSkip.DOKill();
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.gameObject.SetActive(false);
        text.gameObject.SetActive(false);
    }
    private IEnumerator ShowPage2() {
        if (m_Step < 2) {
            StartCoroutine(LoadSpriteAndReplace("StoryPage/bg2.jpg", bg, (Texture2D a)=>{
                page2.gameObject.SetActive(true);
                m_Step = 2;
                // With m_Step 2 this turns pages[0] off and pages[1] on.
                pages[m_Step-2].gameObject.SetActive(false);
                pages[m_Step-1].gameObject.SetActive(true);
                AudioManager.Instance.StopMusicByPath(m_soundPath);
                ShowSkip();
                Destroy(page1Anim.gameObject);
                text.gameObject.SetActive(true);
                ShowPopBox();
                StartCoroutine(LoadSpriteAndReplace("StoryPage/story2_1.png", text));
                m_soundPath = "Story/story2-1";
                AudioManager.Instance.PlayMusic(m_soundPath);
            }));
            // This 6.5 s timer starts as soon as the background request is made, not when its
            // callback runs.
            yield return new WaitForSeconds(6.5f);
            StartCoroutine(LoadSpriteAndReplace("StoryPage/story2_2.png", text));
            m_soundPath = "Story/story2-2";
            AudioManager.Instance.PlayMusic(m_soundPath);
            yield return new WaitForSeconds(5);
            HidePopBox();
            // Page 3 starts right away, while the box is still sliding out.
            StartCoroutine(ShowPage3());
        }
    }
    private IEnumerator ShowPage3() {
        if (m_Step < 3) {
            StartCoroutine(LoadSpriteAndReplace("StoryPage/bg3.png", bg, obj=>{
                m_Step = 3;
                // With m_Step 3, pages[1] is turned off and pages[2] on, and both page-2 animators
                // are destroyed.
                pages[m_Step-2].gameObject.SetActive(false);
                pages[m_Step-1].gameObject.SetActive(true);
                ShowSkip();
                Destroy(page2Anim1.gameObject);
                Destroy(page2Anim2.gameObject);
                page3Anim.Play("01");
                AudioManager.Instance.StopMusicByPath(m_soundPath);
                page3Anim.Play("0");
                text.gameObject.SetActive(true);
                StartCoroutine(LoadSpriteAndReplace("StoryPage/story3_1.png", text));
                m_soundPath = "Story/story3-1";
                AudioManager.Instance.PlayMusic(m_soundPath);
                ShowPopBox();
            }));
            // Page 3 lasts 4.5 + 4 + 1 = 9.5 s, then the map page loads.
            yield return new WaitForSeconds(4.5f);
            StartCoroutine(LoadSpriteAndReplace("StoryPage/story3_2.png", text));
            m_soundPath = "Story/story3-2";
            AudioManager.Instance.PlayMusic(m_soundPath);
            yield return new WaitForSeconds(4);
            HidePopBox();
            yield return new WaitForSeconds(1);
            Loading.Create("MapPage", 0);
        }
    }

    public void OnClickSkip() {
        btnSkip.raycastTarget = false;
        HidePopBox();
        // The 0.6 s delay lets the 0.5 s hide slide finish; Invoke finds Skip by its name string.
        Invoke("Skip", 0.6f);
    }

    private void Skip() {
        if (m_Step == 1) {
            // Stopping all coroutines cancels the current page's timers and any image load still
            // pending before the next page starts.
            StopAllCoroutines();
            StartCoroutine(ShowPage2());
        } else if (m_Step == 2) {
            StopAllCoroutines();
            StartCoroutine(ShowPage3());
        } else {
            // On the last page, skipping stops the narration and goes straight to the map.
            AudioManager.Instance.StopMusicByPath(m_soundPath);
            Loading.Create("MapPage", 0);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (m_currTex) DestroyImmediate(m_currTex);
    }

    private void OnDisable() {
    }

    /// <summary>
    /// Loads an image from the streaming assets folder. The old sprite is destroyed before the
    /// error check, so a failed load leaves the renderer without one and the callback gets null.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, Action<Texture2D> callBack = null) {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone) {
            if (sr && sr.sprite) {
                DestroyImmediate(sr.sprite, false);
            }
            if (www.error == null || www.error.Length == 0) {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                // The sprite rect is fixed at 768 by 1136 with a bottom-left pivot, so the image
                // must be at least that size.
                sr.sprite = Sprite.Create(tex, new Rect(0f, 0f, 768f, 1136f), Vector2.zero);
                tex.name = url;
                if (callBack != null) callBack(tex);
            } else {
                if (callBack != null) callBack(null);
            }
        }
        // The request is disposed after either outcome.
        www.Dispose();
    }
    /// <summary>
    /// Same flow as the SpriteRenderer version, but the texture goes straight onto the RawImage, so
    /// no size rule applies.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage sr, Action<Texture2D> callBack = null) {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone) {
            if (sr && sr.texture) {
                DestroyImmediate(sr.texture, false);
            }
            if (www.error == null || www.error.Length == 0) {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                sr.texture = tex;
                tex.name = url;
                if (callBack != null) callBack(tex);
            } else {
                if (callBack != null) callBack(null);
            }
        }
        www.Dispose();
    }
}

/*
 * Runs the lipstick popup, where the player paints lipstick onto a mouth using two
 * RenderTexturePainter objects. While the pointer is held, strokes go to the temporary painter. On
 * release, the temporary painter's canvas material is passed to the main painter's ClickDraw, and
 * the temporary canvas is cleared. Tool icon groups are moved one at a time into secondContent.
 * The lipstick and colour groups disable the mouth colliders and the sticker sprite; any other
 * group enables them. Colour and sticker buttons load textures whose index comes from the pressed
 * object's name. Closing the popup asks the game view to refresh the mouth style from this popup.
 */
using DG.Tweening;
using DGCommonLibrary.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MakeupLisptickPopupController : BasePopUp
{
    [Space]
    public Transform mouthContainer;
    public RectTransform secondContent;
    public RectTransform lisptickIcon;
    public RectTransform stickercolorIcons;
    public RectTransform tiezhiIcons;
    public RenderTexturePainter lisptickPaint;
    public RenderTexturePainter templisptickPaint;
    public Image head;
    public Material mouthMat;
    public RectTransform handTip;
    public SpriteRenderer mouthSitck;
    bool m_stickDown = false;
    /// <summary>
    /// Hides all three icon groups at first, so that only the group moved in by ShowSecondBar is
    /// visible.
    /// </summary>
    private void Awake()
    {
        lisptickIcon.gameObject.SetActive(false);
        stickercolorIcons.gameObject.SetActive(false);
        tiezhiIcons.gameObject.SetActive(false);
    }
    protected override IEnumerator Start()
    {
        return base.Start();
    }

    protected override void OnUnlockContents()
    {
        UnlockToolIcons(lisptickIcon);
        UnlockToolIcons(stickercolorIcons);
        UnlockToolIcons(tiezhiIcons);
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Both painters are initialised before any material texture is set. LoadTexture runs as a
        // coroutine, so the mask and blend textures arrive only when its callback fires, possibly
        // after this method returns.
        lisptickPaint.Init();
        templisptickPaint.Init();
        StartCoroutine(LoadTexture("Level3/temp.png", (obj) =>
        {
            templisptickPaint.canvasMat.SetTexture("_MaskTex", obj);
            lisptickPaint.canvasMat.SetTexture("_BlendTex", obj);
        }));
        // Keeps the main brush slightly smaller than the temporary one. For example, a temporary
        // scale of 1.0 gives a main scale of 0.9.
        lisptickPaint.brushScale = templisptickPaint.brushScale * 0.9f;
        GamePageManager.gamePageInstance.ResetSoundRandCount();
        lisptickPaint.ShowScribbleComplete();
    }
    protected override void OnShow()
    {
        base.OnShow();
        // The lipstick group is the first one shown whenever the popup opens.
        ShowSecondBar(lisptickIcon);
    }
    /// <summary>
    /// Parks any group already in secondContent, then reparents this bar into it. The content is
    /// sized to the bar's width and scrolled back to zero. The bar starts 30% of its width to the
    /// right and slides to x = 0 over one second. For example, a width of 400 starts it at x = 120.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        ClearSecondBarContent();
        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;
        //显示 
        bar.DOKill();
        bar.DOAnchorPosX(0, 1).SetDelay(.1f).SetEase(Ease.OutBack);
        // The lipstick and colour tools paint directly, so the sticker sprite and every collider
        // under the mouth (inactive ones included) are switched off while they are active.
        if(bar == lisptickIcon || bar == stickercolorIcons)
        {
            mouthSitck.enabled = false;
            foreach (var item in mouthContainer.GetComponentsInChildren<Collider2D>(true))
            {
                item.enabled = false;
            }
            // Unity's overloaded bool check makes this false once the hint has been destroyed, so
            // the hint runs at most once. It moves by (50, 90) four times, 0.85 s each, then
            // destroys itself.
            if(handTip)
            {
                handTip.gameObject.SetActive(true);
                handTip.DOAnchorPos(handTip.anchoredPosition + new Vector2(50,90), .85f).SetLoops(4).OnComplete(() => {
                    Destroy(handTip.gameObject);
                });
            }
        }
        else
        {
            mouthSitck.enabled = true;
            foreach (var item in mouthContainer.GetComponentsInChildren<Collider2D>(true))
            {
                item.enabled = true;
            }
            if (handTip)
            {
                // Choosing a non-painting group removes the hint at once if it has not finished
                // yet.
                Destroy(handTip.gameObject);
            }
        }
    }
    /// <summary>
    /// Only the first child is detached. It goes back under the popup, is moved off-screen to
    /// (2000, 2000) and deactivated. This keeps at most one group in secondContent when groups are
    /// added only through ShowSecondBar.
    /// </summary>
    void ClearSecondBarContent()
    {
        if (secondContent.childCount > 0)
        {
            var child = secondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }
    void Update()
    {
        // Painting input is ignored while a purchase popup exists or while no tool group is shown.
        if (IapPopUp.Instance == null && secondContent.childCount > 0 && secondContent.GetChild(0))
        {
        if(Input.GetMouseButtonDown(0))
        {
            // On press, the temporary canvas is turned on through its "_on" flag. It gets standard
            // alpha blending (SrcAlpha, OneMinusSrcAlpha), and both pens get a cutoff of 0.99.
            templisptickPaint.canvasMat.SetFloat("_on", 1);
            lisptickPaint.penMat.SetFloat("_Cutoff",.99f);
            templisptickPaint.penMat.SetFloat("_Cutoff",.99f);
            templisptickPaint.canvasMat.SetFloat("_BlendSrc", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            templisptickPaint.canvasMat.SetFloat("_BlendDst", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        }
        if (Input.GetMouseButton(0))
        {
            templisptickPaint.Drawing(Input.mousePosition);
            // When m_stickDown is set, each held frame reads the main render texture back into a
            // new Texture2D and shows it as the mouth sticker sprite, pivoted at its centre at 100
            // pixels per unit.
            if (m_stickDown)
            {
                var renderTexture = lisptickPaint.renderTexture;
                Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
                RenderTexture.active = renderTexture;
                texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
                texture.Apply();
                RenderTexture.active = null;
                mouthSitck.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            // The order matters here. The temporary stroke is ended and its canvas turned off. Its
            // canvas material is then drawn once into the main render texture, at the screen point
            // of the temporary painter's position. Only after that is the temporary canvas cleared
            // for the next stroke.
            templisptickPaint.EndDraw();
            templisptickPaint.canvasMat.SetFloat("_BlendSrc", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            templisptickPaint.canvasMat.SetFloat("_BlendDst", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            lisptickPaint.isErase = false;
            templisptickPaint.canvasMat.SetFloat("_on", 0);
            lisptickPaint.ClickDraw(Camera.main.WorldToScreenPoint(templisptickPaint.transform.position), Camera.main, lisptickPaint.renderTexture, 1, templisptickPaint.canvasMat);
            templisptickPaint.ClearCanvas();
        }
        }
    }
    public void ChangeLipstickColor(GameObject go)
    {
        // Takes the text after the last underscore of the button's name and adds one. For example,
        // "Color_3" loads "Level3/lipstick/4.png". A name with no underscore is parsed whole, and
        // non-numeric text makes int.Parse throw a FormatException.
        var content = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1)) + 1;
        StartCoroutine(LoadTexture(string.Format("Level3/lipstick/{0}.png", content), (obj) =>
        {
            // The same source texture goes to both painters, so the preview stroke and the
            // committed stroke use the same colour.
            lisptickPaint.sourceTexture = obj;
            templisptickPaint.sourceTexture = obj;
        }));
        GamePageManager.gamePageInstance.SetSounds(new string[] { "lv1/good_job", "lv1/perfect", "lv1/great", "lv1/sparkling" });
        GamePageManager.gamePageInstance.PlayRandomSound();
    }
    public void ChangeMouthstickColor(GameObject go)
    {
        var content = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1)) + 1;
        StartCoroutine(LoadTexture(string.Format("Level3/mouthstick/{0}.png", content), (obj) =>
        {
            // Uses the same texture slots as the default "Level3/temp.png" loaded in OnStart,
            // replacing the temporary mask and the main blend texture.
            templisptickPaint.canvasMat.SetTexture("_MaskTex", obj);
            lisptickPaint.canvasMat.SetTexture("_BlendTex",obj);
           
        }));
        GamePageManager.gamePageInstance.SetSounds(new string[] { "lv1/good_job", "lv1/perfect", "lv1/great", "lv1/sparkling" });
        GamePageManager.gamePageInstance.PlayRandomSound();
    }
    public void ChangeMouthPaster(GameObject go)
    {
        var content = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1)) + 1;
        // An index of 9, such as from a name ending "_8", hides the sticker and clears its sprite
        // instead of loading a file.
        if(content == 9)
        {
            mouthSitck.enabled = false;
            mouthSitck.sprite = null;
        }
        else
        {
            StartCoroutine(LoadSpriteAndReplace(string.Format("Level3/lipTie/{0}.png", content), mouthSitck));
        }
    }
    protected override void OnClose()
    {
        // The sound counter is reset on close as well as in OnStart, so each visit starts counting
        // afresh.
        base.OnClose();
        GamePageManager.gamePageInstance.ResetSoundRandCount();
        MakeupPageManager.Instance.gameViewController.RefreshMouthStyle(this);
    }
}

/*
 * Runs a makeup mini-game scene. It loads the starting hair textures and sprites, then reacts to
 * callbacks from drag tools dropped on face zones. A hover on a zone moves the tool through four
 * points under that zone and sends it back. When the tool's return tween ends, the scene opens an
 * icon bar or a popup. The popup's choices come back through RefreshEyeStyle or RefreshMouthStyle.
 * The first success for each step sets a STEP flag on MakeupPageManager and calls
 * CheckLevelComplete; later repeats only play a sound. m_doAnimation is set while a zone path
 * runs, and ZoomIn does nothing while it is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class MakeupGameViewController : BaseView
{

	[Space]public SpriteRenderer bg;
	public Transform bella;
	/// <summary>
	/// Scaled and moved by ZoomOutHead and ZoomIn to zoom the view on the head.
	/// </summary>
	public Transform container;
	public Material bellaMat1;
	public MeshRenderer serenaMesh;

	[Header("头发部分")]
	public Transform[] hairs;
	/// <summary>
	/// Painter for the hair colour; ChangeHairColor swaps its sourceTexture.
	/// </summary>
	public RenderTexturePainter hair;

	/// <summary>
	/// Counts OnHoverHair calls. Every 70th call advances m_hairShowIndex and the count restarts at
	/// 0.
	/// </summary>
	int m_hoverHairTick;
	/// <summary>
	/// Hair stage shown so far; stages 1 to 4 swap sprites, and stage 4 retires the tool.
	/// </summary>
	int m_hairShowIndex = 0;

	[Header("眼睛部分")]
	public RenderTexturePainter leftEyeShadow;
	public RenderTexturePainter rightEyeshadow;
	public SpriteRenderer leftEyelash;
	public SpriteRenderer rightEyelash;
	public SpriteRenderer leftSticker;
	public SpriteRenderer rightSticker;
	public SpriteRenderer cloth;
	public SpriteRenderer lipTiezhi;

	[Header("腮红部分")]
	public SpriteRenderer blusher;

	[Header("嘴巴部分")]
	public RenderTexturePainter lipstickCanvas;

	[Header("工具")]
	public GameObject hairColorTool;
	public Material AnimMat;
	public MeshRenderer quad;

    /// <summary>
    /// True while a blusher, eyeshadow or mouth path tween runs. Each tween's completion callback
    /// clears it before calling ZoomIn, so ZoomIn can run then.
    /// </summary>
    bool m_doAnimation;

    public void Showbella()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // A zero duration makes the move finish at once, so the ease has no visible effect.
        bella.DOLocalMoveX(0, 0).SetEase(Ease.OutBack);
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        // 原始头发加载
        hair.sourceTexture = loadedTexture2D["Level3/haircolor/1.png"];//资源中需要首先加载的原始贴图
        // Init runs after sourceTexture is set, so the painter starts from the first hair colour
        // texture.
        hair.Init();

        // hairs[0] uses the numbered sprites and hairs[1] the "hairN" sprites; OnHoverHair swaps
        // both with the same index.
        hairs[0].GetComponent<SpriteRenderer>().sprite = loadedSprite["Level3/hair/1.png"];//首先加载的头发结果
        hairs[1].GetComponent<SpriteRenderer>().sprite = loadedSprite["Level3/hair/hair1.png"];//首先加载的头发结果

        // 口红贴图更换
        StartCoroutine(LoadTexture("Level3/kouhong.png", delegate (Texture2D obj)
        {
            quad.material.mainTexture = obj;//口红的光效
        }));
        Showbella();
    }

    public void ZoomOutHead()
    {
        m_doAnimation = false;
        // Both tweens share duration and ease, so scale and position arrive together.
        container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
        container.DOLocalMove(new Vector3(-0.31f, -2.64f, 0f), 0.4f).SetEase(Ease.OutQuart);
    }

    public void ZoomIn()
    {
        // Skipped while a zone path plays.
        if(!m_doAnimation)
        {
            container.DOScale(1, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuart);
        }
       
    }


    #region 头发部分

    public void OnHoverHair(CollisionTriggerTool tool)
    {
        m_hoverHairTick++;
        // Example: the 70th call sets the index to 1 and loads hair/hair2.png and hair/2.png. The
        // 280th call reaches stage 4.
        if (m_hoverHairTick == 70)
        {
            m_hairShowIndex++;

            m_hoverHairTick = 0;

            // Indexes above 4 do nothing. The collider is destroyed at stage 4, so hovers normally
            // stop there.
            if (m_hairShowIndex <= 4)
            {
				MakeupPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.36f, 1.21f, 0);
                MakeupPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");

                string path = string.Format("Level3/hair/hair{0}.png", m_hairShowIndex + 1);
                StartCoroutine(LoadSpriteAndReplace(path, hairs[1].GetComponent<SpriteRenderer>()));

                string path2 = string.Format("Level3/hair/{0}.png", m_hairShowIndex + 1);
                if (m_hairShowIndex < 5)
                {
                    StartCoroutine(LoadSpriteAndReplace(path2, hairs[0].GetComponent<SpriteRenderer>()));
                }

                // At the last stage, the tool's return tween triggers OnTool1Back and the tool
                // loses its collider and drag voice.
                if (m_hairShowIndex == 4)
                {
                    // Removing before adding keeps a single subscription even if this runs twice.
                    tool.drager.OnTweenOverAction -= OnTool1Back;
                    tool.drager.OnTweenOverAction += OnTool1Back;
                    tool.startDragVoicePath = null;
                    Destroy(tool.currentCollider);
                }
            }
        }
    }

    void OnTool1Back(UGUIDrag drager)
    {
        // Unsubscribes first so the handler runs once per subscription.
        drager.OnTweenOverAction -= OnTool1Back;

        // The first call unlocks the hair colour tool: it enables its drag and sets its Image to
        // opaque white.
        if (!MakeupPageManager.Instance.STEP_1)
        {
            MakeupPageManager.Instance.quanpingParticle.Play();
			MakeupPageManager.Instance.STEP_1 = true;
			MakeupPageManager.Instance.CheckLevelComplete(true);

            AudioManager.Instance.PlaySoundEffect("UI/magic");
			MakeupPageManager.Instance.togetherParticle.transform.position = new Vector3(-2.84f,1.05f,0);
			MakeupPageManager.Instance.togetherParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/shiny");
			hairColorTool.GetComponent<UGUIDrag>().enabled = true;
			hairColorTool.GetComponent<Transform>().Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
		}
    }

    public void OnHairLightComplete(ScribbleTool tool)
    {
		// Marks the scribble as complete and hooks the drop and return events of the same drag
		// tool.
		tool.painterCanvas.ShowScribbleComplete();
        UGUIDrag drager = tool.drager;
        // Remove-then-add stops duplicate handlers if this completion fires more than once.
        drager.OnEndDragAction -= OnColorHairToolEndDrag;
        drager.OnEndDragAction += OnColorHairToolEndDrag;

        drager.OnTweenOverAction -= OnColorHairToolTweenBack;
        drager.OnTweenOverAction += OnColorHairToolTweenBack;

        //移除画笔提示
        if (tool.draggingTip)
        {
            tool.draggingTip.SetActive(false);
            tool.draggingTip = null;
        }


		MakeupPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.36f, 1.21f, 0);
        MakeupPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        tool.startDragVoicePath = null;
    }

    void OnColorHairToolEndDrag(UGUIDrag drager, UnityEngine.EventSystems.PointerEventData arg2)
    {
        drager.OnEndDragAction -= OnColorHairToolEndDrag;
        // On drop, input is blocked and the tool switches from scribbling to collision mode.
        // OnColorHairToolTweenBack removes the block once the tool has returned.
        BlockLayer.Show("BlockLayer2");
        drager.GetComponent<ScribbleTool>().enabled = false;
        drager.GetComponent<CollisionTriggerTool>().enabled = true;
    }

    void OnColorHairToolTweenBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnColorHairToolTweenBack;
        BlockLayer.Remove(0f);
		// Once the tool is back, the hair colour icon bar opens.
		MakeupPageManager.Instance.uiController.ShowSecondBar(MakeupPageManager.Instance.uiController.colorHairIcons);
    }

    public void ChangeHairColor(GameObject go)
    {
        // Example: a name ending "_2" gives "2", then 3, so the path is "Level3/haircolor/3.png".
        // With no underscore the whole name is parsed, and a non-numeric name makes int.Parse
        // throw.
        int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1)) + 1;
        string path = "Level3/haircolor/" + index + ".png";

        StartCoroutine(LoadTexture(path, delegate (Texture2D tex)
        {
            // The painter's source texture changes only when the coroutine finishes loading.
            hair.sourceTexture = tex;
        }));

        GamePageManager.gamePageInstance.SetSounds(new string[] { "lv1/nice", "lv1/satisfying", "lv1/amazing" });
        GamePageManager.gamePageInstance.PlayRandomSound();

        // The first call sets STEP_2 and plays "magic"; later calls play "shiny".
        if (!MakeupPageManager.Instance.STEP_2)
        {
            MakeupPageManager.Instance.quanpingParticle.Play();
			MakeupPageManager.Instance.STEP_2 = true;
			MakeupPageManager.Instance.CheckLevelComplete(true);

            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }

        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
    }

    public void OnHoverHairLight(CollisionTriggerTool tool)
    {
        // The tool and its dragging are turned off so the scripted path is not disturbed.
        tool.enabled = false;
        tool.SetDragEnable(false);

        Sequence sq = DOTween.Sequence();

        // The zone collider needs at least four child transforms; GetChild throws if there are
        // fewer.
        Transform tran = tool.currentCollider.transform;
        // Four 0.4 second legs give a 1.6 second path through the zone's points.
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(0).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(1).position, 0.4f));

        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(2).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(3).position, 0.4f));
        sq.Play();
        BlockLayer.Show("BlockLayer2");
        sq.OnComplete(delegate ()
        {
            // The handler is subscribed before BackPosition is called, so the return is handled by
            // OnLightToolBack.
            tool.drager.OnTweenOverAction -= OnLightToolBack;
            tool.drager.OnTweenOverAction += OnLightToolBack;

            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
            m_doAnimation = false;
        });
    }

    void OnLightToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnLightToolBack;
        BlockLayer.Remove(0f);
		MakeupPageManager.Instance.uiController.ShowSecondBar(MakeupPageManager.Instance.uiController.colorHairIcons);
    }
    #endregion

    #region 腮红部分
    public void OnHoverBlusherZone(CollisionTriggerTool tool)
    {
        // While this is set, ZoomIn calls during the path are ignored.
        m_doAnimation = true;
        tool.enabled = false;
        tool.SetDragEnable(false);

        Sequence sq = DOTween.Sequence();

        Transform tran = tool.currentCollider.transform;
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(0).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(1).position, 0.4f));

        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(2).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(3).position, 0.4f));
        sq.Play();

        BlockLayer.Show("BlockLayer2");
        sq.OnComplete(delegate ()
        {
            tool.drager.OnTweenOverAction -= OnBlusherToolBack;
            tool.drager.OnTweenOverAction += OnBlusherToolBack;
            
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
            m_doAnimation = false;
            // Runs after the flag is cleared, so the zoom back to scale 1 actually happens.
            ZoomIn();
        });
    }

    void OnBlusherToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnBlusherToolBack;
        BlockLayer.Remove(0f);
		MakeupPageManager.Instance.uiController.ShowSecondBar(MakeupPageManager.Instance.uiController.blusherIcons);
    }

    #endregion

    #region 眼影部分
    public void OnHoverEyeshadowZone(CollisionTriggerTool tool)
    {
        m_doAnimation = true;
        tool.enabled = false;
        tool.SetDragEnable(false);

        Sequence sq = DOTween.Sequence();

        Transform tran = tool.currentCollider.transform;
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(0).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(1).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(2).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(3).position, 0.4f));
        sq.Play();

        BlockLayer.Show("BlockLayer2");
        sq.OnComplete(delegate ()
        {
            tool.drager.OnTweenOverAction -= OnEyeShadowToolBack;
            tool.drager.OnTweenOverAction += OnEyeShadowToolBack;

            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
            m_doAnimation = false;
            ZoomIn();
        });
    }

    void OnEyeShadowToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnEyeShadowToolBack;
        BlockLayer.Remove(0f);
        // Opens the eye popup with the tool's drag target; its result comes back through
        // RefreshEyeStyle.
        BasePopUp.Show<MakeupEyePopupController>("MakeupEyePopup", drager.dragTarget);
    }

    public void RefreshEyeStyle(MakeupEyePopupController ctr)
    {
        // Both painters are initialised lazily before their canvas materials are touched.
        if(!rightEyeshadow.isInited)
        {
            rightEyeshadow.Init();
        }
        if(!leftEyeShadow.isInited)
        {
            leftEyeShadow.Init();
        }

        // Any existing canvas texture is destroyed before both eyes are pointed at the popup's
        // texture.
        if(leftEyeShadow.canvasMat.mainTexture != null)
        {
            Destroy(leftEyeShadow.canvasMat.mainTexture);
        }

        if(rightEyeshadow.canvasMat.mainTexture != null)
        {
            Destroy(rightEyeshadow.canvasMat.mainTexture);
        }

        leftEyeShadow.canvasMat.mainTexture = ctr.eyeshadowPaint.canvasMat.mainTexture;
        rightEyeshadow.canvasMat.mainTexture = ctr.eyeshadowPaint.canvasMat.mainTexture;

        // Sets the shader's source blend factor to source alpha.
        leftEyeShadow.canvasMat.SetFloat("_BlendSrc", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        rightEyeshadow.canvasMat.SetFloat("_BlendSrc", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);

        // Both eyes take the same mask, sticker and eyelash sprites from the popup.
        leftEyeShadow.maskTexture = ctr.eyeshadowPaint.maskTexture;
        rightEyeshadow.maskTexture = ctr.eyeshadowPaint.maskTexture;

        leftSticker.sprite = ctr.stick.sprite;
        rightSticker.sprite = ctr.stick.sprite;

        leftEyelash.sprite = ctr.eyelash.sprite;
        rightEyelash.sprite = ctr.eyelash.sprite;

		if (!MakeupPageManager.Instance.STEP_3)
        {
            MakeupPageManager.Instance.quanpingParticle.Play();
			MakeupPageManager.Instance.STEP_3 = true;
			MakeupPageManager.Instance.CheckLevelComplete(true);

            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }

        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
		// The particles play at the eye area on every call.
		MakeupPageManager.Instance.togetherParticle.transform.position = new Vector3(0.27f, 2.91f, 0);
		MakeupPageManager.Instance.togetherParticle.Play();
    }
    #endregion

    #region 唇部部分
    public void OnHoverMouthZone(CollisionTriggerTool tool)
    {
        m_doAnimation = true;
        tool.SetDragEnable(false);
        tool.enabled = false;
        Sequence sq = DOTween.Sequence();

        Transform tran = tool.currentCollider.transform;
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(0).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(1).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(2).position, 0.4f));
        sq.Append(tool.drager.dragTarget.DOMove(tran.GetChild(3).position, 0.4f));
        sq.Play();
        BlockLayer.Show("BlockLayer2");

        sq.OnComplete(delegate ()
        {
            tool.drager.OnTweenOverAction -= OnLipstickToolBack;
            tool.drager.OnTweenOverAction += OnLipstickToolBack;

            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
            m_doAnimation = false;
            ZoomIn();
        });
    }

    void OnLipstickToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnLipstickToolBack;
        BlockLayer.Remove(0f);
        // The mouth popup's result comes back through RefreshMouthStyle.
        BasePopUp.Show<MakeupLisptickPopupController>("MakeupMouthPopup", drager.dragTarget);
    }

    public void RefreshMouthStyle(MakeupLisptickPopupController ctr)
    {
        // Replaces quad's whole material with the popup's canvas material, so the texture set in
        // PreLoadComplete no longer applies.
        quad.material = ctr.lisptickPaint.canvasMat;

        // The sticker is copied only when the popup's renderer has a sprite and is enabled;
        // otherwise the previous lipTiezhi sprite stays.
        if(ctr.mouthSitck.sprite && ctr.mouthSitck.enabled)
        {
            lipTiezhi.sprite = ctr.mouthSitck.sprite;
        }

        // STEP_5 is also set by FaceMaskComplete; whichever of the two runs first claims the step.
        if (!MakeupPageManager.Instance.STEP_5)
        {
            MakeupPageManager.Instance.quanpingParticle.Play();
			MakeupPageManager.Instance.STEP_5 = true;
			MakeupPageManager.Instance.CheckLevelComplete(true);

            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }

        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
		MakeupPageManager.Instance.togetherParticle.transform.position = new Vector3(0.27f, 2.91f, 0);
        MakeupPageManager.Instance.togetherParticle.Play();
    }
    #endregion

    public void ChangeBlusher(GameObject go)
    {
        // Same name rule as ChangeHairColor: a name ending "_0" loads "Level3/blusher/1.png".
        int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1)) + 1;
        StartCoroutine(LoadSpriteAndReplace(string.Format("Level3/blusher/{0}.png", index), blusher));

        GamePageManager.gamePageInstance.SetSounds(new string[] { "lv1/perfect", "lv1/amazing", "lv1/stunning" });
        GamePageManager.gamePageInstance.PlayRandomSound();

        // "shiny" plays and particles show on every call. Only the first call also sets STEP_4 and
        // plays "magic".
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
		MakeupPageManager.Instance.togetherParticle.transform.position = new Vector3(1.16f, 0.49f, 0);
		MakeupPageManager.Instance.togetherParticle.Play();
        if (!MakeupPageManager.Instance.STEP_4)
        {
            MakeupPageManager.Instance.quanpingParticle.Play();
			MakeupPageManager.Instance.STEP_4 = true;
            
			MakeupPageManager.Instance.CheckLevelComplete(true);

            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }

        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
    }

    public IEnumerator LoadTextureAndReplace(string url, string slotName)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        // The coroutine waits for the request to finish; a null or empty error counts as success.
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                // Clamp wrapping stops edge pixels repeating. The texture goes onto a new
                // Sprites/Default material assigned to serenaMesh.
                tex.wrapMode = TextureWrapMode.Clamp;
                Material material = new Material(Shader.Find("Sprites/Default"));
                material.mainTexture = tex;
                serenaMesh.material = material;
            }
               
        }
        // Dispose runs whether or not the load succeeded.
        www.Dispose();
    }

	/// <summary>
	/// Only while STEP_5 is unset, plays the "mask" state on the first Animator under bella, then
	/// marks the step done.
	/// </summary>
	public void FaceMaskComplete()
	{
        //通过进度
		if (!MakeupPageManager.Instance.STEP_5)
    	{
        	bella.GetComponentInChildren<Animator>().Play("mask");
        	AudioManager.Instance.PlaySoundEffect("lv1/trendystyle");
			MakeupPageManager.Instance.quanpingParticle.Play();
			MakeupPageManager.Instance.STEP_5 = true;
			MakeupPageManager.Instance.CheckLevelComplete(true);

			AudioManager.Instance.PlaySoundEffect("UI/magic");
        }

	}
}

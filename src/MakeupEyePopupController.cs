/*
 * Runs an eye-makeup popup in which one of three tool bars is shown at a time in a shared scroll
 * area. While the eyeshadow bar is active, dragging paints eyeshadow. The item handlers swap the
 * sprites for sticker, eyelash and decoration. Each frame of a drag, Update draws into a temporary
 * painter, stamps that stroke onto the main eyeshadow canvas and clears the temporary one. The
 * selection handlers turn the GameObject name into a resource index, load the resource
 * asynchronously and play a random praise sound. OnClose passes the popup to the game view through
 * RefreshEyeStyle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class MakeupEyePopupController : BasePopUp
{
	[Space] public Transform eyeContainer;
	public RectTransform secondContent;
	public RectTransform eyeShadowIcon;
	public RectTransform eyeshadowStickercolorIcons;
	public RectTransform eyelashIcons;
	public RenderTexturePainter eyeshadowPaint;
	public RenderTexturePainter tempeyeshadowPaint;
	public Image head;
	public SpriteRenderer eye;
	public SpriteRenderer stick;
	public SpriteRenderer eyelash;
	public SpriteRenderer deco;
	public RectTransform handTip;
	public RectTransform cur_eyelashItem;
	public RectTransform cur_stickItem;

	void Awake ()
    {
		// The bars start hidden; ShowSecondBar activates one at a time, and ClearSecondBarContent
		// hides the previous one.
		eyeShadowIcon.gameObject.SetActive (false);
		eyeshadowStickercolorIcons.gameObject.SetActive (false);
		eyelashIcons.gameObject.SetActive (false);
	}

	protected override void OnUnlockContents ()
    {
		UnlockToolIcons (eyeShadowIcon);
		UnlockToolIcons (eyeshadowStickercolorIcons);
		UnlockToolIcons (eyelashIcons);
    }
    protected override IEnumerator Start ()
    {
		return base.Start ();
    }
	protected override void OnStart ()
    {
		base.OnStart ();
		eyeshadowPaint.Init ();
		tempeyeshadowPaint.Init ();
		StartCoroutine (LoadSpriteAndReplace ("Level3/eyelash/0.png", eyelash));
		// The main canvas brush is tied to 90% of the temporary brush, so a scale of 1.0 gives
		// 0.9; Update uses the main canvas brush for its erase pass.
		eyeshadowPaint.brushScale = tempeyeshadowPaint.brushScale * 0.9f;
    }

	protected override void OnShow ()
	{
		base.OnShow ();
		ShowSecondBar (eyeShadowIcon);
	}

	public void ShowSecondBar (RectTransform bar)
	{
		// Only the first child of secondContent counts as the current bar, so it must be cleared
		// before a new one is parented.
		ClearSecondBarContent ();
		bar.gameObject.SetActive (true);
		bar.SetParent (secondContent);
		bar.localScale = Vector3.one;
		// The bar starts 30% of its width to the right, so a width of 1000 starts at x=300, then
		// slides to 0 with an overshoot.
		bar.anchoredPosition = new Vector2 (bar.sizeDelta.x * 0.3f, 0f);
		secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
		secondContent.anchoredPosition = Vector2.zero;
		// Stops any slide still running from an earlier show, so two tweens never fight over the
		// position.
		bar.DOKill ();
		bar.DOAnchorPosX (0f, 1f).SetDelay (0.1f).SetEase (Ease.OutBack);

		// Painting eyeshadow disables every collider under the eye, including inactive ones, so
		// they don't catch the drag; the other bars enable them again.
		if (bar == eyeShadowIcon) {
			foreach (var col in eyeContainer.GetComponentsInChildren<Collider2D>(true)) {
				col.enabled = false;
			}
			if(handTip)
			{
				handTip.gameObject.SetActive (true);
				// The hint moves by (50,50) over four loops of 0.85 s and is then destroyed;
				// Unity's destroyed-object check makes later handTip tests false, so it shows only
				// once.
				handTip.DOAnchorPos (handTip.anchoredPosition + new Vector2 (50f, 50f), 0.85f).SetLoops (4).OnComplete (delegate {
					GameObject.Destroy (handTip.gameObject);
				});
			}
		} else {
			foreach (var col in eyeContainer.GetComponentsInChildren<Collider2D>(true)) {
				col.enabled = true;
			}
			if(handTip)
			{
				GameObject.Destroy (handTip.gameObject);
			}
		}
	}

	void ClearSecondBarContent ()
	{
		if(secondContent.childCount > 0)
		{
			var child = secondContent.GetChild(0) as RectTransform;
			// The old bar goes back under the popup, is moved off-screen to (2000,2000) and is
			// hidden, so ShowSecondBar can reuse it.
			child.SetParent (transform);
			child.anchoredPosition = new Vector2 (2000f, 2000f);
			child.gameObject.SetActive (false);
		}
	}
	void Update ()
    {
		// While the purchase popup exists, no painting happens.
		if (IapPopUp.Instance != null)
			return;
		if (secondContent.childCount > 0 && secondContent.GetChild (0) == eyeShadowIcon) {
			if (Input.GetMouseButtonDown (0)) {
				eyeshadowPaint.penMat.SetFloat ("_Cutoff", 0.99f);
				tempeyeshadowPaint.penMat.SetFloat ("_Cutoff", 0.99f);
			}
			if (Input.GetMouseButton (0)) {
				// Per frame, the main canvas is erased under the cursor and the stroke is drawn
				// into the temporary canvas with alpha blending. The blend is set back to One/Zero
				// before ClickDraw stamps the temporary canvas onto the main one, using that same
				// material at the painter's screen position.
				eyeshadowPaint.isErase = true; 
				tempeyeshadowPaint.canvasMat.SetFloat ("_BlendSrc", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
				tempeyeshadowPaint.canvasMat.SetFloat ("_BlendDst", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				eyeshadowPaint.Drawing (Input.mousePosition);
				tempeyeshadowPaint.Drawing ( Input.mousePosition);
				tempeyeshadowPaint.canvasMat.SetFloat ("_BlendSrc", (int)UnityEngine.Rendering.BlendMode.One);
				tempeyeshadowPaint.canvasMat.SetFloat ("_BlendDst", (int)UnityEngine.Rendering.BlendMode.Zero);
				eyeshadowPaint.isErase = false;

					eyeshadowPaint.ClickDraw (Camera.main.WorldToScreenPoint (tempeyeshadowPaint.transform.position), Camera.main, eyeshadowPaint.renderTexture, 1, tempeyeshadowPaint.canvasMat);
				// Clearing the temporary canvas every frame keeps a stroke from being stamped onto
				// the main canvas twice.
				tempeyeshadowPaint.ClearCanvas ();
			} else if (Input.GetMouseButtonUp (0)) {
				eyeshadowPaint.EndDraw ();
				tempeyeshadowPaint.EndDraw ();
			}
		}
    }

	public void ChangeEyeshadowColor (GameObject go)
	{
		// The index is the number after the last underscore plus one, so "item_2" loads
		// "Level3/eyeshadow/3.png". A name with no numeric suffix makes int.Parse throw.
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1))+1;
		StartCoroutine (LoadTexture (string.Format ("Level3/eyeshadow/{0}.png",index), (obj) => {
			// Both painters share one source texture, so the temporary stroke and the composited
			// result match.
			eyeshadowPaint.sourceTexture = obj;
			tempeyeshadowPaint.sourceTexture = obj;
		}));	

		// The sound pool is replaced on each selection, and then one sound is picked from it.
		GamePageManager.gamePageInstance.SetSounds (new string[] {
			"lv1/good_job",
			"lv1/perfect",
			"lv1/great",
			"lv1/sparkling"
		});
		GamePageManager.gamePageInstance.PlayRandomSound ();
	}

	public void ChangeEyeStickColor (GameObject go)
	{
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1))+1;
		StartCoroutine (LoadSpriteAndReplace (string.Format ("Level3/deco/{0}.png", index), stick));
		// Kept so that ResetMakeupEye can switch this item's Toggle off.
		cur_stickItem = go.GetComponent<RectTransform>();
		GamePageManager.gamePageInstance.SetSounds (new string[] {
			"lv1/good_job",
			"lv1/perfect",
			"lv1/great",
			"lv1/sparkling"
		});
		GamePageManager.gamePageInstance.PlayRandomSound ();
	}

	public void ChangeEyelash (GameObject go)
	{
		// Because of the +1, a name ending in "_0" maps to 1.png, which leaves 0.png as the
		// default eyelash loaded in OnStart and in ResetMakeupEye.
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1))+1;
		StartCoroutine (LoadSpriteAndReplace (string.Format ("Level3/eyelash/{0}.png", index), eyelash));
		cur_eyelashItem = go.GetComponent<RectTransform>();
		GamePageManager.gamePageInstance.SetSounds (new string[] {
			"lv1/good_job",
			"lv1/perfect",
			"lv1/great",
			"lv1/sparkling"
		});
		GamePageManager.gamePageInstance.PlayRandomSound ();
	}

	public void ChangeDeco (GameObject go)
	{
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1))+1;
		// The decoration item is not tracked, so ResetMakeupEye leaves both the deco sprite and
		// its toggle as they are.
		StartCoroutine (LoadSpriteAndReplace (string.Format ("Level3/eyelashDeco/{0}.png", index), deco));
		GamePageManager.gamePageInstance.SetSounds (new string[] {
			"lv1/good_job",
			"lv1/perfect",
			"lv1/great",
			"lv1/sparkling"
		});
		GamePageManager.gamePageInstance.PlayRandomSound ();
	}

	public void ResetMakeupEye ()
	{
		eyeshadowPaint.ResetCanvas ();
		// Destroys the current sticker sprite itself, leaving the stick renderer with nothing to
		// draw.
		UnityEngine.Object.DestroyImmediate (stick.sprite, false);
		StartCoroutine (LoadSpriteAndReplace ("Level3/eyelash/0.png", eyelash));
		// These are Unity null checks, so an item that was never selected or has been destroyed is
		// skipped.
		if (cur_eyelashItem) {
			cur_eyelashItem.GetComponent<Toggle> ().isOn = false;
		}
		if (cur_stickItem) {
			cur_stickItem.GetComponent<Toggle> ().isOn = false;
		}
	}
	protected override void OnClose ()
	{
		base.OnClose ();
		// Passes this popup so the game view can read the finished eye sprites and canvas.
		GamePageManager.gamePageInstance.ResetSoundRandCount ();
		MakeupPageManager.Instance.gameViewController.RefreshEyeStyle (this);
	}
}

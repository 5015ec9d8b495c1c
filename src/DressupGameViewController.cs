/*
 * Runs the dress-up scene: a measuring stage, then item stages driven by dragged tools. ShowPoint
 * reveals the current step's start point. OnHoverMeasure counts the points the measuring tool
 * touches. The first touch anchors the measure bar, and Update then stretches and rotates the bar
 * toward the tool. The second touch advances m_Step and types a score line, then either sets up
 * the next step or, after the last one, waits for the tool's return tween to call Tool1Complete.
 * The other hover handlers send a tool home and open a popup when it arrives; each Complete method
 * sets a page-manager flag and swaps sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class DressupGameViewController : BaseView {

	[Space]
	public Transform serena;
	/// <summary>
	/// Init replaces its main texture with one from the preloaded textures, so Init must run after
	/// preload.
	/// </summary>
	public Material serenaMat;

	/// <summary>
	/// Each child is one measuring step: child 0 is the start point, with a SpriteRenderer and a
	/// BoxCollider2D, and child 1 is the end point. The child count is the number of measurements.
	/// </summary>
	public Transform steps;
	public Transform tip;
    public UGUIDrag tool1;
    public Transform [] tools;
	public float offsetX;
	public float offsetY;
	public Transform[] cloth;
	public Transform[] shoes;
	public Transform[] top;
	public Transform flower;
	public Transform necklace;
	public RectTransform measure;

	/// <summary>
	/// Index of the next measuring step, which is also the number of steps finished; ShowPoint
	/// reads steps.GetChild(m_Step).
	/// </summary>
	private int m_Step = 0;
	private Sequence m_tipSeq;
	/// <summary>
	/// Points touched in the current step: 1 after the start point, reset to 0 on the second touch.
	/// </summary>
	private int m_point = 0;
	/// <summary>
	/// Only ShowPoint sets this, and ShowTip dereferences it, so ShowPoint must run before the
	/// first hover.
	/// </summary>
	private Transform m_curStep;
	/// <summary>
	/// While true, Update stretches the measure bar from m_prePos to the tool.
	/// </summary>
	private bool m_drawing = false;
	private Vector3 m_prePos = Vector3.zero;
	private Vector3 m_curPos = Vector3.zero;

	void Awake(){
	}

	public void Init(){
		serenaMat.mainTexture = loadedTexture2D["Level2/model.png"];
	}
	
	protected override void PreLoadComplete(){
		base.PreLoadComplete ();
	}

	public void ShowSerena(){
		serena.DOLocalMoveX (2.3f, 0.3f);
		DressupPageManager.Instance.uiController.ShowScoreBoard ();
	}

	/// <summary>
	/// Resets the bar to zero width and no rotation, and clears both positions so Update cannot
	/// size the bar against a stale anchor.
	/// </summary>
	public void Tool1Begin(){
		measure.sizeDelta = new Vector2 (0, 20);
        tool1.dragTarget.rotation = Quaternion.Euler(Vector3.zero);
        measure.rotation = tool1.dragTarget.rotation;
		m_prePos = Vector3.zero;
		m_curPos = Vector3.zero;
	}
	
	public void OnHoverMeasure(CollisionTriggerTool tool){
		// currentCollider is the point just touched; its collider is disabled at the end of this
		// method so the same point cannot be counted twice.
		Transform mTrans = tool.currentCollider.transform;
		SpriteRenderer mSpriteRenderer = mTrans.GetComponent<SpriteRenderer>();

		// Cyan marks a touched point; ShowPoint sets it back to white.
		mSpriteRenderer.color = new Color(0, 1,1, 1);
		m_point++;
		m_drawing = true;
		if (m_point == 1) {
			m_prePos = tool.currentCollider.transform.position;
			measure.gameObject.SetActive (true);
			measure.transform.position = m_prePos;
		}
		// Runs on every touch, so the hint restarts from the current step's start point.
		ShowTip ();
		if (m_point == 2) {
			m_point = 0;
			m_Step++;
			m_drawing = false;
			AudioManager.Instance.PlaySoundEffect ("Level2/Great");
			tool.SetDragEnable (false);
			DressupPageManager.Instance.uiController.ShowScore (m_Step);
			if (m_tipSeq != null) {
				m_tipSeq.Kill ();
			}
			tip.gameObject.SetActive (false);
			// Example: with five step children, the fifth completed measurement makes m_Step 5 and
			// ends the measuring stage.
			if (m_Step == steps.childCount) {
				tool.drager.BackPosition ();
				measure.gameObject.SetActive (false);
				for (int i = 0; i < steps.childCount; i++) {
					Transform step = steps.GetChild (i);
					step.gameObject.SetActive (false);
				}
				// Tool1Complete runs only after BackPosition's tween finishes, and then
				// unsubscribes itself.
				tool.drager.OnTweenOverAction += Tool1Complete;
			} else {
				// Input stays blocked while the bar and the tool blink for 0.8 seconds.
				BlockLayer.Show ("BlockLayer2");
				Sequence lineSeq = DOTween.Sequence ();
				lineSeq.AppendCallback (delegate {
					measure.GetComponent<Animator>().Play("blink");
					tool1.GetComponent<Animator>().Play("blink");
				});
				lineSeq.AppendInterval (0.8f);
				lineSeq.AppendCallback (delegate {
					tool.drager.BackPosition ();
					BlockLayer.Remove (0f);
					measure.gameObject.SetActive (false);
					// Invoke finds the method by its name, so ShowPoint must keep that name; the
					// 0.6 second delay lets the tool head home first.
					Invoke ("ShowPoint", 0.6f);
					tool.SetDragEnable (true);
				});
				lineSeq.Play ();
			}
			// The particle plays at the same world position for every measurement.
			DressupPageManager.Instance.togetherParticle.transform.position = new Vector3 (0f, .5f, 0f);
			DressupPageManager.Instance.togetherParticle.Play ();
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");
		}
		tool.currentCollider.enabled = false;
	}

	/// <summary>
	/// Cancels an unfinished measurement. It stops the hint, hides the bar and both points of every
	/// step, and zeroes the point count and positions, but leaves m_Step unchanged.
	/// </summary>
	public void Tool1End(){
		if (m_tipSeq != null) {
			m_tipSeq.Kill ();
		}
		tip.gameObject.SetActive (false);
		m_point = 0;
		m_drawing = false;
		measure.gameObject.SetActive (false);
		m_prePos = Vector3.zero;
		m_curPos = Vector3.zero;

		for (int i = 0; i < steps.childCount; i++) {
			Transform step = steps.GetChild (i);
			step.GetChild (0).gameObject.SetActive(false);
			step.GetChild (1).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs once the tool has returned after the last measurement.
	/// </summary>
	public void Tool1Complete(UGUIDrag drager){
		drager.OnTweenOverAction -= Tool1Complete;

		DressupPageManager.Instance.uiController.HideScoreBoard ();

		// The flag makes the full-screen effect and the level check happen only on the first
		// completion.
		if (!DressupPageManager.Instance.STEP_1) {
			DressupPageManager.Instance.quanpingParticle.Play ();
			DressupPageManager.Instance.STEP_1 = true;
			DressupPageManager.Instance.CheckLevelComplete (true);
			AudioManager.Instance.PlaySoundEffect ("UI/magic");
		}

		// The measuring tool is disabled, and every other tool is enabled with its image set to
		// opaque white.
		tool1.GetComponent<UGUIDrag> ().enabled = false;
		for (int i = 0; i < tools.Length; i++) {
			Transform t = tools [i];
			t.GetComponent<UGUIDrag> ().enabled =true;
			t.GetComponent<UGUIDrag> ().dragTarget.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Hides both points of every step, then shows, enables and whitens only the start point of
	/// step m_Step, and resets the bar through Tool1Begin. GetChild throws unless m_Step is below
	/// steps.childCount.
	/// </summary>
	public void ShowPoint(){
		for (int i = 0; i < steps.childCount; i++) {
			Transform step = steps.GetChild (i);
			step.GetChild (0).gameObject.SetActive(false);
			step.GetChild (1).gameObject.SetActive(false);
		}
		m_curStep = steps.GetChild (m_Step);
		m_curStep.GetChild (0).gameObject.SetActive(true);
		m_curStep.GetChild (0).GetComponent<BoxCollider2D> ().enabled = true;
		SpriteRenderer mSpriteRenderer = m_curStep.GetChild (0).GetComponent<SpriteRenderer>();
		mSpriteRenderer.color = new Color(1, 1,1, 1);
		Tool1Begin ();
	}

	/// <summary>
	/// Loops a hint sprite forever until killed: it fades in at the start point, glides to the end
	/// point in one second, then fades out.
	/// </summary>
	public void ShowTip(){
		if (m_tipSeq != null) {
			m_tipSeq.Kill ();
		}
		// Reveals the end point so the player sees where to drag.
		m_curStep.GetChild (1).gameObject.SetActive (true);
		tip.gameObject.SetActive(true);
		DOTween.Kill (tip.gameObject);
		SpriteRenderer mSpriteRenderer = tip.GetComponent<SpriteRenderer>();
		mSpriteRenderer.color = new Color(1, 1,1, 0f);
		tip.position = m_curStep.GetChild (0).position;
		m_tipSeq = DOTween.Sequence ();
		m_tipSeq.Append (mSpriteRenderer.DOFade(1f, 0.1f).SetDelay(0.1f));
		// SetEase is chained on the Sequence that Append returns, so it applies to the whole
		// sequence.
		m_tipSeq.Append (tip.DOMove(m_curStep.GetChild (1).position, 1f)).SetEase(Ease.OutSine);
		m_tipSeq.Append (mSpriteRenderer.DOFade(0f, 0.4f));
		m_tipSeq.SetLoops (-1, LoopType.Restart);
	}

	void Update(){
		if (m_drawing) {
			m_curPos = tool1.dragTarget.transform.position;
			m_prePos.z = 0;
			m_curPos.z = 0;

			Vector3 src = Vector3.right;
			Vector3 temp = m_curPos - m_prePos;
			// Turns the bar's local x axis to point from the anchor to the tool, and gives the
			// tool the same rotation.
			measure.rotation = Quaternion.FromToRotation(src, temp);
            tool1.dragTarget.rotation = measure.rotation;
			// Resizing is skipped while the anchor has a zero x or y, which includes its reset
			// value before the first point.
			if (m_prePos.x != 0f &&  m_prePos.y != 0f) {
				// World distance is scaled by 100 into UI units, plus 32 for width. For example, a
				// distance of 1.5 gives width 182 and height 30.
				float d = Vector3.Distance (m_curPos, m_prePos) * 100;
				if (d > 0) {
					measure.sizeDelta = new Vector2 (d + 32, 30);
				}
			}
		}
	}

	/// <summary>
	/// 世界坐标转化为UGUI坐标
	/// </summary>
	/// <param name="worldGo">存在于世界坐标中的游戏对象</param>
	public static Vector3 WorldToUIPoint(Canvas canvas, Transform worldGo){
		//World->Screen
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldGo.position);
		//Screen->World
		Vector3 worldPoint = canvas.worldCamera.ScreenToWorldPoint(screenPoint);
		//World->UGUI
		//canvas.GetComponent<RectTransform>().anchoredPosition3D.z为UI中Z轴坐标的值，
		Vector3 retVec = new Vector3(worldPoint.x, worldPoint.y, canvas.GetComponent<RectTransform>().anchoredPosition3D.z);
		return retVec;
	}

	/// <summary>
	/// Dragging is off while the tool is sent home. The handler is removed before it is added, so
	/// repeated hovers leave only one subscription.
	/// </summary>
	public void OnHoverCloth(CollisionTriggerTool tool){
		tool.SetDragEnable(false);
		tool.drager.BackPosition ();
		tool.drager.OnTweenOverAction -= ClothToolBack;
		tool.drager.OnTweenOverAction += ClothToolBack;
		tool.SetDragEnable(true);
	}

	/// <summary>
	/// Unsubscribes itself so the popup opens once per return, anchored to the tool's transform.
	/// </summary>
	public void ClothToolBack(UGUIDrag drager){
		drager.OnTweenOverAction -= ClothToolBack;
		BasePopUp.Show<ClothPopup>("ClothPopup", drager.transform);
	}

	/// <summary>
	/// The first completion sets STEP_2, plays the full-screen effect and checks the level; later
	/// completions only play a shimmer sound.
	/// </summary>
	public void ClothComplete(){
		if (!DressupPageManager.Instance.STEP_2) {
			DressupPageManager.Instance.quanpingParticle.Play ();
			DressupPageManager.Instance.STEP_2 = true;
			DressupPageManager.Instance.CheckLevelComplete (true);
			AudioManager.Instance.PlaySoundEffect ("UI/magic");
		} else {
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");
		}

		DressupPageManager.Instance.togetherParticle.transform.position = new Vector3 (0.72f, 0.15f, 0f);
		DressupPageManager.Instance.togetherParticle.Play ();	
		// Index 0 holds the current sprite and index 1 the dressed one.
		cloth [0].gameObject.SetActive (false);
		cloth [1].gameObject.SetActive (true);
	
		top [0].gameObject.SetActive (false);
		top [1].gameObject.SetActive (true);
	}

	public void OnHoverDecorate(CollisionTriggerTool tool){
		tool.SetDragEnable(false);
		tool.drager.BackPosition ();
		tool.drager.OnTweenOverAction -= DecorateToolBack;
		tool.drager.OnTweenOverAction += DecorateToolBack;
		tool.SetDragEnable(true);
	}
	
	public void DecorateToolBack(UGUIDrag drager){
		drager.OnTweenOverAction -= DecorateToolBack;
		BasePopUp.Show<DecoratePopupController>("DecoratePopup", drager.transform);
	}

	/// <summary>
	/// Unlike the clothing and shoes stages, this only shows the flower and hides nothing.
	/// </summary>
	public void DecorateComplete(){
		if (!DressupPageManager.Instance.STEP_3) {
			DressupPageManager.Instance.quanpingParticle.Play ();
			DressupPageManager.Instance.STEP_3 = true;
			DressupPageManager.Instance.CheckLevelComplete (true);
			AudioManager.Instance.PlaySoundEffect ("UI/magic");
		} else {
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");
		}
		DressupPageManager.Instance.togetherParticle.transform.position = new Vector3 (0.75f, 0.05f, 0f);
		DressupPageManager.Instance.togetherParticle.Play ();	
		flower.gameObject.SetActive (true);
	}

	public void OnHoverNecklace(CollisionTriggerTool tool){
		tool.SetDragEnable(false);
		tool.drager.BackPosition ();
		tool.drager.OnTweenOverAction -= NecklaceToolBack;
		tool.drager.OnTweenOverAction += NecklaceToolBack;
		tool.SetDragEnable(true);
	}
	
	public void NecklaceToolBack(UGUIDrag drager){
		drager.OnTweenOverAction -= NecklaceToolBack;
		BasePopUp.Show<NecklacePopup>("NecklacePopup", drager.transform);
	}
	
	public void NecklaceComplete(){

		if (!DressupPageManager.Instance.STEP_4) {
			DressupPageManager.Instance.quanpingParticle.Play ();
			DressupPageManager.Instance.STEP_4 = true;
			DressupPageManager.Instance.CheckLevelComplete (true);
			AudioManager.Instance.PlaySoundEffect ("UI/magic");
		} else {
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");
		}

		DressupPageManager.Instance.togetherParticle.transform.position = new Vector3 (0.64f, 1.49f, 0f);
		DressupPageManager.Instance.togetherParticle.Play ();	
		necklace.gameObject.SetActive (true);
	}

	public void OnHoverShoes(CollisionTriggerTool tool){
		tool.SetDragEnable(false);
		tool.drager.BackPosition ();
		tool.drager.OnTweenOverAction -= ShoesToolBack;
		tool.drager.OnTweenOverAction += ShoesToolBack;
		tool.SetDragEnable(true);
	}
	
	public void ShoesToolBack(UGUIDrag drager){
		drager.OnTweenOverAction -= ShoesToolBack;
		BasePopUp.Show<ShoesPopup>("ShoesPopup", drager.transform);
	}
	
	/// <summary>
	/// Follows the same flag rule with STEP_5, the last flag that CheckLevelComplete tests.
	/// </summary>
	public void ShoesComplete(){
		if (!DressupPageManager.Instance.STEP_5) {
			DressupPageManager.Instance.quanpingParticle.Play ();
			DressupPageManager.Instance.STEP_5 = true;
			DressupPageManager.Instance.CheckLevelComplete (true);
			AudioManager.Instance.PlaySoundEffect ("UI/magic");
		} else {
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");
		}

		DressupPageManager.Instance.togetherParticle.transform.position = new Vector3 (1.13f, -3.66f, 0f);
		DressupPageManager.Instance.togetherParticle.Play ();	
		shoes[0].gameObject.SetActive (false);
		shoes[1].gameObject.SetActive (true);
	}
}

/*
 * Runs a shoe-assembly popup. On show, the parts under topParts fly to the matching named points
 * under bottomPartsPoints with dragging disabled; dragging is then enabled again and a hand hint
 * loops. When a dragged part meets a target, OnPartHover snaps it in, scales and spins it, and
 * returns it to topParts in name order. Once every point is filled, Complete plays effects, queues
 * ShoesComplete for the close event and closes the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class ShoesPopup : BasePopUp {
	#region Properties
	[Space]public Transform topParts;
	[Space]public Transform bottomPartsPoints;
	public RectTransform handTip;
	public UITouchScale closeBtn;
	public UnityEngine.UI.Image shaden;
	/// <summary>
	/// Counts placements whose animation has finished; when it reaches
	/// bottomPartsPoints.childCount, Complete starts.
	/// </summary>
	private int m_Count;
	/// <summary>
	/// Counts placements as they start; at the same count, the close button is disabled for the
	/// rest of the sequence.
	/// </summary>
	private int m_index;
	private List<Transform> m_Childs = new List<Transform>();
	#endregion Properties
	#region Unity lifecycle
	protected override void OnStart () {
		base.OnStart ();
	}
	protected override void OnShow () {
		base.OnShow ();
		StartCoroutine (Init ());
	}
	IEnumerator Init () {
		// Waits one frame plus 0.3 s before the parts start moving.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForSeconds (0.3f);
		AudioManager.Instance.PlaySoundEffect ("effect/cracking");
		for (int i = 0; i < topParts.childCount; i++) {
			var child = topParts.GetChild (i);
			// Each top part needs a point with the same name; if none exists, Find returns null
			// and dest.localPosition throws.
			var dest = bottomPartsPoints.Find(child.name);
			child.DOLocalMove (dest.localPosition, 2.0f).SetEase (Ease.InOutQuart);
			child.DOScale (0.35f, 2.0f);
			child.DOLocalRotate (dest.localEulerAngles, 2.0f, RotateMode.FastBeyond360);
			child.GetComponent<UGUIDrag> ().enabled = false;
			m_Childs.Add (child);
		}
		shaden.CrossFadeAlpha (1f, 2f, false);
		yield return new WaitForSeconds (2.0f);
		// Dragging is re-enabled only after the 2 s tweens have finished.
		for (int i = 0; i < topParts.childCount; i++) {
			var child = topParts.GetChild (i);
			child.GetComponent<UGUIDrag> ().enabled = true;	
		}
		handTip.gameObject.SetActive (true);
		// A loop count of -1 repeats forever, so the hint keeps bouncing until it is hidden
		// elsewhere.
		handTip.DOAnchorPosY (210f, 2f).SetLoops (-1);
	}
	#endregion Unity lifecycle
	#region Api
	public void OnPartHover (CollisionTriggerTool tool) {
		m_index++;
		if (m_index == bottomPartsPoints.childCount) {
			closeBtn.enabled = false;
		}
		var part = tool.transform;
		var dest = tool.currentCollider.transform;
		// Timeline: the move takes 0 to 0.5 s and the grow to 1.2 runs from 0.5 to 1.0 s. From 1.0
		// s, the part shrinks back to 1 over 1.5 s while spinning 720° past the target rotation,
		// so the completion fires at 2.5 s.
		part.DOMove (dest.position, 0.5f);
		part.DOScale (Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
		AudioManager.Instance.PlaySoundEffect ("UI/Click");
		part.DOScale (Vector3.one, 1.5f).SetDelay (1f).SetEase (Ease.InBack);
		part.DOLocalRotate (dest.localEulerAngles + new Vector3 (0f, 0f, 720f), 1.5f, RotateMode.FastBeyond360).SetEase (Ease.InOutQuart).SetDelay (1f).OnComplete(delegate {
			part.SetParent (topParts);
			Sort ();
			DressupPageManager.Instance.togetherParticle.transform.position = dest.position;
			DressupPageManager.Instance.togetherParticle.Play ();
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");
			m_Count++;
			if (m_Count == bottomPartsPoints.childCount) {
				BlockLayer.Show ("BlockLayer2");		
				StartCoroutine (Complete ());
			}
		});
		// Removing the collider, the drag component and the tool stops the same part or point from
		// being matched again.
		Destroy (tool.currentCollider);
		Destroy (tool.drager); 
		Destroy (tool);
	}
	#endregion Api
	IEnumerator Complete () {
		yield return new WaitForSeconds (0.5f);
		DressupPageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
		DressupPageManager.Instance.quanpingsmallParticle.Play ();
		AudioManager.Instance.PlaySoundEffect ("UI/theStarsFlash");
		yield return new WaitForSeconds (2.0f);	
		BlockLayer.Remove (0f);
		// The listener is added just before Close, so ShoesComplete runs once the popup closes.
		onCloseEvent.AddListener (() => {
			DressupPageManager.Instance.gameViewController.ShoesComplete ();
		});
		Close ();
	}
	void Sort () {
		// The negated comparison sorts names in descending order, so "a","b","c" become c,b,a with
		// sibling indices 0,1,2, and "a" draws on top. Only parts already under topParts are
		// reindexed.
		m_Childs.Sort ((Transform x, Transform y) => { return -string.Compare (x.name, y.name); });
		for (int i = 0; i < m_Childs.Count; i++) {
			if(m_Childs[i].parent == topParts)
				m_Childs [i].SetSiblingIndex (i);
		}
	}
}

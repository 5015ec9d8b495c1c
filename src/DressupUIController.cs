/*
 * Animates the dress-up screen's HUD. This covers the tool bar and corner buttons sliding in, a
 * looping hand hint and a spin of the progress button. It also drives the scoreboard, whose lines
 * are typed out as each measurement finishes.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DressupUIController : MonoBehaviour {	
	public RectTransform btnHome;
	public RectTransform btnStore;
	public RectTransform btnMoregame;
	public RectTransform btnProgress;
	
	public RectTransform firstBar;
	public RectTransform handTip;

	/// <summary>
	/// Kept so that ShowHandTip and HideHandTip can kill the previous loop without completing it.
	/// </summary>
	private Sequence m_HandTipQue;

	public RectTransform scoreboard;
	public Transform steps;
	/// <summary>
	/// ShowScore reads entry step - 1, so the array's length caps how many steps can be scored.
	/// </summary>
	private string [] txt = new string [] {"Shoulder   16.9in", "Waist   24in", "Hips   35in","BackLenth28.8in", "Outseam  33.5in"};

	void Awake () {
		firstBar.gameObject.SetActive(false);
	}
	
	public void Init() {
	}
	
	public void UnlockLevels() {
		// Passing true includes inactive children, so tools on hidden parts of the bar are
		// unlocked too.
		foreach (BaseTool tool in firstBar.GetComponentsInChildren<BaseTool>(true)) {
			if (tool.iapShopType == IapPopUp.IapShopType.Full_Level)
				tool.Unlock();
		}
	}
	
	public void HideHandTip() {
		m_HandTipQue.Kill (false);
		handTip.gameObject.SetActive (false);
	}

	/// <summary>
	/// Loops forever: fade in, move to endPos over during seconds, fade out, pause briefly,
	/// restart.
	/// </summary>
	public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during) {
		m_HandTipQue.Kill (false);
		handTip.gameObject.SetActive (true);
		handTip.GetComponentInChildren<Image> ().color = Color.white;
		handTip.position = startPos;
		handTip.transform.SetAsLastSibling ();
		m_HandTipQue = DOTween.Sequence ();
		m_HandTipQue.Append (handTip.GetComponentInChildren<Image> ().DOFade (1f, 0.2f));
		m_HandTipQue.Append (handTip.DOMove (endPos, during).SetEase (Ease.OutSine));
		m_HandTipQue.Append (handTip.GetComponentInChildren<Image> ().DOFade (0f, 0.2f));
		m_HandTipQue.AppendInterval (0.2f);
		m_HandTipQue.SetLoops (-1, LoopType.Restart);
		m_HandTipQue.Play ();
	}
	
	public IEnumerator ShowUI() {
		BlockLayer.Show("BlockLayer2");

		firstBar.gameObject.SetActive(true);
		// Children 1 to 8 move 200 units left before the bar slides in; child 0 stays in place.
		for (int i = 1; i < firstBar.childCount && i < 9; i++) {
			RectTransform child = firstBar.GetChild (i) as RectTransform;
			Vector2 childPos = child.anchoredPosition;
			childPos.x = childPos.x - 200f;
			child.anchoredPosition = childPos;
		}

		yield return new WaitForSeconds(0.4f);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing");
		// The coroutine waits for the bar to reach x 85 before sliding the children back.
		yield return firstBar.DOAnchorPosX (85f, 0.4f).SetEase (Ease.OutBack).WaitForCompletion();

		yield return new WaitForSeconds(0.05f);
		// Each child slides back 200 units, starting 0.1 seconds apart, each with a click sound.
		for (int i = 1; i < firstBar.childCount && i < 9; i++)
		{
			RectTransform child = firstBar.GetChild (i) as RectTransform;
			child.DOAnchorPosX (child.anchoredPosition.x + 200f, 0.25f).SetEase (Ease.OutBack);
			yield return new WaitForSeconds (0.1f);
			AudioManager.Instance.PlaySoundEffect ("UI/button_common");
		}
		
		// Input is released before the corner buttons drop in on their own delays.
		BlockLayer.Remove(0f);
		yield return new WaitForSeconds (0.25f);
		
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing");
		btnMoregame.DOAnchorPosY (-60f, 0.2f).SetEase (Ease.OutBack);
		btnHome.DOAnchorPosY (-60f, 0.2f).SetEase (Ease.OutBack).SetDelay (0.1f);
 
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f, 0.2f);

		btnProgress.DOAnchorPosX (-88f, 0.2f).SetEase (Ease.OutBack).SetDelay (0.5f);

		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f, 0.5f);

	}
	
	public void HideFirstBar() {
		firstBar.DOKill ();
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing");
		firstBar.DOAnchorPosX (-90f, 0.4f).SetEase(Ease.InBack).OnComplete(delegate {
			firstBar.gameObject.SetActive(false);
		});
	}
	
	public void HideBtns() {
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing");
		btnProgress.DOScale(Vector3.zero, 0.2f);
		btnMoregame.DOScale(Vector3.zero, 0.2f);
		btnHome.DOScale(Vector3.zero, 0.2f);
	}
	
	public void ShowChecklistPopup(Transform btn) {
		BasePopUp.Show<CheckListPopup>("SpaCheckListPopup", btn);
	}
	
	/// <summary>
	/// DOKill stops any spin still running, and resetting to identity on completion makes the next
	/// spin start from zero.
	/// </summary>
	public void ShowProgressChangeAnim() {
		btnProgress.DOKill ();
		btnProgress.DOLocalRotate (new Vector3 (0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase (Ease.InOutQuart).OnComplete (delegate {
			btnProgress.localRotation = Quaternion.identity;
		});
	}

	public void ShowScoreBoard(){
		scoreboard.DOAnchorPosX (-88f, 0.2f).SetEase (Ease.OutBack).SetDelay (0.5f);
	}

	public void HideScoreBoard(){
		scoreboard.DOScale(Vector3.zero, 0.2f);
	}

	/// <summary>
	/// step is 1-based, so step 1 fills child 0 with txt[0]. The text types out over 1.2 seconds
	/// while the typing sound plays as music, and the sound stops on completion.
	/// </summary>
	public void ShowScore(int step){
		Text status = steps.GetChild (step - 1).GetComponent<Text> ();
		status.text = string.Empty;
		AudioManager.Instance.PlayMusic ("UI/Type");
		status.DOText (txt [ step - 1], 1.2f).OnComplete (delegate {
			AudioManager.Instance.StopMusicByPath ("UI/Type");
		});
	}
}

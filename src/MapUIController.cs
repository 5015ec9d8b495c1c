/*
 * Slides the map page's home and more-games buttons in, and ties the audio toggle to the saved
 * "audio" setting, which mutes all sound when the toggle is on.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MapUIController : MonoBehaviour {
    public RectTransform btnHome;
    public RectTransform btnMoregame;
    public RectTransform btnStore;
    public UnityEngine.UI.Toggle btnAudio;

    public void Init() {
        
    }
    
    public IEnumerator ShowUI() {
        yield return new WaitForSeconds(0.1f);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        int audio = PlayerPrefs.GetInt("audio", 1);
        // The setting defaults to 1 (sound on); the toggle shows on for muted. The listener is
        // added after isOn is set, so the sync does not fire OnAudioChange.
        btnAudio.isOn = audio == 0;
        btnAudio.onValueChanged.AddListener(OnAudioChange);
    }

    private void OnAudioChange (bool flag) {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        PlayerPrefs.SetInt("audio", flag ? 0 : 1);
        AudioListener.volume = flag ? 0 : 1;
        PlayerPrefs.Save();
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialogue bubbles: one line at a time on the left or right with its voice, and a Next button.
/// </summary>
public class TalkUIController : MonoBehaviour
{
    /// <summary>
    /// The bubbles: each has the speaker's Image and a Text below it.
    /// </summary>
    public RectTransform leftTxt;
    public RectTransform rightTxt;
    public Button btnNext;

    /// <summary>
    /// Next takes the handlers off before running them, so each line's handler runs once.
    /// </summary>
    public event System.Action onNext;

    private string m_voicePath;

    void Awake()
    {
        btnNext.onClick.AddListener(OnClickNext);
    }

    /// <summary>
    /// The third flag is the side the caller means, true for the right bubble; each method's
    /// default is its own side.
    /// </summary>
    public void ShowLeft(string text, string voicePath, bool right = false)
    {
        Show(right ? rightTxt : leftTxt, text, voicePath);
    }

    public void ShowRight(string text, string voicePath, bool right = true)
    {
        Show(right ? rightTxt : leftTxt, text, voicePath);
    }

    void Show(RectTransform bubble, string text, string voicePath)
    {
        Hide();
        StopSound();
        bubble.gameObject.SetActive(true);
        bubble.GetComponentInChildren<Text>(true).text = text;
        m_voicePath = voicePath;
        AudioManager.Instance.PlayMusic(voicePath);
    }

    public void ShowNextBtn()
    {
        btnNext.gameObject.SetActive(true);
    }

    public void OnClickNext()
    {
        System.Action handlers = onNext;
        onNext = null;
        if (handlers != null) handlers();
    }

    public void StopSound()
    {
        if (m_voicePath != null) AudioManager.Instance.StopMusicByPath(m_voicePath);
        m_voicePath = null;
    }

    public void Hide()
    {
        leftTxt.gameObject.SetActive(false);
        rightTxt.gameObject.SetActive(false);
    }
}

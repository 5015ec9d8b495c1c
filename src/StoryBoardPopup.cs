/*
 * Opens a story board popup that shows a picture, an optional caption and a voice clip, then
 * closes itself after a set number of seconds. The static opener stores its arguments on the popup
 * and asks the base popup to preload the picture as a sprite. OnStart takes that sprite from
 * loadedSprite, using the same path as the key. OnShow plays the voice and starts the timed close,
 * and OnClose stops the voice by its path.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's story board: the picture, the text when there is one, and the narration; it closes
/// after the given seconds or when tapped (Close).
/// </summary>
public class StoryBoardPopup : BasePopUp
{
    public Image image;
    public Text text;

    private string m_imagePath;
    private string m_text;
    private string m_voicePath;
    private float m_seconds;

    public static StoryBoardPopup ShowStoyBoard(string imagePath, string text, string voicePath, float seconds)
    {
        StoryBoardPopup popup = Show<StoryBoardPopup>("StoryBoardPopup");
        popup.m_imagePath = imagePath;
        popup.m_text = text;
        popup.m_voicePath = voicePath;
        popup.m_seconds = seconds;
        Asset asset = new Asset();
        asset.path = imagePath;
        asset.type = AssetType.Sprite;
        popup.preLoadTextures = new Asset[] { asset };
        return popup;
    }

    protected override void OnStart()
    {
        base.OnStart();
        Sprite sprite;
        // If the picture did not load, the image keeps whatever sprite it already had.
        if (loadedSprite.TryGetValue(m_imagePath, out sprite))
            image.sprite = sprite;
        text.text = m_text;
        text.gameObject.SetActive(!string.IsNullOrEmpty(m_text));
    }

    protected override void OnShow()
    {
        base.OnShow();
        AudioManager.Instance.PlayMusic(m_voicePath);
        StartCoroutine(CloseLater());
    }

    IEnumerator CloseLater()
    {
        yield return new WaitForSeconds(m_seconds);
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        AudioManager.Instance.StopMusicByPath(m_voicePath);
    }
}

/*
 * Shows one of two stored level photos in a popup, lets the player save it to the device, and then
 * moves on to the next step when closed. OnStart takes the sprite from the preloaded table by
 * photoIndex. It also reloads the same file from streaming assets and keeps JPEG bytes for saving.
 * Saving asks the plugin for permission first, and the save result comes back through plugin
 * events that are hooked only while the popup is enabled. Closing photo 2 opens the drink select
 * popup; any other index reports the first photo step complete.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PhotopopupCtr : BasePopUp
{
    [Space]
    public Image bg;
    private int m_photoIndex;
    /// <summary>
    /// Read in OnStart, so a new value changes the shown photo only if it is set before that runs.
    /// </summary>
    public int photoIndex
    {
        get
        {
            return m_photoIndex;
        }
        set
        {
            m_photoIndex = value;
        }
    }

    /// <summary>
    /// JPEG bytes at quality 90 of the shown photo; they stay null until LoadTexture's callback
    /// runs, and a save attempted before then does not write anything.
    /// </summary>
    private byte[] m_bytes;

	protected override void OnStart()
	{
		base.OnStart();
        if (m_photoIndex == 2)
        {
            bg.sprite = loadedSprite["Level5/photo/2.png"];
            StartCoroutine(LoadTexture("Level5/photo/2.png", (obj)=> {
                m_bytes = obj.EncodeToJPG(90);
            }));
        }
        else
        {
            bg.sprite = loadedSprite["Level5/photo/1.png"];
            StartCoroutine(LoadTexture("Level5/photo/1.png", (obj) => {
                m_bytes = obj.EncodeToJPG(90);
            }));
        }
    }

	protected override void OnShow()
	{
		base.OnShow();
	}

	public void OnCloseUp()
    {
        // The listener is added before Close so that it runs as part of this close; index 2 chains
        // to the drink popup, which is placed under the scene's Canvas.
        onCloseEvent.AddListener(()=> {
            if (m_photoIndex == 2)
            {
                Show<DrinkSelectPopupController>("DrinkSelectPopup", GameObject.Find("Canvas").GetComponent<Transform>());
            }
            else
            {
                StagePageManager.Instance.viewController.PhotoComplete_1();
            }
        });
        Close();
    }

    public void OnDownload()
    {
        // Assigned before requesting permission so the plugin's answer reaches this handler; the
        // assignment replaces any earlier handler rather than adding to it.
        PluginManager.Instance.OnPermissionAction = (value, code)=> {
            if(value == true && m_bytes != null)
            {
                PluginManager.Instance.sharePlugin.SaveImage("Gossip Girl 3", m_bytes, m_bytes.Length);
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                OnImageSaveFailed();
            }
        };
        PluginManager.Instance.RequestPermission();
    }

    void OnEnable()
    {
        // Only mobile players subscribe, and OnDisable removes the same handlers under the same
        // check.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
            PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;    
        }
    }

    private void OnDisable()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;    
        }
    }

    void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
    }


    void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Saved succesfully.");
    }

    /// <summary>
    /// Reads a file under the streaming assets path. On success it passes the texture, set to clamp
    /// wrapping and named after url; on error it passes null. It then disposes the request.
    /// </summary>
    private IEnumerator LoadTexture(string url, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D texture = www.texture;
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.name = url;
                if (callBack != null)
                {
                    callBack(texture);
                }
            }
            else if (callBack != null)
            {
                callBack(null);
            }
        }
        www.Dispose();
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of pages, views and popups: preloads its asset list from StreamingAssets into the shared
/// caches, offers the loaders, and relays the Messenger unlock events.
/// </summary>
public class BasePageManager : MonoBehaviour
{
    public enum AssetType
    {
        Sprite,
        Texture2D
    }

    [System.Serializable]
    public class Asset
    {
        public string path;
        public AssetType type;
        public SpriteMeshType meshType = SpriteMeshType.FullRect;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    /// <summary>
    /// Caches keyed by the exact path; shared by every owner and kept across scenes until
    /// DestroyLoaded.
    /// </summary>
    public static Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public static Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();

    public Asset[] preLoadTextures = new Asset[0];

    public event System.Action OnPreloaded;

    public void StartPreLoad()
    {
        StartCoroutine(PreLoad());
    }

    protected IEnumerator PreLoad()
    {
        yield return LoadAssets();
        PreLoadComplete();
        if (OnPreloaded != null) OnPreloaded();
    }

    /// <summary>
    /// Loads preLoadTextures one by one; a file that fails to load is reported and skipped.
    /// </summary>
    protected IEnumerator LoadAssets()
    {
        foreach (Asset asset in preLoadTextures)
        {
            Texture2D tex = null;
            yield return LoadTexture(asset.path, (t) => { tex = t; });
            if (tex == null)
                continue;
            if (asset.type == AssetType.Sprite)
                loadedSprite[asset.path] = CreateSprite(tex, asset.pivot, asset.meshType);
            else
                loadedTexture2D[asset.path] = tex;
        }
    }

    protected virtual void PreLoadComplete()
    {
    }

    /// <summary>
    /// The callback runs only when the file loaded.
    /// </summary>
    protected IEnumerator LoadTexture(string path, System.Action<Texture2D> callBack)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + path);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = www.texture;
            tex.name = path;
            if (callBack != null) callBack(tex);
        }
        else
        {
            Debug.LogWarning("Cannot load " + path + ": " + www.error);
        }
        www.Dispose();
    }

    protected IEnumerator LoadSpriteAndReplace(string path, SpriteRenderer target, System.Action<Texture2D> callBack = null)
    {
        yield return LoadTexture(path, (tex) =>
        {
            if (target) target.sprite = CreateSprite(tex, new Vector2(0.5f, 0.5f), SpriteMeshType.FullRect);
            if (callBack != null) callBack(tex);
        });
    }

    protected IEnumerator LoadSpriteAndReplace(string path, Image target, System.Action<Texture2D> callBack = null)
    {
        yield return LoadTexture(path, (tex) =>
        {
            if (target) target.sprite = CreateSprite(tex, new Vector2(0.5f, 0.5f), SpriteMeshType.FullRect);
            if (callBack != null) callBack(tex);
        });
    }

    static Sprite CreateSprite(Texture2D tex, Vector2 pivot, SpriteMeshType meshType)
    {
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot, 100f, 0, meshType);
        sprite.name = tex.name;
        return sprite;
    }

    /// <summary>
    /// Destroys every cached sprite (with its texture) and texture, and empties both caches.
    /// </summary>
    protected static void DestroyLoaded()
    {
        foreach (Sprite sprite in loadedSprite.Values)
        {
            if (!sprite) continue;
            Destroy(sprite.texture);
            Destroy(sprite);
        }
        foreach (Texture2D tex in loadedTexture2D.Values)
            if (tex) Destroy(tex);
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }

    /// <summary>
    /// Called from the Start of pages and popups; OnDestroy takes the listeners off again.
    /// </summary>
    protected void ListenUnlocks()
    {
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
    }
}

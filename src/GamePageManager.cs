using System.Collections;
using UnityEngine;

/// <summary>
/// Page of a scene: preloads its assets, runs Init, then OnLoadingRemoved once the loading screen
/// is gone. Holds the level's step flags, effect particles and praise voices.
/// </summary>
public class GamePageManager : BasePageManager
{
    public static GamePageManager gamePageInstance;

    /// <summary>
    /// Background music of the page (an AudioManager path); empty keeps what is playing.
    /// </summary>
    public string bgMusic;

    public bool STEP_1, STEP_2, STEP_3, STEP_4, STEP_5, STEP_6, STEP_7;

    public ParticleSystem togetherParticle;
    public ParticleSystem quanpingParticle;
    public ParticleSystem quanpingsmallParticle;
    public ParticleSystem levelfinishParticle;

    private string[] m_sounds = new string[0];
    private string m_lastSound;
    private int m_soundRandCount;

    /// <summary>
    /// Assets are loaded before Init, because the pages' Init reads them.
    /// </summary>
    protected IEnumerator Start()
    {
        gamePageInstance = this;
        ListenUnlocks();
        if (!string.IsNullOrEmpty(bgMusic))
            AudioManager.Instance.PlayBgMusic(bgMusic);

        yield return LoadAssets();
        Init();
        PreLoadComplete();
        while (Loading.current != null)
            yield return null;
        OnLoadingRemoved();
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnLoadingRemoved()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (gamePageInstance == this) gamePageInstance = null;
    }

    /// <summary>
    /// Plays on at once when the level is unlocked; otherwise the lock overlay calls onUnlocked
    /// when it is removed.
    /// </summary>
    protected void ShowSceneLock(string id, System.Action onUnlocked)
    {
        if (UnlockManager.instance.GetMapSceneUnlockStatus(id))
        {
            onUnlocked();
            return;
        }
        ScenLockedController sceneLock = BasePopUp.CreateOnCanvas("ScenLocked").GetComponent<ScenLockedController>();
        sceneLock.unlockId = id;
        sceneLock.removed = onUnlocked;
    }

    public void OnClickHome()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        Loading.Create(this is MapPageManager ? "HomePage" : "MapPage");
    }

    public void OnClickStore()
    {
        if (IapPopUp.Instance != null)
            return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        BasePopUp.Show<IapPopUp>("IapPopUp");
    }

    public void SetSounds(params string[] paths)
    {
        m_sounds = paths;
    }

    /// <summary>
    /// Picks one of the set at random; after the first pick since the count was reset, it never
    /// repeats the previous one.
    /// </summary>
    public void PlayRandomSound()
    {
        if (m_sounds.Length == 0)
            return;
        string sound;
        do
        {
            sound = m_sounds[Random.Range(0, m_sounds.Length)];
        } while (m_soundRandCount > 0 && m_sounds.Length > 1 && sound == m_lastSound);
        m_lastSound = sound;
        m_soundRandCount++;
        AudioManager.Instance.PlaySoundEffect(sound);
    }

    public void ResetSoundRandCount()
    {
        m_soundRandCount = 0;
    }
}

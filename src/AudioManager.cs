using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips Resources.Load finds under a path: one-shot effects, music clips that can be
/// stopped by path, and the page's background music. Created on first use and kept across scenes.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_instance;
    public static AudioManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<AudioManager>();
            }
            return m_instance;
        }
    }

    private AudioSource m_effects;
    private AudioSource m_bgMusic;
    private Dictionary<string, AudioSource> m_music = new Dictionary<string, AudioSource>();
    private Dictionary<string, float> m_lastPlayed = new Dictionary<string, float>();
    private string m_bgPath;
    private float m_bgMusicVolume = 1f;

    void Awake()
    {
        m_effects = gameObject.AddComponent<AudioSource>();
        m_bgMusic = gameObject.AddComponent<AudioSource>();
        m_bgMusic.loop = true;
    }

    public float bgMusicVolume
    {
        get { return m_bgMusicVolume; }
        set
        {
            m_bgMusicVolume = value;
            m_bgMusic.volume = value;
        }
    }

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        if (delay > 0f)
        {
            StartCoroutine(PlayLater(path, volume, delay));
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip) m_effects.PlayOneShot(clip, volume);
    }

    IEnumerator PlayLater(string path, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySoundEffect(path, volume);
    }

    /// <summary>
    /// Plays only when the same path has not been played in the last interval seconds, so a
    /// handler called every frame sounds at most once per interval.
    /// </summary>
    public void PlaySoundEffectForDelay(string path, float volume, float delay, float interval)
    {
        float last;
        if (m_lastPlayed.TryGetValue(path, out last) && Time.time - last < interval)
            return;
        m_lastPlayed[path] = Time.time;
        PlaySoundEffect(path, volume, delay);
    }

    /// <summary>
    /// One source per path, started from the beginning; with keepPlaying a clip of that path that
    /// is still playing goes on instead.
    /// </summary>
    public void PlayMusic(string path, float volume = 1f, bool loop = false, bool keepPlaying = false)
    {
        AudioSource source;
        if (!m_music.TryGetValue(path, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(path);
            m_music[path] = source;
        }
        source.volume = volume;
        source.loop = loop;
        if (source.clip && !(keepPlaying && source.isPlaying))
            source.Play();
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (m_music.TryGetValue(path, out source))
            source.Stop();
    }

    /// <summary>
    /// A page's background music; the same clip already playing goes on.
    /// </summary>
    public void PlayBgMusic(string path)
    {
        if (path == m_bgPath && m_bgMusic.isPlaying)
            return;
        m_bgPath = path;
        m_bgMusic.clip = Resources.Load<AudioClip>(path);
        m_bgMusic.volume = m_bgMusicVolume;
        m_bgMusic.Play();
    }

    public void StopBgMusic()
    {
        m_bgMusic.Stop();
    }
}

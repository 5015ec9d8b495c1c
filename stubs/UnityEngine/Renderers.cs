// Stand-in for Unity's renderers, Animator, ParticleSystem, AudioSource, Canvas and CanvasGroup: they keep their values and print what would be seen or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Renderer : Component
    {
        Material shared;
        bool instanced;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }
        // As Unity: the first read gives the renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = shared == null ? new Material(Shader.Find("Default")) : new Material(shared) { name = shared.name + " (Instance)" };
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        Vector2? size_;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size
        {
            get => size_ ?? (sprite == null ? Vector2.zero : new Vector2(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit));
            set => size_ = value;
        }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1;
        public string currentState { get; private set; }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            // As Unity: with no start time given, the state that is already playing goes on.
            if (stateName == currentState && float.IsNegativeInfinity(normalizedTime)) return;
            currentState = stateName;
            if (isActiveAndEnabled) Engine.Print("animation: " + gameObject.name + " " + stateName);
        }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing && gameObject.activeInHierarchy;
        public bool isStopped => !isPlaying;
        public void Play() => Play(true);
        /// <summary>
        /// withChildren is ignored: child ParticleSystems are not started, while Unity plays them
        /// when it is true.
        /// </summary>
        public void Play(bool withChildren)
        {
            if (!gameObject.activeInHierarchy) return;
            playing = true;
            Engine.Print("particles: " + gameObject.name);
        }
        public void Stop() => Stop(true);
        /// <summary>
        /// withChildren is ignored here too; Unity also stops child systems when it is true.
        /// </summary>
        public void Stop(bool withChildren) { playing = false; }
        /// <summary>
        /// Empty here; Unity removes the live particles.
        /// </summary>
        public void Clear() { }
    }

    // Plays last clip.length / |pitch| seconds of simulated time (until Stop when looping or when the clip has no length).
    public class AudioSource : Behaviour
    {
        bool playing;
        float start;
        int pending;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        float Length => clip == null ? 0 : clip.length / Math.Max(Math.Abs(pitch), 1e-3f);
        float Elapsed => Time.time - start;
        public bool isPlaying => playing && isActiveAndEnabled && (loop || Length <= 0 || Elapsed < Length);
        public float time
        {
            get { if (!playing || clip == null) return 0; float e = Elapsed * Math.Abs(pitch); return loop && clip.length > 0 ? e % clip.length : Math.Min(e, clip.length); }
            set { start = Time.time - value / Math.Max(Math.Abs(pitch), 1e-3f); }
        }

        void OnEnable() { if (playOnAwake && clip != null && !playing) Play(); }

        void Announce(AudioClip c, float vol, bool looping)
        {
            if (c != null && !mute && vol > 0 && AudioListener.volume > 0 && !AudioListener.pause) Engine.Print("play: " + c.name + (looping ? " (loop)" : ""));
        }

        public void Play()
        {
            pending++;
            // A disabled or inactive source returns silently; Unity logs a warning that a disabled
            // audio source cannot play.
            if (!isActiveAndEnabled) return;
            playing = true; start = Time.time;
            Announce(clip, volume, loop);
        }
        public void Play(ulong delaySamples) => PlayDelayed(delaySamples / 44100f);
        public void PlayDelayed(float delay)
        {
            if (delay <= 0) { Play(); return; }
            int id = ++pending;
            float due = Time.time + delay;
            Action tick = null;
            tick = () =>
            {
                if (this == null || pending != id) { Engine.Updating -= tick; return; }
                if (Time.time + 1e-4f < due) return;
                Engine.Updating -= tick;
                Play();
            };
            Engine.Updating += tick;
        }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (isActiveAndEnabled) Announce(clip, volume * volumeScale, false);
        }
        public void Stop() { pending++; if (isPlaying && clip != null) Engine.Print("stop: " + clip.name); playing = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Walks the groups from go up: true when each enabled group up to an ignoreParentGroups one allows it.
        internal static bool Allows(GameObject go, Func<CanvasGroup, bool> test)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!test(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}

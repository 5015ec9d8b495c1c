using UnityEngine;

/// <summary>
/// A particle effect for sprites. Nothing is drawn: Play records and prints what would play, and
/// the effect plays by itself when its object becomes active (playOnEnable).
/// </summary>
public class Particle2DSystem : MonoBehaviour
{
    public bool playOnEnable = true;

    public bool isPlaying { get; private set; }

    void OnEnable()
    {
        if (playOnEnable)
            Play();
    }

    void OnDisable()
    {
        isPlaying = false;
    }

    public void Play()
    {
        if (!gameObject.activeInHierarchy)
            return;
        isPlaying = true;
        Engine.Print("particles: " + gameObject.name);
    }
}

using UnityEngine;

/// <summary>
/// A particle effect for sprites. Nothing is drawn: Play logs what would play, and the effect
/// plays by itself when its object becomes active (playOnEnable).
/// </summary>
public class Particle2DSystem : MonoBehaviour
{
    public bool playOnEnable = true;

    void OnEnable()
    {
        if (playOnEnable)
            Play();
    }

    public void Play()
    {
        if (!gameObject.activeInHierarchy)
            return;
        Debug.Log("particles: " + gameObject.name);
    }
}

/// <summary>
/// The UGUI particle effect (e.g. under a button): plays like Particle2DSystem.
/// </summary>
public class Particle2DUGUI : Particle2DSystem
{
}

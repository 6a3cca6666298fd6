using UnityEngine;

/// <summary>
/// A group of particle systems switched together, such as a creature's footstep trail. When the
/// list is left empty, every particle system under this object belongs to it.
/// </summary>
public class ParticleList : MonoBehaviour
{
    public ParticleSystem[] particles;

    private void Awake()
    {
        if (particles == null || particles.Length == 0)
        {
            particles = GetComponentsInChildren<ParticleSystem>(true);
        }
    }

    /// <summary>
    /// Turns emission of every system on or off. Particles already out live on.
    /// </summary>
    public void SetEmission(bool isEnable)
    {
        foreach (var particle in particles)
        {
            if (particle == null)
                continue;
            var emission = particle.emission;
            emission.enabled = isEnable;
        }
    }
}

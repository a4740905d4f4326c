/*
 * Exposes a public method that starts the assigned particle system.
 */
using UnityEngine;

public class ParticleActivator : MonoBehaviour
{
    public ParticleSystem particles;

    public void PlayParticles()
    {
        particles.Play();
    }
}

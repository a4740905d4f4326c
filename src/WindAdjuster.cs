/*
 * Sizes a wind particle effect from this object's scale, then makes any sprite on it fully
 * transparent.
 */
using UnityEngine;

public class WindAdjuster : MonoBehaviour
{
    public ParticleSystem windParticles;
    private SpriteRenderer sprite;
    // Start is called before the first frame update
    void Start()
    {
        ParticleSystem.ShapeModule windShape = windParticles.shape;
        windShape.radius = transform.localScale.x/2;
        var windVelocity = windParticles.velocityOverLifetime;
        windVelocity.speedModifier = transform.localScale.y;
        var windEmission = windParticles.emission;
        // For a scale of (4, 2), the radius is 2, speed is doubled and emission is 40 particles
        // per second.
        windEmission.rateOverTime = transform.localScale.x*10;
        sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = new Vector4(0, 0, 0, 0);
        }
    }
}

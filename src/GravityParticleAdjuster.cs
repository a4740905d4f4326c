/*
 * Sizes a wind particle effect to this object's scale once at start: width sets emitter radius and
 * emission rate, height sets particle speed, and the sprite is made fully transparent.
 */
using UnityEngine;

public class GravityParticleAdjuster : MonoBehaviour
{
    public ParticleSystem windParticles;

    private SpriteRenderer sprite;

    private void Start()
    {
        var shapeModule = windParticles.shape;
        shapeModule.radius = transform.localScale.x / 2f;

        var velocityOverLifeTimeModule = windParticles.velocityOverLifetime;
        velocityOverLifeTimeModule.speedModifier = transform.localScale.y;

        var emissionModule = windParticles.emission;
        // For example, x scale 3 gives radius 1.5 and 30 particles per second.
        emissionModule.rateOverTime = transform.localScale.x * 10;

        sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = new Vector4(0f, 0f, 0f, 0f);
        }
    }
}

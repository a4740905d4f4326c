/*
 * On start, sets the attached AudioSource's pitch to a random value between the min and max
 * fields. Both fields default to zero.
 */
using UnityEngine;

public class PitchShifter : MonoBehaviour
{
    public float randomPitchMin = 0f;
    public float randomPitchMax = 0f;
    private AudioSource sfx;

    void Start()
    {
        sfx = GetComponent<AudioSource>();
        float randomPitch = Random.Range(randomPitchMin, randomPitchMax);
        sfx.pitch = randomPitch;
    }
}

using UnityEngine;

public class RandomAnimationFrame : MonoBehaviour
{
    Animator anim;
    public string animName;

    void Start()
    {
        anim = GetComponent<Animator>();
        anim.StopPlayback();
        PlayFromRandomFrame();
    }

    void PlayFromRandomFrame()
    {
        float startTime = Random.Range(0f, 1f); // random value within animation length
        Debug.Log("random start: " + startTime);
        // Play takes normalized time, so 0 to 1 spans one pass of the state and 0.5 starts
        // halfway.
        anim.Play(animName, 0, startTime); // starts at a random point in the animation
    }
}

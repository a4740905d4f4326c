/*
 * Plays a named Animator state on a torch flame on request.
 */
using UnityEngine;

public class TorchFlameAnimationController : MonoBehaviour
{
    public Animator anim;
    public void PlayAnimation(string clipName) {
       anim.Play(clipName);
    }
}

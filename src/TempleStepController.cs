/*
 * When a Head-tagged object collides, shows the text and plays the scream. The text hides after
 * one real-time second, unaffected by timeScale.
 */
using System.Collections;
using UnityEngine;

public class TempleStepController : MonoBehaviour
{
    public GameObject playBallText;
    public AudioSource screamSfx;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.CompareTag("Head")) // collides with head, useful for adding interactivity later if nothing else
        {
            playBallText.SetActive(true);
            screamSfx.Play();
            // Repeated hits start separate coroutines, and the earliest one hides the text.
            StartCoroutine(ResetText());
        }
    }

    IEnumerator ResetText()
    {
        yield return new WaitForSecondsRealtime(1f);
        playBallText.SetActive(false);
    }

}

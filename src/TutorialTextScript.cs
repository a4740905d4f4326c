/*
 * Fades a tutorial hint in or out depending on whether a player overlaps a fixed world-space box
 * and whether that player carries a head. FixedUpdate checks the box each physics step and calls
 * FadeIn or FadeOut, which cancel any running fade and restart from the current alpha. Update
 * separately hides the hint on game over and while paused, unless showOnPauseScreen is set.
 */
using System.Collections;
using UnityEngine;

public class TutorialTextScript: MonoBehaviour {
	public GameController gameController;
	public PauseController pauseController;
	public CanvasGroup tutorialText;
	/// <summary>
	/// Because fadeIn starts true, an overlap that wants the hint shown does nothing at first,
	/// while no overlap starts a fade out.
	/// </summary>
	bool fadeIn = true;
	public LayerMask fadeMask;
	public Vector2 overlapBoxSize;
	public Vector2 overlapBoxPosition;
	public float fadeTime;
	private bool fadeOut;

	public bool requiresHead;
	public bool disabled;
	public bool showOnPauseScreen;

	public void FadeIn(float time) {
			fadeIn = true;
			fadeOut = false;
			StopAllCoroutines();
			StartCoroutine(FadeCanvasGroup(tutorialText, tutorialText.alpha, 1, time));
	}

	public void FadeOut(float time) {
			fadeOut = true;
			fadeIn = false;
			StopAllCoroutines();
			StartCoroutine(FadeCanvasGroup(tutorialText, tutorialText.alpha, 0, time));
	}

	/// <summary>
	/// Alpha follows Time.time, so a fade stalls while Time.timeScale is 0. For example, with
	/// lerpTime 0.5 from alpha 0.2 to 1, alpha is 0.6 after 0.25 seconds, and the clamp in Lerp
	/// makes the last step land exactly on end.
	/// </summary>
	IEnumerator FadeCanvasGroup(CanvasGroup cg, float start, float end, float lerpTime) {
			float timeStartedLerping = Time.time;
			float timeSinceStarted = Time.time - timeStartedLerping;
			float percentageComplete = timeSinceStarted / lerpTime;

			while (true){
				timeSinceStarted = Time.time - timeStartedLerping;
				percentageComplete = timeSinceStarted / lerpTime;
				float currentValue = Mathf.Lerp(start, end, percentageComplete);
				cg.alpha = currentValue;
				if (percentageComplete >= 1) break;
				yield return new WaitForEndOfFrame();
			}
	}

	void FixedUpdate () {
		if (disabled) {
			return;
		} else {
			// The depth limits of 0 and 2 count only colliders whose z lies in that range.
			Collider2D collider = Physics2D.OverlapBox(overlapBoxPosition, overlapBoxSize, 0, fadeMask, 0f, 2f);
			if (collider) {
				Player player = collider.gameObject.GetComponent<Player>();
				Debug.Log("overlapping object = " + player);
				if (requiresHead) {
					if (player.carryingHead) {
						if (!fadeIn) {
							FadeIn(fadeTime);
						}
					} else {
						if (!fadeOut) {
							FadeOut(fadeTime);
						}
					}
				} else {
					if (!player.carryingHead) {
						if (!fadeIn) {
							FadeIn(fadeTime);
						}
					} else {
						if (!fadeOut) {
							FadeOut(fadeTime);
						}
					}
				}
			} else {
				if (!fadeOut) {
					FadeOut(fadeTime);
				}
			}
		}
	}

	void Update() {
		if (gameController.gameOver) {
			tutorialText.gameObject.SetActive(false);
		} else {
			tutorialText.gameObject.SetActive(true);
		}

		// With showOnPauseScreen set, pausing changes nothing and only the game-over check above
		// applies.
		if (showOnPauseScreen) {
		} else {
			if (pauseController.paused) {
				tutorialText.gameObject.SetActive(false);
			} else if (!gameController.gameOver) {
				tutorialText.gameObject.SetActive(true);
			}
		}
	}

	void OnDrawGizmos() {
    	Gizmos.color = Color.red;
    	Gizmos.DrawWireCube(new Vector3(overlapBoxPosition.x, overlapBoxPosition.y, 0), new Vector3(overlapBoxSize.x, overlapBoxSize.y, 0));
	}
}

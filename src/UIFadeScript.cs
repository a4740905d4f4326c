/*
 * Fades a score panel out while any collider on fadeMask overlaps a fixed world-space box, and
 * fades it back in once the box is clear. FixedUpdate tests the box each physics step. FadeIn and
 * FadeOut set guard flags, stop any running fade and restart from the panel's current alpha, so
 * reversing mid-fade causes no jump.
 */
using System.Collections;
using UnityEngine;

public class UIFadeScript : MonoBehaviour {
	public CanvasGroup scorePanel;
	/// <summary>
	/// Because fadeIn starts true, nothing changes until the first overlap, so the panel keeps its
	/// scene alpha.
	/// </summary>
	bool fadeIn = true;
	public LayerMask fadeMask;
	public Vector2 overlapBoxSize;
	public Vector2 overlapBoxPosition;
	public float fadeTime;
	private bool fadeOut;

	private void FadeIn(float time) {
			fadeIn = true;
			fadeOut = false;
			StopAllCoroutines();
			StartCoroutine(FadeCanvasGroup(scorePanel, scorePanel.alpha, 1, time));
	}

	private void FadeOut(float time) {
			fadeOut = true;
			fadeIn = false;
			StopAllCoroutines();
			StartCoroutine(FadeCanvasGroup(scorePanel, scorePanel.alpha, 0, time));
	}

	private IEnumerator FadeCanvasGroup(CanvasGroup cg, float start, float end, float lerpTime) {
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
		if (Physics2D.OverlapBox(overlapBoxPosition, overlapBoxSize, 0, fadeMask)) {
			if (!fadeOut) {
				FadeOut(fadeTime);
			}
		} else {
			if (!fadeIn) {
				FadeIn(fadeTime);
			}
		}
	}

	void OnDrawGizmos() {
    	Gizmos.color = Color.red;
    	Gizmos.DrawWireCube(new Vector3(overlapBoxPosition.x, overlapBoxPosition.y, 0), new Vector3(overlapBoxSize.x, overlapBoxSize.y, 0));
	}
}

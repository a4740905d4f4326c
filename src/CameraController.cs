using UnityEngine;

/// <summary>
/// Shakes the camera around its rest position. Shakes are skipped while the saved
/// "setting_screenshake" is 0; a missing key counts as on, as in the options menu.
/// </summary>
public class CameraController : MonoBehaviour
{
    private Vector3 restPosition;
    private Vector2 offset;
    private float magnitude;
    private float roughness;
    private float fadeInTime;
    private float fadeOutTime;
    private float shakeTime;
    private bool shaking = false;
    private bool shakePaused = false;

    void Awake()
    {
        restPosition = transform.localPosition;
    }

    /// <summary>
    /// Shakes by up to magnitude units, with roughness setting how quickly it jitters; the shake
    /// builds up over fadeInTime and dies away over fadeOutTime (real seconds, so slow motion
    /// doesn't stretch it). A new shake replaces the one in progress.
    /// </summary>
    public void ShakeCamera(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
    {
        if (PlayerPrefs.GetInt("setting_screenshake", 1) == 0)
        {
            return;
        }

        this.magnitude = magnitude;
        this.roughness = roughness;
        this.fadeInTime = fadeInTime;
        this.fadeOutTime = fadeOutTime;
        shakeTime = 0;
        shaking = true;
    }

    /// <summary>
    /// Holds the shake and puts the camera back at rest, e.g. while the game is paused.
    /// </summary>
    public void PauseShaking()
    {
        shakePaused = true;
        transform.localPosition = restPosition;
    }

    /// <summary>
    /// Carries on with a held shake where it left off.
    /// </summary>
    public void ResumeShaking()
    {
        shakePaused = false;
    }

    void Update()
    {
        if (!shaking || shakePaused)
        {
            return;
        }

        shakeTime += Time.unscaledDeltaTime;
        float duration = fadeInTime + fadeOutTime;

        if (shakeTime >= duration)
        {
            shaking = false;
            offset = new Vector2(0, 0);
            transform.localPosition = restPosition;
            return;
        }

        // Strength rises to 1 over the fade in, then falls back to 0 over the fade out.
        float strength = (shakeTime < fadeInTime)
            ? shakeTime / fadeInTime
            : 1 - (shakeTime - fadeInTime) / fadeOutTime;

        Vector2 target = Random.insideUnitCircle * magnitude * strength;
        float t = Mathf.Clamp(roughness * 20f * Time.unscaledDeltaTime, 0, 1);
        offset = new Vector2(Mathf.Lerp(offset.x, target.x, t), Mathf.Lerp(offset.y, target.y, t));

        transform.localPosition = restPosition + new Vector3(offset.x, offset.y, 0);
    }
}

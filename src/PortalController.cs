using System.Collections;
using UnityEngine;

/// <summary>
/// Moves players, heads and debris to the paired destination and can boost them. It plays sparks at
/// both ends and counts each teleport in preferences.
/// </summary>
public class PortalController : MonoBehaviour
{
    [Header("Components")]
    public Transform destination;
    public ParticleSystem sparks;
    [Header("Settings")]
    public bool isBooster; // is this a booster portal?
    public Vector2 boostDirection;
    public float headBoostPower;
    public float playerBoostMinimum;
    public float playerBoostMaximum;
    public float playerBoostMultiplier;

    GameObject headObject;
    GameObject playerObject;
    AudioSource sfx;

    private void Start()
    {
        sfx = GetComponent<AudioSource>();
    }

    void OnTriggerEnter2D(Collider2D collision) // sets object to other portal’s position
    {
        if (collision.CompareTag("Player"))
        {
            playerObject = collision.gameObject;
            playerObject.transform.position = destination.position;

            if (isBooster)
            {
                playerObject.GetComponent<Player>().Boost(playerBoostMinimum, playerBoostMaximum, playerBoostMultiplier);
            }

            sfx.Play();
            sparks.Play(); // new spark system plays at the same time as departure one
            // The destination's parent must carry a PortalController, or this line throws.
            destination.parent.gameObject.GetComponent<PortalController>().sparks.Play(); // find other portal in pair and play its spark system too
            PlayerPrefs.SetInt("stat_playersteleported", PlayerPrefs.GetInt("stat_playersteleported") + 1);

            // test achievements for score
            if (PlayerPrefs.GetInt("stat_playersteleported") >= 500 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
            {
                SteamAchievements.script.UnlockSteamAchievement("achievement_10");
            }
        }

        if (collision.CompareTag("Head"))
        {
            // new head handling script
            headObject = collision.gameObject;
            // The trail is disabled before the move so no streak is drawn across the jump.
            headObject.GetComponentInChildren<TrailRenderer>().enabled = false;            
            headObject.transform.position = destination.position;
            // The coroutine is handed this head, so a second head entering before it runs
            // does not change which head gets re-enabled.
            StartCoroutine(EnableTrailRenderer(headObject));

            if (isBooster)
            {
                headObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static; // stops head checking for walls which causes it to stutter
            }

            sfx.Play();
            sparks.Play();
            destination.parent.gameObject.GetComponent<PortalController>().sparks.Play();
            PlayerPrefs.SetInt("stat_headsteleported", PlayerPrefs.GetInt("stat_headsteleported") + 1);

            // test achievements for score
            if (PlayerPrefs.GetInt("stat_headsteleported") >= 500 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
            {
                SteamAchievements.script.UnlockSteamAchievement("achievement_11");
            }
        }

        if (collision.CompareTag("Debris"))
        {
            collision.gameObject.transform.position = destination.position;
            // Once untagged, the debris no longer matches this branch, so it teleports and is
            // counted only once.
            collision.gameObject.tag = "Untagged";
            
            if (isBooster)
            {
                // Debris gets two thirds of the head boost; for example, a headBoostPower of 12
                // gives an impulse of 8.
                collision.gameObject.GetComponent<Rigidbody2D>().AddForce(boostDirection * (headBoostPower / 1.5f), ForceMode2D.Impulse);
            }

            sfx.Play();
            sparks.Play();
            destination.parent.gameObject.GetComponent<PortalController>().sparks.Play();
            PlayerPrefs.SetInt("stat_gunsteleported", PlayerPrefs.GetInt("stat_gunsteleported") + 1);

            // test achievements for score
            if (PlayerPrefs.GetInt("stat_gunsteleported") >= 200 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
            {
                SteamAchievements.script.UnlockSteamAchievement("achievement_12");
            }
        }

        if (collision.CompareTag("Bullet")) // destroy any bullets entering the same way they came, they’re too fast to go in the right direction and are often very close to the portal
        {
            Destroy(collision.gameObject);
        }
    }

    IEnumerator EnableTrailRenderer(GameObject headObject)
    {
        yield return new WaitForEndOfFrame(); // wait a frame for trailrenderer to reset
        // Clear drops the points recorded before the teleport.
        headObject.GetComponentInChildren<TrailRenderer>().Clear();
        headObject.GetComponentInChildren<TrailRenderer>().enabled = true;

        // The force must come after the switch back to Dynamic, because a static body ignores
        // forces.
        if (isBooster)
        {
            headObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            headObject.GetComponent<Rigidbody2D>().AddForce(boostDirection * (headBoostPower), ForceMode2D.Impulse);
            headObject.GetComponent<Rigidbody2D>().AddTorque(6f);
        }
    }
}

/*
 * Goal trigger for one team. When a head enters, it uses the head's team ids to decide whether
 * this is an own goal, reports the score and the player credit to the GameController, raises
 * lifetime goal statistics, and plays a flame animation with a flame collider enabled for half a
 * second. Update flashes the goal sprite white while headInPossession is true. Bullets and debris
 * entering the trigger are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoalScript : MonoBehaviour
{
    private GameController gameController;
    private AudioSource sfx;
    private CameraController mainCamera;
    private Animator anim;

    public SpriteRenderer goalSprite;
    public Material matWhite;
    /// <summary>
    /// Captured in Start so the sprite can go back to its own material after each white flash.
    /// </summary>
    private Material matDefault;

    public bool headInPossession;
    /// <summary>
    /// Time.time at which the goal material next toggles.
    /// </summary>
    private float goalFlashTimer;
    private float flashRate = 0.4f;
    private bool goalsAreWhite;

    public Collider2D flameCollider;

    public int goalId;
    public string flameName;

    public bool ownGoal = false;

    // Start is called before the first frame update
    private void Start()
    {
        sfx = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
        mainCamera = Camera.main.gameObject.GetComponent<CameraController>();

        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        if (gameController == null)
        {
            print("FUCK! No game controller!!");
        }

        matDefault = goalSprite.material;
    }

    // Update is called once per frame
    private void Update()
    {
        if (headInPossession == false)
        {
            goalSprite.material = matDefault;
        }
        else if (Time.time > goalFlashTimer)
        {
            // White lasts flashRate/4 = 0.1 seconds and default lasts flashRate*2.5 = 1.0 second,
            // giving a short flash every 1.1 seconds.
            if (!goalsAreWhite)
            {
                goalSprite.material = matWhite;
                goalsAreWhite = true;
                goalFlashTimer = Time.time + (flashRate / 4f);
            }
            else
            {
                goalSprite.material = matDefault;
                goalsAreWhite = false;
                goalFlashTimer = Time.time + (flashRate * 2.5f);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Head"))
        {
            #region automated own goal detection
            // HeadScript teamId uses 1 and 2, with 0 for no team; teamId 1 entering goal 1, or 2
            // entering goal 0, counts as an own goal.
            if(other.gameObject.GetComponent<HeadScript>().teamId == 1 && goalId == 1)
            {
                Debug.Log("Own Goal for Blue Team!!");
                ownGoal = true;
            }

            if (other.gameObject.GetComponent<HeadScript>().teamId == 2 && goalId == 0)
            {
                Debug.Log("Own Goal for Red Team!!");
                ownGoal = true;
            }

            // A head with no team falls back to lastTeamId under the same pairing.
            if (other.gameObject.GetComponent<HeadScript>().teamId == 0)
            {
                if (other.gameObject.GetComponent<HeadScript>().lastTeamId == 1 && goalId == 1)
                {
                    Debug.Log("Own Goal for Blue Team!!");
                    ownGoal = true;
                }

                if (other.gameObject.GetComponent<HeadScript>().lastTeamId == 2 && goalId == 0)
                {
                    Debug.Log("Own Goal for Red Team!!");
                    ownGoal = true;
                }
            }
            #endregion

            GoalWasScored(other.gameObject.GetComponent<HeadScript>().playerId);
        }

        if (other.CompareTag("Bullet") || other.CompareTag("Debris"))
        {
            Destroy(other.gameObject);
        }
    }

    /// <summary>
    /// The point always goes to team goalId; ownGoal decides only which lifetime stat and which
    /// player column are credited.
    /// </summary>
    public void GoalWasScored(int playerId)
    {
        // add score
        gameController.AddScore(goalId);

        if (!ownGoal)
        {
            PlayerPrefs.SetInt("stat_goals", PlayerPrefs.GetInt("stat_goals") + 1);

            if (PlayerPrefs.GetInt("stat_goals") >= 500)
            {
                if (DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
                {
                    SteamAchievements.script.UnlockSteamAchievement("achievement_07");
                }

                gameController.HandleHeadUnlock(4);
            }
        }
        else
        {
            PlayerPrefs.SetInt("stat_owngoals", PlayerPrefs.GetInt("stat_owngoals") + 1);

            if (PlayerPrefs.GetInt("stat_owngoals") >= 100 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
            {
                SteamAchievements.script.UnlockSteamAchievement("achievement_16");
            }
        }

        // start spawn head coroutine
        if (gameController.gameOver == false)
        {
            // ResetHead ignores the call if a head spawn is already pending.
            gameController.ResetHead();
        }

        if (!ownGoal)
        {
            gameController.AddGoalForPlayer(playerId);
        }
        else
        {
            gameController.AddOwnGoalForPlayer(playerId);
        }

        anim.Play(flameName);
        flameCollider.enabled = true;

        StartCoroutine(ResetFlameCollider());
        // Cleared after each goal so the next head is judged from scratch.
        ownGoal = false;
    }

    IEnumerator ResetFlameCollider()
    {
        // Scaled time, so while GameOver's 0.4 time scale lasts, the collider stays on for 1.25
        // real seconds.
        yield return new WaitForSeconds(0.5f);
        flameCollider.enabled = false;
    }
}

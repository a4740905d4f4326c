/*
 * Runs one two-team match: a countdown timer built from saved settings, per-team scores and
 * per-player kill, head-kill, goal and own-goal tallies, head and player respawns, overtime and
 * the end-of-match sequence. Start reads PlayerPrefs for the time limit, goal target and which of
 * four players exist, then enables and stacks those players' stat rows. Update ticks the timer,
 * and at zero CheckOvertime either ends the match for the leading team or starts overtime, where a
 * golden head spawns and the next AddScore ends the game. Other scripts report events through the
 * public methods, and gameOver, set only in GameOver, stops further spawning and scoring. Lifetime
 * statistics are PlayerPrefs counters that unlock Steam achievements and heads at thresholds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    [Header("Players and Head")]
    public GameObject head;
    public GameObject goldenHead;
    public GameObject bloodParticles;

    [Header("Spawn Points")]
    public Transform headSpawnPoint;

    private PlayerAssigner playerAssigner;

    [Header("UI Texts")]
    public Text[] scoreTexts;
    public Text[] bigScoreDisplay;
    public Text[] endScoreDisplay;
    public Text winningText;
    public Text[] killCountTexts;
    public Text[] headKillCountTexts;
    public Text[] playerGoalTexts;
    public Text[] playerOwnGoalTexts;
    public GameObject bigScore;

    [Header("UI Images")]
    private GameObject endGameStats;
    public Image[] playerIcons;
    public GameObject[] scoreTabs;
    public GameObject fadeIn;
    private Animator fadeAnim;
    
    [Header("Controllers")]
    public PauseController pauseController;
    public CameraController mainCamera;

    [Header("Audio Sources")]
    public AudioSource screamSfx;
    public AudioSource explosionSfx;
    public AudioSource countdownSfx;
    private AudioSource music;
    private GameObject replacementHead;

    [Header("Match Settings")]
    public int levelID = 0;
    public int firstTo = 10;
    public Text timerText;
    public float timeRemaining = 180;

    [Header("Post Processing Profiles")]
    public PostProcessingProfile defaultProfile;
    public PostProcessingProfile endGameProfile;

    [Header("End Game Assets")]
    public Color[] TextColours;

    /// <summary>
    /// Set only by GameOver; SpawnPlayer, SpawnHead, AddScore and GoalScript read it to stop
    /// spawning and scoring.
    /// </summary>
    [HideInInspector] public bool gameOver = false;
    [HideInInspector] public bool endGameActive = false;
    /// <summary>
    /// Team 0 is blue and team 1 is red, matching the scores indices and the GameOver branches.
    /// </summary>
    [HideInInspector] public bool blueVictory = false;
    [HideInInspector] public bool redVictory = false;
    [HideInInspector] public int winningTeam;

    /// <summary>
    /// Indexed by the team number passed to AddScore: 0 blue, 1 red.
    /// </summary>
    private int[] scores = new int[2];
    /// <summary>
    /// The four per-player arrays are indexed by zero-based player id, while EnablePlayer takes a
    /// one-based number and subtracts one.
    /// </summary>
    private int[] playerKills = new int[4];
    private int[] playerHeadKills = new int[4];
    private int[] playerGoals = new int[4];
    private int[] playerOwnGoals = new int[4];
    private int scoringTeam;

    /// <summary>
    /// Next whole second at which a countdown beep plays; starting at 10 gives one beep per second
    /// over the last ten seconds.
    /// </summary>
    private int countdownCounter = 10;
    private bool timerIsRunning = false;
    private bool overtime = false;

    // Start is called before the first frame update
    private void Start()
    {
        // vSync is turned off because Unity ignores targetFrameRate while vSync is on.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 120;

        Cursor.visible = false;

        // If the key is missing but levelID is -99, GetFloat returns 0, so the first inner check
        // fails and the second shows "VS".
        if (PlayerPrefs.HasKey("setting_time") || (levelID == -99))
        {
            // A positive saved time, in seconds, starts the clock with that length.
            if (PlayerPrefs.GetFloat("setting_time") > 0)
            {
                timerIsRunning = true;
                timerText.text = "00:00";
                timeRemaining = PlayerPrefs.GetFloat("setting_time");
            }

            // This is a separate check rather than an else. Level -99 overrides any time setting,
            // saved or not, and shows "VS" with no running timer.
            if (PlayerPrefs.GetFloat("setting_time") <= 0 || (levelID == -99))
            {
                timerIsRunning = false;
                timerText.text = "VS";
            }
        }
        else
        {
            // With no saved time setting, the inspector value of timeRemaining is replaced by 300
            // seconds.
            timerIsRunning = true;
            timerText.text = "00:00";
            timeRemaining = 300;
        }

        // Time.timeScale is global and survives scene loads, and GameOver lowers it to 0.4, so
        // each match starts back at normal speed.
        Time.timeScale = 1f;

        if (PlayerPrefs.HasKey("setting_goals"))
        {
            firstTo = PlayerPrefs.GetInt("setting_goals");
        }

        // Must run before the EnablePlayer calls below, which read head sprites from
        // playerAssigner.
        playerAssigner = FindObjectOfType<PlayerAssigner>();
        music = GetComponent<AudioSource>();
        foreach (Text ScoreText in scoreTexts)
        {
            ScoreText.text = 0.ToString();
        }
        for (int i = 0; i < scores.Length; i++)
        {
            scores[i] = 0;
        }

        // The fadeIn object must carry an Animator; GameOver plays its "FadeIn" state.
        fadeAnim = fadeIn.GetComponent<Animator>();

        // Each player slot counts as present only when its saved flag is exactly 1.
        if (PlayerPrefs.GetInt("Player1Exists") == 1)
        {
            EnablePlayer(1);
        }

        if (PlayerPrefs.GetInt("Player2Exists") == 1)
        {
            EnablePlayer(2);
        }

        if (PlayerPrefs.GetInt("Player3Exists") == 1)
        {
            EnablePlayer(3);
        }

        if (PlayerPrefs.GetInt("Player4Exists") == 1)
        {
            EnablePlayer(4);
        }

        // Starts at -1 so the first enabled row gets index 0. Rows stack 75 units apart whatever
        // slots they come from: with players 1 and 3 present, their rows sit at y 0 and -75, and
        // slots 2 and 4 stay hidden.
        float stepCounter = -1.0f;
        for (int x = 0; x < 4; x++)
        {
            // The enabled flag set by EnablePlayer marks a present player, so all five UI arrays
            // need at least four entries.
            if (killCountTexts[x].enabled)
            {
                stepCounter++;

                RectTransform killCountRect = killCountTexts[x].gameObject.GetComponent<RectTransform>();
                RectTransform headKillCountRect = headKillCountTexts[x].gameObject.GetComponent<RectTransform>();
                RectTransform playerGoalRect = playerGoalTexts[x].gameObject.GetComponent<RectTransform>();
                RectTransform playerOwnGoalRect = playerOwnGoalTexts[x].gameObject.GetComponent<RectTransform>();
                RectTransform playerIconRect = playerIcons[x].gameObject.GetComponent<RectTransform>();

                // Columns run left to right: icon at -225, kills at -75, head kills at 75, goals
                // at 225, own goals at 375.
                killCountRect.anchoredPosition = new Vector2(-75, (-75 * stepCounter));
                headKillCountRect.anchoredPosition = new Vector2(75, (-75 * stepCounter));
                playerGoalRect.anchoredPosition = new Vector2(225, (-75 * stepCounter));
                playerOwnGoalRect.anchoredPosition = new Vector2(375, (-75 * stepCounter));
                playerIconRect.anchoredPosition = new Vector2(-225, (-75 * stepCounter));
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (timerIsRunning)
        {
            if (timeRemaining > 0)
            {
                // Time.deltaTime is scaled, so the clock slows with Time.timeScale during the
                // end-of-match slow motion.
                timeRemaining -= Time.deltaTime;
                DisplayTime(timeRemaining);
            }
            else if (!overtime && !gameOver)
            {
                // This branch runs once, because timerIsRunning is cleared before CheckOvertime
                // picks a winner or starts overtime.
                Debug.Log("Time has run out!");
                timeRemaining = 0;
                timerIsRunning = false;
                timerText.text = "00:00";
                CheckOvertime();
            }

            if (timeRemaining < 10f)
            {
                timerText.color = Color.red;
            }

            // For example, once timeRemaining drops below 10 a beep plays and the counter becomes
            // 9; below 9 it beeps again, and so on.
            if (timeRemaining < countdownCounter)
            {
                countdownSfx.Play();
                countdownCounter -= 1;
            }
        }
    }

    void DisplayTime(float timeToDisplay)
    {
        // Adding one second rounds the display up: 59.4 seconds left shows "01:00" and 0.5 shows
        // "00:01", so "00:00" appears only when Update stops the timer.
        timeToDisplay += 1;

        float minutes = Mathf.FloorToInt(timeToDisplay / 60);
        float seconds = Mathf.FloorToInt(timeToDisplay % 60);

        timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    /// <summary>
    /// The player reappears after a random 2.5 to 3.5 second delay, and only if the match is still
    /// running then.
    /// </summary>
    public void Respawn(int id)
    {
        StartCoroutine(SpawnPlayer(id));
    }

    public void ResetHead()
    {
        // spawningHead stays set while a SpawnHead coroutine is pending, so repeated calls do not
        // queue extra heads.
        if (!spawningHead)
        {
            StartCoroutine(SpawnHead());
        }
    }

    /// <summary>
    /// id is zero-based, as the printed player number adds one; isHeadKill picks which column and
    /// lifetime counter to raise.
    /// </summary>
    public void AddKill(int id, bool isHeadKill)
    {
        print("player " + (id + 1) + " gets a kill!");
        if (isHeadKill)
        {
            playerHeadKills[id] += 1;
            headKillCountTexts[id].text = playerHeadKills[id].ToString();

            PlayerPrefs.SetInt("stat_head_kills", PlayerPrefs.GetInt("stat_head_kills") + 1);

            if (PlayerPrefs.GetInt("stat_head_kills") >= 1000 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
            {
                SteamAchievements.script.UnlockSteamAchievement("achievement_08");
            }
        }
        else
        {
            playerKills[id] += 1;
            killCountTexts[id].text = playerKills[id].ToString();

            PlayerPrefs.SetInt("stat_kills", PlayerPrefs.GetInt("stat_kills") + 1);

            if (PlayerPrefs.GetInt("stat_kills") >= 2000)
            {
                if (DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
                {
                    SteamAchievements.script.UnlockSteamAchievement("achievement_06");
                }

                // Runs on every regular kill past the threshold, which is harmless because
                // HandleHeadUnlock writes only the first time.
                HandleHeadUnlock(3);
            }
        }
    }

    public void AddScore(int team)
    {
        // Points are added only while the match runs, but the branching below still runs after
        // game over.
        if (!gameOver)
        {
            scoringTeam = team;
            scores[team] += 1;
            scoreTexts[team].text = scores[team].ToString();
            bigScoreDisplay[team].text = scores[team].ToString();
            endScoreDisplay[team].text = scores[team].ToString();
        }

        // In overtime, or on level -99, any goal ends the match at once for the scoring team.
        if (overtime || (levelID == -99))
        {
            GameOver(team);
            return;
        }
        else
        {
            // Below the target a goal plays the big score popup and goal effects; the match
            // continues.
            if (scores[team] < firstTo)
            {
                if (!gameOver && levelID != -99)
                {
                    StartCoroutine(ShowAndHideBigTexts());
                }

                GoalEffects();
            }
            else if (scores[team] == firstTo)
            {
                // Reaching exactly firstTo ends the match; for example with firstTo 10, the tenth
                // goal calls GameOver for that team.
                GameOver(team);
                StopCoroutine(SpawnHead());
            }
        }
    }

    /// <summary>
    /// Credits the goal to a zero-based player id in the goals column; own goals go to
    /// AddOwnGoalForPlayer.
    /// </summary>
    public void AddGoalForPlayer(int id)
    {
        print("player " + (id + 1) + " gets a goal!");
        playerGoals[id] += 1;
        playerGoalTexts[id].text = playerGoals[id].ToString();
    }

    public void AddOwnGoalForPlayer(int id)
    {
        print("player " + (id + 1) + " gets an OWN GOAL!");
        playerOwnGoals[id] += 1;
        playerOwnGoalTexts[id].text = playerOwnGoals[id].ToString();
    }

    IEnumerator SpawnPlayer(int id)
    {
        float spawnWait = Random.Range(2.5f, 3.5f);
        // WaitForSeconds uses scaled time, so slow motion lengthens the delay.
        yield return new WaitForSeconds(spawnWait);
        if (gameOver == false)
        {
            // The third argument to Spawn is true only on level -99.
            if (levelID == -99)
            {
                playerAssigner.Spawn(id, true, true);
            }
            else
            {
                playerAssigner.Spawn(id, true, false);
            }
        }
    }

    /// <summary>
    /// Set as SpawnHead starts and cleared only once a head has been instantiated.
    /// </summary>
    private bool spawningHead = false;
    IEnumerator SpawnHead()
    {
        spawningHead = true;
        float spawnWait;

        // Overtime waits 1.5 to 2 seconds before a head appears, against 2.5 to 4.5 in normal
        // play.
        if (overtime == true)
        {
            spawnWait = Random.Range(1.5f, 2f);
        }
        else
        {
            spawnWait = Random.Range(2.5f, 4.5f);
        }

        yield return new WaitForSeconds(spawnWait);
        if (overtime == true)
        {
            print("spawning golden head");
            if (gameOver == false)
            {
                // In overtime the golden head prefab replaces the normal one, and the timer text
                // becomes "OT".
                GameObject NewHead = Instantiate(goldenHead, headSpawnPoint.position, Quaternion.identity);
                timerText.text = ("OT");
                spawningHead = false;
            }
        }
        else if (scores[0] < firstTo && scores[1] < firstTo)
        {
            print("spawning head");
            if (gameOver == false)
            {
                GameObject NewHead = Instantiate(head, headSpawnPoint.position, Quaternion.identity);
                spawningHead = false;
            }
        }
    }

    IEnumerator ShowAndHideBigTexts()
    {
        // Realtime waits keep the popup timing fixed whatever Time.timeScale is: it appears 0.3
        // seconds after the goal and stays 1.5 seconds.
        yield return new WaitForSecondsRealtime(0.3f);
        bigScore.SetActive(true);
        yield return new WaitForSecondsRealtime(1.5f);
        bigScore.SetActive(false);
    }

    IEnumerator ResetTime(float waitTime, bool playGoalEffects)
    {
        // A realtime wait is needed because timeScale is lowered; at 0.4, a scaled 4 second wait
        // would take 10 real seconds.
        yield return new WaitForSecondsRealtime(waitTime);
        Time.timeScale = 1f;

        if (playGoalEffects)
        {
            GoalEffects();
        }
    }

    private void GoalEffects()
    {
        mainCamera.ShakeCamera(0.3f, 1.5f, 0, 0.4f);
        screamSfx.Play();
        explosionSfx.Play();
    }

    /// <summary>
    /// Called for the winning team index, from AddScore or CheckOvertime. It updates lifetime stats
    /// and achievements, then runs the slow-motion finale and freezes further play.
    /// </summary>
    private void GameOver(int team)
    {
        if (DebugModeController.achievementsMode == "achievements_on")
        {
            Debug.Log("Achievements are On! Attempting to unlock achievement");
            if (SteamManager.Initialized)
            {
                SteamAchievements.script.UnlockSteamAchievement("achievement_00");
            }
        }

        // The per-stage key is written once, so stat_stages_played counts distinct levels
        // finished, not matches.
        if (!PlayerPrefs.HasKey("stat_stage" + levelID))
        {
            PlayerPrefs.SetInt("stat_stage" + levelID, 1);
            PlayerPrefs.SetInt("stat_stages_played", PlayerPrefs.GetInt("stat_stages_played") + 1);
        }

        Debug.Log("Stages played on: " + PlayerPrefs.GetInt("stat_stages_played"));

        if (PlayerPrefs.GetInt("stat_stages_played") >= 23 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
        {
            SteamAchievements.script.UnlockSteamAchievement("achievement_02");
        }

        winningTeam = team;

        int losingTeam;
        if (winningTeam == 0)
        {
            losingTeam = 1;
            Debug.Log("winning team: Blue");
            blueVictory = true;
            PlayerPrefs.SetInt("stat_blue_wins", PlayerPrefs.GetInt("stat_blue_wins") + 1);
        }
        else
        {
            losingTeam = 0;
            Debug.Log("winning team: Red");
            redVictory = true;

            PlayerPrefs.SetInt("stat_red_wins", PlayerPrefs.GetInt("stat_red_wins") + 1);
        }

        // The 100-win head unlock also needs achievements mode on, unlike the kill and goal
        // unlocks.
        if ((PlayerPrefs.GetInt("stat_red_wins") + PlayerPrefs.GetInt("stat_blue_wins")) >= 100 && DebugModeController.achievementsMode == "achievements_on")
        {
            if (SteamManager.Initialized)
            {
                SteamAchievements.script.UnlockSteamAchievement("achievement_04");
            }

            HandleHeadUnlock(2);
        }

        if ((PlayerPrefs.GetInt("stat_red_wins") + PlayerPrefs.GetInt("stat_blue_wins")) >= 1000 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
        {
            SteamAchievements.script.UnlockSteamAchievement("achievement_05");
        }

        mainCamera.ShakeCamera(0.3f, 1.5f, 0, 0.4f);
        // Halved pitch plays the goal sounds slower and deeper to go with the slow motion set
        // below.
        screamSfx.pitch = 0.5f;
        explosionSfx.pitch = 0.5f;
        screamSfx.Play();
        explosionSfx.Play();

        Time.timeScale = 0.4f;
        StartCoroutine(ResetTime(4f, false));
        fadeAnim.Play("FadeIn");

        // A shutout with more than one goal, such as 3–0, shows "PILLAGED!"; a 1–0 win keeps the
        // existing winning text.
        if (scores[losingTeam] == 0 && (levelID != -99) && scores[winningTeam] > 1)
        {
            winningText.text = ("PILLAGED!");
        }

        winningText.gameObject.SetActive(true);

        music.Stop();

        gameOver = true;
        timerIsRunning = false;

        // The main camera must carry a PostProcessingBehaviour; its profile switches to the
        // end-game look.
        Camera.main.GetComponent<PostProcessingBehaviour>().profile = endGameProfile;
        for (int i = 0; i < scoreTabs.Length; i++)
        {
            scoreTabs[i].gameObject.SetActive(false);
        }
    }

    private void EnablePlayer(int playerNo)
    {
        // Taking the saved colour mod 2 maps even values to TextColours[0] and odd ones to
        // TextColours[1], so TextColours needs two entries.
        int colourID = PlayerPrefs.GetInt("player" + playerNo + "color") % 2;
        print(colourID);
        print(TextColours[colourID]);

        // The saved head index selects the icon sprite from playerAssigner.heads and must be
        // within that array.
        int playerHeadID = PlayerPrefs.GetInt("player" + playerNo + "head");

        playerIcons[playerNo - 1].GetComponent<Image>().sprite = playerAssigner.heads[playerHeadID];

        killCountTexts[playerNo - 1].color = TextColours[colourID];
        headKillCountTexts[playerNo - 1].color = TextColours[colourID];
        playerGoalTexts[playerNo - 1].color = TextColours[colourID];
        playerOwnGoalTexts[playerNo - 1].color = TextColours[colourID];

        // Enabling these texts also flags the row for the layout loop in Start.
        killCountTexts[playerNo - 1].enabled = true;
        headKillCountTexts[playerNo - 1].enabled = true;
        playerGoalTexts[playerNo - 1].enabled = true;
        playerOwnGoalTexts[playerNo - 1].enabled = true;
        playerIcons[playerNo - 1].enabled = true;
    }

    private void CheckOvertime()
    {
        // A tie when time runs out starts overtime; otherwise the leader wins, so a 3–5 score
        // calls GameOver(1).
        if (scores[0] == scores[1])
        {
            SetOvertime();
        }
        else
        {
            int id = (scores[0] > scores[1]) ? 0 : 1;
            GameOver(id);
        }
    }

    void SetOvertime()
    {
        Debug.Log("Overtime Started");
        overtime = true;

        StartCoroutine(ShowOvertimeText());

        // Any head already in play is destroyed so only the golden head remains in overtime.
        if (GameObject.FindGameObjectWithTag("Head") != null)
        {
            GameObject oldHead = GameObject.FindGameObjectWithTag("Head");

            oldHead.gameObject.GetComponent<AudioSource>().Play();
            if (oldHead.GetComponent<HeadScript>().isAttached)
            {
                // The head hangs three transform levels below its carrier's Player component;
                // clearing carryingHead frees that player before the head is destroyed.
                Player playerWhoWasCarryingHead = oldHead.transform.parent.transform.parent.transform.parent.GetComponent<Player>();

                playerWhoWasCarryingHead.carryingHead = false;
                playerWhoWasCarryingHead.UpdateEnergyIndicator();

                Debug.Log("head was attached to: " + playerWhoWasCarryingHead); 
            }
           

            Instantiate(bloodParticles, oldHead.transform.position, Quaternion.identity);
            Destroy(oldHead);
        }

        // Skipped when a spawn is already pending, but that coroutine then spawns the golden head
        // because overtime is now set.
        if (!spawningHead)
        {
            StartCoroutine(SpawnHead());
        }


        PlayerPrefs.SetInt("stat_overtime", PlayerPrefs.GetInt("stat_overtime") + 1);

        if (DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
        {
            SteamAchievements.script.UnlockSteamAchievement("achievement_01");
        }

        HandleHeadUnlock(1);
    }

    IEnumerator ShowOvertimeText()
    {
        // The current text is saved and restored so GameOver can still show it later; the realtime
        // wait keeps the banner at 1.25 seconds.
        string defaultText = winningText.text;
        winningText.text = ("GOLDEN HEAD!");
        winningText.gameObject.SetActive(true);
        mainCamera.ShakeCamera(0.3f, 1.5f, 0, 0.4f);
        yield return new WaitForSecondsRealtime(1.25f);
        winningText.gameObject.SetActive(false);
        winningText.text = defaultText;
    }

    /// <summary>
    /// Each case writes only when its head is not yet unlocked, so the notification flag is set
    /// once per head; numbers outside 1 to 4 do nothing.
    /// </summary>
    public void HandleHeadUnlock(int head)
    {
        switch (head)
        {
            case 1:
                if(PlayerPrefs.GetInt("setting_head_01_unlocked") < 1)
                {
                    PlayerPrefs.SetInt("setting_head_01_unlocked", 1);
                    PlayerPrefs.SetInt("setting_head_notification", 1);
                }
                break;
            case 2:
                if (PlayerPrefs.GetInt("setting_head_02_unlocked") < 1)
                {
                    PlayerPrefs.SetInt("setting_head_02_unlocked", 1);
                    PlayerPrefs.SetInt("setting_head_notification", 1);
                }
                break;
            case 3:
                if (PlayerPrefs.GetInt("setting_head_03_unlocked") < 1)
                {
                    PlayerPrefs.SetInt("setting_head_03_unlocked", 1);
                    PlayerPrefs.SetInt("setting_head_notification", 1);
                }
                break;
            case 4:
                if (PlayerPrefs.GetInt("setting_head_04_unlocked") < 1)
                {
                    PlayerPrefs.SetInt("setting_head_04_unlocked", 1);
                    PlayerPrefs.SetInt("setting_head_notification", 1);
                }
                break;
        }
    }
}

/*
 * Drives a start menu built from CanvasGroup panels. Each Show method makes one panel visible and
 * interactable, hides the others by alpha, swaps backgrounds and particles, sets the matching
 * *Active flag and selects a starting button. Start picks the first panel from
 * StaticVariables.menuState, which PauseController writes before it loads this menu. The
 * EventTrigger on each button about to be selected is turned off and then back on by
 * EnableEventTriggers once the frame ends. Stats are read from PlayerPrefs into Text fields, and
 * LoadScene arms a timer that Update counts down before switching scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuNavigationController : MonoBehaviour
{
    /// <summary>
    /// Set by LoadScene. While it is true, Update counts timer down and loads sceneToLoad when the
    /// timer reaches zero.
    /// </summary>
    private bool waitingToLoadScene = false;
    /// <summary>
    /// The countdown only runs once LoadScene sets waitingToLoadScene, so a load requested at any
    /// time still waits the 0.9 seconds that Start stores here.
    /// </summary>
    private float timer = 0f;
    private string sceneToLoad;
    /// <summary>
    /// Counts p presses in the Windows editor. The third press resets every stat and sets this back
    /// to zero.
    /// </summary>
    private int resetCounter = 0;
    /// <summary>
    /// Counts o presses in the Windows editor. The third press sets every stat to 9999 and sets
    /// this back to zero.
    /// </summary>
    private int maxStatsCounter = 0;
    private int deleteStatsCounter = 0;

    [Header("Components")]
    public CameraController mainCamera;
    public EventSystem eventSystem;
    public CanvasGroup mainMenu;
    public GameObject mainMenuButtonGroup;
    public CanvasGroup sideSelectMenu;
    public CanvasGroup stageSelectMenu;
    public CanvasGroup mainOptionsMenu;
    public CanvasGroup matchOptionsMenu;
    public Button initialMainMenuButton;
    public Button initialStageSelectMenuButton;
    public Text stageNameText;
    public Image stageImage;
    public Sprite firstStageImage;
    public Sprite matchOptionsImage;
    public GameObject notificationOuter;
    public GameObject notificationInner;
    public Button initialMainOptionsMenuButton;
    public Button initialMatchOptionsMenuButton;
    public Button mainMenuOptionsButton;
    public Text mainMenuPlayButtonText;
    public Button matchOptionsButton;
    public GameObject[] optionsButtons;
    public GameObject mainMenuBackground;
    public GameObject templeBackground;
    public GameObject desertBackground;
    public GameObject spaceBackgorund;
    public ParticleSystem lightningParticles;
    public GameObject templeParticles;
    public GameObject desertParticles;
    public Color textYellow;

    [Header("Options Menu Elements")]
    public GameObject controls;
    public GameObject stats;
    public GameObject credits;

    [Header("Stats")]
    public Text totalMatchesText;
    public Text blueWinsText;
    public Text redWinsText;
    public Text goalsText;
    public Text OTText;
    public Text killsText;
    public Text headKillsText;
    public Text headshotsText;
    public Text playersTeleportedText;
    public Text headsTeleportedText;
    public Text gunsTeleportedText;
    public Text immolationsText;
    public Text kamikazeGoalsText;
    public Text ownGoalsText;
    public Text frogStompsText;

    /// <summary>
    /// Each Show method sets exactly one of these five flags to true and the other four to false,
    /// which records the current panel.
    /// </summary>
    public bool mainMenuActive;
    public bool sideSelectMenuActive;
    public bool stageSelectMenuActive;
    public bool mainOptionsMenuActive;
    public bool matchOptionsMenuActive;

    void Start()
    {
        // A null state and "mainMenu" both open the main menu with the play button selected. Any
        // value other than these and "stageSelect" opens no panel here.
        if(StaticVariables.menuState == null || StaticVariables.menuState == "mainMenu")
        {
            ShowMainMenu("play");
        }
        else if(StaticVariables.menuState == "stageSelect")
        {
            ShowStageSelectMenu("stage");
        }
        // Shows or hides the notification objects from the stored setting before the player can
        // interact.
        SetNotification();
        timer = 0.9f;
        waitingToLoadScene = false;
    }

    void Update()
    {
        if(waitingToLoadScene)
        {
            // Time.deltaTime is scaled, so a timeScale of 0 would hold this countdown.
            timer -= Time.deltaTime;
            if(timer <= 0f)
            {
                SceneManager.LoadScene(sceneToLoad);
            }
        }

        // Check the platform to only enable this in the Windows editor
        if (Application.platform == RuntimePlatform.WindowsEditor && Input.GetKeyDown("p"))
        {
            resetCounter++;
            // The counter must pass 2, so the reset fires on the third p press. Pressing o does
            // not clear this count.
            if (resetCounter > 2)
            {
                Debug.Log("Resetting Statistics in PlayerPrefs!");
                ResetPlayerPrefs();
                resetCounter = 0;
            }
        }

        // Check the platform to only enable this in the Windows editor
        if (Application.platform == RuntimePlatform.WindowsEditor && Input.GetKeyDown("o"))
        {
            maxStatsCounter++;
            if (maxStatsCounter > 2)
            {
                Debug.Log("Maxing Statistics in PlayerPrefs!");
                MaxPlayerStats();
                maxStatsCounter = 0;
            }
        }
    }

    public void ShowMainMenu(string button)
    {
        // Turns the EventSystem back on, since ShowSideSelectMenu turns it off.
        eventSystem.enabled = true;
        // The two buttons that may be selected below have their EventTrigger disabled, so Select()
        // in this frame does not run their trigger handlers. EnableEventTriggers turns the
        // triggers back on after the frame ends.
        initialMainMenuButton.gameObject.GetComponent<EventTrigger>().enabled = false;
        mainMenuOptionsButton.gameObject.GetComponent<EventTrigger>().enabled = false;
        
        // HECK manually disabling the old options buttons
        foreach (GameObject button_object in optionsButtons)
        {
            button_object.SetActive(false);
        }
        // The single options button comes back after the loop, because ShowMainOptionsMenu hides
        // it while it shows optionsButtons.
        mainMenuOptionsButton.gameObject.SetActive(true);

        mainMenu.interactable = true;
        mainMenu.alpha = 1.0f;

        mainMenuBackground.SetActive(true);
        lightningParticles.gameObject.SetActive(true);
        templeParticles.SetActive(true);
        desertParticles.SetActive(false);

        sideSelectMenu.interactable = false;
        sideSelectMenu.alpha = 0.0f;
        
        stageSelectMenu.interactable = false;
        stageSelectMenu.alpha = 0.0f;

        mainOptionsMenu.interactable = false;
        mainOptionsMenu.alpha = 0.0f;
        
        mainMenuActive = true;
        sideSelectMenuActive = false;
        stageSelectMenuActive = false;
        mainOptionsMenuActive = false;
        matchOptionsMenuActive = false;

        // Only "play" and "options" select a button. Any other string leaves the selection
        // unchanged but still schedules the trigger re-enable. "play" also tints the play text
        // with textYellow.
        if(button == "play")
        {
            initialMainMenuButton.Select();
            mainMenuPlayButtonText.color = textYellow;
        }
        else if(button == "options")
        {
            mainMenuOptionsButton.Select();
        }
        // Once the frame ends, EnableEventTriggers turns on the EventTriggers of all six starting
        // buttons, not only the two disabled here.
        StartCoroutine(EnableEventTriggers());
    }

    public void ShowSideSelectMenu()
    {
        // With the EventSystem off, that system handles no navigation or submit input while this
        // panel shows, and no button is selected.
        eventSystem.enabled = false;

        mainMenu.interactable = false;
        mainMenu.alpha = 0.0f;

        mainMenuBackground.SetActive(false);
        lightningParticles.gameObject.SetActive(false);

        sideSelectMenu.interactable = true;
        sideSelectMenu.alpha = 1.0f;

        // Side select always resets to the temple background and particles.
        templeBackground.SetActive(true);
        templeParticles.SetActive(true);
        desertBackground.SetActive(false);
        desertParticles.SetActive(false);
        spaceBackgorund.SetActive(false);
        
        stageSelectMenu.interactable = false;
        stageSelectMenu.alpha = 0.0f;

        mainOptionsMenu.interactable = false;
        mainOptionsMenu.alpha = 0.0f;

        matchOptionsMenu.interactable = false;
        matchOptionsMenu.alpha = 0.0f;

        mainMenuActive = false;
        sideSelectMenuActive = true;
        stageSelectMenuActive = false;
        mainOptionsMenuActive = false;
        matchOptionsMenuActive = false;
    }

    public void ShowStageSelectMenu(string button)
    {
        eventSystem.enabled = true;
        // Same trigger-disable step as ShowMainMenu, applied to the two buttons this method may
        // select.
        initialStageSelectMenuButton.gameObject.GetComponent<EventTrigger>().enabled = false;
        matchOptionsButton.gameObject.GetComponent<EventTrigger>().enabled = false;

        mainMenu.interactable = false;
        mainMenu.alpha = 0.0f;

        mainMenuBackground.SetActive(false);
        lightningParticles.gameObject.SetActive(false);

        sideSelectMenu.interactable = false;
        sideSelectMenu.alpha = 0.0f;

        stageSelectMenu.interactable = true;
        stageSelectMenu.alpha = 1.0f;

        // Sets the preview to the first stage by default. The "options" branch replaces both the
        // text and the sprite.
        stageNameText.text = "TEMPLE: CASCADE CHAOS";
        stageImage.sprite = firstStageImage;

        mainOptionsMenu.interactable = false;
        mainOptionsMenu.alpha = 0.0f;

        matchOptionsMenu.interactable = false;
        matchOptionsMenu.alpha = 0.0f;

        mainMenuActive = false;
        sideSelectMenuActive = false;
        stageSelectMenuActive = true;
        mainOptionsMenuActive = false;
        matchOptionsMenuActive = false;

        // "stage" selects the first stage button and returns the backgrounds to temple. "options"
        // leaves the backgrounds as they were.
        if (button == "stage")
        {
            initialStageSelectMenuButton.Select();
            templeBackground.SetActive(true);
            desertBackground.SetActive(false);
            spaceBackgorund.SetActive(false);
            templeParticles.SetActive(true);
            desertParticles.SetActive(false);
        }
        else if (button == "options") // press initial match options button
        {
            matchOptionsButton.Select();
            stageNameText.text = "MATCH OPTIONS";
            stageImage.sprite = matchOptionsImage;
            // ShowMatchOptionsMenu stores setting_head_notification as 0, so arriving through this
            // branch hides the notification objects.
            SetNotification();
        }
        StartCoroutine(EnableEventTriggers());
    }

    public void ShowMainOptionsMenu()
    {
        // eventSystem.enabled is left as it was. Only this button's trigger is disabled before the
        // Select below.
        initialMainOptionsMenuButton.gameObject.GetComponent<EventTrigger>().enabled = false;

        mainMenu.interactable = false;
        mainMenu.alpha = 0.0f;

        mainMenuBackground.SetActive(false);
        lightningParticles.gameObject.SetActive(false);

        sideSelectMenu.interactable = false;
        sideSelectMenu.alpha = 0.0f;

        stageSelectMenu.interactable = false;
        stageSelectMenu.alpha = 0.0f;

        mainOptionsMenu.interactable = true;
        mainOptionsMenu.alpha = 1.0f;

        // Reveals the options buttons that ShowMainMenu hides. The single main-menu options button
        // is hidden further down.
        foreach(GameObject button_object in optionsButtons)
        {
            button_object.SetActive(true);
        }

        matchOptionsMenu.interactable = false;
        matchOptionsMenu.alpha = 0.0f;

        mainMenuActive = false;
        sideSelectMenuActive = false;
        stageSelectMenuActive = false;
        mainOptionsMenuActive = true;
        matchOptionsMenuActive = false;
        
        mainMenuOptionsButton.gameObject.SetActive(false);

        initialMainOptionsMenuButton.Select();
        initialMainOptionsMenuButton.gameObject.GetComponent<MatchOptionsButtonController>().SelectOption();

        StartCoroutine(EnableEventTriggers());
    }

    public void ShowMatchOptionsMenu()
    {
        initialMatchOptionsMenuButton.gameObject.GetComponent<EventTrigger>().enabled = false;
        // Once this is 0, SetNotification hides the notification until something stores 1 or more.
        PlayerPrefs.SetInt("setting_head_notification", 0);

        mainMenu.interactable = false;
        mainMenu.alpha = 0.0f;

        mainMenuBackground.SetActive(false);
        lightningParticles.gameObject.SetActive(false);

        sideSelectMenu.interactable = false;
        sideSelectMenu.alpha = 0.0f;

        stageSelectMenu.interactable = false;
        stageSelectMenu.alpha = 0.0f;
        
        mainOptionsMenu.interactable = false;
        mainOptionsMenu.alpha = 0.0f;
        
        matchOptionsMenu.interactable = true;
        matchOptionsMenu.alpha = 1.0f;

        mainMenuActive = false;
        sideSelectMenuActive = false;
        stageSelectMenuActive = false;
        mainOptionsMenuActive = false;
        matchOptionsMenuActive = true;

        initialMatchOptionsMenuButton.Select();
        initialMatchOptionsMenuButton.gameObject.GetComponent<MatchOptionsButtonController>().SelectOption();
        StartCoroutine(EnableEventTriggers());
    }

    /// <summary>
    /// WaitForEndOfFrame resumes after the current frame is rendered, so the Select() calls made
    /// earlier in that frame have already run with the triggers off. Each of the six buttons needs
    /// an EventTrigger component, or GetComponent returns null and setting enabled throws.
    /// </summary>
    public IEnumerator EnableEventTriggers()
    {
        yield return new WaitForEndOfFrame();
        initialMainMenuButton.gameObject.GetComponent<EventTrigger>().enabled = true;
        mainMenuOptionsButton.gameObject.GetComponent<EventTrigger>().enabled = true;
        initialStageSelectMenuButton.gameObject.GetComponent<EventTrigger>().enabled = true;
        matchOptionsButton.gameObject.GetComponent<EventTrigger>().enabled = true;
        initialMatchOptionsMenuButton.gameObject.GetComponent<EventTrigger>().enabled = true;
        initialMainOptionsMenuButton.gameObject.GetComponent<EventTrigger>().enabled = true;
    }

    /// <summary>
    /// Toggles the controls panel and hides stats and credits. ShowStats and ShowCredits do the
    /// same for their own panels, so through these three at most one panel is showing.
    /// </summary>
    public void ShowControls()
    {
        if (!controls.activeSelf){
            controls.SetActive(true);
        }
        else
        {
            controls.SetActive(false);
        }
        stats.SetActive(false);
        credits.SetActive(false);
    }

    public void ShowStats()
    {
        if (!stats.activeSelf){
            stats.SetActive(true);
        }
        else
        {
            stats.SetActive(false);
        }
        controls.SetActive(false);
        credits.SetActive(false);
        // The text is refreshed from PlayerPrefs even when this call hides the panel.
        UpdatePlayerStats();
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a key never written, so stats start at zero. Example: 5
    /// kills and 2 head kills show 7 under kills and 2 under head kills. 3 blue wins and 4 red wins
    /// show 7 matches.
    /// </summary>
    private void UpdatePlayerStats()
    {
        int redWins = PlayerPrefs.GetInt("stat_red_wins");
        int blueWins = PlayerPrefs.GetInt("stat_blue_wins");
        int matches = blueWins + redWins;

        int kills = PlayerPrefs.GetInt("stat_kills");
        int headKills = PlayerPrefs.GetInt("stat_head_kills");
        int combinedKills = kills + headKills;
        
        int ot = PlayerPrefs.GetInt("stat_overtime");
        int goals = PlayerPrefs.GetInt("stat_goals");
        int headshots = PlayerPrefs.GetInt("stat_headshot");
        int playersTeleported = PlayerPrefs.GetInt("stat_playersteleported");
        int headsTeleported = PlayerPrefs.GetInt("stat_headsteleported");
        int gunsTeleported = PlayerPrefs.GetInt("stat_gunsteleported");
        int immolations = PlayerPrefs.GetInt("stat_immolations");
        int kamikazeGoals = PlayerPrefs.GetInt("stat_kamikaze_goals");
        int ownGoals = PlayerPrefs.GetInt("stat_owngoals");
        int frogStomps = PlayerPrefs.GetInt("stat_frogstomps");

        // Adding "" turns each int into its decimal string.
        totalMatchesText.text = matches + "";
        blueWinsText.text = blueWins + "";
        redWinsText.text = redWins + "";
        goalsText.text = goals + "";
        OTText.text = ot + "";
        killsText.text = combinedKills + "";
        headKillsText.text = headKills + "";
        headshotsText.text = headshots + "";
        playersTeleportedText.text = playersTeleported + "";
        headsTeleportedText.text = headsTeleported + "";
        gunsTeleportedText.text = gunsTeleported + "";
        immolationsText.text = immolations + "";
        kamikazeGoalsText.text = kamikazeGoals + "";
        ownGoalsText.text = ownGoals + "";
        frogStompsText.text = frogStomps + "";
    }

    public void ShowCredits()
    {
        if (!credits.activeSelf){
            credits.SetActive(true);
        }
        else
        {
            credits.SetActive(false);
        }
        controls.SetActive(false);
        stats.SetActive(false);
    }

    public void ShakeCamera()
    {
        mainCamera.ShakeCamera(0.3f, 1.5f, 0, 0.4f);
    }

    /// <summary>
    /// Only stores the target and arms the countdown. Update calls SceneManager.LoadScene about 0.9
    /// seconds later. Deactivating the button group keeps its buttons from being pressed during the
    /// wait.
    /// </summary>
    public void LoadScene(string scene)
    {
        sceneToLoad = scene;
        waitingToLoadScene = true;

        mainMenuButtonGroup.SetActive(false);
    }

    /// <summary>
    /// Zeroes every stat key that UpdatePlayerStats reads, then refreshes the texts. It is reached
    /// only through the editor p-key path in Update.
    /// </summary>
    private void ResetPlayerPrefs()
    {
        PlayerPrefs.SetInt("stat_red_wins", 0);
        PlayerPrefs.SetInt("stat_blue_wins", 0);
        
        PlayerPrefs.SetInt("stat_kills", 0);
        PlayerPrefs.SetInt("stat_head_kills", 0);
        
        PlayerPrefs.SetInt("stat_overtime", 0);
        PlayerPrefs.SetInt("stat_goals", 0);
        PlayerPrefs.SetInt("stat_headshot", 0);
        PlayerPrefs.SetInt("stat_playersteleported", 0);
        PlayerPrefs.SetInt("stat_headsteleported", 0);
        PlayerPrefs.SetInt("stat_gunsteleported", 0);
        PlayerPrefs.SetInt("stat_immolations", 0);
        PlayerPrefs.SetInt("stat_kamikaze_goals", 0);
        PlayerPrefs.SetInt("stat_owngoals", 0);
        PlayerPrefs.SetInt("stat_frogstomps", 0);

        UpdatePlayerStats();
    }

    /// <summary>
    /// Sets each stat to 9999, so the matches total and the combined kills both show 19998.
    /// </summary>
    private void MaxPlayerStats()
    {
        PlayerPrefs.SetInt("stat_red_wins", 9999);
        PlayerPrefs.SetInt("stat_blue_wins", 9999);

        PlayerPrefs.SetInt("stat_kills", 9999);
        PlayerPrefs.SetInt("stat_head_kills", 9999);

        PlayerPrefs.SetInt("stat_overtime", 9999);
        PlayerPrefs.SetInt("stat_goals", 9999);
        PlayerPrefs.SetInt("stat_headshot", 9999);
        PlayerPrefs.SetInt("stat_playersteleported", 9999);
        PlayerPrefs.SetInt("stat_headsteleported", 9999);
        PlayerPrefs.SetInt("stat_gunsteleported", 9999);
        PlayerPrefs.SetInt("stat_immolations", 9999);
        PlayerPrefs.SetInt("stat_kamikaze_goals", 9999);
        PlayerPrefs.SetInt("stat_owngoals", 9999);
        PlayerPrefs.SetInt("stat_frogstomps", 9999);
        
        UpdatePlayerStats();
    }

    private void SetNotification()
    {
        // Any stored value of 1 or more shows both objects. A value of 0 or a missing key hides
        // them.
        if(PlayerPrefs.GetInt("setting_head_notification") >= 1)
        {
            notificationOuter.SetActive(true);
            notificationInner.SetActive(true);
        }
        else
        {
            notificationOuter.SetActive(false);
            notificationInner.SetActive(false);
        }
    }
}

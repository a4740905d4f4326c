/*
 * Pauses and resumes a match and loads scenes from its menus. Update toggles pause on the "Pause"
 * button unless the game is over. PauseGame sets timeScale to 0, mutes the music, swaps the
 * post-processing profile and copies the scores onto the pause screen. The restart and quit
 * actions only record a target scene. Update loads that scene once the button sound stops. The
 * resume button is selected while its EventTrigger is off, and a coroutine turns the trigger back
 * on when the frame ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;

public class PauseController : MonoBehaviour
{
    public PostProcessingProfile defaultProfile;
    public PostProcessingProfile pauseProfile;
    public GameObject pauseMenu;
    public GameObject playBallTextObject;
    public GameObject controlLayout;
    public GameController gameController;
    public Button resumeButton;
    public Button restartButton;
    public Button quitButton;
    public CanvasGroup pauseMenuGroup;
    public CanvasGroup endGameMenuGroup;
    public CanvasGroup pauseButtonGroup;
    public AudioSource levelMusic;
    private AudioSource sfx;
    private Camera mainCamera;

    [Header("Texts")]
    public Text bigScoreBlue;
    public Text bigScoreRed;
    public GameObject gameScorePanel;
    public Text currentBlueScore;
    public Text currentRedScore;

    [HideInInspector] public bool paused = false;
    private bool warmUpLoad = false;

    public SceneLoader sceneController;
    private string sceneToLoad;

    private GameObject lastSelectedButton;

    void Start()
    {
        Cursor.visible = false;

        sceneToLoad = SceneManager.GetActiveScene().name;
        
        EventSystem.current.SetSelectedGameObject(null);

        sfx = GetComponent<AudioSource>();

        warmUpLoad = false;

        mainCamera = Camera.main;

        // Stays off until PauseGame turns it on again, one frame end after it selects the resume
        // button.
        resumeButton.gameObject.GetComponent<EventTrigger>().enabled = false;
        lastSelectedButton = new GameObject();
    }

    /// <summary>
    /// timeScale and music come back at once. paused, the pause menu and the control layout only
    /// reset once the frame ends, in DelayedResumeGame.
    /// </summary>
    public void ResumeGame()
    {
        StartCoroutine(DelayedResumeGame());
        Time.timeScale = 1f;
        levelMusic.volume = 1f;
        sfx.Play();

        pauseMenuGroup.interactable = false;
        pauseButtonGroup.alpha = 0.0f;
        Debug.Log("Resume button pressed");
        gameScorePanel.SetActive(true);
        mainCamera.GetComponent<PostProcessingBehaviour>().profile = defaultProfile;
    }

    IEnumerator DelayedResumeGame()
    {
        yield return new WaitForEndOfFrame();

        paused = false;
        pauseMenu.SetActive(false);
        controlLayout.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
        resumeButton.gameObject.GetComponent<EventTrigger>().enabled = false;
        
        mainCamera.GetComponent<CameraController>().ResumeShaking();
    }

    public void PauseGame()
    {
        sfx.Play();
        mainCamera.GetComponent<CameraController>().PauseShaking();
        // With timeScale at 0, scaled time stops, but the WaitForEndOfFrame coroutines used here
        // still complete.
        Time.timeScale = 0f;
        paused = true;
        pauseMenu.SetActive(true);

        pauseMenuGroup.interactable = true;
        pauseButtonGroup.alpha = 1.0f;

        playBallTextObject.SetActive(false);

        // The resume button is selected while its EventTrigger is still off.
        // EnableResumeButtonEventTriggers turns the trigger on after this frame.
        EventSystem.current.SetSelectedGameObject(resumeButton.gameObject);

        levelMusic.volume = 0f;

        StartCoroutine(EnableResumeButtonEventTriggers());

        mainCamera.GetComponent<PostProcessingBehaviour>().profile = pauseProfile;
        gameScorePanel.SetActive(false);

        // The large pause-screen scores copy the text of the in-game labels, whose panel is hidden
        // just above.
        bigScoreBlue.text = currentBlueScore.text;
        bigScoreRed.text = currentRedScore.text;

    }

    public void RestartLevel()
    {
        sfx.Play();
        sceneToLoad = SceneManager.GetActiveScene().name;

        pauseMenuGroup.interactable = false;
        pauseButtonGroup.alpha = 0.0f;

        endGameMenuGroup.interactable = false;
        endGameMenuGroup.alpha = 0.0f;

        // Update loads the scene only after sfx has finished, so the click sound plays out before
        // the switch.
        warmUpLoad = true;
    }

    public void ReturnToStageSelect()
    {
        sfx.Play();

        // MenuNavigationController reads this in Start to open stage select instead of the main
        // menu.
        StaticVariables.menuState = "stageSelect";
        sceneToLoad = "StartMenu";

        pauseMenuGroup.interactable = false;
        pauseButtonGroup.alpha = 0.0f;

        endGameMenuGroup.interactable = false;
        endGameMenuGroup.alpha = 0.0f;

        warmUpLoad = true;
    }

    public void QuitToMenu()
    {
        sfx.Play();

        StaticVariables.menuState = "mainMenu";
        sceneToLoad = "StartMenu";

        pauseMenuGroup.interactable = false;
        pauseButtonGroup.alpha = 0.0f;

        endGameMenuGroup.interactable = false;
        endGameMenuGroup.alpha = 0.0f;
        
        warmUpLoad = true;
    }

    public void ShowControls()
    {
        sfx.Play();
        // Show/hide controls
        if (controlLayout.activeSelf){
            controlLayout.SetActive(false);
        }
        else
        {
            controlLayout.SetActive(true);
        }
    }
    
    private IEnumerator EnableResumeButtonEventTriggers()
    {
        yield return new WaitForEndOfFrame();
        resumeButton.gameObject.GetComponent<EventTrigger>().enabled = true;
    }

    void Update()
    {        
        // The pause button does nothing once gameController.gameOver is true.
        if (!gameController.gameOver && Input.GetButtonDown("Pause"))
        {
            if (!paused)
            {
                PauseGame();
            }
            else
            {
                ResumeGame();
            }
        }

        // Checked every frame: with warmUpLoad set, the load waits until the sound started by the
        // button has stopped.
        if (!sfx.isPlaying && warmUpLoad == true)
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}

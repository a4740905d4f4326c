/*
 * Holds the tutorial level on a welcome screen. Start freezes time, marks the game paused, mutes
 * the music and leaves the start button's EventTrigger off until the end of the first frame.
 * HideTutorialWelcome restores time, swaps the welcome canvas for the score panel and shows the
 * first instruction, while QuitToMenu plays a sound and loads the start menu once it ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TutorialWelcomeController: MonoBehaviour {
	public Button startButton;
	public Button quitButton;
	public GameObject brickBackground;
	public PauseController pauseController;
	public AudioSource[] sfx;
	public AudioSource levelMusic;
	public CanvasGroup tutorialCanvasGroup;
	public GameObject scorePanel;
	public CanvasGroup firstInstruction;
	string sceneToLoad;
	bool waitingToLoadScene;

	void Start () {
		waitingToLoadScene = false;
		startButton.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
		ShowTutorialWelcome();
		levelMusic.volume = 0;
	}

	void Update() {
		if(waitingToLoadScene) {
			// Waits for sfx[1], the sound that QuitToMenu plays, to stop before the scene changes.
			if(!sfx[1].isPlaying) {
			SceneManager.LoadScene(sceneToLoad);
			}
		}
	}

	void ShowTutorialWelcome() {
		Time.timeScale = 0f;
		pauseController.paused = true;
		StartCoroutine(EnableEventTriggers());
	}

	public void HideTutorialWelcome() {
		Time.timeScale = 1.0f;
		tutorialCanvasGroup.gameObject.SetActive(false);
		scorePanel.SetActive(true);
		levelMusic.volume = 1;
		firstInstruction.alpha = 1;
		brickBackground.SetActive(false);
		// Because paused is cleared only at the end of the frame, any code that reads it later in
		// this frame still sees true.
		StartCoroutine(DelayResume());
	}

	IEnumerator DelayResume() {
		yield return new WaitForEndOfFrame();
		pauseController.paused = false;
	}

	public void QuitToMenu() {
			StaticVariables.menuState = "mainMenu";
			sceneToLoad = "StartMenu";
			sfx[1].Play();
			waitingToLoadScene = true;
			startButton.gameObject.SetActive(false);
			quitButton.gameObject.SetActive(false);
	}

	IEnumerator EnableEventTriggers() {
		yield return new WaitForEndOfFrame();
		startButton.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
		quitButton.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
	}
}

/*
 * Runs the main menu's options screen. At Start it reads saved volume, screenshake and fullscreen
 * values from PlayerPrefs, applies them to the audio mixer and the screen, and writes their labels
 * into the variousOptions entries. Each frame, Update rounds the horizontal menu axis and sends it
 * to the handler of the selected option. All change handlers share one SelectionDebounce
 * timestamp, so only one change to any option goes through per 300 ms. Each accepted change saves
 * the new value and plays a feedback sound from sfx.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour
{
	private bool warmUpLoad;
	/// <summary>
	/// Unix time in milliseconds of the last accepted option change. It starts at 0, so the first
	/// change after the scene loads is never blocked.
	/// </summary>
	private long SelectionDebounce;

	/// <summary>
	/// Music and sfx levels use a 0–10 scale. The min and max fields are the clamp bounds for the
	/// step methods, and the max of 10 matches the divisor in SetMusicLevel and SetSfxLevel.
	/// </summary>
	private int musicVolume = 10;
	private int maxMusicVolume = 10;
	private int minMusicVolume = 0;

	private int sfxVolume = 10;
	private int maxSfxVolume = 10;
	private int minSfxVolume = 0;

	/// <summary>
	/// Screenshake and fullscreen are held as 0 (off) or 1 (on), so they go straight into
	/// PlayerPrefs.SetInt.
	/// </summary>
	private int screenshake = 0;
	private int fullscreen = 0;
	public MenuNavigationController menuNavigationController;
	private GameObject[] subMenus;
	public GameObject mainMenu;
	public CanvasGroup optionsMenu;
	public AudioMixer mixer;
	/// <summary>
	/// Index roles as used here: 0 is the step sound, 2 the at-limit sound, 3 the back sound, and 4
	/// and 5 are picked at random as sfx-volume previews.
	/// </summary>
	public AudioSource[] sfx;
	public GameObject brokenSfx;
	public CanvasGroup buttonGroup;
	/// <summary>
	/// Entries are addressed by position: 0 music, 1 sfx, 2 screenshake, 3 fullscreen, 4
	/// resolution. Each entry supplies isSelected, a label text and an arrows animation.
	/// </summary>
	public MatchOptionsButtonController[] variousOptions;
	public Button playButton;
	public Text playButtonText;
	public Button optionsButton;
	public Button musicVolumeButton;
	public Button sfxVolumeButton;
	public Toggle fullscreenToggle;
	public Dropdown resolutionDropdown;
	public bool optionsMenuActive;
	public Color textYellow;
	GameObject lastSelectedButton;

	Resolution[] resolutions;
	/// <summary>
	/// Index into resolutions of the entry that is shown and applied. It stays 0 if no entry
	/// matches the current screen size.
	/// </summary>
	int currentResolutionIndex = 0;

	// Start is called before the first frame update
	void Start()
	{
		StartCoroutine(EnableSFX());
		Cursor.visible = false;
		lastSelectedButton = new GameObject();
		Time.timeScale = 1f;
		warmUpLoad = false;

		optionsMenu.interactable = false;
		optionsMenu.alpha = 0;
		optionsMenuActive = false;

		playButtonText.color = textYellow;
		// The play button's EventTrigger is switched off here. The coroutine switches it back on,
		// together with the options button's trigger, after the frame ends.
		playButton.gameObject.GetComponent<EventTrigger>().enabled = false;
		StartCoroutine(EnableButtonEventTriggers());

		resolutions = Screen.resolutions;
		// If several entries match the screen size, the last match wins. For example, the same
		// size listed at two refresh rates picks the later entry.
		for (int i = 0; i < resolutions.Length; i++)
		{
			Debug.Log("resolution: " + resolutions[i].ToString());

			if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
			{
				currentResolutionIndex = i;
			}
		}
		DisplayCurrentResolution(currentResolutionIndex);

		// This value is overwritten below by the saved or default setting, so it only holds until
		// then.
		if (!Screen.fullScreen)
		{
			fullscreen = 0;
		}
		else
		{
			fullscreen = 1;
		}

		// Without a saved key the field keeps its default of 10, and the mixer and label are not
		// touched here.
		if (PlayerPrefs.HasKey("setting_music_volume"))
		{
			musicVolume = PlayerPrefs.GetInt("setting_music_volume");
			DisplayMusicVolume(musicVolume);
			SetMusicLevel(musicVolume);
		}

		if (PlayerPrefs.HasKey("setting_sfx_volume"))
		{
			sfxVolume = PlayerPrefs.GetInt("setting_sfx_volume");
			DisplaySfxVolume(sfxVolume);
			SetSfxLevel(sfxVolume);
		}

		if (PlayerPrefs.HasKey("setting_screenshake"))
		{
			screenshake = PlayerPrefs.GetInt("setting_screenshake");
		}
		else
		{
			// Screenshake and fullscreen default to on when nothing is saved. SetScreenshake and
			// SetFullscreen also write the value back to PlayerPrefs.
			screenshake = 1;
		}
		SetScreenshake(screenshake);

		if (PlayerPrefs.HasKey("setting_fullscreen"))
		{
			fullscreen = PlayerPrefs.GetInt("setting_fullscreen");
		}
		else
		{
			fullscreen = 1;
		}
		SetFullscreen(fullscreen);
	}

	IEnumerator EnableSFX()
	{
		// Waits 0.1 s of scaled time. Start sets Time.timeScale to 1, so the wait does finish.
		yield return new WaitForSeconds(0.1f);
		brokenSfx.SetActive(true);
	}

	/// <summary>
	/// Applies the entry at resolutionIndex and keeps the current fullscreen state. The index must
	/// lie within resolutions.
	/// </summary>
	public void SetResolution(int resolutionIndex)
	{
		Resolution resolution = resolutions[resolutionIndex];
		Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
		variousOptions[4].text.text = resolution.width.ToString() + "x" + resolution.height.ToString();
		Debug.Log("Setting Resolution");
	}

	void DisplayCurrentResolution(int resolutionIndex)
	{
		Resolution resolution = resolutions[resolutionIndex];
		variousOptions[4].text.text = resolution.width.ToString() + "x" + resolution.height.ToString();
	}


	public void HighlightMusicVolume()
	{
		musicVolumeButton.Select();
	}

	public void HighlightPlayButton()
	{
		playButton.Select();
		// Re-runs the end-of-frame enabling of the play and options EventTriggers.
		StartCoroutine(EnableButtonEventTriggers());
	}

	public void QuitGame()
	{
		buttonGroup.interactable = false;
		buttonGroup.alpha = 0;
		Application.Quit();
	}

	IEnumerator EnableButtonEventTriggers()
	{
		yield return new WaitForEndOfFrame();
		playButton.gameObject.GetComponent<EventTrigger>().enabled = true;
		optionsButton.gameObject.GetComponent<EventTrigger>().enabled = true;
	}

	// Update is called once per frame
	void Update()
	{
		//Menus
		if (menuNavigationController.mainOptionsMenuActive)
		{
			// Back only acts while the main options menu is active. It also deselects every
			// option, so no value keeps reacting to the horizontal axis.
			if (Input.GetButtonDown("Menu_Back") || Input.GetButtonDown("Menu_Back_Joystick"))
			{
				menuNavigationController.ShowMainMenu("options");
				for (int i = 0; i < variousOptions.Length; i++)
				{
					variousOptions[i].DeselectOption();
				}
				sfx[3].Play();
			}
		}

		//Options
		int hDir = Mathf.RoundToInt(Input.GetAxis("Horizontal_Menu"));

		// In this else-if chain only the first selected option, in index order, handles input.
		if (variousOptions[0].isSelected)
		{
			if (hDir == 1)
			{
				IncreaseMusicVolume();
			}
			else if (hDir == -1)
			{
				DecreaseMusicVolume();
			}
		}
		else if (variousOptions[1].isSelected)
		{
			if (hDir == 1)
			{
				IncreaseSfxVolume();
			}
			else if (hDir == -1)
			{
				DecreaseSfxVolume();
			}
		}
		else if (variousOptions[2].isSelected)
		{
			// Either direction toggles, so left and right do the same thing.
			if ((hDir == 1) || (hDir == -1))
			{
				ChangeScreenshakeSetting();
			}
		}
		else if (variousOptions[3].isSelected)
		{
			if ((hDir == 1) || (hDir == -1))
			{
				ChangeFullscreenSetting();
			}
		}
		else if (variousOptions[4].isSelected)
		{
			if (hDir == 1)
			{
				CycleRightThroughResolutions();
			}
			else if (hDir == -1)
			{
				CycleLeftThroughResolutions();
			}

		}
	}

	void IncreaseMusicVolume()
	{
		//debounced time in milliseconds
		long now = GetNowTime();
		// Accepts the change only if more than 300 ms have passed since the last accepted change
		// to any option. For example, with the last change at 1000, a call at 1250 is ignored and
		// one at 1301 goes through.
		if (SelectionDebounce < (now - 300))
		{
			// At the top only the limit sound changes. The value still goes to 11, is clamped back
			// to 10, and is saved and re-applied unchanged.
			if (musicVolume != maxMusicVolume)
			{
				sfx[0].Play();
			}
			else if (musicVolume == maxMusicVolume)
			{
				sfx[2].Play();
			}


			musicVolume += 1;
			if (musicVolume >= maxMusicVolume)
			{
				musicVolume = maxMusicVolume;
			}

			DisplayMusicVolume(musicVolume);
			variousOptions[0].arrowsAnim.Play("expand");
			PlayerPrefs.SetInt("setting_music_volume", musicVolume);
			SetMusicLevel(musicVolume);
			SetDebounce(now);
		}

	}

	void DecreaseMusicVolume()
	{
		//debounced time in milliseconds
		long now = GetNowTime();
		if (SelectionDebounce < (now - 300))
		{
			if (musicVolume != minMusicVolume)
			{
				sfx[0].Play();
			}
			else if (musicVolume == minMusicVolume)
			{
				sfx[2].Play();
			}

			musicVolume -= 1;
			if (musicVolume <= minMusicVolume)
			{
				musicVolume = minMusicVolume;
			}

			DisplayMusicVolume(musicVolume);
			variousOptions[0].arrowsAnim.Play("expand");
			PlayerPrefs.SetInt("setting_music_volume", musicVolume);
			SetMusicLevel(musicVolume);
			SetDebounce(now);
		}
	}

	void IncreaseSfxVolume()
	{
		//debounced time in milliseconds
		long now = GetNowTime();
		if (SelectionDebounce < (now - 300))
		{
			if (sfxVolume != maxSfxVolume)
			{
				// Random.Range with int bounds excludes the upper bound, so this picks sfx[4] or
				// sfx[5].
				int sfxIndex = UnityEngine.Random.Range(4, 6);
				sfx[sfxIndex].Play();
			}
			else if (sfxVolume == maxSfxVolume)
			{
				sfx[2].Play();
			}

			sfxVolume += 1;
			if (sfxVolume >= maxSfxVolume)
			{
				sfxVolume = maxSfxVolume;
			}

			DisplaySfxVolume(sfxVolume);
			variousOptions[1].arrowsAnim.Play("expand");
			PlayerPrefs.SetInt("setting_sfx_volume", sfxVolume);
			SetSfxLevel(sfxVolume);
			SetDebounce(now);
		}
	}

	void DecreaseSfxVolume()
	{
		//debounced time in milliseconds
		long now = GetNowTime();
		if (SelectionDebounce < (now - 300))
		{
			if (sfxVolume != minSfxVolume)
			{
				int sfxIndex = UnityEngine.Random.Range(4, 6);
				sfx[sfxIndex].Play();
			}
			else if (sfxVolume == minSfxVolume)
			{
				sfx[2].Play();
			}

			sfxVolume -= 1;
			if (sfxVolume <= minSfxVolume)
			{
				sfxVolume = minSfxVolume;
			}

			DisplaySfxVolume(sfxVolume);
			variousOptions[1].arrowsAnim.Play("expand");
			PlayerPrefs.SetInt("setting_sfx_volume", sfxVolume);
			SetSfxLevel(sfxVolume);
			SetDebounce(now);
		}
	}

	void DisplayMusicVolume(int music)
	{
		variousOptions[0].text.text = music + "";
	}

	void DisplaySfxVolume(int sfx)
	{
		variousOptions[1].text.text = sfx + "";
	}

	/// <summary>
	/// Maps the 0–10 level to decibels as 40·log10(level/10): 10 gives 0 dB, 5 about -12 dB and 1
	/// gives -40 dB. Zero or below is sent as -80 dB, since log10(0) has no finite value.
	/// </summary>
	public void SetMusicLevel(int music)
	{
		if (music <= 0)
		{
			mixer.SetFloat("MixerMusicVolume", -80);
		}
		else
		{
			float newMusicVolume = music / 10f;
			mixer.SetFloat("MixerMusicVolume", Mathf.Log10(newMusicVolume) * 40);
		}
	}

	/// <summary>
	/// Uses the same curve as SetMusicLevel, applied to the MixerSfxVolume parameter.
	/// </summary>
	public void SetSfxLevel(int sfx)
	{
		if (sfx <= 0)
		{
			mixer.SetFloat("MixerSfxVolume", -80);
		}
		else
		{
			float newSfxVolume = sfx / 10f;
			mixer.SetFloat("MixerSfxVolume", Mathf.Log10(newSfxVolume) * 40);
		}
	}

	void CycleRightThroughResolutions()
	{
		//debounced time in milliseconds
		long now = GetNowTime();
		if (SelectionDebounce < (now - 300))
		{
			// At the last entry the index does not move, but SetResolution still runs and
			// re-applies the same size.
			if (currentResolutionIndex < resolutions.Length - 1)
			{
				sfx[0].Play();
			}
			else if (currentResolutionIndex == (resolutions.Length - 1))
			{
				sfx[2].Play();
			}

			if (currentResolutionIndex < resolutions.Length - 1)
			{
				currentResolutionIndex += 1;
			}

			variousOptions[4].arrowsAnim.Play("expand");
			SetResolution(currentResolutionIndex);
			SetDebounce(now);
		}
	}

	void CycleLeftThroughResolutions()
	{
		//debounced time in milliseconds
		long now = GetNowTime();
		if (SelectionDebounce < (now - 300))
		{
			if (currentResolutionIndex > 0)
			{
				sfx[0].Play();
			}
			else if (currentResolutionIndex == 0)
			{
				sfx[2].Play();
			}

			if (currentResolutionIndex > 0)
			{
				currentResolutionIndex -= 1;
			}
			variousOptions[4].arrowsAnim.Play("expand");
			SetResolution(currentResolutionIndex);
			SetDebounce(now);
		}
	}

	public void ChangeScreenshakeSetting()
	{
		//debounced time in milliseconds
		long now = GetNowTime();
		if (SelectionDebounce < (now - 300))
		{

			// Values other than 0 or 1 are left unchanged, though the sound, animation and save
			// still happen.
			if (screenshake == 0)
			{
				screenshake = 1;
			}
			else if (screenshake == 1)
			{
				screenshake = 0;
			}

			sfx[0].Play();
			variousOptions[2].arrowsAnim.Play("expand");
			SetDebounce(now);
			SetScreenshake(screenshake);
		}
	}

	public void ChangeFullscreenSetting()
	{
		//debounced time in milliseconds
		long now = GetNowTime();
		if (SelectionDebounce < (now - 300))
		{
			if (fullscreen == 0)
			{
				fullscreen = 1;

			}
			else if (fullscreen == 1)
			{
				fullscreen = 0;
			}

			sfx[0].Play();
			variousOptions[3].arrowsAnim.Play("expand");
			SetDebounce(now);
			SetFullscreen(fullscreen);
		}
	}

	public void SetScreenshake(int shake)
	{
		PlayerPrefs.SetInt("setting_screenshake", shake);

		// Any value other than 0 or 1 is saved but leaves the label as it was.
		if (shake == 0)
		{
			variousOptions[2].text.text = "OFF";
		}
		else if (shake == 1)
		{
			variousOptions[2].text.text = "ON";
		}
	}

	public void SetFullscreen(int isFullscreen)
	{
		PlayerPrefs.SetInt("setting_fullscreen", isFullscreen);
		// Any value other than 1 is treated as windowed.
		if (isFullscreen == 1)
		{
			Screen.fullScreen = true;
			variousOptions[3].text.text = "ON";
		}
		else
		{
			Screen.fullScreen = false;
			variousOptions[3].text.text = "OFF";
		}

	}

	long GetNowTime()
	{
		// Milliseconds since the Unix epoch from the UTC system clock. A clock change can shift
		// the debounce window.
		return new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
	}

	void SetDebounce(long epoch)
	{
		SelectionDebounce = epoch;
	}
}

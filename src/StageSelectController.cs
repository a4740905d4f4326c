/*
 * Drives the stage select screen and its match options panel. Stage buttons show a name and
 * picture, then load a chosen or random stage behind a short loading screen. In the options panel
 * the horizontal menu axis cycles match time, goals to win and head type. Each change is written
 * straight to PlayerPrefs, and Start reads those keys back so the panel reopens with the last
 * values. All option changes share one 300 ms debounce timestamp. Opening and closing the panel
 * toggles the main button group and re-arms the button event triggers one frame later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StageSelectController : MonoBehaviour
{
    private string sceneToLoad;
    private GameObject lastSelectedButton;
    public MenuNavigationController menuNavigationController;
    [Header("Match Options")]
    public float timeSetting = 180f; // 3 minutes
    public float maxTimeSetting = 600f; // 10 minutes
    public int goalsToWin = 3;
    public int maxGoalsToWin = 10;
    public int minGoalsToWin = 1;
    /// <summary>
    /// Inclusive upper bound for head cycling in ScrollHeads; firstHead is the lower bound.
    /// </summary>
    public int lastHead = 4;
    /// <summary>
    /// Unix time in milliseconds of the last accepted option change. It starts at 0, so the first
    /// press is always accepted.
    /// </summary>
    long SelectionDebounce;
    [Header("Previous Scene")]
    public string backScene;
    [Header("UI Elements")]
    public Button topStageButton;
    /// <summary>
    /// Paired by index with matchOptionsControllers, where index 0 is time, 1 is goals and 2 is
    /// head. CloseMatchOptions indexes the controllers with this array's length, so the controllers
    /// need at least as many entries.
    /// </summary>
    public Button[] matchOptionsSettings;
    public MatchOptionsButtonController[] matchOptionsControllers;
    public GameObject matchOptionsButton;
    public GameObject matchOptionsMenu;
    public CanvasGroup buttonGroup;
    public Text stageNameText;
    public Image stageImage;
    /// <summary>
    /// Stage names that LoadRandomStage picks from; filled in Start, so LoadRandomStage relies on
    /// Start having run.
    /// </summary>
    string[] randomStageName;
    [Header("Audio")]
    public AudioSource[] sfx;
    [Header("Loading Images")]
    public Image loadImage;
    public GameObject loadSprite;
    /// <summary>
    /// Lower end of the time cycle. Stepping past maxTimeSetting wraps here, and with a value of 0
    /// the wrap lands on OFF.
    /// </summary>
    public float minTimeSetting;
    public int currentHeadSelected;
    public int firstHead;
    // HEAD IMAGES
    public Animator headImageAnimator;
    public Image headImage;
    public Image headImageLocked;

    void Start()
    {
        Cursor.visible = false;
        lastSelectedButton = new GameObject();

        // delay triggers so it doesn't refire on reactivating menu after match
        topStageButton.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
        StartCoroutine(EnableButtonEventTriggers());

        // return timescale to normal after return from previous match
        Time.timeScale = 1f;

        // if time setting exists, get it
        if (PlayerPrefs.HasKey("setting_time"))
        {
            // A saved time overrides the inspector default; the label is only refreshed when a
            // value was saved.
            timeSetting = PlayerPrefs.GetFloat("setting_time");
            DisplayTime(timeSetting);
        }

        // if goals setting exists, get it
        if (PlayerPrefs.HasKey("setting_goals"))
        {
            goalsToWin = PlayerPrefs.GetInt("setting_goals");
            DisplayGoals(goalsToWin);
        }

        // if head setting exists, get it
        currentHeadSelected = PlayerPrefs.GetInt("setting_head_type");
        // GetInt returns 0 for a missing key, so a first run shows head 0.
        DisplayHeads(currentHeadSelected);

        // stages
        randomStageName = new string[11]
        {
            "Temple_I",
            "Temple_II",
            "Temple_IV",
            "Desert_I",
            "Desert_II",
            "Desert_III",
            "Desert_IV",
            "Desert_V",
            "Space_I",
            "Space_II",
            "Space_III"
        };
    }

    public void SelectStageIcon(string name)
    {
        stageNameText.text = name;
    }

    public void ShowStageImage(Sprite image)
    {
        stageImage.sprite = image;
    }

    /// <summary>
    /// Hiding and disabling the button group stops further selections while the scene loads.
    /// </summary>
    public void LoadStage(string stage) // called by button in the inspector
    {
        sfx[1].Play();
        buttonGroup.interactable = false;
        buttonGroup.alpha = 0;
        sceneToLoad = stage;
        StartCoroutine(LoadSceneAsync());
    }

    public void LoadRandomStage()
    {
        // The integer overload of Random.Range excludes the upper bound, so indices 0 to 10 are
        // picked from the 11 names.
        int stageIndex = Random.Range(0, randomStageName.Length);
        Debug.Log("random stage selected: " + randomStageName[stageIndex]);
        string stage = randomStageName[stageIndex];
        sfx[1].Play();
        buttonGroup.interactable = false;
        buttonGroup.alpha = 0;
        sceneToLoad = stage;
        StartCoroutine(LoadSceneAsync());
    }

    public void GoBack()
    {
        menuNavigationController.ShowSideSelectMenu();
        sfx[3].Play();
    }

    /// <summary>
    /// Disables the top stage button's trigger while the panel covers it. CloseMatchOptions re-arms
    /// it a frame later through HighlightButton.
    /// </summary>
    public void OpenMatchOptions()
    {
        buttonGroup.interactable = false;
        buttonGroup.alpha = 0;
        matchOptionsMenu.SetActive(true);
        topStageButton.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
        HighlightMatchOptionsSetting();
    }

    public void CloseMatchOptions()
    {
        for (int i = 0; i < matchOptionsSettings.Length; i++)
        {
            matchOptionsControllers[i].DeselectOption();
        }

        buttonGroup.interactable = true;
        buttonGroup.alpha = 1;
        matchOptionsMenu.SetActive(false);
        matchOptionsButton.SetActive(true);
        // Returns focus to the match options button and re-enables both event triggers after the
        // end of the frame.
        HighlightButton(matchOptionsButton.GetComponent<Button>());
    }

    void HighlightButton(Button button)
    {
        button.Select();
        StartCoroutine(EnableButtonEventTriggers());
    }

    void HighlightMatchOptionsSetting()
    {
        matchOptionsSettings[0].Select();
    }

    IEnumerator LoadSceneAsync()
    {
        loadSprite.SetActive(true); // loading screen
        loadImage.enabled = true; // spinning load sprite
        yield return new WaitForSeconds(0.5f); // just give the sound time to play out
        // The returned operation is not awaited; the loaded scene replaces this one when loading
        // finishes.
        SceneManager.LoadSceneAsync(sceneToLoad);
    }

    IEnumerator EnableButtonEventTriggers()
    {
        yield return new WaitForEndOfFrame(); // so OnSelect doesn't fire again straight away
        topStageButton.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
        matchOptionsButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
    }

    void DisplayTime(float timeToDisplay)
    {
        // Example: 90 gives minutes 1 and seconds 30, shown as 01:30; 600 shows 10:00.
        float minutes = Mathf.FloorToInt(timeToDisplay / 60);
        float seconds = Mathf.FloorToInt(timeToDisplay % 60);

        if (timeToDisplay > 0)
        {
            matchOptionsControllers[0].text.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }
        else if (timeToDisplay <= 0)
        {
            matchOptionsControllers[0].text.text = "OFF";
        }
    }

    void DisplayGoals(int goals)
    {
        matchOptionsControllers[1].text.text = goals.ToString();
    }

    /// <summary>
    /// Sets the head label and plays the Animator state for that head; only heads 0 to 4 have a
    /// state name.
    /// </summary>
    void DisplayHeads(int head)
    {
        string headTitle = "";
        string headImageString = "";

        switch (head) {
            case 0:
                headTitle = "Mel";
            headImageString = "head_selection_mel";
                break;
            case 1:
                headTitle = "Lipoma";
            headImageString = "head_selection_lipoma";
                break;
            case 2:
                headTitle = "Eyeball";
            headImageString = "head_selection_eyeball";
                break;
            case 3:
                headTitle = "Prawn";
            headImageString = "head_selection_prawn";
                break;
            case 4:
                headTitle = "Sad Fish";
            headImageString = "head_selection_sadfish";
                break;
            case 5:
                headTitle = "Sam";
                break;
            case 6:
                headTitle = "Joe";
                break;
            case 7:
                headTitle = "Seth";
                break;
        }

        matchOptionsControllers[2].text.text = headTitle;
        headImageAnimator.Play(headImageString);
    }

    /// <summary>
    /// Greys the head label to 0.4 in each colour channel, keeping its alpha, and swaps in the
    /// locked image.
    /// </summary>
    void SetHeadDisabled()
    {
        Color disabledColor = matchOptionsControllers[2].text.color;
        disabledColor.r = 0.4f;
        disabledColor.b = 0.4f;
        disabledColor.g = 0.4f;

        matchOptionsControllers[2].text.text = "Locked";
        matchOptionsControllers[2].text.color = disabledColor;

        // replace head sprite with locked
        headImageLocked.enabled = true;
        headImage.enabled = false;
    }

    /// <summary>
    /// Sets the label's colour channels back to 1, keeping alpha, and shows the head image again.
    /// </summary>
    void SetHeadEnabled()
    {
        Color disabledColor = matchOptionsControllers[2].text.color;
        disabledColor.r = 1.0f;
        disabledColor.b = 1.0f;
        disabledColor.g = 1.0f;

        matchOptionsControllers[2].text.color = disabledColor;

        // replace locked sprite with head
        headImage.enabled = true;
        headImageLocked.enabled = false;
    }

    /// <summary>
    /// Head 0 is always unlocked. Heads 1 to 4 compare lifetime stats in PlayerPrefs against
    /// thresholds, and any other index counts as locked.
    /// </summary>
    bool CheckHeadUnlocked(int head)
    {
        bool headUnlocked = false;

        switch (head)
        {
            case 0:
                headUnlocked = true;
                break;
            case 1: // played a first match
                if (PlayerPrefs.GetInt("stat_overtime") >= 1)
                {
                    headUnlocked = true;
                }
                break;
            case 2: // played 100 matches
                // Uses the sum of both teams' win counts.
                if (PlayerPrefs.GetInt("stat_blue_wins") + PlayerPrefs.GetInt("stat_red_wins") >= 100)
                {
                    headUnlocked = true;
                }
                break;
            case 3: // killed 2000 agents
                if (PlayerPrefs.GetInt("stat_kills") >= 2000)
                {
                    headUnlocked = true;
                }
                break;
            case 4:
                if (PlayerPrefs.GetInt("stat_goals") >= 500)
                {
                    headUnlocked = true;
                }
                break;
        }
        return headUnlocked;
    }

    private void LateUpdate()
    {
        // Back either leaves the options panel, returning to stage select and reverting a locked
        // head, or leaves stage select for side select.
        if (Input.GetButtonDown("Menu_Back") || Input.GetButtonDown("Menu_Back_Joystick"))
        {
            if (menuNavigationController.matchOptionsMenuActive) // back out of match options menu
            {
                menuNavigationController.ShowStageSelectMenu("options");
                CloseMatchOptions();
                sfx[3].Play();
                ResetHeadSelection();
            }
            else if (menuNavigationController.stageSelectMenuActive) // go back from stage select menu
            {
                GoBack();
            }
        }

        // Rounding means only a push past about halfway counts, so an axis value of 0.4 gives 0
        // and 0.6 gives 1. The debounce in each handler limits repeats while the axis is held.
        int moveHorizontal = Mathf.RoundToInt(Input.GetAxis("Horizontal_Menu"));

        // Only the first selected option is handled, checked in the order time, goals, head.
        if (matchOptionsControllers[0].isSelected)
        {
            if (moveHorizontal == 1)
            {
                IncreaseTime();
            }
            else if (moveHorizontal == -1)
            {
                DecreaseTime();
            }
        }

        else if (matchOptionsControllers[1].isSelected)
        {
            if (moveHorizontal == 1)
            {
                IncreaseGoals();
            }
            else if (moveHorizontal == -1)
            {
                DecreaseGoals();
            }
        }

        else if (matchOptionsControllers[2].isSelected)
        {
            if (moveHorizontal != 0)
            {
                ScrollHeads(moveHorizontal == 1);
            }
        }

    }

    /// <summary>
    /// Steps up a minute and wraps past maxTimeSetting to minTimeSetting. With 600 and 0, a step
    /// from 600 goes to 660, which wraps to 0 and shows OFF.
    /// </summary>
    private void IncreaseTime()
    {
        long actualEpoch = GetNowTime();

        // Accepts the step only if more than 300 ms have passed since the last accepted change to
        // any option.
        if (SelectionDebounce < actualEpoch - 300)
        {
            sfx[0].Play();
            timeSetting += 60f;

            if (timeSetting > maxTimeSetting)
            {
                timeSetting = minTimeSetting; // recycle time with off
            }

            PlayerPrefs.SetFloat("setting_time", timeSetting);
            DisplayTime(timeSetting);
            Debug.Log("timer: " + timeSetting);
            matchOptionsControllers[0].arrowsAnim.Play("expand");
            SetDebounce(actualEpoch);
        }
    }

    /// <summary>
    /// Steps down a minute and wraps below minTimeSetting to maxTimeSetting. With 0 and 600, a step
    /// from 0 goes to -60, which wraps to 600.
    /// </summary>
    private void DecreaseTime()
    {
        long actualEpoch = GetNowTime();

        if (SelectionDebounce < actualEpoch - 300)
        {
            sfx[0].Play();
            timeSetting -= 60f;

            if (timeSetting < minTimeSetting)
            {
                timeSetting = maxTimeSetting; // recycle time with off
            }

            PlayerPrefs.SetFloat("setting_time", timeSetting);
            DisplayTime(timeSetting);
            Debug.Log("timer: " + timeSetting);
            matchOptionsControllers[0].arrowsAnim.Play("expand");
            SetDebounce(actualEpoch);
        }
    }

    /// <summary>
    /// Cycles within minGoalsToWin and maxGoalsToWin; with the defaults, 10 steps up to 1.
    /// </summary>
    private void IncreaseGoals()
    {
        long actualEpoch = GetNowTime();

        if (SelectionDebounce < actualEpoch - 300)
        {
            sfx[0].Play();
            goalsToWin++;

            if (goalsToWin > maxGoalsToWin)
            {
                goalsToWin = minGoalsToWin;
            }

            DisplayGoals(goalsToWin);
            matchOptionsControllers[1].arrowsAnim.Play("expand");
            PlayerPrefs.SetInt("setting_goals", goalsToWin);
            Debug.Log("goals to win: " + goalsToWin);
            SetDebounce(actualEpoch);
        }
    }

    /// <summary>
    /// With the defaults, 1 steps down to 10.
    /// </summary>
    private void DecreaseGoals()
    {
        long actualEpoch = GetNowTime();

        if (SelectionDebounce < actualEpoch - 300)
        {
            sfx[0].Play();
            goalsToWin--;

            if (goalsToWin < minGoalsToWin)
            {
                goalsToWin = maxGoalsToWin;
            }

            DisplayGoals(goalsToWin);
            matchOptionsControllers[1].arrowsAnim.Play("expand");
            PlayerPrefs.SetInt("setting_goals", goalsToWin);
            Debug.Log("goals to win: " + goalsToWin);
            SetDebounce(actualEpoch);
        }
    }

    /// <summary>
    /// Wraps within firstHead and lastHead; with 0 and 4, moving right from 4 gives 0. A locked
    /// head is still shown, but only unlocked heads are saved, so the stored head stays the last
    /// unlocked choice.
    /// </summary>
    private void ScrollHeads(bool right)
    {
        long actualEpoch = GetNowTime();

        if (SelectionDebounce < actualEpoch - 300)
        {
            sfx[0].Play();
            currentHeadSelected += right ? 1 : -1;

            if (currentHeadSelected > lastHead)
            {
                currentHeadSelected = firstHead;
            }
            else if (currentHeadSelected < firstHead)
            {
                currentHeadSelected = lastHead;
            }

            DisplayHeads(currentHeadSelected);
            matchOptionsControllers[2].arrowsAnim.Play("expand");

            if (CheckHeadUnlocked(currentHeadSelected))
            {
                PlayerPrefs.SetInt("setting_head_type", currentHeadSelected); // save if selection not locked
                SetHeadEnabled();
            }
            else
            {
                SetHeadDisabled();
            }

            SetDebounce(actualEpoch);
        }
    }

    /// <summary>
    /// Current UTC time in Unix milliseconds, the unit the 300 ms debounce compares against.
    /// </summary>
    private long GetNowTime()
    {
        return new System.DateTimeOffset(System.DateTime.UtcNow).ToUnixTimeMilliseconds();
    }

    private void SetDebounce(long epoch)
    {
        SelectionDebounce = epoch;
    }

    /// <summary>
    /// If the head left on screen is locked, falls back to head 0 in both PlayerPrefs and the
    /// display; an unlocked choice is kept.
    /// </summary>
    public void ResetHeadSelection()
    {
        if (CheckHeadUnlocked(currentHeadSelected) == false)
        {
            PlayerPrefs.SetInt("setting_head_type", 0);
            SetHeadEnabled();
            DisplayHeads(0);
            currentHeadSelected = 0;
        }
    }
}

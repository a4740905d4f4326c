/*
 * Drives a four-slot character select lobby: while the side-select menu is active, each frame
 * reads every slot's Jump, Back and Horizontal inputs and moves the slot through joining, choosing
 * a head and getting ready. Each choice is written to PlayerPrefs. Slot state lives in parallel
 * four-element arrays indexed by slot, and every handler reads and writes them. Each change to
 * selection or readiness runs CheckCountdown, which arms the Start prompt only when every selected
 * player is ready. A repeating ControllerCheck, started on focus and cancelled on unfocus,
 * refreshes joystick connections and resets slots no player has claimed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;
using System;

public class LobbyController : MonoBehaviour
{
    /// <summary>
    /// Eight head sprites indexed by the values in selectedIcons; heads 0 to 3 count as team 0 and
    /// heads 4 to 7 as team 1 in SetPlayerIcon and CheckTeamsAreDiverse.
    /// </summary>
    public Sprite[] heads = new Sprite[8];
    /// <summary>
    /// Per-slot flags, index 0 to 3 for players 1 to 4: a slot exists after a Jump press, is
    /// selected once SelectPlayer runs and is ready after ReadyUp, and DeselectPlayer clears all
    /// three.
    /// </summary>
    private bool[] playerExists = new bool[4];
    private bool[] playerHasSelected = new bool[4];
    private bool[] playerIsReady = new bool[4];
    private bool[] characterSelected = new bool[4];
    /// <summary>
    /// Maps a slot to the index of its character image, head image and characterSelected entry; as
    /// given it is the identity, so slot 2 uses the third image.
    /// </summary>
    private int[] playerPos = { 0, 1, 2, 3 };
    private int maxPlayers = 4;
    private int countdownNr = 5;
    private bool[] joysticksConnected = new bool[4];
    /// <summary>
    /// Current head per slot, 0 to 7; the starting values put slots 0 and 2 on team 0 (heads 0 and
    /// 1) and slots 1 and 3 on team 1 (heads 4 and 5).
    /// </summary>
    private int[] selectedIcons = { 0, 4, 1, 5 };
    /// <summary>
    /// Unix time in milliseconds of each slot's last head change, which SetIcon uses to ignore
    /// changes that come less than 300 ms apart.
    /// </summary>
    private long[] SetIconDebounce = new long[4];
    public CameraController mainCamera;
    public MenuNavigationController menuNavigationController;

    [Header("Selector RectTransforms")]
    public RectTransform controller1;
    public Image controller1BG;
    public RectTransform controller2;
    public Image controller2BG;
    public RectTransform controller3;
    public Image controller3BG;
    public RectTransform controller4;
    public Image controller4BG;

    [Header("Selector Images")]
    public Image[] characterImages;
    public Image[] characterHeads;
    public GameObject[] selectionArrows;
    public GameObject[] torches;

    [Header("Selection SFX")]
    public AudioSource[] selectionSfx;

    [Header("Texts")]
    public GameObject[] playerTexts;
    public Text HeaderText;
    public GameObject[] connectControllerTexts;
    public Text[] teamTexts;
    public GameObject PressStartOverlay;
    public GameObject BackUI;
    public CanvasGroup twoTeamsWarning;
    /// <summary>
    /// Set while a warning fade runs, so repeated failed ready attempts don't stack fades;
    /// FadeCanvasGroup clears it when the fade ends.
    /// </summary>
    bool twoTeamsWarningActive = false;
    bool clearWarningUI = false;

    [Header("Colours")]
    public Color[] teamColours;
    public string[] teamNames;
    public Color selectedColour;
    public Color UnselectedColour;

    [Header("SFX")]
    public AudioSource[] sfx;

    //own vars
    bool countdownStarted = false;
    bool pressStartToPlay = false;

    //anim pointer for player head
    public Animator[] playerIconAnim;

    //if the page is visible
    bool pageVisible = false;

    //If page is visible
    private void Focus()
    {
        //reset
        DeselectAllPlayers();

        //set page visible
        pageVisible = true;

        //render changes
        setConnectedJoysticks();

        //cursor off
        Cursor.visible = false;

        //play the game
        Time.timeScale = 1;

        //disable controller selectors
        for (int i = 0; i < maxPlayers; i++)
        {
            // Every selector drawer is hidden and each slot is force-reset with initiate true, so
            // the lobby opens empty; ControllerCheck then starts repeating after 2 s, every 0.75
            // s.
            getControllerArray()[i].gameObject.SetActive(false);
            SetJoystickState(i, true);
        }

        //invoke controller connect 
        InvokeRepeating("ControllerCheck", 2f, 0.75f);
    }

    //if the page is no longer visible
    private void UnFocus()
    {
        // Clearing this makes the next Update that finds the side-select menu active call Focus
        // again.
        pageVisible = false;
        // Stops the repeating slot resets once the lobby is left.
        CancelInvoke("ControllerCheck");
    }

    //controller checker
    void ControllerCheck()
    {
        // The pass below is not forced, so it only resets slots nobody has claimed, and a joined
        // player keeps the slot.
        setConnectedJoysticks();

        //update player position if controller disconnected
        for (int i = 0; i < maxPlayers; i++) SetJoystickState(i, false);
    }

    //set status of connected controllers
    private void SetJoystickState(int indexPlayerNo, bool initiate)
    {
        int playerNo = indexPlayerNo + 1;

        // The slot is reset when forced, when slot 2 or 3 has no existing player, or when slot 0
        // or 1 has not selected a character; a claimed slot is left alone.
        if (initiate || ((!playerExists[indexPlayerNo] && indexPlayerNo >= 2) || (indexPlayerNo < 2 && !(playerHasSelected[indexPlayerNo])))) {
            CheckCountdown();

            playerExists[indexPlayerNo] = false;
            // -1 marks that no character is chosen for this player, and the Exists key holds 1 or
            // 0.
            PlayerPrefs.SetInt("Player" + playerNo, -1);
            PlayerPrefs.SetInt("Player" + playerNo + "Exists", 0);

            // Shows the connect prompt for a slot without a joystick and the join text for a slot
            // with one.
            if (!joysticksConnected[indexPlayerNo])
            {
                playerTexts[indexPlayerNo].gameObject.SetActive(false);
                connectControllerTexts[indexPlayerNo].gameObject.SetActive(true);
            }
            else
            {
                playerTexts[indexPlayerNo].gameObject.SetActive(true);
                connectControllerTexts[indexPlayerNo].gameObject.SetActive(false);
            }
        }
    }

    // player exists
    void SetPlayerExists(int indexPlayerNo)
    {
        int playerNo = indexPlayerNo + 1;

        playerExists[indexPlayerNo] = true;
        // Mirrors the flag into PlayerPrefs so the value outlives the menu change.
        PlayerPrefs.SetInt("Player" + playerNo + "Exists", 1);
        playerTexts[indexPlayerNo].gameObject.SetActive(true);
        connectControllerTexts[indexPlayerNo].gameObject.SetActive(false);
    }

    //update connected joysticks
    void setConnectedJoysticks()
    {
        // An empty name marks an unplugged joystick; only slots within both the four slots and the
        // returned array are updated, and the join text is toggled only when the flag changes.
        string[] joysticks = Input.GetJoystickNames();

        for (int i = 0; i < Math.Min(maxPlayers, joysticks.Length); i++)
        {
            if (String.IsNullOrEmpty(joysticks[i]))
            {
                if (joysticksConnected[i])
                {
                    joysticksConnected[i] = false;
                    playerTexts[i].gameObject.SetActive(false);
                }
                    
            } else
            {
                if (!joysticksConnected[i])
                {
                    joysticksConnected[i] = true;
                    playerTexts[i].gameObject.SetActive(true);
                }
            }
        }

    }

    //handle player input
    void Update()
    {

        //focus on scene UI 
        if (this.menuNavigationController.sideSelectMenuActive)
        {
            // Focus runs once per visit, on the first frame the side-select menu is active,
            // because it sets pageVisible.
            if (!pageVisible)
            {
                Focus();
            } 
        } else
        {
            return;
        }

        //handle input of connected joysticks, the first two slots are always handled
        for (int i = 0; i < Math.Min(maxPlayers, joysticksConnected.Length); i++)
        {
            // Slots 0 and 1 read input even without a connected joystick; slots 2 and 3 need one.
            if (joysticksConnected[i] || i < 2)
            {
                int playerNo = i + 1;
                if (Input.GetButtonDown("Jump_P" + playerNo))
                {
                    // Joining and selecting happen on the same press, since an unselected slot
                    // goes straight to SelectPlayer.
                    if (!playerExists[i]) SetPlayerExists(i);

                    //check if player has selected a character
                    if (!playerHasSelected[i])
                    {
                        SelectPlayer(playerNo);
                    }

                    //check if player is ready and CheckHeadIsSelected returns false.. so that player cannot ready up when head is grey
                    else if (!playerIsReady[i] && !CheckHeadIsSelected(i))
                    {
                        // Ready is refused while another ready player holds the same head.
                        // Otherwise it succeeds if both teams are among the selected players or
                        // this is not the last ready-up. For example, with two players on team 0,
                        // the first readies (2 exist, 0 ready), but the second (2 exist, 1 ready)
                        // gets the warning until a player switches team.
                        if (CheckTeamsAreDiverse() || CheckIfLastPlayerToReadyUp()) ReadyUp(i);
                        else DiversifyTeams();
                    }
                }
                // Back undoes one step at a time: ready to selected, selected to unjoined, and
                // from an unselected slot it leaves the lobby.
                if (Input.GetButtonDown("Back_P" + playerNo))
                {
                    //Check if player returns from ready
                    if (playerIsReady[i])
                    {
                        UnReadyUp(i);
                    }
                    else if (playerHasSelected[i])
                    {
                        DeselectPlayer(playerNo);
                    }
                    else
                    {
                        GoBack();
                    }
                }

                // Rounding the raw axis gives -1, 0 or 1; SetIcon's debounce limits how fast a
                // held stick steps through heads.
                int Horizontal = Mathf.RoundToInt(Input.GetAxisRaw("Horizontal_P" + playerNo));

                //left == -1 
                //right == 1
                //decrease = false
                //increase = true

                if (Horizontal != 0)
                {
                    // Ready players cannot change head; continue moves on to the next slot.
                    if (playerIsReady[i]) continue;

                    if (playerHasSelected[i])
                    {
                        //decide to in/decrement index and set head selection
                        SetIcon(i, Horizontal == 1 ? true : false, false);
                    }
                }
            }
        }

        // pressStartToPlay is only true after GetReady has run, meaning every selected player is
        // ready; Start is one shared button, not a per-player one.
        if (pressStartToPlay && Input.GetButtonDown("Start"))
        {
            Debug.Log("GoToGame");
            sfx[1].Play();
            UnFocus();
            this.menuNavigationController.ShowStageSelectMenu("stage");
            this.menuNavigationController.ShakeCamera();
        }
        if (Input.GetButtonDown("Menu_Back"))
        {
            Debug.Log("Back");
            // Menu_Back first clears every selection if any slot has selected, and leaves the
            // lobby only when none has.
            if (CheckIfPlayerExists())
            {
                DeselectAllPlayers();
                sfx[3].Play();
            } else
            {
                GoBack();
            }
        }
    }

    //back to title
    void GoBack()
    {
        Debug.Log("Back to Start Menu");

        // Unfocusing before switching menus stops ControllerCheck and makes the next visit run
        // Focus again.
        UnFocus();
        this.menuNavigationController.ShowMainMenu("play");
        sfx[3].Play();
    }

    //set player head and body value
    private void SetIcon(int i, bool forward, bool init)
    {
        DateTimeOffset now = new DateTimeOffset(DateTime.UtcNow);

        long debounce = now.ToUnixTimeMilliseconds();
        
        // A change passes if more than 300 ms have passed since this slot's last change, or on
        // init. For example, after a change at 10,000 ms, a press at 10,250 is ignored and one at
        // 10,301 passes. Init also writes the timestamp, so a stick held while selecting waits 300
        // ms.
        if (SetIconDebounce[i] < debounce - 300 || init)
        {
            if (!init)
            {
                selectionArrows[i].GetComponent<Animator>().Play("expand");
                selectionSfx[i].Play();

                if (forward)
                {
                    // Wraps around the eight heads: forward from 7 gives 0, and backward from 0
                    // gives 7.
                    selectedIcons[i] = (selectedIcons[i] == 7) ? 0 : selectedIcons[i] + 1;
                }
                else
                {
                    selectedIcons[i] = (selectedIcons[i] == 0) ? 7 : selectedIcons[i] - 1;
                }
            }
          

            SetPlayerIcon(i);

            SetIconDebounce[i] = debounce;
        }
    }

    //update sprite and text
    private void SetPlayerIcon(int i)
    {
        //set head for load
        PlayerPrefs.SetInt("player" + (i + 1) + "head", selectedIcons[i]);

        // Heads 0 to 3 go to team 0 and 4 to 7 to team 1. The team text colour set here is
        // compared later by ReadyUp and UnReadyUp to choose flames. These PlayerPrefs keys use
        // lowercase "player", unlike the "Player" keys written elsewhere.
        if (selectedIcons[i] < 4)
        {
            //set teamtext
            teamTexts[i].text = teamNames[0];
            teamTexts[i].color = teamColours[0];

            //set head anim
            playerIconAnim[i].Play("blue1", 0, 0.1f);

            //set team for load
            PlayerPrefs.SetInt("player" + (i + 1) + "color", 0);

        }

        else
        {

            //set teamtext
            teamTexts[i].text = teamNames[1];
            teamTexts[i].color = teamColours[1];

            //set head anim
            playerIconAnim[i].Play("red1", 0, 0.1f);

            //set team for load
            PlayerPrefs.SetInt("player" + (i + 1) + "color", 1);

        }

        //set head image
        characterHeads[playerPos[i]].GetComponent<Image>().sprite = heads[selectedIcons[i]];

        //grey out if dupe
        GreyHeadIfSelected(i);
    }

    //check if head is dupe
    private bool CheckHeadIsSelected(int indexPlayerNo)
    {
        // Compares only against players who are ready, so two unready players may share a head and
        // neither is greyed until one of them readies.
        int index = selectedIcons[indexPlayerNo];
        bool head_selected = false;
        
        //check head against other players 
        for (int i = 0; i < maxPlayers; i++)
        {
            if (((i != indexPlayerNo) && (selectedIcons[i] == index)) && playerIsReady[i])
            {
                head_selected = true;
                break;
            }
        }
        return head_selected;
    }

    //greys out head and body
    private void GreyHeadIfSelected(int indexPlayerNo)
    {
        // Only RGB is changed, to 0.4 for a dimmed head and 1 for a normal one; alpha is kept
        // because SelectPlayer and DeselectPlayer use it to show and hide the character.
        if (CheckHeadIsSelected(indexPlayerNo))
        {
            Color c = characterImages[playerPos[indexPlayerNo]].color;
            Color h = characterHeads[playerPos[indexPlayerNo]].color;

            c.r = 0.4f;
            c.b = 0.4f;
            c.g = 0.4f;

            h.r = 0.4f;
            h.b = 0.4f;
            h.g = 0.4f;

            characterImages[playerPos[indexPlayerNo]].color = c;
            characterHeads[playerPos[indexPlayerNo]].color = h;

        } else
        {
            Color c = characterImages[playerPos[indexPlayerNo]].color;
            Color h = characterHeads[playerPos[indexPlayerNo]].color;

            c.r = 1f;
            c.b = 1f;
            c.g = 1f;

            h.r = 1f;
            h.b = 1f;
            h.g = 1f;

            characterImages[playerPos[indexPlayerNo]].color = c;
            characterHeads[playerPos[indexPlayerNo]].color = h;
        }

    }

    //set player has selected
    void SelectPlayer(int playerNo)
    {
        int indexPlayerNo = playerNo - 1;

        if (!playerHasSelected[indexPlayerNo])
        {
            //set and save player data
            Debug.Log("Player" + playerNo + " selected character: " + playerPos[indexPlayerNo]);
            // Stores the character image index for this slot, which with the identity playerPos
            // equals the slot index.
            PlayerPrefs.SetInt("Player" + playerNo, playerPos[indexPlayerNo]);


            // Alpha 1 reveals the body and head that DeselectPlayer hid with alpha 0.
            Color pC = characterImages[playerPos[indexPlayerNo]].color;
            pC.a = 1f;
            characterImages[playerPos[indexPlayerNo]].color = pC;

            Color cht = characterHeads[playerPos[indexPlayerNo]].color;
            cht.a = 1;
            characterHeads[playerPos[indexPlayerNo]].color = cht;


            selectionArrows[indexPlayerNo].SetActive(true);
            torches[indexPlayerNo].SetActive(true);
            
            selectionSfx[indexPlayerNo].Play();
            // The head animation stays frozen until ReadyUp sets its speed to 1.
            playerIconAnim[indexPlayerNo].speed = 0;
            // The flag is set before the CheckCountdown below, so a new unready player cancels any
            // armed Start prompt.
            playerHasSelected[indexPlayerNo] = true;
            characterSelected[playerPos[indexPlayerNo]] = true;

            //hide join labels
            playerTexts[indexPlayerNo].gameObject.SetActive(false);
            connectControllerTexts[indexPlayerNo].gameObject.SetActive(false);

            //check if all players to be countdown
            CheckCountdown();

            //render joystick drawer
            getControllerArray()[indexPlayerNo].gameObject.SetActive(true);
            // Marks the drawer as selected; the following SetIcon call with init true skips the
            // debounce and the step, so it only renders this slot's current head, team and grey
            // state.
            getControllerColorsArray()[indexPlayerNo].color = selectedColour;

            //init selection with current head / init = true
            SetIcon(indexPlayerNo, true, true);
        }
    }

    // set player is ready
    void ReadyUp(int indexPlayerNo)
    {
        // The guard makes repeated calls do nothing.
        if (playerHasSelected[indexPlayerNo] && !playerIsReady[indexPlayerNo])
        {
            playerIsReady[indexPlayerNo] = true;
            playerIconAnim[indexPlayerNo].speed = 1;
            selectionArrows[indexPlayerNo].SetActive(false);
            sfx[1].Play();

            //activate blue flames
            if (teamTexts[indexPlayerNo].color == teamColours[0])
            {
                // Flame colour follows the team text colour written by SetPlayerIcon:
                // teamColours[0] gives blue flames and teamColours[1] red.
                torches[indexPlayerNo].GetComponent<TorchController>().ActivateFlames("blue");
            }
            else //activate red flames
            if (teamTexts[indexPlayerNo].color == teamColours[1])
            {
                torches[indexPlayerNo].GetComponent<TorchController>().ActivateFlames("red");
            }

            //check if all players to be countdown
            CheckCountdown();

            //grey out head dupe
            int head_dupe = CheckHeadDupe(indexPlayerNo);
            // CheckHeadDupe returns one other slot on the same head, or -1; running its grey check
            // again dims that slot now that this player is ready. Only that one slot is refreshed.
            if (head_dupe > -1) GreyHeadIfSelected(head_dupe);
        }
    }

    //checks for head dupes
    private int CheckHeadDupe(int indexPlayerNo)
    {
        int dupeHead = -1;

        //check if a player selected this head before

        for (int i = 0; i < maxPlayers; i++)
        {
            // Any slot counts, selected or not, and later matches overwrite earlier ones, so if
            // slots 1 and 3 share this head, 3 is returned.
            if (i != indexPlayerNo && (selectedIcons[i] == selectedIcons[indexPlayerNo]))
            {
                dupeHead = i;
            }
        }

        return dupeHead;
    }

    //player returns from ready
    void UnReadyUp(int indexPlayerNo)
    {
        if (playerHasSelected[indexPlayerNo] && playerIsReady[indexPlayerNo])
        {
            playerIsReady[indexPlayerNo] = false;
            playerIconAnim[indexPlayerNo].Play(0, 0);
            // Frozen again, as after selection, until the next ReadyUp.
            playerIconAnim[indexPlayerNo].speed = 0;
            selectionArrows[indexPlayerNo].SetActive(true);
            sfx[0].Play();

            //deactivate flames
            if (teamTexts[indexPlayerNo].color == teamColours[0])
            {
                torches[indexPlayerNo].GetComponent<TorchController>().DeactivateFlames();
            }
            else if (teamTexts[indexPlayerNo].color == teamColours[1])
            {
                torches[indexPlayerNo].GetComponent<TorchController>().DeactivateFlames();
            }

            //check if all players to be countdown
            CheckCountdown();


            //ungrey out head dupe
            int head_dupe = CheckHeadDupe(indexPlayerNo);
            // The same lookup now restores full colour on the matching slot, since this player no
            // longer holds the head as ready.
            if (head_dupe > -1) GreyHeadIfSelected(head_dupe);
        }
    }

    //returns all controller sprite pointers as as array
    private RectTransform[] getControllerArray()
    {
        // Built fresh on each call, in slot order 0 to 3, so it can be indexed by slot.
        return new RectTransform[]
        {
            controller1, controller2, controller3, controller4
        };
    }

    //returns all controller color as as array
    private Image[] getControllerColorsArray()
    {
        return new Image[]
        {
            controller1BG, controller2BG, controller3BG, controller4BG
        };
    }

    // player deselects
    void DeselectPlayer(int playerNo)
    {
        int indexPlayerNo = playerNo - 1;


        // Only a selected slot is cleared, but the CheckCountdown below runs in every case.
        if (playerHasSelected[indexPlayerNo])
        {
            Debug.Log("Player" + playerNo + " deselected character: " + playerPos[indexPlayerNo]);

            PlayerPrefs.SetInt("Player" + playerNo, -1);
            PlayerPrefs.SetInt("Player" + playerNo + "Exists", 0);
            playerExists[indexPlayerNo] = false;



            Color pC = characterImages[playerPos[indexPlayerNo]].color;
            // Alpha 0 hides the character without disabling its object.
            pC.a = 0f;
            characterImages[playerPos[indexPlayerNo]].color = pC;

            Color cht = characterHeads[playerPos[indexPlayerNo]].color;
            cht.a = 0;
            characterHeads[playerPos[indexPlayerNo]].color = cht;


            playerHasSelected[indexPlayerNo] = false;
            playerIsReady[indexPlayerNo] = false;
            selectionArrows[indexPlayerNo].SetActive(false);

            torches[indexPlayerNo].SetActive(false);
            torches[indexPlayerNo].GetComponent<TorchController>().DeactivateFlames();


            playerIconAnim[indexPlayerNo].speed = 0;
            characterSelected[playerPos[indexPlayerNo]] = false;

            // A slot without a joystick shows the connect prompt only for slots 0 and 1.
            if (joysticksConnected[indexPlayerNo])
            {
                playerTexts[indexPlayerNo].gameObject.SetActive(true);
            }
            else if (indexPlayerNo < 2)
            {
                connectControllerTexts[indexPlayerNo].gameObject.SetActive(true);
            }

            getControllerArray()[indexPlayerNo].gameObject.SetActive(false);
            getControllerColorsArray()[indexPlayerNo].color = UnselectedColour;
        }

        //check if all players to be countdown
        CheckCountdown();
    }

    //players deselect
    void DeselectAllPlayers()
    {
        // Loops over player numbers 1 to 4 because DeselectPlayer takes a 1-based number.
        for (int i = 1; i <= maxPlayers; i++)
        {
            DeselectPlayer(i);
        }
    }

    // any player selected check
    bool CheckIfPlayerExists()
    {

        // Tests selection, not playerExists.
        for (int i = 0; i < maxPlayers; i++)
        {
            if (playerHasSelected[i])
            {
                return true;
            }
        }
        return false;
    }

    // players ready check
    bool CheckPlayersExistAndReady()
    {
        // True only if at least one player has selected and every selected player is ready, so an
        // empty lobby gives false; for example, with slots 0 and 2 selected and only 0 ready, the
        // result is false.
        bool result = CheckIfPlayerExists();

        for (int i = 0; i < maxPlayers; i++)
        {
            if (playerHasSelected[i] && !playerIsReady[i])
            {
                result = false;
            }
        }

        return result;
    }

    //new check to prevent all players playing on the same team
    bool CheckTeamsAreDiverse()
    {
        bool team1 = false;
        bool team2 = false;

        // Only selected players count, ready or not; slot 0 on head 2 and slot 1 on head 6 cover
        // both teams, while a lone player never does.
        for (int i = 0; i < selectedIcons.Length; i++)
        {
            if (playerHasSelected[i])
            {
                if (selectedIcons[i] < 4)
                {
                    team1 = true;
                }
                if (selectedIcons[i] >= 4)
                {
                    team2 = true;
                }
            }

        }

        if (team1 && team2) return true;
        else return false;
    }

    //returns false if more than one player is registered and at most one of them is not ready yet
    bool CheckIfLastPlayerToReadyUp()
    {
        // Counts joined players through playerExists. For example, with three joined and two
        // ready, 3 > 1 and 3 - 2 = 1, so it returns false and the teams must be diverse before
        // this ready succeeds; with one joined player it returns true.
        int playerCount = playerExists.Count(x => x);
        int playerReadyCount = playerIsReady.Count(x => x);

        if ((playerCount > 1) && ((playerCount - playerReadyCount) <= 1)) return false;
        return true;
    }

    //start or cancel the countdown
    void CheckCountdown()
    {
        // Starts when every selected player is ready and countdownStarted is false; any not-ready
        // state cancels, so each select, ready or unready change re-evaluates the prompt.
        bool ready = CheckPlayersExistAndReady();

        if (!countdownStarted && ready)
        {
            StartCountdown();
        }
        else
        {
            if (!ready)
            {
                CancelCountdown();
            }
        }
    }

    //warn that both teams are needed
    void DiversifyTeams()
    {
        Debug.Log("Diverse");

        mainCamera.ShakeCamera(0.3f, 1.5f, 0, 0.3f);
        sfx[2].Play();
        // While a fade is running, another failed ready only shakes the camera and plays the
        // sound.
        if (!twoTeamsWarningActive)
        {
            clearWarningUI = false;

            //activate layer
            twoTeamsWarning.alpha = 1;
            // Shows the warning at alpha 1, which FadeCanvasGroup lowers to 0 over 0.3 s after its
            // 0.8 s wait.
            StartCoroutine(FadeCanvasGroup(twoTeamsWarning, twoTeamsWarning.alpha, 0, 0.3f));

            twoTeamsWarningActive = true;
        }
    }

    //start the countdown
    void StartCountdown()
    {
        // GetReady sets pressStartToPlay at the end of the frame, so the Start check later in the
        // same Update still reads false and Start must be pressed on a later frame.
        StartCoroutine("GetReady");
        PressStartOverlay.SetActive(true);
    }

    //end the countdown
    void CancelCountdown()
    {
        // Both coroutines were started by name, which stopping them by name requires.
        StopCoroutine("GetReady");
        StopCoroutine("Countdown");
        countdownStarted = false;
        countdownNr = 5;
        pressStartToPlay = false;
        PressStartOverlay.SetActive(false);
    }

    IEnumerator Countdown()
    {
        countdownStarted = true;

        yield return new WaitForSeconds(0.8f);
        Debug.Log("Countdown: " + countdownNr);
        if (countdownNr != 0)
        {
            countdownNr--;
            StartCoroutine("Countdown");
        }
        else
        {
            Debug.Log("GoToGame");
        }
    }

    IEnumerator GetReady()
    {
        yield return new WaitForEndOfFrame();
        pressStartToPlay = true;
    }


    IEnumerator FadeCanvasGroup(CanvasGroup cg, float start, float end, float lerpTime = 0.5f)
    {
        // Waits 0.8 s of unscaled time, then fades on scaled Time.time. For example, with lerpTime
        // 0.3 fading from 1 to 0, alpha is 0.5 after 0.15 s; Mathf.Lerp clamps, so an overrun
        // lands exactly on the end value.
        yield return new WaitForSecondsRealtime(0.8f);
        float _timeStartedLerping = Time.time;
        float timeSinceStarted = Time.time - _timeStartedLerping;
        float percentageComplete = timeSinceStarted / lerpTime;

        while (true)
        {
            timeSinceStarted = Time.time - _timeStartedLerping;
            percentageComplete = timeSinceStarted / lerpTime;

            float currentValue = Mathf.Lerp(start, end, percentageComplete);

            cg.alpha = currentValue;

            // On completion, or once clearWarningUI is set, the loop zeroes twoTeamsWarning itself
            // rather than cg and clears twoTeamsWarningActive, so the next warning can show.
            if (percentageComplete >= 1 || clearWarningUI)
            {
                twoTeamsWarningActive = false;
                twoTeamsWarning.alpha = 0;
                break;
            }

            // One fade step per frame.
            yield return new WaitForEndOfFrame();
        }
    }
}

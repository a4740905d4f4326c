// Jobs 4-5: the lobby (side select) and stage select with its match options, in the StartMenu scene.
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The helpers look the controllers up on every access, because each Game.Load builds new
    /// objects.
    /// </summary>
    public class LobbyTests
    {
        static LobbyController Lobby => Game.Find<LobbyController>();
        static MenuNavigationController Nav => Game.Find<MenuNavigationController>();
        static StageSelectController Stages => Game.Find<StageSelectController>();

        /// <summary>StartMenu with the lobby open, the given pads plugged in.</summary>
        static void OpenLobby(params string[] joysticks)
        {
            Game.Load("StartMenu");
            // The pad names are set before the lobby opens.
            Input.SetJoystickNames(joysticks);
            Game.Send("MenuNavigationController", "ShowSideSelectMenu");
        }

        static void Move(string axis, int direction, int frames = 1)
        {
            // The axis is held for the given frames and then set back to 0, so later frames see no
            // input.
            Input.SetAxis(axis, direction);
            Game.Frames(frames);
            Input.SetAxis(axis, 0);
        }

        /// <summary>
        /// A player counts as ready when the first flame stack of its torch is active.
        /// </summary>
        static bool Lit(int player) => Lobby.torches[player].GetComponent<TorchController>().flameStacks[0].activeSelf;

        /// <summary>Match options open with only the given row selected.</summary>
        static void MatchRow(int row)
        {
            Game.Send("MenuNavigationController", "ShowMatchOptionsMenu");
            // The menu opens with row 0 (Time) selected, so that row is deselected before the
            // requested row is selected.
            Stages.matchOptionsControllers[0].DeselectOption();
            Stages.matchOptionsControllers[row].SelectOption();
        }

        [Fact]
        public void TwoPlayersJoinPickReadyAndStartOpensStageSelect()
        {
            OpenLobby();
            // The first press joins each player: player 1 gets head 0, colour 0 (blue), and player
            // 2 gets head 4, colour 1 (red); player 3 never joins and stays at -1.
            Game.Press("Jump_P1");
            Game.Press("Jump_P2");
            string shown = Game.Shown();
            Assert.Contains("text Team1: BLUE TEAM", shown);
            Assert.Contains("text Team2: RED TEAM", shown);
            Assert.Equal((0, 0, 0, 1), (PlayerPrefs.GetInt("Player1"), PlayerPrefs.GetInt("player1head"), PlayerPrefs.GetInt("player1color"), PlayerPrefs.GetInt("Player1Exists")));
            Assert.Equal((1, 4, 1, 1), (PlayerPrefs.GetInt("Player2"), PlayerPrefs.GetInt("player2head"), PlayerPrefs.GetInt("player2color"), PlayerPrefs.GetInt("Player2Exists")));
            Assert.Equal(-1, PlayerPrefs.GetInt("Player3"));
            Assert.Equal(Lobby.selectedColour, Lobby.controller1BG.color);

            // A second press readies each player, which starts the torch burst and the start
            // prompt.
            Game.Press("Jump_P1");
            Game.Press("Jump_P2");
            Assert.Equal("torch_flameburst_blue", Lobby.torches[0].GetComponentInChildren<Animator>().state);
            Assert.Equal("torch_flameburst_red", Lobby.torches[1].GetComponentInChildren<Animator>().state);
            Assert.Contains("text PressStart: PRESS START", Game.Shown());
            Input.SetAxis("Horizontal_P1", 1); // a ready player holding the stick
            Game.Press("Start");
            // Start works even while a ready player holds the stick, and stage select opens on
            // Temple_IButton.
            Assert.True(Nav.stageSelectMenuActive);
            Assert.Contains("selected: Temple_IButton", Game.Shown());
        }

        [Fact]
        public void ReadyNeedsBothTeamsExceptForALonePlayer()
        {
            OpenLobby();
            // A single player on one team may ready alone.
            Game.Press("Jump_P1");
            Game.Press("Jump_P1");
            Assert.True(Lit(0)); // alone on one team
            Assert.True(Lobby.PressStartOverlay.activeSelf);

            OpenLobby();
            Game.Seconds(2f); // the lobby's controller check runs every 0.75 s from here
            Game.Press("Jump_P1");
            Game.Press("Jump_P2");
            System.Threading.Thread.Sleep(310); // a head steps 300 ms after the pick at the soonest
            Move("Horizontal_P2", -1); // head 4 to 3: blue like player 1
            // Head 3 is blue, the same team as player 1.
            Assert.Equal(0, PlayerPrefs.GetInt("player2color"));
            Game.Press("Jump_P1"); // another player is still unready
            Assert.True(Lit(0));
            Vector3 rest = Camera.main.transform.position;
            Game.Press("Jump_P2"); // the last one would complete a one-team lobby
            // Readying is refused: the torch stays unlit, the warning shows, the camera moves, and
            // there is no start prompt; the warning fades within 1.2 s.
            Assert.False(Lit(1));
            Assert.Equal(1f, Lobby.twoTeamsWarning.alpha);
            Assert.NotEqual(rest, Camera.main.transform.position);
            Assert.False(Lobby.PressStartOverlay.activeSelf);
            Game.Seconds(1.2f);
            Assert.Equal(0f, Lobby.twoTeamsWarning.alpha);
        }

        [Fact]
        public void HeadsWrapDuplicatesGreyAndBackStepsOut()
        {
            OpenLobby("pad1", "pad2", "pad3", "pad4");
            foreach (string p in new[] { "P1", "P2", "P3", "P4" }) Game.Press("Jump_" + p); // heads 0, 4, 1, 5
            System.Threading.Thread.Sleep(310);
            Move("Horizontal_P1", -1, 3); // held: one step per 300 ms, from head 0 round to 7
            // Head 7 is red, so player 1 changes team.
            Assert.Equal((7, 1), (PlayerPrefs.GetInt("player1head"), PlayerPrefs.GetInt("player1color")));
            Assert.Equal("RED TEAM", Lobby.teamTexts[0].text);
            Assert.Equal("lobby_head_7", Lobby.characterHeads[0].sprite.name);

            Game.Press("Jump_P2");
            Move("Horizontal_P4", -1); // head 4, which ready player 2 holds
            // A head held by a ready player is shown greyed at 0.4.
            Assert.Equal(0.4f, Lobby.characterHeads[3].color.r);
            Assert.Equal(0.4f, Lobby.characterImages[3].color.g);
            Game.Press("Jump_P4");
            // Readying on a taken head is refused without the two-teams warning.
            Assert.False(Lit(3));
            Assert.Equal(0f, Lobby.twoTeamsWarning.alpha);
            Game.Press("Back_P2"); // unready: the head is free again
            Assert.False(Lit(1));
            Assert.Equal(1f, Lobby.characterHeads[3].color.r);
            Game.Press("Jump_P4");
            Assert.True(Lit(3));

            // Back steps out one level at a time. The first press unreadies, the second leaves the
            // lobby (Player4 is -1, the background is unselected and the controller is hidden),
            // and the third returns to the main menu.
            Game.Press("Back_P4");
            Assert.False(Lit(3));
            Assert.Equal(1, PlayerPrefs.GetInt("Player4Exists"));
            Game.Press("Back_P4");
            Assert.Equal((-1, 0), (PlayerPrefs.GetInt("Player4"), PlayerPrefs.GetInt("Player4Exists")));
            Assert.Equal(Lobby.UnselectedColour, Lobby.controller4BG.color);
            Assert.False(Lobby.controller4.gameObject.activeSelf);
            Game.Press("Back_P4");
            Assert.True(Nav.mainMenuActive);

            Game.Send("MenuNavigationController", "ShowSideSelectMenu");
            Game.Press("Jump_P2");
            // Menu_Back first clears every joined player, and only a second press leaves the
            // lobby.
            Game.Press("Menu_Back"); // clears the lobby first
            Assert.True(Nav.sideSelectMenuActive);
            Assert.Equal(0, PlayerPrefs.GetInt("Player2Exists"));
            Game.Press("Menu_Back");
            Assert.True(Nav.mainMenuActive);
        }

        [Fact]
        public void StageSelectLoadsTheChosenStageWithTheMatchOptions()
        {
            StaticVariables.menuState = "stageSelect";
            Game.Load("StartMenu");
            // menuState is cleared right after the load because it is static and would affect
            // later loads.
            StaticVariables.menuState = null;
            Game.Send("StageSelectController", "SelectStageIcon", "STAGE TWO");
            Assert.Contains("text StageName: STAGE TWO", Game.Shown());
            Game.Send("StageSelectController", "OpenMatchOptions");
            Game.Send("MenuNavigationController", "ShowMatchOptionsMenu");
            Assert.Contains("selected: Time", Game.Shown());
            Assert.Contains("text TimeValue: 05:00", Game.Shown());
            Move("Horizontal_Menu", 1);
            // One step right adds a minute: 05:00 becomes 06:00, saved as 360 seconds.
            Assert.Contains("text TimeValue: 06:00", Game.Shown());
            Game.Press("Menu_Back");
            Assert.True(Nav.stageSelectMenuActive);
            Assert.Equal(1f, Stages.buttonGroup.alpha);
            Assert.Contains("selected: MatchOptionsButton", Game.Shown());
            // With match options closed, a right step leaves the saved time at 360.
            Move("Horizontal_Menu", 1);
            Assert.Equal(360f, PlayerPrefs.GetFloat("setting_time"));
            Game.Send("StageSelectController", "OpenMatchOptions");
            Game.Send("MenuNavigationController", "ShowMatchOptionsMenu");
            Assert.Contains("selected: Time", Game.Shown());
            Game.Press("Menu_Back");

            Game.Press("Menu_Back");
            Assert.True(Nav.sideSelectMenuActive);
            Game.Send("MenuNavigationController", "ShowStageSelectMenu", "stage");
            Game.Send("StageSelectController", "LoadStage", "Desert_II");
            // LoadStage hides the buttons and shows the loading text; the scene is active after
            // 0.5 s and one more frame, and it keeps the 360-second time.
            Assert.Equal(0f, Stages.buttonGroup.alpha);
            Assert.Contains("text LoadingText: LOADING...", Game.Shown());
            Game.Seconds(0.5f);
            Game.Frames(1);
            Assert.Equal("Desert_II", Host.activeScene);
            Assert.Equal(360f, Game.Find<GameController>().timeRemaining, 0);

            Game.Load("StartMenu");
            Game.Send("StageSelectController", "LoadRandomStage");
            Game.Seconds(0.6f);
            // A fresh load starts from the default match options: 3 goals and 05:00.
            Assert.Contains(Host.activeScene, Example.Scenes.Stages);
            Assert.Equal((3, "05:00"), (Game.Find<GameController>().firstTo, Arena.Text("Timer"))); // as the untouched menu shows
        }

        [Fact]
        public void TimeGoalsAndHeadsWrap()
        {
            var cases = new (int row, string key, float from, int direction, string shown, float saved)[]
            {
                (0, "setting_time", 600, 1, "OFF", 0), (0, "setting_time", 0, -1, "10:00", 600),
                (1, "setting_goals", 10, 1, "1", 1), (1, "setting_goals", 1, -1, "10", 10),
                (2, "setting_head_type", 4, 1, "Mel", 0), (2, "setting_head_type", 0, -1, "Locked", 0),
            };
            foreach (var c in cases)
            {
                // stat_goals is 500 only for the rightward cases, which unlocks head 4.
                Game.Load("StartMenu", ("stat_goals", c.direction > 0 ? 500 : 0));
                if (c.row == 0) PlayerPrefs.SetFloat(c.key, c.from); else PlayerPrefs.SetInt(c.key, (int)c.from);
                // StartMenu is loaded again so that the menu reads the pref set after the first
                // load; the time is a float and the other settings are ints.
                Host.LoadScene("StartMenu");
                Host.Frame();
                MatchRow(c.row);
                Move("Horizontal_Menu", c.direction);
                Assert.Equal(c.shown, Stages.matchOptionsControllers[c.row].text.text);
                Assert.Equal(c.saved, c.row == 0 ? PlayerPrefs.GetFloat(c.key) : PlayerPrefs.GetInt(c.key));
            }
        }

        [Fact]
        public void HeadsUnlockAtTheirStatThresholdsAndALockedHeadIsDroppedOnBack()
        {
            var rules = new (int head, string name, string stat, int needed)[]
            {
                (1, "Lipoma", "stat_overtime", 1), (2, "Eyeball", "stat_red_wins", 40), (3, "Prawn", "stat_kills", 2000),
                (4, "Sad Fish", "stat_goals", 500),
            };
            foreach (var r in rules)
                for (int met = 0; met < 2; met++)
                {
                    // Each head is tried one below its threshold and at it. For example, at
                    // stat_kills 1999 the step right from head 2 shows "Locked" and 2 stays saved,
                    // while at 2000 it shows Prawn and saves 3.
                    Game.Load("StartMenu", ("setting_head_type", r.head - 1), ("stat_blue_wins", 60), (r.stat, r.needed - 1 + met));
                    MatchRow(2);
                    Move("Horizontal_Menu", 1);
                    Assert.Equal(met == 1 ? r.name : "Locked", Stages.matchOptionsControllers[2].text.text);
                    Assert.Equal(met == 1, Stages.headImage.enabled && !Stages.headImageLocked.enabled);
                    Assert.Equal(r.head - 1 + met, PlayerPrefs.GetInt("setting_head_type"));
                }

            Game.Press("Menu_Back"); // out of match options on the unlocked head 4: kept
            Assert.Equal(4, PlayerPrefs.GetInt("setting_head_type"));
            // With stat_goals unset, a step right from head 3 lands on the locked head 4, and
            // leaving the menu drops it back to head 0, Mel.
            Game.Load("StartMenu", ("setting_head_type", 3));
            MatchRow(2);
            Move("Horizontal_Menu", 1);
            Game.Press("Menu_Back");
            Assert.True(Nav.stageSelectMenuActive);
            Assert.Equal((0, 0), (PlayerPrefs.GetInt("setting_head_type"), Stages.currentHeadSelected));
            Assert.Equal("Mel", Stages.matchOptionsControllers[2].text.text);
        }
    }
}

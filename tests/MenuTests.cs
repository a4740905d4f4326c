// Jobs 1-3: the start menu, the options and the stats/controls/credits panels of the StartMenu scene.
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Both are looked up on each use, so after any Load or Reload they point at the objects of
        /// the new scene.
        /// </summary>
        static MenuNavigationController Nav => Game.Find<MenuNavigationController>();
        static MenuController Menu => Game.Find<MenuController>();

        static float Mixer(string name)
        {
            // Fails the test when the mixer has no value under that name. Otherwise returns the
            // value in decibels.
            Assert.True(Menu.mixer.GetFloat(name, out float value));
            return value;
        }

        /// <summary>Holds Horizontal_Menu for one frame.</summary>
        static void Step(int direction)
        {
            // The axis is reset after exactly one frame, so each call is a single step. Option
            // steps less than 300 ms apart are ignored, which is why tests sleep 310 ms between
            // them.
            Input.SetAxis("Horizontal_Menu", direction);
            Host.Frame();
            Input.SetAxis("Horizontal_Menu", 0);
        }

        /// <summary>Opens the options with only the given row selected.</summary>
        static void OptionRow(int row)
        {
            // Opening the options selects row 0, so it is deselected before the chosen row is
            // selected.
            Game.Send("MenuNavigationController", "ShowMainOptionsMenu");
            Menu.variousOptions[0].DeselectOption();
            Menu.variousOptions[row].SelectOption();
        }

        /// <summary>StartMenu loaded again with the prefs kept, as after a match.</summary>
        static void Reload()
        {
            // No preferences are passed, so the scene reads back what earlier steps saved.
            Host.LoadScene("StartMenu");
            Host.Frame();
        }

        [Fact]
        public void StartMenuOpensOnTheMainMenuOrStageSelectWithTheHeadNotification()
        {
            // With no menu state the scene opens on the main menu with Play selected.
            StaticVariables.menuState = null;
            Game.Load("StartMenu");
            Assert.True(Nav.mainMenuActive);
            string shown = Game.Shown();
            Assert.Contains("selected: PlayButton", shown);
            Assert.Contains("text PlayText: PLAY", shown);
            Assert.DoesNotContain("NEW HEAD", shown);

            // The "stageSelect" state opens the stage list, and the head notification shows
            // because its pref is 1. The state is cleared right after so later loads open the main
            // menu.
            StaticVariables.menuState = "stageSelect";
            Game.Load("StartMenu", ("setting_head_notification", 1));
            StaticVariables.menuState = null;
            Assert.True(Nav.stageSelectMenuActive && !Nav.mainMenuActive);
            Assert.Contains("selected: Temple_IButton", Game.Shown());
            Assert.Contains("text HeadNotificationText: NEW HEAD UNLOCKED!", Game.Shown());

            Game.Send("MenuNavigationController", "ShowMatchOptionsMenu");
            // Opening match options sets the notification pref back to 0.
            Assert.Equal(0, PlayerPrefs.GetInt("setting_head_notification"));
            // Returning with "options" selects the match options button, and the notification is
            // gone.
            Game.Send("MenuNavigationController", "ShowStageSelectMenu", "options");
            Assert.Contains("selected: MatchOptionsButton", Game.Shown());
            Assert.Contains("text StageName: MATCH OPTIONS", Game.Shown());
            Assert.DoesNotContain("NEW HEAD", Game.Shown());
        }

        [Fact]
        public void RefocusSelectsTheOpenMenusFirstButton()
        {
            Game.Load("StartMenu");
            var cases = new (string open, string arg, string first)[]
            {
                ("ShowMainMenu", "play", "PlayButton"), ("ShowStageSelectMenu", "stage", "Temple_IButton"),
                ("ShowMatchOptionsMenu", null, "Time"), ("ShowMainOptionsMenu", null, "MusicVolume"),
            };
            foreach (var c in cases)
            {
                // Each case opens a menu and clears the selection. One frame later the open menu
                // must have reselected its first button.
                Game.Send("MenuNavigationController", c.open, c.arg);
                EventSystem.current.SetSelectedGameObject(null);
                Game.Frames(1);
                Assert.Equal(c.first, EventSystem.current.currentSelectedGameObject.name);
            }
        }

        [Fact]
        public void DoorButtonsAndPromptsOfTheStartMenu()
        {
            Game.Load("StartMenu");
            // Half a second after the door is destroyed it is gone, its particles play and six
            // explosion sprites show, one at (1, -2).
            Game.Send("StartMenuController", "DestroyDoor");
            Game.Seconds(0.5f);
            Assert.Null(GameObject.Find("Door"));
            Assert.True(Game.Find<StartMenuController>().doorParticles.isPlaying);
            Assert.Equal(6, Game.Shown().Split('\n').Count(l => l.StartsWith("sprite Explosion(Clone)")));
            Assert.Contains("sprite Explosion(Clone) (explosion) at 1.00, -2.00", Game.Shown());
            // A second call adds no explosions, so the count stays at six.
            Game.Send("StartMenuController", "DestroyDoor");
            Game.Seconds(0.5f);
            Assert.Equal(6, Game.Shown().Split('\n').Count(l => l.StartsWith("sprite Explosion(Clone)")));

            // The play button's text starts yellow (MenuController) and each change flips it.
            Game.Send("PlayButton", "ChangeTextColour");
            Assert.Equal(new Color(0.45f, 0.2f, 0.6f), Menu.playButtonText.color);
            Game.Send("PlayButton", "ChangeTextColour");
            // The second change returns the text to the menu's textYellow.
            Assert.Equal(Menu.textYellow, Menu.playButtonText.color);

            // Prompts follow the first joystick name, polled every 3 s; an empty name is an unplugged pad.
            Assert.Contains("KeyboardSelectPrompt", Game.Shown());
            // The first joystick name is read on a 3 s poll. "Gamepad" swaps in the gamepad
            // prompts, and an empty name swaps the keyboard prompts back.
            Input.SetJoystickNames("Gamepad");
            Game.Seconds(3);
            Assert.Contains("text GamepadSelectPrompt: A: SELECT", Game.Shown());
            Assert.DoesNotContain("Keyboard", Game.Shown());
            Input.SetJoystickNames("");
            Game.Seconds(3);
            Assert.Contains("text KeyboardBackPrompt: ESC: BACK", Game.Shown());
            Assert.DoesNotContain("Gamepad", Game.Shown());
        }

        [Fact]
        public void OptionsChangeRestoreAndGoBack()
        {
            Game.Load("StartMenu");
            Game.Send("MenuNavigationController", "ShowMainOptionsMenu");
            Assert.Contains("selected: MusicVolume", Game.Shown());
            // One step left takes the default 10 down to 9. The mixer gets 40·log10(volume/10), so
            // 9 becomes 40·log10(0.9), about -1.83 dB.
            Step(-1);
            Assert.Contains("text MusicVolumeValue: 9", Game.Shown());
            Assert.Equal(40 * Mathf.Log10(0.9f), Mixer("MixerMusicVolume"), 3);

            System.Threading.Thread.Sleep(310);
            Menu.variousOptions[0].DeselectOption();
            Menu.variousOptions[2].SelectOption();
            // On the screenshake row one step switches it off and saves 0. A camera shake then
            // leaves the camera at (0, 0, -10).
            Step(1);
            Assert.Contains("text ScreenshakeValue: OFF", Game.Shown());
            Assert.Equal(0, PlayerPrefs.GetInt("setting_screenshake"));
            Transform camera = Camera.main.transform;
            Game.Send("MenuNavigationController", "ShakeCamera");
            Game.Frames(5);
            Assert.Equal(new Vector3(0, 0, -10), camera.localPosition);

            // Back returns to the main menu with Options selected. A step there must not change
            // screenshake.
            Game.Press("Menu_Back");
            Assert.True(Nav.mainMenuActive);
            Assert.Contains("selected: OptionsButton", Game.Shown());
            System.Threading.Thread.Sleep(310);
            Step(1);
            Assert.Equal(0, PlayerPrefs.GetInt("setting_screenshake"));

            // After reloading, the options show the saved volume 9 and screenshake OFF.
            Reload();
            Game.Send("MenuNavigationController", "ShowMainOptionsMenu");
            Assert.Contains("text MusicVolumeValue: 9", Game.Shown());
            Assert.Contains("text ScreenshakeValue: OFF", Game.Shown());
            // Quitting only sets the host's quit request.
            Game.Send("MenuController", "QuitGame");
            Assert.True(Host.quitRequested);
        }

        [Fact]
        public void VolumeMapsToDecibelsClampsAndIsDebounced()
        {
            Game.Load("StartMenu", ("setting_music_volume", 1), ("setting_sfx_volume", 5));
            // Saved volumes map through the same formula: 1 gives 40·log10(0.1) = -40 dB and 5
            // gives 40·log10(0.5) ≈ -12.041 dB.
            Assert.Equal(-40f, Mixer("MixerMusicVolume"), 3);
            Assert.Equal(-12.041f, Mixer("MixerSfxVolume"), 3);
            OptionRow(0);
            Step(-1);
            // Volume 0 cannot use the logarithm and is set to -80 dB instead.
            Assert.Equal(-80f, Mixer("MixerMusicVolume"));
            Step(1); // within 300 ms of the last step: ignored
            Assert.Equal("0", Menu.variousOptions[0].text.text);
            System.Threading.Thread.Sleep(310);
            // At 0 the step leaves the volume unchanged and plays the limit sound once, sfx[2].
            Step(-1); // at the limit: stays, plays the limit sound
            Assert.Equal("0", Menu.variousOptions[0].text.text);
            Assert.Equal(0, PlayerPrefs.GetInt("setting_music_volume"));
            Assert.Equal(1, Menu.sfx[2].playCount);

            Game.Load("StartMenu");
            // On a fresh load with no saved SFX volume, the mixer has no value for it yet.
            Assert.False(Menu.mixer.GetFloat("MixerSfxVolume", out _));
            OptionRow(1);
            Step(1);
            // Stepping up ends at 10, which is 0 dB. The limit sound also played, so the row was
            // already at the top.
            Assert.Equal("10", Menu.variousOptions[1].text.text);
            Assert.Equal(0f, Mixer("MixerSfxVolume"));
            Assert.Equal(1, Menu.sfx[2].playCount);
        }

        [Fact]
        public void ScreenshakeFullscreenAndResolutionFlipAndAreRestored()
        {
            Screen.SetResolution(1920, 1080, true);
            // The saved fullscreen 0 overrides the fullscreen screen set just before.
            Game.Load("StartMenu", ("setting_fullscreen", 0));
            Assert.False(Screen.fullScreen);
            OptionRow(3);
            Assert.Contains("text FullscreenValue: OFF", Game.Shown());
            Step(1);
            Assert.True(Screen.fullScreen);
            Assert.Equal(1, PlayerPrefs.GetInt("setting_fullscreen"));

            Reload();
            OptionRow(4);
            Assert.Contains("text FullscreenValue: ON", Game.Shown());
            // The resolution row steps up to 2560x1440.
            Step(1);
            Assert.Equal((2560, 1440), (Screen.width, Screen.height));
            Reload();
            OptionRow(4);
            // At the last resolution a step keeps it and plays the limit sound.
            Step(1); // already the last resolution
            Assert.Contains("text ResolutionValue: 2560x1440", Game.Shown());
            Assert.Equal(1, Menu.sfx[2].playCount);
            // The screen is set back for the tests that follow.
            Screen.SetResolution(1920, 1080, true);
        }

        [Fact]
        public void PanelsToggleAndStatsSumTheTotals()
        {
            Game.Load("StartMenu", ("stat_blue_wins", 3), ("stat_red_wins", 4), ("stat_kills", 5), ("stat_head_kills", 2));
            Game.Send("MenuNavigationController", "ShowMainOptionsMenu");
            Game.Send("MenuNavigationController", "ShowStats");
            string shown = Game.Shown();
            // Total matches add the blue and red wins, 3 + 4 = 7. Kills add head kills, 5 + 2 = 7.
            Assert.Contains("text totalMatches: 7", shown);
            Assert.Contains("text kills: 7", shown);
            Assert.Contains("text headKills: 2", shown);
            Assert.Contains("text blueWins: 3", shown);

            Game.Send("MenuNavigationController", "ShowControls");
            // Only one panel is shown at a time, and showing the open one again hides it.
            Assert.True(Nav.controls.activeSelf && !Nav.stats.activeSelf && !Nav.credits.activeSelf);
            Game.Send("MenuNavigationController", "ShowCredits");
            Assert.True(Nav.credits.activeSelf && !Nav.controls.activeSelf && !Nav.stats.activeSelf);
            Game.Send("MenuNavigationController", "ShowCredits");
            Assert.False(Nav.credits.activeSelf);
        }

        [Fact]
        public void EditorKeysResetOrMaxStatsOnTheThirdPressOnly()
        {
            Game.Load("StartMenu", ("stat_blue_wins", 3), ("stat_goals", 8));
            // Outside the editor, three presses of "p" leave the stats untouched.
            for (int i = 0; i < 3; i++) { Input.PressKey("p"); Host.Frame(); }
            Assert.Equal(3, PlayerPrefs.GetInt("stat_blue_wins"));

            Host.isEditor = true;
            Game.Send("MenuNavigationController", "ShowMainOptionsMenu");
            Game.Send("MenuNavigationController", "ShowStats");
            for (int i = 0; i < 2; i++) { Input.PressKey("p"); Host.Frame(); }
            Assert.Equal(3, PlayerPrefs.GetInt("stat_blue_wins"));
            // In the editor with the stats panel open, only the third press clears them. Total
            // matches then shows 0.
            Input.PressKey("p");
            Host.Frame();
            Assert.Equal(0, PlayerPrefs.GetInt("stat_blue_wins") + PlayerPrefs.GetInt("stat_goals"));
            Assert.Contains("text totalMatches: 0", Game.Shown());

            // Three presses of "o" set each stat to 9999, so totals show 9999 + 9999 = 19998.
            // Editor mode is switched back off for the tests that follow.
            for (int i = 0; i < 3; i++) { Input.PressKey("o"); Host.Frame(); }
            Assert.Equal(9999, PlayerPrefs.GetInt("stat_frogstomps"));
            Assert.Contains("text totalMatches: 19998", Game.Shown());
            Assert.Contains("text kills: 19998", Game.Shown());
            Host.isEditor = false;
        }
    }
}

// Jobs 11 and 13: the pause menu and the tutorial, in scenes built by the example's stage builder.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests for the pause menu and the tutorial; each test loads its scene fresh through Load, so
    /// no state carries over except static values such as StaticVariables.menuState.
    /// </summary>
    public class PauseTutorialTests
    {
        /// <summary>The scene with player 1 alone (blue, head 0 unless set); a saved time setting if given.</summary>
        static GameController Load(string scene, float? time = null, int head = 0, int colour = 0) =>
            Arena.Load(scene, time, players: new[] { (1, head, colour) });

        /// <summary>
        /// This is the first Player that is not a dummy, or null when none exists, as between a
        /// death and the respawn.
        /// </summary>
        static Player P1 => Object.FindObjectsOfType<Player>().FirstOrDefault(p => !p.isDummy);
        /// <summary>
        /// This is null when the EventSystem has nothing selected, which the resume check relies
        /// on.
        /// </summary>
        static GameObject Selected => EventSystem.current.currentSelectedGameObject;
        /// <summary>
        /// GameObject.Find only finds active objects, so call this while the prompt is shown and
        /// keep the returned CanvasGroup for later checks.
        /// </summary>
        static CanvasGroup Prompt(string name) => GameObject.Find(name).GetComponent<TutorialTextScript>().tutorialText;

        [Fact]
        public void PauseStopsTheMatchShowsTheMenuAndResumes()
        {
            GameController gc = Load("Temple_I");
            PauseController pc = Game.Find<PauseController>();
            Transform cam = Camera.main.transform;
            // Writing 2 into the match score lets the pause check at PauseScoreBlue prove the
            // pause panel copies this text.
            GameObject.Find("ScoreBlue").GetComponent<UnityEngine.UI.Text>().text = "2";
            Game.Frames(20);
            // The shake moves the camera off its rest point of (0, 0, -10), so pausing can be seen
            // to reset it and resuming to continue it.
            gc.mainCamera.ShakeCamera(1, 1, 0, 3);
            Game.Frames(5);
            Assert.NotEqual(new Vector3(0, 0, -10), cam.position);

            Game.Press("Pause");
            Assert.True(pc.paused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, pc.levelMusic.volume);
            Assert.Equal("pause", cam.GetComponent<PostProcessingBehaviour>().profile.name);
            Assert.True(pc.resumeButton.GetComponent<EventTrigger>().enabled);
            // Game.Shown gives one text block with lines such as "selected: Resume" and "text
            // Name: value", which the Contains checks search.
            string shown = Game.Shown();
            Assert.Contains("selected: Resume", shown);
            Assert.Contains("text PauseScoreBlue: 2", shown);
            Assert.Contains("text ResumeText: RESUME", shown);
            Assert.DoesNotContain("text Timer", shown);
            // With timeScale at 0 the head must not move across 30 frames.
            Vector3 head = GameObject.Find("Head").transform.position;
            Game.Frames(30);
            Assert.Equal(head, GameObject.Find("Head").transform.position);
            Assert.Equal(new Vector3(0, 0, -10), cam.position);

            // The controls toggle; with nothing selected the first pause button is selected again.
            Game.Send("PauseController", "ShowControls");
            Assert.Contains("PAUSE: START", Game.Shown());
            Game.Send("PauseController", "ShowControls");
            Assert.DoesNotContain("PAUSE: START", Game.Shown());
            // After the selection is cleared, one frame is enough for the pause controller to
            // select Resume again.
            EventSystem.current.SetSelectedGameObject(null);
            Game.Frames(1);
            Assert.Equal("Resume", Selected.name);

            Game.Press("Pause");
            Assert.False(pc.paused);
            Assert.Equal((1f, 1f), (Time.timeScale, pc.levelMusic.volume));
            // Unpausing clears the UI selection, so Selected is null.
            Assert.Null(Selected);
            Assert.False(pc.pauseMenu.activeSelf);
            Assert.False(pc.resumeButton.GetComponent<EventTrigger>().enabled);
            Assert.Equal("default", cam.GetComponent<PostProcessingBehaviour>().profile.name);
            Assert.Contains("text Timer", Game.Shown());
            // The shake started before the pause carries on once time runs again, and the head
            // moves again too.
            Game.Frames(5);
            Assert.NotEqual(new Vector3(0, 0, -10), cam.position);
            Assert.NotEqual(head, GameObject.Find("Head").transform.position);

            // Once the match is over the Pause button does nothing.
            for (int i = 0; i < 10; i++) gc.AddScore(0);
            // Ten goals for team 0 are enough to end this match.
            Assert.True(gc.gameOver);
            Game.Press("Pause");
            Assert.False(pc.paused);
            Assert.False(pc.pauseMenu.activeSelf);
        }

        [Fact]
        public void SceneExitsWaitForTheClickSound()
        {
            // Restart reloads the stage; stage select and quit open the start menu on their menus.
            foreach (var (exit, scene, selected) in new[] { ("RestartLevel", "Temple_II", "none"),
                ("ReturnToStageSelect", "StartMenu", "Temple_IButton"), ("QuitToMenu", "StartMenu", "PlayButton") })
            {
                // Each exit starts from a freshly loaded Temple_II, so the first exit cannot
                // affect the others.
                GameController gc = Load("Temple_II");
                PauseController pc = Game.Find<PauseController>();
                Game.Press("Pause");
                Game.Send("PauseController", exit);
                // Both button groups are hidden at once, but the scene stays until the click sound
                // has had its 0.25 s.
                Assert.Equal((0f, 0f), (pc.pauseButtonGroup.alpha, pc.endGameMenuGroup.alpha));
                // The UnityEngine.Object bool conversion gives false once the controller is
                // destroyed by the scene change.
                Assert.True(gc);
                Game.Seconds(0.25f);
                Assert.False(gc);
                // Removing carriage returns lets the "\n" pattern match, for example "scene:
                // StartMenu\nselected: PlayButton\n".
                Assert.Contains("scene: " + scene + "\nselected: " + selected + "\n", Game.Shown().Replace("\r", ""));
                // Only the restart is checked for timeScale, because the pause set it to 0 and a
                // restart must bring it back to 1.
                if (scene == "Temple_II") Assert.Equal(1f, Time.timeScale);
            }
            // The last exit in the list, QuitToMenu, decides the final menu state.
            Assert.Equal("mainMenu", StaticVariables.menuState);
        }

        [Fact]
        public void TutorialWelcomeHoldsThePauseThenTheFirstGoalEndsIt()
        {
            GameController gc = Load("Tutorial");
            PauseController pc = Game.Find<PauseController>();
            // The welcome holds the pause for 30 frames, so time, music and the head stay frozen.
            Game.Frames(30);
            string shown = Game.Shown();
            Assert.Contains("WELCOME TO THE TUTORIAL", shown);
            Assert.DoesNotContain("MOVE, JUMP AND SHOOT!", shown);
            Assert.True(pc.paused);
            Assert.Equal((0f, 0f), (Time.timeScale, pc.levelMusic.volume));
            Assert.Equal(new Vector3(0, 0, 0), GameObject.Find("Head").transform.position);
            Assert.True(GameObject.Find("StartTutorial").GetComponent<EventTrigger>().enabled);

            // One frame after the welcome is hidden, the pause is lifted.
            Game.Send("TutorialWelcome", "HideTutorialWelcome");
            Game.Frames(1);
            Assert.False(pc.paused);
            Assert.Equal((1f, 1f), (Time.timeScale, pc.levelMusic.volume));
            shown = Game.Shown();
            Assert.DoesNotContain("WELCOME", shown);
            Assert.Contains("text Timer: VS", shown);
            Assert.Contains("text PromptMoveText: MOVE, JUMP AND SHOOT!", shown);
            // BrickBackground is missing here, unlike a normal stage.
            Assert.Null(GameObject.Find("BrickBackground"));

            // Level -99: the first goal ends the match, and no prompt stays on the end screen.
            gc.AddScore(1);
            // Two frames give the end screen time to replace the prompts.
            Game.Frames(2);
            Assert.True(gc.gameOver);
            shown = Game.Shown();
            Assert.Contains("VICTORY!", shown);
            Assert.DoesNotContain("Prompt", shown);
        }

        [Fact]
        public void TutorialQuitWaitsForItsSoundThenOpensTheMainMenu()
        {
            Load("Tutorial", 180);
            // Setting stageSelect first shows that the quit overwrites it with mainMenu.
            StaticVariables.menuState = "stageSelect";
            Game.Send("TutorialWelcome", "QuitToMenu");
            // START disappears at once, while the scene change waits for the sound.
            Assert.DoesNotContain("START", Game.Shown());
            // The scene is still Tutorial at 0.4 s and the start menu is up by 0.6 s, so the
            // change happens between the two.
            Game.Seconds(0.4f);
            Assert.Contains("scene: Tutorial", Game.Shown());
            Game.Seconds(0.2f);
            Assert.Contains("selected: PlayButton", Game.Shown());
            Assert.Equal("mainMenu", StaticVariables.menuState);
        }

        [Fact]
        public void PromptsFadeByZoneAndHeadAndFreezeWhilePaused()
        {
            Load("Tutorial", 180);
            Game.Send("TutorialWelcome", "HideTutorialWelcome");
            Player p = P1;
            // Both groups are fetched while active, since pausing later deactivates them.
            CanvasGroup move = Prompt("PromptMove"), head = Prompt("PromptHead");
            Game.Frames(60);
            // Player 1 starts inside the move box without the head, so only the move prompt shows.
            Assert.Equal((1f, 0f), (move.alpha, head.alpha));

            // Leaving the box fades the prompt out over 0.25 s; a pause freezes the fade and hides it.
            Arena.Put(p, 4, -7.4f);
            // Eight frames land part way through the 0.25 s fade, hence the loose range.
            Game.Frames(8);
            Assert.InRange(move.alpha, 0.3f, 0.8f);
            Game.Press("Pause");
            // The paused alpha must stay exactly the same across 30 frozen frames.
            float frozen = move.alpha;
            Game.Frames(30);
            Assert.Equal(frozen, move.alpha);
            Assert.False(move.gameObject.activeSelf);
            Game.Press("Pause");
            Assert.True(move.gameObject.activeSelf);
            // 0.3 s covers the rest of the 0.25 s fade, so the alpha ends at 0.
            Game.Seconds(0.3f);
            Assert.Equal(0f, move.alpha);

            // Shooting the dummy ends its prompt for good, with its player still in the box.
            Arena.Put(p, 6, -7.55f);
            Game.Seconds(0.5f);
            Assert.Contains("text PromptDummyText: SHOOT THE DUMMY!", Game.Shown());
            Game.Press("Fire1_P1");
            Game.Seconds(1);
            Assert.Null(GameObject.Find("Dummy"));
            Assert.DoesNotContain("PromptDummyText", Game.Shown());

            // The head prompt shows only while its player carries the head, the move prompt only while not.
            Arena.Put(p, 0.6f, -6.65f);
            Game.Seconds(0.5f);
            Assert.True(p.carryingHead);
            Assert.Equal(1f, head.alpha);
            // Firing while carrying gives up the head, so the head prompt fades.
            Game.Press("Fire1_P1");
            Game.Seconds(0.5f);
            Assert.False(p.carryingHead);
            Assert.Equal(0f, head.alpha);
            // Back in the move box without the head, the first state returns.
            Arena.Put(p, -10, -7.4f);
            Game.Seconds(0.5f);
            Assert.Equal((1f, 0f), (move.alpha, head.alpha));
        }

        [Fact]
        public void TutorialRespawnsAreInvincibleBluePlayersWithTheTutorialHead()
        {
            // Head 5 and colour 1 are chosen so the respawn's reset to head 0 and team 1 can be
            // seen.
            GameController gc = Load("Tutorial", 180, head: 5, colour: 1);
            Game.Send("TutorialWelcome", "HideTutorialWelcome");
            Player p = P1;
            // Colour 1 loads as playerTeam 2.
            Assert.Equal(("head5", 2), (p.transform.Find("PlayerHead").GetComponent<SpriteRenderer>().sprite.name, p.playerTeam));

            // A player who dies comes back invincible, blue, with the tutorial's head.
            p.transform.position = GameObject.Find("Spikes").transform.position;
            Game.Frames(2);
            Assert.False(p);
            // After 3.6 s the respawned player is looked up again.
            Game.Seconds(3.6f);
            p = P1;
            Assert.True(p.invincible);
            Assert.Equal(("head0", 1), (p.transform.Find("PlayerHead").GetComponent<SpriteRenderer>().sprite.name, p.playerTeam));
            // A death in the tutorial does not end the match.
            Assert.False(gc.gameOver);
        }
    }
}

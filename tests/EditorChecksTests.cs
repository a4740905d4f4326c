// Jobs 15-16: SceneLoader and the editor's checks (PlayerPrefsChecker, OverlapCircleTest,
// SteamAchievementTest) in the StartMenu scene.
using System;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The last three tests first load StartMenu through Game.Load, which leaves Host.isEditor
    /// false, to show that the check stays silent there. They then reload the scene in editor mode
    /// and drive the check with key presses.
    /// </summary>
    public class EditorChecksTests
    {
        /// <summary>What the frames after pressing the key print.</summary>
        static string Key(string key)
        {
            // The stub's Debug.Log writes to standard output, so the output is captured there; the
            // finally block restores the console even if the frame throws.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                Input.PressKey(key);
                // One frame is enough, because PressKey makes the key down for the next frame
                // only.
                Host.Frame();
            }
            finally { Console.SetOut(console); }
            return log.ToString();
        }

        /// <summary>StartMenu loaded again as the editor starts it, with its check objects.</summary>
        static void LoadInEditor()
        {
            // Set before the load so that the scene is built as in the editor, since Game.Load
            // left it false.
            Host.isEditor = true;
            Host.LoadScene("StartMenu");
            Host.Frame();
        }

        [Fact]
        public void SceneLoaderLoadsTheNamedSceneOnly()
        {
            Game.Load("StartMenu");
            // Game.Send runs one frame, and the requested load happens as that frame ends, so the
            // new scene is already active here.
            Game.Send("SceneLoader", "LoadNextScene", "Space_I");
            Assert.Equal("Space_I", Host.activeScene);
        }

        [Fact]
        public void PlayerPrefsCheckerDeletesOnTheThirdXInTheEditorOnly()
        {
            Game.Load("StartMenu");
            Assert.False(PlayerPrefs.HasKey("test_int"));
            LoadInEditor();
            // Editor mode is turned off after the load: the checker then ignores x and b, and
            // these three x presses do not count toward the deletion.
            Host.isEditor = false;
            for (int i = 0; i < 3; i++) Key("x");
            Assert.DoesNotContain("test_int", Key("b"));
            Assert.True(PlayerPrefs.HasKey("test_int"));

            Host.isEditor = true;
            // Only these two x presses count, and the b between them and the next x does not reset
            // the count, so that x is the third and deletes the key.
            Key("x");
            Key("x");
            Assert.Contains("PlayerPrefs test_int Exists\nPlayerPrefs test_int Is Greater Than 1", Key("b").Replace("\r", ""));
            Assert.Contains("Deleting PlayerPrefs test_int!", Key("x"));
            Assert.False(PlayerPrefs.HasKey("test_int"));
            Assert.Contains("Could Not Find PlayerPrefs test_int\nPlayerPrefs test_int Is Less Than 1", Key("b").Replace("\r", ""));
            Host.isEditor = false;
        }

        [Fact]
        public void OverlapCircleFindsAnObstacleWithinHalfAUnitOnItsMask()
        {
            Game.Load("StartMenu");
            Assert.DoesNotContain("overlapping", Key("space"));
            LoadInEditor();
            Assert.Contains("overlapping withObstacle (BoxCollider2D)", Key("space"));
            GameObject obstacle = GameObject.Find("Obstacle");
            obstacle.transform.localPosition = new Vector3(8.7f, -4, 0); // 0.6 away from its near side
            // At 0.6 units away, past the half-unit radius, the line still prints but with nothing
            // after "with".
            Assert.Contains("overlapping with" + Environment.NewLine, Key("space"));
        }

        [Fact]
        public void SteamAchievementTestUnlocksAchievement00WhileAchievementsAreOn()
        {
            Game.Load("StartMenu");
            Assert.DoesNotContain("Attempting", Key("b"));
            LoadInEditor();
            // Cleared first so that the false check below does not depend on what other tests
            // unlocked.
            SteamUserStats.ClearAchievement("achievement_00");
            DebugModeController.achievementsMode = "achievements_off";
            Assert.Contains("Attempting to unlock Achievement", Key("b"));
            SteamUserStats.GetAchievement("achievement_00", out bool achieved);
            Assert.False(achieved);

            DebugModeController.achievementsMode = "achievements_on";
            Assert.Contains("Steam: achievement unlocked: achievement_00", Key("b"));
            SteamUserStats.GetAchievement("achievement_00", out achieved);
            Assert.True(achieved);
            // A further b, with the achievement already set, prints no unlock line.
            Assert.DoesNotContain("unlocked", Key("b"));
        }
    }
}

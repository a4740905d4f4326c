// Jobs 9, 10 and 14: kills and respawns, the match's end, lifetime stats and unlocks.
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tests drive a match by placing players, heads and shots directly, and read the results
    /// back from PlayerPrefs stats, counts of clones in the scene and SteamUserStats.
    /// </summary>
    public class KillAndEndTests
    {
        /// <summary>
        /// A failed lookup counts as locked, the same as a lookup that returns false.
        /// </summary>
        static bool Unlocked(string id) => SteamUserStats.GetAchievement(id, out bool done) && done;

        static void ClearAchievements()
        {
            // The loop clears 17 ids, achievement_00 to achievement_16, because ToString("00")
            // pads each number, so 5 becomes "05".
            for (int i = 0; i <= 16; i++) SteamUserStats.ClearAchievement("achievement_" + i.ToString("00"));
        }

        /// <summary>
        /// The target stands 4 units to the shooter's right at the same height. Five frames let
        /// both settle, Game.Press takes two frames, and 15 more frames let the shot land before
        /// the caller checks.
        /// </summary>
        static void Shoot(Player shooter, Player target, float x)
        {
            Arena.Put(target, x + 4, -7.55f);
            Arena.Put(shooter, x, -7.55f);
            Game.Frames(5);
            Game.Press(shooter.fireButton);
            Game.Frames(15);
        }

        [Fact]
        public void ShotPlayerDiesAndRespawnsInvincibleUntilItFires()
        {
            Arena.Load();
            // 60 frames are one second at the stub's fixed 1/60 s frame.
            Game.Frames(60);
            Player blue = Arena.P(0), red = Arena.P(1);
            Shoot(blue, red, 2);
            Assert.Null(Arena.P(1));
            Assert.Equal(("1", 1), (Arena.Text("KillsP1"), PlayerPrefs.GetInt("stat_kills")));
            Assert.True(Arena.Count("BloodParticles(Clone)") == 1 && Arena.Count("Explosion(Clone)") == 1);
            int frames = 0;
            // The loop counts frames until player 2 exists again, capped at 240 (4 s); the window
            // of 140 to 212 frames is about 2.3 to 3.5 s.
            for (; Arena.P(1) == null && frames < 240; frames++) Game.Frames(1);
            Assert.InRange(frames, 140, 212);
            red = Arena.P(1);
            Assert.True(red.invincible);
            Assert.True(red.transform.position.x > 8);
            // The same shot at the respawned, still invincible player leaves it alive.
            Shoot(blue, red, 2);
            Assert.NotNull(Arena.P(1));
            // Firing ends the invincibility.
            Game.Press("Fire1_P2");
            Assert.False(red.invincible);
            // No frame of the whole run raised an exception that the host recorded.
            Assert.Equal(0, Host.exceptions);
        }

        [Fact]
        public void HeadshotsOwnShotsDeathZonesAndTheDroppedHead()
        {
            Arena.Load(goals: 9);
            Game.Frames(60);
            Player blue = Arena.P(0), red = Arena.P(1);

            // A downward shot at a grounded player is a headshot.
            Arena.Put(red, 3, -7.55f);
            // Blue starts 3.55 units straight above red, at the same x.
            Arena.Put(blue, 3, -4);
            Game.Frames(2);
            Game.Press("Jump_P1");
            Game.Frames(20);
            Assert.Null(Arena.P(1));
            Assert.Equal((1, 1), (PlayerPrefs.GetInt("stat_headshot"), Arena.Count("HeadShotDeathRed(Clone)")));
            // A headshot leaves no GunDetached clone.
            Assert.Equal(0, Arena.Count("GunDetached(Clone)"));

            // A shot with the player's own id passes; another player's kills.
            Game.Seconds(4);
            red = Arena.P(1);
            Game.Press("Fire1_P2");
            // Blue's own bullet prefab is placed on blue with its id unchanged, and blue survives
            // three frames of contact.
            Mover shot = Object.Instantiate(blue.bullet, blue.transform.position, Quaternion.identity).GetComponent<Mover>();
            Game.Frames(3);
            Assert.NotNull(Arena.P(0));
            // With player 2's id, the shot is moved one unit off blue and back onto it, so that it
            // touches blue again; the kill goes to player 2.
            shot.id = 1;
            Arena.Put(shot, blue.transform.position.x + 1, blue.transform.position.y);
            Game.Frames(2);
            Arena.Put(shot, blue.transform.position.x, blue.transform.position.y);
            Game.Frames(3);
            Assert.Null(Arena.P(0));
            Assert.Equal("1", Arena.Text("KillsP2"));

            // Death zones kill unless invincible; a dead carrier drops the head.
            Arena.Carry(red);
            red.invincible = true;
            // While invincible, red survives the zone at x -13.5, y -2.
            Arena.Put(red, -13.5f, -2);
            Game.Frames(3);
            Assert.NotNull(Arena.P(1));
            red.invincible = false;
            // Red is moved out of the zone and back in, so that it enters the zone again once it
            // is no longer invincible.
            Arena.Put(red, -13.5f, -7.5f);
            Game.Frames(3);
            Arena.Put(red, -13.5f, -2);
            Game.Frames(3);
            Assert.Null(Arena.P(1));
            HeadScript head = Arena.Head;
            Assert.True(head.transform.parent == null && !head.isAttached && head.GetComponent<Collider2D>().enabled);
            Assert.Equal(RigidbodyType2D.Dynamic, head.GetComponent<Rigidbody2D>().bodyType);
            // 3.6 s is 216 frames, just past the 212-frame upper bound of the respawn window.
            Game.Seconds(3.6f);
            Assert.NotNull(Arena.P(1));
        }

        [Fact]
        public void NoRespawnAfterTheMatchEndsAndTheDummyStaysDead()
        {
            GameController gc = Arena.Load(goals: 1);
            Game.Frames(60);
            Shoot(Arena.P(0), Arena.P(1), 2);
            // With a goal count of 1, a single goal by team 0 ends the match.
            Arena.Goal("Flame_Red").GoalWasScored(0);
            Assert.True(gc.gameOver);
            // Four seconds is longer than any respawn in the first test, yet the red player killed
            // before the goal stays gone.
            Game.Seconds(4);
            Assert.Null(Arena.P(1));

            Arena.Load("Tutorial", players: new[] { (1, 0, 0) });
            // The welcome is hidden before the shot.
            Game.Send("TutorialWelcome", "HideTutorialWelcome");
            Player dummy = GameObject.Find("Dummy").GetComponent<Player>();
            Shoot(Arena.P(0), dummy, 2);
            Game.Seconds(4);
            Assert.Null(GameObject.Find("Dummy"));
            // Only player 1 remains, and the dummy's prompt is marked disabled.
            Assert.Single(Object.FindObjectsOfType<Player>());
            Assert.True(GameObject.Find("PromptDummy").GetComponent<TutorialTextScript>().disabled);
        }

        [Fact]
        public void FirstToTheGoalCountWinsAndTheEndMenuStopsThePlayers()
        {
            GameController gc = Arena.Load(goals: 2);
            Game.Frames(60);
            for (int goal = 0; goal < 2; goal++)
            {
                HeadScript head = Arena.Head;
                // A head of team 1 at x 15 counts as a blue goal, which the blueVictory check
                // confirms. The 5 s wait follows only the first goal, before Arena.Head is read
                // again for the second.
                head.teamId = 1;
                Arena.Put(head, 15, -7);
                Game.Frames(2);
                if (goal == 0) Game.Seconds(5);
            }
            Assert.True(gc.gameOver && gc.blueVictory);
            // The win slows time to 0.4; Game.Seconds counts frames, so the 4 s below are unscaled
            // time.
            Assert.Equal(0.4f, Time.timeScale);
            Assert.False(gc.GetComponent<AudioSource>().isPlaying);
            Assert.Equal("end_game", Camera.main.GetComponent<PostProcessingBehaviour>().profile.name);
            string shown = Game.Shown();
            Assert.Contains("text WinningText: PILLAGED!", shown);
            Assert.DoesNotContain("ScoreBlue", shown);
            // Neither the score nor the end menu is shown while the win text plays.
            Assert.DoesNotContain("EndRestart", shown);
            Game.Seconds(4);
            Assert.Equal(1f, Time.timeScale);
            Game.Seconds(5);
            Assert.Null(Game.Find<HeadScript>());

            // The menu is opened directly by message; with it up, holding player 1's stick right
            // for 10 frames leaves blue where it stood.
            Game.Send("WinAnimation", "ShowEndGameMenu");
            shown = Game.Shown();
            Assert.Contains("selected: EndRestart", shown);
            Assert.Contains("text EndScoreBlue: 2", shown);
            Assert.Contains("text GoalsP1: 0", shown);
            Player blue = Arena.P(0);
            float x = blue.transform.position.x;
            Input.SetAxis("Horizontal_P1", 1);
            Game.Frames(10);
            Assert.Equal(x, blue.transform.position.x);
        }

        [Fact]
        public void TimeOutGoesToTheLeaderOrAGoldenHeadOvertime()
        {
            GameController gc = Arena.Load(time: 2);
            // Red scores once, so when the 2-second timer runs out red leads and wins, and
            // winningTeam 1 is red.
            Arena.Goal("Flame_Blue").GoalWasScored(1);
            Game.Seconds(2.1f);
            Assert.True(gc.gameOver && gc.winningTeam == 1 && gc.redVictory);
            Assert.Contains("text WinningText: VICTORY!", Game.Shown());

            gc = Arena.Load(time: 2, goals: 5);
            Player blue = Arena.P(0);
            // A tie at time-out, here 0 to 0 with blue carrying the head, leads to overtime rather
            // than an end. The carried head is removed with a blood burst, and the overtime stat
            // and head 1 are counted.
            Arena.Carry(blue);
            Game.Seconds(1.1f);
            Assert.False(gc.gameOver);
            Assert.Contains("text WinningText: GOLDEN HEAD!", Game.Shown());
            Assert.False(blue.carryingHead);
            Assert.Null(Game.Find<HeadScript>());
            Assert.Equal(1, Arena.Count("BloodParticles(Clone)"));
            Assert.Equal((1, 1, 1), (PlayerPrefs.GetInt("stat_overtime"), PlayerPrefs.GetInt("setting_head_01_unlocked"), PlayerPrefs.GetInt("setting_head_notification")));
            Game.Seconds(2.1f);
            // 2.1 s after the overtime starts, a golden head is in play and the timer reads OT.
            Assert.Equal(("GoldenHead(Clone)", "OT"), (Arena.Head.name, Arena.Text("Timer")));
            Assert.DoesNotContain("WinningText", Game.Shown());

            // The next goal wins, whatever the goal count.
            HeadScript golden = Arena.Head;
            // A head of team 2 at x -15 is a red goal, and it ends the match although the goal
            // count is 5.
            golden.teamId = 2;
            Arena.Put(golden, -15, -7);
            Game.Frames(2);
            Assert.True(gc.gameOver && gc.redVictory);
            Assert.Equal("1", Arena.Text("EndScoreRed"));
        }

        [Fact]
        public void MaxedStatsUnlockTheirAchievementsAndHeadsInAMatch()
        {
            ClearAchievements();
            DebugModeController.achievementsMode = "achievements_on";
            Arena.Load(goals: 1);
            foreach (string stat in new[] { "stat_red_wins", "stat_blue_wins", "stat_kills", "stat_head_kills", "stat_overtime", "stat_goals", "stat_headshot", "stat_immolations", "stat_kamikaze_goals", "stat_owngoals", "stat_frogstomps" })
                PlayerPrefs.SetInt(stat, 9999);
            // With every stat at 9999 and 22 stages played, one kill and one goal push the stats
            // past their thresholds.
            PlayerPrefs.SetInt("stat_stages_played", 22);
            Game.Frames(60);
            Shoot(Arena.P(0), Arena.P(1), 2);
            HeadScript head = Arena.Head;
            head.teamId = 1;
            Arena.Put(head, 15, -7);
            Game.Frames(2);
            foreach (string id in new[] { "00", "02", "04", "05", "06", "07" })
                Assert.True(Unlocked("achievement_" + id), id);
            // Head 1 stays locked because no overtime happens in this match, even though
            // stat_overtime is 9999.
            Assert.False(Unlocked("achievement_08") || Unlocked("achievement_01"));
            Assert.Equal((1, 1, 1, 0), (PlayerPrefs.GetInt("setting_head_02_unlocked"), PlayerPrefs.GetInt("setting_head_03_unlocked"),
                PlayerPrefs.GetInt("setting_head_04_unlocked"), PlayerPrefs.GetInt("setting_head_01_unlocked")));
            // This match adds one stage: 22 becomes 23.
            Assert.Equal((23, 1), (PlayerPrefs.GetInt("stat_stages_played"), PlayerPrefs.GetInt("setting_head_notification")));
        }

        [Fact]
        public void StagesCountOnceThresholdsUnlockOnceAndTheModeGatesWins()
        {
            ClearAchievements();
            GameController gc = Arena.Load(goals: 1);
            // A head already unlocked brings no new notification.
            PlayerPrefs.SetInt("stat_kills", 1999);
            PlayerPrefs.SetInt("setting_head_03_unlocked", 1);
            gc.AddKill(0, false);
            Assert.Equal(0, PlayerPrefs.GetInt("setting_head_notification"));

            // Wins unlock head 2 only in achievements mode; a stage counts once toward stages played.
            PlayerPrefs.SetInt("stat_blue_wins", 99);
            // The mode is static state, so the finally block restores it even if the assertion
            // fails.
            DebugModeController.achievementsMode = "achievements_off";
            try
            {
                gc.AddScore(0);
                // The win still counts (99 becomes 100), but head 2 and achievement_00 stay locked
                // with the mode off.
                Assert.Equal((100, 0, false), (PlayerPrefs.GetInt("stat_blue_wins"), PlayerPrefs.GetInt("setting_head_02_unlocked"), Unlocked("achievement_00")));
            }
            finally { DebugModeController.achievementsMode = "achievements_on"; }
            // Each stage sets its own counter and adds one to stat_stages_played: 1 after Temple_I
            // (stat_stage1), then 2 after Desert_I (stat_stage4).
            Host.LoadScene("Temple_I");
            Game.Frames(1);
            Game.Find<GameController>().AddScore(0);
            Assert.Equal((1, 1), (PlayerPrefs.GetInt("stat_stage1"), PlayerPrefs.GetInt("stat_stages_played")));
            Host.LoadScene("Desert_I");
            Game.Frames(1);
            Game.Find<GameController>().AddScore(1);
            Assert.Equal((1, 2), (PlayerPrefs.GetInt("stat_stage4"), PlayerPrefs.GetInt("stat_stages_played")));
        }

        [Fact]
        public void SteamTestLogsTheSteamName()
        {
            var output = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            // The console is captured only for the load, where the name is logged, and restored in
            // finally.
            System.Console.SetOut(output);
            try { Game.Load("StartMenu"); }
            finally { System.Console.SetOut(console); }
            Assert.Contains("steam name: " + System.Environment.UserName, output.ToString());
        }
    }
}

// Jobs 6-8: match start, the player, head play, in a stage built by the example's arena builder.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>A stage as the lobby and stage select leave it, and its objects.</summary>
    internal static class Arena
    {
        /// <summary>Players as (number, head, colour); by default blue player 1 (head 2) and red player 2 (head 5).</summary>
        public static GameController Load(string scene = "Temple_I", float? time = null, int goals = 0, params (int no, int head, int colour)[] players)
        {
            // The host is reset before any preference is written, so the stage loaded at the end
            // starts from the lobby choices written here rather than from those left by an earlier
            // test.
            Host.Reset();
            Host.isEditor = false;
            Example.Scenes.Register();
            // With no players passed, the match gets the two from the summary. Colour 0 gives team
            // 1 (blue) and colour 1 gives team 2 (red), which the tests check as playerTeam =
            // colour + 1.
            if (players.Length == 0) players = new[] { (1, 2, 0), (2, 5, 1) };
            // Every one of the four slots is first marked -1, so a slot keeps that mark unless the
            // loop below names it. Loading players 2 and 4 leaves slots 1 and 3 at -1, and their
            // score rows then stay disabled.
            for (int n = 1; n <= 4; n++) PlayerPrefs.SetInt("Player" + n, -1);
            foreach (var (no, head, colour) in players)
            {
                // The slot stores the zero-based index no - 1. Player 2 stores 1, and that index
                // is what P matches against playerId and what GetTeamPlayers returns.
                PlayerPrefs.SetInt("Player" + no, no - 1);
                PlayerPrefs.SetInt("Player" + no + "Exists", 1);
                // The head and colour keys begin with a lowercase "player", unlike the slot keys
                // above, and the spawn test reads the colour back under this same spelling.
                PlayerPrefs.SetInt("player" + no + "head", head);
                PlayerPrefs.SetInt("player" + no + "color", colour);
            }
            // Time is written only when it is given. Without it the timer shows 05:00, and a time
            // of 0 shows "VS" instead of a countdown.
            if (time != null) PlayerPrefs.SetFloat("setting_time", time.Value);
            // Goals are written only when positive, so the default of 0 leaves whatever first-to
            // value the stage uses when the setting is absent.
            if (goals > 0) PlayerPrefs.SetInt("setting_goals", goals);
            Host.LoadScene(scene);
            // One frame is stepped after the load before the controller is looked up.
            Host.Frame();
            return Game.Find<GameController>();
        }

        /// <summary>
        /// Takes a zero-based id, so P(0) is player 1, and skips dummy players. It returns null
        /// once that player has died, which the kill tests assert.
        /// </summary>
        public static Player P(int id) => Object.FindObjectsOfType<Player>().FirstOrDefault(p => p.playerId == id && !p.isDummy);
        public static HeadScript Head => Game.Find<HeadScript>();
        public static GoalScript Goal(string name) => GameObject.Find(name).GetComponent<GoalScript>();
        public static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
        /// <summary>
        /// Counts by exact name across all Transforms found, which is how the tests count spawned
        /// clones such as "MuzzleSmoke(Clone)".
        /// </summary>
        public static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

        public static T Put<T>(T c, float x, float y) where T : Component
        {
            // z is always set to 0. The component is returned so a call can place and keep it in
            // one expression.
            c.transform.position = new Vector3(x, y, 0);
            return c;
        }

        /// <summary>The player walks onto the head resting on the temple step and picks it up.</summary>
        public static void Carry(Player p)
        {
            // The wait of 60 frames comes before the move, and the player is then placed on the
            // temple step where the head rests. Two frames are enough for the pickup, so this
            // helper fits only stages with the head in that spot, such as the default Temple_I.
            Game.Frames(60);
            Put(p, 0.6f, -6.65f);
            Game.Frames(2);
            Assert.True(p.carryingHead);
        }
    }

    /// <summary>
    /// Each test loads a fresh stage through Arena.Load, drives it with frames, seconds and input,
    /// then checks objects, UI text and saved stats.
    /// </summary>
    public class MatchTests
    {
        [Fact]
        public void LobbyPlayersSpawnWithTheirHeadsTeamsControlsAndTimer()
        {
            // A time of 120 s must show as 02:00 before any frame has run, and goals 3 must become
            // the controller's firstTo.
            GameController gc = Arena.Load(time: 120, goals: 3);
            Assert.Contains("text Timer: 02:00", Game.Shown());
            Game.Frames(30);
            // Ids 0 and 1 are lobby players 1 and 2, and their axis names end in _P1 and _P2.
            Player blue = Arena.P(0), red = Arena.P(1);
            Assert.Equal(2, Object.FindObjectsOfType<Player>().Length);
            Assert.Equal((1, "Horizontal_P1", "Vertical_P1", "Jump_P1", "Fire1_P1"), (blue.playerTeam, blue.horizontalAxis, blue.verticalAxis, blue.jumpButton, blue.fireButton));
            Assert.Equal((2, "Horizontal_P2", "Fire1_P2"), (red.playerTeam, red.horizontalAxis, red.fireButton));
            Assert.Equal("head2", blue.transform.Find("PlayerHead").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("head5", red.transform.Find("PlayerHead").GetComponent<SpriteRenderer>().sprite.name);
            // The red colour picks the red animator controller and both red death effects.
            Assert.Equal(("player_red", "HeadShotDeathRed", "GroundDeathRed"), (red.GetComponent<Animator>().runtimeAnimatorController.name, red.headShotDeath.name, red.groundDeath.name));
            // Blue spawns on the left facing right (positive x scale), while red spawns on the
            // right mirrored to face left.
            Assert.True(blue.transform.position.x < -8 && red.transform.position.x > 8);
            Assert.True(blue.transform.localScale.x > 0 && red.transform.localScale.x < 0);
            Assert.Equal(3, gc.firstTo);
            Assert.Equal(new Vector2(-75, 0), gc.killCountTexts[0].GetComponent<RectTransform>().anchoredPosition);
            Assert.Equal(new Vector2(375, -75), gc.playerOwnGoalTexts[1].GetComponent<RectTransform>().anchoredPosition);
            // With two players only, icons and texts past index 1 stay disabled. Player 2's icon
            // shows its chosen head, head5.
            Assert.True(gc.playerIcons[1].enabled && !gc.playerIcons[2].enabled && !gc.killCountTexts[3].enabled);
            Assert.Equal("head5", gc.playerIcons[1].sprite.name);
            // No exception may have been counted during the whole run.
            Assert.Equal(0, Host.exceptions);
        }

        [Fact]
        public void SpawnPointsTeamsRowsAndTimerFollowTheSettings()
        {
            // Only slots 2 and 4 exist here, blue with head 1 and red with head 6.
            Arena.Load(players: new[] { (2, 1, 0), (4, 6, 1) });
            var assigner = Game.Find<PlayerAssigner>();
            // Teams list zero-based indices, so player 2 is 1 and player 4 is 3.
            Assert.Equal((1, 3), (assigner.GetTeamPlayers("blue")[0], assigner.GetTeamPlayers("red")[0]));
            foreach (int i in new[] { 1, 3 }) // player 2 blue, player 4 red
            {
                // Each player is spawned by index with both flags false, and the newest player is
                // taken as the last one found.
                assigner.Spawn(i, false, false);
                Player p = Object.FindObjectsOfType<Player>().Last();
                // The index is turned back into a slot number for the colour key: index 3 reads
                // "player4color", which is 1 (red).
                int colour = PlayerPrefs.GetInt("player" + (i + 1) + "color");
                float x = p.transform.position.x;
                Assert.Equal(colour + 1, p.playerTeam);
                // Spawn x is checked within a band, -11.8 to -8.2 for blue and the mirror 8.2 to
                // 11.8 for red.
                Assert.True(colour == 0 ? x >= -11.8f && x <= -8.2f : x >= 8.2f && x <= 11.8f, "spawn x " + x);
                Assert.Equal(colour == 1, p.startFlipped);
            }

            // Only players 2 and 4 have rows, without a gap; no saved time runs 300 s.
            GameController gc = Game.Find<GameController>();
            // Player 2 takes the first row spot, the same one player 1 had in the first test,
            // because rows close up over absent slots.
            Assert.Equal(new Vector2(-75, 0), gc.killCountTexts[1].GetComponent<RectTransform>().anchoredPosition);
            Assert.Equal(new Vector2(-225, -75), gc.playerIcons[3].GetComponent<RectTransform>().anchoredPosition);
            Assert.False(gc.killCountTexts[0].enabled);
            Assert.Equal("05:00", Arena.Text("Timer"));

            // A saved time of 0 makes the timer read "VS" after two seconds.
            Arena.Load(time: 0);
            Game.Seconds(2);
            Assert.Equal("VS", Arena.Text("Timer"));
        }

        [Fact]
        public void PlayerRunsJumpsShootsDownDoubleJumpsAndFires()
        {
            // A single blue player with head 0 is enough for the movement tests.
            Arena.Load(players: new[] { (1, 0, 0) });
            Player p = Arena.P(0);
            Game.Frames(60);
            // By frame 60 exactly one SmokePuff2 clone exists.
            Assert.Equal(1, Arena.Count("SmokePuff2(Clone)"));
            // Placed on the right ground at x 9, ten frames of full right input must carry the
            // player past x 9.5.
            Arena.Put(p, 9, -7.55f);
            Input.SetAxis("Horizontal_P1", 1);
            Game.Frames(10);
            Input.SetAxis("Horizontal_P1", 0);
            Assert.True(p.transform.position.x > 9.5f);

            // Firing on the ground shoots ahead, no faster than the fire rate.
            Game.Frames(20);
            // The second press comes before the fire delay ends, so only one muzzle smoke appears.
            // The shot flies at x +1 because the player faces right after running, and its id is
            // the player's index 0.
            Game.Press("Fire1_P1");
            Game.Press("Fire1_P1");
            Mover shot = Game.Find<Mover>();
            Assert.Equal((1, 1f, 0), (Arena.Count("MuzzleSmoke(Clone)"), shot.direction.x, shot.id));
            // After 0.3 s the fire delay has passed and a second shot goes off.
            Game.Seconds(0.3f);
            Game.Press("Fire1_P1");
            Assert.Equal(2, Arena.Count("MuzzleSmoke(Clone)"));

            // A ground jump shoots down and uses one energy; releasing early cuts it.
            Input.SetButton("Jump_P1", true);
            // One frame after a ground jump, vertical speed floors to 19 and doubleJump is 1, with
            // only the first energy indicator still lit.
            Game.Frames(1);
            Assert.Equal((19f, 1), ((float)System.Math.Floor(p.velocity.y), p.doubleJump));
            Assert.True(p.energyIndicators[0].activeSelf && !p.energyIndicators[1].activeSelf);
            Game.Frames(6);
            // Within six more frames a shot moving straight down exists.
            Assert.Contains(Object.FindObjectsOfType<Mover>(), m => m.direction.y == -1);
            Input.SetButton("Jump_P1", false);
            // Letting go of jump early caps upward speed at 10 or less.
            Game.Frames(1);
            Assert.True(p.velocity.y <= 10);

            // The double jump uses the rest; a midair shot then fires nothing.
            Game.Press("Jump_P1");
            // The second jump raises doubleJump to 2 and turns off both indicators, so the midair
            // fire after it adds no muzzle smoke.
            Assert.Equal(2, p.doubleJump);
            Assert.True(!p.energyIndicators[0].activeSelf && !p.energyIndicators[1].activeSelf);
            Game.Press("Fire1_P1");
            Assert.Equal(2, Arena.Count("MuzzleSmoke(Clone)"));
            // After 1.5 s the player has landed, doubleJump is back to 0 and both indicators are
            // lit again.
            Game.Seconds(1.5f);
            Assert.Equal(0, p.doubleJump);
            Assert.True(p.energyIndicators[0].activeSelf && p.energyIndicators[1].activeSelf);

            // A midair shot uses one energy.
            Game.Press("Jump_P1");
            // The jump uses one energy and the midair shot the other, so doubleJump ends at 2.
            Game.Seconds(0.3f);
            Game.Press("Fire1_P1");
            Assert.Equal(2, p.doubleJump);

            // The flash's animation event puts out smoke turned as the flash is.
            GameObject.Find("Muzzleflash(Clone)").transform.localRotation = Quaternion.Euler(0, 0, 120);
            // The flash is turned to 120 degrees before its SpawnSmoke event fires. The newest
            // smoke must carry the same z rotation, compared to one decimal place.
            Game.Send("Muzzleflash(Clone)", "SpawnSmoke");
            Transform smoke = Object.FindObjectsOfType<Transform>().Last(t => t.name == "MuzzleSmoke(Clone)");
            Assert.Equal(120, smoke.localRotation.eulerAngles.z, 1);
            Assert.Equal(0, Host.exceptions);
        }

        [Fact]
        public void GravityAndWindZonesFlipAndFloatThePlayer()
        {
            Arena.Load(players: new[] { (1, 0, 0) });
            Player p = Arena.P(0);
            Game.Frames(30);
            // The spot (-1.5, 3) lies in the gravity zone. Within a second the player is upside
            // down (negative y scale) and pressed against the ceiling above y 8.4.
            Arena.Put(p, -1.5f, 3);
            Game.Seconds(1);
            Assert.True(p.transform.localScale.y < 0);
            Assert.True(p.transform.position.y > 8.4f && p.GetComponent<Controller2D>().collisions.above);
            Input.SetAxis("Horizontal_P1", 1);
            Game.Seconds(0.5f);
            Input.SetAxis("Horizontal_P1", 0);
            // Running right for half a second leaves the zone, and the sprite turns back upright.
            Assert.True(p.transform.localScale.y > 0);
            Game.Seconds(1.5f);
            // Once out of the zone normal gravity returns, and the player falls below y -7 within
            // 1.5 s.
            Assert.True(p.transform.position.y < -7);

            // The wind holds the player up near its hover point instead of letting it fall.
            Arena.Put(p, 6, -5);
            // Over two seconds in the wind the player must stay between y -4.5 and 0.5 instead of
            // falling to the floor.
            Game.Seconds(2);
            Assert.InRange(p.transform.position.y, -4.5f, 0.5f);
        }

        [Fact]
        public void JumpPadBouncesAndPortalsMoveAndBoostThePlayer()
        {
            Arena.Load(players: new[] { (1, 0, 0) });
            Player p = Arena.P(0);
            Game.Frames(30);
            Arena.Put(p, -6, -4.3f);
            // Dropping onto the frog at (-6, -4.3) must give an upward speed of at least 30 within
            // two frames, add one frog stomp stat and play the frog's stomped state.
            Game.Frames(2);
            Assert.True(p.velocity.y >= 30);
            Assert.Equal(1, PlayerPrefs.GetInt("stat_frogstomps"));
            Assert.Equal("frog_stomped", GameObject.Find("Frog").GetComponent<Animator>().state);

            // The booster clamps the boost between its minimum 15 and maximum 20.
            Arena.Put(p, -6, 4);
            // Entering the portal at (-6, 4) moves the player to x 11. Falling at 5 the boost is
            // raised to the minimum 15; the range allows for the frames of gravity since.
            p.velocity = new Vector3(0, -5, 0);
            Game.Frames(2);
            Assert.Equal(11f, p.transform.position.x, 1);
            Assert.InRange(p.velocity.y, 13, 15);
            Game.Frames(2);
            Arena.Put(p, -6, 4);
            // Falling at 40 the boost is cut to the maximum 20, read again a little lower after
            // the frames that follow.
            p.velocity = new Vector3(0, -40, 0);
            Game.Frames(2);
            Assert.InRange(p.velocity.y, 18, 20);

            Arena.Put(p, 12.5f, -1);
            Game.Frames(2);
            // The spot (12.5, -1) sends the player to x -3.5 and lights the sparks on both
            // portals. The teleport stat is 3: two trips through the first portal and this one.
            Assert.Equal(-3.5f, p.transform.position.x, 1);
            Assert.True(GameObject.Find("PortalA").GetComponent<PortalController>().sparks.isPlaying
                && GameObject.Find("PortalB").GetComponent<PortalController>().sparks.isPlaying);
            Assert.Equal(3, PlayerPrefs.GetInt("stat_playersteleported"));
        }

        [Fact]
        public void FirstHeadIsCarriedLaunchedAndScoredThenANewOneSpawns()
        {
            GameController gc = Arena.Load();
            Game.Frames(60);
            Assert.Contains("text PlayBallText: PLAY BALL!", Game.Shown());
            // The head must sit on layer 11 before anyone picks it up.
            Assert.Equal(11, Arena.Head.gameObject.layer);
            Player blue = Arena.P(0);
            Arena.Carry(blue);
            HeadScript head = Arena.Head;
            // A carried head takes its carrier's team 1 and player id 0.
            Assert.True(head.isAttached && head.teamId == 1 && head.playerId == 0);
            // Carrying the head turns off all of the carrier's energy indicators.
            Assert.True(blue.energyIndicators.All(e => !e.activeSelf));
            // The red flame, the goal blue attacks, is marked as holding a head while blue carries
            // it.
            Assert.True(Arena.Goal("Flame_Red").headInPossession);

            // Blue waits next to the red flame and fires, which launches the head and frees the
            // hands at once.
            Arena.Put(blue, 12, -7.5f);
            Game.Frames(20);
            Game.Press("Fire1_P1");
            Assert.False(blue.carryingHead);
            Game.Frames(10);
            // Ten frames later the head has scored, giving blue 1, red 0 and one goal for player
            // 1.
            Assert.Equal(("1", "0", "1"), (Arena.Text("ScoreBlue"), Arena.Text("ScoreRed"), Arena.Text("GoalsP1")));
            Assert.Equal(1, PlayerPrefs.GetInt("stat_goals"));
            // The scored head is destroyed, and the flame's possession flag is cleared.
            Assert.Null(Game.Find<HeadScript>());
            Assert.False(Arena.Goal("Flame_Red").headInPossession);
            // The flame collider is on right after the goal and off again within half a second.
            Assert.True(Arena.Goal("Flame_Red").flameCollider.enabled);
            Game.Seconds(0.5f);
            Assert.False(Arena.Goal("Flame_Red").flameCollider.enabled);
            Game.Seconds(1.8f);
            // There is still no head 2.3 s after the goal, but one exists by 4.4 s, so the respawn
            // delay falls between those times.
            Assert.Null(Game.Find<HeadScript>());
            Game.Seconds(2.1f);
            Assert.Equal("Head(Clone)", Arena.Head.name);
            Assert.False(gc.gameOver);
        }

        [Fact]
        public void OwnGoalsKamikazeGoalsNeutralHeadsAndHeadKills()
        {
            // Nine goals keep the match running through every score below.
            GameController gc = Arena.Load(goals: 9);
            Player blue = Arena.P(0), red = Arena.P(1);
            Game.Frames(60);

            // A blue head in the blue flame is an own goal: red scores.
            HeadScript head = Arena.Head;
            // A head set to blue's team and player 1 is put straight into the blue flame at x -15.
            head.teamId = 1;
            head.playerId = 0;
            Arena.Put(head, -15, -7);
            Game.Frames(2);
            // Red scores, and player 1 gets an own goal but no goal. The saved stats likewise
            // count an own goal but no goal.
            Assert.Equal(("0", "1", "1", "0"), (Arena.Text("ScoreBlue"), Arena.Text("ScoreRed"), Arena.Text("OwnGoalsP1"), Arena.Text("GoalsP1")));
            Assert.Equal((0, 1), (PlayerPrefs.GetInt("stat_goals"), PlayerPrefs.GetInt("stat_owngoals")));

            // A slow red head turns neutral, remembers red, and in the red flame is red's own goal.
            Game.Seconds(6);
            // After 6 s a new head exists. Set to red, one frame later it shows team 0 and
            // remembers 2 in lastTeamId.
            head = Arena.Head;
            head.teamId = 2;
            head.playerId = 1;
            Game.Frames(1);
            Assert.Equal((0, 2), (head.teamId, head.lastTeamId));
            // That neutral head in the red flame at x 15 still counts as red's own goal, so blue
            // scores and player 2 gets the own goal.
            Arena.Put(head, 15, -7);
            Game.Frames(2);
            Assert.Equal(("1", "1"), (Arena.Text("ScoreBlue"), Arena.Text("OwnGoalsP2")));

            // Red carries the next head into the blue flame: a kamikaze goal, and red dies.
            Game.Seconds(5);
            // Red carries the head into the blue flame at x -14. Red scores, player 2 gets a goal,
            // red is gone, and both the kamikaze and immolation stats reach 1.
            Arena.Carry(red);
            Arena.Put(red, -14, -7.4f);
            Game.Frames(2);
            Assert.Equal(("2", "1"), (Arena.Text("ScoreRed"), Arena.Text("GoalsP2")));
            Assert.Null(Arena.P(1));
            Assert.Equal((1, 1), (PlayerPrefs.GetInt("stat_kamikaze_goals"), PlayerPrefs.GetInt("stat_immolations")));

            // Red, respawned, throws the next head at blue: a head kill for red.
            Game.Seconds(5);
            // After five seconds red has respawned and is looked up again. It then carries the
            // head to x 9, with blue placed at x 6.
            red = Arena.P(1);
            Arena.Carry(red);
            Arena.Put(red, 9, -7.5f);
            Arena.Put(blue, 6, -7.5f);
            Game.Frames(10);
            Game.Press("Fire1_P2");
            Game.Frames(10);
            // The thrown head kills blue. It counts as a head kill for player 2 and leaves plain
            // kills at 0.
            Assert.Null(Arena.P(0));
            Assert.Equal(("1", "0"), (Arena.Text("HeadKillsP2"), Arena.Text("KillsP2")));
            Assert.Equal(1, PlayerPrefs.GetInt("stat_head_kills"));
            // At 2 to 1 the nine-goal limit is far off, so the match goes on.
            Assert.False(gc.gameOver);
            Assert.Equal(0, Host.exceptions);
        }
    }
}

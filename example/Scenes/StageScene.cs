// The arena builder: the eleven stages (levelID 1..11) and the tutorial (levelID -99).
// Objects a player can `send` to, and what they hold:
//   GameController   GameController (tag GameController; the match music is its AudioSource)
//   PauseController  PauseController (PauseGame, ResumeGame, ShowControls, RestartLevel,
//                    ReturnToStageSelect, QuitToMenu: what the pause and end-menu buttons call)
//   PauseMenu        the pause menu (PauseMenuControllerRefocus), inactive until paused
//   EndGameMenu      EndGameController (ShowButtons) on the end-of-match menu group
//   WinAnimation     WinAnimationScript (Execute, ShowEndGameMenu: the win animation's events)
//   PlayerAssigner   PlayerAssigner; spawned players are "Player(Clone)", their head sprite
//                    named head0..head7 (0-3 blue, 4-7 red)
//   Head             the match's first head, above the temple step; new ones are "Head(Clone)"
//   Flame_Red, Flame_Blue   GoalScript (goalId 0 and 1), each with a "Flames" hazard
//   Floor, Ceiling, WallLeft, WallRight (WallCollisionController), Platform (Through),
//   TempleStep (TempleStepController), Spikes (OtherDeath), Frog (JumpPadScript),
//   PortalA, PortalB (PortalController; B is a booster), WindZone (WindAdjuster, child Hover),
//   GravityZone (GravityParticleAdjuster), Clouds (ScrollingObject), Torch (TorchController),
//   Banner (RandomAnimationFrame), Crowd (PitchShifter), Brazier (ParticleActivator),
//   SoloGun (SoloGunScript, also on the detached-gun prefab), ScoreFade (UIFadeScript),
//   Main Camera (CameraController), EventSystem, SteamAchievements, SceneLoader.
// Tutorial only: TutorialWelcome (TutorialWelcomeController: HideTutorialWelcome, QuitToMenu),
//   PromptMove, PromptHead (requiresHead), PromptDummy (ObjectExistsCheck watching Dummy),
//   Dummy (a Player with isDummy).
// The arena (x, y): floor top at y -8, walls at x +-16, ceiling at 9. Flame_Blue at -15, Spikes
// at -14.25..-12.75 (y -2), blue spawns -11 and -9, Platform -8..-4 (top -4.85) with the Frog on
// it at -6 and PortalB (booster) above at -6 (y 3..5), GravityZone -4..0 (y 1..9), TempleStep
// -1.5..1.5 (top -7.5), WindZone 4..8 (y -6..0), red spawns 9 and 11, PortalA at 12.5 (y -2..0),
// Flame_Red at 15. PortalA leads to -3.5, 4 (in the gravity zone), PortalB to 11, -1.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The project's user layers (heads use 11 and 12, as HeadScript sets them).</summary>
    public static class Layers
    {
        /// <summary>
        /// These numbers serve both as layer indices and as bit positions in masks. For example, 1
        /// &lt;&lt; Player is 256, and 1 &lt;&lt; Obstacle | 1 &lt;&lt; Through is 1536.
        /// </summary>
        public const int Player = 8, Obstacle = 9, Through = 10, Head = 11, NewHead = 12, Bullet = 13, Debris = 14;
    }

    public static class StageScene
    {
        /// <summary>
        /// These static materials are replaced on every Build. The helpers Sprite, Goal and
        /// PlayerPrefab read them, so Build sets them before calling any helper.
        /// </summary>
        static Material white, plain;

        /// <summary>
        /// Build makes the objects in an order where each is wired only after what it references
        /// exists. The fields of GameController, PlayerAssigner, PauseController and the rest are
        /// set directly, and any object field left empty on gc and the player prefab is filled by
        /// Kit.Fill.
        /// </summary>
        public static void Build(int levelId)
        {
            bool tutorial = levelId == -99;
            white = Kit.Asset<Material>("white");
            plain = Kit.Asset<Material>("sprite_default");
            // This one profile object is shared by the camera, the game controller and the pause
            // controller.
            var defaultProfile = Kit.Asset<PostProcessingProfile>("default");

            // Camera, event system, Steam and the scene loader.
            GameObject cam = Kit.Obj("Main Camera", null, typeof(Camera), typeof(CameraController), typeof(PostProcessingBehaviour));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            cam.GetComponent<PostProcessingBehaviour>().profile = defaultProfile;
            Kit.Add<EventSystem>("EventSystem");
            Kit.Add<SteamAchievements>("SteamAchievements");
            SceneLoader loader = Kit.Add<SceneLoader>("SceneLoader");

            // Prefabs: kept out of the scene under one root.
            Transform prefabs = Host.MakePrefab(Kit.Obj("Prefabs")).transform;
            // The two head prefabs differ only in name and sprite.
            GameObject head = HeadPrefab("Head", "head", prefabs);
            GameObject goldenHead = HeadPrefab("GoldenHead", "golden_head", prefabs);
            GameObject blood = Kit.Obj("BloodParticles", prefabs, typeof(ParticleSystem));
            // In both death arrays, index 0 is blue and index 1 is red. The tutorial dummy takes
            // index 1.
            GameObject[] headShotDeaths = { Kit.Obj("HeadShotDeathBlue", prefabs, typeof(Animator)), Kit.Obj("HeadShotDeathRed", prefabs, typeof(Animator)) };
            GameObject[] groundDeaths = { Kit.Obj("GroundDeathBlue", prefabs, typeof(Animator)), Kit.Obj("GroundDeathRed", prefabs, typeof(Animator)) };
            // The player prefab's own death prefabs default to the blue ones. The assigner is
            // given both arrays below.
            Player player = PlayerPrefab(prefabs, blood, headShotDeaths[0], groundDeaths[0]);

            // The arena.
            Solid("Floor", 0, -8.5f, 34, 1, "Obstacle", Layers.Obstacle);
            // The ceiling's underside is at y 9.
            Solid("Ceiling", 0, 9.5f, 34, 1, "Obstacle", Layers.Obstacle);
            // The splat prefab is made first so both walls point at the same one.
            GameObject splat = Sprite(Kit.Obj("BloodSplat", prefabs, typeof(SpriteRenderer)), "blood_splat");
            foreach (float side in new[] { -1f, 1f })
                Solid(side < 0 ? "WallLeft" : "WallRight", side * 16.5f, 0, 1, 20, "Obstacle", Layers.Obstacle, typeof(WallCollisionController))
                    .GetComponent<WallCollisionController>().bloodSprayPrefab = splat;
            // A centre of (-6, -5) and a size of 4 x 0.3 gives x -8 to -4, with its top at -4.85.
            // It is on the Through layer, which the player prefab's collision mask includes.
            Solid("Platform", -6, -5, 4, 0.3f, "Through", Layers.Through);
            // A centre of -13.5 with width 1.5 gives x -14.25 to -12.75. It stays a trigger,
            // tagged OtherDeath.
            Trigger("Spikes", -13.5f, -2, 1.5f, 0.5f, "OtherDeath");

            // Canvas: score panel, big score, winning text, pause menu, end-of-match menu.
            Transform canvas = Kit.Obj("Canvas", null, typeof(RectTransform)).transform;
            GameObject scorePanel = Kit.Obj("ScorePanel", canvas, typeof(CanvasGroup));
            // In every two-entry array here, index 0 is blue and index 1 is red.
            GameObject[] scoreTabs = { Kit.Obj("ScoreTabBlue", scorePanel.transform, typeof(RectTransform)), Kit.Obj("ScoreTabRed", scorePanel.transform, typeof(RectTransform)) };
            Text[] scoreTexts = { Kit.Label("ScoreBlue", scoreTabs[0].transform, "0"), Kit.Label("ScoreRed", scoreTabs[1].transform, "0") };
            Text timer = Kit.Label("Timer", scorePanel.transform, "00:00");
            GameObject bigScore = Kit.Obj("BigScore", canvas, typeof(RectTransform));
            Text[] bigScores = { Kit.Label("BigScoreBlue", bigScore.transform, "0"), Kit.Label("BigScoreRed", bigScore.transform, "0") };
            // The big score and the winning text start inactive, so Show does not list them.
            bigScore.SetActive(false);
            Text winningText = Kit.Label("WinningText", canvas, "VICTORY!");
            winningText.gameObject.SetActive(false);
            GameObject fadeIn = Kit.Obj("FadeIn", canvas, typeof(Image), typeof(Animator));

            // The pause menu.
            GameObject pauseMenu = Kit.Obj("PauseMenu", canvas, typeof(CanvasGroup), typeof(PauseMenuControllerRefocus));
            Kit.Label("PauseTitle", pauseMenu.transform, "PAUSED");
            Text pauseBlue = Kit.Label("PauseScoreBlue", pauseMenu.transform, "0"), pauseRed = Kit.Label("PauseScoreRed", pauseMenu.transform, "0");
            CanvasGroup pauseButtons = Kit.Obj("PauseButtons", pauseMenu.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            // At alpha 0, Kit.Visible treats every button under this group as hidden until the
            // alpha is raised.
            pauseButtons.alpha = 0;
            Button resume = MenuButton("Resume", pauseButtons.transform, "RESUME");
            MenuButton("Controls", pauseButtons.transform, "CONTROLS");
            Button restart = MenuButton("Restart", pauseButtons.transform, "RESTART");
            MenuButton("StageSelect", pauseButtons.transform, "STAGE SELECT");
            Button quit = MenuButton("Quit", pauseButtons.transform, "QUIT TO MENU");
            GameObject controlLayout = Kit.Obj("ControlLayout", pauseMenu.transform, typeof(RectTransform));
            Kit.Label("ControlsText", controlLayout.transform, "MOVE: LEFT STICK / JUMP: A / FIRE: X / PAUSE: START");
            controlLayout.SetActive(false);
            // The first button is set before the menu is switched off. An inactive menu cannot be
            // found by name.
            pauseMenu.GetComponent<PauseMenuControllerRefocus>().initialPauseMenuButton = resume.gameObject;
            // While inactive, the pause menu cannot be reached with "send", because
            // GameObject.Find returns only active objects.
            pauseMenu.SetActive(false);

            // The end-of-match menu: final scores, a row a player, and the three buttons.
            GameObject endMenu = Kit.Obj("EndGameMenu", canvas, typeof(CanvasGroup), typeof(EndGameController));
            Text[] endScores = { Kit.Label("EndScoreBlue", endMenu.transform, "0"), Kit.Label("EndScoreRed", endMenu.transform, "0") };
            Kit.Label("EndHeaders", endMenu.transform, "KILLS   HEAD KILLS   GOALS   OWN GOALS");
            // Each stat row holds four disabled texts, one per player.
            Text[] kills = Row("KillsP", endMenu), headKills = Row("HeadKillsP", endMenu), goals = Row("GoalsP", endMenu), ownGoals = Row("OwnGoalsP", endMenu);
            var icons = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                icons[i] = Kit.Add<Image>("IconP" + (i + 1), endMenu.transform);
                icons[i].enabled = false;
            }
            // Only the restart button is kept, as the end menu's first selection. The other two
            // are reached by name.
            Button endRestart = MenuButton("EndRestart", endMenu.transform, "RESTART");
            MenuButton("EndStageSelect", endMenu.transform, "STAGE SELECT");
            MenuButton("EndQuit", endMenu.transform, "QUIT");

            // Controllers.
            GameController gc = Kit.Add<GameController>("GameController");
            gc.tag = "GameController";
            // The music is an AudioSource on the GameController object itself. It loops and starts
            // playing as the scene is built.
            AudioSource music = gc.gameObject.AddComponent<AudioSource>();
            music.clip = Clip("music", 120);
            music.loop = true;
            music.Play();
            PauseController pc = Kit.Obj("PauseController", null, typeof(PauseController), typeof(AudioSource)).GetComponent<PauseController>();
            pc.GetComponent<AudioSource>().clip = Clip("click", 0.2f);
            EndGameController egc = endMenu.GetComponent<EndGameController>();
            egc.gameController = gc;
            egc.endGameMenuGroup = endMenu.GetComponent<CanvasGroup>();
            egc.firstButton = endRestart;
            WinAnimationScript win = Kit.Obj("WinAnimation", null, typeof(WinAnimationScript), typeof(Animator), typeof(AudioSource)).GetComponent<WinAnimationScript>();
            win.executionName = "win_execution";
            win.endGameController = egc;
            win.GetComponent<AudioSource>().clip = Clip("win", 1);

            // Players: the assigner, its prefab, and the four spawn points (blue 0 and 2, red 1 and 3).
            PlayerAssigner assigner = Kit.Add<PlayerAssigner>("PlayerAssigner");
            assigner.player = player;
            // This writes into the assigner's existing heads array, so that array must already
            // hold at least eight entries.
            for (int i = 0; i < 8; i++) assigner.heads[i] = Kit.Asset<Sprite>("head" + i);
            assigner.headShotDeath = headShotDeaths;
            assigner.groundDeath = groundDeaths;
            // Index 0 is the blue animator and index 1 the red one, matching the team order of the
            // death arrays.
            assigner.characterAnimatorController = new[] { Kit.Asset<RuntimeAnimatorController>("player_blue"), Kit.Asset<RuntimeAnimatorController>("player_red") };
            assigner.spawnPoints = new Transform[4];
            // The order is blue, red, blue, red, so spawn points 0 and 2 are blue (x -11, -9) and
            // 1 and 3 are red (x 11, 9). A y of -7.4 sits just above the floor top at -8.
            float[] spawnX = { -11, 11, -9, 9 };
            for (int i = 0; i < 4; i++)
            {
                assigner.spawnPoints[i] = Kit.Obj("SpawnPoint" + i).transform;
                assigner.spawnPoints[i].position = new Vector3(spawnX[i], -7.4f, 0);
            }

            // The head spawn point, and the match's first head dropping onto the temple step.
            Transform headSpawn = Kit.Obj("HeadSpawnPoint").transform;
            // The spawn point is at the origin, so the first head falls straight down onto the
            // temple step at x -1.5 to 1.5.
            headSpawn.position = new Vector3(0, 0, 0);
            GameObject firstHead = UnityEngine.Object.Instantiate(head, headSpawn.position, Quaternion.identity);
            // The rename drops the "(Clone)" suffix so the head answers to "Head" for "send".
            // Later heads keep "Head(Clone)".
            firstHead.name = "Head";

            // Goals.
            Goal("Flame_Red", 0, 15, "flame_red_burst");
            Goal("Flame_Blue", 1, -15, "flame_blue_burst");

            // The game controller's inspector values.
            gc.head = head;
            gc.goldenHead = goldenHead;
            gc.bloodParticles = blood;
            gc.headSpawnPoint = headSpawn;
            gc.scoreTexts = scoreTexts;
            gc.bigScoreDisplay = bigScores;
            gc.endScoreDisplay = endScores;
            gc.winningText = winningText;
            gc.killCountTexts = kills;
            gc.headKillCountTexts = headKills;
            gc.playerGoalTexts = goals;
            gc.playerOwnGoalTexts = ownGoals;
            gc.bigScore = bigScore;
            gc.playerIcons = icons;
            gc.scoreTabs = scoreTabs;
            gc.fadeIn = fadeIn;
            gc.pauseController = pc;
            gc.mainCamera = cam.GetComponent<CameraController>();
            gc.screamSfx = Sfx("ScreamSfx", gc.transform, 1);
            gc.explosionSfx = Sfx("ExplosionSfx", gc.transform, 1);
            gc.countdownSfx = Sfx("CountdownSfx", gc.transform, 0.3f);
            // The value -99 here is what marks the tutorial.
            gc.levelID = levelId;
            gc.firstTo = 3;
            gc.timerText = timer;
            gc.defaultProfile = defaultProfile;
            gc.endGameProfile = Kit.Asset<PostProcessingProfile>("end_game");
            // TextColours[0] is blue and [1] is red. These are the same colours as the player
            // prefab's teamColours[1] and [2].
            gc.TextColours = new[] { new Color(0.2f, 0.4f, 1f, 1f), new Color(1f, 0.2f, 0.2f, 1f) };
            // Fill only sets fields that are still empty. It therefore runs after every explicit
            // assignment, and each field set above keeps its value. A field left unset gets a
            // child or asset named after that field.
            Kit.Fill(gc);

            // The temple step and its play-ball text.
            Text playBall = Kit.Label("PlayBallText", canvas, "PLAY BALL!");
            playBall.gameObject.SetActive(false);
            // A centre of -7.75 with height 0.5 puts the step at y -8 to -7.5, standing on the
            // floor. It is solid on the Obstacle layer but tagged Background.
            TempleStepController step = Solid("TempleStep", 0, -7.75f, 3, 0.5f, "Background", Layers.Obstacle, typeof(TempleStepController)).GetComponent<TempleStepController>();
            step.playBallText = playBall.gameObject;
            step.screamSfx = Sfx("StepScreamSfx", step.transform, 1);

            // The pause controller's inspector values.
            pc.defaultProfile = defaultProfile;
            pc.pauseProfile = Kit.Asset<PostProcessingProfile>("pause");
            pc.pauseMenu = pauseMenu;
            // The pause controller and the temple step hold the same play-ball object.
            pc.playBallTextObject = playBall.gameObject;
            pc.controlLayout = controlLayout;
            pc.gameController = gc;
            pc.resumeButton = resume;
            pc.restartButton = restart;
            pc.quitButton = quit;
            pc.pauseMenuGroup = pauseMenu.GetComponent<CanvasGroup>();
            pc.endGameMenuGroup = endMenu.GetComponent<CanvasGroup>();
            pc.pauseButtonGroup = pauseButtons;
            pc.levelMusic = music;
            pc.bigScoreBlue = pauseBlue;
            pc.bigScoreRed = pauseRed;
            pc.gameScorePanel = scorePanel;
            pc.currentBlueScore = scoreTexts[0];
            pc.currentRedScore = scoreTexts[1];
            pc.sceneController = loader;

            Props(scorePanel.GetComponent<CanvasGroup>(), prefabs);
            // The tutorial is added after the props, on top of the full arena, and uses the canvas
            // and score panel built above.
            if (tutorial) Tutorial(gc, pc, music, scorePanel, assigner);
        }

        /// <summary>One of each stage prop with its script.</summary>
        static void Props(CanvasGroup scorePanel, Transform prefabs)
        {
            // Frog jump pad on the platform; the portal pair: A above the red spawns, B (a booster)
            // above the frog.
            JumpPadScript frog = Trigger("Frog", -6, -4.6f, 1, 0.5f, "JumpPad", typeof(JumpPadScript), typeof(Animator), typeof(SpriteRenderer), typeof(AudioSource))
                .GetComponent<JumpPadScript>();
            frog.headReleasePoint = Kit.Obj("HeadReleasePoint", frog.transform).transform;
            frog.headReleasePoint.localPosition = new Vector3(0.5f, 1, 0);
            // The spit direction (1, 1) points up and to the right, toward the gravity zone.
            frog.headSpitDirection = new Vector2(1, 1);
            frog.headForce = 12;
            frog.audioClips = new[] { Clip("frog_croak", 0.5f) };
            frog.bounceMultiplier = 1.2f;
            frog.bounceMinimum = 32;
            frog.tongueLifetime = 0.3f;

            // Each portal's Exit child sits at exitX from its centre. A at 12.5 with -1.5 gives an
            // exit at (11, -1). B at -6 with 2.5 gives (-3.5, 4).
            PortalController a = Portal("PortalA", 12.5f, -1, 0.8f, -1.5f), b = Portal("PortalB", -6, 4, 1.5f, 2.5f);
            // The destinations cross over. Entering A leads to B's exit, and entering B leads to
            // A's exit. Both Exit children already exist from Portal.
            a.destination = b.transform.Find("Exit");
            b.destination = a.transform.Find("Exit");
            b.isBooster = true;
            b.boostDirection = new Vector2(0, 1);
            b.headBoostPower = 15;
            b.playerBoostMinimum = 15;
            b.playerBoostMaximum = 20;
            b.playerBoostMultiplier = 1.2f;

            // Wind zone (hover point first: Player reads child 0) and gravity zone.
            GameObject wind = Trigger("WindZone", 6, -3, 1, 1, "Wind", typeof(WindAdjuster), typeof(SpriteRenderer));
            // A unit box scaled by (4, 6) covers x 4 to 8 and y -6 to 0.
            wind.transform.localScale = new Vector3(4, 6, 1);
            // The world position is set after parenting, so the hover point is at (6, -2)
            // regardless of the zone's scale.
            Kit.Obj("Hover", wind.transform).transform.position = new Vector3(6, -2, 0);
            wind.GetComponent<WindAdjuster>().windParticles = Kit.Add<ParticleSystem>("WindParticles", wind.transform);
            GameObject gravity = Trigger("GravityZone", -2, 5, 1, 1, "FlippedGravity", typeof(GravityParticleAdjuster), typeof(SpriteRenderer));
            // A unit box scaled by (4, 8) covers x -4 to 0 and y 1 to 9.
            gravity.transform.localScale = new Vector3(4, 8, 1);
            gravity.GetComponent<GravityParticleAdjuster>().windParticles = Kit.Add<ParticleSystem>("GravityParticles", gravity.transform);

            // Scenery: scrolling clouds, a torch, a banner, the crowd, a brazier, a loose gun.
            GameObject clouds = Sprite(Trigger("Clouds", 0, 7, 20, 2, "Untagged", typeof(ScrollingObject), typeof(Rigidbody2D), typeof(SpriteRenderer)), "clouds");
            // A kinematic body is not moved by gravity or collisions.
            clouds.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            clouds.GetComponent<ScrollingObject>().scrollSpeed = -0.5f;
            TorchController torch = Kit.Add<TorchController>("Torch");
            // At keeps the torch's z while setting x and y.
            torch.At(-2.5f, -6);
            torch.flameStacks = new GameObject[2];
            torch.smokeStacks = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject flames = Sprite(Kit.Obj("FlameStack" + i, torch.transform, typeof(TorchFlameAnimationController), typeof(Animator), typeof(SpriteRenderer)), "torch_flame");
                flames.GetComponent<TorchFlameAnimationController>().anim = flames.GetComponent<Animator>();
                // Flame stacks start inactive, while the smoke stacks beside them stay active.
                flames.SetActive(false);
                torch.flameStacks[i] = flames;
                torch.smokeStacks[i] = Sprite(Kit.Obj("SmokeStack" + i, torch.transform, typeof(Animator), typeof(SpriteRenderer)), "torch_smoke");
            }
            RandomAnimationFrame banner = Kit.Obj("Banner", null, typeof(RandomAnimationFrame), typeof(Animator)).GetComponent<RandomAnimationFrame>();
            banner.animName = "banner_wave";
            PitchShifter crowd = Kit.Obj("Crowd", null, typeof(PitchShifter), typeof(AudioSource)).GetComponent<PitchShifter>();
            crowd.randomPitchMin = 0.8f;
            crowd.randomPitchMax = 1.2f;
            ParticleActivator brazier = Kit.Add<ParticleActivator>("Brazier");
            brazier.particles = Kit.Add<ParticleSystem>("BrazierParticles", brazier.transform);
            // The scenery gun sits at the scene root, above the platform near the frog.
            LooseGun("SoloGun", null).transform.position = new Vector3(-7.5f, -4.5f, 0);

            // The score panel fades while a player is under it.
            UIFadeScript fade = Kit.Add<UIFadeScript>("ScoreFade");
            fade.scorePanel = scorePanel;
            // The mask is 1 << 8 = 256, so only objects on the Player layer trigger the fade.
            fade.fadeMask = 1 << Layers.Player;
            fade.overlapBoxPosition = new Vector2(0, 7.5f);
            // A centre of (0, 7.5) with size 10 x 3 covers x -5 to 5 and y 6 to 9.
            fade.overlapBoxSize = new Vector2(10, 3);
            fade.fadeTime = 0.25f;
        }

        /// <summary>The tutorial: the welcome screen, three prompts and the dummy to shoot.</summary>
        static void Tutorial(GameController gc, PauseController pc, AudioSource music, GameObject scorePanel, PlayerAssigner assigner)
        {
            // This relies on the active object named "Canvas" that Build creates.
            Transform canvas = GameObject.Find("Canvas").transform;
            TutorialWelcomeController welcome = Kit.Add<TutorialWelcomeController>("TutorialWelcome");
            GameObject screen = Kit.Obj("WelcomeScreen", canvas, typeof(CanvasGroup));
            Kit.Label("WelcomeText", screen.transform, "WELCOME TO THE TUTORIAL");
            welcome.startButton = MenuButton("StartTutorial", screen.transform, "START");
            welcome.quitButton = MenuButton("QuitTutorial", screen.transform, "QUIT");
            welcome.brickBackground = Kit.Obj("BrickBackground", canvas, typeof(Image));
            welcome.pauseController = pc;
            // Index 0 is the start sound (0.2 s) and index 1 the quit sound (0.5 s).
            welcome.sfx = new[] { Sfx("StartSfx", welcome.transform, 0.2f), Sfx("QuitSfx", welcome.transform, 0.5f) };
            welcome.levelMusic = music;
            welcome.tutorialCanvasGroup = screen.GetComponent<CanvasGroup>();
            welcome.scorePanel = scorePanel;
            // In the tutorial, the score panel starts inactive and is handed to the welcome
            // controller.
            scorePanel.SetActive(false);

            // Only the first prompt's group goes to the welcome controller. Each prompt's 4 x 4
            // box is centred on its x and y, so PromptMove covers x -12 to -8 and y -8 to -4.
            welcome.firstInstruction = Prompt("PromptMove", "MOVE, JUMP AND SHOOT!", -10, -6, false, gc, pc).tutorialText;
            Prompt("PromptHead", "CARRY THE HEAD INTO THE RED FLAME!", 0, -6, true, gc, pc);
            TutorialTextScript dummyPrompt = Prompt("PromptDummy", "SHOOT THE DUMMY!", 6, -6, false, gc, pc);

            // The dummy is a copy of the player prefab, placed at x 10 between the two red spawns.
            Player dummy = UnityEngine.Object.Instantiate(assigner.player);
            dummy.name = "Dummy";
            dummy.transform.position = new Vector3(10, -7.4f, 0);
            dummy.isDummy = true;
            dummy.playerId = 3;
            // Team 2 picks teamColours[2], the red entry. Its death prefabs are the red ones at
            // index 1.
            dummy.playerTeam = 2;
            dummy.startFlipped = true;
            dummy.headShotDeath = assigner.headShotDeath[1];
            dummy.groundDeath = assigner.groundDeath[1];
            // The dummy gets its own axis and button names, separate from the players'.
            dummy.horizontalAxis = "Horizontal_Dummy";
            dummy.verticalAxis = "Vertical_Dummy";
            dummy.jumpButton = "Jump_Dummy";
            dummy.fireButton = "Fire1_Dummy";
            // This finds the head by the child name "PlayerHead" that PlayerPrefab gives it.
            dummy.transform.Find("PlayerHead").GetComponent<SpriteRenderer>().sprite = Kit.Asset<Sprite>("dummy_head");
            ObjectExistsCheck check = dummyPrompt.gameObject.AddComponent<ObjectExistsCheck>();
            check.disappearingObject = dummy.gameObject;
            // The check hides the text's parent, as the prompt's own group is shown again every frame.
            check.affectedObject = Kit.Obj("PromptDummyHolder", dummyPrompt.tutorialText.transform);
            dummyPrompt.tutorialText.transform.GetChild(0).SetParent(check.affectedObject.transform, false);
        }

        /// <summary>A prompt shown while a player stands in its box; its text starts hidden.</summary>
        static TutorialTextScript Prompt(string name, string text, float x, float y, bool requiresHead, GameController gc, PauseController pc)
        {
            TutorialTextScript prompt = Kit.Add<TutorialTextScript>(name);
            // Each prompt group sits under the canvas at alpha 0, which Kit.Visible reports as
            // hidden.
            CanvasGroup group = Kit.Obj(name + "Group", GameObject.Find("Canvas").transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            group.alpha = 0;
            Kit.Label(name + "Text", group.transform, text);
            prompt.gameController = gc;
            prompt.pauseController = pc;
            prompt.tutorialText = group;
            // Only the Player layer (bit 8) counts as standing in the box.
            prompt.fadeMask = 1 << Layers.Player;
            prompt.overlapBoxPosition = new Vector2(x, y);
            prompt.overlapBoxSize = new Vector2(4, 4);
            prompt.fadeTime = 0.25f;
            prompt.requiresHead = requiresHead;
            return prompt;
        }

        static Player PlayerPrefab(Transform prefabs, GameObject blood, GameObject headShotDeath, GameObject groundDeath)
        {
            // Neither BoxCollider2D nor Controller2D is listed here. The lines below expect both
            // on the object once Player is added.
            GameObject go = Kit.Obj("Player", prefabs, typeof(Player), typeof(Rigidbody2D), typeof(Animator), typeof(AudioSource), typeof(SpriteRenderer));
            go.tag = "Player";
            go.layer = Layers.Player;
            // A kinematic body is not moved by gravity or forces.
            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.9f);
            // The mask is 512 | 1024 = 1536, so the player collides with Obstacle and Through but
            // not heads, bullets or debris.
            go.GetComponent<Controller2D>().collisionMask = (1 << Layers.Obstacle) | (1 << Layers.Through);
            Sprite(go, "player_body");
            go.GetComponent<AudioSource>().clip = Clip("shot", 0.3f);
            Player p = go.GetComponent<Player>();

            Transform gun = Kit.Obj("Gun", go.transform, typeof(SpriteRenderer)).transform;
            gun.GetComponent<SpriteRenderer>().material = plain;
            gun.localPosition = new Vector3(0.35f, -0.05f, 0);
            // The bullet and muzzle-flash points are children of the gun, 0.45 and 0.5 ahead of
            // it.
            p.bulletSpawn = Point("BulletSpawn", gun, 0.45f, 0);
            p.muzzleflashSpawn = Point("MuzzleflashSpawn", gun, 0.5f, 0);
            // Tutorial finds this child by the name "PlayerHead".
            Kit.Obj("PlayerHead", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().material = plain;
            p.headLaunchCheck = Point("HeadLaunchCheck", go.transform, 0.8f, -0.05f);
            p.smokeSpawn = Point("SmokeSpawn", go.transform, 0, -0.45f);
            Transform energy = Point("Energy", go.transform, 0, 0.8f);
            p.energyIndicators = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                p.energyIndicators[i] = Sprite(Kit.Obj("Energy" + (i + 1), energy, typeof(SpriteRenderer)), "energy");
                // The two indicators sit 0.2 either side of the Energy point.
                p.energyIndicators[i].transform.localPosition = new Vector3(i == 0 ? -0.2f : 0.2f, 0, 0);
            }
            p.invincibilityShield = Kit.Obj("InvincibilityShield", go.transform);
            p.invincibilityShield.SetActive(false);

            // Shots, effects and the thrown gun.
            GameObject bullet = Kit.Obj("Bullet", prefabs, typeof(Mover), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer));
            bullet.tag = "Bullet";
            bullet.layer = Layers.Bullet;
            // Gravity 0 and a trigger collider mean the bullet flies straight and overlaps things
            // rather than bouncing off them.
            bullet.GetComponent<Rigidbody2D>().gravityScale = 0;
            bullet.GetComponent<BoxCollider2D>().isTrigger = true;
            bullet.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.15f);
            Sprite(bullet, "bullet");
            Mover mover = bullet.GetComponent<Mover>();
            mover.force = 1500;
            // The explosion prefab is shared between the bullet's Mover and the player.
            mover.explosion = Kit.Obj("Explosion", prefabs, typeof(Animator), typeof(AudioSource));
            p.bullet = bullet;
            p.explosion = mover.explosion;
            p.muzzlesmoke = Kit.Obj("MuzzleSmoke", prefabs, typeof(Animator));
            p.muzzleflash = Kit.Obj("Muzzleflash", prefabs, typeof(MuzzleflashController), typeof(Animator));
            p.muzzleflash.GetComponent<MuzzleflashController>().muzzleSmoke = p.muzzlesmoke;
            p.smokePuffs = new GameObject[3];
            for (int i = 0; i < 3; i++) p.smokePuffs[i] = Kit.Obj("SmokePuff" + i, prefabs, typeof(Animator));
            p.bloodParticles = blood;
            p.headShotDeath = headShotDeath;
            p.groundDeath = groundDeath;
            // The dropped gun is a prefab under the prefab root. The scenery gun uses the same
            // LooseGun builder.
            p.gunDetached = LooseGun("GunDetached", prefabs);

            p.matWhite = white;
            p.playerAnimator = go.GetComponent<Animator>();
            // The mask is 1 << 9 = 512, the Obstacle layer only.
            p.obstacleMask = 1 << Layers.Obstacle;
            p.fireRate = 0.3f;
            p.jumpFireRate = 0.2f;
            // Index 0 is white, 1 blue and 2 red. The dummy's team 2 uses the red entry.
            p.teamColours = new[] { Color.white, new Color(0.2f, 0.4f, 1f, 1f), new Color(1f, 0.2f, 0.2f, 1f) };
            p.startMenuString = "StartMenu";
            p.randomPitchMin = 0.9f;
            p.randomPitchMax = 1.1f;
            // Fill runs last so the fields set above keep their values.
            Kit.Fill(p);
            return p;
        }

        static GameObject HeadPrefab(string name, string sprite, Transform prefabs)
        {
            GameObject go = Kit.Obj(name, prefabs, typeof(HeadScript), typeof(SpriteRenderer), typeof(SpriteOutline), typeof(Rigidbody2D),
                typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource));
            go.tag = "Head";
            go.layer = Layers.Head;
            // At scale 0.4, the 1.6 collider is 0.64 units across in the world.
            go.transform.localScale = new Vector3(0.4f, 0.4f, 1);
            go.GetComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
            go.GetComponent<Rigidbody2D>().mass = 2;
            go.GetComponent<Rigidbody2D>().gravityScale = 2;
            Sprite(go, sprite);
            HeadScript h = go.GetComponent<HeadScript>();
            h.trail = Kit.Add<TrailRenderer>("Trail", go.transform);
            h.sfxClips = new[] { Clip("head_bounce", 0.3f), Clip("head_launch", 0.5f) };
            h.gruntClips = new[] { Clip("grunt0", 0.4f), Clip("grunt1", 0.4f) };
            h.trailStartColor = Color.white;
            h.trailEndColor = new Color(1, 1, 1, 0);
            h.neutralOutlineColor = Color.white;
            h.spawnOutlineColor = new Color(1, 0.9f, 0.2f, 1);
            h.minimumVelocity = 2;
            return go;
        }

        static GoalScript Goal(string name, int id, float x, string flameName)
        {
            // The goal box is centred at y -7 with height 2, so it spans -8 to -6, resting on the
            // floor.
            GameObject go = Trigger(name, x, -7, 1.5f, 2, "Goal", typeof(GoalScript), typeof(AudioSource), typeof(Animator), typeof(SpriteRenderer));
            GoalScript goal = go.GetComponent<GoalScript>();
            goal.goalId = id;
            goal.flameName = flameName;
            goal.goalSprite = go.GetComponent<SpriteRenderer>();
            goal.goalSprite.material = plain;
            goal.matWhite = white;
            // The flame hazard is a 4 x 4 OtherDeath trigger. Because SetParent keeps its world
            // position, it stays centred on the goal, and it starts disabled.
            GameObject flames = Trigger("Flames", x, -7, 4, 4, "OtherDeath");
            flames.transform.SetParent(go.transform, true);
            goal.flameCollider = flames.GetComponent<BoxCollider2D>();
            goal.flameCollider.enabled = false;
            return goal;
        }

        static PortalController Portal(string name, float x, float y, float width, float exitX)
        {
            // A portal is a 2-high trigger, so at y -1 it spans -2 to 0.
            PortalController portal = Trigger(name, x, y, width, 2, "Untagged", typeof(PortalController), typeof(AudioSource)).GetComponent<PortalController>();
            portal.sparks = Kit.Add<ParticleSystem>("Sparks", portal.transform);
            Point("Exit", portal.transform, exitX, 0);
            return portal;
        }

        static GameObject Solid(string name, float x, float y, float w, float h, string tag, int layer, params Type[] types)
        {
            // A solid is built as a trigger and then switched off trigger, so its collider blocks.
            // Triggers keep the default layer and get only a tag.
            GameObject go = Trigger(name, x, y, w, h, tag, types);
            go.GetComponent<BoxCollider2D>().isTrigger = false;
            go.layer = layer;
            return go;
        }

        static GameObject Trigger(string name, float x, float y, float w, float h, string tag, params Type[] types)
        {
            GameObject go = Kit.Obj(name, null, types);
            // The collider from the type list is reused if one came with it; otherwise one is
            // added.
            BoxCollider2D box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(w, h);
            box.isTrigger = true;
            go.tag = tag;
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }

        static Button MenuButton(string name, Transform parent, string label)
        {
            // The label becomes the button's child, named after it plus "Text".
            Button button = Kit.Obj(name, parent, typeof(Button), typeof(Image), typeof(EventTrigger)).GetComponent<Button>();
            Kit.Label(name + "Text", button.transform, label);
            return button;
        }

        static Text[] Row(string name, GameObject parent)
        {
            var texts = new Text[4];
            for (int i = 0; i < 4; i++)
            {
                // Labels are numbered 1 to 4, for example KillsP1, and start disabled with "0".
                texts[i] = Kit.Label(name + (i + 1), parent.transform, "0");
                texts[i].enabled = false;
            }
            return texts;
        }

        /// <summary>A gun lying loose (the scenery's and the one a dying player drops): debris under SoloGunScript.</summary>
        static GameObject LooseGun(string name, Transform parent)
        {
            GameObject gun = Sprite(Kit.Obj(name, parent, typeof(SoloGunScript), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer)), "gun");
            gun.tag = "Debris";
            // Loose guns are on layer 14, which the player's collision mask leaves out.
            gun.layer = Layers.Debris;
            gun.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.2f);
            return gun;
        }

        static Transform Point(string name, Transform parent, float x, float y)
        {
            Transform t = Kit.Obj(name, parent).transform;
            t.localPosition = new Vector3(x, y, 0);
            return t;
        }

        static GameObject Sprite(GameObject go, string sprite)
        {
            // The object must already carry a SpriteRenderer. The sprite asset is made fresh, with
            // the shared plain material.
            SpriteRenderer r = go.GetComponent<SpriteRenderer>();
            r.sprite = Kit.Asset<Sprite>(sprite);
            r.material = plain;
            return go;
        }

        static AudioSource Sfx(string name, Transform parent, float length)
        {
            AudioSource source = Kit.Add<AudioSource>(name, parent);
            // The clip takes the same name as its object.
            source.clip = Clip(name, length);
            return source;
        }

        static AudioClip Clip(string name, float length)
        {
            AudioClip clip = Kit.Asset<AudioClip>(name);
            // Only the length is set on the new clip.
            clip.length = length;
            return clip;
        }
    }
}

// The StartMenu scene: main menu, options with stats/controls/credits, the lobby (side select),
// stage select with match options, and the editor's checks.
// Objects a player sends to (`send OBJECT METHOD [ARG]`), each named after the script it holds:
//   MenuNavigationController  ShowMainMenu play|options, ShowSideSelectMenu, ShowStageSelectMenu stage|options,
//                             ShowMainOptionsMenu, ShowMatchOptionsMenu, ShowStats, ShowControls, ShowCredits, ShakeCamera
//   MenuController            MenuController (the options' values; Horizontal_Menu, Menu_Back) and MenuControllerRefocus:
//                             QuitGame, HighlightPlayButton, HighlightMusicVolume
//   LobbyController           input only: Jump_Pn, Back_Pn, Horizontal_Pn, Start, Menu_Back
//   StageSelectController     LoadStage NAME, LoadRandomStage, SelectStageIcon NAME, OpenMatchOptions, CloseMatchOptions, GoBack
//   StartMenuController       DestroyDoor (explosions at ExplosionPoint1-3)
//   PlayButton, OptionsButton, QuitButton: MenuButtonController (ChangeTextColour, ReturnToAnimation NAME)
//   option rows MusicVolume, SfxVolume, Screenshake, Fullscreen, Resolution and match option rows Time, Goals,
//   HeadType: MatchOptionsButtonController (SelectOption, DeselectOption: what selecting a row does)
//   SceneLoader (LoadNextScene NAME), JoystickChecker, SteamAchievements, SteamTest; in the editor only:
//   PlayerPrefsChecker, OverlapCircleTest (an Obstacle collider 0.3 beside it), SteamAchievementTest
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class StartMenuScene
    {
        /// <summary>
        /// Yellow is the shared highlight colour for the navigation controller, the menu
        /// controller, the buttons, the option rows and the lobby. Purple is the resting text
        /// colour of the main menu buttons, and White is the resting colour of the option rows.
        /// </summary>
        static readonly Color Yellow = new Color(1f, 0.8f, 0.2f), Purple = new Color(0.45f, 0.2f, 0.6f), White = Color.white;

        /// <summary>
        /// Each name plus "Text" must be a public field on MenuNavigationController, because the
        /// loop in Build finds it by reflection. For example, "headKills" fills headKillsText. If a
        /// field with that name is missing, GetField returns null and SetValue throws a
        /// NullReferenceException.
        /// </summary>
        static readonly string[] StatNames =
        {
            "totalMatches", "blueWins", "redWins", "goals", "OT", "kills", "headKills", "headshots", "playersTeleported",
            "headsTeleported", "gunsTeleported", "immolations", "kamikazeGoals", "ownGoals", "frogStomps",
        };

        /// <summary>
        /// The order of steps matters. The UI objects are created before the controllers that take
        /// references to them. The side select group, with its PressStart and TwoTeamsWarning
        /// children, must exist before BuildLobby looks them up. The editor-only objects come last,
        /// after an early return.
        /// </summary>
        public static void Build()
        {
            // The camera sits back along z, so it faces the z = 0 plane that the door is placed
            // on. Its CameraController is handed to the navigation controller and to the lobby.
            var camera = Kit.Obj("Main Camera", null, typeof(Camera), typeof(CameraController));
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0, 0, -10);
            var events = Kit.Add<EventSystem>("EventSystem");
            Transform canvas = Kit.Obj("Canvas").transform;

            // Backdrops and their particles.
            var mainBackground = Art("MainMenuBackground", null, "main_menu_background");
            var templeBackground = Art("TempleBackground", null, "temple_background");
            var desertBackground = Art("DesertBackground", null, "desert_background");
            var spaceBackground = Art("SpaceBackground", null, "space_background");
            desertBackground.SetActive(false);
            spaceBackground.SetActive(false);
            // The lightning and temple particles stay active, and the desert particles start off,
            // which matches the starting backdrops.
            var lightning = Kit.Add<ParticleSystem>("LightningParticles");
            var templeParticles = Kit.Obj("TempleParticles", null, typeof(ParticleSystem));
            var desertParticles = Kit.Obj("DesertParticles", null, typeof(ParticleSystem));
            desertParticles.SetActive(false);

            // Main menu.
            var mainMenu = Kit.Add<CanvasGroup>("MainMenu", canvas);
            var buttons = Kit.Add<CanvasGroup>("MainMenuButtons", mainMenu.transform);
            Button play = MenuButton("PlayButton", buttons.transform, "PLAY");
            Button options = MenuButton("OptionsButton", buttons.transform, "OPTIONS");
            MenuButton("QuitButton", buttons.transform, "QUIT");
            // Gamepad and keyboard focus starts on PLAY. The same button is also given to the
            // navigation controller as its initial main menu button.
            events.firstSelectedGameObject = play.gameObject;

            // Options: five rows, the stats/controls/credits buttons and their panels.
            var optionsMenu = Kit.Add<CanvasGroup>("OptionsMenu", canvas);
            optionsMenu.alpha = 0;
            // The order of the rows is relied on later. rows[0] (music volume) becomes the first
            // options button and the music volume button, and rows[1] becomes the SFX volume
            // button. The resolution row starts with an empty value.
            var rows = new[]
            {
                Row("MusicVolume", optionsMenu.transform, "MUSIC VOLUME", "10"), Row("SfxVolume", optionsMenu.transform, "SFX VOLUME", "10"),
                Row("Screenshake", optionsMenu.transform, "SCREENSHAKE", "ON"), Row("Fullscreen", optionsMenu.transform, "FULLSCREEN", "ON"),
                Row("Resolution", optionsMenu.transform, "RESOLUTION", ""),
            };
            // ToArray creates the three buttons once and keeps them. Without it, each later
            // enumeration, such as the Concat into optionsButtons, would run the Select again and
            // build new objects.
            var panelButtons = new[] { "StatsButton", "ControlsButton", "CreditsButton" }
                .Select(n => Kit.Obj(n, optionsMenu.transform, typeof(Button)).gameObject).ToArray();
            // The label's name and text are derived from the button's name. For example,
            // "StatsButton" gives a label named "StatsLabel" with the text "STATS".
            foreach (GameObject b in panelButtons) Kit.Label(b.name.Replace("Button", "Label"), b.transform, b.name.Replace("Button", "").ToUpper());
            // The stats panel gets no text label. Its fifteen labels are added later by the
            // StatNames loop.
            var stats = Panel("Stats", optionsMenu.transform, null);
            var controls = Panel("Controls", optionsMenu.transform,
                "MOVE: LEFT STICK / JUMP: A / FIRE: RIGHT TRIGGER / LAUNCH HEAD: B / PAUSE: START");
            var credits = Panel("Credits", optionsMenu.transform, "CREDITS / THANKS FOR PLAYING");

            // Side select (the lobby).
            var sideSelect = Kit.Add<CanvasGroup>("SideSelectMenu", canvas);
            sideSelect.alpha = 0;
            // The warning must stay a direct child of the side select group and keep this name.
            // BuildLobby finds it with Find, and a null result would throw when GetComponent is
            // called on it.
            var warning = Kit.Add<CanvasGroup>("TwoTeamsWarning", sideSelect.transform);
            warning.alpha = 0;
            Kit.Label("TwoTeamsWarningText", warning.transform, "BOTH TEAMS NEED A PLAYER");
            // PressStart is found by name in BuildLobby in the same way, so it must also stay a
            // direct child with this name.
            var pressStart = Kit.Label("PressStart", sideSelect.transform, "PRESS START").gameObject;
            pressStart.SetActive(false);

            // Stage select and match options.
            var stageSelect = Kit.Add<CanvasGroup>("StageSelectMenu", canvas);
            stageSelect.alpha = 0;
            // The starting text names the temple stage, which matches the first stage image handed
            // to the navigation controller below.
            Text stageName = Kit.Label("StageName", stageSelect.transform, "TEMPLE: CASCADE CHAOS");
            Image stageImage = Kit.Add<Image>("StageImage", stageSelect.transform);
            var stageButtons = Kit.Add<CanvasGroup>("StageButtons", stageSelect.transform);
            // One button is made for each name in Scenes.Stages, named after the stage plus
            // "Button". Element [0] becomes the initial and top stage button, so an empty Stages
            // list would throw an IndexOutOfRangeException below.
            Button[] stageButtonList = Scenes.Stages.Select(s => Kit.Obj(s + "Button", stageButtons.transform, typeof(Button), typeof(EventTrigger))
                .GetComponent<Button>()).ToArray();
            Kit.Obj("RandomStageButton", stageButtons.transform, typeof(Button));
            var matchOptionsButton = Kit.Obj("MatchOptionsButton", stageButtons.transform, typeof(Button), typeof(EventTrigger));
            Kit.Label("MatchOptionsLabel", matchOptionsButton.transform, "MATCH OPTIONS");
            // The notification and its text sit inside the match options button, so they move with
            // it. They are handed to the navigation controller as its outer and inner
            // notification.
            var notification = Kit.Obj("HeadNotification", matchOptionsButton.transform, typeof(Image));
            var notificationText = Kit.Label("HeadNotificationText", notification.transform, "NEW HEAD UNLOCKED!").gameObject;
            // The loading text object starts inactive and the spinner image starts disabled. Both
            // are passed to the stage select controller as loadSprite and loadImage.
            var loading = Kit.Obj("Loading", canvas);
            Kit.Label("LoadingText", loading.transform, "LOADING...");
            loading.SetActive(false);
            Image loadingSpinner = Kit.Add<Image>("LoadingSpinner", canvas);
            loadingSpinner.enabled = false;

            // This group is a sibling of the stage select group on the canvas, not its child, so
            // its alpha is set separately.
            var matchOptions = Kit.Add<CanvasGroup>("MatchOptionsMenu", canvas);
            matchOptions.alpha = 0;
            // The order of these rows is relied on later. The Time row becomes the first match
            // options button, and the same order is used for both of the stage controller's row
            // arrays.
            var matchRows = new[]
            {
                Row("Time", matchOptions.transform, "TIME", "05:00"), Row("Goals", matchOptions.transform, "GOALS TO WIN", "3"),
                Row("HeadType", matchOptions.transform, "HEAD", "Mel"),
            };
            // The head's Animator lives on the same object as its Image. The stage controller gets
            // both, plus the separate locked image, which starts disabled.
            Image headImage = Kit.Obj("HeadImage", matchOptions.transform, typeof(Image), typeof(Animator)).GetComponent<Image>();
            Image headLocked = Kit.Add<Image>("HeadImageLocked", matchOptions.transform);
            headLocked.enabled = false;

            // Keyboard and gamepad prompts.
            var keyboardPrompts = new[] { Kit.Label("KeyboardSelectPrompt", canvas, "ENTER: SELECT").gameObject,
                Kit.Label("KeyboardBackPrompt", canvas, "ESC: BACK").gameObject };
            var gamepadPrompts = new[] { Kit.Label("GamepadSelectPrompt", canvas, "A: SELECT").gameObject,
                Kit.Label("GamepadBackPrompt", canvas, "B: BACK").gameObject };

            var nav = Kit.Add<MenuNavigationController>("MenuNavigationController");
            nav.mainCamera = camera.GetComponent<CameraController>();
            nav.eventSystem = events;
            nav.mainMenu = mainMenu;
            nav.mainMenuButtonGroup = buttons.gameObject;
            nav.sideSelectMenu = sideSelect;
            nav.stageSelectMenu = stageSelect;
            nav.mainOptionsMenu = optionsMenu;
            nav.matchOptionsMenu = matchOptions;
            nav.initialMainMenuButton = play;
            nav.initialStageSelectMenuButton = stageButtonList[0];
            nav.stageNameText = stageName;
            nav.stageImage = stageImage;
            nav.firstStageImage = Kit.Asset<Sprite>("stage_temple_i");
            nav.matchOptionsImage = Kit.Asset<Sprite>("match_options");
            nav.notificationOuter = notification;
            nav.notificationInner = notificationText;
            // Both initial options buttons are the first row of their list, which ties focus to
            // the row order above.
            nav.initialMainOptionsMenuButton = rows[0].GetComponent<Button>();
            nav.initialMatchOptionsMenuButton = matchRows[0].GetComponent<Button>();
            nav.mainMenuOptionsButton = options;
            // This Text is shared with the menu controller, which is given the same reference as
            // playButtonText.
            nav.mainMenuPlayButtonText = play.GetComponentInChildren<Text>();
            nav.matchOptionsButton = matchOptionsButton.GetComponent<Button>();
            // The array holds eight entries: the five option rows first, then the stats, controls
            // and credits buttons.
            nav.optionsButtons = rows.Select(r => r.gameObject).Concat(panelButtons).ToArray();
            nav.mainMenuBackground = mainBackground;
            nav.templeBackground = templeBackground;
            nav.desertBackground = desertBackground;
            nav.spaceBackgorund = spaceBackground;
            nav.lightningParticles = lightning;
            nav.templeParticles = templeParticles;
            nav.desertParticles = desertParticles;
            nav.textYellow = Yellow;
            nav.controls = controls;
            nav.stats = stats;
            nav.credits = credits;
            // The loop goes through all fifteen names. For example, "totalMatches" makes a label
            // named totalMatches under the stats panel and stores it in nav.totalMatchesText.
            foreach (string n in StatNames)
                typeof(MenuNavigationController).GetField(n + "Text").SetValue(nav, Kit.Label(n, stats.transform));
            Kit.Fill(nav);

            var menu = Kit.Add<MenuController>("MenuController");
            // The refocus component sits on the same object as MenuController. Both of them get
            // the same navigation controller.
            menu.gameObject.AddComponent<MenuControllerRefocus>().menuNavigationController = nav;
            menu.menuNavigationController = nav;
            menu.mainMenu = mainMenu.gameObject;
            menu.optionsMenu = optionsMenu;
            menu.mixer = Kit.Asset<AudioMixer>("MasterMixer");
            menu.sfx = new AudioSource[6];
            // The broken SFX object is a child of the menu controller and starts inactive.
            menu.brokenSfx = Kit.Obj("BrokenSfx", menu.transform, typeof(AudioSource));
            menu.brokenSfx.SetActive(false);
            menu.buttonGroup = buttons;
            menu.variousOptions = rows;
            menu.playButton = play;
            menu.playButtonText = nav.mainMenuPlayButtonText;
            menu.optionsButton = options;
            menu.musicVolumeButton = rows[0].GetComponent<Button>();
            menu.sfxVolumeButton = rows[1].GetComponent<Button>();
            menu.textYellow = Yellow;
            Kit.Fill(menu);

            // BuildLobby has to run after the side select group and its PressStart and
            // TwoTeamsWarning children have been created.
            BuildLobby(sideSelect.transform, camera.GetComponent<CameraController>(), nav);

            var stage = Kit.Add<StageSelectController>("StageSelectController");
            stage.menuNavigationController = nav;
            stage.timeSetting = 300;
            stage.minTimeSetting = 0;
            stage.firstHead = 0;
            stage.backScene = "StartMenu";
            stage.topStageButton = stageButtonList[0];
            // The buttons and the controllers are the same three rows in the same order. Index i
            // in one array therefore refers to the same row as index i in the other.
            stage.matchOptionsSettings = matchRows.Select(r => r.GetComponent<Button>()).ToArray();
            stage.matchOptionsControllers = matchRows;
            stage.matchOptionsButton = matchOptionsButton;
            stage.matchOptionsMenu = matchOptions.gameObject;
            stage.buttonGroup = stageButtons;
            stage.stageNameText = stageName;
            stage.stageImage = stageImage;
            stage.sfx = new AudioSource[4];
            stage.loadImage = loadingSpinner;
            stage.loadSprite = loading;
            stage.headImageAnimator = headImage.GetComponent<Animator>();
            stage.headImage = headImage;
            stage.headImageLocked = headLocked;
            Kit.Fill(stage);

            // The door the start blows open, with the explosion prefab and where it goes off.
            var door = Art("Door", null, "door");
            // The door is placed at (0, -2, 0), on the same height as the explosion points set
            // below.
            door.transform.localPosition = new Vector3(0, -2, 0);
            // The explosion is built as a sprite object, passed to Host.MakePrefab, and then given
            // an Animator.
            var explosion = Host.MakePrefab(Art("Explosion", null, "explosion"));
            explosion.AddComponent<Animator>();
            var start = Kit.Add<StartMenuController>("StartMenuController");
            start.door = door;
            start.explosion = explosion;
            start.doorParticles = Kit.Add<ParticleSystem>("DoorParticles", start.transform);
            start.positions = new Transform[3];
            // The loop names the points ExplosionPoint1 to ExplosionPoint3. x = i - 1 spreads them
            // across the door: i = 0, 1, 2 gives local x of -1, 0 and 1, all at y -2, under the
            // StartMenuController.
            for (int i = 0; i < 3; i++)
            {
                start.positions[i] = Kit.Obj("ExplosionPoint" + (i + 1), start.transform).transform;
                start.positions[i].localPosition = new Vector3(i - 1, -2, 0);
            }

            var joysticks = Kit.Add<JoystickChecker>("JoystickChecker");
            joysticks.keyboardImages = keyboardPrompts;
            joysticks.joystickImages = gamepadPrompts;
            Kit.Add<SceneLoader>("SceneLoader");
            Kit.Add<SteamAchievements>("SteamAchievements");
            Kit.Add<SteamTest>("SteamTest");
            // A build that is not running in the editor stops here. The prefs checker, the overlap
            // test and its obstacle, and the achievement test only exist in the editor.
            if (!Host.isEditor) return;
            Kit.Add<PlayerPrefsChecker>("PlayerPrefsChecker");
            var overlap = Kit.Add<OverlapCircleTest>("OverlapCircleTest");
            overlap.At(8, -4);
            // The obstacle is a 0.2 by 0.2 box centred at 8.3, which is 0.3 from the test at x 8.
            // Its near edge is at 8.2, only 0.2 away.
            var obstacle = Kit.Add<BoxCollider2D>("Obstacle");
            obstacle.gameObject.layer = Layers.Obstacle;
            obstacle.size = new Vector2(0.2f, 0.2f);
            obstacle.At(8.3f, -4);
            // A layer n gives a mask with only bit n set. The test therefore only sees colliders
            // on the obstacle's own layer.
            overlap.obstacleMask = 1 << obstacle.gameObject.layer;
            Kit.Add<SteamAchievementTest>("SteamAchievementTest");
        }

        /// <summary>The lobby: four selector slots, each with its background, join texts, head, team text and torch.</summary>
        static void BuildLobby(Transform menu, CameraController camera, MenuNavigationController nav)
        {
            var lobby = Kit.Add<LobbyController>("LobbyController");
            lobby.mainCamera = camera;
            lobby.menuNavigationController = nav;
            // Eight head sprites are loaded, named lobby_head_0 to lobby_head_7, in that order.
            lobby.heads = Enumerable.Range(0, 8).Select(i => Kit.Asset<Sprite>("lobby_head_" + i)).ToArray();
            // Each of these per-slot arrays has four entries. Index i holds the objects of slot i
            // + 1, and they are filled by the loop below.
            lobby.characterImages = new Image[4];
            lobby.characterHeads = new Image[4];
            lobby.selectionArrows = new GameObject[4];
            lobby.torches = new GameObject[4];
            lobby.selectionSfx = new AudioSource[4];
            lobby.playerTexts = new GameObject[4];
            lobby.connectControllerTexts = new GameObject[4];
            lobby.teamTexts = new Text[4];
            lobby.playerIconAnim = new Animator[4];
            for (int i = 0; i < 4; i++)
            {
                // n runs from "1" to "4". It is used in every object name and in the reflected
                // field names.
                string n = (i + 1).ToString();
                Transform slot = Kit.Obj("Slot" + n, menu, typeof(RectTransform)).transform;
                Image bg = Kit.Add<Image>("Slot" + n + "BG", slot);
                bg.color = new Color(0.2f, 0.2f, 0.2f, 0.5f);
                lobby.playerTexts[i] = Kit.Label("PressJump" + n, slot, "PRESS JUMP TO JOIN").gameObject;
                lobby.connectControllerTexts[i] = Kit.Label("ConnectController" + n, slot, "CONNECT A CONTROLLER").gameObject;
                // The cast holds because the object was created with a RectTransform component.
                // Without that component, the cast would throw an InvalidCastException.
                var selector = (RectTransform)Kit.Obj("Selector" + n, slot, typeof(RectTransform)).transform;
                lobby.characterImages[i] = Kit.Add<Image>("Body" + n, selector);
                lobby.characterHeads[i] = Kit.Obj("Head" + n, selector, typeof(Image), typeof(Animator)).GetComponent<Image>();
                lobby.playerIconAnim[i] = lobby.characterHeads[i].GetComponent<Animator>();
                lobby.selectionArrows[i] = Kit.Obj("Arrows" + n, selector, typeof(Animator));
                lobby.teamTexts[i] = Kit.Label("Team" + n, selector);
                var torch = Kit.Add<TorchController>("Torch" + n, selector);
                // Each torch gets two flames, for example Flame1a and Flame1b. Each flame has its
                // own TorchFlameAnimationController, pointing at that flame's Animator, and starts
                // inactive. ToArray creates the flames once.
                torch.flameStacks = new[] { "a", "b" }.Select(k =>
                {
                    var flame = Kit.Obj("Flame" + n + k, torch.transform, typeof(Image), typeof(Animator));
                    flame.AddComponent<TorchFlameAnimationController>().anim = flame.GetComponent<Animator>();
                    flame.SetActive(false);
                    return flame;
                }).ToArray();
                torch.smokeStacks = new[] { Kit.Obj("Smoke" + n, torch.transform, typeof(Image)) };
                lobby.torches[i] = torch.gameObject;
                // The selector starts inactive, so at first a slot shows only its background and
                // its join texts.
                selector.gameObject.SetActive(false);
                // The lobby needs public fields named controller1 to controller4 and controller1BG
                // to controller4BG. If one is missing, GetField returns null and SetValue throws.
                typeof(LobbyController).GetField("controller" + n).SetValue(lobby, selector);
                typeof(LobbyController).GetField("controller" + n + "BG").SetValue(lobby, bg);
            }
            lobby.HeaderText = Kit.Label("LobbyHeader", menu, "SELECT YOUR SIDE");
            // Transform.Find with a plain name searches only the direct children of the side
            // select group.
            lobby.PressStartOverlay = menu.Find("PressStart").gameObject;
            lobby.twoTeamsWarning = menu.Find("TwoTeamsWarning").GetComponent<CanvasGroup>();
            // Index 0 is blue and index 1 is red, in the same order as teamNames.
            lobby.teamColours = new[] { new Color(0.2f, 0.45f, 1f), new Color(1f, 0.2f, 0.2f) };
            lobby.teamNames = new[] { "BLUE TEAM", "RED TEAM" };
            lobby.selectedColour = Yellow;
            // The unselected colour is the same grey as each slot background set in the loop.
            lobby.UnselectedColour = new Color(0.2f, 0.2f, 0.2f, 0.5f);
            lobby.sfx = new AudioSource[4];
            Kit.Fill(lobby);
        }

        /// <summary>
        /// Creates a main menu button with its controller, animator and label, and returns its
        /// Button component.
        /// </summary>
        static Button MenuButton(string name, Transform parent, string text)
        {
            var go = Kit.Obj(name, parent, typeof(Button), typeof(EventTrigger), typeof(Animator), typeof(MenuButtonController));
            go.GetComponent<MenuButtonController>().textPurple = Purple;
            go.GetComponent<MenuButtonController>().textYellow = Yellow;
            // The label name is derived from the button name. For example, "PlayButton" gives
            // "PlayText". The label starts in Purple, the same colour given to the controller as
            // textPurple.
            Kit.Label(name.Replace("Button", "Text"), go.transform, text).color = Purple;
            return go.GetComponent<Button>();
        }

        /// <summary>An option row: a button with its title, its value text and arrows.</summary>
        static MatchOptionsButtonController Row(string name, Transform parent, string title, string value)
        {
            // Child names are derived from the row name. For example, "MusicVolume" gives
            // MusicVolumeTitle, MusicVolumeValue and MusicVolumeArrows. Only the value label is
            // kept, in row.text.
            var row = Kit.Obj(name, parent, typeof(Button), typeof(EventTrigger), typeof(MatchOptionsButtonController))
                .GetComponent<MatchOptionsButtonController>();
            Kit.Label(name + "Title", row.transform, title);
            row.text = Kit.Label(name + "Value", row.transform, value);
            row.selectedColour = Yellow;
            row.deselectedColour = White;
            row.arrows = Kit.Obj(name + "Arrows", row.transform, typeof(Animator));
            row.arrowsAnim = row.arrows.GetComponent<Animator>();
            row.leftArrow = Kit.Obj("LeftArrow", row.arrows.transform);
            row.rightArrow = Kit.Obj("RightArrow", row.arrows.transform);
            // The arrows start hidden. Their Animator is stored in arrowsAnim, and the left and
            // right arrows are children of them.
            row.arrows.SetActive(false);
            return Kit.Fill(row);
        }

        /// <summary>
        /// Creates an inactive panel. When text is null, as for Stats, no label is added.
        /// </summary>
        static GameObject Panel(string name, Transform parent, string text)
        {
            var panel = Kit.Obj(name, parent, typeof(RectTransform));
            if (text != null) Kit.Label(name + "Text", panel.transform, text);
            panel.SetActive(false);
            return panel;
        }

        /// <summary>
        /// Creates a sprite object and looks its sprite up by asset name through Kit.Asset.
        /// </summary>
        static GameObject Art(string name, Transform parent, string sprite)
        {
            var go = Kit.Obj(name, parent, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = Kit.Asset<UnityEngine.Sprite>(sprite);
            return go;
        }
    }
}

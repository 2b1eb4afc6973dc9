// The player stands in for the Unity engine's host: it loads the game's scenes and feeds them touches.
// Here it builds what the editor would have saved: the four levels, the prefabs and the assets the scripts
// load by path, with every public field wired as a loaded scene has it. Positions of GUI elements are in
// viewport units (0..1 of the 960 x 640 screen); art is blank.
using UnityEngine;

/// <summary>
/// Register hands Host the asset builder and one builder per level name. The level builders read
/// the prefab and asset fields that BuildAssets fills, so those must exist before any level is
/// built.
/// </summary>
public static class Levels
{
	/// <summary>
	/// Grey is the colour of visible panels, buttons and images; dark marks the side images, world
	/// dots and toggles' off layers.
	/// </summary>
	private static readonly Color c_grey = new Color(0.5f, 0.5f, 0.5f, 1f);
	private static readonly Color c_dark = new Color(0.25f, 0.25f, 0.25f, 1f);
	/// <summary>
	/// Each name becomes one prefab per world at a path such as "World 2/w2_castle"; teabag and
	/// grail also get TQTeabag.
	/// </summary>
	private static readonly string[] c_tiles = { "low_level", "mid_land", "tree", "mountain1", "mountain2", "mountain3",
		"mountain4", "castle", "balloon", "boat", "sleigh", "teabag", "grail" };

	// While true, objects made without a parent are prefab roots.
	private static bool s_prefabs;

	/// <summary>
	/// Set in BuildAssets; Label reads it for every text, so no label can be made before that.
	/// </summary>
	private static Font s_font;
	private static Material s_black;
	private static Material s_plain;
	private static Mesh s_plane;
	private static AudioClip s_music, s_click, s_grind, s_flip, s_walk;

	/// <summary>
	/// Prefab roots built once in BuildAssets and handed to scene components as prefab fields for
	/// them to instantiate.
	/// </summary>
	private static TQIntroManager s_introManager;
	private static TQSelectionLayer s_selectionLayer;
	private static GameObject s_cubePiece;
	private static TQIngamePause s_pauseScreen;
	private static TQIngameResults s_resultsScreen;

	/// <summary>
	/// Assets first, then the four scene names that Application.LoadLevel is called with.
	/// </summary>
	public static void Register()
	{
		Host.Build(BuildAssets);
		Host.RegisterLevel("splash", BuildSplash);
		Host.RegisterLevel("menu", BuildMenu);
		Host.RegisterLevel("loading", BuildLoading);
		Host.RegisterLevel("main_game", BuildMainGame);
	}

	#region Levels

	private static void BuildSplash()
	{
		// A full-screen grey image that GTSplashScreen keeps for its duration of 2.
		GUITexture logo = Image("splash_logo", null, 0.5f, 0.5f, 1, 1, c_grey);
		logo.gameObject.AddComponent<GTSplashScreen>().m_duration = 2;
	}

	private static void BuildMenu()
	{
		// The MainCamera tag makes this what Camera.main finds in the menu scene.
		Cam("Main Camera", null, new Vector3(0, 0, -10), true);
		// Alpha 1 starts the menu fully black.
		BlackScreen("black_screen", 1);
		MenuAudio();
		Obj("screen_loader", null, 0, 0, 0).AddComponent<TQScreenLoader>().m_introManagerPrefab = s_introManager;
	}

	private static void BuildLoading()
	{
		GameObject root = Obj("loading_screen", null, 0, 0, 0);
		TQLoadingScreen loading = root.AddComponent<TQLoadingScreen>();
		// The page sits at z 10, 30 units in front of the untagged page camera at z -20.
		loading.m_bgrLoading = Page(Obj("loading_page", root.transform, 0, 0, 10));
		loading.m_pageCamera = Cam("page_camera", null, new Vector3(0, 0, -20), false);
		loading.m_introManagerPrefab = s_introManager;
	}

	private static void BuildMainGame()
	{
		// The cube is built at the origin, so the camera starts 25 up and 75 back, looking at the
		// cube's centre.
		Cam("Main Camera", null, new Vector3(0, 25, 75), true).transform.LookAt(Vector3.zero);
		// Placed at z -10, below the other GUI elements built at z 0 and above.
		Image("Background Image", null, 0.5f, 0.5f, 1, 1, c_grey).transform.localPosition = new Vector3(0.5f, 0.5f, -10);
		MenuAudio();

		GameObject steveObj = Obj("Steve", null, 0, 0, 0);
		steveObj.AddComponent<MeshRenderer>().sharedMaterial = s_plain;
		// The collider lets raycasts hit Steve; TouchBegan selects him by comparing hit.transform
		// with his transform.
		steveObj.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
		steveObj.AddComponent<Animation>();
		// The looping steps clip belongs to Steve's own AudioSource.
		Sound(steveObj, s_walk, true);
		TQSteve steve = steveObj.AddComponent<TQSteve>();
		steve.m_walkTimePerTile = 0.5f;
		steve.m_rotationTime = 0.3f;

		GameObject cubeObj = Obj("cube", null, 0, 0, 0);
		Sound(cubeObj, s_grind, true);
		TQCube cube = cubeObj.AddComponent<TQCube>();
		cube.m_selectionLayerPrefab = s_selectionLayer;
		cube.m_cubePiece = s_cubePiece;
		// 10 matches the cube_piece prefab's scale of 10.
		cube.m_pieceSize = 10;
		cube.m_rotationTime = 0.4f;
		cube.m_steve = steve;

		TQGameController game = Obj("game_controller", null, 0, 0, 0).AddComponent<TQGameController>();
		game.m_cube = cube;
		game.m_steve = steve;
		game.m_btn_pause = Button<GTButton>("btn_pause", null, 0.06f, 0.92f, 0.08f, 0.1f, "Pause");
		// Alpha 0 starts the game screen clear; FadeToBlack fades it in under the pause and
		// results screens.
		game.m_blackScreen = BlackScreen("ingame_black_screen", 0);
		game.m_pauseScreenPrefab = s_pauseScreen;
		game.m_resultsScreenPrefab = s_resultsScreen;
		game.m_cameraSpeed = 0.3f;

		GameObject arrowObj = Obj("tutorial_arrow", null, 0, 0, 0);
		TQTutorialArrow arrow = arrowObj.AddComponent<TQTutorialArrow>();
		arrow.m_arrow = Obj("arrow", arrowObj.transform, 0, 0, 0);
		// The trail is a child of the arrow, so it follows the arrow as that moves.
		arrow.m_trailRenderer = Obj("trail", arrow.m_arrow.transform, 0, 0, 0).AddComponent<TrailRenderer>();
		arrow.m_movementTime = 1;
		arrow.m_speedMultiplier = 4;

		// Open, the scroll's top cap moves m_openWidth to the right of where it is built.
		GameObject scrollObj = Obj("tutorial_scroll", null, 0, 0, 0);
		TQTutorialScroll scroll = scrollObj.AddComponent<TQTutorialScroll>();
		// The three parts sit 0.02 apart left to right: bottom 0.06, middle 0.08, top 0.1, with
		// the text beginning at 0.12.
		scroll.m_scrollBottom = Image("scroll_bottom", scrollObj.transform, 0.06f, 0.74f, 0.04f, 0.16f, c_grey);
		scroll.m_scrollMiddle = Image("scroll_middle", scrollObj.transform, 0.08f, 0.74f, 0.04f, 0.12f, c_grey);
		scroll.m_scrollTop = Image("scroll_top", scrollObj.transform, 0.1f, 0.74f, 0.04f, 0.16f, c_grey);
		scroll.m_text = Label("scroll_text", scrollObj.transform, 0.12f, 0.74f, "");
		// This replaces the centring offset Label computed for the empty text, so later text
		// starts at its anchor, 10 pixels up.
		scroll.m_text.pixelOffset = new Vector2(0, 10);
		scroll.m_openWidth = 0.5f;
		scroll.m_slidingTime = 0.3f;
		scroll.m_openingTime = 0.3f;
		scroll.m_fadingTime = 0.3f;

		TQScriptController script = Obj("script_controller", null, 0, 0, 0).AddComponent<TQScriptController>();
		script.m_arrow = arrow;
		script.m_scroll = scroll;
	}

	#endregion

	#region Prefabs and assets

	private static void BuildAssets()
	{
		// While this is set, every Obj made without a parent is a prefab root; it is cleared at
		// the end, so the level builders make scene objects.
		s_prefabs = true;
		s_plain = Mat("mat_default", Color.white);
		s_black = Mat("mat_black", Color.black);
		// Registered so scripts can load it by path; s_plain is kept here only for the builders.
		Host.RegisterResource("Materials/mat_black", s_black);
		foreach(string font in new string[] { "Fondamento_Medium", "Fondamento_Large", "Coolvetica_Medium", "Coolvetica_Large" })
		{
			Font f = new Font();
			f.name = font;
			f.material = Mat(font + "_mat", Color.white);
			Host.RegisterResource("Fonts/" + font, f);
		}
		// Read back through Resources.Load, the way game scripts load fonts, rather than kept from
		// the loop.
		s_font = (Font)Resources.Load("Fonts/Fondamento_Medium");
		s_music = new AudioClip("music", 120);
		s_click = new AudioClip("click", 0.2f);
		s_grind = new AudioClip("grind", 0.5f);
		s_flip = new AudioClip("page_flip", 1);
		s_walk = new AudioClip("steps", 1);
		s_plane = Plane();
		// The story pages of the intros (Page_1..Page_9) and the outro (Page_999).
		foreach(int n in new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 999 })
		{
			Texture2D storyPage = new Texture2D(1, 1);
			storyPage.name = "Page_" + n;
			Host.RegisterResource("Textures/Storyboards/" + storyPage.name, storyPage);
		}

		for(int n = 1; n <= 2; n++)
		{
			// Every tile of a world shares this one material, which is also registered for loading
			// by path.
			Material shared = Mat("world" + n + "_shared_mat", Color.white);
			Host.RegisterResource("World " + n + "/Materials/world" + n + "_shared_mat", shared);
			foreach(string tile in c_tiles)
			{
				// Two worlds times 13 tiles make 26 tile prefabs; for example, n 1 and "tree" give
				// w1_tree at "World 1/w1_tree".
				GameObject go = Obj("w" + n + "_" + tile, null, 0, 0, 0);
				go.AddComponent<MeshRenderer>().sharedMaterial = shared;
				go.AddComponent<TQTile>();
				if(tile == "teabag" || tile == "grail")
				{
					go.AddComponent<TQTeabag>();
				}
				Host.RegisterResource("World " + n + "/" + go.name, go);
			}
		}

		s_selectionLayer = Obj("selection_layer", null, 0, 0, 0).AddComponent<TQSelectionLayer>();
		s_cubePiece = Obj("cube_piece", null, 0, 0, 0);
		// The scale of 10 matches m_pieceSize, so neighbouring pieces' colliders meet.
		s_cubePiece.transform.localScale = new Vector3(10, 10, 10);
		s_cubePiece.AddComponent<BoxCollider>();
		s_cubePiece.AddComponent<MeshRenderer>().sharedMaterial = s_black;
		s_cubePiece.AddComponent<TQCubePiece>();

		// One help prefab is shared by the pause and results screens, so it is built before both.
		TQIngameHelp help = HelpScreen();
		s_pauseScreen = PauseScreen(help);
		s_resultsScreen = ResultsScreen(help);
		s_introManager = IntroManager();
		MenuPages();
		s_prefabs = false;
	}

	private static void MenuPages()
	{
		// Five menu pages and the message box, each its own prefab root. They are linked to each
		// other by GameObject and then registered by path.
		TQMainMenu main = Obj("TQMainMenu", null, 0, 0, 0).AddComponent<TQMainMenu>();
		main.m_btn_start = Button<GTButton>("btn_start", main.transform, 0.5f, 0.5f, 0.3f, 0.12f, "Start");
		main.m_btn_options = Button<GTButton>("btn_options", main.transform, 0.5f, 0.32f, 0.3f, 0.12f, "Options");
		main.m_btn_facebook = Button<GTButton>("btn_facebook", main.transform, 0.9f, 0.1f, 0.14f, 0.1f, "Facebook");

		TQOptions options = Obj("TQOptions", null, 0, 0, 0).AddComponent<TQOptions>();
		options.m_btn_back = Button<GTButton>("btn_back", options.transform, 0.1f, 0.08f, 0.14f, 0.1f, "Back");
		options.m_btn_music = Toggle("btn_music", options.transform, 0.62f, "Music");
		options.m_btn_sfx = Toggle("btn_sfx", options.transform, 0.82f, "Sound");
		options.m_btn_reset = Button<GTButton>("btn_reset", options.transform, 0.72f, 0.62f, 0.36f, 0.12f, "Reset Stats");
		options.m_btn_tutorial = Button<GTButton>("btn_tutorial", options.transform, 0.72f, 0.45f, 0.36f, 0.12f, "Tutorial");
		options.m_btn_news = Button<GTButton>("btn_news", options.transform, 0.72f, 0.28f, 0.36f, 0.12f, "News");
		// These are the buttons' own label objects, so changing the text through the options also
		// relabels the buttons.
		options.m_txt_btnReset = options.m_btn_reset.m_text;
		options.m_txt_btnTutorial = options.m_btn_tutorial.m_text;
		options.m_txt_btnNews = options.m_btn_news.m_text;
		// The credits roll up from half their height below the page (TQCredits.Start).
		options.m_credits = Obj("credits", options.transform, 0, 0, 0).AddComponent<TQCredits>();
		options.m_credits.m_speed = 0.05f;
		options.m_credits.m_delay = 1;
		// A child of the credits object, so the text moves with it as it rolls.
		Label("txt_credits", options.m_credits.transform, 0.25f, 0.75f, "Credits\n\nGame design\nProgramming\nArt\nMusic");

		TQNews news = Obj("TQNews", null, 0, 0, 0).AddComponent<TQNews>();
		Image("news_panel", news.transform, 0.5f, 0.55f, 0.8f, 0.7f, c_grey);
		Label("txt_news", news.transform, 0.5f, 0.8f, "Check out our other game!");
		news.m_btn_exit = Button<GTButton>("btn_exit", news.transform, 0.35f, 0.1f, 0.16f, 0.1f, "Close");
		news.m_btn_getItNow = Button<GTButton>("btn_get_it_now", news.transform, 0.62f, 0.1f, 0.26f, 0.1f, "Get it now");

		TQTutorial tutorial = Obj("TQTutorial", null, 0, 0, 0).AddComponent<TQTutorial>();
		Image("tutorial_image", tutorial.transform, 0.5f, 0.55f, 0.8f, 0.7f, c_grey);
		tutorial.m_btn_back = Button<GTButton>("btn_back", tutorial.transform, 0.1f, 0.08f, 0.14f, 0.1f, "Back");

		TQLevelSelect levelSelect = LevelSelect();

		// Set only after every page exists, since the pages refer to one another in both
		// directions.
		main.m_optionsScreen = options.gameObject;
		main.m_levelSelectScreen = levelSelect.gameObject;
		options.m_mainMenuScreen = main.gameObject;
		options.m_newsScreen = news.gameObject;
		options.m_tutorialScreen = tutorial.gameObject;
		tutorial.m_optionsScreen = options.gameObject;
		levelSelect.m_mainMenuScreen = main.gameObject;

		GTUnityMessageBox box = Obj("GTUnityMessageBox", null, 0, 0, 0).AddComponent<GTUnityMessageBox>();
		Image("box_panel", box.transform, 0.5f, 0.55f, 0.6f, 0.4f, c_grey);
		box.m_text = Label("txt_message", box.transform, 0.5f, 0.65f, "");
		box.m_text.pixelOffset = new Vector2(-230, 20);
		box.m_btn_ok = Button<GTButton>("btn_ok", box.transform, 0.3f, 0.45f, 0.12f, 0.1f, "Ok");
		box.m_btn_cancel = Button<GTButton>("btn_cancel", box.transform, 0.46f, 0.45f, 0.12f, 0.1f, "Cancel");

		// The main menu and level select use the paths TQStateTracker keeps as constants, so
		// loading by those names finds these prefabs.
		Host.RegisterResource(TQStateTracker.c_mainMenuScreen, main.gameObject);
		Host.RegisterResource("Menus/TQOptions", options.gameObject);
		Host.RegisterResource("Menus/TQNews", news.gameObject);
		Host.RegisterResource("Menus/TQTutorial", tutorial.gameObject);
		Host.RegisterResource(TQStateTracker.c_levelSelectScreen, levelSelect.gameObject);
		Host.RegisterResource("Menus/GTUnityMessageBox", box.gameObject);
	}

	/// <summary>
	/// World disk and dots on the left, the level list scrolling in the right quarter (where a touch
	/// does not drag the worlds), from the top of the screen down.
	/// </summary>
	private static TQLevelSelect LevelSelect()
	{
		TQLevelSelect page = Obj("TQLevelSelect", null, 0, 0, 0).AddComponent<TQLevelSelect>();
		page.m_btn_back = Button<GTButton>("btn_back", page.transform, 0.1f, 0.08f, 0.14f, 0.1f, "Back");
		// Placeholder text that reads as stars won out of 75.
		page.m_starsText = Label("txt_stars", page.transform, 0.5f, 0.2f, "0/75");

		TQWorldSelector selector = Obj("world_selector", page.transform, 0, 0, 0).AddComponent<TQWorldSelector>();
		selector.m_dragThreshold = 0.1f;
		selector.m_worldTitle = Label("txt_world_title", selector.transform, 0.5f, 0.5f, "The Beginning");
		// Built without a parent, so during the prefab build it is a separate prefab root used as
		// the dot prefab.
		TQWorldDot dot = Image("world_dot", null, 0.5f, 0.38f, 0.02f, 0.03f, c_dark).gameObject.AddComponent<TQWorldDot>();
		dot.m_filler = Icon("dot_filler", dot.transform, 0, 0, 12, 12).gameObject;
		selector.m_dotPrefab = dot;
		// The left image sits lower than the centre one: the disk turns about a point below them.
		TQWorldSelectDisk disk = Obj("world_disk", selector.transform, 0, 0, 0).AddComponent<TQWorldSelectDisk>();
		disk.m_worldImageCenter = Image("world_image_center", disk.transform, 0.5f, 0.8f, 0.16f, 0.22f, c_grey);
		disk.m_worldImageLeft = Image("world_image_left", disk.transform, 0.3f, 0.74f, 0.14f, 0.2f, c_dark);
		disk.m_worldImageRight = Image("world_image_right", disk.transform, 0.7f, 0.74f, 0.14f, 0.2f, c_dark);
		disk.m_translationDuration = 0.5f;
		selector.m_disk = disk;
		page.m_worldSelector = selector;

		// At x 0.875 with a hit area 0.2 wide, the area spans 0.775 to 0.975 of the screen width.
		GTScrollView list = Obj("scroll_view", page.transform, 0.875f, 0.5f, 0).AddComponent<GTScrollView>();
		// The clear colour keeps the area invisible; Session.Screen skips images with alpha 0.
		list.m_hitArea = Image("scroll_hit_area", list.transform, 0, 0, 0.2f, 1, Color.clear);
		list.m_yMargin = 0.02f;
		list.m_xMargin = 0.04f;
		list.m_snapVelocity = 2;
		list.m_deselectButtonThreshold = 0.03f;
		page.m_scrollView = list;

		// A separate prefab root with its number label raised by (-10, 26) pixels and three stars
		// 30 pixels apart, 14 pixels below its centre.
		TQLevelButton button = Button<TQLevelButton>("level_button", null, 0.5f, 0.5f, 0.12f, 0.1f, "1");
		button.m_text.pixelOffset = new Vector2(-10, 26);
		button.m_star1 = Icon("star1", button.transform, -30, -14, 20, 20).gameObject;
		button.m_star2 = Icon("star2", button.transform, 0, -14, 20, 20).gameObject;
		button.m_star3 = Icon("star3", button.transform, 30, -14, 20, 20).gameObject;
		page.m_buttonPrefab = button;
		return page;
	}

	private static TQIntroManager IntroManager()
	{
		TQIntroManager intro = Obj("TQIntroManager", null, 0, 0, 0).AddComponent<TQIntroManager>();
		// The page is its own prefab root, not a child of the intro manager, and is handed over as
		// a prefab.
		intro.m_page = Page(Obj("page", null, 0, 0, 0));
		intro.m_btnSkip = Button<GTButton>("btn_skip", intro.transform, 0.9f, 0.08f, 0.14f, 0.1f, "Skip");
		// An untagged camera kept as a prefab, so it does not become Camera.main.
		intro.m_pageCamPrefab = Cam("page_camera", null, new Vector3(0, 0, -20), false).gameObject;
		intro.m_flipDistance = 100;
		intro.m_tapThreshold = 10;
		intro.m_autoFlipTime = 8;
		return intro;
	}

	private static TQIngameHelp HelpScreen()
	{
		TQIngameHelp help = Obj("TQIngameHelp", null, 0, 0, 0).AddComponent<TQIngameHelp>();
		help.m_image = Image("help_image", help.transform, 0.5f, 0.55f, 0.8f, 0.7f, c_grey);
		help.m_btn_back = Button<GTButton>("btn_back", help.transform, 0.5f, 0.1f, 0.2f, 0.1f, "Back");
		return help;
	}

	private static TQIngamePause PauseScreen(TQIngameHelp p_help)
	{
		TQIngamePause pause = Obj("TQIngamePause", null, 0, 0, 0).AddComponent<TQIngamePause>();
		Image("pause_panel", pause.transform, 0.5f, 0.5f, 0.6f, 0.9f, c_grey);
		pause.m_txtTitle = Label("txt_title", pause.transform, 0.5f, 0.88f, "Level 1");
		pause.m_star1 = Image("star1", pause.transform, 0.42f, 0.76f, 0.06f, 0.09f, c_grey).gameObject;
		pause.m_star2 = Image("star2", pause.transform, 0.5f, 0.76f, 0.06f, 0.09f, c_grey).gameObject;
		pause.m_star3 = Image("star3", pause.transform, 0.58f, 0.76f, 0.06f, 0.09f, c_grey).gameObject;
		pause.m_btn_back = Button<GTButton>("btn_continue", pause.transform, 0.5f, 0.6f, 0.3f, 0.1f, "Continue");
		pause.m_btn_reset = Button<GTButton>("btn_reset", pause.transform, 0.5f, 0.47f, 0.3f, 0.1f, "Reset");
		pause.m_btn_help = Button<GTButton>("btn_help", pause.transform, 0.5f, 0.34f, 0.3f, 0.1f, "Help");
		pause.m_btn_menu = Button<GTButton>("btn_menu", pause.transform, 0.5f, 0.21f, 0.3f, 0.1f, "Menu");
		pause.m_helpScreenPrefab = p_help;
		return pause;
	}

	private static TQIngameResults ResultsScreen(TQIngameHelp p_help)
	{
		TQIngameResults results = Obj("TQIngameResults", null, 0, 0, 0).AddComponent<TQIngameResults>();
		Transform t = results.transform;
		Image("results_panel", t, 0.5f, 0.5f, 0.8f, 0.9f, c_grey);
		results.m_txt_title = Label("txt_title", t, 0.5f, 0.9f, "Level 1 Cleared");
		// The stars fade in from transparent.
		Color hidden = new Color(0.5f, 0.5f, 0.5f, 0);
		results.m_star1 = Image("star1", t, 0.42f, 0.78f, 0.06f, 0.09f, hidden);
		results.m_star2 = Image("star2", t, 0.5f, 0.78f, 0.06f, 0.09f, hidden);
		results.m_star3 = Image("star3", t, 0.58f, 0.78f, 0.06f, 0.09f, hidden);
		results.m_txt_scoreTitle = Label("txt_score_title", t, 0.35f, 0.64f, "Score");
		results.m_txt_score = Label("txt_score", t, 0.65f, 0.64f, "0");
		results.m_txt_timeTitle = Label("txt_time_title", t, 0.35f, 0.54f, "Time");
		results.m_txt_time = Label("txt_time", t, 0.65f, 0.54f, "0:00");
		results.m_txt_rotationsTitle = Label("txt_rotations_title", t, 0.35f, 0.44f, "Rotations");
		results.m_txt_rotations = Label("txt_rotations", t, 0.65f, 0.44f, "0");
		results.m_txt_movesTitle = Label("txt_moves_title", t, 0.35f, 0.34f, "Moves");
		results.m_txt_moves = Label("txt_moves", t, 0.65f, 0.34f, "0");
		results.m_btn_reset = Button<GTButton>("btn_reset", t, 0.25f, 0.15f, 0.2f, 0.1f, "Reset");
		results.m_btn_menu = Button<GTButton>("btn_menu", t, 0.5f, 0.15f, 0.2f, 0.1f, "Menu");
		results.m_btn_back = Button<GTButton>("btn_continue", t, 0.75f, 0.15f, 0.2f, 0.1f, "Continue");
		results.m_scoreCountTime = 1;
		results.m_starFadeTime = 0.5f;
		// An empty object serving as the sparkle prefab, placed with m_sparcleOffset.
		results.m_sparclePrefab = Obj("sparkle", null, 0, 0, 0);
		results.m_sparcleOffset = new Vector3(0, 0, 40);
		// A child of the results screen, so each instantiated results screen has its own particle
		// camera 50 units back.
		results.m_particleCam = Cam("particle_camera", t, new Vector3(0, 0, -50), false);
		results.m_helpScreenPrefab = p_help;
		return results;
	}

	#endregion

	#region Makers

	/// <summary>
	/// A new object at local (x, y, z) under p_parent, with no rotation and unit local scale; without a
	/// parent a scene root, or a prefab root while the prefabs are built.
	/// </summary>
	private static GameObject Obj(string p_name, Transform p_parent, float x, float y, float z)
	{
		// Only parentless objects become prefabs, so children of a prefab are ordinary objects
		// under it.
		GameObject go = (p_parent == null && s_prefabs) ? Host.CreatePrefab(p_name) : new GameObject(p_name);
		// The parent is set before the local values, so position, rotation and scale are relative
		// to it.
		go.transform.parent = p_parent;
		go.transform.localPosition = new Vector3(x, y, z);
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>
	/// A GUITexture centred at (x, y), w x h of the screen (its local scale), no pixel inset.
	/// </summary>
	private static GUITexture Image(string p_name, Transform p_parent, float x, float y, float w, float h, Color p_color)
	{
		GameObject go = Obj(p_name, p_parent, x, y, 0);
		// The scale is the texture's size in viewport units; for example, w 0.3 and h 0.12 on 960
		// x 640 give 288 x 76.8 pixels.
		go.transform.localScale = new Vector3(w, h, 1);
		GUITexture image = go.AddComponent<GUITexture>();
		image.texture = new Texture2D(1, 1);
		image.color = p_color;
		return image;
	}

	/// <summary>
	/// A GUITexture of w x h pixels centred (dx, dy) pixels from its parent's position (scale 0, placed
	/// by its pixel inset), for images on a scaled parent.
	/// </summary>
	private static GUITexture Icon(string p_name, Transform p_parent, float dx, float dy, float w, float h)
	{
		// z 1 draws icons above images at z 0 and below labels at z 2.
		GameObject go = Obj(p_name, p_parent, 0, 0, 1);
		go.transform.localScale = new Vector3(0, 0, 1);
		GUITexture image = go.AddComponent<GUITexture>();
		image.texture = new Texture2D(1, 1);
		image.color = c_grey;
		// For example, dx -30, dy -14 and 20 x 20 give an inset of (-40, -24, 20, 20), centred 30
		// pixels left of and 14 below the parent.
		image.pixelInset = new Rect(dx - w / 2, dy - h / 2, w, h);
		return image;
	}

	/// <summary>
	/// A GUIText centred on (x, y) (10 x 20 pixels a character), with its own copy of the font material.
	/// </summary>
	private static GUIText Label(string p_name, Transform p_parent, float x, float y, string p_text)
	{
		// z 2 puts text above the images and icons it labels.
		GUIText label = Obj(p_name, p_parent, x, y, 2).AddComponent<GUIText>();
		label.text = p_text;
		label.font = s_font;
		// A copy, so recolouring one label's material leaves the shared font material and other
		// labels unchanged.
		label.material = new Material(s_font.material);
		label.alignment = TextAlignment.Center;
		Rect rect = label.GetScreenRect();
		// The rect is measured before the offset is applied. For example, "Ok" is 2 characters, so
		// 20 x 20 pixels, giving an offset of (-10, 10) that centres it on (x, y).
		label.pixelOffset = new Vector2(rect.width / -2, rect.height / 2);
		return label;
	}

	/// <summary>
	/// A button whose background is its own GUITexture (w x h of the screen) with its text as a child.
	/// </summary>
	private static T Button<T>(string p_name, Transform p_parent, float x, float y, float w, float h, string p_text) where T : GTButton
	{
		GUITexture background = Image(p_name, p_parent, x, y, w, h, c_grey);
		T button = background.gameObject.AddComponent<T>();
		button.m_background = background;
		// The default image is the background's own blank texture; the pressed image is a separate
		// blank texture.
		button.m_imgDefault = (Texture2D)background.texture;
		button.m_imgPressed = new Texture2D(1, 1);
		// Local (0, 0) under the background puts the label at the button's centre.
		button.m_text = Label(p_name + "_text", background.transform, 0, 0, p_text);
		return button;
	}

	/// <summary>
	/// An on/off button in the options' top row; its off layer covers the background and takes the touches.
	/// </summary>
	private static GTToggleButton Toggle(string p_name, Transform p_parent, float x, string p_text)
	{
		// Toggles share the top row at y 0.85 and differ only in x.
		GTToggleButton toggle = Button<GTToggleButton>(p_name, p_parent, x, 0.85f, 0.14f, 0.12f, p_text);
		// A local scale of 1 x 1 under the button's w x h scale makes the off layer exactly cover
		// the button.
		toggle.m_toggleLayer = Image(p_name + "_off", toggle.transform, 0, 0, 1, 1, c_dark);
		toggle.m_toggleDelay = 0.3f;
		return toggle;
	}

	private static GTFadeToBlack BlackScreen(string p_name, float p_alpha)
	{
		GUITexture image = Image(p_name, null, 0.5f, 0.5f, 1, 1, new Color(0, 0, 0, p_alpha));
		// z 10 draws it above every other GUI element built here, so it can cover menus and game
		// controls.
		image.transform.localPosition = new Vector3(0.5f, 0.5f, 10);
		GTFadeToBlack fade = image.gameObject.AddComponent<GTFadeToBlack>();
		fade.m_defaultSpeed = 0.5f;
		return fade;
	}

	private static void MenuAudio()
	{
		GameObject go = Obj("menu_audio", null, 0, 0, 0);
		Sound(go, s_music, true);
		TQMenuAudio audio = go.AddComponent<TQMenuAudio>();
		audio.m_click = s_click;
		audio.m_grind = s_grind;
	}

	private static AudioSource Sound(GameObject p_go, AudioClip p_clip, bool p_loop)
	{
		AudioSource source = p_go.AddComponent<AudioSource>();
		source.clip = p_clip;
		source.loop = p_loop;
		return source;
	}

	private static Camera Cam(string p_name, Transform p_parent, Vector3 p_position, bool p_isMain)
	{
		GameObject go = Obj(p_name, p_parent, p_position.x, p_position.y, p_position.z);
		if(p_isMain)
		{
			// Camera.main finds the camera by this tag, and Session.Screen and the game
			// controller's raycasts rely on it.
			go.tag = "MainCamera";
		}
		return go.AddComponent<Camera>();
	}

	private static Material Mat(string p_name, Color p_color)
	{
		// Each material gets its own name and colour; tiles and fonts share them through the
		// fields and registrations above.
		Material material = new Material();
		material.name = p_name;
		material.color = p_color;
		return material;
	}

	/// <summary>
	/// A flipping page on p_go: front and back share the plane mesh, and a sound plays while it flips.
	/// </summary>
	private static GTFlippingPage Page(GameObject p_go)
	{
		GTFlippingPage page = p_go.AddComponent<GTFlippingPage>();
		// Both sides use the shared plane and the plain material; GTFlippingPage decides which
		// side shows.
		page.m_frontSide = PageSide("front", p_go.transform);
		page.m_backSide = PageSide("back", p_go.transform);
		page.m_flipTime = 1;
		Sound(p_go, s_flip, false);
		return page;
	}

	private static GameObject PageSide(string p_name, Transform p_parent)
	{
		GameObject go = Obj(p_name, p_parent, 0, 0, 0);
		go.AddComponent<MeshFilter>().sharedMesh = s_plane;
		go.AddComponent<MeshRenderer>().sharedMaterial = s_plain;
		return go;
	}

	/// <summary>
	/// The engine's 10 x 10 plane: 11 x 11 vertices from -5 to 5 on XZ, uv 0..1, two triangles a cell.
	/// </summary>
	private static Mesh Plane()
	{
		// 11 x 11 = 121 vertices; 10 x 10 cells with 2 triangles of 3 indices each make 600
		// indices.
		Vector3[] vertices = new Vector3[121];
		Vector2[] uv = new Vector2[121];
		int[] triangles = new int[600];
		for(int z = 0; z <= 10; z++)
		{
			for(int x = 0; x <= 10; x++)
			{
				// Vertex index z * 11 + x. For example, x 10 and z 0 give index 10 at (5, 0, -5)
				// with uv (1, 0).
				vertices[z * 11 + x] = new Vector3(x - 5, 0, z - 5);
				uv[z * 11 + x] = new Vector2(x / 10f, z / 10f);
			}
		}
		int t = 0;
		for(int z = 0; z < 10; z++)
		{
			for(int x = 0; x < 10; x++)
			{
				int a = z * 11 + x;
				// For a = 0, the two triangles are (0, 11, 1) and (1, 11, 12); vertex 11 is one
				// row up in z at (-5, 0, -4).
				int[] cell = { a, a + 11, a + 1, a + 1, a + 11, a + 12 };
				cell.CopyTo(triangles, t);
				t += 6;
			}
		}
		Mesh mesh = new Mesh();
		mesh.name = "Plane";
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		// Normals and bounds are computed from the vertex data above, so they are set after the
		// vertices and triangles.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	#endregion
}

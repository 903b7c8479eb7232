// The scene files' part: scene_Launch and scene_Game built in code, with the objects the scripts
// look up or have set in the inspector, their inspector values, prefabs, placeholder art (blank
// sprites, silent named clips), clip lengths and animation events, layers and tags.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds both scenes from code through the helpers at the end of the class. Each scene builder
/// runs only once Register has handed it to Engine, and each one names the layers again before it
/// creates any object.
/// </summary>
public static class Scenes
{
	/// <summary>Where the level files are (src/Game.csproj copies them next to the program).</summary>
	public static string LevelsFolder = Path.Combine(System.AppContext.BaseDirectory, "Levels");

	public static void Register()
	{
		// These string keys are the names used to load a scene. Host loads the first scene by its
		// default argument "scene_Launch", so a key renamed here must be renamed there too.
		Engine.RegisterScene("scene_Launch", BuildLaunch);
		Engine.RegisterScene("scene_Game", BuildGame);
	}

	// Project settings: layer names (tags are free strings here).
	static void SetLayers()
	{
		// The layer number is the array index. Null entries are skipped, so layers 3, 6 and 7 get
		// no name, and this puts Birds at 8, SpeedBird at 9, Ground at 10, Pingu at 11 and Items
		// at 12.
		string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Birds", "SpeedBird", "Ground", "Pingu", "Items", "ItemsRB", "ShadowReceiver" };
		for (int i = 0; i < names.Length; i++) if (names[i] != null) LayerMask.SetLayerName(i, names[i]);
	}

	// ---- scene_Launch -----------------------------------------------------------------------

	static void BuildLaunch()
	{
		// Must run before any LayerMask.NameToLayer call in the build. Otherwise those names do
		// not resolve to the layers set here.
		SetLayers();
		// made first so that its Awake (which makes the persistence handler) runs first
		LaunchController launch = Obj("LaunchController", null).AddComponent<LaunchController>();
		launch.eternalFlamePrefab = PersistencePrefab();

		UIManager ui = MakeUI(out GameObject uiRoot);
		// Only this scene tags its UI camera; scene_Game tags GameCamera instead.
		ui.uiCameras[0].camera.tag = "MainCamera";	// the launch scene's only camera
		UIPanelManager panels = Obj("Panels", uiRoot).AddComponent<UIPanelManager>();
		GameObject p = panels.gameObject;

		// main menu
		UIPanel main = Panel(p, "MainMenuPanel");
		MainScreenPanelHandler mainCtrl = main.gameObject.AddComponent<MainScreenPanelHandler>();
		Text(main.gameObject, "Title", "FLYING PENGUIN", 0, 250);
		Text(main.gameObject, "PlayerNameLabel", "PLAYER:", -200, 150);
		// The same field is handed to both the menu handler and the launch controller, at 299 and
		// 347.
		UITextField nameField = Control<UITextField>(main.gameObject, "PlayerNameField", "", null, null, 0, 150);
		Button(main.gameObject, "EditButton", "EDIT", launch, "OnPlayerEditPressed", 200, 150);
		Button(main.gameObject, "PlayButton", "PLAY", launch, "OnStartGamePressed", 0, 60);
		Button(main.gameObject, "HighScoresButton", "HIGHSCORES", launch, "OnHighScoresPressed", 0, 0);
		Button(main.gameObject, "AboutButton", "ABOUT", launch, "OnAboutPressed", 0, -60);
		Button(main.gameObject, "HelpButton", "HELP", launch, "OnHelpPressed", 0, -120);
		// Look prints StateName in brackets, so with the state names below the toggle reads "[On]"
		// or "[Off]".
		UIStateToggleBtn music = Control<UIStateToggleBtn>(main.gameObject, "MusicToggle", "MUSIC", launch, "OnMusicOnOffButtonPressed", -300, -250);
		music.stateNames = new string[] { "On", "Off" };
		Button(main.gameObject, "WebsiteButton", "WEBSITE", launch, "OnOpenGameWebsitePressed", 300, -250);
		// The name QuitButton is used again on the score, about and help panels. Host's press
		// walks the scene objects and skips any that are not active in the hierarchy.
		UIButton quit = Button(main.gameObject, "QuitButton", "QUIT", mainCtrl, "OnQuitPressed", 0, -250);
		// the lite build: its banner is the label of the get-full-version button, which only the
		// lite build has (LiteVersionDisabler); no main-menu control is full-version only
		LiteVersionHandler lite = Obj("LiteVersion", main.gameObject, 300, 200).AddComponent<LiteVersionHandler>();
		lite.isFullVersion = false;
		lite.liteLevelCountLimit = 2;
		// An empty array, not null, so code that loops over the full-version controls finds
		// nothing to do.
		lite.fullVersionControls = new AutoSpriteControlBase[0];
		// Its text is empty, so Look shows no label for it; the banner text goes through its
		// SpriteText, which is stored at 297.
		UIButton full = Button(lite.gameObject, "GetFullVersionButton", "", launch, "OnGuiGetFullVersionPressed");
		full.gameObject.AddComponent<LiteVersionDisabler>();
		lite.bannerSpriteText = full.spriteText;
		mainCtrl.masterCtrl = launch;
		mainCtrl.playerNameTextField = nameField;
		mainCtrl.messagePanelPrefab = MessagePanelPrefab();
		mainCtrl.exitButton = quit;

		// loading screen
		Text(Panel(p, "guiLoadingScreenPanel").gameObject, "LoadingText", "LOADING...");

		// high scores
		UIPanel scores = Panel(p, "ScorePanel");
		ScorePanelHandler scoreCtrl = scores.gameObject.AddComponent<ScorePanelHandler>();
		scoreCtrl.masterCtrl = launch;
		scoreCtrl.headerText = Text(scores.gameObject, "HeaderText", "", 0, 250);
		scoreCtrl.listText = Text(scores.gameObject, "ListText", "", -200, 0);
		scoreCtrl.topListText = Text(scores.gameObject, "TopListText", "", 200, 0);
		scoreCtrl.statusText = Text(scores.gameObject, "StatusText", "", 0, -200);
		Button(scores.gameObject, "LocalButton", "LOCAL", scoreCtrl, "OnLocalPressed", -200, -250);
		Button(scores.gameObject, "OnlineButton", "ONLINE", scoreCtrl, "OnOnlinePressed", 0, -250);
		Button(scores.gameObject, "QuitButton", "BACK", scoreCtrl, "OnQuitPressed", 200, -250);

		// about, with its sub-pages
		UIPanel about = Panel(p, "AboutPanel");
		AboutPanelHandler aboutCtrl = about.gameObject.AddComponent<AboutPanelHandler>();
		aboutCtrl.masterCtrl = launch;
		aboutCtrl.headerText = Text(about.gameObject, "HeaderText", "", 0, 250);
		aboutCtrl.bodyText = Text(about.gameObject, "BodyText", "", 0, 100);
		UIPanelManager aboutPages = Obj("Pages", about.gameObject).AddComponent<UIPanelManager>();
		// Each page text sits in its own page panel below the pager, not in the AboutPanel's
		// BodyText.
		string[] aboutTexts = { "Credits: code, art and sound by the studio.", "Thanks for playing!\nFlying Penguin is a remake of a classic." };
		for (int i = 0; i < aboutTexts.Length; i++)
			Text(Panel(aboutPages.gameObject, "AboutPage" + (i + 1)).gameObject, "PageText", aboutTexts[i], 0, -80);
		// GetChild(0) is AboutPage1 because the loop above creates the pages in order under Pages.
		aboutPages.initialPanel = aboutPages.transform.GetChild(0).GetComponent<UIPanel>();
		AddPagerButtons(about.gameObject, aboutCtrl);

		// help: four pages
		UIPanel help = Panel(p, "HelpPanel");
		HelpPanelHandler helpCtrl = help.gameObject.AddComponent<HelpPanelHandler>();
		helpCtrl.masterCtrl = launch;
		UIPanelManager helpPages = Obj("Pages", help.gameObject).AddComponent<UIPanelManager>();
		// Both arrays have length 4 and must match the loop bound below, which fills index i from
		// HelpPage(i+1).
		helpCtrl.headerSpriteTexts = new SpriteText[4];
		helpCtrl.bodySpriteTexts = new SpriteText[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject page = Panel(helpPages.gameObject, "HelpPage" + (i + 1)).gameObject;
			helpCtrl.headerSpriteTexts[i] = Text(page, "HeaderText", "", 0, 250);
			helpCtrl.bodySpriteTexts[i] = Text(page, "BodyText", "", 0, 50);
		}
		helpPages.initialPanel = helpPages.transform.GetChild(0).GetComponent<UIPanel>();
		AddPagerButtons(help.gameObject, helpCtrl);

		launch.playerTextField = nameField;
		launch.panelManager = panels;
		launch.mainMenuPanel = main;
		launch.musicOnOffButton = music;
	}

	/// <summary>
	/// Each button calls its method by name as a string on ctrl. The compiler does not check these
	/// names, so any handler passed here needs OnBackwardPressed, OnForwardPressed and
	/// OnQuitPressed.
	/// </summary>
	static void AddPagerButtons(GameObject panel, MonoBehaviour ctrl)
	{
		Button(panel, "BackwardButton", "<", ctrl, "OnBackwardPressed", -300, -250);
		Button(panel, "ForwardButton", ">", ctrl, "OnForwardPressed", 300, -250);
		Button(panel, "QuitButton", "BACK", ctrl, "OnQuitPressed", 0, -250);
	}

	// ---- scene_Game -------------------------------------------------------------------------

	static void BuildGame()
	{
		SetLayers();
		// Resolves to 12 only because SetLayers ran just before.
		int items = LayerMask.NameToLayer("Items");
		// Sorted by file name. With no level files the array is empty and both level fields below
		// become null.
		TextAsset[] levels = LevelAssets();

		// the controller first: it finds or makes the persistence handler before the others wake
		GameObject gcGo = Obj("GameController", null);
		// Wind loop on the controller's object; like every Audio source here it does not play on
		// awake.
		Audio(gcGo, Sound("wind_loop", 4f), true);
		LevelHandler levelCtrl = gcGo.AddComponent<LevelHandler>();
		// Added after LevelHandler on the same object.
		GameController gc = gcGo.AddComponent<GameController>();
		gc.worldZPos = 0f;
		gc.useLazyItemSpawning = true;		// the level's items appear as the camera nears them
		gc.eternalFlamePrefab = PersistencePrefab();
		gc.levelInfo = levels.Length > 0 ? levels[0] : null;
		// With exactly one level file, levelInfoX falls back to the same asset as levelInfo.
		gc.levelInfoX = levels.Length > 1 ? levels[1] : gc.levelInfo;
		gc.birdSounds = Sounds("bird_startle", "bird_struggle", "bird_flap", "bird_land");

		// the lite build (the persistence handler reads it when it is made in this scene)
		LiteVersionHandler lite = Obj("LiteVersion", null).AddComponent<LiteVersionHandler>();
		lite.isFullVersion = false;
		lite.liteLevelCountLimit = 2;
		lite.fullVersionControls = new AutoSpriteControlBase[0];

		// prefabs
		GameObject shadow = ShadowPrefab("DropShadow");
		gc.birdDropShadowPrefab = ShadowPrefab("BirdDropShadow");
		// The grave sits 0.15 up so its 0.3-high sprite rests on y = 0.
		GameObject grave = Obj("PinguGrave", null, 0, 0.15f);
		Sprite(grave, 0.25f, 0.3f);
		Engine.MakePrefab(grave);
		gc.pinguDeathPrefab = grave;
		gc.birdPrefab = BirdPrefab("Bird", "Birds", false);
		// Same as the bird prefab but on layer SpeedBird, with a TurboHandler added as well.
		gc.turboBirdPrefab = BirdPrefab("TurboBird", "SpeedBird", true);
		levelCtrl.itemPrefabs = ItemPrefabs(items);

		// the ground: a row of tiles under y = 0
		for (int i = 0; i < 3; i++)
		{
			// x = -5 + 10·i gives -5, 5 and 15. With width 10 the tiles cover x from -10 to 20,
			// and y = -0.5 with height 1 puts each tile's top at y = 0.
			GameObject tile = Obj("GroundTile" + (i + 1), null, -5f + 10f * i, -0.5f);
			// The IcePlatform item carries the same tag.
			tile.tag = "Thrower";
			tile.layer = LayerMask.NameToLayer("Ground");
			Sprite(tile, 10f, 1f);
			BoxCollider box = tile.AddComponent<BoxCollider>();
			box.size = new Vector3(10f, 1f, 2f);
			box.isTrigger = true;
			TileHandler th = tile.AddComponent<TileHandler>();
			th.tileWidth = 10f;
			// Equals the loop count, so each tile knows the row holds three tiles of width 10.
			th.tileCount = 3;
		}

		// the yeti; its club passes the hit point 0.15 s into the swing
		GameObject yeti = Obj("Yeti", null, 0f, 0.5f, 0.1f);
		Sprite(yeti, 0.8f, 1f);
		SpriteAnim(yeti, AClip("Idle", 1f, true), AClip("Prepare", 0.5f, false),
			AClip("ClubSwing", 0.4f, false, "OnClubHitCheck", 0.15f));
		Audio(yeti);
		GameObject hitPoint = Obj("HitPoint", yeti, 0.35f, 0.1f, -0.1f);	// world (0.35, 0.6, 0)
		YetiHandler yetiCtrl = yeti.AddComponent<YetiHandler>();
		yetiCtrl.hitPoint = hitPoint.transform;
		yetiCtrl.hitRangeHalf = 0.25f;
		yetiCtrl.sounds = Sounds("yeti_prepare", "yeti_swing", "yeti_missed", "yeti_hit_bad", "yeti_hit_ok", "yeti_hit_perfect");

		// the penguin, standing above the hit point
		GameObject pingu = Obj("Pingu", null, 0.35f, 1f, 0f);
		pingu.tag = "Pingu";
		pingu.layer = LayerMask.NameToLayer("Pingu");
		GameObject pinguSprite = Obj("Sprite", pingu);
		Sprite(pinguSprite, 0.3f, 0.3f);
		exSpriteAnimation pinguAnim = SpriteAnim(pinguSprite,	// in PinguHandler.animTag order
			AClip("Idle", 1f, true), AClip("Prepare", 0.8f, false, "OnReadyAnimDone"),
			AClip("Jump", 0.2f, false, "OnJumpOffAnimDone"), AClip("JumpFall", 0.5f, true),
			AClip("Fly", 0.5f, true), AClip("Land", 0.5f, true), AClip("LandSlide", 0.5f, false),
			AClip("LandRoll", 0.5f, true), AClip("CrashSideView", 0.5f, false), AClip("CrashFly", 0.5f, true));
		pinguSprite.AddComponent<PinguAnimEventHandler>();
		GameObject cushion = Obj("AirCushion", pingu, 0f, -0.15f);
		exSprite cushionSprite = Sprite(cushion, 0.3f, 0.1f);
		// Look's world listing skips TrailRenderer, so the trail never shows up there.
		Obj("Trail", pingu).AddComponent<TrailRenderer>().time = 0.5f;
		Rigidbody rb = pingu.AddComponent<Rigidbody>();
		rb.mass = 1.8f;
		rb.drag = 0.1f;
		// Gravity is off and rotation is frozen; any fall must come from code that moves the body.
		rb.useGravity = false;
		rb.constraints = RigidbodyConstraints.FreezeRotation;
		CapsuleCollider cap = pingu.AddComponent<CapsuleCollider>();
		cap.radius = 0.08f;
		cap.height = 0.3f;
		// Direction 1 is the Y axis, so the 0.3 height runs vertically; radius 0.08 makes it 0.16
		// wide.
		cap.direction = 1;
		cap.isTrigger = true;
		Audio(pingu);
		PinguHandler pinguCtrl = pingu.AddComponent<PinguHandler>();
		pinguCtrl.spriteAnim = pinguAnim;
		pinguCtrl.sailingSprite = cushionSprite;
		pinguCtrl.dropShadowPrefab = shadow;
		pinguCtrl.signPostPrefab = SignPostPrefab();
		pinguCtrl.sounds = Sounds("pingu_ready", "pingu_launch", "pingu_land", "pingu_crash", "pingu_bounce", "pingu_roll", "pingu_flap", "pingu_flap_ready");

		// the game camera: perspective, at z < 0 looking along +z at the world plane z = 0
		GameObject camGo = Obj("GameCamera", null, 0.8f, 1.2f, -3.5f);
		camGo.tag = "MainCamera";
		camGo.AddComponent<Camera>().fieldOfView = 60f;
		Animation intro = camGo.AddComponent<Animation>();
		intro.playAutomatically = false;
		AnimationClip introClip = new AnimationClip { name = "CameraIntro", length = 3f, wrapMode = WrapMode.Once };
		// The event time equals the clip length (3 s), so OnIntroFinished fires as the intro ends;
		// playAutomatically is off, so something must start the clip.
		introClip.AddEvent(new AnimationEvent { time = 3f, functionName = "OnIntroFinished" });
		intro.AddClip(introClip, introClip.name);
		intro.clip = introClip;
		GameCameraHandler camCtrl = camGo.AddComponent<GameCameraHandler>();
		camCtrl.minZoomPos = -3.5f;
		camCtrl.maxZoomPos = -5f;
		camCtrl.minY = 1f;
		camCtrl.maxY = 2.5f;
		camCtrl.targetOffset = new Vector3(1.5f, 0f, 0f);

		// the GUI
		MakeUI(out GameObject uiRoot);
		// A direct child of the UI root and not in a panel, so Look lists it under hud once its
		// text is not empty.
		gc.debugGUIText = Text(uiRoot, "DebugText", "", -400, 280);
		GameObject guiGo = Obj("GameGUI", uiRoot);
		GameGUIHandler gui = guiGo.AddComponent<GameGUIHandler>();
		gc.gameGui = gui;
		// Index 0, menu_loop, is reused at 494 as the master panel's looping clip, so reordering
		// this list changes that loop.
		gui.guiSounds = Sounds("menu_loop", "click", "clock_tick", "level_won", "level_lost");
		GameObject hud = Obj("HUD", guiGo);
		gui.guiLevelNameDisplay = Text(hud, "LevelNameText", "", 0, 290);
		gui.guiDistanceText = Text(hud, "DistanceText", "", -350, 290);
		gui.guiScoreText = Text(hud, "BonusText", "", -350, 260);
		gui.guiTimeText = Text(hud, "TimeText", "", 350, 290);
		// Each group carries the position and its text sits at the group's origin, so Look lists
		// the text under the group's offset.
		gui.guiCoinsText = Text(Obj("CoinsGroup", hud, -100, 250), "CoinsText", "");
		gui.guiPingusText = Text(Obj("PingusGroup", hud, 0, 250), "PingusText", "");
		gui.guiTreasuresText = Text(Obj("TreasuresGroup", hud, 100, 250), "TreasuresText", "");
		gui.guiFlapWingsSprite = Sprite(Obj("FlapWingsIcon", hud, -430, -280), 40f, 40f);
		UIStateToggleBtn pause = Control<UIStateToggleBtn>(hud, "PauseButton", "PAUSE", gui, "OnPauseButtonPressed", 430, 280);
		pause.stateNames = new string[] { "Unpaused", "Paused" };
		gui.guiPauseButton = pause;
		UIPanel master = Panel(guiGo, "MasterPanel");
		Audio(master.gameObject, gui.guiSounds[0], true);
		gui.guiMasterPanel = master;
		// Added to a child of MasterPanel, so it belongs to that panel in Look's grouping.
		gui.panelBackdrop = Obj("Backdrop", master.gameObject).AddComponent<SimpleSprite>();

		GameObject pm = Obj("Panels", guiGo).AddComponent<UIPanelManager>().gameObject;
		// level select
		UIPanel select = Panel(pm, "LevelSelectPanel");
		LevelSelectPanelHandler selectCtrl = select.gameObject.AddComponent<LevelSelectPanelHandler>();
		Text(select.gameObject, "HeaderText", "SELECT LEVEL", 0, 250);
		Button(select.gameObject, "BackButton", "BACK", selectCtrl, "OnBackPressed", 0, -250);
		selectCtrl.guiCtrl = gui;
		// Each call to LevelButtonPrefab builds a new prefab.
		selectCtrl.levelButtonPrefab = LevelButtonPrefab();
		// level detail
		UIPanel detail = Panel(pm, "LevelDetailPanel");
		LevelDetailPanelHandler detailCtrl = detail.gameObject.AddComponent<LevelDetailPanelHandler>();
		GameObject d = detail.gameObject;
		detailCtrl.guiCtrl = gui;
		detailCtrl.levelNameText = Text(d, "LevelNameText", "", 0, 250);
		detailCtrl.descriptionText = Text(d, "DescriptionText", "", 0, 180);
		detailCtrl.pingusToPickText = Text(d, "PingusToPickText", "", 0, 100);
		detailCtrl.coinsToPickText = Text(d, "CoinsToPickText", "", 0, 70);
		detailCtrl.treasuresToPickText = Text(d, "TreasuresToPickText", "", 0, 40);
		detailCtrl.timeLimitText = Text(d, "TimeLimitText", "", 0, 10);
		detailCtrl.highScoreText = Text(d, "HighScoreText", "", 0, -60);
		detailCtrl.totalScoreText = Text(d, "TotalScoreText", "", 0, -90);
		Button(d, "PlayButton", "PLAY", detailCtrl, "OnPlayPressed", 150, -250);
		Button(d, "BackButton", "BACK", detailCtrl, "OnBackPressed", -150, -250);
		// The select panel reaches the detail panel through this link, and the GUI handler holds
		// it too at 522.
		selectCtrl._detailPanelCtrl = detailCtrl;
		gui.levelDetailPanelCtrl = detailCtrl;
		// level result
		UIPanel result = Panel(pm, "LevelResultPanel");
		LevelResultPanelHandler resultCtrl = result.gameObject.AddComponent<LevelResultPanelHandler>();
		GameObject r = result.gameObject;
		resultCtrl.guiCtrl = gui;
		resultCtrl.levelNameText = Text(r, "LevelNameText", "", 0, 250);
		resultCtrl.resultScoreText = Text(r, "ScoreText", "", 0, 180);
		resultCtrl.highScoreText = Text(r, "HighScoreText", "", 0, 150);
		resultCtrl.totalScoreText = Text(r, "TotalScoreText", "", 0, 120);
		resultCtrl.headerText = Text(r, "HeaderText", "", 0, 50);
		resultCtrl.nextLevelNameText = Text(r, "NextLevelNameText", "", 0, -20);
		Button(r, "ReplayButton", "REPLAY", resultCtrl, "OnReplayLevelPressed", -300, -250);
		// Only this result button is stored, so code can reach it later.
		resultCtrl.nextLevelButton = Button(r, "NextLevelButton", "NEXT", resultCtrl, "OnNextLevelPressed", 300, -250);
		Button(r, "LevelSelectButton", "LEVELS", resultCtrl, "OnLevelSelectPressed", -100, -250);
		Button(r, "BackButton", "MENU", resultCtrl, "OnBackPressed", 100, -250);
		gui.levelResultPanelCtrl = resultCtrl;
		// pause
		UIPanel pausePanel = Panel(pm, "PausePanel");
		PausePanelHandler pauseCtrl = pausePanel.gameObject.AddComponent<PausePanelHandler>();
		pauseCtrl.guiCtrl = gui;
		Text(pausePanel.gameObject, "HeaderText", "PAUSED", 0, 200);
		Button(pausePanel.gameObject, "ResumeButton", "RESUME", pauseCtrl, "OnResumeButtonPressed", 0, 100);
		Button(pausePanel.gameObject, "RestartButton", "RESTART", pauseCtrl, "OnRestartButtonPressed", 0, 30);
		Button(pausePanel.gameObject, "ChangeLevelButton", "CHANGE LEVEL", pauseCtrl, "OnChangeLevelButtonPressed", 0, -40);
		Button(pausePanel.gameObject, "ExitButton", "EXIT", pauseCtrl, "OnExitButtonPressed", 0, -110);
		gui.pausePanelCtrl = pauseCtrl;
		gui.levelSelectPanelCtrl = selectCtrl;
	}

	// ---- prefabs ----------------------------------------------------------------------------

	static PersistenceHandler PersistencePrefab()
	{
		// Both scene builders call this, and each call makes a separate prefab with its own
		// freshly read level assets.
		GameObject go = Obj("PersistenceHandler", null);
		go.AddComponent<UIInteractivePanel>();
		// A looping source with no clip; Look reports music only while this source is playing a
		// clip.
		Audio(go, null, true);
		PersistenceHandler ph = go.AddComponent<PersistenceHandler>();
		ph.levelInfoAssets = LevelAssets();
		// Both music tracks last 60 s; Look prints a clip's name, so these names show as "music:
		// music_menu" or "music: music_game".
		ph.musicInMenuTrackToPlay = Sound("music_menu", 60f);
		ph.musicInGameTrackToPlay = Sound("music_game", 60f);
		Engine.MakePrefab(go);
		return ph;
	}

	static TextAsset[] LevelAssets()
	{
		// A missing folder is logged and yields an empty array; it does not throw.
		if (!Directory.Exists(LevelsFolder)) { Debug.LogError("No level folder " + LevelsFolder); return new TextAsset[0]; }
		List<string> files = new List<string>(Directory.GetFiles(LevelsFolder, "*.txt"));
		// Ordinal order compares characters one by one, so "Level10" comes before "Level2" ('1' <
		// '2'). Zero-padded names keep numeric order.
		files.Sort(System.StringComparer.Ordinal);
		// The asset name is the file name without .txt, and the text is read fully when this runs.
		return files.ConvertAll(f => new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllText(f))).ToArray();
	}

	static GameObject MessagePanelPrefab()
	{
		// A null parent makes the panel a root object, not part of the launch UI.
		UIPanel panel = Panel(null, "MessagePanel");
		MessagePanelHandler h = panel.gameObject.AddComponent<MessagePanelHandler>();
		h.headerText = Text(panel.gameObject, "HeaderText", "", 0, 80);
		h.bodyText = Text(panel.gameObject, "BodyText", "", 0, 20);
		h.okButton = Button(panel.gameObject, "OkButton", "OK", h, "OnOkPressed", -100, -60);
		h.cancelButton = Button(panel.gameObject, "CancelButton", "CANCEL", h, "OnCancelPressed", 100, -60);
		Engine.MakePrefab(panel.gameObject);
		return panel.gameObject;
	}

	static UIButton LevelButtonPrefab()
	{
		// A null target and method leave methodToInvoke as "" through Control's null check.
		UIButton b = Button(null, "LevelButton", "LEVEL", null, null);
		b.gameObject.AddComponent<LevelButtonHandler>().scoreLabel = Text(b.gameObject, "ScoreLabel", "", 0, -30);
		Engine.MakePrefab(b.gameObject);
		return b;
	}

	static GameObject ShadowPrefab(string name)
	{
		GameObject go = Obj(name, null);
		DropShadowHandler h = go.AddComponent<DropShadowHandler>();
		h.shadowMaterial = new Material("BlobShadow", "_Intensity");
		// Must match the layer name given to the ground tiles at 402.
		h.recieverLayerName = "Ground";		// the ground tiles' layer
		Engine.MakePrefab(go);
		return go;
	}

	static GameObject SignPostPrefab()
	{
		GameObject go = Obj("SignPost", null, 0f, 0.45f);	// offset above the penguin
		Sprite(go, 0.6f, 0.35f);
		Audio(go);
		DistancePostHandler h = go.AddComponent<DistancePostHandler>();
		h.lowSound = Sound("post_low");
		h.midSound = Sound("post_mid");
		h.highSound = Sound("post_high");
		// An empty label child; its text is set later by other code.
		Text(go, "Label", "");
		Engine.MakePrefab(go);
		return go;
	}

	static GameObject BirdPrefab(string name, string layer, bool turbo)
	{
		GameObject go = Obj(name, null, 0f, 3f);
		go.tag = "Bird";
		go.layer = LayerMask.NameToLayer(layer);
		Sprite(go, 0.3f, 0.2f);
		// in BirdHandler.animTag order; one-shot clips go on to Glide or Fly
		SpriteAnim(go, AClip("Fly", 0.5f, true), AClip("Catch", 0.3f, false, "OnAnimClipCompleted", -1f, 2),
			AClip("Glide", 1f, true), AClip("Flap", 0.3f, false, "OnAnimClipCompleted", -1f, 2),
			AClip("CargoRelease", 0.4f, false, "OnAnimClipCompleted", -1f, 0));
		BoxCollider box = go.AddComponent<BoxCollider>();
		// The box is 0.4 deep in z, around the 0.3 × 0.2 sprite.
		box.size = new Vector3(0.3f, 0.2f, 0.4f);
		box.isTrigger = true;
		go.AddComponent<BirdHandler>();
		if (turbo) go.AddComponent<TurboHandler>();
		Engine.MakePrefab(go);
		return go;
	}

	// The level items in the order the level files number them.
	static ItemHandler[] ItemPrefabs(int layer)
	{
		// The array at 674 must keep index order 0 to 7, since the level files refer to items by
		// that position.
		ItemHandler coin = Item("Coin", 0, "Pickup", ItemHandler.pickupClassTag.Coin, 10, layer);
		// 1: a rescued penguin in a cage; the closed cage is the pickup
		ItemHandler cage = Item("PinguCage", 1, "Untagged", ItemHandler.pickupClassTag.None, 0, layer, false);
		PinguCageHandler cageCtrl = cage.gameObject.AddComponent<PinguCageHandler>();
		ItemHandler closed = Item("CageClosed", 1, "Pickup", ItemHandler.pickupClassTag.Rescue, 25, layer);
		closed.transform.parent = cage.transform;
		// CageClosed and Cargo are not in the returned array; they exist only as children of cage
		// and balloon.
		closed.isConsumeable = true;
		GameObject opened = Obj("CageOpened", cage.gameObject);
		Sprite(opened, 0.4f, 0.4f);
		// The open cage starts inactive, so Look hides it until a handler shows it.
		opened.SetActive(false);
		cageCtrl.cageClosed = closed.gameObject;
		cageCtrl.cageOpened = opened;
		cageCtrl.cageOpenSound = Sound("cage_open");
		ItemHandler treasure = Item("Treasure", 2, "Pickup", ItemHandler.pickupClassTag.Treasure, 50, layer);
		// 3: a balloon carrying a treasure
		ItemHandler balloon = Item("Balloon", 3, "Balloon", ItemHandler.pickupClassTag.None, 5, layer);
		Animation bob = balloon.gameObject.AddComponent<Animation>();
		AnimationClip bobClip = new AnimationClip { name = "BalloonBob", length = 2f, wrapMode = WrapMode.Loop };
		bob.AddClip(bobClip, bobClip.name);
		bob.clip = bobClip;
		exSpriteAnimation plop = SpriteAnim(balloon.gameObject, AClip("BalloonPlop", 0.3f, false, "OnPlopAnimDone"));
		// Plop is the only clip, so the default stays the same clip that SpriteAnim chose.
		plop.defaultAnimation = plop.animations[0];
		// Same type index and score as Treasure, hung 0.4 below the balloon.
		ItemHandler cargo = Item("Cargo", 2, "Pickup", ItemHandler.pickupClassTag.Treasure, 50, layer);
		cargo.transform.parent = balloon.transform;
		cargo.transform.localPosition = new Vector3(0f, -0.4f, 0f);
		cargo.isConsumeable = true;
		cargo.gameObject.AddComponent<CargoHandler>();
		balloon.gameObject.AddComponent<BalloonHandler>().cargoItem = cargo;
		ItemHandler energizer = Item("Energizer", 4, "Energizer", ItemHandler.pickupClassTag.None, 5, layer);
		ItemHandler trap = Item("BearTrap", 5, "Bouncer", ItemHandler.pickupClassTag.None, 5, layer);
		trap.gameObject.AddComponent<BearTrapHandler>();
		ItemHandler ice = Item("IcePlatform", 6, "Thrower", ItemHandler.pickupClassTag.None, 5, layer);
		ItemHandler blocker = Item("Blocker", 7, "Blocker", ItemHandler.pickupClassTag.None, 0, layer);
		ItemHandler[] all = { coin, cage, treasure, balloon, energizer, trap, ice, blocker };
		// MakePrefab is called on the eight roots only, after all children are attached.
		foreach (ItemHandler i in all) Engine.MakePrefab(i.gameObject);
		return all;
	}

	/// <summary>
	/// With solid left true the item gets a 0.3 sprite and a trigger box. The hit sound name is the
	/// lowercased name plus "_hit", so "BearTrap" gives "beartrap_hit".
	/// </summary>
	static ItemHandler Item(string name, int index, string tag, ItemHandler.pickupClassTag cls, int score, int layer, bool solid = true)
	{
		GameObject go = Obj(name, null);
		go.tag = tag;
		go.layer = layer;
		Audio(go);
		if (solid)
		{
			Sprite(go, 0.3f, 0.3f);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(0.3f, 0.3f, 0.5f);
			box.isTrigger = true;
		}
		ItemHandler h = go.AddComponent<ItemHandler>();
		h.editorItemTypeIndex = index;
		h.pickupClass = cls;
		h.scoreValue = score;
		h.hitSound = Sound(name.ToLowerInvariant() + "_hit");
		return h;
	}

	// ---- GUI and art helpers ----------------------------------------------------------------

	static UIManager MakeUI(out GameObject root)
	{
		root = Obj("UIManager", null);
		GameObject cam = Obj("UICamera", root);
		Camera c = cam.AddComponent<Camera>();
		// Depth 1 draws this camera after cameras at the default depth 0, so the UI sits over the
		// world.
		c.depth = 1f;
		Audio(cam, Sound("click", 0.1f));
		UIManager ui = root.AddComponent<UIManager>();
		// A single camera entry; the launch scene reaches it as uiCameras[0].
		ui.uiCameras = new EZCameraSettings[] { new EZCameraSettings { camera = c } };
		return ui;
	}

	static GameObject Obj(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		// The position is set after parenting, so x, y and z are relative to the parent, or world
		// values when parent is null.
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static UIPanel Panel(GameObject parent, string name)
	{
		return Obj(name, parent).AddComponent<UIPanel>();
	}

	static SpriteText Text(GameObject parent, string name, string text, float x = 0f, float y = 0f)
	{
		SpriteText t = Obj(name, parent, x, y).AddComponent<SpriteText>();
		t.Text = text;
		return t;
	}

	// A control with its label (a SpriteText on the same object).
	static T Control<T>(GameObject parent, string name, string text, MonoBehaviour target, string method, float x = 0f, float y = 0f) where T : AutoSpriteControlBase
	{
		GameObject go = Obj(name, parent, x, y);
		// The label is added before the control, so a SpriteText is already on the object when the
		// control component is attached.
		go.AddComponent<SpriteText>();
		T c = go.AddComponent<T>();
		c.Text = text;
		c.scriptWithMethodToInvoke = target;
		// A null method becomes "", which gives a button with no action, as in LevelButtonPrefab.
		c.methodToInvoke = method ?? "";
		return c;
	}

	static UIButton Button(GameObject parent, string name, string text, MonoBehaviour target, string method, float x = 0f, float y = 0f)
	{
		return Control<UIButton>(parent, name, text, target, method, x, y);
	}

	// A blank sprite: exSprite with its renderer and a quad mesh of w x h.
	static exSprite Sprite(GameObject go, float w, float h)
	{
		Mesh quad = new Mesh();
		// For w = h = 0.3 the corners are at ±0.15. The order is bottom-left, bottom-right,
		// top-left, top-right, and the renderer's bounds from this mesh decide whether Look's
		// world listing includes the object.
		quad.vertices = new Vector3[] { new Vector3(-w / 2, -h / 2, 0), new Vector3(w / 2, -h / 2, 0), new Vector3(-w / 2, h / 2, 0), new Vector3(w / 2, h / 2, 0) };
		// Two triangles, (0, 2, 1) and (2, 3, 1), share the 2–1 diagonal and cover the quad.
		quad.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		go.AddComponent<MeshFilter>().sharedMesh = quad;
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<exSprite>();
	}

	static exSpriteAnimation SpriteAnim(GameObject go, params exSpriteAnimClip[] clips)
	{
		exSpriteAnimation a = go.AddComponent<exSpriteAnimation>();
		a.animations = new List<exSpriteAnimClip>(clips);
		// Needs at least one clip; an empty argument list throws here.
		a.defaultAnimation = clips[0];
		a.playAutomatically = false;
		return a;
	}

	// A sprite clip; the event (if any) at evtTime, or at the clip's end when evtTime < 0.
	static exSpriteAnimClip AClip(string name, float length, bool loop, string evt = null, float evtTime = -1f, int intParam = -1)
	{
		exSpriteAnimClip c = new exSpriteAnimClip();
		c.name = name;
		c.length = length;
		c.wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
		if (evt != null)
		{
			exSpriteAnimClip.EventInfo e = new exSpriteAnimClip.EventInfo();
			// A negative evtTime, the default, puts the event at the clip's end, e.g. 0.3 for a
			// 0.3 s clip.
			e.time = evtTime < 0f ? length : evtTime;
			e.methodName = evt;
			// A negative intParam leaves the event without an int parameter.
			if (intParam >= 0) { e.paramType = exSpriteAnimClip.EventInfo.ParamType.INT; e.intParam = intParam; }
			c.events.Add(e);
		}
		return c;
	}

	static AudioClip Sound(string name, float length = 0.5f)
	{
		// Clips are silent and named, lasting 0.5 s unless a length is given.
		return new AudioClip { name = name, length = length };
	}

	static AudioClip[] Sounds(params string[] names)
	{
		return System.Array.ConvertAll(names, n => Sound(n));
	}

	static AudioSource Audio(GameObject go, AudioClip clip = null, bool loop = false)
	{
		AudioSource a = go.AddComponent<AudioSource>();
		a.clip = clip;
		a.loop = loop;
		// No source plays when its object wakes; every sound here must be started by code.
		a.playOnAwake = false;
		return a;
	}
}

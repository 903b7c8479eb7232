using UnityEngine;
using System.Collections;

/**
 * The root controller for the whole game logic.
 * This controller holds a finite state machine, global game stats and references to all game content controllers, 
 * giving access to read-only interface of all other controllers that contain the actual game logic.
 * This class holds all interface handlers for user io and it's sub-states are used for in-game control mechanisms.
 */
[RequireComponent (typeof(LevelHandler))]
public class GameController: MonoBehaviour
{
	// object naming strings for Find and StartCoroutine calls
	const string ItemSpawnerName = "ItemSpawner";
	/// <summary>
	/// Passed to StopCoroutine and StartCoroutine by name; a string-started coroutine can only be
	/// stopped by the same string, so these must match the method names exactly.
	/// </summary>
	const string LevelTimeCountDownName = "LevelTimeCountDown";
	const string BirdLauncherName = "BirdLauncher";
	const string CrashText = "Ouch!\nThat hurt!!!";
	const string TimeoutLandingText = "Time Out...\nHurry Up!";
	const string NotClearedLandingText = "Level failed...\nTry harder!";
	
	/**
	 * enum flags for all overall game states
	 * when changing an overall game state, these are the allowed options
	 */
	public enum stateTag{
		SceneLoaded = 0,
		GameInit,
		GameIntro,
		GamePaused,
		ResultShowing,
		UserActionRequired,
		PinguInit,
		PinguReady,
		PinguFalling,
		PinguLaunched,
		PinguFlying,
		PinguCrashed,
		PinguLanded,
		TimeOut,
		STATES_COUNT,
	}
	
	/**
	 * enum setting the primary sound for the bird sound source
	 */
	public enum soundTag{
		OneBird = 0,
		MultipleBirds,
		Flap,
		Land
	}
	
	/**
	 * hold all stats of the game session
	 * members shouldn't be manipulated directly but through provided methods
	 */
	public struct GameStats{
		/**
		 * initial amount of penguins on a turn
		 * this is global through all session because a future hint system might need/use it
		 */
		public static int StartPenguins = 500;
		/**
		 * initial amount of energy used for bird gliding
		 * this is global through all session because a future hint system might need/use it
		 */
		public static float StartEnergy = 100;
		
		public int penguinsLeft;				/**< how many penguins are left this turn */
		public float energyLeft;						/**< how much gliding energy is left this turn */
		public float currentDistance;					/**< distance the penguin is traveling in a single turn */
		public float totalDistance;						/**< overall distance the penguin has travelled in the level */
		public int coinsPicked, pingusPicked;			/**< amount of items picked this turn */
		public int treasuresPicked;						/**< idem */
		public int timePassed;							/**< countdown per turn, to meet the time limit */
		public int solveTime;							/**< the time when the user has solved the level */
		public bool levelSolved;						/**< winning condition reached? */
		public bool timeOut;							/**< time running out condition reached?*/
		
		private GameController gameCtrl;
		
		public GameStats(GameController parent){
			gameCtrl = parent;
			penguinsLeft = StartPenguins;
			energyLeft = StartEnergy;
			currentDistance = totalDistance = 0;
			coinsPicked = pingusPicked = treasuresPicked = timePassed = solveTime = 0;
			// In normal mode the level counts as solved from the start, so landing always shows
			// the result; only extended mode must earn levelSolved through pickups.
			levelSolved = !(gameCtrl.extendedGameMode);
			timeOut = false;
		}
		
		public void Reset(){
			penguinsLeft = StartPenguins;
			energyLeft = StartEnergy;
			currentDistance = totalDistance = 0;
			coinsPicked = pingusPicked = treasuresPicked = timePassed = solveTime = 0;
			levelSolved = !(gameCtrl.extendedGameMode);
			timeOut = false;
		}
		
		/// <summary>
		/// Ends one turn: adds the turn distance to the total and resets the per-turn counters, but
		/// keeps penguinsLeft.
		/// </summary>
		public void EndTurn(){
			totalDistance += currentDistance;
			energyLeft = StartEnergy;
			currentDistance = 0;
			coinsPicked = pingusPicked = treasuresPicked = timePassed = solveTime = 0;
			levelSolved = !(gameCtrl.extendedGameMode);
			timeOut = false;
		}
		
		/// <summary>
		/// Never goes below zero; returns the count left after the removal.
		/// </summary>
		public int KillPenguin(){
			if(penguinsLeft>0) penguinsLeft--;
			return penguinsLeft;
		}
		
		/// <summary>
		/// Clamped to StartEnergy, so recovering 30 with 90 left gives 100, not 120.
		/// </summary>
		public void RecoverEnergy(float e){
			energyLeft += e;
			if(energyLeft>StartEnergy) energyLeft = StartEnergy;
		}
		
		/// <summary>
		/// Returns the energy actually granted: asking for 5 with 3 left gives 3 and leaves 0; with
		/// 10 left it gives 5 and leaves 5.
		/// </summary>
		public float UseEnergy(float e){
			if(energyLeft<e){
				e = energyLeft;	// return any energy left
				energyLeft = 0;
				return e;
			}
			else energyLeft -= e;
			return e;
		}
	}
    
    public static GameController instance
    {
        get
        {
            // Lazy lookup; the scene should hold exactly one GameController, otherwise
            // FindObjectOfType picks one of them.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameController)) as GameController;
                if (_instance == null)
                {
                    Debug.Log("GameController: Could not locate an GameController object. " + "You have to have exactly one GameController in the scene.");
                }
            }
            return _instance;
        }
    }
	
	public PersistenceHandler eternalFlame{ get{ return _eternalFlame; }}
	public bool extendedGameMode {
		get{
			// Extended mode means any level index above zero; without the persistence handler the
			// game runs in the basic mode.
			if(_eternalFlame!=null) return (_eternalFlame.activeLevelIndex>0);
			else return false;
		}
	}
	public stateTag gameState { get{ return _gameState; } }
	private bool gameTimerPaused{
		// True whenever fixedDeltaTime differs from the value saved in Awake, so anything else
		// that changes fixedDeltaTime also reads as paused.
		get{ return (Time.fixedDeltaTime!=defaultFixedDeltaTime); }
		set {
			if(value==true){
				// The velocity is stored before time stops so that unpausing can write it back
				// onto the rigidbody.
				pinguRBVelocityStore = pingu.rigidbody.velocity;
				// fixedDeltaTime and timeScale are both zeroed, and gameTimerPaused reads "paused"
				// from fixedDeltaTime differing from the stored default, so the getter relies on
				// defaultFixedDeltaTime being captured in Awake before any pause.
				Time.fixedDeltaTime = Time.timeScale = 0;
				this.audio.volume = 0.1f;
			}
			else{
				Time.fixedDeltaTime = defaultFixedDeltaTime;
				Time.timeScale = 1;
				pingu.rigidbody.velocity = pinguRBVelocityStore;
				this.audio.volume = 1f;
			}
		}
	}
	public GameScore gameScore { get { return _gameScore; } }
	public LevelHandler levelCtrl { get { return _levelCtrl; } }
	public GameCameraHandler gameCam{ 
		get{ return _gameCam; }
	}
	public float worldLeftEdge { get { return _worldLeftEdge; } }
	public float camLeftEdge { 
		get{
			// The z distance from camera to ground plane is passed so the screen corner projects
			// onto the world plane at worldZPos.
			return _gameCam.camera.ScreenToWorldPoint(new Vector3(0,0,_gameCam.transform.position.z-worldZPos)).x;
		}
	}
	public float camRightEdge { 
		get{
			return _gameCam.camera.ScreenToWorldPoint(new Vector3(Screen.width,0,_gameCam.transform.position.z-worldZPos)).x;
		}
	}
	public float camTopEdge { 
		get{
			// Screen y 0 is the bottom of the screen in Unity, so despite the name this gives the
			// lower world edge; camBottomEdge uses Screen.height and gives the upper one.
			return _gameCam.camera.ScreenToWorldPoint(new Vector3(0,0,_gameCam.transform.position.z-worldZPos)).y;
		}
	}
	public float camBottomEdge { 
		get{
			return _gameCam.camera.ScreenToWorldPoint(new Vector3(0,Screen.height,_gameCam.transform.position.z-worldZPos)).y;
		}
	}
	public float camCenter { get{ return transform.position.x; } }
	public float camViewWidth { get{ return _camViewWidth; } }
	
	public PinguHandler pinguCtrl { get{ return pingu; } }
	public BirdCatchedHandler controlledBird { 
		get{ return _controlledBird; }
		// Assigning a bird switches the state to PinguFlying and refills energy to StartEnergy;
		// assigning null only clears the bird and its shadow and leaves the state unchanged.
		set{
			if(value!=null){
				_controlledBird = value;
				birdShadowCtrl.shadowCaster = _controlledBird.gameObject;
				birdShadowCtrl.enableShadow = true;
				_gameState = stateTag.PinguFlying;
				currentStats.energyLeft = GameStats.StartEnergy;
			}
			else{
				birdShadowCtrl.shadowCaster = null;
				_controlledBird = null;
			}
		}
	}

	public float energyPerWingFlap = 5f;/**< Energy needed for gliding for each flap */
	public float energyRecoveryRate = 1f;/**< recovery rate of the energy pool per frame */
	public float energyRecoveryRateCeiling = 3f;		/**< energy recovery rate at maximum glide angle */
	public float energyRecoveryGraceTime = 3f;			/**< energy recovery doesn't start before this time has passed after last gliding. This prevents jitter */
	public float distanceScale = 5f;					/**< distance per second at maximum speed (without glide bonus) */
	public float worldWidth = 20f;						/** width of world to allow turns, in meters*/
	public float worldZPos;								/** z position of the ground plane */
	public float worldCeiling = 5;						/**< Height above camera, at where to start bird ceiling behaviors */
	public float worldFloor = 0;						/**< Height below camera, at where to start bird floor collision/behavior */
	public int birdBirthRate = 4;						/**< per second bird spawning, this is a sensible range */
	public int birdMaxCount = 20;						/**< overall maximum of birds per level, this is a sensible range */
	public int turboBirdRate = 3;						/**< Every nth bird will be a turbo bird */
	public string quitToSceneName = "scene_Launch";		/**< Quit openation results in this level being loaded */
	public int targetFPS = 60;
	public GameObject pinguDeathPrefab;
	public GameObject birdPrefab;
	public GameObject turboBirdPrefab;
	public GameObject birdDropShadowPrefab;
	public GameGUIHandler gameGui;
	public SpriteText debugGUIText;						/**< GUI output of some developer suitable states */
	
	private UIProgressBar guiEnergyBar;
	private float guiUpdateTick = 0.2f;
	
	public AudioClip[] birdSounds;
	public bool defaultToExtendedMode;					/**< Show the extended HUD */
	private float landThreshold = 0.5f;					/**< Meters above ground await for breaking */
	private float _worldLeftEdge;
	[HideInInspector]
	public int birdLayer, speedBirdLayer, groundLayer, pinguLayer, itemsLayer, itemsRBLayer;
	public bool unlimitedEnergy;
	public bool useLazyItemSpawning;						/**< Spawn game items just before they get visible */
	private float spawnCheckTick = 0.2f;				/**< spawn check every n-th sec */
	private float lazySpawnerSafeSpace;					/**< Leave a cleared buffer zone before spawning */
	private float lazySpawnBulkLength = 1f;				/**< Max length of a single spawn block, if items are close */
	public bool levelDesignTest;
	public TextAsset levelInfo;							/**< Level informations as embedded in the level with a CSV */
	public TextAsset levelInfoX;							/**< Level informations for extended game mode as above */
    public PersistenceHandler eternalFlamePrefab;
	
	private GameStats currentStats;	
	private int currentScore;	
	private float turnStartTime;
	private GameScore _gameScore;
	private int birdCount;
	private stateTag _gameState;						/**< current game state */
	private float defaultFixedDeltaTime;
	private stateTag prePauseGameState;
	private bool delayedStateSwitchPending;

    private PinguHandler pingu;							/**< Game controller handling the living pinguin*/
    private YetiHandler yeti;								/**< Starting catapult controller */
    private DropShadowHandler birdShadowCtrl;			/**< Bird shadow meshrenderer */

    private LevelHandler _levelCtrl;					/**< Map for letting items appear */
    private LevelHandler.Item nextGameItem;				/**< Single item for lazy spawner */
    private BirdCatchedHandler _controlledBird;			/**< When gliding in full control the current bird is refered with this pointer */
    private PersistenceHandler _eternalFlame;			/**<Global data persisting handler with object namig from the renn time days */
    private GameCameraHandler _gameCam;					/**< Follow camera controller */
    private UIManager ezGuiCtrl;						/**< All overlaying screens are embedded in this EZGUI root panel */
	
    private float _camViewWidth;						/**< width in meters to the right edge of the visible area */
	private float envBaseVolume;						/**< global volume level for environmental sound to react on */
	private GameObject birdRoot;						/**< Game container for all bird objects */
	private GameObject perGameRoot;						/**< Where to store items per game */
	private GameObject perTurnRoot;						/**< Items per turn like breakables */
	private float tmpFloat;								/**< performance helper */
	private Vector3 tmpVec3;							/**< performance helper */
    private float energyRecoveryGraceMagic;				/**< Factor for energy recovery start */
    private Vector3 pinguRBVelocityStore;				/**< Used to freeze penguin for time pause */
	
    // Singleton Constructor
    private static GameController _instance = null;
    
    public void Awake()
    {
        //Hide the non-game player HUD
		debugGUIText.gameObject.SetActive(false);

        Application.targetFrameRate = targetFPS;

        // Touching instance here runs the singleton lookup, which finds this component itself at
        // the latest.
        if (instance==null){ throw new System.Exception("System-Exception: Could not create GameController"); }

		// Init UI Controller
		ezGuiCtrl = FindObjectOfType(typeof(UIManager)) as UIManager;
        if (ezGuiCtrl == null){ throw new System.Exception("Game Setup: Could not find UIManager"); }
		// All taps reach HandleInput through this EZ GUI listener rather than through Unity input.
		UIManager.instance.AddMouseTouchPtrListener(new UIManager.PointerInfoDelegate(this.HandleInput));

        // Game state db handling
        _eternalFlame = FindObjectOfType(typeof(PersistenceHandler)) as PersistenceHandler;
        if (_eternalFlame == null)
        {
            // If no persistence handler survives from an earlier scene, a fresh one is made from
            // the prefab.
            _eternalFlame = Instantiate(eternalFlamePrefab) as PersistenceHandler;
        }
        if (_eternalFlame == null)
        {
            throw new System.Exception("GameController: Persistent DataHandler not found !!!");
        }

		// GameObject Mandatories
        yeti = FindObjectOfType(typeof(YetiHandler)) as YetiHandler;
        if (yeti == null){  throw new System.Exception("Game Setup: Could not find required Yeti GameObject"); }
        pingu = FindObjectOfType(typeof(PinguHandler)) as PinguHandler;
        if (pingu == null){ throw new System.Exception("Game Setup: Could not find required Pingu GameObject"); }
        // Configuration Mandatories
        if (this.levelInfo==null){ throw new System.Exception("Game Setup: Level description asset not defined"); }
        if (this.gameGui==null){ throw new System.Exception("Game Setup: GameGUIHandler not set"); }
		
        // Controller Acquisition
		foreach(Camera c in Camera.allCameras){
        	// The assignment inside the condition stops at the first camera that carries a
        	// GameCameraHandler.
        	if(_gameCam = c.GetComponent<GameCameraHandler>()) break;
		}
		if(_gameCam == null){ throw new System.Exception("Game Setup: Could not find required GameCam Handler"); }
		
		this.birdRoot = new GameObject("_BirdRoot");
		this.perGameRoot = new GameObject("_PerGameItems");
		this.perTurnRoot = new GameObject("_PerTurnItems");
		
        // Let's dig a few layer indices out and set as they are needed often
        this.birdLayer = LayerMask.NameToLayer("Birds");
        this.speedBirdLayer = LayerMask.NameToLayer("SpeedBird");
        this.groundLayer = LayerMask.NameToLayer("Ground");
        this.pinguLayer = LayerMask.NameToLayer("Pingu");
        this.itemsLayer = LayerMask.NameToLayer("Items");
        this.itemsRBLayer = LayerMask.NameToLayer("ItemsRB");
        
		// Routine assignments
		_eternalFlame.musicEnabled = PlayerPrefs.GetInt(PersistenceHandler.prefsKeyMusicEnabled,1)==1;
		
        // The score keeps one slot per level known to the persistence handler.
        this._gameScore = new GameScore(_eternalFlame.levelCount);
		currentStats = new GameStats(this);
		
		// Connect the sound setting to all buttons
		if(ezGuiCtrl.uiCameras.Length>0){
			AudioSource uiSound = ezGuiCtrl.uiCameras[0].camera.audio;
			if(uiSound!=null){
				UIButton[] uiButtons = ezGuiCtrl.GetComponentsInChildren<UIButton>();
				foreach(UIButton b in uiButtons){
					b.soundOnClick = uiSound;
				}
			}
		}
		
		// Save time steps for fast-forward control
		defaultFixedDeltaTime = Time.fixedDeltaTime;
		
		_levelCtrl = GetComponent<LevelHandler>();
		_gameState = stateTag.SceneLoaded;
    }
    
    public void Start(){
		
		// Calculate world edge
		_worldLeftEdge = _gameCam.camera.ScreenToWorldPoint(new Vector3(0,0,_gameCam.transform.position.z-worldZPos)).x;
		_camViewWidth = Mathf.Abs(this.camRightEdge - this.camLeftEdge);
		// Items are spawned two full view widths ahead of the camera, so they exist before they
		// scroll into sight.
		lazySpawnerSafeSpace = 2f*_camViewWidth;

		if(_eternalFlame!=null){
			// Switch in stage BGM, the persistent GameController is responsible for music
			if(_eternalFlame.musicEnabled && _eternalFlame.musicInGameTrackToPlay!=null){
				_eternalFlame.musicTrack = _eternalFlame.musicInGameTrackToPlay;
				_eternalFlame.MusicFadeIn();
			}
			else{
				_eternalFlame.MusicFadeOut();
			}
		}
		else{
			// 1/1 Level start option
			_gameScore.levelIndex = 1;
		}
		
		// remember volume and start gui updater
		envBaseVolume = this.audio.volume;
		StartCoroutine(this.GUIUpdater());
		AcceleratorInput.tiltSensorSensitivity = 4f;
		
		// With levelDesignTest set or a lite build holding a single level, the level select is
		// skipped and play starts at once.
		if(this.levelDesignTest || eternalFlame.isLiteVersion && eternalFlame.levelInfoAssets.Length==1){
			// Load the test level immediatly
			gameGui.guiMasterPanel.Dismiss();
			
			if(eternalFlame.isLiteVersion){
				eternalFlame.activeLevelIndex = 0;
			}
			InitializeLevel();
			this.StartGamePlay();
		}
		else{
			gameGui.ShowLevelSelectPanel();
		}
    }
    
	private void Update () {
		switch(_gameState){
		case stateTag.GameInit:
			// reset all tiles and restore all level items
			foreach(TileHandler t in FindObjectsOfType(typeof(TileHandler)) as TileHandler[]){
				t.Reset();
			}
			foreach(ItemHandler item in perGameRoot.GetComponentsInChildren<ItemHandler>()){
				item.gameObject.SendMessage("Reset",SendMessageOptions.DontRequireReceiver);
				item.Consume(false);
				_levelCtrl.SetItemConsumed(item.itemArrayIndex,false);
			}
			foreach(Transform tr in this.perTurnRoot.transform){
				GameObject.Destroy(tr.gameObject);
			}
			currentStats.EndTurn();
			currentScore = 0;
			
			StopCoroutine(LevelTimeCountDownName);
			
			// refresh gui
			gameGui.coinsPicked = currentStats.coinsPicked;
			gameGui.pingusPicked = currentStats.pingusPicked;
			gameGui.treasuresPicked = currentStats.treasuresPicked;
			// The GUI clock shows the time left as a negative number counting up to 0, matching
			// LevelTimeCountDown.
			gameGui.countDown = -_levelCtrl.timeLimit;
			
			// and initialize common game objects
			_gameCam.followTarget = null;
			pingu.Reset();
			yeti.Reset();
			_gameState = stateTag.PinguInit;
			break;
		
		case stateTag.PinguInit:
			if(extendedGameMode){
				// The spawner is stopped before starting so that a repeated PinguInit never runs
				// two spawners at once.
				StopCoroutine(ItemSpawnerName);
				StartCoroutine(ItemSpawnerName,spawnCheckTick);
			}
		
			// position camera and penguin for start play and wait for user action
			pingu.Prepare();
			_gameState = stateTag.PinguReady;
			break;
			
		case stateTag.PinguFalling:
			// nothing, this is a transition state only until penguin lands
			break;
		case stateTag.PinguFlying:
			currentStats.currentDistance = pingu.distanceTravelled;
			break;
			
		case stateTag.PinguCrashed:
			// crash, valley of separation
			StopCoroutine(ItemSpawnerName);
			StopCoroutine(LevelTimeCountDownName);
			// A crash right at the start, under 0.1 m, shows no sign post.
			if(currentStats.currentDistance>0.1f) pingu.ShowSignPost(CrashText);
			_gameState = stateTag.UserActionRequired;
			break;
			
		case stateTag.PinguLanded:
			// calculate and append turn's score results
			StopCoroutine(ItemSpawnerName);
			StopCoroutine(LevelTimeCountDownName);
			currentStats.currentDistance = pingu.distanceTravelled;
			// Score is the distance rounded plus 100 per second left: 123.6 m solved at 40 of 60
			// seconds gives 124 + 2000 = 2124.
			currentScore	+= Mathf.RoundToInt(currentStats.currentDistance) + (100 * (_levelCtrl.timeLimit - currentStats.solveTime));
			// Only matters for levels without a limit, where turnStartTime was set at launch; with
			// a limit the countdown fills timePassed.
			currentStats.timePassed = Mathf.RoundToInt(Time.time-turnStartTime);
			
			// Timeout is checked before levelSolved, so running out of time outranks a solved
			// level.
			if(currentStats.timeOut == true){
				pingu.ShowSignPost(TimeoutLandingText);
				_gameState = stateTag.UserActionRequired;
			}
			else if(currentStats.levelSolved == true){
				_gameScore.AddResult(currentScore);
				gameGui.ShowLevelResultPanel(currentScore, _gameScore.GetLevelHighScore());
				_gameState = stateTag.ResultShowing;
			}
			else{
				pingu.ShowSignPost(NotClearedLandingText);
				_gameState = stateTag.UserActionRequired;
			}
			break;
		}
	}

    public void HandleInput(POINTER_INFO pInfo)
	{
		// Only taps that hit no GUI object steer the game.
		if(pInfo.targetObj==null){
			switch(pInfo.evt){
			case POINTER_INFO.INPUT_EVENT.TAP:
				switch (_gameState){
				
				case stateTag.GameIntro:
					// start level when pressed
					gameCam.FinishIntro();
	    			break;

				case stateTag.PinguReady:
					yeti.Prepare();
					pingu.JumpOff();
					break;
				
				case stateTag.PinguFalling:
					yeti.ClubSwing(pingu.gameObject);
					break;

				case stateTag.PinguFlying:
					// tap in air, that's okay since this makes the penguin flapping the wings
					if(pingu.state==PinguHandler.stateTag.Rolling){
						pingu.GroundLaunch(pingu.speed*1.5f);
						_gameState = stateTag.PinguFlying;
					}
					else{
						pingu.FlapWings();
					}
		    		break;

				case stateTag.UserActionRequired:
					gameGui.ClickSound();
					// Prevents stacking several delayed switches from repeated taps during the
					// 0.75 s wait.
					if(!delayedStateSwitchPending){
						StartCoroutine(DelayedStateSwitch(stateTag.GameInit,0.75f));
					}
					break;
					
				default:
					break;
				}
				break;
			}
		}
	}
    
    /**
     * Initialize a particular level out of the level assets
     */
    public void InitializeLevel(){
		// animations, particles and stuff
		_gameScore.levelIndex = _eternalFlame.activeLevelIndex;	// sync index for convinience

		// Clean up old level data
		foreach(Transform tr in this.perGameRoot.transform){
			GameObject.Destroy(tr.gameObject);
		}
		foreach(Transform tr in this.perTurnRoot.transform){
			GameObject.Destroy(tr.gameObject);
		}
		
		if(levelDesignTest){
			// In design test mode level 1 is forced, so extended mode and its GUI are always on.
			_eternalFlame.activeLevelIndex = _gameScore.levelIndex = 1;
		}
		else if(_eternalFlame.genuine){
			levelInfo = _eternalFlame.activeLevelInfoAsset;
		}
		else{
			levelInfo = levelInfoX;
		}
		
    	_levelCtrl.Create(levelInfo);
		
		gameGui.levelName = _levelCtrl.levelName;
		// This mirrors the extendedGameMode check, using the index already copied from the
		// persistence handler.
		if(_gameScore.levelIndex>0){ // extended mode indicator is levelIndex > 0
			gameGui.EnableExtendedPlayGui(true);
			if(!useLazyItemSpawning){
			// Without lazy spawning every level item is created at once when the level loads.
			for(int i=0; i<_levelCtrl.itemCount; i++) this.SpawnGameItem(_levelCtrl.NextItem());
			}
		}
		else{
			gameGui.EnableExtendedPlayGui(false);
		}
    }
    
    public bool CheckLevelSolved(){
		return 	this.currentStats.coinsPicked>=_levelCtrl.coinsToPick && 
				this.currentStats.pingusPicked>=_levelCtrl.pingusToPick && 
				this.currentStats.treasuresPicked>=_levelCtrl.treasuresToPick && 
				(this.currentStats.timePassed<=_levelCtrl.timeLimit);
    }
    
	public void StartGamePlay(){
		_gameCam.followTarget = null; // cut stage shifting off to prevent jitter
		// Clean up old turn data
		foreach(Transform tr in this.perTurnRoot.transform){
			GameObject.Destroy(tr.gameObject);
		}
		currentStats.Reset();
		currentScore = 0;
		gameGui.coinsPicked = currentStats.coinsPicked;
		gameGui.pingusPicked = currentStats.pingusPicked;
		gameGui.treasuresPicked = currentStats.treasuresPicked;
		gameGui.countDown = -_levelCtrl.timeLimit;
		
		// Quarter period over the grace time: with the default 3 s this is about 0.524 per second.
		energyRecoveryGraceMagic = Mathf.PI*0.5f / energyRecoveryGraceTime;
		
		this.audio.Play();
		_gameCam.StartIntro();
		_gameState = stateTag.GameIntro;
	}

	public void StopGamePlay(){
    	// stop animations and free playground
    	_gameCam.animation.Stop();
		_gameCam.followTarget = null;
		// Unpause first so that timeScale is 1 again before objects are reset and coroutines
		// stopped.
		gameTimerPaused = false;
		pingu.Reset();
		yeti.Reset();
		foreach (TileHandler t in FindObjectsOfType(typeof(TileHandler)) as TileHandler[]) {
			t.Reset();
		}
		StopCoroutine(LevelTimeCountDownName);
		StopCoroutine(BirdLauncherName);
		foreach (Transform tr in birdRoot.transform) {
			GameObject.Destroy(tr.gameObject);
		}
		birdCount = 0;
    	this.audio.Stop();
    }
    
    /**
     * Handling level item consumption and save inventory
     */
    public void ConsumeGameItem(ItemHandler item){
		this._levelCtrl.SetItemConsumed(item.itemArrayIndex,true);
		currentScore += item.scoreValue;
		// Items may carry negative score, but the turn score never drops below zero.
		if(currentScore<0) currentScore = 0;
    }
	
	// CONTROLLER CALLBACKS //////////////////////////////////////////////////////
    public void OnCamIntroFinished(){ _gameState = stateTag.GameInit; }
    public void OnPickupPicked(ItemHandler pickupItem){
    	if(pickupItem!=null){
    		switch(pickupItem.pickupClass){
    		case ItemHandler.pickupClassTag.Rescue:
    			gameGui.pingusPicked = ++currentStats.pingusPicked;
    			break;
    		case ItemHandler.pickupClassTag.Coin:
    			gameGui.coinsPicked = ++currentStats.coinsPicked;
    			break;
    		case ItemHandler.pickupClassTag.Treasure:
    			gameGui.treasuresPicked = ++currentStats.treasuresPicked;
    			break;
    		}
    		
    		// Checked once per pickup; after a solve later pickups leave solveTime untouched.
    		if(!currentStats.levelSolved){ 
    			currentStats.levelSolved = CheckLevelSolved();
    			if(currentStats.levelSolved && !currentStats.timeOut){
    				StopCoroutine(LevelTimeCountDownName);
    				int secsUp = currentStats.timePassed;
    				// timePassed is the elapsed seconds, so the countdown field then shows a
    				// positive elapsed time, which stops the displayed clock.
    				gameGui.countDown = secsUp;	// stops the clock
    				currentStats.solveTime = secsUp;
    				gameGui.LevelWonSound();
    			}
    		}
    	}
    }
    public void OnYetiClubHit(float factor){
		pingu.HitLaunch(factor);
		_gameState = stateTag.PinguFlying;
		_gameCam.followTarget = pingu.transform;
		
		// reset level time counter
		if(_levelCtrl.timeLimit==0){
			this.turnStartTime = Time.time;
		}
		else{
			StartCoroutine(LevelTimeCountDownName);
		}
		
    	StartCoroutine(BirdLauncherName);
    }
    public void OnCatapultLaunched(GameObject ammo){
		if(ammo==pingu.gameObject){
			_gameState = stateTag.PinguFlying;
			_gameCam.followTarget = pingu.transform;
		}
    }
    public void OnPinguReady(){
		_gameState = stateTag.PinguReady;
    }
    public void OnPinguJumpOff(){
		_gameState = stateTag.PinguFalling;
    }
    
    public void OnPinguCrashed(){
    	OnPinguCrashed(true);
    }
    
    public void OnPinguCrashed(bool showGrave){
    	// show an eternal memorial
		if(showGrave){
			GameObject grave = Instantiate(pinguDeathPrefab) as GameObject;
			tmpVec3 = grave.transform.position;
			tmpVec3.x = pingu.transform.position.x;
			grave.transform.position = tmpVec3;
			grave.transform.parent = this.perTurnRoot.transform;
			pingu.visible = false;
		}
		
		_gameState = stateTag.PinguCrashed;
	}
	
    public void OnPinguLanded(){
    	_gameState = stateTag.PinguLanded;
    }
    
    public void OnGuiStartGamePressed(int levelIndex){
    	_eternalFlame.activeLevelIndex = levelIndex;
    	OnGuiStartGamePressed();
    }
    
    public void OnGuiStartGamePressed(){
    	_eternalFlame.MusicFadeOut();
    	gameGui.OnGameUnpaused();
    	InitializeLevel();
    	StartGamePlay();
    }
    
    public void OnGuiPausePressed(){
    	switch(_gameState){
    	case stateTag.GamePaused:
    	// Resuming from ResultShowing goes back to prePauseGameState, whatever was stored at the
    	// last pause.
    	case stateTag.ResultShowing:
			// resume
			gameTimerPaused = false;
			if(_controlledBird!=null && _controlledBird.rigidbody!=null){
				_controlledBird.rigidbody.WakeUp();
			}
    		_gameState = prePauseGameState;
    		pingu.OnGameUnpaused();
    		gameGui.OnGameUnpaused();
    		break;
    	default:
    		// pause
    		gameGui.OnGamePaused();
    		pingu.OnGamePaused();
			if(_controlledBird!=null && _controlledBird.rigidbody!=null){
				_controlledBird.rigidbody.Sleep();
			}
			gameTimerPaused = true;
    		// Stored before the state change, so resuming restores the state the game was in.
    		prePauseGameState = _gameState;
    		_gameState = stateTag.GamePaused;
    		break;
    	}
	}
	
    public void OnGuiRestartPressed(){
    	// Refresh
		StopGamePlay();
		
		switch(_gameState){
		case stateTag.GamePaused:
			OnGuiPausePressed();
			break;
		case stateTag.ResultShowing:
			gameGui.HideLevelResultPanel();
			break;
		}
		
		StartGamePlay();
	}
    
    public void OnGuiChangeLevelPressed(){
    	// Refresh
		StopGamePlay();
		_gameState = stateTag.SceneLoaded;
		gameGui.ShowLevelSelectPanel();
	}
    
    public void OnGuiQuitPressed(){
    	// Log current score
    	if(_gameState == stateTag.GamePaused) OnGuiPausePressed();
    	_gameScore.SaveLocal();
		Application.LoadLevel(quitToSceneName);
	}
	
    public void OnGuiGetFullVersionPressed(){
		eternalFlame.OpenAppStoreURL();
	}
	
	/**
	 * Generic game world item spawning routine to get in touch with level thingies 
	 */
	void SpawnGameItem(LevelHandler.Item item){
    	// Consumed items are skipped, so refilling consumed items in the level data controls what
    	// reappears.
    	if(item!=null && !item.isConsumed){
    		tmpVec3.x = item.positionAtDistance + _levelCtrl.distanceOffset;
    		tmpVec3.y = item.positionAtHeight + _levelCtrl.heightShift;
			tmpVec3.z = -0.015f;
			
			// A prefab is made only for a valid type index and only once per item; later spawns
			// reuse and move the existing object.
			if(item.inGameItem==null && item.itemTypeIndex>=0 && item.itemTypeIndex<_levelCtrl.itemPrefabsCount){
				item.inGameItem = Instantiate(_levelCtrl.itemPrefabs[item.itemTypeIndex]) as ItemHandler;
			}
			
			// Self-animated items keep their own position and only take the value settings.
			if(!item.inGameItem.selfAnimated){
				item.inGameItem.transform.position = tmpVec3;
			}
			item.inGameItem.value = item.value;
			item.inGameItem.isConsumeable = item.isConsumeable;
			item.inGameItem.itemArrayIndex = item.index;

			if(item.inGameItem.perGameItem){
				item.inGameItem.transform.parent = this.perGameRoot.transform;
			}
			else{
				item.inGameItem.transform.parent = this.perTurnRoot.transform;
			}
    	}
	}
	
    /**
     * Stage item spawner that is to be started as a coroutine
     */
    IEnumerator ItemSpawner(float interval)
    {	
		// item spawning related control stuff
    	_levelCtrl.Rewind();
    	_levelCtrl.RefillConsumed();
    	nextGameItem = _levelCtrl.NextItem();

		// Each pass spawns a bulk of items within lazySpawnBulkLength of the first one, as long as
		// they are within range, then waits one tick.
		while(nextGameItem!=null){
			float firstSpawnedDistance = nextGameItem.positionAtDistance;
			do{
				if(_gameCam.transform.position.x + lazySpawnerSafeSpace>nextGameItem.positionAtDistance + _levelCtrl.distanceOffset){
					SpawnGameItem(nextGameItem);
					nextGameItem = _levelCtrl.NextItem();
				}
				else{
					// next items are out of range yet, wait for next check
					break;
				}
			}while(nextGameItem!=null && ((nextGameItem.positionAtDistance - firstSpawnedDistance)<lazySpawnBulkLength));
			yield return new WaitForSeconds(spawnCheckTick);
		}
		// all items found in list are spawned
	}
	
    /**
     * Game time control counter that is to be started as a coroutine
     */
    IEnumerator LevelTimeCountDown()
    {
		// Starts at minus the limit and counts up once per second; with 60 it runs -60 to 0, and
		// timePassed runs 1 to 60.
		int secs = -_levelCtrl.timeLimit;

    	// Count down
		while(secs<0)
		{
			yield return new WaitForSeconds(1);
			secs++;
			
			// update GUI
			gameGui.countDown = secs;
			currentStats.timePassed = secs + _levelCtrl.timeLimit;
		}

    	gameGui.countDown = 0;
		
		// set to time-out state if bird is still controlled
		if(!currentStats.levelSolved){
			currentStats.timeOut = true;
			gameGui.LevelLostSound();
			pingu.Uncontroll();
		}
	}
	
	/**
	 * Part of the game loop to be executed with lower priority
	 */
	IEnumerator GUIUpdater(){
		while(true){
			gameGui.score = currentScore;
			gameGui.distance = currentStats.currentDistance;
			
			pingu.RefreshVisuals();
			
			if(_gameState == stateTag.PinguFlying){
				this.audio.volume = 0.5f + pingu.speedNormalized;
				this.audio.pitch = 1f+pingu.speedNormalized;
			}
			else{
				this.audio.volume = envBaseVolume;
				this.audio.pitch = 1f;
			}
			
			yield return new WaitForSeconds(guiUpdateTick);
		}
	}
	
    /**
     * A coroutine for refreshing the filters input
     */
    IEnumerator AcceleratorRefresher(){
    	while(true){
		  AcceleratorInput.Refresh();
		  yield return new WaitForSeconds(1f/AcceleratorInput.refreshRate);
		}
    }

    /**
     * Bird spawner coroutine
     */
    IEnumerator BirdLauncher()
    {
		while (birdCount<birdMaxCount) 
		{
			// Delay is 1/((0.1+r)·rate): with rate 4 it lies between 0.227 s (r=1) and 2.5 s
			// (r=0).
			yield return new WaitForSeconds(1/((0.1f + Random.value)*birdBirthRate));
			
			birdCount++;
			
			BirdHandler newBird;
			// With rate 3 the 3rd, 6th and 9th bird are turbo birds, and only in extended mode.
			if(extendedGameMode && turboBirdRate>0 && (birdCount%turboBirdRate)==0){	// every n-th bird
				newBird = (Instantiate(turboBirdPrefab) as GameObject).GetComponent<BirdHandler>();
			}
			else{
				newBird = (Instantiate(birdPrefab) as GameObject).GetComponent<BirdHandler>();
			}
			
			newBird.transform.parent = birdRoot.transform;
			newBird.usePinguSpeedRef = true;
		}
    }
    

    /// <summary>
    /// The pending flag is set for the whole delay, which HandleInput checks to ignore further
    /// taps.
    /// </summary>
    IEnumerator DelayedStateSwitch(stateTag newState, float delay){
		delayedStateSwitchPending = true;
		yield return new WaitForSeconds(delay);
		_gameState = newState;
		delayedStateSwitchPending = false;
    }
    
    /*
     * Let's take care of background processes when the app comes back from background stuff
     */
    void OnApplicationPause(bool pause){
    	if(pause){
	    	// Only a running flight or fall is paused; resuming is left to the player so the game
	    	// never continues on its own.
	    	if(gameState==stateTag.PinguFlying || gameState==stateTag.PinguFalling){
		    	Debug.Log("User initiated pause ... pausing");
		    	this.OnGuiPausePressed();
			}
		}
		else{
	    	// nothing, don't resume automatically !!!
		}
	}
	 	
    void OnApplicationFocus(bool hasFocus){
		if(!hasFocus){
	    	if(gameState==stateTag.PinguFlying || gameState==stateTag.PinguFalling){
		    	Debug.Log("Game lost Focus ... pausing");
		    	this.OnGuiPausePressed();
			}
		}
		else{
	    	// nothing, don't resume automatically !!!
		}
	}
}

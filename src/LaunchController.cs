/*
 * Drives the main-menu scene. Awake finds the ezGui UIManager, the score, about, help and
 * level-select panel handlers and the persistent data holder, and throws if required pieces are
 * missing. Start builds a GameScore sized by the stored level count, fills the player name field,
 * applies the saved music setting and brings in the main menu. Button handlers switch panels
 * through the shared panel manager, and each sub-panel's quit handler returns to the main menu.
 * Escape is forwarded to whichever panel is current, and starting a game writes the player name
 * into the score, fades the music out and loads the game scene.
 */
using UnityEngine;

public class LaunchController : MonoBehaviour
{
	public UITextField playerTextField;
	public UIPanelManager panelManager;														//ezGui PanelManager
	public UIPanel mainMenuPanel;															//ezGui MainMenuPanel
	public UIStateToggleBtn musicOnOffButton;												//ezGui State-Button for settings panel
	/// <summary>
	/// Instantiated in Awake only when no PersistenceHandler already exists in the scene.
	/// </summary>
	public PersistenceHandler eternalFlamePrefab;
	
	UIManager ezGuiCtrl;
	ScorePanelHandler scorePanelCtrl;														//ezGui ScorePanelHandler
	AboutPanelHandler aboutPanelCtrl;														//ezGui aboutPanelHandler
	HelpPanelHandler helpPanelCtrl;															//ezGui HelpPanelHandler
	LevelSelectPanelHandler levelSelectPanelCtrl;											//ezGui LevelSelectPanelHandler
	PersistenceHandler eternalFlame = null;
	

	/// <summary>
	/// Created in Start, handed to the score panel and exposed read-only through launchScore.
	/// </summary>
	GameScore _launchScore;

	AudioSource defaultButtonAudio;															//default AudioSource for Buttons that invoke scripts

	public string gameSceneName = "scene_Game";												//scene_Game
	
	
	void Awake()
	{
		Input.multiTouchEnabled = false;
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		ezGuiCtrl = FindObjectOfType(typeof(UIManager)) as UIManager;
		if (ezGuiCtrl == null) throw new System.Exception ("LaunchController: ezGui-UIManager not found !!!");
		if (panelManager == null) throw new System.Exception ("LaunchController: ezGui-PanelManager(s) not found !!!");
		
		scorePanelCtrl = ezGuiCtrl.GetComponentInChildren<ScorePanelHandler>();
		aboutPanelCtrl = ezGuiCtrl.GetComponentInChildren<AboutPanelHandler>();
		helpPanelCtrl = ezGuiCtrl.GetComponentInChildren<HelpPanelHandler>();
		levelSelectPanelCtrl = ezGuiCtrl.GetComponentInChildren<LevelSelectPanelHandler>();
		
		if (scorePanelCtrl == null || aboutPanelCtrl == null || helpPanelCtrl == null)
				throw new System.Exception ("LaunchController: some panelCtrls where not found !!!");
		
		// Reuses any PersistenceHandler already in the scene and creates one from the prefab only
		// when none is found.
		eternalFlame = FindObjectOfType(typeof(PersistenceHandler)) as PersistenceHandler; //no need of Assertion
		if (!eternalFlame) eternalFlame = Instantiate(eternalFlamePrefab) as PersistenceHandler;
		if (eternalFlame == null) 
			throw new System.Exception("LaunchController: Persistent DataHandler not found !!!");
		
		
		if (mainMenuPanel == null) 
			throw new System.Exception ("LaunchController: mainMenupanel not set !!!");
		
		if (musicOnOffButton == null)
			throw new System.Exception ("LaunchController: buttons not set up correctly...");
	
		// The first UI camera's AudioSource becomes the click sound of every UIButton and
		// UIRadioBtn under the UIManager. With no camera or no AudioSource, buttons keep their own
		// settings and defaultButtonAudio stays unset, so OnPlayerEditPressed plays nothing.
		if (ezGuiCtrl.uiCameras.Length > 0)
		{	//set up Audio Source for all buttons
			defaultButtonAudio = ezGuiCtrl.uiCameras[0].camera.audio;
			if (defaultButtonAudio)
			{
				foreach (UIButton button in ezGuiCtrl.GetComponentsInChildren<UIButton>())
				{
					button.soundOnClick = defaultButtonAudio;
				}
			
				foreach (UIRadioBtn radioButton in ezGuiCtrl.GetComponentsInChildren<UIRadioBtn>())
				{
					radioButton.soundToPlay = defaultButtonAudio;
				}
			}
		}
	}
	
	
	// Use this for initialization
	public void Start () 
	{
		// Start runs after every Awake, so eternalFlame is already resolved here.
		_launchScore = new GameScore(eternalFlame.levelCount);
		
		scorePanelCtrl.gameScore = _launchScore;
		// Going through the setter puts the last known name into the text field. If that name is
		// empty, the getter later falls back to the default name.
		playerName = _launchScore.playerName;

		// Toggle state 0 means music on and 1 means off, the same mapping
		// OnMusicOnOffButtonPressed reads back.
		musicOnOffButton.SetToggleState(eternalFlame.musicEnabled ? 0 : 1);

		//Play Music if present...
		if (eternalFlame.musicEnabled)
		{
			eternalFlame.musicTrack = eternalFlame.musicInMenuTrackToPlay;
			eternalFlame.MusicFadeIn();		
		}
		
		this.panelManager.BringIn(mainMenuPanel);
	}
	
	public void Update()
	{
		// Escape is ignored while any panel is mid-transition. Otherwise the current panel
		// receives OnEscapePressed, which the panel handlers implement as their back action.
		if (Input.GetKeyDown(KeyCode.Escape) && panelManager.TransitioningPanelCount == 0)
		{
			panelManager.CurrentPanel.SendMessage("OnEscapePressed");
		}
	}
	
	
	public string playerName
	{
		// Reading the name has a side effect. An empty field is refilled with the score's last
		// player name, or with GameScore.DefaultName if that is empty too, and the field's text is
		// returned.
		get
		{	// Check for empty player names.  use defaults if no name is set 
			if (string.IsNullOrEmpty(playerTextField.Text)) 
			{
				playerTextField.Text = _launchScore.playerName;		//last know player or default
				if (string.IsNullOrEmpty(playerTextField.Text)) playerTextField.Text = GameScore.DefaultName;
			}
			
			return playerTextField.Text;
		}
		
		set 
		{	//update all name displays
			playerTextField.Text = value;
		}
	}
	
	public GameScore launchScore
	{
		get { return _launchScore; }
	}
	
	public void OnGuiGetFullVersionPressed()
	{
		eternalFlame.OpenAppStoreURL();
	}
	public void OnLevelSelectPressed()
	{
		// Lite builds running on iPhone skip the level list and start level 0 directly. All other
		// builds show the level-select panel.
		if (eternalFlame.isLiteVersion && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			eternalFlame.activeLevelIndex = 0;	//start tutorial level 
			this.OnStartGamePressed();
		}
		else this.panelManager.BringIn(levelSelectPanelCtrl.panel);
	}
	
	//receiver from LevelSelectPanelHandler
	public void OnLevelSelectPanelQuitPressed()
	{
		this.panelManager.BringIn(mainMenuPanel);
	}
	
	public void OnStartGamePressed()
	{
		// GameScore's setter may alter the name. If it does, the altered name is written back to
		// the field and the game does not start, so the player must press start again. Otherwise
		// the loading panel appears immediately, the music fades and the game scene loads.
		_launchScore.playerName = playerName;	//may modify
		
		if (_launchScore.playerName != playerName)
		{
			playerName = _launchScore.playerName;
		}
		else
		{
			this.panelManager.BringInImmediate("guiLoadingScreenPanel");
			//Fade out music before loading
			eternalFlame.MusicFadeOut();

			Application.LoadLevel(gameSceneName);
		}
	}
	
	public void OnPlayerEditPressed()
	{
		if (defaultButtonAudio)
		{
			defaultButtonAudio.PlayOneShot(defaultButtonAudio.clip);
		}
		// Gives the name field input focus, after playing the default click sound when Awake found
		// one.
		UIManager.instance.FocusObject = playerTextField;
	}
	
	public void OnHighScoresPressed()
	{
		// Reassigns the shared score and switches to local mode each time, before the panel comes
		// in.
		scorePanelCtrl.gameScore = _launchScore;
		scorePanelCtrl.mode = ScorePanelHandler.modeTag.Local;
		this.panelManager.BringIn(scorePanelCtrl.panel);
	}
	
	public void OnScorePanelQuitPressed()
	{
		this.panelManager.BringIn(mainMenuPanel);
	}
	
	public void OnAboutPressed()
	{
		this.panelManager.BringIn(aboutPanelCtrl.panel);
	}
	
	public void OnAboutPanelQuitPressed()
	{
		this.panelManager.BringIn(mainMenuPanel);
	}
	
	public void OnHelpPressed()
	{
		this.panelManager.BringIn(helpPanelCtrl.panel);
	}
	
	public void OnHelpPanelQuitPressed()
	{
		this.panelManager.BringIn(mainMenuPanel);
	}
	
	public void OnExitButtonPressed()
	{
		Debug.Log("User pressed exit/escape and accepted prompt on main panel, exiting...");
		// Disables the main camera so it stops rendering, then requests the application to quit.
		Camera.main.enabled = false;
		Application.Quit();
	}
	
	public void OnMusicOnOffButtonPressed()
	{
		//Play/Mute Music
		if (0 == musicOnOffButton.StateNum)
		{
			eternalFlame.musicEnabled = true;
			eternalFlame.musicTrack = eternalFlame.musicInMenuTrackToPlay;
			eternalFlame.MusicFadeIn();		
		}
		else
		{
			eternalFlame.musicEnabled = false;
			eternalFlame.MusicFadeOut();
		}

		PlayerPrefs.SetInt(PersistenceHandler.prefsKeyMusicEnabled, eternalFlame.musicEnabled ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	//custom receiver of ezGUI button, see MainMenuPanelHandler
	public void OnTitlePanelPressed()
	{
		this.panelManager.BringIn(mainMenuPanel);
	}

	public void OnOpenGameWebsitePressed()
	{
		// The website opens only when some network is reachable; otherwise the press does nothing.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			Application.OpenURL("http://apps.game-studio.example/");
		}
	}
}

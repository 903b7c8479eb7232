using System;
using System.Collections;
using UnityEngine;

public class GameGUIHandler : MonoBehaviour
{
	/// <summary>
	/// Zero-padded to five digits, so a distance of 42.7 is rounded and shown as "DISTANCE: 00043".
	/// </summary>
	private const string guiDistanceFormat = "DISTANCE: {0,5:00000}";
	private const string guiScoreFormat = "BONUS: {0,5:00000}";
	/// <summary>
	/// Shows picked against required as two-digit pairs, so 3 of 12 becomes "03/12".
	/// </summary>
	private const string guiPickupCountFormat = "{0,2:00}/{1,2:00}";
	/// <summary>
	/// Filled with the negated countDown value, so the seconds shown are always positive.
	/// </summary>
	private const string guiCountDownFormat = "TIME LEFT: {0,3} Secs"; 
	private const string guiTurnTimeFormat = "CLEARED IN {0,3} Secs!"; 
	private const string guiNoLimitTimeFormat = "NO TIMELIMIT";
	private const string guiLimitFailedTimeFormat = "TIME OUT!!!";

	public AudioClip[] guiSounds;
	
	public SpriteText guiScoreText;
	public SpriteText guiDistanceText;
	public SpriteText guiCoinsText;
	public SpriteText guiPingusText;
	public SpriteText guiTreasuresText;
	public exSprite guiFlapWingsSprite;
	public SpriteText guiTimeText;
	public SpriteText guiLevelNameDisplay;
	public UIStateToggleBtn guiPauseButton;
	public UIPanel guiMasterPanel;
	public SimpleSprite panelBackdrop;
	
	public Color guiWarnColor = Color.red;
	public Color guiSuccessColor = Color.green;
	
	public LevelSelectPanelHandler levelSelectPanelCtrl;
	public LevelDetailPanelHandler levelDetailPanelCtrl;
	public LevelResultPanelHandler levelResultPanelCtrl;
	public PausePanelHandler pausePanelCtrl;

	[HideInInspector] public UIPanelManager panelManager;

	private UIManager ezGuiCtrl = null;
	private exSprite guiLife = null;
		
	private GameController gameCtrl = null;
	private AudioSource guiAudio = null;
	
	private Color tmpColor;

	/// <summary>
	/// Each value is an index into guiSounds, so the clips in the inspector array must be in this
	/// order.
	/// </summary>
	private enum soundTags
	{
		MenuLoop = 0,
		Click,
		ClockTick,
		LevelWon,
		LevelLost
	}	

	/// <summary>
	/// Fails hard when a required reference is missing, and takes its audio source from the first
	/// UI camera. It hooks the master panel's transitions so that bring-in starts the panel's audio
	/// and dismiss, back-pop and next-push stop it, then brings the master panel in.
	/// </summary>
	void Awake()
	{
		this.gameCtrl = GameController.instance;
		
		// check neccessary gui setup ...
		if (guiCoinsText == null || guiPingusText == null || guiTreasuresText == null 
			|| guiTimeText == null || guiPauseButton == null || guiScoreText == null || guiDistanceText == null	|| guiLevelNameDisplay == null
			|| pausePanelCtrl == null || levelSelectPanelCtrl == null || levelDetailPanelCtrl == null ||  levelResultPanelCtrl == null
			|| guiFlapWingsSprite == null)
		{
			throw new Exception("Game GUI setup: GameGui components not completely set...");
		}
		
		// get a useful ezGui reference 	
		this.ezGuiCtrl = GameObject.FindObjectOfType(typeof(UIManager)) as UIManager;
		if(this.ezGuiCtrl == null)
		{
			throw new Exception("Game GUI Init: ezGui-UIManager not found !!!");
		}
		// Needs at least one UI camera with an AudioSource; every sound played by the methods
		// below goes through this source.
		this.guiAudio = this.ezGuiCtrl.uiCameras[0].camera.audio;	// use audio from first ui camera
		
		this.panelManager = GetComponentInChildren<UIPanelManager>();
		if(panelManager == null)
		{
			throw new Exception("Game GUI Init: GamePanel UIPanelManager not found !!!");
		}
		
		EZTransition tempTransition;
		// Each transition may be missing on the panel, so a handler is attached only where
		// GetTransition returned one.
		tempTransition = this.guiMasterPanel.GetTransition(UIPanelManager.SHOW_MODE.BRING_IN);
		if (tempTransition != null)
			tempTransition.AddTransitionEndDelegate(new EZTransition.OnTransitionEndDelegate(OnMasterPanelBringIn));		
		tempTransition = this.guiMasterPanel.GetTransition(UIPanelManager.SHOW_MODE.DISMISS);
		if (tempTransition != null)
			tempTransition.AddTransitionEndDelegate(new EZTransition.OnTransitionEndDelegate(OnMasterPanelDismiss)); 	
		tempTransition = this.guiMasterPanel.GetTransition(UIPanelManager.SHOW_MODE.BACK_POP);
		if (tempTransition != null)
			tempTransition.AddTransitionEndDelegate(new EZTransition.OnTransitionEndDelegate(OnMasterPanelDismiss)); 	
		tempTransition = this.guiMasterPanel.GetTransition(UIPanelManager.SHOW_MODE.NEXT_PUSH);
		if (tempTransition != null)
			tempTransition.AddTransitionEndDelegate(new EZTransition.OnTransitionEndDelegate(OnMasterPanelDismiss)); 	

		// go ...
		guiMasterPanel.BringIn();
	}

	public string levelName
	{
		set
		{
			guiLevelNameDisplay.Text = value;
		}
	}	
	
	public float distance
	{
		set
		{
			guiDistanceText.Text = string.Format(guiDistanceFormat, value);
		}
	}
	
	public int coinsPicked
	{
		set
		{
			// Red while below the level's target and green once it is reached or passed, so 4 of 5
			// is red and 5 of 5 is green.
			guiCoinsText.SetColor((value < gameCtrl.levelCtrl.coinsToPick) ? guiWarnColor : guiSuccessColor);
			guiCoinsText.Text = string.Format(guiPickupCountFormat, value, gameCtrl.levelCtrl.coinsToPick);
		}
	}
	
	public int pingusPicked
	{
		set
		{
			guiPingusText.SetColor((value < gameCtrl.levelCtrl.pingusToPick)  ? guiWarnColor : guiSuccessColor);
			guiPingusText.Text = string.Format(guiPickupCountFormat, value, gameCtrl.levelCtrl.pingusToPick);
		}
	}

	public int treasuresPicked
	{
		set
		{
			guiTreasuresText.SetColor((value < gameCtrl.levelCtrl.treasuresToPick) ? guiWarnColor : guiSuccessColor);
			guiTreasuresText.Text = string.Format(guiPickupCountFormat, value, gameCtrl.levelCtrl.treasuresToPick);
		}
	}

	public bool flapWingsReady
	{
		set 
		{
			// Color is a struct, so it is copied, its alpha changed, then written back; 1 means
			// ready and 0.3 shows a dimmed icon.
			tmpColor = guiFlapWingsSprite.color;
			tmpColor.a = value ? 1f : 0.3f;
			guiFlapWingsSprite.color = tmpColor;
		}
	}

	/// <summary>
	/// The sign carries the meaning. Negative is seconds left in a limit, positive is the time the
	/// level was cleared in, and zero is either no limit or time out.
	/// </summary>
	public int countDown
	{
		set
		{
			if(value == 0)
			{
				// Zero depends on the color left by the previous call. It reads as a time out only
				// if the last countdown was in the warning range, since any earlier green text
				// gives "NO TIMELIMIT".
				if(guiTimeText.Color == guiWarnColor)
				{
					guiTimeText.Text = guiLimitFailedTimeFormat;
				} else {
					guiTimeText.Text = guiNoLimitTimeFormat;	
				}
			} else if ( value > 0)
			{
				// show turn time
				guiTimeText.SetColor(guiSuccessColor);
				guiTimeText.Text = string.Format(guiTurnTimeFormat, value);
			} 

			if (value < 0)
			{
				// show countdown up to timelimit
				guiTimeText.Text = string.Format(guiCountDownFormat, -value);

				// True for -10 to -1, so at -7 the text reads "TIME LEFT:   7 Secs" in red and a
				// tick plays on every such set. At -30 it stays green and silent.
				if(value > -11)
				{
					// warn if time is near to be over
					guiTimeText.SetColor(guiWarnColor);
					this.ClockTickSound();
				}  else {
					guiTimeText.SetColor(guiSuccessColor);
				}
			}			
		}
	}	
	
	public int score
	{
		set
		{
			guiScoreText.Text = string.Format(guiScoreFormat, value);
		}
	}

	/// <summary>
	/// Toggles each counter's parent object, so everything under those parents is shown or hidden
	/// with it.
	/// </summary>
	public void EnableExtendedPlayGui(bool flag)
	{
		guiCoinsText.transform.parent.gameObject.SetActive(flag);
		guiPingusText.transform.parent.gameObject.SetActive(flag);
		guiTreasuresText.transform.parent.gameObject.SetActive(flag);
	}
	
	public void HidePanelBackdrop(bool flag) 
	{
		// The flag is inverted: true deactivates the backdrop.
		panelBackdrop.gameObject.SetActive(!flag);
	}

	/**
	 * Panel level selection related gui actions  
	 * 
	*/
	public void ShowLevelSelectPanel()
	{
		panelManager.BringIn(levelSelectPanelCtrl.panel);
	}
	
	public void HideLevelSelectPanel()
	{
		panelManager.Dismiss();
	}

	
	public void ShowLevelDetailPanel(UIPanel caller)
	{
		ShowLevelDetailPanel(gameCtrl.eternalFlame.activeLevelIndex, caller);
	}

	/// <summary>
	/// An index outside levelInfoAssets is silently ignored, and no panel is shown.
	/// </summary>
	public void ShowLevelDetailPanel(int index, UIPanel caller)
	{
		if (index >= 0 && index < this.gameCtrl.eternalFlame.levelInfoAssets.Length) 
		{
			levelDetailPanelCtrl.DisplayLevelInfo(index);

			guiMasterPanel.BringIn();
			HidePanelBackdrop(false);
			// Stored before bringing the panel in so the detail panel knows which panel called it.
			levelDetailPanelCtrl.previousPanel = caller;
			panelManager.BringIn(levelDetailPanelCtrl.panel);
		}
	}
	
	public void HideLevelDetailPanel()
	{
		panelManager.Dismiss();
	}

	/**
	 * Panel result related gui actions  
	 * 
	*/
	public void ShowLevelResultPanel(int score, int levelHighScore)
	{
		// The result panel appears two seconds later through a coroutine, using the scores passed
		// in now.
		StartCoroutine(ShowResultPanelDelayed(score, levelHighScore, 2.0f));
	}
	
	private IEnumerator ShowResultPanelDelayed(int score, int levelHighScore, float delay) 
	{
		yield return new WaitForSeconds(delay);

		// Stays null when no header is found for the next level asset, and is passed on as null.
		string nextLevelName = null;
		LevelHandler.LevelInfoHeader liHeader = LevelHandler.GetLevelInfoHeader(gameCtrl.eternalFlame.nextLevelInfoAsset);
		if (liHeader != null)
			nextLevelName = liHeader.name;

		levelResultPanelCtrl.DisplayLevelResult(gameCtrl.levelCtrl.levelName, score, levelHighScore, nextLevelName);

		guiMasterPanel.BringIn();
		HidePanelBackdrop(false);
		this.panelManager.BringIn(levelResultPanelCtrl.panel);
	}
	
	public void HideLevelResultPanel()
	{
		this.panelManager.Dismiss();
	}
	

	/**
	 * Panel pause related gui actions  
	 * 
	*/
	public void OnPauseButtonPressed()
	{
		gameCtrl.OnGuiPausePressed();
	}
	
	/// <summary>
	/// The backdrop is hidden before the pause panel comes in over the master panel.
	/// </summary>
	public void OnGamePaused()
	{
		HidePanelBackdrop(true);
		
		guiPauseButton.SetToggleState("Paused");
		guiMasterPanel.BringIn();
		panelManager.BringIn(pausePanelCtrl.panel);
	}
	
	/// <summary>
	/// The child panel is dismissed before the master panel; the master dismiss then stops the
	/// panel audio through OnMasterPanelDismiss.
	/// </summary>
	public void OnGameUnpaused()
	{
		panelManager.Dismiss();
		guiMasterPanel.Dismiss();

		guiPauseButton.SetToggleState("Unpaused");
	}

	public void OnResultsGoPressed()
	{
		// Only dismisses when the result panel is active, but the restart below runs in either
		// case.
		if (levelResultPanelCtrl.gameObject.activeSelf) {
			panelManager.Dismiss();		// dismiss panel with delayed invocation
		}

		// start new level
		gameCtrl.OnGuiRestartPressed();
	}
	
	public void ClickSound()
	{
		guiAudio.PlayOneShot(guiSounds[(int) soundTags.Click]);		
	}
	
	public void ClockTickSound()
	{		
		guiAudio.PlayOneShot(guiSounds[(int) soundTags.ClockTick]);
	}
	
	public void LevelWonSound()
	{
		guiAudio.PlayOneShot(guiSounds[(int) soundTags.LevelWon]);
	}
	
	public void LevelLostSound()
	{
		guiAudio.PlayOneShot(guiSounds[(int) soundTags.LevelLost]);
	}
	
	/// <summary>
	/// Escape is ignored while any panel or the master panel is in transition.
	/// </summary>
	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(panelManager.TransitioningPanelCount == 0 && !guiMasterPanel.IsTransitioning)
			{
				// A visible panel receives OnEscapePressed by SendMessage, so each panel needs
				// such a method. With no panel, Escape acts like the pause button.
				if(panelManager.CurrentPanel != null)
				{
					// handle current visible panel (level complete, level select, ...)
					panelManager.CurrentPanel.SendMessage("OnEscapePressed");
				} else {
					// game playing ?
					this.OnPauseButtonPressed();
				}
			}
		}
	}
	
	public void OnMasterPanelBringIn(EZTransition transition)
	{		
		// Starts the clip only if it isn't already playing, so a repeated bring-in doesn't restart
		// it.
		if (!guiMasterPanel.audio.isPlaying) {
			guiMasterPanel.audio.Play();
		}		
	}
	
	public void OnMasterPanelDismiss(EZTransition transition)
	{
		guiMasterPanel.audio.Stop();
	}
}

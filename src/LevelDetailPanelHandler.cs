/*
 * Fills the level detail panel. DisplayLevelInfo reads a level's header from the persistent level
 * assets and the player's scores, and private setters turn each value into formatted text. Every
 * child button calls back into this script. Play starts the remembered level through
 * GameController. Back returns either to a panel handed in as previousPanel or through the panel
 * manager's history.
 */
using UnityEngine;

//Derive/Copy and customize for your own needs. Fill captions with logic in derivative.
public class LevelDetailPanelHandler : MonoBehaviour
{
	const string levelNameFormat 			= "{1}";
	/// <summary>
	/// Scores are padded to six digits, so 1234 shows as "Level Highscore:  001234". Counts use two
	/// digits, so 7 coins reads "07 Coins to collect".
	/// </summary>
	const string highScoreFormat			= "Level Highscore:  {0,6:000000}";
	const string totalScoreFormat			= "Total: {0,6:000000}";
	const string coinsToPickFormat			= "{0,2:00} Coins to collect";
	const string pingusToPickFormat			= "{0,2:00} Penguins to rescue";
	const string treasuresToPickFormat		= "{0,2:00} Albatrosses to loot";
	const string timeLimitFormat			= "{0,2:00} Seconds to complete";
	const int maxBodyTextLength			= 200;
	
	public GameGUIHandler guiCtrl;
	public SpriteText levelNameText;
	public SpriteText descriptionText;
	public SpriteText highScoreText;
	public SpriteText totalScoreText;
	public SpriteText coinsToPickText;
	public SpriteText pingusToPickText;
	public SpriteText treasuresToPickText;
	public SpriteText timeLimitText;
	/// <summary>
	/// A caller opening this panel from another one sets this. OnBackPressed returns there once and
	/// then clears it.
	/// </summary>
	public UIPanel previousPanel;		//if we came from a connectd panel

	GameController gameCtrl;
	UIPanel _panel;

	/// <summary>
	/// Index of the level last displayed, or -1 if the last request was out of range. OnPlayPressed
	/// passes it to GameController as is.
	/// </summary>
	int levelIndex;
	

	void Awake()
	{
		_panel = GetComponent<UIPanel>();			// link to our panel
		gameCtrl = GameController.instance;			// link to game-controller instance
		if (gameCtrl == null) throw new System.Exception ("LevelSelectPanel: no GameController instance!!!");
		if (guiCtrl == null) Debug.Log("LevelSelectPanel: GameGUIHandler not set");
		
		//initialize all buttons with connected receiving methods...
		foreach(UIButton button in GetComponentsInChildren<UIButton>())
		{	//note: this NEEDS to be ONE object type (either script actually the same object (instance)
			// or targetName.
			button.scriptWithMethodToInvoke = this;
		}

		_panel.AddValueChangedDelegate(OnPanelBringIn);
		
		// Zero puts the no-requirement texts into the count fields and 000000 into the high score
		// before any level is shown.
		coinsToPick = pingusToPick = treasuresToPick = highScore = timeLimit = 0;
	}
	
	//Show properties or default behaviour if out of range.
	public void DisplayLevelInfo(int index)
	{
		// An index outside the asset array leaves the displayed texts unchanged and only sets
		// levelIndex to -1.
		if (index >= 0 & index < gameCtrl.eternalFlame.levelInfoAssets.Length)
		{
			levelIndex = index;	//memorize and allow later access...
			LevelHandler.LevelInfoHeader levelInfo = LevelHandler.GetLevelInfoHeader(gameCtrl.eternalFlame.levelInfoAssets[levelIndex]);
			levelName = levelInfo.name;
			description = levelInfo.description;
			coinsToPick = levelInfo.coinsToPick;
			pingusToPick = levelInfo.pingusToPick;
			treasuresToPick = levelInfo.treasuresToPick;
			timeLimit = levelInfo.timeLimit;
			highScore = gameCtrl.gameScore.GetLevelHighScore(levelIndex);
			totalScore = gameCtrl.gameScore.scoreTotal;
		}
		else
		{
			levelIndex = -1;
		}
	}
	
	//EZ GUI provides Delegate for Panel, here's how we use it...
	public void OnPanelBringIn(IUIObject obj) 
	{
		if (obj == _panel) 
		{
		}
	}
	
	public UIPanel panel
	{
		get { return _panel; }
	}
	
	void OnPlayPressed()
	{
		gameCtrl.OnGuiStartGamePressed(levelIndex);
		guiCtrl.guiMasterPanel.Dismiss();
		
		// Clearing it makes later Back presses fall back to MoveBack unless a caller sets it
		// again.
		previousPanel = null;	//for safety, back to normal...
	}
	
	void OnBackPressed()
	{
		if (previousPanel != null)
		{
			guiCtrl.panelManager.BringIn (previousPanel);
			previousPanel = null;
		}
		else guiCtrl.panelManager.MoveBack();
	}

	public void OnEscapePressed()
	{
		OnBackPressed();
	}



	string levelName
	{
		set 
		{
			// The current format uses only argument {1}, so both branches show just the name.
			if (gameCtrl.eternalFlame.activeLevelIndex == 0) levelNameText.Text = value;
			else levelNameText.Text = string.Format(levelNameFormat, gameCtrl.eternalFlame.activeLevelIndex, value);
		}
	}
	
	string description
	{
		set { descriptionText.Text = value; }
	}
	
	int highScore
	{
		set 
		{ 
			// Negative scores are clamped and shown as 000000.
			if (value < 0) value = 0; 
			highScoreText.Text = string.Format(highScoreFormat, value); 
		}
	}
	
	int totalScore
	{
		set 
		{ 
			if (value < 0) value = 0; 
			totalScoreText.Text = string.Format(totalScoreFormat, value);
		}
	}
	
	int coinsToPick
	{
		set
		{	
			// A count of zero means there is no requirement and shows an invitation text instead
			// of a number. The penguin, treasure and time-limit setters follow the same rule.
			if (value == 0) coinsToPickText.Text = "As You like, collect for Score!";
			else coinsToPickText.Text = string.Format(coinsToPickFormat, value);
		}
	}
	
	public int pingusToPick
	{
		set
		{	
			if (value == 0) pingusToPickText.Text = "As You like, collect for Score!";
			else pingusToPickText.Text = string.Format(pingusToPickFormat, value);
		}
	}

	int treasuresToPick
	{
		set
		{	
			if (value == 0) treasuresToPickText.Text = "As You like, collect for Score!";
			else treasuresToPickText.Text = string.Format(treasuresToPickFormat, value);
		}
	}

	int timeLimit
	{
		set
		{	
			if (value == 0) timeLimitText.Text = "Take Your Time, no Limit!";
			else timeLimitText.Text = string.Format(timeLimitFormat, value);
		}
	}
}

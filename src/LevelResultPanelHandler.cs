/*
 * Fills the panel shown after a level. DisplayLevelResult writes the level name, the scores and
 * the next level's name, picks the header and decides whether the next-level button works. Child
 * buttons call back into this script. Back, level select and replay are handed to GameController,
 * and Next opens the detail panel for the following level.
 */
using UnityEngine;

//Derive/Copy and customize for your own needs. Fill captions with logic in derivative.
public class LevelResultPanelHandler : MonoBehaviour
{
	const string levelNameFormat 			= "{1}";
	const string resultScoreFormat			= "Score: {0,6:000000}";
	const string highScoreFormat			= "Level Highscore:  {0,6:000000}";
	const string totalScoreFormat			= "Total: {0,6:000000}";
	const string nextLevelNameFormat		= "{0}";
	const string defaultHeader				= "LEVEL CLEARED!\n\nNEXT LEVEL:";
	/// <summary>
	/// The bracketed codes are SpriteText colour tags that switch the text colour partway through.
	/// </summary>
	const string newHighScoreHeader			= "[#FF6C00]NEW HIGHSCORE!\n\n[#FFFFFF]NEXT LEVEL:";
	const string noNextLevelName			= "-----";
	const string noNextLevelNameLite		= "GET THE FULL VERSION FOR MORE!";

	public GameGUIHandler guiCtrl;
	public SpriteText levelNameText;
	public SpriteText highScoreText;
	public SpriteText totalScoreText;
	public SpriteText headerText;
	public SpriteText resultScoreText;
	public SpriteText nextLevelNameText;
	public UIButton nextLevelButton;

	GameController gameCtrl;
	UIPanel _panel;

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
		
		// Starting texts shown before any result is displayed.
		highScore = resultScore = 0;
		headerText.Text = defaultHeader;
	}
	
	//DETAILED INFO SCREEN...
	public void DisplayLevelResult(string lvlname, int score, int levelHighScore, string next)
	{
		levelName = lvlname;
		resultScore = score;
		highScore = levelHighScore;
		totalScore = gameCtrl.gameScore.scoreTotal;
		// An empty next name means there is no following level. The lite build shows a
		// full-version prompt and leaves the button's enabled state as it was. The full build
		// shows dashes and disables the button.
		if (string.IsNullOrEmpty(next))
		{
			if (PersistenceHandler.instance.isLiteVersion) nextLevelName = noNextLevelNameLite;
			else
			{	nextLevelName = noNextLevelName;
				nextLevelButton.controlIsEnabled = false;
			}
		}
		else 
		{	
			nextLevelName = next;
			nextLevelButton.controlIsEnabled = true;
		}
		// The header reports a new high score whenever the score equals the passed level high
		// score, for example a score of 500 with a high score of 500. Any other pair gets the
		// default header.
		if (score == levelHighScore) headerText.Text = newHighScoreHeader;
		else headerText.Text = defaultHeader;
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
	
	string levelName
	{
		set 
		{
			if (gameCtrl.eternalFlame.activeLevelIndex == 0) levelNameText.Text = value;
			else levelNameText.Text = string.Format(levelNameFormat, gameCtrl.eternalFlame.activeLevelIndex, value);
		}
	}
	
	int highScore
	{
		set 
		{ 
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
	
	int resultScore
	{
		set { resultScoreText.Text = string.Format(resultScoreFormat, value); }
	}
	
	string nextLevelName
	{
		set { nextLevelNameText.Text = string.Format(nextLevelNameFormat, value); }
	}

	
	void OnBackPressed()
	{
		gameCtrl.OnGuiQuitPressed();
	}
	
	void OnLevelSelectPressed()
	{
		gameCtrl.OnGuiChangeLevelPressed();
	}
	
	void OnReplayLevelPressed()
	{
		gameCtrl.OnGuiRestartPressed();	
		// The restart request is sent first, then the master panel is dismissed.
		guiCtrl.guiMasterPanel.Dismiss();	// bring inactive
		
	}
		
	void OnNextLevelPressed()
	{
		// Passing this panel as previousPanel lets Back on the detail panel return here. At the
		// last level, lite builds open the full-version offer and full builds do nothing.
		if (!gameCtrl.eternalFlame.isLastLevel) 
			guiCtrl.ShowLevelDetailPanel(gameCtrl.eternalFlame.activeLevelIndex + 1, _panel);
		else if (gameCtrl.eternalFlame.isLiteVersion) gameCtrl.OnGuiGetFullVersionPressed();
	}
	
	public void OnEscapePressed()
	{
		OnBackPressed();
	}
}

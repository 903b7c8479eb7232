/*
 * Builds a grid of level buttons on a selection panel and keeps their lock state and score text up
 * to date. Awake caches the panel and game controller, points every child button's callback at
 * this component and registers a panel value-change delegate. Start creates one button per level
 * asset and then refreshes them all. The refresh runs again whenever the panel reports a change.
 * Pressing a level button stores its index as the active level and asks the GUI handler to show
 * the detail panel.
 */
using UnityEngine;
using System;

public class LevelSelectPanelHandler : MonoBehaviour {

	public GameGUIHandler guiCtrl;
	public LevelDetailPanelHandler _detailPanelCtrl;
	public UIButton levelButtonPrefab=null;
	public Vector3 buttonStartPos = new Vector3(-150f,50f,0);
	public Vector2 buttonOffset = new Vector2(150f,-75f);	
	public int columns = 3;
			
	GameController gameCtrl;	
	UIPanel _panel;
	
	/// <summary>
	/// A missing GameController or GUI handler aborts with an exception, but a missing button
	/// prefab is only logged.
	/// </summary>
	void Awake() {
	  _panel=GetComponent<UIPanel>();
	  gameCtrl=GameController.instance;
		
		if(gameCtrl==null) 
		  throw new System.Exception("LevelSelectPanel: no GameController instance!!!");
				
		if(guiCtrl==null) 
		  throw new System.Exception("LevelSelectPanel: GuiController not set");		
				
		if(levelButtonPrefab==null) 
		  Debug.Log("PanelHandler: "+name+" levelButtonPrefab not set");	

    // This only reaches buttons that already exist at wake-up; buttons built later in
    // BuildLevelButtons set their callback target themselves.
    UIButton[] buttons=gameObject.GetComponentsInChildren<UIButton>();
    foreach(UIButton b in buttons) {
      b.scriptWithMethodToInvoke=this;
    }		
		
		_panel.AddValueChangedDelegate(OnPanelBringIn);	
  
	}
	
	void Start() {
    BuildLevelButtons();
    RefreshLevelButtons();
	}

  public UIPanel panel { get { return _panel; } }
  
  /// <summary>
  /// Hides the backdrop and re-reads every level's high score each time this panel reports a value
  /// change.
  /// </summary>
  public void OnPanelBringIn(IUIObject obj) {
    if((UIPanel)obj==_panel) {
      guiCtrl.HidePanelBackdrop(false);
      RefreshLevelButtons();
    }  
  }		

	public void OnBackPressed() {
	  gameCtrl.OnGuiQuitPressed();
	}
	
  void RefreshLevelButtons() {
		int hiscore;
		bool lockedButtonAvailable=false;

    LevelButtonHandler[] buttons=GetComponentsInChildren<LevelButtonHandler>();
    
    // A negative high score counts as unplayed. The first such button stays unlocked and each
    // later one is locked, and all of them show 0. For example, scores 120, -1, -1 give an
    // unlocked button showing 0 and then a locked button showing 0. A score of exactly 0 leaves
    // isLocked as it was.
    foreach(LevelButtonHandler lbh in buttons) {
    
		  lbh.scoreText=String.Empty;
		  hiscore=gameCtrl.gameScore.GetLevelHighScore(lbh.levelInfoIndex);
		  
      if(hiscore<0) {
        lbh.isLocked=lockedButtonAvailable;
        lockedButtonAvailable=true;
        hiscore=0;		  
      } else if(hiscore>0) {
        lbh.isLocked=false;
      }
      lbh.scoreText=hiscore.ToString();			
		    
    }

	}	
	
	void BuildLevelButtons() {
		UIButton buttonInst;
		LevelButtonHandler lbh;		
	
	  Vector3 buttonPos=buttonStartPos;
	
	  // Levels are placed row by row, with columns buttons per row.
	  for(int i=0;i<gameCtrl.eternalFlame.levelInfoAssets.Length;i++) {

      buttonInst=Instantiate(levelButtonPrefab) as UIButton;
      buttonInst.name=i+": "+gameCtrl.eternalFlame.levelInfoAssets[i].name;
      
			buttonInst.transform.parent=this.transform;
			buttonInst.transform.localPosition=buttonPos;
			
			buttonInst.Text=gameCtrl.eternalFlame.levelInfoAssets[i].name.ToUpper();
			buttonInst.soundOnClick=UIManager.instance.uiCameras[0].camera.audio;
		  buttonInst.scriptWithMethodToInvoke=this;
			buttonInst.methodToInvoke="OnLevelButtonPressed";
			
			lbh=buttonInst.GetComponent<LevelButtonHandler>();
			if(lbh!=null) {
			  lbh.levelInfoIndex=i;
			}
			
		  // compute position of next level button
			buttonPos.x=buttonStartPos.x+((i+1)%columns)*buttonOffset.x;
			buttonPos.y=buttonStartPos.y+((i+1)/columns)*buttonOffset.y;
	  }			
	}

  void OnLevelButtonPressed() {
		// The invoked method takes no arguments, so the pressed button is recovered from the UI
		// manager's last pressed transform.
		LevelButtonHandler lbh=UIManager.instance.lastPressedTransform.GetComponent<LevelButtonHandler>();		
	  if(lbh!=null) {
		  gameCtrl.eternalFlame.activeLevelIndex=lbh.levelInfoIndex;
		  guiCtrl.ShowLevelDetailPanel(_panel);
		}
	}
	
	public void OnLockedLevelButtonPressed() {
    gameCtrl.SendMessage("OnGuiGetFullVersionPressed");
	}
	
	public void OnEscapePressed () {
		OnBackPressed();
	}

}

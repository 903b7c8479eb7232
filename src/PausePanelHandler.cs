/*
 * Runs the pause menu and forwards each button to the matching GameController method. Awake
 * requires a GameController instance and a GUI handler, routes every child button's callback to
 * this component and registers a panel value-change delegate. Escape acts like Resume.
 */
using UnityEngine;

public class PausePanelHandler : MonoBehaviour {

	public GameGUIHandler guiCtrl;
	
	GameController gameCtrl;
	UIPanel _panel;

	void Awake() {
	  _panel=GetComponent<UIPanel>();
	  gameCtrl=GameController.instance;
		
		if(gameCtrl==null) 
		  throw new System.Exception("PausetPanel: no GameController instance!!!");
				
		if(guiCtrl==null)
		  throw new System.Exception("PausePanel: GameGUIHandler not set");		
		
    UIButton[] buttons=gameObject.GetComponentsInChildren<UIButton>();
    foreach(UIButton b in buttons) {
      b.scriptWithMethodToInvoke=this;
    }		
		
		_panel.AddValueChangedDelegate(OnPanelBringIn);

  }
  
  public UIPanel panel { get { return _panel; } }
  
  public void OnPanelBringIn(IUIObject obj) {
    if(obj==_panel) {    
    }  
  }	

	public void OnResumeButtonPressed() {
	  gameCtrl.OnGuiPausePressed();
	}

	public void OnRestartButtonPressed() {
	  gameCtrl.OnGuiRestartPressed();
	}

	public void OnChangeLevelButtonPressed() {
	  gameCtrl.OnGuiChangeLevelPressed();
	}

	public void OnExitButtonPressed() {
	  gameCtrl.OnGuiQuitPressed();
	}	
	
	
	/// <summary>
	/// Escape resumes play through the same controller call as the Resume button.
	/// </summary>
	public void OnEscapePressed () {
		OnResumeButtonPressed();
	}
}

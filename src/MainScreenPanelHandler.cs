/*
 * Controls the main screen and asks for confirmation before the game is quit. Awake wires the exit
 * button and the player-name field to this component. It throws if the message prefab, the master
 * controller or the name field is missing. Quitting shows a message panel with an exit prompt. OK
 * sends OnExitButtonPressed to masterCtrl, and Cancel dismisses the prompt. Escape cancels an open
 * prompt or opens a new one.
 */
using UnityEngine;

public class MainScreenPanelHandler : MonoBehaviour {

  const string GameExitPromptHeader="Leaving Game...";
  const string GameExitPromptBody="Really leave the Game\n and quit ?";
  
  public MonoBehaviour masterCtrl;
  public UITextField playerNameTextField=null;
  public GameObject messagePanelPrefab=null;
  public UIButton exitButton = null;  
  public GUIStyle invisibleGUIStyle;

	MessagePanelHandler messagePanelCtrl;
  string onGUIPlayerName;
  Rect onGUIPlayerNameRect;
  Vector2 tmpVec2;
  Vector3 tmpVec3;
  GUIStyle invStyle=null;
  GUIStyleState invStyleState=null;
  TouchScreenKeyboard customKeyboard=null;

	void Awake() {
	
	  if(exitButton==null) {
	    Debug.Log("MainPanel setup: exit button not defined");
	  } else {
	    exitButton.scriptWithMethodToInvoke=this;
	  }
		
		if(messagePanelPrefab==null || masterCtrl==null || playerNameTextField==null) {
		  throw new System.Exception("PanelHandler: "+name+" Panels not configured correctly");
		}

    playerNameTextField.AddFocusDelegate(OnPlayerNameFocused);
    playerNameTextField.scriptWithMethodToInvoke=this;
    playerNameTextField.methodToInvoke="OnPlayerNameEvent";
		
	}
	
	public void OnPlayerNameEvent () {
	  Debug.Log("Something happened with PlayerName Textfield...");
	}

	public void OnPlayerNameFocused (UITextField tf) {
	  Debug.Log("PlayerName focused...");
	}
	
	public void OnQuitPressed () {
		// The dialog is created on first use. If a dialog was destroyed after a button press,
		// Unity's overloaded null check reports it as null, so a fresh one is instantiated.
		if(messagePanelCtrl==null) {
			messagePanelCtrl=(Instantiate(messagePanelPrefab) as GameObject).GetComponent<MessagePanelHandler>();
		}
	
		messagePanelCtrl.transform.position=transform.position;
		// Moves the dialog 50 units along its own negative z axis from this panel's position
		// before parenting it here.
		messagePanelCtrl.transform.Translate(0f,0f,-50f);
		messagePanelCtrl.transform.parent=transform;
		
		// Setting masterCtrl to this routes the dialog's OK and Cancel back to the two handlers
		// below.
		messagePanelCtrl.masterCtrl=this;
		messagePanelCtrl.panelHeader=GameExitPromptHeader;
		messagePanelCtrl.panelBody=GameExitPromptBody;
		messagePanelCtrl.panel.BringIn();
	}
	
	public void OnMessagePanelOkPressed() {
	  masterCtrl.SendMessage("OnExitButtonPressed");
	}

	public void OnMessagePanelCancelPressed() {
		messagePanelCtrl.panel.Dismiss();
	}
	
	public void OnEscapePressed() {
	  // Escape closes a visible prompt through its Cancel path; otherwise it opens the quit
	  // prompt.
	  if(messagePanelCtrl!=null && messagePanelCtrl.panel.active==true) {
	    messagePanelCtrl.OnCancelPressed();
	  } else {
		  OnQuitPressed();
	  }
	}
}

/*
 * Provides a reusable dialog with header and body text, OK and Cancel buttons, and a mode that
 * hides Cancel for plain messages. A button press records which button fired and sends
 * OnMessagePanelOkPressed or OnMessagePanelCancelPressed to masterCtrl. If destroyOnDismiss is
 * set, the panel object is then destroyed. When no master is assigned, the panel is its own master
 * and its handlers just dismiss it.
 */
using UnityEngine;

public class MessagePanelHandler : MonoBehaviour {

  const int maxBodyTextLength=240;
  public MonoBehaviour masterCtrl;
  public SpriteText headerText=null;
  public SpriteText bodyText=null;  
  public UIButton okButton=null;
  public UIButton cancelButton=null;
  public bool destroyOnDismiss=true;
  
  UIPanel _panel;
  buttonId _lastButtonPressed;
  Vector3 okButtonHome;

  void Awake () {
    _panel=this.gameObject.GetComponent<UIPanel>();
    _lastButtonPressed=buttonId.None;

    if(headerText==null || bodyText==null || okButton==null || cancelButton==null) {
      throw new System.Exception("PanelHandler: "+name+" setup contains errors");
    }
        
    // Falls back to itself so the SendMessage calls always have a receiver that dismisses the
    // panel.
    if(masterCtrl==null) {
      masterCtrl=this;
    }
    
    UIButton[] buttons=this.gameObject.GetComponentsInChildren<UIButton>();
    foreach(UIButton b in buttons) {
      b.scriptWithMethodToInvoke=this;
    }   

	  // Records the OK button's world position so OkCancel mode can move it back after Message
	  // mode has shifted it.
	  okButtonHome=okButton.transform.position;		
  }
  
  public UIPanel panel { 
    get {
      return _panel;
    
    }
  }
  
  public modeTag mode {
    set {
      switch(value) {
        case modeTag.Message:
          cancelButton.Hide(true);
          // Shifts the OK button along x by the gap between the panel's and the button's x
          // positions, so the single button lines up with the panel.
          okButton.transform.Translate(transform.position.x-okButton.transform.position.x,0f,0f);
          break;
          
        case modeTag.OkCancel:
          cancelButton.Hide(false);
          okButton.transform.position=okButtonHome;
          cancelButton.gameObject.SetActive(true);
          break;

        default:
          break;
      }
    }
  }

  public string panelHeader {
    get {
      return headerText.Text;  
    }
    
    set {
      headerText.Text=value;
    }
  }


  public string panelBody {
    get {
      return bodyText.Text;  
    }
    
    set {
      // Truncates the body to 240 characters; a 300-character text keeps only its first 240, while
      // shorter text is kept whole.
      bodyText.Text=value.Substring(0,Mathf.Min(value.Length,maxBodyTextLength));
    }
  }

  public buttonId lastButtonPressed {
    get {
      return _lastButtonPressed;
    }
  }
  
  /// <summary>
  /// Clears the recorded button so a reused dialog does not report a press from an earlier showing.
  /// </summary>
  public void Reset() {
    _lastButtonPressed=buttonId.None;    
  }
  
	public void OnCancelPressed() {
	  _lastButtonPressed=buttonId.Cancel;
	  masterCtrl.SendMessage("OnMessagePanelCancelPressed");
	  // Unity's Destroy is deferred to the end of the frame, so the master's Dismiss call on this
	  // panel still finds it alive.
	  if(destroyOnDismiss) {
	    Destroy(gameObject);
	  }	  
	}

	public void OnOkPressed() {
	  _lastButtonPressed=buttonId.Ok;		
	  masterCtrl.SendMessage("OnMessagePanelOkPressed");
	  if(destroyOnDismiss) {
	    Destroy(gameObject);
	  }	  
	}
	
	public void OnMessagePanelOkPressed() {
		panel.Dismiss();
	}

	public void OnMessagePanelCancelPressed() {
		panel.Dismiss();
	}

	
  public enum buttonId {
    None=0,
    Cancel,
    Ok
  }
  
  public enum modeTag {
    OkCancel=0,
    Message
  }
}

/*
 * Fills a panel with a fixed header and body text and routes its buttons back to this component.
 * Awake finds the panel and the child panel manager, checks that the two text fields and the
 * manager are set, and points every child button at this script. Forward and back presses step the
 * child panel manager. Quit and escape both notify the master controller by message name, and the
 * master controller falls back to this component when none is assigned.
 */
using UnityEngine;

public class AboutPanelHandler :	MonoBehaviour
{
	private const string textHeader = "ABOUT";
	private const string textBody =
		"A Bluefjord Studio Production (c) 2013\nAll Rights Reserved\n\n" +
		"Enhanced Gameconcept, Coding:[#FF6600]\n\tJohn 'jdoe' Doe\n[#FFFFFF]Original Game Idea and Characters:[#FF6600]\n\tJane Roe\n[#FFFFFF]www.studio.example | www.game.example\n";

	public MonoBehaviour masterCtrl;
	
	public SpriteText headerText;
	public SpriteText bodyText;
	public GameObject historyButtonGroup;
	public GameObject optionalPanel;
	
	private UIPanel _panel;
	private UIPanelManager subPanelCtrl;
	
	
	void Awake ()
	{	
		_panel = gameObject.GetComponent<UIPanel>();
		subPanelCtrl = gameObject.GetComponentInChildren<UIPanelManager>();
		
		if (historyButtonGroup != null) {
			// An assigned history button group is removed at start, so it never appears on this
			// panel.
			Destroy(historyButtonGroup);
		}
		
		// This check must come before the setters at the end of Awake, because those setters write
		// straight into headerText and bodyText.
		if (headerText == null || bodyText == null || subPanelCtrl == null) {
			throw new System.Exception("PanelHandler: " + name + " setup contains errors");
		}
		
		if (masterCtrl == null) {
			Debug.Log("PanelHandler: " + name + "master controller not set, attaching to self");
			// With itself as master, OnQuitPressed sends the quit message to this panel's own
			// GameObject.
			masterCtrl = this;
		}
		
		
		// Each UIButton found under this object, inactive ones excluded, gets this component as
		// the script whose methods it invokes, so the On...Pressed handlers below receive the
		// presses.
		foreach (UIButton button in gameObject.GetComponentsInChildren<UIButton>()) {
			button.scriptWithMethodToInvoke = this;
		}
		
		panelHeader = textHeader;
		panelBody = textBody;
	}
	
	public UIPanel panel {
		get { return _panel; }
	}
	
	public string panelHeader {
		get { return headerText.Text; }
		set { headerText.Text = value; }
	}
	
	public string panelBody {
		get { return bodyText.Text; }
		set { bodyText.Text = value; }
	}
	
	/// <summary>
	/// Moves to the next subpanel, if available
	/// </summary>
	public void OnForwardPressed()
	{
		subPanelCtrl.MoveForward();
	}
	
	/// <summary>
	/// Moves to the previous subpanel, if available
	/// </summary>
	public void OnBackwardPressed()
	{
		subPanelCtrl.MoveBack();
	}
	
	/// <summary>
	/// Informs the parent controller that the panel has been closed
	/// </summary>
	public void OnQuitPressed()
	{
		// SendMessage looks the method up by name on every component of the master's GameObject.
		masterCtrl.gameObject.SendMessage("OnAboutPanelQuitPressed");
	}




	/// <summary>
	/// Programmatic pressing of one of the buttons
	/// </summary>
	public void OnEscapePressed()
	{	
		OnQuitPressed();
	}

}

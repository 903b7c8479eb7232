/*
 * Drives a help screen of four text pages. Awake fills the header and body text objects from the
 * built-in strings, points every child button at this script and listens for the panel's value
 * change. When the panel itself changes, the inner panel manager shows page 0. Forward and back
 * buttons step through the pages. Quit or escape sends OnAboutPanelQuitPressed to masterCtrl's
 * GameObject, which is this object when masterCtrl is left unset.
 */
using UnityEngine;

public class HelpPanelHandler : MonoBehaviour {
	/// <summary>
	/// Indexed in step with headerSpriteTexts, so Awake fails if more than four header text objects
	/// are assigned.
	/// </summary>
	private static readonly string[] textHeaders =
	{
		"HOW TO PLAY: INTRO",
		"HOW TO PLAY: PINGU CONTROL",
		"HOW TO PLAY: ITEMS AND SCENERY",
		"HOW TO PLAY: FINISHING A LEVEL"
	};
	
	/// <summary>
	/// Indexed in step with bodySpriteTexts, so no more than four body text objects may be
	/// assigned.
	/// </summary>
	private static readonly string[] textBodies =
	{
"[#FFAA00]Alert![#FFFFFF]\nYour Pingu Friends have gone missing !\n" +
"Some carelessly toyed with Balloons\ntoo big for them." +
"Others even got\ncaged up by some unknown Evil...\n" +
"\n[#FFAA00]Your Task:[#FFFFFF]\n" +
"Rescue those poor little Fellows !\n" +
"Solve the Level by picking up specific \nItems " +
"and grab more Goodies for Bonus.\n" +
"Proceed to the next Level after that.\n",
		
	  "[#FFAA00]Launching:[#FFFFFF]\n" +
"Tap (Mobile) or Click once to jump off.\n" +
"Tap or Click again to swing Yeti's Club.\n" +
"Time this for best Speed and Hit Angle.\n" +
"\n[#FFAA00]Flying:[#FFFFFF]\n" +
"To control the Pingu once in Flight,\n" +
"Tilt your Device (Mobile) or use the\n" +
"'Left'/'Right' Arrow Keys (alt. 'A'/'D')\n" +
"\nThe Pingu is aligned optimally, when Air-\n" +
"Cushions begin to appear below his Body.\n" +
"Tap or Click while in  Flight to Flap your\n" +
"Wings and gain some Height.\n",
		
		"[#FFAA00]Pingus, Coins, Treasure Fishes:[#FFFFFF]\n" +
"Collect a specific Number of those\n" +
"to solve a Level.\n" +
"\n[#FFAA00]Speed Fishes, Beartraps:[#FFFFFF]\n"+
"Use them wisely to increase Pingu's\n"+
"Speed or gain some additional Height...\n" +
"\n[#FFAA00]Ice Platforms:[#FFFFFF]\n" +
"Used for Bounces and Speed Pushes.\n"+
"Let You reach Heights not accessable\n" +
"by other Means...\n" +
"\n[#FFAA00]Ice Crystals, Pylons:[#FFFFFF]\n"+
"Better to avoid, if You ask me...\n",
		
		"[#FFAA00]Beating a Level:[#FFFFFF]\n" +
"Collect all required Items and keep\non Flying for increased Score.\n" +
"To finish, Land the Pingu savely.\n" +
"\n[#FFAA00]Landing:[#FFFFFF]\n" +
"Try to approach the Ground carefully\n" +
"with no Air-Cushion below the Pingu.\n" +
"Grounding at an Angle too flat will cause\n" +
"Pingu to stumble and roll on the Ground.\n" +
"Tap/Click to trigger a Jump in that Case.\n" +
"\nEventually after some Time, Rolling will\nend and the Landing will be successfull.\n"
	};
	
	public MonoBehaviour masterCtrl;
	public SpriteText[] headerSpriteTexts;
	public SpriteText[] bodySpriteTexts;
	
	private UIPanel _panel;
	private UIPanelManager subPanelCtrl;
	
	void Awake() {
		_panel = gameObject.GetComponent<UIPanel>();
		subPanelCtrl = gameObject.GetComponentInChildren<UIPanelManager>();

		// set up page texts
		for(int i=0; i<headerSpriteTexts.Length; ++i)
			headerSpriteTexts[i].Text = textHeaders[i];
		for(int i=0; i<bodySpriteTexts.Length; ++i)
			bodySpriteTexts[i].Text = textBodies[i];
		
		if(masterCtrl == null)
		{
			Debug.Log("PanelHandler: " + name + "master controller not set, attaching to self");
			// With itself as master, the quit message goes to this panel's own GameObject.
			masterCtrl = this; // self
		}
		// Every button under this panel gets this script as the target for its method calls.
		foreach(UIButton b in gameObject.GetComponentsInChildren<UIButton>())
			b.scriptWithMethodToInvoke = this;
		_panel.AddValueChangedDelegate(OnPanelBringIn);
	}
	
	void Start () {
	}
	
	public UIPanel panel {
		get { return _panel; }
	} 
	
	/// <summary>
	/// The delegate passes the changed object, and only a change of this panel resets the pages to
	/// the first one.
	/// </summary>
	public void OnPanelBringIn(IUIObject obj) {
		if(obj == _panel)
		{
			subPanelCtrl.BringIn(0);
		}
	}
	
	public void OnForwardPressed() {
		subPanelCtrl.MoveForward();
	}
	
	public void OnBackwardPressed() {
		subPanelCtrl.MoveBack();
	}
	
	public void OnQuitPressed() {
		masterCtrl.gameObject.SendMessage("OnAboutPanelQuitPressed");
	}
	
	public void OnEscapePressed() {
		OnQuitPressed();
	}
}

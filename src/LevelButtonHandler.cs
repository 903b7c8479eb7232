/*
 * Wraps a level button's UIButton and its separate score label, so a level list can set the
 * caption, score text and locked state through three write-only properties.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class LevelButtonHandler : MonoBehaviour 
{
	public SpriteText scoreLabel;
	UIButton uiButtonCtrl;
	public int levelInfoIndex = -1;
	
	public void Awake()
	{
		uiButtonCtrl = GetComponent<UIButton>();
		if (scoreLabel == null) throw new System.Exception ("Levelbutton requires Scorelabel to be set...");
	}
	
	public string buttonText
	{
		set { uiButtonCtrl.Text = value; }
	}
	
	public string scoreText
	{
		set { scoreLabel.Text = value; }
	}
	
	public bool isLocked
	{
		set 
		{
			// Locking hides both texts and blocks input, and unlocking reverses all three.
			scoreLabel.Hide(value);
			uiButtonCtrl.spriteText.Hide(value);
			uiButtonCtrl.controlIsEnabled = !value;
		}
	}
}

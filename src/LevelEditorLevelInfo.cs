/*
 * Holds hand-entered header values for a level laid out in the editor, and deactivates its object
 * at start unless GameController reports a level design test.
 */
using UnityEngine;

public class LevelEditorLevelInfo : MonoBehaviour
{
	#region --- Members ---
	public int pingusToPick;
	public int coinsToPick;
	public int treasuresToPick;
	public string levelName = "Some Level";
	public string levelDescription = "Collect X amount of X in X secs";
	public float condTimeLimit = 60f;
	
	#endregion
	#region --- Unity Messages ---
	
	void Start () 
	{
		//enable only when testing level in editor
		if (!GameController.instance.levelDesignTest) gameObject.SetActive(false);
	}
	#endregion
}

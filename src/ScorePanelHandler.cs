/*
 * Shows high scores on a panel: whenever the UIPanel is brought in, or the Local or Online button
 * is pressed, ShowScores fills the header, list, top-list and status texts. Local mode reads
 * gameScore.scoresLocal directly and finds the player's rank by matching names. Online mode runs
 * FetchAndShowOnline as a coroutine, which waits on GameScore.PutAndFetchOnline and then shows
 * scoresOnline and scoresOnlineTop. The connecting flag keeps a second online fetch from starting
 * while one is pending, and quitting kills a pending request before the master controller is told.
 */
using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// The high-score panel: lists the local scores or, online, submits the player's score and lists
/// the scores around the player and the top scores. Wires its buttons to itself and forwards quit
/// to the master controller.
/// </summary>
public class ScorePanelHandler : MonoBehaviour
{
	public enum modeTag { Local, Online };
	
	private const string textHeaderLocal = "HIGHSCORES (LOCAL)";
	private const string textHeaderOnline = "HIGHSCORES (ONLINE)";
	private const string textConnecting = "Connecting...";
	private const string textFailed = "Online request failed...\nPlease try again later.";
	
	public MonoBehaviour masterCtrl;
	public SpriteText headerText;
	public SpriteText listText;			// ranks, names and scores
	public SpriteText topListText;		// the online top list
	public SpriteText statusText;
	public int linesMax = 10;
	public modeTag mode = modeTag.Local;
	
	private UIPanel _panel;
	private GameScore _gameScore;
	private bool connecting = false;
	
	void Awake() {
		_panel = gameObject.GetComponent<UIPanel>();
		// Awake throws rather than run with a missing panel or text; topListText alone may stay
		// unset, since SetTopList skips it.
		if(_panel == null || headerText == null || listText == null || statusText == null) {
			throw new System.Exception("PanelHandler: " + name + " setup contains errors");
		}
		if(masterCtrl == null) {
			Debug.Log("PanelHandler: " + name + "master controller not set, attaching to self");
			masterCtrl = this;
		}
		// Every button below the panel, inactive ones included, calls its methodToInvoke on this
		// script, so those names must match the On...Pressed methods here.
		foreach(UIButton b in gameObject.GetComponentsInChildren<UIButton>(true))
			b.scriptWithMethodToInvoke = this;
		_panel.AddValueChangedDelegate(OnPanelBringIn);
	}
	
	public UIPanel panel {
		get { return _panel; }
	}
	
	public GameScore gameScore {
		get { return _gameScore; }
		set { _gameScore = value; }
	}
	
	public void OnPanelBringIn(IUIObject obj) {
		if(obj == _panel) ShowScores();
	}
	
	public void OnLocalPressed() {
		mode = modeTag.Local;
		ShowScores();
	}
	
	public void OnOnlinePressed() {
		mode = modeTag.Online;
		ShowScores();
	}
	
	public void OnQuitPressed() {
		// StopAllCoroutines can end FetchAndShowOnline before it clears connecting, so the flag is
		// reset here; otherwise ShowScores would never start an online fetch again.
		if(connecting && _gameScore != null) _gameScore.HardKillWWWRequest();
		StopAllCoroutines();
		connecting = false;
		masterCtrl.gameObject.SendMessage("OnScorePanelQuitPressed");
	}
	
	public void OnEscapePressed() {
		OnQuitPressed();
	}
	
	private void ShowScores() {
		if(mode == modeTag.Local) {
			headerText.Text = textHeaderLocal;
			SetTopList(string.Empty);
			if(_gameScore == null || _gameScore.scoresLocal == null) {
				listText.Text = string.Empty;
				statusText.Text = "No scores yet";
				return;
			}
			// The rank is baseRank plus the index of the first entry whose name equals the
			// player's, e.g. baseRank 1 and a match at index 2 give rank 3; with no match it stays
			// -1, so no line is marked and the status is blank.
			int rank = -1;
			for(int i = 0; i < _gameScore.scoresLocal.Count; ++i)
				if(_gameScore.scoresLocal[i].playerName == _gameScore.playerName) {
					rank = _gameScore.scoresLocal.baseRank + i;
					break;
				}
			listText.Text = ListToText(_gameScore.scoresLocal, rank);
			statusText.Text = (rank > 0) ? ("Your rank: " + rank) : string.Empty;
		}
		else if(!connecting) {
			StartCoroutine(FetchAndShowOnline());
		}
	}
	
	private IEnumerator FetchAndShowOnline() {
		headerText.Text = textHeaderOnline;
		listText.Text = string.Empty;
		SetTopList(string.Empty);
		if(_gameScore == null) {
			statusText.Text = textFailed;
			yield break;
		}
		connecting = true;
		statusText.Text = textConnecting;
		yield return StartCoroutine(_gameScore.PutAndFetchOnline());
		connecting = false;
		// If Local was pressed during the wait, the local list is already shown and is left as it
		// is.
		if(mode != modeTag.Online) yield break;		// switched to local meanwhile
		
		ScoreList scores = _gameScore.scoresOnline;
		ScoreList top = _gameScore.scoresOnlineTop;
		if(_gameScore.lastConnectFailed || scores == null || top == null) {
			statusText.Text = textFailed;
			yield break;
		}
		listText.Text = ListToText(scores, _gameScore.scoresOnlinePlayerRank);
		SetTopList("TOP " + top.Count + "\n" + ListToText(top, _gameScore.scoresOnlineTopPlayerRank));
		statusText.Text = (_gameScore.scoresOnlinePlayerRank > 0)
			? ("Your rank: " + _gameScore.scoresOnlinePlayerRank) : "You are not ranked yet";
	}
	
	// one line per entry: rank, name, score; the player's line (by rank) marked with '>'
	private string ListToText(ScoreList list, int playerRank) {
		StringBuilder sb = new StringBuilder();
		for(int i = 0; i < list.Count && i < linesMax; ++i) {
			int rank = list.baseRank + i;
			sb.Append(rank == playerRank ? "> " : "  ");
			sb.Append(rank + ". " + list[i].playerName + "  " + list[i].score + "\n");
		}
		return sb.ToString().TrimEnd('\n');
	}
	
	private void SetTopList(string text) {
		if(topListText != null) topListText.Text = text;
	}
}

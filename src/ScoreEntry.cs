/*
 * Holds one player's score record and orders entries by descending score, so sorting puts the
 * highest score first. Copies come from the copy constructor or CloneFromTo, and DumpString and
 * Dump format the fields for logging.
 */
using System;
using UnityEngine;

public class ScoreEntry : IComparable
{
	public string	playerName;
	public int		gamesPlayed;
	public string	playedWhen;
	public int 		score;
	
	public ScoreEntry(string n) {
		playerName = n;
		playedWhen = System.DateTime.Now.ToString(GameScore.DateTimeFormat);
		score = 0;
	}
	
	public ScoreEntry(ScoreEntry src) {
		this.playerName	= src.playerName;
		this.gamesPlayed	= src.gamesPlayed;
		this.playedWhen	= src.playedWhen;
		this.score 		= src.score;
	}
	
	/// <summary>
	/// Higher scores return -1 and sort earlier; equal scores compare as 0.
	/// </summary>
	int IComparable.CompareTo(object obj) {
		ScoreEntry op = obj as ScoreEntry;
		if(this.score < op.score) {
			return 1;
		}
		if(this.score > op.score) {
			return -1;
		}
		return 0;
	}
	
	/// <summary>
	/// Does nothing if either side is null.
	/// </summary>
	public static void CloneFromTo(ScoreEntry src, ScoreEntry tgt) {
		if(src != null && tgt != null) {
			tgt.playerName	= src.playerName;
			tgt.gamesPlayed	= src.gamesPlayed;
			tgt.playedWhen	= src.playedWhen;
			tgt.score 		= src.score;
		}
	}
	
	/// <summary>
	/// Clears the game count and restamps the time but keeps the score.
	/// </summary>
	public void Reset() {
		gamesPlayed = 0;
		playedWhen = System.DateTime.Now.ToString(GameScore.DateTimeFormat);
	}
	
	public string DumpString () {
		return
			"############ Begin ScoreEntry Dump ################\n"+
			"---------------------------------------------------\n"+
			"PlayernName:  \t"+playerName+"\n"+
			"#GamesPlayed: \t"+gamesPlayed+"\n"+
			"Score:\t\t \t" +score+ "\n"+
			"PlayedWhen:   \t"+playedWhen;
	}
	
	public void Dump () {
		Debug.Log(DumpString());
	}
}

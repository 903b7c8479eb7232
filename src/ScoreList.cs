using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A high-score list: ScoreEntries (higher score first after Sort) with a maximum length and the
/// rank of its first entry. Reads XMLParser's attribute dictionaries and writes XML that
/// XMLParser reads back.
/// </summary>
public class ScoreList : List<ScoreEntry>
{
	private int maxCount;
	public int baseRank = 1;		// rank of the first entry (online lists start anywhere)
	
	public ScoreList(int max) : base(max) {
		maxCount = max;
	}
	
	/// <summary>
	/// Adds one entry per attribute dictionary (as XMLParser.ParseString returns them), in the given
	/// order, up to the maximum. Missing numbers read as 0; null adds nothing.
	/// </summary>
	public void Fill(Dictionary<string, string>[] elements) {
		if(elements == null) return;
		foreach(Dictionary<string, string> attr in elements) {
			if(Count >= maxCount) break;
			string val;
			ScoreEntry entry = new ScoreEntry(attr.TryGetValue(XMLTags.xmlAttributePlayerName, out val) ? val : string.Empty);
			entry.score = ReadInt(attr, XMLTags.xmlAttributeScore);
			entry.gamesPlayed = ReadInt(attr, XMLTags.xmlAttributeGamesPlayed);
			if(attr.TryGetValue(XMLTags.xmlAttributeTimestamp, out val) && val.Length > 0)
				entry.playedWhen = val;
			Add(entry);
		}
	}
	
	/// <summary>
	/// Appends a copy of the entry; if the list is then too long, the lowest scores go (the new
	/// entry first when it ties with the lowest).
	/// </summary>
	public void AppendCopyAndTrim(ScoreEntry entry) {
		Add(new ScoreEntry(entry));
		while(Count > maxCount) {
			int low = Count - 1;
			for(int i = Count - 2; i >= 0; --i)
				if(this[i].score < this[low].score) low = i;
			RemoveAt(low);
		}
	}
	
	/// <summary>
	/// The list as &lt;lists&gt;&lt;groupName baserank="N"&gt;&lt;player ... /&gt;...&lt;/groupName&gt;&lt;/lists&gt;.
	/// </summary>
	public string ToXML(string groupName) {
		StringBuilder sb = new StringBuilder();
		sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
		sb.Append("<" + XMLTags.xmlNameList + ">\n");
		sb.Append("\t<" + groupName + " " + XMLTags.xmlAttributeBaseRank + "=\"" + baseRank.ToString(CultureInfo.InvariantCulture) + "\">\n");
		foreach(ScoreEntry entry in this) {
			sb.Append("\t\t<" + XMLTags.xmlNamePlayer);
			AppendAttribute(sb, XMLTags.xmlAttributePlayerName, entry.playerName);
			AppendAttribute(sb, XMLTags.xmlAttributeScore, entry.score.ToString(CultureInfo.InvariantCulture));
			AppendAttribute(sb, XMLTags.xmlAttributeGamesPlayed, entry.gamesPlayed.ToString(CultureInfo.InvariantCulture));
			AppendAttribute(sb, XMLTags.xmlAttributeTimestamp, entry.playedWhen);
			sb.Append(" />\n");
		}
		sb.Append("\t</" + groupName + ">\n");
		sb.Append("</" + XMLTags.xmlNameList + ">");
		return sb.ToString();
	}
	
	// XMLParser knows no escapes: quotes, '=', '<' and '>' in a value would break it, so they go.
	private static void AppendAttribute(StringBuilder sb, string key, string val) {
		if(val == null) val = string.Empty;
		val = val.Replace('"', '\'').Replace('=', '-').Replace('<', '(').Replace('>', ')');
		sb.Append(" " + key + "=\"" + val + "\"");
	}
	
	private static int ReadInt(Dictionary<string, string> attr, string key) {
		string val;
		int ret = 0;
		if(attr.TryGetValue(key, out val))
			Int32.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out ret);
		return ret;
	}
}

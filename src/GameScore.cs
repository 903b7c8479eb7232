/*
 * Keeps one player's scores: a name kept in PlayerPrefs, per-level high scores, a local top list
 * stored as XML for each game mode, and two lists fetched from a web server. The constructor loads
 * the stored name, then FetchLocal fills the local list and level highs for level 0. Changing
 * levelIndex or playerName saves or clears that state and then reloads it. AddResult folds a
 * finished level's score into the level highs and the local list, and PutLocal writes them back.
 * PutAndFetchOnline and FetchOnline must be run as Unity coroutines; the online lists read as null
 * until a reply parses.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class GameScore
{
    /// <summary>
    /// Format for playedWhen timestamps: a two-digit year down to seconds, twelve digits in all.
    /// </summary>
    public static string DateTimeFormat = "yyMMddHHmmss";
    /// <summary>
    /// Optional prefab shown while a web request runs; when it is null, ShowBusy creates nothing.
    /// </summary>
    public GameObject connectingIconPrefab;
    /// <summary>
    /// count sets how many levels are tracked, and each level starts at -1. count must be at least
    /// 1, or the range check in the levelIndex setter throws for index 0. Setting levelIndex to 0
    /// changes nothing here because _gameLevelIndex already starts at 0, so FetchLocal is called
    /// directly to load the classic-mode scores.
    /// </summary>
    public GameScore(int count)
    {
        current = new ScoreEntry(PlayerPrefs.GetString(PrefsKeyName, GameScore.DefaultName));
        if (current.playerName.Length > NameLengthMax)
            current.playerName = current.playerName.Substring(0, NameLengthMax);

        _scoresLocal = new ScoreList(50);
        _scoresOnline = new ScoreList(50);
        _scoresOnlineTop = new ScoreList(50);

        _levelHighScores = new List<int>(count);
        GameScore.ClearLevelHighscores(_levelHighScores, count);

        levelIndex = 0;
        FetchLocal();
    }

    public static string DefaultName
    {
        get { return "Flying Penguin"; }
    }

    // level index as set for the current game and is used for local/online highscore selection
    public int levelIndex
    {
        get { return _gameLevelIndex; }
        // Accepts 0 to Count-1 of the level list and throws otherwise. On a change, the current
        // list is saved first, while prefsKeyLocalScores still names the old mode. Index 0 then
        // selects the classic key and URL, and any other index selects the extended ones. Online
        // lists are dropped because they belong to the old mode, and FetchLocal reloads from the
        // new key. Setting the same index again does nothing.
        set {
            if (value >= 0 && value < _levelHighScores.Count)
            {
                if(value != _gameLevelIndex)
                {
                    if (localAutoSave) 
                        PutLocal();
                    if (value == 0)
                    {
                        prefsKeyLocalScores = PrefsKeyLocalScoresClassic;
                        scoreURLFormat = ScoreClassicBaseURL;
                    }
                    else
                    {
                        prefsKeyLocalScores = PrefsKeyLocalScoresExtended;
                        scoreURLFormat = ScoreExtendedBaseURL; 
                    }
                    scoresOnlineValid = scoresOnlineTopValid = false;
                    _gameLevelIndex = value;
                    FetchLocal();
                }
            }
            else throw new Exception("GameScore.levelIndex: LevelIndex out of bounds, " + value);
        }
    }

    // return System's ID Code
    public string deviceID
    {
        // Unity's per-device identifier, sent escaped as the id parameter of online requests.
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    /// <summary>
    /// Only entry 0 is read in this class, as the device type for the iPhone player.
    /// </summary>
    private static string[] DeviceName = new string[]
    {
        "iPhone",                       // General iPhone
        "iPhone3G",                     // iPhone 3G
        "iPhone3GS",                    // iPhone 3GS
        "iPodTouch1Gen",                // iPodTouch 1st Gen
        "iPodTouch2Gen",                // iPodTouch 2nd Gen
        "iPodTouch3Gen",                // iPodTouch 3rd Gen
        "iPad1Gen",                     // iPad 1st Gen
        "iPhone4",                      // iPhone 4
        "iPodTouch4Gen",                // iPodTouch 4th Gen
        "iPad2Gen",                     // iPad 2nd Gen
        "iPhone4S",                     // iPhone 4S
        "NonAppleDevice"                // Whatever other Platform
    };

    // return device description
    public string deviceType
    {
        // Maps the running Unity platform to the device string sent online. Both the 64-bit and
        // 32-bit Store players share one name, and any platform not listed gives UnknownDevice.
        get
        {
            switch(Application.platform)
            {
                case RuntimePlatform.WP8Player: return "WindowsPhone8";
                case RuntimePlatform.BB10Player: return "BlackBerry";
                case RuntimePlatform.MetroPlayerARM: return "WindowsStoreRT";       // Windows Runtime (WinRT), aka Windows Store for Windows RT
                case RuntimePlatform.MetroPlayerX64: return "WindowsStoreDesktop"; 
                case RuntimePlatform.MetroPlayerX86: return "WindowsStoreDesktop"; 
                case RuntimePlatform.WindowsPlayer : return "WindowsDesktop";
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.FlashPlayer : return "Flash";
                case RuntimePlatform.IPhonePlayer : return DeviceName[0];
                case RuntimePlatform.OSXPlayer : return "OSXDesktop";
                case RuntimePlatform.OSXWebPlayer : return "OSXPlugin";
                case RuntimePlatform.WindowsWebPlayer : return "WindowsPlugin";
                case RuntimePlatform.WiiPlayer : return "Wii";
                case RuntimePlatform.NaCl: return "GoogleNativeClient";
                default: return "UnknownDevice";
            }
        }
    }

    /// <summary>
    /// Backing field of levelIndex: 0 means classic mode, and any higher valid index means extended
    /// mode.
    /// </summary>
    private int _gameLevelIndex;

    enum modeTag { Classic, Extended };

    // preload/default/test scores
    private string prefsKeyLocalScores = PrefsKeyLocalScoresClassic;
    /// <summary>
    /// Setting playerName to exactly this value wipes the stored local list and the saved name
    /// instead of using it as a name.
    /// </summary>
    private const string DeleterName = "DeleteLocalScores";
    /// <summary>
    /// Names are cut to this many characters both on load and when set.
    /// </summary>
    private const int NameLengthMax = 20;

    private const string ScoreTestURL = 
        "http://highscores.example/iphone/highscorenew.php?id={0}&name={1}&score={2:d}&code={3:d}&gamesplayed={4:d}&device={5}&&levelscores={6}";

    /// <summary>
    /// Both mode formats take the same seven placeholders in order: device id, escaped name, score,
    /// score code, games played, device type and the level-score CSV. This matches the argument
    /// order in OnlineRequest.
    /// </summary>
    private const string ScoreClassicBaseURL = 
        "http://highscores.example/iphone/highscorenew.php?id={0}&name={1}&score={2:d}&code={3:d}&gamesplayed={4:d}&device={5}&levelscores={6}";

    private const string ScoreExtendedBaseURL = 
        "http://highscores.example/iphone/highscorenew.php?id={0}&name={1}&score={2:d}&code={3:d}&gamesplayed={4:d}&device={5}&levelscores={6}";

    /// <summary>
    /// Switched by levelIndex; it starts on the classic format to match level 0.
    /// </summary>
    private string scoreURLFormat = ScoreClassicBaseURL;
        
    /// <summary>
    /// Seed list written under the classic key when the stored string is empty. It uses the
    /// topscore group that FetchLocal parses.
    /// </summary>
    private const string DefaultScoresClassic = 
@"<?xml version=""1.0"" encoding=""UTF-8""?>
<lists>
	<topscore>
		<player name=""*Bruno*"" score=""2000"" gamesplayed=""35"" />
		<player name=""*Mira*"" score=""1800"" gamesplayed=""20"" />
		<player name=""*Anton*"" score=""1600"" gamesplayed=""30"" />
		<player name=""*Lena*"" score=""1400"" gamesplayed=""25"" />
		<player name=""*Otto*"" score=""1200"" gamesplayed=""15"" />
		<player name=""*Spacefrog*"" score=""1000"" gamesplayed=""12"" />
		<player name=""*Yeti*"" score=""800"" gamesplayed=""10"" />
		<player name=""*Pat*"" score=""500"" gamesplayed=""8"" />
		<player name=""*Candy*"" score=""300"" gamesplayed=""5"" />
		<player name=""*WereWolf*"" score=""100"" gamesplayed=""3"" />
	</topscore>
</lists>";

    /// <summary>
    /// Seed list for the extended key, used the same way when any level above 0 is selected.
    /// </summary>
    private const string DefaultScoresExtended =
@"<?xml version=""1.0"" encoding=""UTF-8""?>
<lists>
	<topscore>
		<player name=""*Bruno X*"" score=""40000"" gamesplayed=""35"" />
		<player name=""*Mira X*"" score=""35000"" gamesplayed=""20"" />
		<player name=""*Anton X*"" score=""30000"" gamesplayed=""30"" />
		<player name=""*Lena X*"" score=""25000"" gamesplayed=""25"" />
		<player name=""*Otto X*"" score=""20000"" gamesplayed=""15"" />
		<player name=""*Spacefrog X*"" score=""15000"" gamesplayed=""12"" />
		<player name=""*Yeti X*"" score=""10000"" gamesplayed=""10"" />
		<player name=""*Pat X*"" score=""7500"" gamesplayed=""8"" />
		<player name=""*Candy X*"" score=""5000"" gamesplayed=""5"" />
		<player name=""*WereWolf X*"" score=""2500"" gamesplayed=""3"" />
	</topscore>
</lists>";

    // persistent keys
    private const string PrefsKeyName = "Name";
    /// <summary>
    /// Keys for the local list XML, one per mode; levelIndex chooses which key prefsKeyLocalScores
    /// holds.
    /// </summary>
    private const string PrefsKeyLocalScoresClassic = "LocalScoresClassic";
    private const string PrefsKeyLocalScoresExtended = "LocalScoresTotal";
    /// <summary>
    /// Per-player level highs are stored as CSV under this prefix followed by the player name.
    /// </summary>
    private const string PrefsKeyLevelScoresBase = "LevelScores_";

    // private variables
    static private bool localAutoSave = true;
    private XMLParser scoreParser = new XMLParser();

    private GameObject connectingIcon;
    /// <summary>
    /// The running player's entry. AddResult copies it into the local list, and FetchLocal
    /// overwrites it from a matching stored entry.
    /// </summary>
    private ScoreEntry current;

    // private overall member variables
    private ScoreList _scoresLocal;
    private ScoreList _scoresOnline;
    /// <summary>
    /// Stays -1 until a reply carries a player rank attribute; OnlineRequest and the validity
    /// setters reset it to -1.
    /// </summary>
    private int _scoresOnlinePlayerRank = -1;
    private ScoreList _scoresOnlineTop;
    private int _scoresOnlineTopPlayerRank = -1;
    /// <summary>
    /// Set true only inside OnlineRequest after a group parses; the public list getters return null
    /// while it is false.
    /// </summary>
    private bool _scoresOnlineValid = false;
    private bool _scoresOnlineTopValid = false;

    // private request member variables
    private WWW webRequest = null;
    /// <summary>
    /// True only while OnlineRequest waits on webRequest.
    /// </summary>
    private bool _isConnecting;
    private bool _lastConnectFailed;
    private string _lastConnectResult;

    // Scoring Variables
    private List<int> _levelHighScores; 	// List of per-Level high scores

    // play scores
    public int AddResult(int newLevelScore)
    { 
        // Counts the game, stamps its time and raises the current level's high if newLevelScore
        // beats it. total is then the sum of all positive level highs. If the local list holds an
        // entry with this exact name and a lower score, that entry is replaced by a copy of
        // current. If the stored score is equal or higher, nothing is added and that score is
        // returned. A name not in the list is appended. Example: highs [-1, 300, 200] give 500; a
        // stored 400 is replaced, while a stored 600 stays and 600 is returned.
        int localPos = -1;
        bool trim = true;

        current.gamesPlayed++;
        current.playedWhen = DateTime.Now.ToString(DateTimeFormat);

        // store new highscore if appropriate (and remember it for local/online anyway)
        this.SetLevelHighScore(newLevelScore);

        // compute new total score (probably also needed for below tests)
        int total = this.scoreTotal;

        // search for and update old high-score locally?
        foreach (ScoreEntry tmp in _scoresLocal)
        {
            // Names match exactly and case-sensitively here, unlike the case-insensitive check in
            // the playerName setter.
            if (tmp.playerName == current.playerName)
            {
                // keep global high score unless new higher one is used later...
                current.score = tmp.score;

                // found the old entry in the local list
                // store position and compute new global score
                if (tmp.score < total)
                {
                    // force re-compute of new global score
                    current.score = total;

                    // mark old entry for removal and store new one after the search
                    localPos = _scoresLocal.IndexOf(tmp);
                }
                else
                {
                    // no need to store and sort this time (and probably no change anyway)
                    trim = false;
                }
            }
        }

        // remove only old entry found in local list
        if (localPos >= 0) _scoresLocal.RemoveAt(localPos);

        // add new entry
        if (trim)
        {
            // Also covers a name not found in the list, where current.score was never taken from
            // an entry.
            current.score = total;

            // store new scoreEntry as a copy and add it at the end (after our earlier removal)
            _scoresLocal.AppendCopyAndTrim(current);

            // Re-sorts the list after the append so the new entry moves into its ranked place.
            _scoresLocal.Sort();
        }

        // save what can be saved
        if (localAutoSave) PutLocal();

        // The player's best total, which can be higher than the total of this game.
        return current.score;
    }

    /// <summary>
    /// Applies to the level selected by levelIndex.
    /// </summary>
    public bool SetLevelHighScore(int val)
    {
        return this.SetLevelHighScore(_gameLevelIndex, val);
    }

    /// <summary>
    /// Only raises a value. It returns true when index is below Count and val is higher than the
    /// stored value, and false otherwise. Because unplayed levels hold -1, any first score of 0 or
    /// more is accepted.
    /// </summary>
    public bool SetLevelHighScore(int index, int val)
    {
        if (_levelHighScores != null && index < _levelHighScores.Count && val > _levelHighScores[index])
        {
            _levelHighScores[index] = val;
            return true;
        }
        return false;
    }

    // get high score for current level
    public int GetLevelHighScore()
    {
        return this.GetLevelHighScore(_gameLevelIndex);
    }

    // get high score for specified level
    public int GetLevelHighScore(int index)
    {
        // An index at or past Count gives 0 instead of throwing; an unplayed level gives -1, as
        // set by ClearLevelHighscores.
        if (_levelHighScores != null && index < _levelHighScores.Count) 
            return _levelHighScores[index];
        return 0;
    }

    // player name
    public string playerName
    {
        get { return current.playerName; }
        set
        {
            // The special DeleterName deletes the current mode's stored list and the saved name,
            // reloads, and then carries on as if DefaultName had been entered.
            if (value == GameScore.DeleterName)
            {
                EraseLocal();
                ErasePlayerName();
                value = GameScore.DefaultName;
                FetchLocal();
                Debug.Log("GameScore: Local scores deleted...");
            }
            // Names that differ only in case count as the same player and change nothing. A
            // different name is cut to NameLengthMax, saved at once and treated as a new player.
            // current is reset, all level highs go back to -1, and FetchLocal loads that name's
            // stored entry and level highs, if there are any.
            if (value.ToUpper() != current.playerName.ToUpper())
            {
                if (value.Length > NameLengthMax)
                    current.playerName = value.Substring(0, NameLengthMax);
                else
                    current.playerName = value;
                PlayerPrefs.SetString(PrefsKeyName, current.playerName);
                PlayerPrefs.Save();
                // new playerName means new user...
                current.Reset();
                GameScore.ClearLevelHighscores(_levelHighScores, _levelHighScores.Count);
                FetchLocal();
            }
        }
    }

    public int scoreTotal
    {
        get
        {
            // Sums only positive level highs, so unplayed levels at -1 add nothing; for example,
            // [-1, 300, 0, 200] gives 500.
            int ret = 0;
            foreach (int tmp in _levelHighScores)
                if (tmp > 0) ret += tmp;
            return ret;
        }
    }

    // number of games played total by this player
    private int playedGames
    {
        get { return current.gamesPlayed; }
    }

    public ScoreList scoresLocal
    {
        get { return _scoresLocal; }
    }

    public ScoreList scoresOnline
    {
        // Null unless the last online request parsed a scores group.
        get { return scoresOnlineValid ? _scoresOnline : null; }
    }

    public int scoresOnlinePlayerRank
    {
        get { return _scoresOnlinePlayerRank; }
    }

    public ScoreList scoresOnlineTop
    {
        // Null unless the last online request parsed a topscore group.
        get { return scoresOnlineTopValid ? _scoresOnlineTop : null; }
    }

    public int scoresOnlineTopPlayerRank
    {
        get { return _scoresOnlineTopPlayerRank; }
    }

    public bool scoresOnlineValid
    {
        get { return _scoresOnlineValid; }
        set
        {
            // Only false has an effect: it clears the list and the rank. Setting true is ignored,
            // because validity comes only from OnlineRequest. The clear goes through the public
            // getter, so it is skipped when the list is already invalid and the getter returns
            // null.
            if (!value)
            {
                if (scoresOnline != null) scoresOnline.Clear();
                _scoresOnlineValid = false;
                _scoresOnlinePlayerRank = -1;
            }
        }
    }

    public bool scoresOnlineTopValid
    {
        get { return _scoresOnlineTopValid; }
        set
        {
            // Same rule as scoresOnlineValid, for the top list and its rank.
            if (!value)
            {
                if (scoresOnlineTop != null) scoresOnlineTop.Clear();
                _scoresOnlineTopValid = false;
                _scoresOnlineTopPlayerRank = -1;
            }
        }
    }

    // Coroutine API
    public IEnumerator PutAndFetchOnline() { return OnlineRequest(current.score); }
    /// <summary>
    /// PutAndFetchOnline sends the player's best score, while FetchOnline sends 0. Both still pass
    /// the name, games played and level highs.
    /// </summary>
    public IEnumerator FetchOnline() { return OnlineRequest(0); }

    /// <summary>
    /// Writes _scoresOnline, not the top list, as XML for logging.
    /// </summary>
    public string DumpOnlineString()
    {
        return _scoresOnline.ToXML(XMLTags.xmlNameTopScores);
    }

    public void DumpOnline()
    {
        Debug.Log(this.DumpOnlineString());
    }

    /// <summary>
    /// Each call creates a new icon, and HideBusy destroys the one from the latest call.
    /// </summary>
    public void ShowBusy()
    {
        if (connectingIconPrefab != null)
            connectingIcon =
                (GameObject)GameObject.Instantiate(connectingIconPrefab);
    }

    public void HideBusy()
    {
        GameObject.Destroy(connectingIcon);
        connectingIcon = null;
    }

    /// <summary>
    /// Disposes a pending request and marks the attempt failed, then hides the busy icon.
    /// </summary>
    public void HardKillWWWRequest()
    {
        if (webRequest != null)
        {
            _lastConnectFailed = true;
            webRequest.Dispose();
        }
        HideBusy();
    }

    public bool lastConnectFailed
    {
        get { return _lastConnectFailed; }
    }

    public string lastConnectResult
    {
        get { return _lastConnectResult; }
    }

    public bool isConnecting
    {
        get { return _isConnecting; }
    }

    public void SaveLocal()
    {
        this.PutLocal();
    }

    /// <summary>
    /// Deletes only the list of the currently selected mode; level highs and the other mode's list
    /// stay stored.
    /// </summary>
    public void EraseLocal()
    {
        PlayerPrefs.DeleteKey(prefsKeyLocalScores);
    }

    /* private routines start here */
    private IEnumerator OnlineRequest(int score)
    {
        // With no network reachability the request is skipped and lastConnectFailed is set.
        // Otherwise the URL is built from scoreURLFormat, the busy icon is shown, the coroutine
        // waits for the reply, and the reply is then parsed into the two online lists.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The code is the character code of the name at position score modulo name length,
            // multiplied by score. Example: name abc and score 7 give 7 % 3 = 1, and 'b' is 98, so
            // the code is 686. A score of 0 or an empty name gives 0.
            int scorecode = (current.playerName.Length > 0) ? current.playerName[score%current.playerName.Length] * score : 0;
            string levelScoresCSV = this.UserLevelHighScoresToCSV(_levelHighScores);
            
            string req = string.Format(scoreURLFormat,
                WWW.EscapeURL(deviceID),
                WWW.EscapeURL(current.playerName),
                score,
                scorecode,
                current.gamesPlayed,
                WWW.EscapeURL(deviceType),
                levelScoresCSV
            );
            // Kept in a field so HardKillWWWRequest can dispose it while this coroutine waits.
            webRequest = new WWW(req);

            ShowBusy();

            // Reset before waiting, so lastConnectFailed reflects this attempt or a
            // HardKillWWWRequest call made during the wait.
            _lastConnectFailed = false;
            _isConnecting = true;
            yield return webRequest;
            _isConnecting = false;

            HideBusy();

            // Both online lists are dropped before parsing, so after any failure their getters
            // return null and both ranks are -1.
            scoresOnlineTopValid = scoresOnlineValid = false;
            try
            {
                if (webRequest != null)
                {
                    // An empty error string means the reply text is parsed; otherwise the error
                    // text is kept in lastConnectResult.
                    if (string.IsNullOrEmpty(webRequest.error))
                    {
                        string onlineXml = webRequest.text;
                        try
                        {
                            // The reply is parsed twice, once for the scores group and once for
                            // the topscore group. Each list is filled and marked valid only when
                            // its own parse returns non-null.
                            Dictionary<string, string>[] onlineparse =
                                scoreParser.ParseString(onlineXml, XMLTags.xmlNameScores, XMLTags.xmlNamePlayer);

                            if (onlineparse != null)
                            {
                                _scoresOnline.Clear();
                                _scoresOnline.Fill(onlineparse);
                                // A missing baseRank means the list starts at rank 1, and a
                                // missing playerRank leaves the rank at -1. Numbers are parsed
                                // with the invariant culture, and a malformed one throws into the
                                // catch below, which marks both lists invalid.
                                string tmp = XMLParser.GetGroupAttribute(onlineXml, XMLTags.xmlNameScores, XMLTags.xmlAttributeBaseRank);
                                if (!string.IsNullOrEmpty(tmp))
                                    _scoresOnline.baseRank = Int32.Parse(tmp, CultureInfo.InvariantCulture);
                                else _scoresOnline.baseRank = 1;
                                tmp = XMLParser.GetGroupAttribute(onlineXml, XMLTags.xmlNameScores, XMLTags.xmlAttributePlayerRank);
                                if (!string.IsNullOrEmpty(tmp))
                                    _scoresOnlinePlayerRank = Int32.Parse(tmp, CultureInfo.InvariantCulture);
                                else _scoresOnlinePlayerRank = -1;
                                _scoresOnlineValid = true;
                            }
                            onlineparse = null;

                            // TopScores
                            onlineparse = scoreParser.ParseString(onlineXml, XMLTags.xmlNameTopScores, XMLTags.xmlNamePlayer);

                            if (onlineparse != null)
                            {
                                _scoresOnlineTop.Clear();
                                _scoresOnlineTop.Fill(onlineparse);
                                // Same rank defaults as for the scores group, applied to the top
                                // list.
                                string tmp = XMLParser.GetGroupAttribute(onlineXml, XMLTags.xmlNameTopScores, XMLTags.xmlAttributeBaseRank);
                                if (!string.IsNullOrEmpty(tmp))
                                    _scoresOnlineTop.baseRank = Int32.Parse(tmp, CultureInfo.InvariantCulture);
                                else _scoresOnlineTop.baseRank = 1;
                                tmp = XMLParser.GetGroupAttribute(onlineXml, XMLTags.xmlNameTopScores, XMLTags.xmlAttributePlayerRank);
                                if (!string.IsNullOrEmpty(tmp))
                                    _scoresOnlineTopPlayerRank = Int32.Parse(tmp, CultureInfo.InvariantCulture);
                                else _scoresOnlineTopPlayerRank = -1;
                                _scoresOnlineTopValid = true;
                            }
                        }
                        catch (Exception exception)
                        {
                            // A failure after the first group parsed still clears both validity
                            // flags, so both getters return null.
                            _lastConnectFailed = true;
                            _lastConnectResult = exception.ToString();
                            Debug.Log("GameScore/OnlineRequest: " + _lastConnectResult);
                            _scoresOnlineTopValid = _scoresOnlineValid = false;
                        }
                    }
                    else
                    {
                        _lastConnectFailed = true;
                        _lastConnectResult = webRequest.error;
                        Debug.Log("GameScore/OnlineRequest: WebRequest completed with Error: " + _lastConnectResult);
                    }
                }
                else
                {
                    _lastConnectFailed = true;
                    Debug.Log("GameScore/OnlineRequest: WebRequest returned NULL");
                }
            }
            catch (Exception exception)
            {
                _lastConnectFailed = true;
                _lastConnectResult = exception.ToString();
                Debug.Log("GameScore/WebRequest: " + _lastConnectResult);
            }
        }
        else _lastConnectFailed = true;
        // Cleared on every path, so HardKillWWWRequest finds no request once this one is over.
        webRequest = null;        
        yield return null;
    }

    /// <summary>
    /// Returns the first entry whose name matches exactly, or null.
    /// </summary>
    private ScoreEntry FindInScores(ScoreList list, string pname)
    {
        ScoreEntry found = null;
        foreach (ScoreEntry tmp in list)
        {
            if (pname == tmp.playerName)
            {
                found = tmp;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Removes the first exact match and then saves when autosave is on, even if nothing was
    /// removed.
    /// </summary>
    private void RemoveFromScores(ScoreList list, string pname)
    {
        ScoreEntry found = null;
        foreach (ScoreEntry tmp in list)
        {
            if (pname == tmp.playerName)
            {
                found = tmp;
                break;
            }
        }
        if (found != null)
            list.Remove(found);

        if (localAutoSave) PutLocal();
    }

    // player name
    private static void ErasePlayerName()
    {
        PlayerPrefs.DeleteKey(PrefsKeyName);
    }

    //USER LEVEL_SCORE LOADING 
    //reads the scores from the local save
    private void FetchLocal()
    {
        // Loads the list stored under the current mode's key. When the stored string is empty, the
        // mode's seed XML is used and written back at once. If an entry with the exact player name
        // is found, it is copied into current. Otherwise only current.score is zeroed, and games
        // played keep their value. Level highs are then read for the current name.
        string localxml = PlayerPrefs.GetString(prefsKeyLocalScores, null);
        if (localxml == string.Empty)
        {
            if(_gameLevelIndex == 0)
                localxml = DefaultScoresClassic;
            else
                localxml = DefaultScoresExtended;
            PlayerPrefs.SetString(prefsKeyLocalScores, localxml);
            PlayerPrefs.Save();
        }

        // get previously stored scores from player prefs and parse the loaded xml into a dictionary
        Dictionary<string, string>[] localparse = scoreParser.ParseString(localxml, XMLTags.xmlNameTopScores, XMLTags.xmlNamePlayer);

        // clear local score list and use it to store the values from dictionary
        _scoresLocal.Clear();
        _scoresLocal.Fill(localparse);

        // fetch matching entry for current player or default to 0 if none found (happens for new players)
        ScoreEntry found = FindInScores(_scoresLocal, current.playerName);
        if (found != null) ScoreEntry.CloneFromTo(found, current);
        else current.score = 0;

        // get player's high scores for each level
        this.ReadUserLevelHighScores(current.playerName, _levelHighScores);
    }

    // Write local high-score list to storage
    private void PutLocal()
    {
        // Writes the current mode's local list and the player's level highs, then saves prefs.
        // levelIndex depends on this running before the key switches.
        PlayerPrefs.SetString(
            prefsKeyLocalScores, _scoresLocal.ToXML(XMLTags.xmlNameTopScores)
        );
        WriteUserLevelHighScores(current.playerName, _levelHighScores);

        PlayerPrefs.Save();
    }

    //make sure all the locally stored scores are set to -1 prior to loading and updates
    private static void ClearLevelHighscores(List<int> lhl, int size)
    {
        // Replaces the list contents with size entries of -1, marking every level as unplayed.
        int[] 	zeros = new int[size];

        for(int i=0; i < zeros.Length; i++) zeros[i] = -1;
        lhl.Clear();
        lhl.AddRange(zeros);
    }

    // Read per-level highscores from player prefs into given List
    private void ReadUserLevelHighScores(string name, List<int> lhsl)
    {
        // Each comma-separated part becomes one entry, and a part that fails to parse becomes 0;
        // for example, 120,-1,45 gives [120, -1, 45]. The list takes the stored length, which can
        // differ from the count passed to the constructor. When nothing is stored, the list keeps
        // its current entries.
        string mem = PlayerPrefs.GetString(PrefsKeyLevelScoresBase + current.playerName);
        if (!string.IsNullOrEmpty(mem))
        {
            string[] parts = mem.Split(',');
            lhsl.Clear();
            foreach (string part in parts)
            {
                int val;
                Int32.TryParse(part, NumberStyles.Any, 
                    CultureInfo.InvariantCulture, out val);
                lhsl.Add(val);
            }
        }
    }

    // Write per-level highscores from list to player prefs
    private void WriteUserLevelHighScores(string name, List<int> lhsl)
    {
        // Saves under the prefix followed by the given name, so each player keeps separate level
        // highs.
        PlayerPrefs.SetString(
            PrefsKeyLevelScoresBase + name, UserLevelHighScoresToCSV(lhsl)
        );

        PlayerPrefs.Save();
    }

    private string UserLevelHighScoresToCSV(List<int> lhsl)
    {
        // Joins the values with commas and drops the final comma; for example, [120, -1, 45] gives
        // 120,-1,45. An empty list gives an empty string, which ReadUserLevelHighScores treats as
        // nothing stored.
        string mem = string.Empty;

        foreach (int tmp in lhsl)
        {
            mem += tmp.ToString() + ',';
        }

        return mem.TrimEnd(',');
    }

    private string DumpLocalString()
    {
        // Produces the same XML form that PutLocal stores.
        return _scoresLocal.ToXML(XMLTags.xmlNameTopScores);
    }

    private void DumpLocal()
    {
        Debug.Log(this.DumpLocalString());
    }
}
